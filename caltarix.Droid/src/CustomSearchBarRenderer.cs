/*
 * Registers this renderer for every Xamarin.Forms SearchBar in the app, not just a subclass. When
 * an element is attached, the native search view gets the search_broder drawable as its
 * background. Its framework search plate is made transparent, so only that drawable frames the
 * text.
 */
using Xamarin.Forms;
using caltarix.Droid;
using Xamarin.Forms.Platform.Android;
using Android.Graphics;

[assembly: ExportRenderer(typeof(Xamarin.Forms.SearchBar), typeof(caltarix.Droid.CustomSearchBarRenderer))]

namespace caltarix.Droid
{
    public class CustomSearchBarRenderer : SearchBarRenderer
    {
        public CustomSearchBarRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            base.OnElementChanged(e);

            // Control is created in base.OnElementChanged. With no new element, nothing is
            // restyled.
            if (Control != null && e.NewElement != null)
            {
                //remove underline
                Control.Background = AndroidX.Core.Content.ContextCompat.GetDrawable(Context, Resource.Drawable.search_broder);

                // The framework "search_plate" view draws its own underline. Making it transparent
                // leaves only the search_broder drawable visible.
                int search_plate_id = Control.Context.Resources.GetIdentifier("android:id/search_plate", null, null);
                var plateView = Control.FindViewById(search_plate_id);
                plateView.SetBackgroundColor(Android.Graphics.Color.Transparent);
            }
        }
    }
}
