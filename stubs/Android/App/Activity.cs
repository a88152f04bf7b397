// Stand-in for Android.App.Activity: a screen on the host's activity stack; the host runs its
// lifecycle on the main looper (see Host).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.App
{
    public partial class Activity : ContextThemeWrapper, LayoutInflater.IFactory, Window.ICallback
    {
        Window window;
        LayoutInflater inflater;
        Intent intent;
        internal Activity Caller;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        internal bool Resumed;
        bool finishing;
        bool destroyed;
        string title;

        public Activity() { }
        protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        // ----- state the app reads
        public virtual Intent Intent { get { return intent; } set { intent = value; } }
        public Application Application { get { return Android.App.Application.Context as Application; } }
        public bool IsFinishing { get { return finishing; } }
        public virtual Window Window { get { return window ?? (window = new Window(this)); } }
        public virtual IWindowManager WindowManager { get { return (IWindowManager)GetSystemService(WindowService); } }
        public virtual LayoutInflater LayoutInflater { get { return inflater ?? (inflater = new LayoutInflater(this)); } }
        public virtual View CurrentFocus { get { return Window.CurrentFocus; } }
        public string LocalClassName { get { return GetType().FullName; } }
        public virtual Android.Content.PM.ScreenOrientation RequestedOrientation { get; set; }
        public virtual string Title { get { return title; } set { title = value; } }
        public Java.Lang.ICharSequence TitleFormatted { get { return new Java.Lang.String(title ?? ""); } set { Title = value == null ? null : value.ToString(); } }
        public void SetTitle(int titleId) { Title = GetString(titleId); }

        // ----- content
        public virtual void SetContentView(int layoutResID) { Window.SetContentView(layoutResID); OnContentChanged(); }
        public virtual void SetContentView(View view) { Window.SetContentView(view); OnContentChanged(); }
        public virtual void SetContentView(View view, ViewGroup.LayoutParams @params) { view.LayoutParameters = @params; SetContentView(view); }
        public virtual void AddContentView(View view, ViewGroup.LayoutParams @params) { view.LayoutParameters = @params; Window.AddContentView(view); }
        public virtual void OnContentChanged() { }
        public virtual View FindViewById(int id) { return Window.FindViewById(id); }
        public T FindViewById<T>(int id) where T : View { return FindViewById(id) as T; }

        // ----- threads
        /// <summary>Runs the action on the main looper: at once when called from it, else posted.</summary>
        public void RunOnUiThread(Action action) { Host.RunOnUiThread(action); }
        public void RunOnUiThread(Java.Lang.IRunnable action) { Host.RunOnUiThread(action.Run); }

        // ----- activities
        public override void StartActivity(Intent intent) { Host.StartActivity(this, intent, -1, null); }
        public virtual void StartActivityForResult(Intent intent, int requestCode) { Host.StartActivity(this, intent, requestCode, null); }
        public virtual void StartActivityForResult(Intent intent, int requestCode, Bundle options) { Host.StartActivity(this, intent, requestCode, options); }
        public void StartActivityForResult(Type activityType, int requestCode) { StartActivityForResult(new Intent(this, activityType), requestCode); }
        public void SetResult(Result resultCode) { lock (this) { ResultCode = resultCode; ResultData = null; } }
        public void SetResult(Result resultCode, Intent data) { lock (this) { ResultCode = resultCode; ResultData = data; } }
        public virtual void Finish()
        {
            if (finishing) return;
            lock (this) if (ResultData != null) ResultData = ResultData.ForDelivery();
            finishing = true;
            Host.FinishActivity(this);
        }
        public virtual void FinishAffinity() { Host.FinishAffinity(this); }
        public bool RequestWindowFeature(WindowFeatures featureId) { return true; }
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var granted = new Android.Content.PM.Permission[permissions.Length];
            Host.Post(() => OnRequestPermissionsResult(requestCode, permissions, granted));
        }

        // ----- lifecycle (called by the host on the main looper)
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPostResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults) { }
        public virtual void OnBackPressed() { Finish(); }
        public virtual void OnLowMemory() { }
        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
        public virtual void OnAttachedToWindow() { }
        public virtual void OnDetachedFromWindow() { }
        public virtual void OnWindowFocusChanged(bool hasFocus) { }
        public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back) { OnBackPressed(); return true; }
            return false;
        }
        public virtual bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e) { return false; }
        public virtual bool DispatchKeyEvent(KeyEvent e)
        {
            return e.Action == KeyEventActions.Down ? OnKeyDown(e.KeyCode, e) : OnKeyUp(e.KeyCode, e);
        }
        public virtual bool DispatchTouchEvent(MotionEvent ev) { return false; }
        public virtual bool OnTouchEvent(MotionEvent e) { return false; }
        public virtual bool OnCreateOptionsMenu(IMenu menu) { return true; }
        public virtual bool OnPrepareOptionsMenu(IMenu menu) { return true; }
        public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }
        public virtual View OnCreateView(string name, Context context, IAttributeSet attrs) { return null; }
        public virtual View OnCreateView(View parent, string name, Context context, IAttributeSet attrs) { return OnCreateView(name, context, attrs); }

        // ----- entry points for the host (the lifecycle methods are protected)
        internal void PerformCreate(Bundle b) { OnCreate(b); OnPostCreate(b); }
        internal void PerformStart() { OnStart(); }

        /// <summary>Resumes; the first time, the window is shown (views attached, OnAttachedToWindow)
        /// and the options menu is built.</summary>
        internal void PerformResume()
        {
            Resumed = true;
            OnResume();
            OnPostResume();
            if (Window.Attach())
            {
                OnAttachedToWindow();
                BuildOptionsMenu();
            }
            OnWindowFocusChanged(true);
        }
        internal void PerformPause() { Resumed = false; OnPause(); OnWindowFocusChanged(false); }
        internal void PerformStop() { OnStop(); }
        internal void PerformDestroy() { destroyed = true; OnDestroy(); Window.Detach(); OnDetachedFromWindow(); }

        HostMenu optionsMenu;

        /// <summary>The options menu as the activity last built it (null before it is first shown).</summary>
        public HostMenu OptionsMenu { get { return optionsMenu; } }

        void BuildOptionsMenu()
        {
            var menu = new HostMenu(this) { Owner = this };
            optionsMenu = OnCreateOptionsMenu(menu) && OnPrepareOptionsMenu(menu) ? menu : null;
        }
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) { OnActivityResult(requestCode, resultCode, data); }
        internal void PerformNewIntent(Intent i) { OnNewIntent(i); }
        internal bool PerformOptionsItemSelected(IMenuItem item) { return OnOptionsItemSelected(item); }
        internal void MarkFinishing() { finishing = true; }

    }

    public enum WindowFeatures { ActionBar = 8 }
}
