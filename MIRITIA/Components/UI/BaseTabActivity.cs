/*
 * Provides a base activity for tabbed forms, which keeps the page adapter, the view pager and the
 * page indicator as settable properties and disposes the adapter when the activity is destroyed.
 * It also defines a view pager whose swiping can be switched off through PagerEnabled.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Support.V4.View;
using Android.Views.InputMethods;

namespace MIRITIA.Components.UI
{
    public class BaseTabFormActivity : BaseActivity
    {
        // access
        public BaseTabFormActivity()
            : base()
        { }

        public BaseTabFormActivity(AppBarOptions appBarOptions)
            : base(appBarOptions)
        { }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Only the adapter is disposed here; the pager and the indicator are left as they are.
            if (PageAdapter != null) PageAdapter.Dispose();
        }

        /* properties */
        public FragmentPagerAdapter PageAdapter
        {
            get { return m_PageAdapter; }
            set { m_PageAdapter = value; }
        }

        public ViewPager PageControl
        {
            get { return m_Pager; }
            set { m_Pager = value; }
        }

        public PageIndicator Indicator
        {
            get { return m_Indicator; }
            set { m_Indicator = value; }
        }

        /* data */
        private FragmentPagerAdapter m_PageAdapter;
        private ViewPager m_Pager;
        private PageIndicator m_Indicator;
    }

    /// <summary>
    /// When PagerEnabled is false, both touch overrides return false without calling the base, so
    /// the pager neither intercepts nor handles touches and cannot be swiped.
    /// </summary>
    public class AdvanceViewPager : ViewPager
    {
        public bool PagerEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Each constructor enables paging by default and refreshes the resource id values.
        /// </summary>
        public AdvanceViewPager(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { PagerEnabled = true;
            Android.Runtime.ResourceIdManager.UpdateIdValues();
        }
        public AdvanceViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { PagerEnabled = true;
            Android.Runtime.ResourceIdManager.UpdateIdValues();
        }

        public AdvanceViewPager(Context context) : base(context) { PagerEnabled = true;
            Android.Runtime.ResourceIdManager.UpdateIdValues();
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return PagerEnabled && base.OnInterceptTouchEvent(ev);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            return PagerEnabled && base.OnTouchEvent(e);
        }
    }
}
