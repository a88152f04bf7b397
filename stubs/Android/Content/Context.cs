// Stand-in for Android.Content.Context/ContextWrapper: every folder lies under the host's device
// root, system services are created on first use, broadcasts go through the host.
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    public abstract partial class Context : Java.Lang.Object
    {
        public const string AudioService = "audio";
        public const string BluetoothService = "bluetooth";
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string LocationService = "location";
        public const string SensorService = "sensor";
        public const string UsbService = "usb";
        public const string WifiService = "wifi";
        public const string WindowService = "window";

        protected Context() { }
        protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual Context ApplicationContext { get { return Android.App.Application.Context; } }
        public virtual string PackageName { get { return Android.App.Host.PackageName; } }
        public virtual Android.Content.PM.PackageManager PackageManager { get { return Android.Content.PM.PackageManager.Instance; } }
        public virtual Android.Content.Res.Resources Resources { get { return Android.Content.Res.Resources.System; } }
        public virtual Android.Content.Res.AssetManager Assets { get { return Android.Content.Res.AssetManager.Instance; } }
        public virtual Android.Content.Res.Resources.Theme Theme { get { return Resources.NewTheme(); } }

        // ----- files: all under the device root
        public virtual Java.IO.File FilesDir { get { return Android.App.Host.Dir("files"); } }

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) { return SharedPreferences.Open(name); }

        // ----- services
        /// <summary>The system service of that name: one instance per name, created on first use.</summary>
        public virtual Java.Lang.Object GetSystemService(string name) { return Android.App.Host.GetSystemService(name, this); }

        // ----- broadcasts
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) { return Android.App.Host.RegisterReceiver(this, receiver, filter); }
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, [GeneratedEnum] ReceiverFlags flags) { return Android.App.Host.RegisterReceiver(this, receiver, filter); }
        public virtual void UnregisterReceiver(BroadcastReceiver receiver) { Android.App.Host.UnregisterReceiver(receiver); }
        public virtual void SendBroadcast(Intent intent) { Android.App.Host.SendBroadcast(this, intent); }
        public virtual void SendBroadcast(Intent intent, string receiverPermission) { Android.App.Host.SendBroadcast(this, intent); }

        // ----- activities and services
        public virtual void StartActivity(Intent intent) { Android.App.Host.StartActivity(this, intent, -1, null); }
        public virtual void StartActivity(Intent intent, Bundle options) { Android.App.Host.StartActivity(this, intent, -1, options); }
        public void StartActivity(Type type) { StartActivity(new Intent(this, type)); }

        // ----- resources
        public string GetString(int resId) { return Resources.GetString(resId); }
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) { return Resources.GetString(resId, formatArgs); }
        public string GetText(int resId) { return Resources.GetString(resId); }
        public Java.Lang.ICharSequence GetTextFormatted(int resId) { return new Java.Lang.String(Resources.GetString(resId)); }
        public Android.Content.Res.TypedArray ObtainStyledAttributes(int[] attrs) { return Theme.ObtainStyledAttributes(attrs); }
        public Android.Content.Res.TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs) { return Theme.ObtainStyledAttributes(set, attrs, 0, 0); }
        public Android.Content.Res.TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) { return Theme.ObtainStyledAttributes(set, attrs, defStyleAttr, defStyleRes); }
        public Android.Content.Res.TypedArray ObtainStyledAttributes(int resid, int[] attrs) { return Theme.ObtainStyledAttributes(attrs); }
        public virtual void SetTheme(int resid) { }

        public virtual Android.Content.PM.Permission CheckSelfPermission(string permission) { return Android.Content.PM.Permission.Granted; }
    }

    public partial class ContextWrapper : Context
    {
        Context baseContext;
        public ContextWrapper() { }
        public ContextWrapper(Context @base) { baseContext = @base; }
        protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        protected virtual void AttachBaseContext(Context @base) { baseContext = @base; }
        internal void AttachBase(Context @base) { AttachBaseContext(@base); }
    }
}
