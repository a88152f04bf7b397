// Stand-in for Android.Views.ViewGroup: a view holding children in order, with layout params.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public partial class ViewGroup : View, IViewParent, IViewManager
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr) { }
        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal IList<View> Children { get { return children; } }
        public int ChildCount { get { return children.Count; } }
        public View GetChildAt(int index) { return index >= 0 && index < children.Count ? children[index] : null; }
        public int IndexOfChild(View child) { return children.IndexOf(child); }
        public bool MotionEventSplittingEnabled { get; set; }
        public DescendantFocusability DescendantFocusability { get; set; }
        IViewParent IViewParent.Parent { get { return ParentGroup; } }
        public override bool HasFocus { get { if (IsFocused) return true; foreach (View c in children) if (c.HasFocus) return true; return false; } }

        public virtual void AddView(View child) { AddView(child, -1); }
        public virtual void AddView(View child, int index) { AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams()); }
        public virtual void AddView(View child, int width, int height) { var p = GenerateDefaultLayoutParams(); p.Width = width; p.Height = height; AddView(child, -1, p); }
        public virtual void AddView(View child, LayoutParams @params) { AddView(child, -1, @params); }
        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child == null) throw new Java.Lang.IllegalArgumentException("Cannot add a null child view to a ViewGroup");
            if (child.ParentGroup != null) throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.LayoutParameters = @params;
            if (index < 0 || index > children.Count) children.Add(child); else children.Insert(index, child);
            child.ParentGroup = this;
            OnViewAdded(child);
            if (IsAttachedToWindow) child.DispatchAttached();
        }
        public virtual void OnViewAdded(View child) { }
        public virtual void OnViewRemoved(View child) { }
        void IViewManager.UpdateViewLayout(View view, LayoutParams @params) { view.LayoutParameters = @params; }
        public void UpdateViewLayout(View view, LayoutParams @params) { view.LayoutParameters = @params; }

        public virtual void RemoveView(View view)
        {
            if (children.Remove(view))
            {
                bool attached = IsAttachedToWindow;
                view.ParentGroup = null;
                OnViewRemoved(view);
                if (attached) view.DispatchDetached();
            }
        }
        public virtual void RemoveViewAt(int index) { RemoveView(children[index]); }
        public virtual void RemoveViews(int start, int count) { for (int i = 0; i < count; i++) RemoveViewAt(start); }
        public virtual void RemoveAllViews() { while (children.Count > 0) RemoveViewAt(children.Count - 1); }

        protected virtual LayoutParams GenerateDefaultLayoutParams() { return new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent); }
        public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs) { return new LayoutParams(Context, attrs); }
        public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept) { }
        public virtual bool OnInterceptTouchEvent(MotionEvent ev) { return false; }
        protected override void OnLayout(bool changed, int l, int t, int r, int b) { }

        protected internal override View FindViewTraversal(int id)
        {
            if (id == Id) return this;
            foreach (View c in children) { View v = c.FindViewTraversal(id); if (v != null) return v; }
            return null;
        }
        protected internal override View FindViewWithTagTraversal(Java.Lang.Object tag)
        {
            View me = base.FindViewWithTagTraversal(tag);
            if (me != null) return me;
            foreach (View c in children) { View v = c.FindViewWithTagTraversal(tag); if (v != null) return v; }
            return null;
        }

        /// <summary>A touch goes to the children first (last drawn first), then to this view.</summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            if (!OnInterceptTouchEvent(e))
                for (int i = children.Count - 1; i >= 0; i--)
                {
                    View c = children[i];
                    if (c.Visibility == ViewStates.Visible && c.Contains(e) && c.DispatchTouchEvent(e)) return true;
                }
            return base.DispatchTouchEvent(e);
        }

        public partial class LayoutParams : Java.Lang.Object
        {
            public const int FillParent = -1;
            public const int MatchParent = -1;
            public const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) { Width = source.Width; Height = source.Height; }
            public LayoutParams(Context c, IAttributeSet attrs)
            {
                Width = Size(attrs, "layout_width");
                Height = Size(attrs, "layout_height");
            }
            internal static int Size(IAttributeSet attrs, string name)
            {
                string v = attrs == null ? null : attrs.GetAttributeValue(LayoutInflater.AndroidNs, name);
                if (v == null || v == "wrap_content") return WrapContent;
                if (v == "match_parent" || v == "fill_parent") return MatchParent;
                return (int)Android.Content.Res.Resources.System.ParseDimension(v);
            }
            public int Width;
            public int Height;
        }

        public partial class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                var m = source as MarginLayoutParams;
                if (m != null) SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
            }
            public MarginLayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                int all = Margin(attrs, "layout_margin", 0);
                LeftMargin = Margin(attrs, "layout_marginLeft", all);
                TopMargin = Margin(attrs, "layout_marginTop", all);
                RightMargin = Margin(attrs, "layout_marginRight", all);
                BottomMargin = Margin(attrs, "layout_marginBottom", all);
            }
            static int Margin(IAttributeSet attrs, string name, int def)
            {
                string v = attrs == null ? null : attrs.GetAttributeValue(LayoutInflater.AndroidNs, name);
                return v == null ? def : (int)Android.Content.Res.Resources.System.ParseDimension(v);
            }
            public int LeftMargin;
            public int TopMargin;
            public int RightMargin;
            public int BottomMargin;
            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
        }
    }

    public enum DescendantFocusability { BeforeDescendants = 131072 }

    public partial class View
    {
        /// <summary>Whether a touch at the event's point falls on this view (never, if it has no size).</summary>
        internal bool Contains(MotionEvent e)
        {
            if (Width <= 0 || Height <= 0) return false;
            int[] at = new int[2];
            GetLocationOnScreen(at);
            return e.RawX >= at[0] && e.RawX < at[0] + Width && e.RawY >= at[1] && e.RawY < at[1] + Height;
        }
    }

    /// <summary>The root of a window: holds the content view, knows the focused view.</summary>
    public sealed partial class DecorView : ViewGroup
    {
        internal View Focused;
        internal bool Attached;
        internal readonly Android.OS.IBinder Token = new WindowBinder();
        public DecorView(Context context) : base(context) { }
    }
}
