/*
 * Turns raw touch events on an Android view into left and right swipe events plus a change
 * notification. OnTouch hands each event to a GestureDetector. The detector's inner
 * GestureListener tests flings against distance and velocity thresholds and raises OnSwipeLeft or
 * OnSwipeRight on the owning listener. IsSwipeActive is shared between the two: a horizontal swipe
 * sets it, and while it is set, scrolling stops raising OnChanged.
 */
using System;
using Android.Views;

namespace MIRITIA.Components
{
    public class IOnSwipeTouchListener : Java.Lang.Object, View.IOnTouchListener
    {
        private class GestureListener : GestureDetector.SimpleOnGestureListener
        {
            IOnSwipeTouchListener m_SwipeTouchListener;

            public GestureListener(IOnSwipeTouchListener listener)
            {
                m_SwipeTouchListener = listener;
            }

            /// <summary>
            /// Returns true so the detector keeps tracking this gesture; with false, Android would
            /// not report the following scroll and fling events.
            /// </summary>
            public override bool OnDown(MotionEvent e)
            {
                return true;
            }

            public override bool OnSingleTapUp(MotionEvent e)
            {
                return false;
            }

            public override bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
            {
                // Raises OnChanged on every scroll step unless the last fling was recognized as a
                // horizontal swipe.
                if ((! m_SwipeTouchListener.IsSwipeActive) && (m_SwipeTouchListener.OnChanged != null))
                {
                    m_SwipeTouchListener.OnChanged();
                }

                return base.OnScroll(e1, e2, distanceX, distanceY);
            }

            /// <summary>
            /// Both thresholds are raw pixel values, the velocity one in pixels per second, and
            /// neither is scaled by screen density.
            /// </summary>
            private static int SWIPE_MIN_DISTANCE = 80;
            private static int SWIPE_VELOCITY_THRESHOLD = 120;

            public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
            {
                bool result = false;
                try
                {
                    // Cleared first, so a fling that fails the tests below leaves scrolling free
                    // to raise OnChanged again.
                    m_SwipeTouchListener.IsSwipeActive = false;
                    float diffY = e2.GetY() - e1.GetY();
                    float diffX = e2.GetX() - e1.GetX();
                    // Example: start (100,200), end (250,230), velocityX 400. diffX 150 beats
                    // diffY 30 and passes both 80 and 120, so OnSwipeRight is raised with start x
                    // 100 and end y 230.
                    if (Math.Abs(diffX) > Math.Abs(diffY))
                    {
                        if (Math.Abs(diffX) > SWIPE_MIN_DISTANCE && Math.Abs(velocityX) > SWIPE_VELOCITY_THRESHOLD)
                        {
                            m_SwipeTouchListener.IsSwipeActive = true;
                            if (diffX > 0)
                            {
                                if (m_SwipeTouchListener.OnSwipeRight != null)
                                {
                                    m_SwipeTouchListener.OnSwipeRight((int)e1.GetX(), (int)e2.GetY());
                                }
                            }
                            else
                            {
                                if (m_SwipeTouchListener.OnSwipeLeft != null)
                                {
                                    m_SwipeTouchListener.OnSwipeLeft((int)e1.GetX(), (int)e2.GetY());
                                }
                            }
                            result = true;
                        }
                    }
                    else
                    {
                        // Flings whose vertical movement is at least as large as the horizontal
                        // one never count as swipes; they only raise OnChanged, and result stays
                        // false.
                        m_SwipeTouchListener.IsSwipeActive = false;
                        if (Math.Abs(diffY) > SWIPE_MIN_DISTANCE && Math.Abs(velocityY) > SWIPE_VELOCITY_THRESHOLD)
                        {
                        }
                        if ((m_SwipeTouchListener.OnChanged != null))
                        {
                            m_SwipeTouchListener.OnChanged();
                        }                            
                    }
                }
                catch
                {
                }
                // True only when a horizontal swipe was recognized. An exception from a handler is
                // swallowed and leaves the result false, because result is set after the handler
                // call.
                return result;
            }
        }


        public delegate void EventHandler_SwipeRight(Int32 x, Int32 y);
        public event EventHandler_SwipeRight OnSwipeRight;

        public delegate void EventHandler_SwipeLeft(Int32 x, Int32 y);
        public event EventHandler_SwipeLeft OnSwipeLeft;

        public delegate void EventHandler_Changed();
        public event EventHandler_Changed OnChanged;
        GestureDetector gestureDetector;
        public bool IsSwipeActive;
        public IOnSwipeTouchListener()
        {
            gestureDetector = new GestureDetector(new GestureListener(this));
        }

        /// <summary>
        /// Returns the detector's answer; since OnDown returns true, every down event is reported
        /// as consumed.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            return gestureDetector.OnTouchEvent(e);
        }
    }
}
