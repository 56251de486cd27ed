// Stands in for Android.Widget, Android.Webkit and AndroidX.AppCompat.Widget: the widgets renderers use
// as their native controls, each keeping the state it is given (text, size, colours, typeface, lines,
// alignment; the web view's loaded page, settings and client, to which a tapped link goes; the search view's
// plate).
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2,
        }

        public string Text { get; set; } = "";

        /// <summary>
        /// In pixels.
        /// </summary>
        public float TextSize { get; private set; } = 14f * Content.Res.Resources.System.DisplayMetrics.ScaledDensity;

        public Typeface Typeface { get; private set; }
        public TypefaceStyle TypefaceStyle { get; private set; }
        public int CurrentTextColor { get; private set; } = Color.Black.ToArgb();
        public bool SingleLine { get; private set; }
        public int MaxLines { get; private set; } = int.MaxValue;
        public int MinWidth { get; private set; }
        public bool HorizontallyScrolling { get; private set; }
        public InputTypes InputType { get; set; } = InputTypes.ClassText;
        public TextUtils.TruncateAt Ellipsize { get; set; }
        public HyphenationFrequency HyphenationFrequency { get; set; } = HyphenationFrequency.Normal;
        public BreakStrategy BreakStrategy { get; set; } = BreakStrategy.HighQuality;
        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;
        public TextAlignment TextAlignment { get; set; } = TextAlignment.Gravity;

        /// <summary>
        /// The buffer type is ignored, so Text stays a plain string, where Android would hold a
        /// spannable or editable buffer.
        /// </summary>
        public void SetText(string text, BufferType type)
        {
            Text = text ?? "";
        }

        public void SetTextSize(ComplexUnitType unit, float size)
        {
            TextSize = TypedValue.ApplyDimension(unit, size, (Context?.Resources ?? Content.Res.Resources.System).DisplayMetrics);
        }

        public void SetTypeface(Typeface tf, TypefaceStyle style)
        {
            Typeface = tf;
            TypefaceStyle = style;
        }

        public void SetTextColor(Color color)
        {
            CurrentTextColor = color.ToArgb();
        }

        public void SetSingleLine(bool singleLine)
        {
            SingleLine = singleLine;
            MaxLines = singleLine ? 1 : int.MaxValue;
            HorizontallyScrolling = singleLine;
        }

        public void SetMaxLines(int maxLines)
        {
            MaxLines = maxLines;
        }

        public void SetMinWidth(int minPixels)
        {
            MinWidth = minPixels;
        }

        public void SetHorizontallyScrolling(bool whether)
        {
            HorizontallyScrolling = whether;
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }

    /// <summary>
    /// As on Android, the query text sits on a "search plate" child (id android:id/search_plate).
    /// </summary>
    public class SearchView : ViewGroup
    {
        public SearchView(Context context) : base(context)
        {
            var plate = new FrameLayout(context) { Id = context.Resources.GetIdentifier("android:id/search_plate", null, null) };
            AddView(plate);
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatButton : Android.Widget.Button
    {
        public AppCompatButton(Android.Content.Context context) : base(context)
        {
        }
    }
}

namespace Android.Webkit
{
    public class WebSettings
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
    }

    public class WebView : ViewGroup
    {
        public WebView(Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        public string Url { get; private set; }

        /// <summary>
        /// The page loaded with LoadData.
        /// </summary>
        public string Data { get; private set; }

        /// <summary>
        /// Only records the markup and a data: address built from the type and encoding; nothing is
        /// rendered, unlike Android's WebView.
        /// </summary>
        public void LoadData(string data, string mimeType, string encoding)
        {
            Data = data;
            Url = "data:" + mimeType + ";charset=" + encoding + ",";
        }

        WebViewClient client;

        public void SetWebViewClient(WebViewClient client) => this.client = client;

        /// <summary>
        /// The stand-in's, for the phone: the user taps a link of the page; the client may take it over.
        /// </summary>
        public void TapLink(string url)
        {
            // With no client the tap loads the link in this view, whereas Android, lacking a
            // WebViewClient, passes the link to another app.
            if (client?.ShouldOverrideUrlLoading(this, url) != true)
                Url = url;
        }
    }

    public class WebViewClient
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
    }
}
