// Stand-in for Android.Content.PM: the package manager answers for the one app on the device.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Content.PM
{
    public partial class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();
        public const string FeatureCamera = "android.hardware.camera";
        public const string FeatureCameraAutofocus = "android.hardware.camera.autofocus";
        public const string FeatureBluetooth = "android.hardware.bluetooth";
        public const string FeatureBluetoothLe = "android.hardware.bluetooth_le";
        public const string FeatureLocationGps = "android.hardware.location.gps";
        public const string FeatureUsbHost = "android.hardware.usb.host";
        public const string FeatureTelephony = "android.hardware.telephony";
        public const string FeatureWifi = "android.hardware.wifi";

        static readonly HashSet<string> features = new HashSet<string> { FeatureCamera, FeatureCameraAutofocus, FeatureBluetooth, FeatureBluetoothLe, FeatureLocationGps, FeatureUsbHost, FeatureWifi };

        /// <summary>The host may take a feature away (or add one).</summary>
        public static void SetFeature(string name, bool present) { lock (features) { if (present) features.Add(name); else features.Remove(name); } }

        public bool HasSystemFeature(string name) { lock (features) return features.Contains(name); }

        public PackageInfo GetPackageInfo(string packageName, [GeneratedEnum] PackageInfoFlags flags)
        {
            if (packageName != Android.App.Host.PackageName) throw new NameNotFoundException(packageName);
            var m = Android.App.Host.Manifest;
            XNamespaceHolder.Read(m, out string versionName, out int versionCode);
            return new PackageInfo { PackageName = packageName, VersionName = versionName, VersionCode = versionCode, ApplicationInfo = new ApplicationInfo { PackageName = packageName, DataDir = Android.App.Host.DataDir } };
        }
        public PackageInfo GetPackageInfo(string packageName, int flags) { return GetPackageInfo(packageName, (PackageInfoFlags)flags); }
        public ApplicationInfo GetApplicationInfo(string packageName, [GeneratedEnum] PackageInfoFlags flags) { return GetPackageInfo(packageName, flags).ApplicationInfo; }
        public Intent GetLaunchIntentForPackage(string packageName)
        {
            Type t = packageName == Android.App.Host.PackageName ? Android.App.Host.LauncherActivity : null;
            return t == null ? null : new Intent(Android.App.Application.Context, t);
        }
        public Permission CheckPermission(string permName, string pkgName) { return Permission.Granted; }
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, [GeneratedEnum] PackageInfoFlags flags) { return new List<ResolveInfo>(); }

        public partial class NameNotFoundException : Android.Util.AndroidException
        {
            public NameNotFoundException() { }
            public NameNotFoundException(string name) : base(name) { }
        }

        static class XNamespaceHolder
        {
            static readonly System.Xml.Linq.XNamespace android = "http://schemas.android.com/apk/res/android";
            public static void Read(System.Xml.Linq.XDocument m, out string versionName, out int versionCode)
            {
                versionName = m == null ? "1.0" : (string)m.Root.Attribute(android + "versionName") ?? "1.0";
                string vc = m == null ? null : (string)m.Root.Attribute(android + "versionCode");
                versionCode = vc == null ? 1 : int.Parse(vc);
            }
        }
    }

    public partial class PackageInfo : Java.Lang.Object
    {
        public string PackageName;
        public string VersionName;
        public int VersionCode;
        public long LongVersionCode { get { return VersionCode; } }
        public ApplicationInfo ApplicationInfo;
        public long FirstInstallTime;
        public long LastUpdateTime;
    }

    public partial class ApplicationInfo : Java.Lang.Object
    {
        public string PackageName;
        public string DataDir;
        public string SourceDir;
        public string NativeLibraryDir;
        public ApplicationInfoFlags Flags;
        public int TargetSdkVersion = 28;
    }

    public partial class ResolveInfo : Java.Lang.Object { }

    [Flags] public enum ApplicationInfoFlags { None = 0, Debuggable = 2, System = 1 }
    [Flags] public enum PackageInfoFlags { None = 0, Activities = 1, Receivers = 2, Services = 4, Permissions = 4096, MetaData = 128, Signatures = 64 }

    public enum Permission { Denied = -1, Granted = 0 }

    public enum ScreenOrientation
    {
        Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5,
        SensorLandscape = 6, SensorPortrait = 7, ReverseLandscape = 8, ReversePortrait = 9, FullSensor = 10,
        UserLandscape = 11, UserPortrait = 12, FullUser = 13, Locked = 14,
    }

    [Flags]
    public enum ConfigChanges
    {
        Mcc = 1, Mnc = 2, Locale = 4, Touchscreen = 8, Keyboard = 16, KeyboardHidden = 32, Navigation = 64,
        Orientation = 128, ScreenLayout = 256, UiMode = 512, ScreenSize = 1024, SmallestScreenSize = 2048,
        LayoutDirection = 8192, FontScale = 1073741824,
    }

    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
}

namespace Android.Util
{
    public partial class AndroidException : Java.Lang.Exception
    {
        public AndroidException() { }
        public AndroidException(string message) : base(message) { }
    }
}

namespace Android
{
    public sealed partial class Manifest
    {
        public sealed partial class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string Bluetooth = "android.permission.BLUETOOTH";
            public const string BluetoothAdmin = "android.permission.BLUETOOTH_ADMIN";
            public const string BluetoothConnect = "android.permission.BLUETOOTH_CONNECT";
            public const string BluetoothScan = "android.permission.BLUETOOTH_SCAN";
            public const string Camera = "android.permission.CAMERA";
            public const string Internet = "android.permission.INTERNET";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string RecordAudio = "android.permission.RECORD_AUDIO";
        }
    }
}
