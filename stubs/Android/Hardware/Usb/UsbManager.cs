// Stand-in for Android.Hardware.Usb: the phone's USB host port; the host attaches devices and answers permission requests.
using System.Collections.Generic;
using Stubs.Devices;

namespace Android.Hardware.Usb
{
    public partial class UsbDevice : Java.Lang.Object, Android.OS.IParcelable
    {
        public UsbDevice(string deviceName, int vendorId, int productId)
        {
            DeviceName = deviceName;
            VendorId = vendorId;
            ProductId = productId;
        }

        public string DeviceName { get; private set; }
        public int VendorId { get; private set; }
        public int ProductId { get; private set; }

        /// <summary>The serial device behind a USB-serial adapter (host side), or null.</summary>
        public StandInDevice SerialDevice { get; set; }

        /// <summary>Folder holding the files of a USB mass storage device (host side), or null.</summary>
        public string StorageFolder { get; set; }

        public int DescribeContents() { return 0; }

        public void WriteToParcel(Android.OS.Parcel dest, Android.OS.ParcelableWriteFlags flags)
        {
            dest.WriteString(DeviceName);
        }
    }

    public partial class UsbManager : Java.Lang.Object
    {
        public const string ExtraDevice = "device";
        public const string ExtraPermissionGranted = "permission";

        readonly List<UsbDevice> attached = new List<UsbDevice>();
        readonly List<UsbDevice> granted = new List<UsbDevice>();

        /// <summary>The device's USB service, as GetSystemService(UsbService) gives it.</summary>
        public static UsbManager Instance { get { return (UsbManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.UsbService); } }

        /// <summary>Whether the user grants a permission request (host side).</summary>
        public bool UserGrants = true;

        public IDictionary<string, UsbDevice> DeviceList
        {
            get
            {
                var d = new Dictionary<string, UsbDevice>();
                lock (attached) foreach (var u in attached) d[u.DeviceName] = u;
                return d;
            }
        }

        public bool HasPermission(UsbDevice device)
        {
            lock (attached) return granted.Contains(device);
        }

        /// <summary>The user answers at once; the answer goes out as the pending intent's broadcast.</summary>
        public void RequestPermission(UsbDevice device, Android.App.PendingIntent pi)
        {
            bool yes = UserGrants;
            lock (attached) if (yes && !granted.Contains(device)) granted.Add(device);
            RequestPermissionAnswered(device, pi, yes);
        }

        static void RequestPermissionAnswered(UsbDevice device, Android.App.PendingIntent pi, bool granted)
        {
            if (pi == null) return;
            var answer = new Android.Content.Intent();
            answer.PutExtra(ExtraDevice, device);
            answer.PutExtra(ExtraPermissionGranted, granted);
            pi.Send(null, 0, answer);
        }

        // ---- the host's side ----

        public void Attach(UsbDevice device)
        {
            lock (attached) attached.Add(device);
        }

        public void Detach(UsbDevice device)
        {
            lock (attached)
            {
                attached.Remove(device);
                granted.Remove(device);
            }
            if (device.SerialDevice != null) device.SerialDevice.DropLinks();
        }
    }
}
