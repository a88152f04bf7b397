using Android.Bluetooth;
using Java.Lang;
using Java.Nio;
using Java.Util;

namespace MIRITIA.Communication
{
    /// <summary>
    /// UUIDs for private and public services
    /// </summary>
    public class BluetoothGattCallbackBase : BluetoothGattCallback
    {
        #region Public Members

        public static UUID BTLE_SERVICE = UUID.FromString("3ab10100-f831-4395-b29d-570977d5bf94");

        // Datalink - Name - Read/Write - "Scanner input (app to scanner), "Scanner output" (scanner to app)
        public static UUID BTLE_CHARACTERISTIC_GENERIC_1 = UUID.FromString("3ab10101-f831-4395-b29d-570977d5bf94");

        // Command - String - Write - Sends commands to scanner
        public static UUID BTLE_CHARACTERISTIC_GENERIC_2 = UUID.FromString("3ab10102-f831-4395-b29d-570977d5bf94");

        // CommandResponse - String - Notify
        public static UUID BTLE_CHARACTERISTIC_GENERIC_3 = UUID.FromString("3ab10103-f831-4395-b29d-570977d5bf94");

        // Data Encryption (Optional)- Uint64
        public static UUID BTLE_CHARACTERISTIC_GENERIC_4 = UUID.FromString("3ab10104-f831-4395-b29d-570977d5bf94");

        // Enable Notification
        public static UUID BTLE_DESCRIPTOR = UUID.FromString("00002902-0000-1000-8000-00805f9b34fb");

        #endregion

        #region Private Members

        private BluetoothLEService m_BluetoothLEManager;

        #endregion

        #region Constructor

        public BluetoothGattCallbackBase(BluetoothLEService BluetoothLEManager)
        {
            m_BluetoothLEManager = BluetoothLEManager;
        }

        #endregion

        #region Callback Methods
        public override void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState)
        {
            // The stack is cleared and dropped here and rebuilt in OnServicesDiscovered. No
            // descriptor write, and so no OnDescriptorWrite, happens before that rebuild.
            if ((status == GattStatus.Success) && (newState == ProfileState.Connected))
            {
                if (m_BluetoothLEManager.notificationStack != null)
                {
                    m_BluetoothLEManager.notificationStack.Clear();
                }

                m_BluetoothLEManager.notificationStack = null;
                m_BluetoothLEManager.SetState(true);
                // SetState(true) has already cleared the waiting flag, so this call only repeats
                // the release of Open.
                m_BluetoothLEManager.SetWaiting(false);

                // Start to discover the services
                m_BluetoothLEManager.BTGatt.DiscoverServices();
                return;
            }

            // A disconnect with any status (a failed connect too) ends the wait as not connected.
            if (newState == ProfileState.Disconnected)
            {
                m_BluetoothLEManager.SetWaiting(false);
                m_BluetoothLEManager.SetState(false);
            }
        }

        public override void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status)
        {
            try
            {
                // Enable the notification channel
                m_BluetoothLEManager.notificationStack = new System.Collections.Generic.Stack<BluetoothGattCharacteristic>();
                // Android runs one descriptor write at a time. GENERIC_1 is enabled directly, and
                // the rest are queued and enabled one per OnDescriptorWrite.
                bool bFound = false;

                //// Enable notifications for first characteristic
                foreach (BluetoothGattService service in gatt.Services)
                {
                    if (service.Uuid.Equals(BTLE_SERVICE))
                    {
                        bFound = true;
                        EnableNotification(service.GetCharacteristic(BTLE_CHARACTERISTIC_GENERIC_1));
                        // The stack is LIFO, so pushing 2, then 3 and 4 gives the enable order 1,
                        // 4, 3, 2. GENERIC_2 comes last, and enabling it sets the connected state.
                        m_BluetoothLEManager.notificationStack.Push(service.GetCharacteristic(BTLE_CHARACTERISTIC_GENERIC_2));

                        //// Enable second characteristic if available
                        if (service.GetCharacteristic(BTLE_CHARACTERISTIC_GENERIC_3) != null)
                        {
                            // GENERIC_3 and GENERIC_4 are queued only when GENERIC_3 exists on the
                            // service.
                            m_BluetoothLEManager.notificationStack.Push(service.GetCharacteristic(BTLE_CHARACTERISTIC_GENERIC_3));
                            m_BluetoothLEManager.notificationStack.Push(service.GetCharacteristic(BTLE_CHARACTERISTIC_GENERIC_4));
                        }
                    }
                }

                // Discovery is repeated until the private service shows up.
                if (bFound == false)
                    gatt.DiscoverServices();
            }
            catch
            {
            }
        }

        /// <summary>
        /// This runs for every status. Each completed write starts the next queued one; a queued
        /// characteristic that issues no descriptor write (absent, or failing) is skipped.
        /// </summary>
        public override void OnDescriptorWrite(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, GattStatus status)
        {
            // Remove from stack once the write operation is successfully acknowledged
            while (m_BluetoothLEManager.notificationStack.Count > 0)
            {
                BluetoothGattCharacteristic service = m_BluetoothLEManager.notificationStack.Pop();
                if (EnableNotification(service))
                    break;
            }
        }

        /// <summary>
        /// Notification received from the Bluetooth Low Energy Device
        /// </summary>
        public override void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
        {
            // Notifications take the read path. The status passed is ignored there.
            OnCharacteristicRead(gatt, characteristic, 0);
        }

        public void onCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
        {

        }

        public override void OnCharacteristicRead(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
        {
            if (characteristic != null)
            {
                parseResult(characteristic);
            }
        }

        private void parseResult(BluetoothGattCharacteristic characteristic)
        {
            if (characteristic == null)
                return;

            byte[] data = characteristic.GetValue();
            if (data == null || data.Length < 4)
                return;

            // parse the characteristic data
            ByteBuffer buffer = ByteBuffer.Wrap(data).Order(ByteOrder.LittleEndian);

            // Only GENERIC_1 values are forwarded. Values from other characteristics are dropped.
            if (characteristic.Uuid.Equals(BTLE_CHARACTERISTIC_GENERIC_1))
            {
                // The first four bytes are read as a little-endian float and forwarded as its
                // text. Example: 00 00 80 3F is 1.0f, which becomes "1". Values shorter than four
                // bytes are dropped above.
                byte[] res = MIRITIA.Core.StringConverter.StringToByteArray(buffer.GetFloat(0).ToString());
                m_BluetoothLEManager.ProcessDataReceived(res, res.Length);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Method to enable the flow of data between the Bluetooth Low Energy Device and the Android Device
        /// </summary>
        private bool EnableNotification(BluetoothGattCharacteristic characteristic)
        {
            // Returns false without any write, so no OnDescriptorWrite follows.
            if ((m_BluetoothLEManager.BTGatt == null) || (characteristic == null))
                return false;

            // Enable notifications locally
            if (!m_BluetoothLEManager.BTGatt.SetCharacteristicNotification(characteristic, true))
                return false;

            // Set once local notification succeeds for GENERIC_2, before its descriptor write is
            // issued.
            if (characteristic.Uuid.Equals(BTLE_CHARACTERISTIC_GENERIC_2))
                m_BluetoothLEManager.SetState(true);

            // Notify remote device of notification
            BluetoothGattDescriptor descriptor = characteristic.GetDescriptor(BTLE_DESCRIPTOR);

            if (descriptor == null)
                return false;

            global::Android.Util.Log.Debug("GattCallback", "enable notification");
            // 0x2902 is the standard Client Characteristic Configuration descriptor. The
            // notification enable value is copied into a byte array for SetValue.
            var value = new byte[BluetoothGattDescriptor.EnableNotificationValue.Count];
            BluetoothGattDescriptor.EnableNotificationValue.CopyTo(value, 0);
            descriptor.SetValue(value);

            // True only means the write was queued. Completion arrives in OnDescriptorWrite.
            return m_BluetoothLEManager.BTGatt.WriteDescriptor(descriptor);
        }

        #endregion
    }
}
