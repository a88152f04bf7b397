// Stand-in Bluetooth LE device: offers the GATT services it is given and notifies characteristic values.
using System.Collections.Generic;
using Android.Bluetooth;

namespace Stubs.Devices
{
    public partial class GattStandIn : StandInDevice
    {
        readonly List<BluetoothGattService> services = new List<BluetoothGattService>();

        public override IList<BluetoothGattService> GattServices { get { return services; } }

        /// <summary>Adds a service holding the given characteristics, each with the notification descriptor 0x2902.</summary>
        public BluetoothGattService AddService(string serviceUuid, params string[] characteristicUuids)
        {
            var service = new BluetoothGattService(Java.Util.UUID.FromString(serviceUuid));
            foreach (string c in characteristicUuids)
            {
                var ch = new BluetoothGattCharacteristic(Java.Util.UUID.FromString(c));
                ch.AddDescriptor(new BluetoothGattDescriptor(Java.Util.UUID.FromString("00002902-0000-1000-8000-00805f9b34fb")));
                service.AddCharacteristic(ch);
            }
            services.Add(service);
            return service;
        }

        /// <summary>The device changes a characteristic's value; connected phones that enabled notification hear it.</summary>
        public void Notify(string characteristicUuid, byte[] value)
        {
            var id = Java.Util.UUID.FromString(characteristicUuid);
            foreach (var s in services)
            {
                var ch = s.GetCharacteristic(id);
                if (ch != null) BluetoothGatt.Notify(ch, value);
            }
        }

        /// <summary>No RFCOMM service: a classic socket is dropped at once.</summary>
        protected override void Serve(Link link)
        {
            link.Close();
        }
    }
}
