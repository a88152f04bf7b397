/*
 * Wraps a Bluetooth LE GATT connection behind the Serial port interface. Open finds the device by
 * comm.BTAddress, starts ConnectGatt with GattCallback as it stands at that moment, then spins
 * until the waiting flag is cleared. The GATT callback clears that flag through SetWaiting and
 * SetState when the connection succeeds or drops, and it uses BTGatt and notificationStack during
 * service discovery. Close disconnects and releases BTGatt and disposes the callback, and
 * WriteData sends nothing.
 */
using Android.Bluetooth;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace MIRITIA.Communication
{
    public class BluetoothLEService : Serial
    {
        #region Constructor

        public BluetoothLEService(Android.Content.Context context)
            : base(context)
        {
            m_bConnected = false;
            BTGatt = null;
            m_bWaiting = false;
            notificationStack = new Stack<BluetoothGattCharacteristic>();
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Volatile so the spin loop in Open reads the value written from the callback thread on
        /// every pass.
        /// </summary>
        private volatile bool m_bWaiting;

        #endregion

        #region Public Members

        /// <summary>
        /// Characteristics whose notification descriptor still has to be written; the GATT callback
        /// pops one after each descriptor write completes.
        /// </summary>
        public Stack<BluetoothGattCharacteristic> notificationStack;
        public BluetoothGatt BTGatt;
        public BluetoothGattCallback GattCallback;

        #endregion

        #region Accessors

        internal Android.Content.Context Context { get { return m_context; } }

        #endregion

        #region Public Methods

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void SetWaiting(bool value)
        {
            m_bWaiting = value;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void SetState(bool bConnected)
        {
            m_bConnected = bConnected;
            // Clearing the wait flag here lets a connect or disconnect report end Open's wait
            // without a separate SetWaiting call.
            m_bWaiting = false;
        }

        /// <summary>
        /// Open a connection to the Bluetooth Low Energy Device
        /// </summary>
        public override bool Open(CommSettings comm)
        {
            BluetoothDevice btDevice = BluetoothAdapter.DefaultAdapter.GetRemoteDevice(comm.BTAddress);
            if (btDevice != null)
            {
                // Set before ConnectGatt so that a callback arriving quickly clears the flag
                // rather than being overwritten.
                m_bWaiting = true;
                BTGatt = btDevice.ConnectGatt(Android.App.Application.Context, false, GattCallback);
                // Returns only after the callback has called SetWaiting(false) or SetState, and
                // Open then reports the connected flag at that point.
                do
                {
                } while (m_bWaiting);

                return m_bConnected;
            }

            return false;
        }

        /// <summary>
        /// Close the actual connection with the Bluetooth Low Energy Device
        /// </summary>
        public override void Close()
        {
            // A second Close finds BTGatt null and does nothing.
            if (BTGatt != null)
            {
                BTGatt.Disconnect();
                BTGatt.Close();
                BTGatt = null;
                m_bConnected = false;

                if (GattCallback != null)
                    GattCallback.Dispose();
            }
        }

        public override PortType Port { get { return PortType.BlueToothLE; } }

        /// <summary>
        /// Accepts any data and sends nothing over the GATT link.
        /// </summary>
        public override void WriteData(byte[] sendData, bool bWaitResponse)
        {
        }

        public override bool IsOpen { get { return m_bConnected; } }
        #endregion
    }
}
