using caltarix.Pages;
using Xamarin.Forms;

namespace caltarix
{
    /// <summary>
    /// A Frame that passes the touches its renderer reports (in element units) to Delegate.
    /// </summary>
    public class SwipeView : Frame
    {
        public IRighello Delegate;

        public void TouchesBegan(double x, double y)
        {
            Delegate?.TouchesBegan(x, y);
        }

        public void TouchesMoved(double x, double y)
        {
            Delegate?.TouchesMoved(x, y);
        }

        public void TouchesEnded(double x, double y)
        {
            Delegate?.TouchesEnded(x, y);
        }
    }
}
