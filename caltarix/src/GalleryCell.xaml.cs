/*
 * One gallery tile showing a fan-art thumbnail and its author. It keeps the WPImage it was built
 * from and passes it to Delegate.Select when tapped. LoadImage and CancelImage let the owner load
 * an image or stop loading and clear it.
 */
using System;
using System.Linq;
using Plugin.GoogleAnalytics;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace caltarix.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GalleryCell : ContentView
	{
        /// <summary>
        /// Must be set before the first tap, because Handle_Tapped calls it without a null check.
        /// </summary>
        public GalleryDelegate Delegate;
        public WPImage ImageFile;

        void Handle_Error(object sender, FFImageLoading.Forms.CachedImageEvents.ErrorEventArgs e)
        {
            
        }

        public void LoadImage(String url)
        {
            Img.Source = url;
        }

        public void CancelImage()
        {
            // Stops any download in progress before clearing the source.
            Img.Cancel();
            Img.Source = null;
        }

        public GalleryCell (WPImage ImageFile)
		{
			InitializeComponent ();

            try
            {
                // Any missing nested field throws into the empty catch, which leaves the thumbnail
                // or the nickname unset. ImageFile is assigned first, so taps still work.
                this.ImageFile = ImageFile;

                // Replace changes every "https" in the URL, not only the scheme.
                Img.Source = ImageFile.fanart_image_meta_fields.thumbnail.source_url?.Replace("https", "http");
                Nickname.Text = ImageFile.fanart_meta_fields.autore;

            } catch (Exception) {}
        }

    void Handle_Tapped(object sender, EventArgs e)
        {
            Delegate.Select(ImageFile);
        }
    }
}
