using System;

namespace caltarix.Pages
{
    public enum PageOrientation { Horizontal, Vertical }

    public class PageOrientationEventArgs : EventArgs
    {
        public PageOrientationEventArgs(PageOrientation orientation)
        {
            Orientation = orientation;
        }

        public PageOrientation Orientation { get; }
    }
}
