/*
 * Feeds Android touch events on a SwipeView frame into the element's TouchesBegan, TouchesMoved
 * and TouchesEnded methods. Each event's position is converted from native pixels to element
 * units, and y is clamped to the element's height. The matching call is then posted to the main
 * thread together with the action read from the event.
 */
using Android.Content;
using Android.Views;
using caltarix.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(caltarix.SwipeView), typeof(caltarix.Droid.SwipeViewRenderer))]

namespace caltarix.Droid
{
    public class SwipeViewRenderer : FrameRenderer
    {
        public SwipeViewRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
            base.OnElementChanged(e);
            // Handlers are removed when the element detaches and added when the renderer receives
            // its first element. Replacing one element with another therefore keeps the single
            // existing subscription.
            if (e.NewElement == null)
            {
                this.GenericMotion -= HandleGenericMotion;
                this.Touch -= HandleTouch;
            }
            if (e.OldElement == null)
            {
                this.GenericMotion += HandleGenericMotion;
                this.Touch += HandleTouch;
            }
        }

        private void HandleTouch(object sender, Android.Views.View.TouchEventArgs e)
        {
            // Scales native pixels to element units by the ratio of the two sizes. For example, a
            // touch at 300 px on a 1080 px wide view for a 360-unit element gives x = 100. Only y
            // is clamped, to the range 0 to the element's height.
            var x = (e.Event.GetX() * this.Element.Width) / this.Width;
            var y = (e.Event.GetY() * this.Element.Height) / this.Height;
            if (y < 0)
                y = 0;
            if (y > this.Element.Height)
                y = this.Element.Height;
            // The event is recycled once this handler returns, so its action is read now.
            var action = e.Event.Action;
            Device.BeginInvokeOnMainThread(() =>
            {
                // Down begins a gesture, Move and Scroll continue it, and Cancel and Up end it.
                // Any other action is ignored.
                if (action == MotionEventActions.Down)
                    (this.Element as SwipeView).TouchesBegan(x, y);
                else if (action == MotionEventActions.Move)
                    (this.Element as SwipeView).TouchesMoved(x, y);
                else if (action == MotionEventActions.Scroll)
                    (this.Element as SwipeView).TouchesMoved(x, y);
                else if (action == MotionEventActions.Cancel)
                    (this.Element as SwipeView).TouchesEnded(x, y);
                else if (action == MotionEventActions.Up)
                    (this.Element as SwipeView).TouchesEnded(x, y);
            });
        }

        private void HandleGenericMotion(object sender, Android.Views.View.GenericMotionEventArgs e)
        {
        }
    }
}
