// Stand-in for the Android.Widget adapters and adapter views (BaseAdapter, ArrayAdapter,
// AdapterView, ListView, GridView, Gallery): an adapter view holds the adapter's item
// views as its children, rebuilt when the data changes, and raises ItemClick when an item is tapped.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Database;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public partial interface IAdapter : IJavaObject
	{
		int Count { get; }
		Java.Lang.Object GetItem(int position);
		long GetItemId(int position);
		View GetView(int position, View convertView, ViewGroup parent);
		void RegisterDataSetObserver(DataSetObserver observer);
		void UnregisterDataSetObserver(DataSetObserver observer);
	}

	public partial interface IListAdapter : IAdapter { }
	public partial interface ISpinnerAdapter : IAdapter { }

	public abstract partial class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
	{
		private readonly List<DataSetObserver> m_observers = new List<DataSetObserver>();

		protected BaseAdapter() { }
		protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem(int position);
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);

		public void RegisterDataSetObserver(DataSetObserver observer) { m_observers.Add(observer); }
		public void UnregisterDataSetObserver(DataSetObserver observer) { m_observers.Remove(observer); }

		public virtual void NotifyDataSetChanged()
		{
			foreach (DataSetObserver o in m_observers.ToArray())
				o.OnChanged();
		}
	}

	public abstract partial class BaseAdapter<T> : BaseAdapter
	{
		protected BaseAdapter() { }
		protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public abstract T this[int position] { get; }

		public override Java.Lang.Object GetItem(int position)
		{
			object item = this[position];
			return item as Java.Lang.Object ?? (item == null ? null : new Java.Lang.String(item.ToString()));
		}
	}

	/// <summary>Shows each item's text in a view inflated from the given layout.</summary>
	public partial class ArrayAdapter<T> : BaseAdapter<T>
	{
		private readonly Context m_context;
		private readonly int m_resource;
		private readonly List<T> m_objects;

		public ArrayAdapter(Context context, int resource) : this(context, resource, new List<T>()) { }
		public ArrayAdapter(Context context, int resource, T[] objects) : this(context, resource, new List<T>(objects)) { }
		public ArrayAdapter(Context context, int resource, IList<T> objects)
		{
			m_context = context;
			m_resource = resource;
			m_objects = objects as List<T> ?? new List<T>(objects);
		}

		public Context Context { get { return m_context; } }
		public override int Count { get { return m_objects.Count; } }
		public override T this[int position] { get { return m_objects[position]; } }
		public override long GetItemId(int position) { return position; }
		public void Add(T item) { m_objects.Add(item); NotifyDataSetChanged(); }
		public void Clear() { m_objects.Clear(); NotifyDataSetChanged(); }

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View view = convertView ?? LayoutInflater.From(m_context).Inflate(m_resource, parent, false);
			TextView text = view as TextView ?? FirstTextView(view as ViewGroup);
			if (text != null)
				text.Text = m_objects[position] == null ? "" : m_objects[position].ToString();
			return view;
		}

		private static TextView FirstTextView(ViewGroup group)
		{
			for (int i = 0; group != null && i < group.ChildCount; i++)
			{
				View v = group.GetChildAt(i);
				TextView t = v as TextView ?? FirstTextView(v as ViewGroup);
				if (t != null)
					return t;
			}
			return null;
		}
	}

	public partial class ArrayAdapter : ArrayAdapter<Java.Lang.Object>
	{
		public ArrayAdapter(Context context, int resource) : base(context, resource) { }
	}

	public abstract partial class AdapterView : ViewGroup
	{
		public partial class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
			public AdapterView Parent { get; private set; }
			public View View { get; private set; }
			public int Position { get; private set; }
			public long Id { get; private set; }
		}

		public partial class ItemSelectedEventArgs : ItemClickEventArgs
		{
			public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { }
		}

		public const int InvalidPosition = -1;

		public event EventHandler<ItemClickEventArgs> ItemClick;

		protected AdapterView(Context context) : base(context) { }
		protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		internal abstract IAdapter RawAdapter { get; }

		public int SelectedItemPosition { get; protected set; } = InvalidPosition;
		public int FirstVisiblePosition { get { return 0; } }
		public int LastVisiblePosition { get { return RawAdapter == null ? -1 : RawAdapter.Count - 1; } }
		public int Count { get { return RawAdapter == null ? 0 : RawAdapter.Count; } }

		/// <summary>The position of the item a view (or a view inside it) shows, or InvalidPosition.</summary>
		public int GetPositionForView(View view)
		{
			while (view != null && view.Parent != this)
				view = view.Parent as View;
			return view == null ? InvalidPosition : IndexOfChild(view);
		}

		/// <summary>What a tap on an item does: raise ItemClick with the item's view and position.</summary>
		public virtual bool PerformItemClick(View view, int position, long id)
		{
			if (ItemClick == null)
				return false;
			ItemClick(this, new ItemClickEventArgs(this, view, position, id));
			return true;
		}

		/// <summary>The host taps the item at a position.</summary>
		public bool PerformItemClick(int position)
		{
			return PerformItemClick(GetChildAt(position), position, RawAdapter.GetItemId(position));
		}

		public virtual void SetSelection(int position) { SelectedItemPosition = position; }

		/// <summary>Rebuilds the children from the adapter, handing each old item view back to it.</summary>
		internal void Refill()
		{
			List<View> old = new List<View>();
			for (int i = 0; i < ChildCount; i++)
				old.Add(GetChildAt(i));
			RemoveAllViews();
			if (RawAdapter == null)
				return;
			for (int i = 0; i < RawAdapter.Count; i++)
			{
				View v = RawAdapter.GetView(i, i < old.Count ? old[i] : null, this);
				if (v != null)
				{
					if (v.Parent is ViewGroup)
						((ViewGroup)v.Parent).RemoveView(v);
					AddView(v);
					if (m_itemViews.Add(v))
						v.Touch += ItemTouch;
				}
			}
		}

		private readonly HashSet<View> m_itemViews = new HashSet<View>();

		/// <summary>A tap on an item view that none of its own views took: the list's item click.</summary>
		private void ItemTouch(object sender, View.TouchEventArgs e)
		{
			View item = (View)sender;
			int position = item.Parent == this ? IndexOfChild(item) : InvalidPosition;
			if (position == InvalidPosition || !Enabled)
			{
				e.Handled = false;
				return;
			}
			if (e.Event.Action == MotionEventActions.Up)
				PerformItemClick(item, position, RawAdapter.GetItemId(position));
		}

		private partial class Observer : DataSetObserver
		{
			private readonly AdapterView m_owner;
			public Observer(AdapterView owner) { m_owner = owner; }
			public override void OnChanged() { m_owner.Refill(); }
		}

		private Observer m_observer;
		internal DataSetObserver DataObserver { get { return m_observer ?? (m_observer = new Observer(this)); } }
	}

	public abstract partial class AdapterView<T> : AdapterView where T : class, IAdapter
	{
		private T m_adapter;

		protected AdapterView(Context context) : base(context) { }
		protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		internal override IAdapter RawAdapter { get { return m_adapter; } }

		public virtual T Adapter
		{
			get { return m_adapter; }
			set
			{
				if (m_adapter != null)
					m_adapter.UnregisterDataSetObserver(DataObserver);
				m_adapter = value;
				if (m_adapter != null)
					m_adapter.RegisterDataSetObserver(DataObserver);
				Refill();
			}
		}
	}

	public abstract partial class AbsListView : AdapterView<IListAdapter>
	{
		public new partial class LayoutParams : ViewGroup.LayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
		}

		protected AbsListView(Context context) : base(context) { }
		protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected AbsListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected AbsListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Drawable Selector { get; set; }
		public void SetSelector(int resId) { Selector = new Drawable { ResourceId = resId }; }

		/// <summary>The position of the item whose view holds the point (in the list's coordinates), or InvalidPosition.</summary>
		public int PointToPosition(int x, int y)
		{
			for (int i = ChildCount - 1; i >= 0; i--)
			{
				View c = GetChildAt(i);
				if (c.Visibility == ViewStates.Visible && x >= c.Left && x < c.Right && y >= c.Top && y < c.Bottom)
					return FirstVisiblePosition + i;
			}
			return InvalidPosition;
		}
	}

	public partial class ListView : AbsListView
	{
		public ListView(Context context) : base(context) { }
		public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected ListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Drawable Divider { get; set; }
		public int DividerHeight { get; set; }
	}

	public partial class GridView : AbsListView
	{
		public GridView(Context context) : base(context) { }
		public GridView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected GridView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public abstract partial class AbsSpinner : AdapterView<ISpinnerAdapter>
	{
		protected AbsSpinner(Context context) : base(context) { }
		protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected AbsSpinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected AbsSpinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public partial class Gallery : AbsSpinner
	{
		public Gallery(Context context) : base(context) { }
		public Gallery(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public Gallery(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected Gallery(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public void SetSpacing(int spacing) { }
		public void SetAnimationDuration(int animationDurationMillis) { }
		protected void SetStaticTransformationsEnabled(bool enabled) { }
		protected virtual bool GetChildStaticTransformation(View child, Android.Views.Animations.Transformation t) { return false; }
	}
}
