// Stands in for the FFImageLoading.Forms package (CachedImage, CachedImageEvents.ErrorEventArgs): an Image
// that takes the caching options the pages set; the image itself is shown as any Image is.
using System;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public TimeSpan? CacheDuration { get; set; }

        public int RetryCount { get; set; }

        public int RetryDelay { get; set; }

        public bool? BitmapOptimizations { get; set; }

#pragma warning disable CS0067 // art the phone lacks shows blank, as any Image does: no load fails
        public event EventHandler<CachedImageEvents.ErrorEventArgs> Error;
#pragma warning restore CS0067

        // Nothing is loaded apart from the Image itself, so there is nothing to cancel.
        public void Cancel()
        {
        }
    }

    public static class CachedImageEvents
    {
        public class ErrorEventArgs : EventArgs
        {
        }
    }
}
