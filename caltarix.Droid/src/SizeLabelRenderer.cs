/*
 * Turns the native TextView behind SizeLabel into a centered, wrapping, multi-line label that uses
 * a font loaded from the app's assets. OnElementChanged applies the full setup for each new
 * element. OnElementPropertyChanged then reapplies only the property named in the change: text,
 * font file, background color or text color.
 */
using caltarix.Droid;
using Xamarin.Forms;
using Android.Graphics;
using Xamarin.Forms.Platform.Android;
using System.ComponentModel;
using Android.Widget;
using Android.Views;
using Android.Text;
using Android.OS;

[assembly: ExportRenderer(typeof(caltarix.SizeLabel), typeof(caltarix.Droid.SizeLabelRenderer))]

namespace caltarix.Droid
{
    
    public class SizeLabelRenderer : Xamarin.Forms.Platform.Android.LabelRenderer
    {
        public SizeLabelRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Label> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                TextView nativeTV = Control;
                SizeLabel sizeLabel = (SizeLabel)e.NewElement;
                // Pixel units make FontSize a raw device-pixel size rather than a density-scaled
                // one. For example, 24 is 24 physical pixels on every screen.
                nativeTV.SetTextSize(Android.Util.ComplexUnitType.Px, (float)Element.FontSize);
                nativeTV.SetSingleLine(false);
                nativeTV.InputType = InputTypes.TextFlagCapSentences | InputTypes.TextFlagMultiLine;
                // Up to 100 lines, no ellipsis, and neither single-line mode nor horizontal
                // scrolling, so long text wraps instead of being cut off.
                nativeTV.SetMaxLines(100);
                nativeTV.SetMinWidth(10);
                nativeTV.Ellipsize = null;
                // HyphenationFrequency and BreakStrategy exist only from API 23, hence the version
                // checks. On older versions the platform defaults apply.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
                {
                    nativeTV.HyphenationFrequency = Android.Text.HyphenationFrequency.None;
                }
                nativeTV.SetHorizontallyScrolling(false);
                nativeTV.SetBackgroundColor(Android.Graphics.Color.AliceBlue);
                nativeTV.Gravity = GravityFlags.Center;
                nativeTV.TextAlignment = Android.Views.TextAlignment.Center;
                

// FontFile must name a font file inside the app's assets, because CreateFromAsset loads it from
// there.
nativeTV.SetTypeface(Typeface.CreateFromAsset(Context.Assets, sizeLabel.FontFile), TypefaceStyle.Normal);
                nativeTV.SetTextColor(Element.TextColor.ToAndroid());
                nativeTV.SetBackgroundColor(sizeLabel.BackgroundColor.ToAndroid());
                // WrapContent in both directions lets the view size itself to its text.
                nativeTV.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
                {
                    nativeTV.BreakStrategy = Android.Text.BreakStrategy.Simple;
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Each branch reads the current value from Element rather than from the event and
            // casts it to SizeLabel. Several of the branches are independent if statements and
            // compare the exact property name.
            if (e.PropertyName == "Text")
            {
                string sNewText = ((SizeLabel)Element).Text;
                // The text is set on the native view as an Editable buffer.
                Control.SetText(sNewText, TextView.BufferType.Editable);
            }

            if (e.PropertyName == "FontFile")
            {
                string sFontName = ((SizeLabel)Element).FontFile;
                Typeface vNewTypeFace = Typeface.CreateFromAsset(Context.Assets, sFontName);
                Control.SetTypeface(vNewTypeFace, TypefaceStyle.Normal);
            }
            if (e.PropertyName == "BackgroundColor")
            {
                Control.SetBackgroundColor(((SizeLabel)Element).BackgroundColor.ToAndroid());
            }
            if (e.PropertyName == "TextColor")
            {
                Control.SetTextColor(((SizeLabel)Element).TextColor.ToAndroid());
            }
        }
    }
}
