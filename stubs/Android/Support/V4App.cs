// Stand-in for Android.Support.V4.App (FragmentActivity, Fragment, FragmentManager,
// FragmentPagerAdapter) and V7.App.AppCompatActivity: the fragments a pager adapter gives get
// OnCreate/OnCreateView, and their views are put into the pager.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Support.V4.App
{
	public partial class FragmentActivity : Android.App.Activity
	{
		private FragmentManager m_fragmentManager;

		public FragmentActivity() { }
		protected FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public FragmentManager SupportFragmentManager
		{
			get { return m_fragmentManager ?? (m_fragmentManager = new FragmentManager(this)); }
		}
	}

	public partial class Fragment : Java.Lang.Object
	{
		public Fragment() { }
		protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public FragmentActivity Activity { get; internal set; }
		public Android.Views.View View { get; internal set; }
		public Android.Content.Res.Resources Resources { get { return Activity.Resources; } }

		public virtual Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }
		public virtual void OnResume() { }
		public virtual void OnPause() { }
		public string GetString(int resId) { return Resources.GetString(resId); }
		public void StartActivityForResult(Intent intent, int requestCode) { Activity.StartActivityForResult(intent, requestCode); }

		/// <summary>Creates the fragment's view, puts it into the container and resumes it.</summary>
		internal void Attach(FragmentActivity activity, ViewGroup container)
		{
			if (View != null)
				return;
			Activity = activity;
			View = OnCreateView(LayoutInflater.From(activity), container, null);
			if (View != null && container != null && View.Parent == null)
				container.AddView(View);
			OnResume();
		}
	}

	public partial class FragmentManager : Java.Lang.Object
	{
		private readonly FragmentActivity m_activity;
		private readonly List<Fragment> m_fragments = new List<Fragment>();

		internal FragmentManager(FragmentActivity activity) { m_activity = activity; }

		public IList<Fragment> Fragments { get { return m_fragments; } }
		internal FragmentActivity Activity { get { return m_activity; } }
	}

	/// <summary>A pager adapter whose pages are fragments; the pager asks it for each page's view.</summary>
	public abstract partial class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
	{
		private readonly FragmentManager m_manager;

		protected FragmentPagerAdapter(FragmentManager fm) { m_manager = fm; }
		protected FragmentPagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public abstract Fragment GetItem(int position);

		public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
		{
			Fragment f = GetItem(position);
			if (m_manager != null && !m_manager.Fragments.Contains(f))
				m_manager.Fragments.Add(f);
			FragmentActivity activity = m_manager != null ? m_activityOf(m_manager) : null;
			f.Attach(activity ?? container.Context as FragmentActivity, container);
			return f;
		}

		private static FragmentActivity m_activityOf(FragmentManager m) { return m.Activity; }
	}
}

namespace Android.Support.V7.App
{
	public partial class AppCompatActivity : Android.Support.V4.App.FragmentActivity
	{
		public AppCompatActivity() { }
		protected AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}
}
