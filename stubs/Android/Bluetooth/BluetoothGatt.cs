// Stand-in for the Android.Bluetooth GATT client types: a GATT connection to a stand-in device's services.
using System;
using System.Collections.Generic;
using System.Threading;
using Stubs.Devices;

namespace Android.Bluetooth
{
    public enum GattStatus
    {
        Success = 0,
        Failure = 257,
    }

    public enum ProfileState
    {
        Disconnected = 0,
        Connecting = 1,
        Connected = 2,
        Disconnecting = 3,
    }

    public partial class BluetoothGattCallback : Java.Lang.Object
    {
        public virtual void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState) { }
        public virtual void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status) { }
        public virtual void OnDescriptorWrite(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, GattStatus status) { }
        public virtual void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic) { }
        public virtual void OnCharacteristicRead(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status) { }
    }

    public partial class BluetoothGatt : Java.Lang.Object
    {
        static readonly List<BluetoothGatt> open = new List<BluetoothGatt>();
        readonly BluetoothDevice device;
        readonly BluetoothGattCallback callback;
        readonly List<string> notifying = new List<string>();
        bool connected;

        BluetoothGatt(BluetoothDevice device, BluetoothGattCallback callback)
        {
            this.device = device;
            this.callback = callback;
        }

        internal static BluetoothGatt Connect(BluetoothDevice device, BluetoothGattCallback callback)
        {
            var gatt = new BluetoothGatt(device, callback);
            gatt.Later(() =>
            {
                RadioEntry e = BluetoothRadio.Find(device.Address);
                if (BluetoothRadio.Enabled && e != null && e.Device != null && e.Device.GattServices != null)
                {
                    gatt.connected = true;
                    lock (open) open.Add(gatt);
                    gatt.Call(c => c.OnConnectionStateChange(gatt, GattStatus.Success, ProfileState.Connected));
                }
                else
                    gatt.Call(c => c.OnConnectionStateChange(gatt, GattStatus.Failure, ProfileState.Disconnected));
            });
            return gatt;
        }

        public BluetoothDevice Device { get { return device; } }

        public IList<BluetoothGattService> Services
        {
            get
            {
                RadioEntry e = BluetoothRadio.Find(device.Address);
                if (!connected || e == null || e.Device == null || e.Device.GattServices == null)
                    return new List<BluetoothGattService>();
                return new List<BluetoothGattService>(e.Device.GattServices);
            }
        }

        public bool DiscoverServices()
        {
            if (!connected) return false;
            Later(() => Call(c => c.OnServicesDiscovered(this, GattStatus.Success)));
            return true;
        }

        public bool SetCharacteristicNotification(BluetoothGattCharacteristic characteristic, bool enable)
        {
            if (!connected || characteristic == null) return false;
            string id = characteristic.Uuid.ToString().ToLowerInvariant();
            lock (notifying)
            {
                notifying.Remove(id);
                if (enable) notifying.Add(id);
            }
            return true;
        }

        public bool WriteDescriptor(BluetoothGattDescriptor descriptor)
        {
            if (!connected || descriptor == null) return false;
            Later(() => Call(c => c.OnDescriptorWrite(this, descriptor, GattStatus.Success)));
            return true;
        }

        public void Disconnect()
        {
            if (!connected) return;
            connected = false;
            lock (open) open.Remove(this);
            Later(() => Call(c => c.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Disconnected)));
        }

        public void Close()
        {
            connected = false;
            lock (open) open.Remove(this);
        }

        /// <summary>The device side: a characteristic changed its value; connections that enabled notification hear it.
        /// The device notifies only while its configuration descriptor (0x2902) holds the notification bit.</summary>
        internal static void Notify(BluetoothGattCharacteristic characteristic, byte[] value)
        {
            characteristic.SetValue(value);
            byte[] config = characteristic.GetDescriptor(Java.Util.UUID.FromString("00002902-0000-1000-8000-00805f9b34fb"))?.GetValue();
            if (config == null || config.Length == 0 || (config[0] & 1) == 0) return;
            string id = characteristic.Uuid.ToString().ToLowerInvariant();
            List<BluetoothGatt> list;
            lock (open) list = new List<BluetoothGatt>(open);
            foreach (var g in list)
            {
                bool on;
                lock (g.notifying) on = g.notifying.Contains(id);
                if (on && ((List<BluetoothGattService>)g.Services).Exists(s => s.Characteristics.Contains(characteristic)))
                    g.Call(c => c.OnCharacteristicChanged(g, characteristic));
            }
        }

        void Call(Action<BluetoothGattCallback> a)
        {
            if (callback != null) a(callback);
        }

        void Later(Action a)
        {
            var t = new Thread(() => { Thread.Sleep(20); a(); }) { IsBackground = true, Name = "GattCallback" };
            t.Start();
        }
    }

    public partial class BluetoothGattService : Java.Lang.Object
    {
        public BluetoothGattService(Java.Util.UUID uuid)
        {
            Uuid = uuid;
            Characteristics = new List<BluetoothGattCharacteristic>();
        }

        public Java.Util.UUID Uuid { get; private set; }
        public List<BluetoothGattCharacteristic> Characteristics { get; private set; }

        public bool AddCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            Characteristics.Add(characteristic);
            return true;
        }

        public BluetoothGattCharacteristic GetCharacteristic(Java.Util.UUID uuid)
        {
            return Characteristics.Find(c => SameUuid(c.Uuid, uuid));
        }

        internal static bool SameUuid(Java.Util.UUID a, Java.Util.UUID b)
        {
            return a != null && b != null && string.Equals(a.ToString(), b.ToString(), StringComparison.OrdinalIgnoreCase);
        }
    }

    public partial class BluetoothGattCharacteristic : Java.Lang.Object
    {
        byte[] value;
        readonly List<BluetoothGattDescriptor> descriptors = new List<BluetoothGattDescriptor>();

        public BluetoothGattCharacteristic(Java.Util.UUID uuid)
        {
            Uuid = uuid;
        }

        public Java.Util.UUID Uuid { get; private set; }

        public byte[] GetValue() { return value; }

        public bool SetValue(byte[] value)
        {
            this.value = value;
            return true;
        }

        public bool AddDescriptor(BluetoothGattDescriptor descriptor)
        {
            descriptors.Add(descriptor);
            return true;
        }

        public BluetoothGattDescriptor GetDescriptor(Java.Util.UUID uuid)
        {
            return descriptors.Find(d => BluetoothGattService.SameUuid(d.Uuid, uuid));
        }
    }

    public partial class BluetoothGattDescriptor : Java.Lang.Object
    {
        public static readonly IList<byte> EnableNotificationValue = new byte[] { 0x01, 0x00 };
        public static readonly IList<byte> EnableIndicationValue = new byte[] { 0x02, 0x00 };
        byte[] value;

        public BluetoothGattDescriptor(Java.Util.UUID uuid)
        {
            Uuid = uuid;
        }

        public Java.Util.UUID Uuid { get; private set; }

        public byte[] GetValue() { return value; }

        public bool SetValue(byte[] value)
        {
            this.value = value;
            return true;
        }
    }
}
