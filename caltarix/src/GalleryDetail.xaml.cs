/*
 * Full-size view of one fan-art item with its author. The constructor fills the page straight from
 * the WPImage without a try/catch, so missing nested fields throw here. Back pops a modal, so the
 * page is expected to be shown modally.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace caltarix.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GalleryDetail : ContentPage
	{
		public GalleryDetail (WPImage ImageFile)
		{
			InitializeComponent ();

            NavigationPage.SetHasNavigationBar(this, false);

            Img.Source = ImageFile.fanart_image_meta_fields.full.source_url?.Replace("https", "http");
            Nickname.Text = ImageFile.fanart_meta_fields.autore;

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                // The tracked view name uses the original full URL, before the https replacement.
                Plugin.GoogleAnalytics.GoogleAnalytics.Current.Tracker.SendView("Fan - Dettaglio galleria " + ImageFile.fanart_image_meta_fields.full.source_url);
            }
        }

        void Back(System.Object sender, System.EventArgs e)
        {
            Navigation.PopModalAsync();
        }
    }
}
