/*
 * The ExportRenderer targets the base Xamarin.Forms Button type, so this renderer applies to every
 * Button in the app and sets the native button's padding to zero once both the native control and
 * a new element exist.
 */
using caltarix.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Xamarin.Forms.Button), typeof(caltarix.Droid.CustomButtonRenderer))]

namespace caltarix.Droid
{
    class CustomButtonRenderer : ButtonRenderer
    {
        public CustomButtonRenderer(Android.Content.Context context) : base(context)
        {
            
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);

            if (Control != null && e.NewElement != null)
            {
                Control.SetPadding(0, 0, 0, 0);
            }
        }
    }
}
