// Stands in for AndroidX.Core.Content.ContextCompat: a drawable of the app's resources by its id.
namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Android.Graphics.Drawables.Drawable GetDrawable(Android.Content.Context context, int id)
        {
            return context.Resources.GetDrawable(id);
        }
    }
}
