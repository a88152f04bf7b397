// Stand-in for Android.Views Window/WindowManager/Display and the input event types: a window is a
// DecorView holding the content; input events are plain records the host makes.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public partial class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() { }
        public ContextThemeWrapper(Context @base, int themeResId) : base(@base) { ThemeResId = themeResId; }
        protected ContextThemeWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public int ThemeResId { get; private set; }
        public override void SetTheme(int resid) { ThemeResId = resid; }
    }

    public partial class Window : Java.Lang.Object
    {
        public partial interface ICallback : IJavaObject { }

        readonly Context context;
        readonly DecorView decor;
        WindowManagerLayoutParams attributes = new WindowManagerLayoutParams();

        public Window(Context context) { this.context = context; decor = new DecorView(context); }

        public Context Context { get { return context; } }
        public View DecorView { get { return decor; } }
        public View CurrentFocus { get { return decor.Focused; } }
        public WindowManagerLayoutParams Attributes { get { return attributes; } set { attributes = value; } }
        public WindowManagerFlags Flags { get { return attributes.Flags; } }
        public SoftInput SoftInputMode { get { return attributes.SoftInputMode; } }
        public IWindowManager WindowManager { get { return (IWindowManager)context.GetSystemService(Context.WindowService); } }
        public LayoutInflater LayoutInflater { get { return LayoutInflater.From(context); } }
        public ICallback Callback { get; set; }

        public void AddFlags(WindowManagerFlags flags) { attributes.Flags |= flags; }
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) { attributes.Flags = (attributes.Flags & ~mask) | (flags & mask); }
        public void SetSoftInputMode(SoftInput mode) { attributes.SoftInputMode = mode; }
        public void SetLayout(int width, int height) { attributes.Width = width; attributes.Height = height; }
        public void SetGravity(GravityFlags gravity) { attributes.Gravity = gravity; }
        public void SetTitle(Java.Lang.ICharSequence title) { }
        public void SetDimAmount(float amount) { attributes.DimAmount = amount; }

        /// <summary>The window's content: what SetContentView put in.</summary>
        public View ContentView { get { return decor.ChildCount == 0 ? null : decor.GetChildAt(0); } }

        public void SetContentView(int layoutResID)
        {
            decor.RemoveAllViews();
            LayoutInflater.From(context).Inflate(layoutResID, decor, true);
        }
        public void SetContentView(View view)
        {
            decor.RemoveAllViews();
            if (view.ParentGroup != null) view.ParentGroup.RemoveView(view);
            decor.AddView(view, view.LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }
        public void AddContentView(View view) { decor.AddView(view); }
        public View FindViewById(int id) { return decor.FindViewById(id); }
        public T FindViewById<T>(int id) where T : View { return decor.FindViewById(id) as T; }
        /// <summary>The window is first shown: its views learn they are attached. True the first time.</summary>
        internal bool Attach()
        {
            if (decor.Attached) return false;
            decor.Attached = true;
            decor.DispatchAttached();
            return true;
        }

        internal void Detach()
        {
            if (!decor.Attached) return;
            decor.DispatchDetached();
            decor.Attached = false;
        }
    }

    public partial class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
        public WindowManagerFlags Flags;
        public SoftInput SoftInputMode;
        public GravityFlags Gravity;
        public float DimAmount;
        public float Alpha = 1f;
        public int X;
        public int Y;
        public WindowManagerTypes Type;
    }

    public enum WindowManagerTypes { Application = 2, Toast = 2005 }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 128,
    }

    [Flags]
    public enum SoftInput
    {
        StateHidden = 2,
        StateVisible = 4,
        AdjustResize = 16,
    }

    public partial interface IWindowManager : IViewManager
    {
        Display DefaultDisplay { get; }
    }

    /// <summary>The window manager service: one display; views added to it are windows the host sees.</summary>
    internal sealed partial class WindowManagerImpl : Java.Lang.Object, IWindowManager
    {
        readonly Display display = new Display();
        public Display DefaultDisplay { get { return display; } }
        public void AddView(View view, ViewGroup.LayoutParams @params) { view.LayoutParameters = @params; Android.App.Host.ShowWindow(view); }
        public void RemoveView(View view) { Android.App.Host.CloseWindow(view); }
        public void UpdateViewLayout(View view, ViewGroup.LayoutParams @params) { view.LayoutParameters = @params; }
    }

    public partial class Display : Java.Lang.Object
    {
        public SurfaceOrientation Rotation { get; internal set; }
        public string Name { get { return "Built-in Screen"; } }
        public void GetMetrics(DisplayMetrics outMetrics) { outMetrics.SetTo(Android.Content.Res.Resources.System.DisplayMetrics); }
        [Obsolete] public int Width { get { return Android.Content.Res.Resources.System.DisplayMetrics.WidthPixels; } }
        [Obsolete] public int Height { get { return Android.Content.Res.Resources.System.DisplayMetrics.HeightPixels; } }
    }

    public enum SurfaceOrientation { Rotation0 = 0, Rotation90 = 1, Rotation180 = 2, Rotation270 = 3 }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        Left = 3,
        Right = 5,
        Top = 48,
        Bottom = 80,
        CenterHorizontal = 1,
        CenterVertical = 16,
        Center = 17,
        Fill = 119,
        Start = 8388611,
        End = 8388613,
    }

    public enum KeyEventActions { Down = 0, Up = 1, Multiple = 2 }

    public enum Keycode
    {
        Unknown = 0,
        Home = 3,
        Back = 4,
        Call = 5,
        Num0 = 7,
        Num9 = 16,
        Star = 17,
        Power = 26,
        Camera = 27,
        Clear = 28,
        A = 29,
        B = 30,
        C = 31,
        D = 32,
        E = 33,
        F = 34,
        G = 35,
        H = 36,
        I = 37,
        J = 38,
        K = 39,
        L = 40,
        M = 41,
        N = 42,
        O = 43,
        P = 44,
        Q = 45,
        R = 46,
        S = 47,
        T = 48,
        V = 50,
        W = 51,
        X = 52,
        Y = 53,
        Z = 54,
        Comma = 55,
        Period = 56,
        Tab = 61,
        Space = 62,
        Enter = 66,
        Del = 67,
        Minus = 69,
        Equals = 70,
        Slash = 76,
        At = 77,
        Plus = 81,
        Menu = 82,
        Search = 84,
        F1 = 131,
        F2 = 132,
        F3 = 133,
        F4 = 134,
        F6 = 136,
        F9 = 139,
        Numpad0 = 144,
        Numpad9 = 153,
        NumpadDivide = 154,
        NumpadMultiply = 155,
        NumpadSubtract = 156,
        NumpadAdd = 157,
        NumpadDot = 158,
        NumpadComma = 159,
        NumpadEnter = 160,
        NumpadEquals = 161,
    }

    [Flags]
    public enum MetaKeyStates { None = 0, ShiftOn = 1 }

    public partial class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; EventTime = DownTime = Android.OS.SystemClock.UptimeMillis(); }
        public KeyEvent(long downTime, long eventTime, KeyEventActions action, Keycode code, int repeat) : this(action, code) { DownTime = downTime; EventTime = eventTime; RepeatCount = repeat; }
        public KeyEvent(long downTime, long eventTime, KeyEventActions action, Keycode code, int repeat, MetaKeyStates metaState) : this(downTime, eventTime, action, code, repeat) { MetaState = metaState; }

        public KeyEventActions Action { get; private set; }
        public Keycode KeyCode { get; private set; }
        public long DownTime { get; private set; }
        public long EventTime { get; private set; }
        public int RepeatCount { get; private set; }
        public MetaKeyStates MetaState { get; private set; }
        public bool IsShiftPressed { get { return (MetaState & MetaKeyStates.ShiftOn) != 0; } }
        public int Flags { get { return 0; } }

        /// <summary>The character the key types (no shift handling beyond letters).</summary>
        public int UnicodeChar
        {
            get
            {
                Keycode k = KeyCode;
                if (k >= Keycode.Num0 && k <= Keycode.Num9) return '0' + (k - Keycode.Num0);
                if (k >= Keycode.Numpad0 && k <= Keycode.Numpad9) return '0' + (k - Keycode.Numpad0);
                if (k >= Keycode.A && k <= Keycode.Z) return (IsShiftPressed ? 'A' : 'a') + (k - Keycode.A);
                switch (k)
                {
                    case Keycode.Space: return ' ';
                    case Keycode.Period: case Keycode.NumpadDot: return '.';
                    case Keycode.Comma: case Keycode.NumpadComma: return ',';
                    case Keycode.Minus: case Keycode.NumpadSubtract: return '-';
                    case Keycode.Plus: case Keycode.NumpadAdd: return '+';
                    case Keycode.Slash: case Keycode.NumpadDivide: return '/';
                    case Keycode.Star: case Keycode.NumpadMultiply: return '*';
                    case Keycode.Equals: case Keycode.NumpadEquals: return '=';
                    case Keycode.Enter: case Keycode.NumpadEnter: return '\n';
                    default: return 0;
                }
            }
        }
        public char Number { get { return (char)UnicodeChar; } }
    }

    [Flags]
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        PointerDown = 5,
        PointerUp = 6,
        Mask = 255,
        PointerIndexMask = 65280,
    }

    /// <summary>A touch: one pointer (or several for multitouch made by the host) at positions in the view.</summary>
    public sealed partial class MotionEvent : Java.Lang.Object
    {
        readonly float[] xs, ys;
        float offsetX, offsetY;

        MotionEvent(long downTime, long eventTime, MotionEventActions action, float[] xs, float[] ys)
        {
            DownTime = downTime; EventTime = eventTime; Action = action; this.xs = xs; this.ys = ys;
        }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
        {
            return new MotionEvent(downTime, eventTime, action, new[] { x }, new[] { y });
        }
        public static MotionEvent Obtain(long downTime, long eventTime, int action, float x, float y, int metaState)
        {
            return Obtain(downTime, eventTime, (MotionEventActions)action, x, y, metaState);
        }
        public static MotionEvent Obtain(MotionEvent o) { var e = new MotionEvent(o.DownTime, o.EventTime, o.Action, (float[])o.xs.Clone(), (float[])o.ys.Clone()); e.offsetX = o.offsetX; e.offsetY = o.offsetY; return e; }

        public MotionEventActions Action { get; set; }
        public MotionEventActions ActionMasked { get { return Action & MotionEventActions.Mask; } }
        public int ActionIndex { get { return ((int)Action & (int)MotionEventActions.PointerIndexMask) >> 8; } }
        public long DownTime { get; private set; }
        public long EventTime { get; private set; }
        public float RawX { get { return xs[0]; } }
        public float RawY { get { return ys[0]; } }
        public float Pressure { get { return 1f; } }
        public float Size { get { return 1f; } }
        public MetaKeyStates MetaState { get { return 0; } }
        public float GetX() { return xs[0] + offsetX; }
        public float GetY() { return ys[0] + offsetY; }
        public float GetX(int pointerIndex) { return xs[pointerIndex] + offsetX; }
        public float GetY(int pointerIndex) { return ys[pointerIndex] + offsetY; }
        public int GetPointerId(int pointerIndex) { return pointerIndex; }
        public int FindPointerIndex(int pointerId) { return pointerId >= 0 && pointerId < xs.Length ? pointerId : -1; }
        public void OffsetLocation(float deltaX, float deltaY) { offsetX += deltaX; offsetY += deltaY; }
        public void SetLocation(float x, float y) { offsetX = x - xs[0]; offsetY = y - ys[0]; }
        public void Recycle() { }
    }
}
