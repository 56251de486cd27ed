using System;
using caltarix.Pages;
using Xamarin.Forms;

namespace caltarix
{
    /// <summary>
    /// An ad image. Its renderer loads the Drive file named AdvId as the image and sets LinkUrl
    /// from the file's description. A tap opens LinkUrl through the parental gate
    /// (AdvContentPage); with no LinkUrl a tap does nothing.
    /// </summary>
    public class AdvView : Image
    {
        public string AdvId { get; set; }
        public string LinkUrl { get; set; }

        public AdvView()
        {
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += Tapped;
            GestureRecognizers.Add(tap);
        }

        void Tapped(object sender, EventArgs e)
        {
            Uri uri;
            if (!Uri.TryCreate(LinkUrl, UriKind.Absolute, out uri))
                return;

            Element page = Parent;
            while (page != null && !(page is Page))
                page = page.Parent;

            (page as Page)?.Navigation.PushModalAsync(new AdvContentPage(uri));
        }
    }
}
