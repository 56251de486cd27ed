/*
 * Carries a page orientation to event handlers, fixed when the arguments are built.
 */
using System;

namespace caltarix.Pages
{

    public class PageOrientationEventArgs : EventArgs
    {
        public PageOrientationEventArgs(PageOrientation orientation)
        {
            Orientation = orientation;
        }

        public PageOrientation Orientation { get; }
    }
}
