/*
 * Renders CustomWebView by building an HTML page once from the element's HtmlContent rather than
 * loading its Source. The content is parsed into Android spanned text, and Linkify turns the
 * matches for all its options into links. The text is then written back to HTML and wrapped in a
 * page whose style limits every element to the view's width. JavaScript and DOM storage are
 * switched on after the data is handed to the native control.
 */
using System.ComponentModel;
using Android.Content;
using Android.Webkit;
using caltarix.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;



[assembly: ExportRenderer(typeof(caltarix.CustomWebView), typeof(caltarix.Droid.CustomWebViewRenderer))]

namespace caltarix.Droid
{
    public class CustomWebViewRenderer : WebViewRenderer
    {
        /// <summary>
        /// Ensures the HTML is built only once, when the element has its Source and its width.
        /// Later Source changes are ignored.
        /// </summary>
        private bool Loaded;

        public CustomWebViewRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Either property may change first, so the code waits for a change in which Source is
            // set and Width is positive. The Loaded flag turns every later change into a no-op.
            if ((e.PropertyName == "Source" || e.PropertyName == "Width") && !this.Loaded && ((CustomWebView)sender).Source != null && ((CustomWebView)sender).Width > 0)
            {
                this.Loaded = true;
                CustomWebView webView = (CustomWebView)sender;

                // Going through spanned text and back to HTML lets Linkify add anchors to plain
                // addresses in the content before it is shown.
                var spanned = new Android.Text.SpannableString(Android.Text.Html.FromHtml(webView.HtmlContent));
                Android.Text.Util.Linkify.AddLinks(spanned, Android.Text.Util.MatchOptions.All);
                var html = Android.Text.Html.ToHtml(spanned);

// Width is formatted with the invariant culture, so the CSS number always uses a dot. For example,
// 360.5 becomes max-width:360.5px, where a comma-decimal culture would write 360,5 and produce
// invalid CSS.
html = "<html><head><style>*{ overflow-wrap: break-word;word-wrap: break-word;-ms-word-break: break-all;word-break: break-all;word-break: break-word;max-width:" + webView.Width.ToString(System.Globalization.CultureInfo.InvariantCulture) + "px;max-height:100000000px;padding:0;margin:0;}</style></head><body>" + html + "</body></html>";
                Control.LoadData(html, "text/html", "utf-8");
                Control.Settings.JavaScriptEnabled = true;
                Control.Settings.DomStorageEnabled = true;

            }
        }
    }
}
