// Stand-in for Android.Views.GestureDetector: turns the touch events the host sends into down,
// single tap, scroll and fling callbacks (a fling's speed is the move over the gesture's time).
using Android.Content;

namespace Android.Views
{
	public partial class GestureDetector : Java.Lang.Object
	{
		public partial interface IOnGestureListener : Android.Runtime.IJavaObject
		{
			bool OnDown(MotionEvent e);
			bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
			void OnLongPress(MotionEvent e);
			bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
			void OnShowPress(MotionEvent e);
			bool OnSingleTapUp(MotionEvent e);
		}

		public partial class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
		{
			public virtual bool OnDown(MotionEvent e) { return false; }
			public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) { return false; }
			public virtual void OnLongPress(MotionEvent e) { }
			public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) { return false; }
			public virtual void OnShowPress(MotionEvent e) { }
			public virtual bool OnSingleTapUp(MotionEvent e) { return false; }
		}

		private const float TouchSlop = 8f;
		private readonly IOnGestureListener m_listener;
		private MotionEvent m_down;
		private MotionEvent m_last;
		private bool m_moved;

		public GestureDetector(IOnGestureListener listener) { m_listener = listener; }
		public GestureDetector(Context context, IOnGestureListener listener) { m_listener = listener; }

		public bool OnTouchEvent(MotionEvent e)
		{
			switch (e.ActionMasked)
			{
				case MotionEventActions.Down:
					m_down = MotionEvent.Obtain(e);
					m_last = m_down;
					m_moved = false;
					return m_listener.OnDown(e);
				case MotionEventActions.Move:
					if (m_down == null)
						return false;
					if (!m_moved && System.Math.Abs(e.GetX() - m_down.GetX()) < TouchSlop && System.Math.Abs(e.GetY() - m_down.GetY()) < TouchSlop)
						return false;
					m_moved = true;
					bool r = m_listener.OnScroll(m_down, e, m_last.GetX() - e.GetX(), m_last.GetY() - e.GetY());
					m_last = MotionEvent.Obtain(e);
					return r;
				case MotionEventActions.Up:
					if (m_down == null)
						return false;
					MotionEvent down = m_down;
					m_down = null;
					if (!m_moved)
						return m_listener.OnSingleTapUp(e);
					float seconds = System.Math.Max(1, e.EventTime - down.EventTime) / 1000f;
					return m_listener.OnFling(down, e, (e.GetX() - down.GetX()) / seconds, (e.GetY() - down.GetY()) / seconds);
				case MotionEventActions.Cancel:
					m_down = null;
					return false;
			}
			return false;
		}
	}
}
