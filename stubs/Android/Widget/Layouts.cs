// Stand-in for the Android.Widget layouts (LinearLayout, RelativeLayout, FrameLayout, ScrollView,
// HorizontalScrollView) and their LayoutParams: they hold children and settings; nothing is measured.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public enum Orientation { Horizontal = 0, Vertical = 1 }

	public enum LayoutRules
	{
		LeftOf = 0, RightOf = 1, Above = 2, Below = 3, AlignBaseline = 4, AlignLeft = 5, AlignTop = 6, AlignRight = 7,
		AlignBottom = 8, AlignParentLeft = 9, AlignParentTop = 10, AlignParentRight = 11, AlignParentBottom = 12,
		CenterInParent = 13, CenterHorizontal = 14, CenterVertical = 15
	}

	public partial class LinearLayout : ViewGroup
	{
		public new partial class LayoutParams : ViewGroup.MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
			public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
			{
				if (attrs != null)
					Weight = attrs.GetAttributeFloatValue(TextView.AndroidNs, "layout_weight", 0f);
			}

			public float Weight { get; set; }
			public GravityFlags Gravity { get; set; } = GravityFlags.NoGravity;
		}

		public LinearLayout(Context context) : base(context) { }
		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { InitAttrs(attrs); }
		public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { InitAttrs(attrs); }
		public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr) { InitAttrs(attrs); }
		protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		private void InitAttrs(IAttributeSet attrs)
		{
			if (attrs != null && attrs.GetAttributeValue(TextView.AndroidNs, "orientation") == "vertical")
				Orientation = Orientation.Vertical;
		}

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() { return new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent); }
		public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) { return new LayoutParams(Context, attrs); }

		public Orientation Orientation { get; set; }
		public GravityFlags Gravity { get; private set; }

		public void SetGravity(GravityFlags gravity) { Gravity = gravity; }
	}

	public partial class RelativeLayout : ViewGroup
	{
		public new partial class LayoutParams : ViewGroup.MarginLayoutParams
		{
			private readonly Dictionary<LayoutRules, int> m_rules = new Dictionary<LayoutRules, int>();

			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
			public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }

			public void AddRule(LayoutRules verb) { m_rules[verb] = -1; }
			public void AddRule(LayoutRules verb, int subject) { m_rules[verb] = subject; }
		}

		public RelativeLayout(Context context) : base(context) { }
		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected RelativeLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() { return new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent); }
		public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) { return new LayoutParams(Context, attrs); }

		public GravityFlags Gravity { get; private set; }
		public void SetGravity(GravityFlags gravity) { Gravity = gravity; }
	}

	public partial class FrameLayout : ViewGroup
	{
		public new partial class LayoutParams : ViewGroup.MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
			public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
			public GravityFlags Gravity { get; set; }
		}

		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() { return new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent); }
		public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) { return new LayoutParams(Context, attrs); }
	}

	public partial class ScrollView : FrameLayout
	{
		public ScrollView(Context context) : base(context) { }
		public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected ScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public bool FullScroll(FocusSearchDirection direction) { return true; }
		public void ScrollTo(int x, int y) { ScrollX = x; ScrollY = y; }
		public void SmoothScrollTo(int x, int y) { ScrollTo(x, y); }
	}

	public partial class HorizontalScrollView : FrameLayout
	{
		public HorizontalScrollView(Context context) : base(context) { }
		public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public HorizontalScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected HorizontalScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public bool FullScroll(FocusSearchDirection direction) { return true; }
		public void ScrollTo(int x, int y) { ScrollX = x; ScrollY = y; }
		public void SmoothScrollTo(int x, int y) { ScrollTo(x, y); }
	}
}
