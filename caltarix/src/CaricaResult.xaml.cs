/*
 * Confirmation page shown after a successful fan-art upload. Its close button pops the modal that
 * holds the whole upload flow, and on Android it logs a screen view.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace caltarix.Pages
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CaricaResult : ContentPage
	{
		public CaricaResult ()
		{
			InitializeComponent ();

            NavigationPage.SetHasNavigationBar(this, false);
        }

        void Cancel(System.Object sender, System.EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                Plugin.GoogleAnalytics.GoogleAnalytics.Current.Tracker.SendView("Fan - Esito carica");
            }
        }
    }
}
