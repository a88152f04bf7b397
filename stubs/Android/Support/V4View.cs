// Stand-in for Android.Support.V4.View (ViewPager, PagerAdapter, MotionEventCompat,
// ViewConfigurationCompat): a pager holds every page of its adapter as a child and shows one.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.View
{
	public abstract partial class PagerAdapter : Java.Lang.Object
	{
		protected PagerAdapter() { }
		protected PagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		internal event EventHandler Changed;

		public abstract int Count { get; }
		public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) { return null; }
		public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) { return null; }
		public virtual int GetItemPosition(Java.Lang.Object objectValue) { return -1; }

		public virtual void NotifyDataSetChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}
	}

	public partial class ViewPager : ViewGroup
	{
		public const int ScrollStateIdle = 0;

		public partial interface IOnPageChangeListener : IJavaObject
		{
			void OnPageScrollStateChanged(int state);
			void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
			void OnPageSelected(int position);
		}

		public partial class PageSelectedEventArgs : EventArgs
		{
			public PageSelectedEventArgs(int position) { Position = position; }
			public int Position { get; private set; }
		}

		private PagerAdapter m_adapter;
		private int m_current;
		private readonly List<IOnPageChangeListener> m_listeners = new List<IOnPageChangeListener>();

		public event EventHandler<PageSelectedEventArgs> PageSelected;

		public ViewPager(Context context) : base(context) { }
		public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected ViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public int OffscreenPageLimit { get; set; } = 1;
		public bool IsFakeDragging { get; private set; }

		/// <summary>Setting the adapter builds every page (fragments get their views) and shows the first.</summary>
		public PagerAdapter Adapter
		{
			get { return m_adapter; }
			set
			{
				m_adapter = value;
				RemoveAllViews();
				m_current = 0;
				if (m_adapter == null)
					return;
				for (int i = 0; i < m_adapter.Count; i++)
					m_adapter.InstantiateItem(this, i);
				ShowCurrent();
			}
		}

		public int CurrentItem
		{
			get { return m_current; }
			set { SetCurrentItem(value, false); }
		}

		public void SetCurrentItem(int item, bool smoothScroll)
		{
			if (m_adapter == null || item < 0 || item >= m_adapter.Count)
				return;
			bool changed = item != m_current;
			m_current = item;
			ShowCurrent();
			if (!changed)
				return;
			foreach (IOnPageChangeListener l in m_listeners.ToArray())
				l.OnPageSelected(item);
			if (PageSelected != null)
				PageSelected(this, new PageSelectedEventArgs(item));
		}

		private void ShowCurrent()
		{
			for (int i = 0; i < ChildCount; i++)
				GetChildAt(i).Visibility = i == m_current ? ViewStates.Visible : ViewStates.Gone;
		}

		public void SetOnPageChangeListener(IOnPageChangeListener listener) { m_listeners.Clear(); if (listener != null) m_listeners.Add(listener); }

		public bool BeginFakeDrag() { IsFakeDragging = true; return true; }
		public void FakeDragBy(float xOffset) { }
		public void EndFakeDrag() { IsFakeDragging = false; }
	}

	public static partial class MotionEventCompat
	{
		public const int ActionPointerDown = 5;
		public static int GetActionMasked(MotionEvent e) { return (int)e.Action & 0xff; }
		public static int GetActionIndex(MotionEvent e) { return ((int)e.Action & 0xff00) >> 8; }
		public static int GetPointerId(MotionEvent e, int pointerIndex) { return e.GetPointerId(pointerIndex); }
		public static int FindPointerIndex(MotionEvent e, int pointerId) { return e.FindPointerIndex(pointerId); }
		public static float GetX(MotionEvent e, int pointerIndex) { return e.GetX(pointerIndex); }
	}

	public static partial class ViewConfigurationCompat
	{
		public static int GetScaledPagingTouchSlop(ViewConfiguration config) { return config.ScaledPagingTouchSlop; }
	}
}
