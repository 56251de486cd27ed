// Stands in for the renderer base classes of Xamarin.Forms.Platform.Android (IVisualElementRenderer,
// VisualElementRenderer<T>, ViewRenderer<TView, TNativeView>, ViewRenderer, PageRenderer, LabelRenderer,
// EntryRenderer, SearchBarRenderer, ButtonRenderer, ImageRenderer, WebViewRenderer, FrameRenderer,
// ElementChangedEventArgs<T>). Plain: each keeps its element, follows its changes and makes its native
// control; the platform (Platform.cs) makes them for the shown elements and sizes them.
using System;
using System.ComponentModel;
using Android.Content;
using Android.Widget;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IDisposable
    {
        VisualElement Element { get; }

        AView View { get; }

        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement NewElement { get; }

        public TElement OldElement { get; }
    }

    public abstract class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        protected VisualElementRenderer()
        {
        }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public AView View => this;

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        public void SetElement(TElement element)
        {
            TElement oldElement = Element;
            if (oldElement != null)
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            Element = element;
            if (element != null)
                element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            for (int i = 0; i < ChildCount; i++)
                GetChildAt(i).Layout(0, 0, r - l, b - t);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
                Element.PropertyChanged -= OnElementPropertyChanged;
            base.Dispose(disposing);
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        protected ViewRenderer()
        {
        }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null)
                RemoveView(Control);
            Control = control;
            AddView(control);
            control.Layout(0, 0, Width, Height);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Control != null)
            {
                RemoveView(Control);
                Control.Dispose();
                Control = null;
            }
            base.Dispose(disposing);
        }
    }

    public abstract class ViewRenderer : ViewRenderer<View, AView>
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        protected ViewRenderer()
        {
        }
    }

    public class PageRenderer : VisualElementRenderer<Page>
    {
        public PageRenderer(Context context) : base(context)
        {
        }

        public PageRenderer()
        {
        }
    }

    public class LabelRenderer : ViewRenderer<Label, TextView>
    {
        public LabelRenderer(Context context) : base(context)
        {
        }

        public LabelRenderer()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
                return;
            if (Control == null)
                SetNativeControl(new TextView(Context));
            // Only the label's Text reaches the TextView, and FormattedText is not copied. The
            // Xamarin.Forms LabelRenderer also applies text color, font, alignment and line
            // breaking.
            Control.Text = e.NewElement.Text;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Label.TextProperty.PropertyName)
                Control.Text = Element.Text;
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, EditText>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }

        public EntryRenderer()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
                return;
            if (Control == null)
                SetNativeControl(new EditText(Context));
            // Text goes only from the Entry to the EditText. Unlike the Xamarin.Forms
            // EntryRenderer, nothing typed into the native field is written back to Entry.Text.
            Control.Text = e.NewElement.Text;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Entry.TextProperty.PropertyName)
                Control.Text = Element.Text;
        }
    }

    public class SearchBarRenderer : ViewRenderer<SearchBar, SearchView>
    {
        public SearchBarRenderer(Context context) : base(context)
        {
        }

        public SearchBarRenderer()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            base.OnElementChanged(e);
            // Only the SearchView is made here: no query, placeholder or search-submit handler is
            // set, as the Xamarin.Forms SearchBarRenderer does.
            if (e.NewElement != null && Control == null)
                SetNativeControl(new SearchView(Context));
        }
    }

    public class ButtonRenderer : ViewRenderer<Button, AndroidX.AppCompat.Widget.AppCompatButton>
    {
        public ButtonRenderer(Context context) : base(context)
        {
        }

        public ButtonRenderer()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
                return;
            // No click listener is attached to the native button, unlike the Xamarin.Forms
            // ButtonRenderer, whose clicks raise the element's Clicked.
            if (Control == null)
                SetNativeControl(new AndroidX.AppCompat.Widget.AppCompatButton(Context));
            Control.Text = e.NewElement.Text;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Button.TextProperty.PropertyName)
                Control.Text = Element.Text;
        }
    }

    public class ImageRenderer : ViewRenderer<Image, ImageView>
    {
        public ImageRenderer(Context context) : base(context)
        {
        }

        public ImageRenderer()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            base.OnElementChanged(e);
            // The element's Source is never loaded into the ImageView, unlike the Xamarin.Forms
            // ImageRenderer.
            if (e.NewElement != null && Control == null)
                SetNativeControl(new ImageView(Context));
        }
    }

    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
    {
        public WebViewRenderer(Context context) : base(context)
        {
        }

        public WebViewRenderer()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control == null)
            {
                // The element's Source is not loaded into the native web view here, unlike the
                // Xamarin.Forms WebViewRenderer, which loads the URL or the HTML.
                SetNativeControl(new global::Android.Webkit.WebView(Context));
                Control.SetWebViewClient(new FormsWebViewClient(this));
            }
        }

        // A tapped link asks the element's Navigating first; a cancelled navigation stays on the page.
        class FormsWebViewClient : global::Android.Webkit.WebViewClient
        {
            readonly WebViewRenderer renderer;

            public FormsWebViewClient(WebViewRenderer renderer)
            {
                this.renderer = renderer;
            }

            public override bool ShouldOverrideUrlLoading(global::Android.Webkit.WebView view, string url)
            {
                var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
                ((IWebViewController)renderer.Element).SendNavigating(args);
                return args.Cancel;
            }
        }
    }

    public class FrameRenderer : VisualElementRenderer<Frame>
    {
        public FrameRenderer(Context context) : base(context)
        {
        }

        public FrameRenderer()
        {
        }
    }
}
