// Stand-in for the support-library widgets (Design TabLayout, NavigationView, FloatingActionButton;
// V4 DrawerLayout, FileProvider, View.GravityCompat; V7 Toolbar, ActionBar, ActionMenuItemView):
// plain views keeping their state; a tab is a child view the host can tap.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.Design.Widget
{
	public partial class FloatingActionButton : ImageButton
	{
		public FloatingActionButton(Context context) : base(context) { }
		public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected FloatingActionButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	/// <summary>A row of tabs; each tab is a TextView child, tapping one selects it (and the pager's page).</summary>
	public partial class TabLayout : HorizontalScrollView
	{
		public partial class Tab : Java.Lang.Object
		{
			internal TabLayout Owner;
			internal TextView View;
			public int Position { get; internal set; }
			public string Text { get { return View.Text; } }
			public bool IsSelected { get { return Owner.SelectedTabPosition == Position; } }
			public void Select() { Owner.Select(Position); }
		}

		public partial class TabSelectedEventArgs : EventArgs
		{
			public TabSelectedEventArgs(Tab tab) { Tab = tab; }
			public Tab Tab { get; private set; }
		}

		private readonly List<Tab> m_tabs = new List<Tab>();
		private readonly LinearLayout m_strip;
		private Android.Support.V4.View.ViewPager m_pager;

		public event EventHandler<TabSelectedEventArgs> TabSelected;
		public event EventHandler<TabSelectedEventArgs> TabUnselected;

		public TabLayout(Context context) : this(context, null) { }
		public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			m_strip = new LinearLayout(context) { Orientation = Orientation.Horizontal };
			AddView(m_strip);
		}
		protected TabLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public int SelectedTabPosition { get; private set; } = -1;
		public int TabCount { get { return m_tabs.Count; } }
		public Tab GetTabAt(int index) { return index >= 0 && index < m_tabs.Count ? m_tabs[index] : null; }

		public Tab NewTab()
		{
			Tab tab = new Tab { Owner = this, View = new TextView(Context) { Clickable = true } };
			tab.View.Click += (s, e) => Select(tab.Position);
			return tab;
		}

		public void AddTab(Tab tab)
		{
			tab.Position = m_tabs.Count;
			m_tabs.Add(tab);
			m_strip.AddView(tab.View);
			if (SelectedTabPosition < 0)
				SelectedTabPosition = 0;
		}

		/// <summary>One tab per page, titled with the adapter's page titles; tabs and pages follow each other.</summary>
		public void SetupWithViewPager(Android.Support.V4.View.ViewPager viewPager)
		{
			m_pager = viewPager;
			m_tabs.Clear();
			m_strip.RemoveAllViews();
			SelectedTabPosition = -1;
			if (viewPager == null || viewPager.Adapter == null)
				return;
			for (int i = 0; i < viewPager.Adapter.Count; i++)
			{
				Tab tab = NewTab();
				Java.Lang.ICharSequence title = viewPager.Adapter.GetPageTitleFormatted(i);
				tab.View.Text = title == null ? "" : title.ToString();
				AddTab(tab);
			}
			SelectedTabPosition = viewPager.CurrentItem;
			viewPager.PageSelected += (s, e) => Select(e.Position);
			viewPager.Adapter.Changed += (s, e) => RefreshTitles();
		}

		/// <summary>The adapter's data changed: the tabs take its page titles again.</summary>
		private void RefreshTitles()
		{
			Android.Support.V4.View.PagerAdapter adapter = m_pager == null ? null : m_pager.Adapter;
			if (adapter == null)
				return;
			while (m_tabs.Count < adapter.Count)
				AddTab(NewTab());
			for (int i = 0; i < m_tabs.Count && i < adapter.Count; i++)
			{
				Java.Lang.ICharSequence title = adapter.GetPageTitleFormatted(i);
				m_tabs[i].View.Text = title == null ? "" : title.ToString();
			}
		}

		internal void Select(int position)
		{
			if (position == SelectedTabPosition || position < 0 || position >= m_tabs.Count)
				return;
			int old = SelectedTabPosition;
			SelectedTabPosition = position;
			if (old >= 0 && TabUnselected != null)
				TabUnselected(this, new TabSelectedEventArgs(m_tabs[old]));
			if (m_pager != null)
				m_pager.CurrentItem = position;
			if (TabSelected != null)
				TabSelected(this, new TabSelectedEventArgs(m_tabs[position]));
		}

		public void SetSelectedTabIndicatorColor(Color color) { }
		public void SetSelectedTabIndicatorHeight(int height) { }
		public void SetTabTextColors(Color normalColor, Color selectedColor) { }
	}

	/// <summary>The drawer's menu and its header view (inflated from app:headerLayout).</summary>
	public partial class NavigationView : FrameLayout
	{
		private readonly List<Android.Views.View> m_headers = new List<Android.Views.View>();

		public NavigationView(Context context) : this(context, null) { }
		public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Menu = new HostMenu(context);
			int header = attrs == null ? 0 : attrs.GetAttributeResourceValue("http://schemas.android.com/apk/res-auto", "headerLayout", 0);
			if (header != 0)
				InflateHeaderView(header);
		}
		protected NavigationView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public IMenu Menu { get; private set; }
		public Android.Views.View GetHeaderView(int index) { return index >= 0 && index < m_headers.Count ? m_headers[index] : null; }

		public Android.Views.View InflateHeaderView(int res)
		{
			Android.Views.View v = LayoutInflater.From(Context).Inflate(res, this, false);
			m_headers.Add(v);
			AddView(v);
			return v;
		}
	}
}

namespace Android.Support.V4.View
{
	public static partial class GravityCompat
	{
		public const int Start = 8388611;
		public const int End = 8388613;
	}
}

namespace Android.Support.V4.Widget
{
	/// <summary>A layout with a drawer that opens and closes (the drawer is the child with a layout_gravity).</summary>
	public partial class DrawerLayout : ViewGroup
	{
		public const int LockModeUnlocked = 0;
		public const int LockModeLockedClosed = 1;

		public event EventHandler DrawerOpened;
		public event EventHandler DrawerClosed;

		public DrawerLayout(Context context) : base(context) { }
		public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected DrawerLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public int DrawerLockMode { get; private set; }

		private bool m_open;

		public void SetDrawerLockMode(int lockMode) { DrawerLockMode = lockMode; if (lockMode == LockModeLockedClosed) m_open = false; }

		public void OpenDrawer(int gravity)
		{
			if (m_open || DrawerLockMode == LockModeLockedClosed)
				return;
			m_open = true;
			if (DrawerOpened != null) DrawerOpened(this, EventArgs.Empty);
		}

		public void CloseDrawer(int gravity)
		{
			if (!m_open)
				return;
			m_open = false;
			if (DrawerClosed != null) DrawerClosed(this, EventArgs.Empty);
		}
	}
}

namespace Android.Support.V4.Content
{
	public partial class FileProvider : Java.Lang.Object
	{
		/// <summary>A content uri naming the file (the host reads the path back from it).</summary>
		public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
		{
			return Android.Net.Uri.Parse("content://" + authority + "/files" + file.AbsolutePath);
		}
	}
}

namespace Android.Support.V7.Widget
{
	public partial class Toolbar : ViewGroup
	{
		public Toolbar(Context context) : base(context) { }
		public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected Toolbar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public string Title { get; set; }
		public void SetContentInsetsAbsolute(int contentInsetLeft, int contentInsetRight) { }
	}
}

namespace Android.Support.V7.View.Menu
{
	public partial class ActionMenuItemView : Android.Widget.TextView
	{
		public ActionMenuItemView(Context context) : base(context) { }
		public ActionMenuItemView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected ActionMenuItemView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}
}

namespace Android.Support.V7.App
{
	public abstract partial class ActionBar : Java.Lang.Object
	{
		public abstract void SetHomeAsUpIndicator(int resId);
		public abstract void SetDisplayHomeAsUpEnabled(bool showHomeAsUp);
		public abstract void SetDisplayShowHomeEnabled(bool showHome);
	}

	internal sealed partial class ToolbarActionBar : ActionBar
	{
		public int HomeAsUpIndicator;
		public bool HomeAsUp;
		public bool ShowHome;
		public override void SetHomeAsUpIndicator(int resId) { HomeAsUpIndicator = resId; }
		public override void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { HomeAsUp = showHomeAsUp; }
		public override void SetDisplayShowHomeEnabled(bool showHome) { ShowHome = showHome; }
	}

	public partial class AppCompatActivity
	{
		public ActionBar SupportActionBar { get; private set; }
		public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar) { SupportActionBar = toolbar == null ? null : new ToolbarActionBar(); }
	}
}
