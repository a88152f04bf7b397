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
        public const string FeatureWifi = "android.hardware.wifi";

        static readonly HashSet<string> features = new HashSet<string> { FeatureCamera, FeatureCameraAutofocus, FeatureBluetooth, FeatureBluetoothLe, FeatureLocationGps, FeatureUsbHost, FeatureWifi };


        public bool HasSystemFeature(string name) { lock (features) return features.Contains(name); }

        public PackageInfo GetPackageInfo(string packageName, [GeneratedEnum] PackageInfoFlags flags)
        {
            if (packageName != Android.App.Host.PackageName) throw new NameNotFoundException(packageName);
            var m = Android.App.Host.Manifest;
            XNamespaceHolder.Read(m, out string versionName, out int versionCode);
            return new PackageInfo { PackageName = packageName, VersionName = versionName, VersionCode = versionCode, ApplicationInfo = new ApplicationInfo { PackageName = packageName, DataDir = Android.App.Host.DataDir } };
        }
        public PackageInfo GetPackageInfo(string packageName, int flags) { return GetPackageInfo(packageName, (PackageInfoFlags)flags); }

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
        public ApplicationInfo ApplicationInfo;
        public long LastUpdateTime;
    }

    public partial class ApplicationInfo : Java.Lang.Object
    {
        public string PackageName;
        public string DataDir;
        public ApplicationInfoFlags Flags;
    }


    [Flags] public enum ApplicationInfoFlags { None = 0, System = 1 }
    [Flags] public enum PackageInfoFlags { None = 0, Activities = 1, Receivers = 2, Services = 4 }

    public enum Permission { Granted = 0 }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        User = 2,
        Sensor = 4,
        ReverseLandscape = 8,
        ReversePortrait = 9,
    }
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
            public const string Bluetooth = "android.permission.BLUETOOTH";
            public const string Camera = "android.permission.CAMERA";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}
