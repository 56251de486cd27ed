/*
 * Shows a menu page with its navigation bar hidden, whose handlers each push a newly built page
 * onto the navigation stack: an info page for the Gioca section or one of the games and tools. A
 * new page instance is created on every tap, so no page state is kept between visits. On Android,
 * each appearance of the menu is also sent to Google Analytics as a screen view.
 */
using caltarix.Common;
using caltarix.Pages;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace caltarix.Pages
{
    public partial class GiocaPage : ContentPage
    {
        public GiocaPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private void Info(object sender, System.EventArgs e)
        {
            // Passes Sezione.Gioca so that InfoPage shows the information for this section.
            Navigation.PushAsync(new InfoPage(Sezione.Gioca));
        }

        private void Battitempo(object sender, System.EventArgs e)
        {
            // These games are reached through fully qualified names in their own namespaces under
            // caltarix.Pages.Gioca.
            Navigation.PushAsync(new caltarix.Pages.Gioca.Battitempo.BattitempoPage());
        }

        private void Clessidra(object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new caltarix.Pages.Gioca.Clessidra.ClessidraPage());
        }

        private void Ruota(object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new caltarix.Pages.Gioca.Ruota.RuotaPage());
        }

        private void Dado(object sender, System.EventArgs e)
        {
            // Opens the dice page, whose dice are drawn by DadoView.
            Navigation.PushAsync(new DadoPage());
        }

        private void Buzz(object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new BuzzPage());
        }

        private void Comincia(object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new CominciaPage());
        }

        private void Centimetro(object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new RighelloPage());
        }

        private void Messaggio(object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new MessaggioPage());
        }

        private void Sino(object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new SinoPage());
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The screen view is sent only when the device platform is Android.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                Plugin.GoogleAnalytics.GoogleAnalytics.Current.Tracker.SendView("Gioca");
            }
        }
    }
}
