// Stand-in for Android.Bluetooth.BluetoothDevice: a remote device as the stand-in radio knows it.
using System;
using Android.Content;
using Stubs.Devices;

namespace Android.Bluetooth
{
    public enum BluetoothDeviceType
    {
        Unknown = 0,
        Classic = 1,
        Le = 2,
        Dual = 3,
    }

    public partial class BluetoothDevice : Java.Lang.Object, Android.OS.IParcelable
    {
        public const string ActionFound = "android.bluetooth.device.action.FOUND";
        public const string ActionBondStateChanged = "android.bluetooth.device.action.BOND_STATE_CHANGED";
        public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";
        public const string ExtraName = "android.bluetooth.device.extra.NAME";
        public const string ExtraRssi = "android.bluetooth.device.extra.RSSI";

        internal readonly RadioEntry Entry;

        internal BluetoothDevice(RadioEntry entry)
        {
            Entry = entry;
        }

        public string Name { get { return Entry.Name; } }
        public string Address { get { return Entry.Address; } }
        public BluetoothDeviceType Type { get { return Entry.Type; } }

        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid)
        {
            return new BluetoothSocket(this, 0);
        }

        public BluetoothSocket CreateInsecureRfcommSocketToServiceRecord(Java.Util.UUID uuid)
        {
            return new BluetoothSocket(this, 0);
        }

        /// <summary>A socket to a fixed RFCOMM channel rather than the one the service record names.</summary>
        public BluetoothSocket CreateRfcommSocket(int channel)
        {
            return new BluetoothSocket(this, channel);
        }

        public BluetoothGatt ConnectGatt(Context context, bool autoConnect, BluetoothGattCallback callback)
        {
            return BluetoothGatt.Connect(this, callback);
        }

        public override bool Equals(object obj)
        {
            var d = obj as BluetoothDevice;
            return d != null && string.Equals(d.Address, Address, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode() { return (Address ?? "").ToUpperInvariant().GetHashCode(); }

        public override string ToString() { return Address; }

        public int DescribeContents() { return 0; }

        public void WriteToParcel(Android.OS.Parcel dest, Android.OS.ParcelableWriteFlags flags)
        {
            dest.WriteString(Address);
        }
    }
}
