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
            InfoPage P = new InfoPage(Sezione.Gioca);
            Navigation.PushAsync(P);
        }

        private void Battitempo(object sender, System.EventArgs e)
        {
            caltarix.Pages.Gioca.Battitempo.BattitempoPage P = new caltarix.Pages.Gioca.Battitempo.BattitempoPage();
            Navigation.PushAsync(P);
        }

        private void Clessidra(object sender, System.EventArgs e)
        {
            caltarix.Pages.Gioca.Clessidra.ClessidraPage P = new caltarix.Pages.Gioca.Clessidra.ClessidraPage();
            Navigation.PushAsync(P);
        }

        private void Ruota(object sender, System.EventArgs e)
        {
            caltarix.Pages.Gioca.Ruota.RuotaPage P = new caltarix.Pages.Gioca.Ruota.RuotaPage();
            Navigation.PushAsync(P);
        }

        private void Dado(object sender, System.EventArgs e)
        {
            DadoPage P = new DadoPage();
            Navigation.PushAsync(P);
        }

        private void Buzz(object sender, System.EventArgs e)
        {
            BuzzPage P = new BuzzPage();
            Navigation.PushAsync(P);
        }

        private void Comincia(object sender, System.EventArgs e)
        {
            CominciaPage P = new CominciaPage();
            Navigation.PushAsync(P);
        }

        private void Centimetro(object sender, System.EventArgs e)
        {
            RighelloPage P = new RighelloPage();
            Navigation.PushAsync(P);
        }

        private void Messaggio(object sender, System.EventArgs e)
        {
            MessaggioPage P = new MessaggioPage();
            Navigation.PushAsync(P);
        }

        private void Sino(object sender, System.EventArgs e)
        {
            SinoPage P = new SinoPage();
            Navigation.PushAsync(P);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                Plugin.GoogleAnalytics.GoogleAnalytics.Current.Tracker.SendView("Gioca");
            }
        }
    }
}
