using Xamarin.Forms;

namespace caltarix
{
    /// <summary>
    /// A WebView whose renderer shows HtmlContent, with its web addresses made into links, when
    /// Source is set.
    /// </summary>
    public class CustomWebView : WebView
    {
        public string HtmlContent { get; set; }
    }
}
