// Stands in for Android.Views: View and ViewGroup keeping the state they are given (size and place,
// background, padding, layout parameters, id, children), the touch and click events the phone sends,
// and MotionEvent.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Views
{
    /// <summary>
    /// Id starts at 0 in this stub, unlike Android, where a view that has not been given an id
    /// reports NO_ID (-1).
    /// </summary>
    public class View : IDisposable
    {
        public View()
        {
        }

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public int Id { get; set; }

        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int Width => Right - Left;
        public int Height => Bottom - Top;

        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        public Drawable Background { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<GenericMotionEventArgs> GenericMotion;
        public event EventHandler Click;

        public void Layout(int l, int t, int r, int b)
        {
            bool changed = l != Left || t != Top || r != Right || b != Bottom;
            Left = l;
            Top = t;
            Right = r;
            Bottom = b;
            OnLayout(changed, l, t, r, b);
        }

        protected virtual void OnLayout(bool changed, int l, int t, int r, int b)
        {
        }

        public void SetBackgroundColor(Color color)
        {
            Background = new ColorDrawable(color);
        }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public virtual View FindViewById(int id)
        {
            return Id == id ? this : null;
        }

        /// <summary>
        /// With no Touch handler this stub returns false and stops there. On Android the event goes
        /// on to OnTouchEvent, where a clickable view performs its click when the finger lifts, so
        /// here a touch never raises Click.
        /// </summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            var args = new TouchEventArgs(true, e);
            if (Touch == null)
                return false;
            Touch(this, args);
            return args.Handled;
        }

        public virtual bool DispatchGenericMotionEvent(MotionEvent e)
        {
            var args = new GenericMotionEventArgs(true, e);
            if (GenericMotion == null)
                return false;
            GenericMotion(this, args);
            return args.Handled;
        }

        public bool PerformClick()
        {
            if (Click == null)
                return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public class GenericMotionEventArgs : EventArgs
        {
            public GenericMotionEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup()
        {
        }

        public ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        /// <summary>
        /// This stub accepts a child that is already in this or another group and keeps no parent
        /// link, unlike Android, where adding a child that already has a parent throws
        /// IllegalStateException.
        /// </summary>
        public void AddView(View child) => children.Add(child);

        public void RemoveView(View child) => children.Remove(child);

        public override View FindViewById(int id)
        {
            if (Id == id)
                return this;
            foreach (var child in children)
            {
                var found = child.FindViewById(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        public class LayoutParams
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        Outside = 4,
        PointerDown = 5,
        PointerUp = 6,
        HoverMove = 7,
        Scroll = 8,
        HoverEnter = 9,
        HoverExit = 10,
    }

    public class MotionEvent
    {
        float x, y;

        public long DownTime { get; private set; }
        public long EventTime { get; private set; }
        public MotionEventActions Action { get; private set; }
        public int MetaState { get; private set; }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
        {
            return new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, x = x, y = y, MetaState = metaState };
        }

        public float GetX() => x;
        public float GetY() => y;
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 0x01,
        Left = 0x03,
        Right = 0x05,
        CenterVertical = 0x10,
        Top = 0x30,
        Bottom = 0x50,
        Center = 0x11,
        Start = 0x00800003,
        End = 0x00800005,
    }

    public enum TextAlignment
    {
        Inherit = 0,
        Gravity = 1,
        TextStart = 2,
        TextEnd = 3,
        Center = 4,
        ViewStart = 5,
        ViewEnd = 6,
    }
}
