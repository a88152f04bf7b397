// Stand-in for Android.Support.V4.App (FragmentActivity, Fragment, FragmentManager,
// FragmentPagerAdapter) and V7.App.AppCompatActivity: fragments added through the manager or a
// pager adapter get OnCreate/OnCreateView, and their views are put into the container.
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
		public Context Context { get { return Activity; } }
		public Android.Views.View View { get; internal set; }
		public Bundle Arguments { get; set; }
		public bool IsAdded { get { return Activity != null; } }
		public bool UserVisibleHint { get; set; } = true;
		public Android.Content.Res.Resources Resources { get { return Activity.Resources; } }
		public FragmentManager FragmentManager { get { return Activity == null ? null : Activity.SupportFragmentManager; } }

		public virtual void OnAttach(Context context) { }
		public virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }
		public virtual void OnViewCreated(Android.Views.View view, Bundle savedInstanceState) { }
		public virtual void OnActivityCreated(Bundle savedInstanceState) { }
		public virtual void OnStart() { }
		public virtual void OnResume() { }
		public virtual void OnPause() { }
		public virtual void OnStop() { }
		public virtual void OnDestroyView() { }
		public virtual void OnDestroy() { }
		public virtual void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data) { }
		public virtual void SetUserVisibleHint(bool isVisibleToUser) { UserVisibleHint = isVisibleToUser; }
		public string GetString(int resId) { return Resources.GetString(resId); }
		public void StartActivity(Intent intent) { Activity.StartActivity(intent); }
		public void StartActivityForResult(Intent intent, int requestCode) { Activity.StartActivityForResult(intent, requestCode); }

		/// <summary>Runs the fragment's creation and puts its view into the container.</summary>
		internal void Attach(FragmentActivity activity, ViewGroup container)
		{
			if (View != null)
				return;
			Activity = activity;
			OnAttach(activity);
			OnCreate(null);
			View = OnCreateView(LayoutInflater.From(activity), container, null);
			if (View != null)
			{
				if (container != null && View.Parent == null)
					container.AddView(View);
				OnViewCreated(View, null);
			}
			OnActivityCreated(null);
			OnStart();
			OnResume();
		}
	}

	public partial class FragmentManager : Java.Lang.Object
	{
		private readonly FragmentActivity m_activity;
		private readonly List<Fragment> m_fragments = new List<Fragment>();

		internal FragmentManager(FragmentActivity activity) { m_activity = activity; }

		public IList<Fragment> Fragments { get { return m_fragments; } }
		public FragmentTransaction BeginTransaction() { return new FragmentTransaction(this); }
		public bool ExecutePendingTransactions() { return true; }
		public Fragment FindFragmentByTag(string tag) { return m_fragments.Find(f => f.Tag == tag); }

		internal void Add(int containerViewId, Fragment fragment, string tag)
		{
			fragment.Tag = tag;
			if (!m_fragments.Contains(fragment))
				m_fragments.Add(fragment);
			ViewGroup container = containerViewId == 0 ? null : m_activity.FindViewById(containerViewId) as ViewGroup;
			fragment.Attach(m_activity, container);
		}

		internal void Remove(Fragment fragment)
		{
			m_fragments.Remove(fragment);
			if (fragment.View != null && fragment.View.Parent is ViewGroup)
				((ViewGroup)fragment.View.Parent).RemoveView(fragment.View);
			fragment.OnPause(); fragment.OnStop(); fragment.OnDestroyView(); fragment.OnDestroy();
			fragment.View = null;
		}
	}

	public partial class Fragment
	{
		internal string Tag { get; set; }
	}

	public partial class FragmentTransaction : Java.Lang.Object
	{
		private readonly FragmentManager m_manager;
		private readonly List<Action> m_ops = new List<Action>();

		internal FragmentTransaction(FragmentManager manager) { m_manager = manager; }

		public FragmentTransaction Add(int containerViewId, Fragment fragment) { return Add(containerViewId, fragment, null); }
		public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) { m_ops.Add(() => m_manager.Add(containerViewId, fragment, tag)); return this; }
		public FragmentTransaction Replace(int containerViewId, Fragment fragment) { return Replace(containerViewId, fragment, null); }
		public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
		{
			m_ops.Add(() =>
			{
				foreach (Fragment f in new List<Fragment>(m_manager.Fragments))
					m_manager.Remove(f);
				m_manager.Add(containerViewId, fragment, tag);
			});
			return this;
		}
		public FragmentTransaction Remove(Fragment fragment) { m_ops.Add(() => m_manager.Remove(fragment)); return this; }
		public FragmentTransaction AddToBackStack(string name) { return this; }
		public int Commit() { foreach (Action op in m_ops) op(); m_ops.Clear(); return 0; }
		public int CommitAllowingStateLoss() { return Commit(); }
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

	public partial class FragmentManager
	{
		internal FragmentActivity Activity { get { return m_activity; } }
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
