/*
 * Implements a Bluetooth form of the Serial port by handing socket work to a BluetoothManager and
 * polling its state from the calling thread. Open throws away any previous manager, builds and
 * initialises a new one, and starts a connection to the address in the saved CommSettings. It then
 * blocks until the manager leaves STATE_CONNECTING. WriteData sends through the manager while
 * Connected is set, and otherwise tries a single reopen unless automatic reconnection is on.
 * Reconnect and AbortReconnect share the manager's m_bIsReconnecting and m_bAbortReconnect flags,
 * so AbortReconnect ends a running Reconnect loop at its next check. Incoming bytes arrive as
 * Android Handler messages and are passed to ProcessDataReceived.
 */
using System;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Text;
using Android.Content;
using Android.Bluetooth;
using Android.OS;
using Android.Runtime;
using Android.Util;


namespace MIRITIA.Communication
{
    public class Bluetooth : Serial
    {

        #region Constant
        public const int STATE_NONE = 0;       // we're doing nothing
        public const int STATE_LISTEN = 1;     // now listening for incoming connections
        public const int STATE_CONNECTING = 2; // now initiating an outgoing connection
        public const int STATE_CONNECTED = 3;  // now connected to a remote device
        /// <summary>
        /// Values for Message.What that BluetoothHandler switches on; for MESSAGE_STATE_CHANGE the
        /// state is in Arg1, and for MESSAGE_READ Arg1 holds the byte count.
        /// </summary>
        public const int MESSAGE_STATE_CHANGE = 1;
        public const int MESSAGE_READ = 2;
        public const int MESSAGE_WRITE = 3;
        public const int MESSAGE_DEVICE_NAME = 4;
        public const int MESSAGE_TOAST = 5;
        public const String BUNDLE_MSG_TEXT = "msg";
        #endregion
        #region Field

        /// <summary>
        /// Null until Open creates it, and null again after Close or Dispose.
        /// </summary>
        private BluetoothManager m_BTManager;
        /// <summary>
        /// Created once per instance and passed to each new manager, so message dispatch keeps
        /// working across Close and reopen.
        /// </summary>
        private BluetoothHandler m_handler;
        /// <summary>
        /// Saved by Open so WriteData can reopen with the same settings.
        /// </summary>
        private CommSettings m_CommSettings;
        bool m_bUseNextChannel;
        #endregion
        #region New Method
        public Bluetooth(Context context)
            : base(context)
        {
            // The handler keeps a reference back to this port so that read messages can reach
            // ProcessDataReceived.
            m_handler = new BluetoothHandler(this);
            IsWaitingAnswer = false;
            m_BTManager = null;
        }

        ~Bluetooth()
        {
            Dispose(false);
        }

        public override void Dispose(bool bFinalDispose)
        {
            // m_bDisposed makes the manager close only once, even if the finalizer runs after an
            // explicit Dispose.
            if (!m_bDisposed)
            {
                if (m_BTManager != null)
                {
                    m_BTManager.Close();
                    m_BTManager = null;
                }
                else
                {

                }
                m_bDisposed = true;
            }
        }

        /// <summary>
        /// Reinitialises an existing manager only when it is idle in STATE_NONE; before Open has
        /// created a manager it does nothing.
        /// </summary>
        public void Init()
        {
            if (m_BTManager != null)
            {
                if (m_BTManager.GetState() == Bluetooth.STATE_NONE)
                {
                    m_BTManager.Init();
                }
            }
        }
        #endregion

        #region Override_Method
        public override bool Open(CommSettings comm)
        {
            m_CommSettings = comm;
            bool bResult = false;

            // Close discards any existing manager and clears Connected, so a new manager is built
            // and initialised before the connection attempt.
            Close();
            if (m_BTManager == null)
            {
                m_BTManager = new BluetoothManager(m_context, m_handler, this);
                m_BTManager.Init();
            }
            else
            {
                if (m_BTManager.DeviceName.Length > 0)
                {
                    m_BTManager.Close();
                }
            }

            if (m_BTManager != null)
            {
                // A false return from the manager skips the wait entirely and leaves the result
                // false.
                if (m_BTManager.Open(comm.BTAddress))
                {
                    // The calling thread stays blocked for the whole connection attempt. Only
                    // STATE_CONNECTED counts as success; ending in STATE_NONE or STATE_LISTEN
                    // returns false.
                    bResult = WaitForConnected();
                }
                else
                {
                    bResult = false;
                }

                // Connected backs IsOpen, so WriteData takes its direct send path only after this
                // becomes true.
                Connected = bResult;
            }
            
            return bResult;
        }

        /// <summary>
        /// Synchronized locks on the instance, so two Close calls on the same object cannot
        /// interleave.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]

        public override void Close()
        {
            // The flags are cleared and the timeout stopped before the manager is released, so
            // IsOpen reports false from this point on.
            IsWaitingAnswer = false;
            Connected = false;
            StopTimeout();
            if (m_BTManager != null)
            {
                m_BTManager.Close();
                m_BTManager = null;
            }
        }

        /// <summary>
        /// Raises OnConnectionLost with null event args, and only if a handler is subscribed.
        /// </summary>
        internal void DoOnConnectionLost()
        {
            if (OnConnectionLost != null)
            {
                OnConnectionLost(this, null);
            }
        }

        public override event EventHandler OnConnectionLost;

        /// <summary>
        /// Clears the reconnecting flag and sets the abort flag that Reconnect checks at the top of
        /// each pass. It then closes the manager and the object in its m_BTPort field. Any
        /// exception is swallowed, so aborting never throws to the caller.
        /// </summary>
        public override void AbortReconnect()
        {
            try
            {
                if (m_BTManager != null)
                {
                    m_BTManager.m_bIsReconnecting = false;
                    m_BTManager.m_bAbortReconnect = true;
                    m_BTManager.Close();
                    m_BTManager.m_BTPort.Close();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Retries Init and Open against the saved address. After each successful Open it sleeps a
        /// fixed 3000 ms. If the state is then CONNECTED or NONE, the loop ends with the matching
        /// result; for CONNECTING or LISTEN it tries again. Example: Open succeeds, after 3000 ms
        /// the state is LISTEN, bResult stays false, and another pass begins. A failed Open loops
        /// straight away. Exceptions are logged and give false.
        /// </summary>
        public override bool Reconnect()
        {
            bool bResult = false;
            try
            {
                // The address is read before the manager is closed, so every retry targets the
                // same device.
                String strBTAddress = m_BTManager.BTAddress;
                if (m_BTManager.DeviceName.Length > 0)
                {
                    m_BTManager.Close();
                }
                if (m_BTManager != null)
                {
                    WriteLogFile("BluetoothManager: Start Reconnect");
                    // With bResult false the loop keeps running whatever m_bIsReconnecting holds;
                    // it ends through the abort flag, a CONNECTED or NONE state after an Open, or
                    // an exception.
                    while (m_BTManager.m_bIsReconnecting || !bResult)
                    {
                        if (m_BTManager.m_bAbortReconnect)
                        {
                            break;
                        }
                        m_BTManager.Init();
                        if (m_BTManager.Open(strBTAddress))
                        {
                            WriteLogFile("BluetoothManager: Reconnect Open");
                            Thread.Sleep(3000);

                            if (m_BTManager.GetState() == STATE_CONNECTED || m_BTManager.GetState() == STATE_NONE)
                            {
                                bResult = m_BTManager.GetState() == STATE_CONNECTED;
                                break;
                            }

                            if (m_BTManager.GetState() == STATE_CONNECTED)
                            {
                                bResult = true;
                            }
                            else
                            {
                                bResult = false;
                            }
                            WriteLogFile("BluetoothManager: Reconnect " + bResult.ToString());
                        }
                        else
                        {
                            WriteLogFile("BluetoothManager: Reconnect Open FAILED");
                            bResult = false;
                        }
                    }

                    // Connected comes from the manager's final state. Both flags are then reset so
                    // that a later Reconnect does not start with a stale abort.
                    Connected = m_BTManager.GetState() == STATE_CONNECTED;
                    WriteLogFile("BluetoothManager: Connected " + Connected.ToString());
                    m_BTManager.m_bIsReconnecting = false;
                    m_BTManager.m_bAbortReconnect = false;
                }
            }
            catch (Exception e)
            {
                bResult = false;
                WriteLogFile("BluetoothManager: Reconnect ERROR: " + e.Message);
            }
            return bResult;
        }

        /// <summary>
        /// When not connected and automatic reconnection is off, makes one reopen attempt. If a
        /// manager exists and no reconnect loop is running, the attempt goes through that manager;
        /// if there is no manager, it goes through Open with the saved settings. If the attempt
        /// fails, the data is dropped without error. SendOutCallback runs only after a write was
        /// issued.
        /// </summary>
        public override void WriteData(byte[] sendData, bool bWaitResponse)
        {
            if (m_BTManager != null)
            {
                if (IsOpen)
                {
                    if (bWaitResponse)
                    {
                        m_BTManager.WriteDataAndWait(sendData);
                    }
                    else
                    {
                        m_BTManager.WriteData(sendData);
                    }
                    SendOutCallback();
                }
                else
                {
                    if (!m_bAutoReconnect && !m_BTManager.m_bIsReconnecting)
                    {
                        WriteLogFile("Bluetooth -->Reconnect 1");
                        // Because of short-circuit evaluation, WaitForConnected runs only when the
                        // manager accepted the open.
                        if (m_BTManager.Open(m_BTManager.BTAddress) && WaitForConnected())
                        {
                            Connected = true;
                            WriteLogFile("Bluetooth -->Reconnect 1 OK");
                            if (bWaitResponse)
                            {
                                m_BTManager.WriteDataAndWait(sendData);
                            }
                            else
                            {
                                m_BTManager.WriteData(sendData);
                            }
                            SendOutCallback();
                        }

                    }
                }
            }
            else
            {
                if (!m_bAutoReconnect)
                {
                    WriteLogFile("Bluetooth -->Reconnect 2");
                    // Open replaces m_BTManager, so the writes below go to the newly created
                    // manager.
                    if (Open(m_CommSettings))
                    {
                        WriteLogFile("Bluetooth -->Reconnect 2 OK");
                        if (bWaitResponse)
                        {
                            m_BTManager.WriteDataAndWait(sendData);
                        }
                        else
                        {
                            m_BTManager.WriteData(sendData);
                        }
                        SendOutCallback();
                    }
                }
            }
        }

        /// <summary>
        /// Polls every 10 ms with no upper limit and returns once the manager leaves
        /// STATE_CONNECTING; any final state other than CONNECTED counts as failure.
        /// </summary>
        private bool WaitForConnected()
        {
            while (m_BTManager.GetState() == STATE_CONNECTING)
            {
                Thread.Sleep(10);
            }
            return m_BTManager.GetState() == STATE_CONNECTED;
        }

        /// <summary>
        /// Returns the Connected flag set by Open, Reconnect, WriteData and Close rather than
        /// querying the manager.
        /// </summary>
        public override bool IsOpen
        {
            get
            {
                return Connected;

            }
        }

        public override PortType Port
        {
            get { return PortType.BlueTooth; }
        }
        public bool UseNextChannel { get { return m_bUseNextChannel; } set { m_bUseNextChannel = value; } }
        /// <summary>
        /// Reads the saved CommSettings, so it throws NullReferenceException before the first Open.
        /// </summary>
        public int Channel { get { return m_CommSettings.Channel; } }
    
        #endregion
        #region BluetoothHandler
        /// <summary>
        /// Created with Handler's default constructor, so messages run on the Looper of the thread
        /// that constructed the port. Of all the cases, only MESSAGE_READ passes data on.
        /// </summary>
        private class BluetoothHandler : Handler
        {
            private Bluetooth m_BTPort;

            public BluetoothHandler(Bluetooth port)
            {
                m_BTPort = port;
            }

            public override void HandleMessage(Message msg)
            {
                switch (msg.What)
                {
                    case Bluetooth.MESSAGE_STATE_CHANGE:
                        switch (msg.Arg1)
                        {
                            case Bluetooth.STATE_CONNECTED:
                                break;
                            case Bluetooth.STATE_CONNECTING:
                                break;
                            case Bluetooth.STATE_LISTEN:
                                break;
                            case Bluetooth.STATE_NONE:
                                break;
                        }
                        break;
                    case Bluetooth.MESSAGE_WRITE:
                        Java.Lang.String strWritten=new Java.Lang.String((byte[])msg.Obj);
                        break;
                    case Bluetooth.MESSAGE_READ:
                        byte[] readBuf = (byte[])msg.Obj;
                        Java.Lang.String strReceived=new Java.Lang.String(readBuf, 0, msg.Arg1);
                        // Arg1 gives the count of valid bytes in readBuf and is passed along with
                        // the buffer.
                        m_BTPort.ProcessDataReceived(readBuf, msg.Arg1);
                        break;
                    case Bluetooth.MESSAGE_DEVICE_NAME:
                        msg.Data.GetString("device_name");
                        break;
                    case Bluetooth.MESSAGE_TOAST:
                        break;
                }
            }
        }
        #endregion
    }
}
