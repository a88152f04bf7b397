// Stand-in for Android.Views.GestureDetector: turns the down/move/up touches the host sends into
// down, scroll, single tap and fling callbacks.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
    public partial class GestureDetector : Java.Lang.Object
    {
        public partial interface IOnGestureListener : IJavaObject
        {
            bool OnDown(MotionEvent e);
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
            void OnLongPress(MotionEvent e);
            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
            void OnShowPress(MotionEvent e);
            bool OnSingleTapUp(MotionEvent e);
        }

        public partial interface IOnDoubleTapListener : IJavaObject
        {
            bool OnDoubleTap(MotionEvent e);
            bool OnDoubleTapEvent(MotionEvent e);
            bool OnSingleTapConfirmed(MotionEvent e);
        }

        public partial class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener, IOnDoubleTapListener
        {
            public virtual bool OnDown(MotionEvent e) { return false; }
            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) { return false; }
            public virtual void OnLongPress(MotionEvent e) { }
            public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) { return false; }
            public virtual void OnShowPress(MotionEvent e) { }
            public virtual bool OnSingleTapUp(MotionEvent e) { return false; }
            public virtual bool OnDoubleTap(MotionEvent e) { return false; }
            public virtual bool OnDoubleTapEvent(MotionEvent e) { return false; }
            public virtual bool OnSingleTapConfirmed(MotionEvent e) { return false; }
        }

        /// <summary>A move beyond this many pixels makes the gesture a scroll rather than a tap.</summary>
        const float TouchSlop = 8f;
        /// <summary>Fling speeds below this (pixels a second) are not flings.</summary>
        const float MinFlingVelocity = 50f;

        readonly IOnGestureListener listener;
        MotionEvent down;
        float lastX, lastY;
        bool scrolling;

        public GestureDetector(IOnGestureListener listener) { this.listener = listener; }
        public GestureDetector(Context context, IOnGestureListener listener) { this.listener = listener; }

        public virtual bool OnTouchEvent(MotionEvent ev)
        {
            switch (ev.ActionMasked)
            {
                case MotionEventActions.Down:
                    down = MotionEvent.Obtain(ev);
                    lastX = ev.GetX(); lastY = ev.GetY();
                    scrolling = false;
                    return listener.OnDown(ev);
                case MotionEventActions.Move:
                    if (down == null) return false;
                    float dx = lastX - ev.GetX(), dy = lastY - ev.GetY();
                    if (!scrolling && Math.Abs(ev.GetX() - down.GetX()) <= TouchSlop && Math.Abs(ev.GetY() - down.GetY()) <= TouchSlop) return false;
                    scrolling = true;
                    lastX = ev.GetX(); lastY = ev.GetY();
                    return listener.OnScroll(down, ev, dx, dy);
                case MotionEventActions.Up:
                    if (down == null) return false;
                    MotionEvent start = down;
                    down = null;
                    if (!scrolling) return listener.OnSingleTapUp(ev);
                    float seconds = Math.Max(1, ev.EventTime - start.DownTime) / 1000f;
                    float vx = (ev.GetX() - start.GetX()) / seconds, vy = (ev.GetY() - start.GetY()) / seconds;
                    if (Math.Abs(vx) > MinFlingVelocity || Math.Abs(vy) > MinFlingVelocity) return listener.OnFling(start, ev, vx, vy);
                    return false;
                case MotionEventActions.Cancel:
                    down = null;
                    return false;
            }
            return false;
        }
    }
}
