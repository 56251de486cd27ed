/*
 * Hub for the fan section. Gallery and info pages are pushed onto the current stack. Uploading
 * opens CaricaPage modally inside its own NavigationPage. Each social link goes through the
 * AdvContentPage puzzle before it opens. On Android it logs a screen view.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace caltarix.Pages
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FanPage : ContentPage
	{
		public FanPage ()
		{
			InitializeComponent ();

            NavigationPage.SetHasNavigationBar(this, false);
        }

        void Back(System.Object sender, System.EventArgs e)
        {
            Navigation.PopAsync();
        }

        void Info(System.Object sender, System.EventArgs e)
        {
            InfoPage InfoPage = new InfoPage(Sezione.Fan);

            Navigation.PushAsync(InfoPage);
        }

        void Fan(System.Object sender, System.EventArgs e)
        {
            GalleryPage GalleryPage = new GalleryPage();
            
            Navigation.PushAsync(GalleryPage);
        }

        void Carica(System.Object sender, System.EventArgs e)
        {
            // The new NavigationPage gives the upload flow its own stack, which CaricaPage needs
            // for PushAsync and which its PopModalAsync closes as one unit.
            NavigationPage NavigationPage = new NavigationPage(new CaricaPage());

            Navigation.PushModalAsync(NavigationPage);
        }

        void Instagram(System.Object sender, System.EventArgs e)
        {
            // The link opens only after the user solves the puzzle on the modal page.
            AdvContentPage advContentPage = new AdvContentPage(new Uri("https://www.instagram.com/example_channel/"));

            Navigation.PushModalAsync(advContentPage);
        }

        void Facebook(System.Object sender, System.EventArgs e)
        {
            AdvContentPage advContentPage = new AdvContentPage(new Uri("https://www.facebook.com/examplepage"));

            Navigation.PushModalAsync(advContentPage);
        }

        void Youtube(System.Object sender, System.EventArgs e)
        {
            AdvContentPage advContentPage = new AdvContentPage(new Uri("https://www.youtube.com/user/examplechannel"));

            Navigation.PushModalAsync(advContentPage);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                Plugin.GoogleAnalytics.GoogleAnalytics.Current.Tracker.SendView("Fan");
            }
        }
    }
}
