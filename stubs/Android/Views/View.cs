// Stand-in for Android.Views.View/ViewGroup: views keep their state and raise their events when the
// host acts on them (PerformClick, PerformLongClick, DispatchTouchEvent). Nothing is drawn.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public partial class View : Java.Lang.Object
    {
        public const int NoId = -1;

        public partial interface IOnClickListener : IJavaObject { void OnClick(View v); }
        public partial interface IOnLongClickListener : IJavaObject { bool OnLongClick(View v); }
        public partial interface IOnTouchListener : IJavaObject { bool OnTouch(View v, MotionEvent e); }
        public partial interface IOnFocusChangeListener : IJavaObject { void OnFocusChange(View v, bool hasFocus); }
        public partial interface IOnKeyListener : IJavaObject { bool OnKey(View v, [GeneratedEnum] Keycode keyCode, KeyEvent e); }

        public partial class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }
        public partial class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; private set; }
        }
        public partial class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; private set; }
        }
        public partial class KeyEventArgs : EventArgs
        {
            public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e) { Handled = handled; KeyCode = keyCode; Event = e; }
            public bool Handled { get; set; }
            public Keycode KeyCode { get; private set; }
            public KeyEvent Event { get; private set; }
        }

        /// <summary>Measure specs: the mode in the top two bits, the size in the rest.</summary>
        public static partial class MeasureSpec
        {
            const int ModeMask = 0x3 << 30;
            public static int MakeMeasureSpec(int size, [GeneratedEnum] MeasureSpecMode mode) { return (size & ~ModeMask) | ((int)mode & ModeMask); }
            public static MeasureSpecMode GetMode(int measureSpec) { return (MeasureSpecMode)(measureSpec & ModeMask); }
            public static int GetSize(int measureSpec) { return measureSpec & ~ModeMask; }
        }

        readonly Context context;
        ViewStates visibility = ViewStates.Visible;
        bool enabled = true;
        bool focused;
        IOnClickListener clickListener;
        IOnLongClickListener longClickListener;
        IOnTouchListener touchListener;
        IOnFocusChangeListener focusListener;
        IOnKeyListener keyListener;
        ViewGroup.LayoutParams layoutParams;
        internal ViewGroup ParentGroup;
        int measuredWidth, measuredHeight;
        int left, top, right, bottom;
        int paddingLeft, paddingTop, paddingRight, paddingBottom;

        public View(Context context) { this.context = context; }
        public View(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context)
        {
            if (attrs != null) ApplyAttributes(attrs);
        }
        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs, defStyleAttr) { }
        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { context = Android.App.Application.Context; }

        /// <summary>The attributes every view takes from its layout XML.</summary>
        void ApplyAttributes(IAttributeSet attrs)
        {
            int id = attrs.GetIdAttributeResourceValue(NoId);
            if (id != NoId) Id = id;
            string v = attrs.GetAttributeValue(LayoutInflater.AndroidNs, "visibility");
            if (v == "gone") visibility = ViewStates.Gone;
            else if (v == "invisible") visibility = ViewStates.Invisible;
            enabled = attrs.GetAttributeBooleanValue(LayoutInflater.AndroidNs, "enabled", true);
            string tag = attrs.GetAttributeValue(LayoutInflater.AndroidNs, "tag");
            if (tag != null) Tag = new Java.Lang.String(tag);
            Clickable = attrs.GetAttributeBooleanValue(LayoutInflater.AndroidNs, "clickable", Clickable);
            Focusable = attrs.GetAttributeBooleanValue(LayoutInflater.AndroidNs, "focusable", Focusable);
            int p = Dimension(attrs, "padding", -1);
            if (p >= 0) paddingLeft = paddingTop = paddingRight = paddingBottom = p;
            paddingLeft = Dimension(attrs, "paddingLeft", paddingLeft);
            paddingTop = Dimension(attrs, "paddingTop", paddingTop);
            paddingRight = Dimension(attrs, "paddingRight", paddingRight);
            paddingBottom = Dimension(attrs, "paddingBottom", paddingBottom);
        }

        static int Dimension(IAttributeSet attrs, string name, int def)
        {
            string v = attrs.GetAttributeValue(LayoutInflater.AndroidNs, name);
            return v == null ? def : (int)Android.Content.Res.Resources.System.ParseDimension(v);
        }

        public Context Context { get { return context; } }
        public virtual Android.Content.Res.Resources Resources { get { return context != null ? context.Resources : Android.Content.Res.Resources.System; } }
        public virtual int Id { get; set; } = NoId;
        public virtual Java.Lang.Object Tag { get; set; }
        public virtual ViewStates Visibility { get { return visibility; } set { visibility = value; } }
        public virtual bool Enabled { get { return enabled; } set { enabled = value; } }
        public virtual bool Clickable { get; set; }
        public virtual bool LongClickable { get; set; }
        public virtual bool Focusable { get; set; }
        bool focusableInTouchMode;
        /// <summary>Focusable in touch mode (a tap gives it focus); setting it true makes the view focusable.</summary>
        public virtual bool FocusableInTouchMode { get { return focusableInTouchMode; } set { focusableInTouchMode = value; if (value) Focusable = true; } }
        public virtual bool Selected { get; set; }
        public bool IsFocused { get { return focused; } }
        public virtual bool HasFocus { get { return focused; } }
        public bool IsShown
        {
            get
            {
                for (View v = this; v != null; v = v.ParentGroup) if (v.visibility != ViewStates.Visible) return false;
                return true;
            }
        }
        public virtual float Alpha { get; set; } = 1f;
        public virtual float Rotation { get; set; }
        public virtual float Elevation { get; set; }
        public virtual int MinimumHeight { get; set; }
        public virtual int MinimumWidth { get; set; }
        public bool KeepScreenOn { get; set; }

        public virtual ViewGroup.LayoutParams LayoutParameters { get { return layoutParams; } set { layoutParams = value; } }
        public IViewParent Parent { get { return ParentGroup; } }
        public View RootView { get { View v = this; while (v.ParentGroup != null) v = v.ParentGroup; return v; } }
        public IBinder WindowToken { get { return RootView is DecorView ? ((DecorView)RootView).Token : null; } }
        public Handler Handler { get { return new Handler(Looper.MainLooper); } }
        public bool IsAttachedToWindow { get { var d = RootView as DecorView; return d != null && d.Attached; } }

        // ----- geometry: kept, not computed by a renderer
        public int Left { get { return left; } set { left = value; } }
        public int Top { get { return top; } set { top = value; } }
        public int Right { get { return right; } set { right = value; } }
        public int Bottom { get { return bottom; } set { bottom = value; } }
        public int Width { get { return right - left; } }
        public int Height { get { return bottom - top; } }
        public int MeasuredWidth { get { return measuredWidth; } }
        public int MeasuredHeight { get { return measuredHeight; } }
        public virtual int PaddingLeft { get { return paddingLeft; } }
        public virtual int PaddingTop { get { return paddingTop; } }
        public virtual int PaddingRight { get { return paddingRight; } }
        public virtual int PaddingBottom { get { return paddingBottom; } }
        public virtual int ScrollX { get; set; }
        public virtual int ScrollY { get; set; }
        public virtual void ScrollTo(int x, int y) { int ox = ScrollX, oy = ScrollY; ScrollX = x; ScrollY = y; OnScrollChanged(x, y, ox, oy); }
        protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt) { }
        public virtual void SetPadding(int left, int top, int right, int bottom) { paddingLeft = left; paddingTop = top; paddingRight = right; paddingBottom = bottom; }
        public void Measure(int widthMeasureSpec, int heightMeasureSpec) { OnMeasure(widthMeasureSpec, heightMeasureSpec); }
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            SetMeasuredDimension(GetDefaultSize(MinimumWidth, widthMeasureSpec), GetDefaultSize(MinimumHeight, heightMeasureSpec));
        }
        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight) { this.measuredWidth = measuredWidth; this.measuredHeight = measuredHeight; }
        public static int GetDefaultSize(int size, int measureSpec)
        {
            MeasureSpecMode mode = MeasureSpec.GetMode(measureSpec);
            return mode == MeasureSpecMode.AtMost || mode == MeasureSpecMode.Exactly ? MeasureSpec.GetSize(measureSpec) : size;
        }
        public void Layout(int l, int t, int r, int b)
        {
            bool changed = l != left || t != top || r != right || b != bottom;
            int ow = Width, oh = Height;
            left = l; top = t; right = r; bottom = b;
            if (changed && (ow != Width || oh != Height)) OnSizeChanged(Width, Height, ow, oh);
            OnLayout(changed, l, t, r, b);
        }
        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }
        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }
        public void GetLocationOnScreen(int[] location) { GetLocationInWindow(location); }
        public void GetLocationInWindow(int[] location)
        {
            int x = 0, y = 0;
            for (View v = this; v != null; v = v.ParentGroup) { x += v.left; y += v.top; }
            location[0] = x; location[1] = y;
        }
        public virtual void Invalidate() { }
        public virtual void RequestLayout() { }
        public void SetWillNotDraw(bool willNotDraw) { }

        // ----- finding
        public View FindViewById(int id) { return FindViewTraversal(id); }
        public T FindViewById<T>(int id) where T : View { return FindViewById(id) as T; }
        internal protected virtual View FindViewTraversal(int id) { return id == Id ? this : null; }
        public View FindViewWithTag(Java.Lang.Object tag) { return FindViewWithTagTraversal(tag); }
        internal protected virtual View FindViewWithTagTraversal(Java.Lang.Object tag) { return tag != null && Tag != null && tag.Equals(Tag) ? this : null; }

        // ----- events
        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<FocusChangeEventArgs> FocusChange;
        public event EventHandler<KeyEventArgs> KeyPress;

        public void SetOnClickListener(IOnClickListener l) { clickListener = l; if (l != null) Clickable = true; }
        public void SetOnLongClickListener(IOnLongClickListener l) { longClickListener = l; if (l != null) LongClickable = true; }
        public void SetOnTouchListener(IOnTouchListener l) { touchListener = l; }
        public void SetOnKeyListener(IOnKeyListener l) { keyListener = l; }
        public IOnFocusChangeListener OnFocusChangeListener { get { return focusListener; } set { focusListener = value; } }
        public bool HasOnClickListeners { get { return clickListener != null || Click != null; } }

        /// <summary>Runs the click listener and the Click handlers; false if there is none.</summary>
        public virtual bool PerformClick()
        {
            bool any = false;
            if (clickListener != null) { clickListener.OnClick(this); any = true; }
            var c = Click;
            if (c != null) { c(this, EventArgs.Empty); any = true; }
            return any;
        }

        public virtual bool PerformLongClick()
        {
            bool handled = false;
            if (longClickListener != null) handled = longClickListener.OnLongClick(this);
            var lc = LongClick;
            if (!handled && lc != null) { var a = new LongClickEventArgs(true); lc(this, a); handled = a.Handled; }
            return handled;
        }

        /// <summary>Gives a touch to the touch listener/handlers, then to OnTouchEvent.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (touchListener != null && enabled && touchListener.OnTouch(this, e)) return true;
            var t = Touch;
            if (t != null && enabled) { var a = new TouchEventArgs(true, e); t(this, a); if (a.Handled) return true; }
            return OnTouchEvent(e);
        }

        /// <summary>A tap: down then up. On the up a view focusable in touch mode that has no focus takes
        /// it (and does not click); else a clickable, enabled view clicks.</summary>
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (!enabled) return Clickable || LongClickable;
            if (e.Action == MotionEventActions.Up && (Clickable || HasOnClickListeners || FocusableInTouchMode))
            {
                bool focusTaken = false;
                if (Focusable && FocusableInTouchMode && !IsFocused) focusTaken = RequestFocus();
                if (!focusTaken) PerformClick();
                return true;
            }
            return Clickable || LongClickable || HasOnClickListeners;
        }

        public virtual bool DispatchKeyEvent(KeyEvent e)
        {
            if (keyListener != null && keyListener.OnKey(this, e.KeyCode, e)) return true;
            var k = KeyPress;
            if (k != null) { var a = new KeyEventArgs(true, e.KeyCode, e); k(this, a); if (a.Handled) return true; }
            return e.Action == KeyEventActions.Down ? OnKeyDown(e.KeyCode, e) : OnKeyUp(e.KeyCode, e);
        }
        public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e) { return false; }
        public virtual bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e) { return false; }
        public virtual bool OnKeyPreIme([GeneratedEnum] Keycode keyCode, KeyEvent e) { return false; }

        public bool RequestFocus() { return RequestFocus(FocusSearchDirection.Down); }
        public bool RequestFocus(FocusSearchDirection direction)
        {
            View root = RootView;
            View old = root is DecorView ? ((DecorView)root).Focused : null;
            if (old == this) return true;
            if (old != null) old.SetFocused(false, direction);
            SetFocused(true, direction);
            if (root is DecorView) ((DecorView)root).Focused = this;
            return true;
        }
        public virtual void ClearFocus()
        {
            if (!focused) return;
            View root = RootView;
            if (root is DecorView && ((DecorView)root).Focused == this) ((DecorView)root).Focused = null;
            SetFocused(false, FocusSearchDirection.Down);
        }
        internal void SetFocused(bool gain, FocusSearchDirection direction)
        {
            focused = gain;
            OnFocusChangedCore(gain, direction);
            if (focusListener != null) focusListener.OnFocusChange(this, gain);
            var f = FocusChange;
            if (f != null) f(this, new FocusChangeEventArgs(gain));
        }
        /// <summary>The focus change reaches OnFocusChanged (declared with the Graphics part of View).</summary>
        partial void OnFocusChangedPartial(bool gainFocus, FocusSearchDirection direction);
        void OnFocusChangedCore(bool gainFocus, FocusSearchDirection direction) { OnFocusChangedPartial(gainFocus, direction); }

        public bool Post(Action action) { return Handler.Post(action); }
        public bool Post(Java.Lang.IRunnable action) { return Handler.Post(action); }
        public bool PostDelayed(Action action, long delayMillis) { return Handler.PostDelayed(action, delayMillis); }
        public bool PostDelayed(Java.Lang.IRunnable action, long delayMillis) { return Handler.PostDelayed(action, delayMillis); }
        public bool RemoveCallbacks(Action action) { Handler.RemoveCallbacks(action); return true; }

        // ----- inflation and state
        protected virtual void OnFinishInflate() { }
        internal void FinishInflate() { OnFinishInflate(); }
        protected virtual void OnAttachedToWindow() { }
        protected virtual void OnDetachedFromWindow() { }
        internal void DispatchAttached() { OnAttachedToWindow(); var g = this as ViewGroup; if (g != null) foreach (View c in new List<View>(g.Children)) c.DispatchAttached(); }
        internal void DispatchDetached() { var g = this as ViewGroup; if (g != null) foreach (View c in new List<View>(g.Children)) c.DispatchDetached(); OnDetachedFromWindow(); }
        protected virtual IParcelable OnSaveInstanceState() { return null; }
        protected virtual void OnRestoreInstanceState(IParcelable state) { }

        public partial class BaseSavedState : Android.Views.AbsSavedState
        {
            public BaseSavedState(IParcelable superState) : base(superState) { }
            public BaseSavedState(Parcel source) : base(source) { }
        }

        public static View Inflate(Context context, int resource, ViewGroup root) { return LayoutInflater.From(context).Inflate(resource, root); }

        public override string ToString() { return GetType().Name + "{" + (Id == NoId ? "" : "id=" + Id) + "}"; }
    }

    public partial class AbsSavedState : Java.Lang.Object, IParcelable
    {
        readonly IParcelable superState;
        protected AbsSavedState(IParcelable superState) { this.superState = superState; }
        protected AbsSavedState(Parcel source) { superState = source.ReadParcelable(null) as IParcelable; }
        public IParcelable SuperState { get { return superState; } }
        public int DescribeContents() { return 0; }
        public virtual void WriteToParcel(Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags) { dest.WriteParcelable(superState, 0); }
    }

    public partial interface IViewParent : IJavaObject
    {
        IViewParent Parent { get; }
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    public partial interface IViewManager : IJavaObject
    {
        void AddView(View view, ViewGroup.LayoutParams @params);
        void RemoveView(View view);
        void UpdateViewLayout(View view, ViewGroup.LayoutParams @params);
    }

    public enum MeasureSpecMode { Unspecified = 0, Exactly = 1073741824, AtMost = -2147483648 }
    public enum FocusSearchDirection { Left = 17, Up = 33, Right = 66, Down = 130 }

    internal sealed class WindowBinder : Java.Lang.Object, IBinder { }
}

namespace Android.OS
{
    public partial interface IBinder : IJavaObject { }
}
