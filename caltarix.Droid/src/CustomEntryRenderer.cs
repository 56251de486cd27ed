/*
 * Registers the renderer for CustomEntry. When a Forms element is first attached, it clears the
 * native background so the entry draws without the default Android frame.
 */
using Xamarin.Forms;
using caltarix.Droid;
using Xamarin.Forms.Platform.Android;
using Android.Graphics;

[assembly: ExportRenderer(typeof(caltarix.CustomEntry), typeof(caltarix.Droid.CustomEntryRenderer))]

namespace caltarix.Droid
{
    public class CustomEntryRenderer : EntryRenderer
    {
        public CustomEntryRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            // This call creates Control, so it must come before Control is changed below.
            base.OnElementChanged(e);

            // Nulling the native background removes the underline. This is done only on first
            // attach.
            if (e.OldElement == null && e.NewElement != null)
            {
                Control.Background = null;
            }
        }
    }
}
