/*
 * Runs one RFCOMM Bluetooth link for its owning Bluetooth port object, using three worker threads.
 * AcceptThread waits for incoming connections, ConnectThread dials out to the address given to
 * Open, and ConnectedThread reads and writes on the socket once it is live. Both the accept path
 * and the dial path hand their socket to Connected, which cancels the other threads and starts
 * ConnectedThread. Each state change goes through SetState, which stores the new state and posts
 * MESSAGE_STATE_CHANGE to the handler. A failed dial goes through ConnectionFailed and then Init
 * to listen again, and a dropped link goes through ConnectionLost, which can close everything and
 * ask the port to reconnect. The choice between a secure and an insecure socket is kept in the
 * "BTSettings" shared preferences.
 */
using System;
using System.Runtime.CompilerServices;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Android.Util;
using Java.IO;
using Java.Lang;
using Java.Util;

namespace MIRITIA.Communication
{
    public partial class BluetoothManager
    {
        // Debugging
        private const string TAG = "BluetoothManager";
        private const bool Debug = false;

        // Name for the SDP record when creating server socket
        private const string SDP_NAME = "BluetoothManager";

        /// <summary>
        /// Bundle key under which Connected stores the remote device name in the
        /// MESSAGE_DEVICE_NAME message.
        /// </summary>
        public const string BUNDLE_DEVICE_NAME = "device_name";

        // Unique UUID for this application
        private static UUID MY_UUID = UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");

        // Member fields
        protected BluetoothAdapter m_BTadapter;
        /// <summary>
        /// Receives state changes, the connected device name, toast texts and echoes of written
        /// bytes, all posted from worker threads.
        /// </summary>
        protected Android.OS.Handler m_handler;
        private AcceptThread acceptThread;
        protected ConnectThread connectThread;
        private ConnectedThread connectedThread;
        /// <summary>
        /// Holds one of the Bluetooth.STATE_* values. Only the constructor and SetState write it,
        /// while AcceptThread reads it in its loop without taking the lock.
        /// </summary>
        protected int m_state;
        private BluetoothDevice m_ConnectedDevice = null;
        /// <summary>
        /// The owning port. It receives incoming bytes and log lines, and it supplies the
        /// AutoReconnect, UseNextChannel and Channel settings that ConnectThread and ConnectionLost
        /// read.
        /// </summary>
        internal Bluetooth m_BTPort = null;
        private Context m_context = null;

        /// <summary>
        /// Set at the start of Open, before the device lookup, so BTAddress reports the last
        /// requested address even when Open fails.
        /// </summary>
        private string m_Address;

        /// <summary>
        /// Set by ConnectionLost so that DoOnConnectionLost runs only once per loss. Connected
        /// clears it when a link comes up again.
        /// </summary>
        internal bool m_bIsReconnecting = false;
        /// <summary>
        /// In the shown code this is only cleared, together with m_bIsReconnecting, in Connected.
        /// </summary>
        internal bool m_bAbortReconnect = false;
        /// <summary>
        /// Starts no threads. The caller then calls Init to listen or Open to dial out.
        /// </summary>
        public BluetoothManager(Context context, Android.OS.Handler handler, Bluetooth port)
        {
            m_context = context;
            m_BTPort = port;
            m_BTadapter = BluetoothAdapter.DefaultAdapter;
            m_state = Bluetooth.STATE_NONE;
            m_handler = handler;
            m_ConnectedDevice = null;
        }

        public string BTAddress
        {
            get { return m_Address; }
        }

        /// <summary>
        /// The state is assigned before the message is posted, so m_state is updated even when
        /// posting throws and only the log entry is written. arg1 of the message carries the new
        /// state and arg2 is -1.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void SetState(int state)
        {
            try
            {
                m_state = state;
                m_handler.ObtainMessage(Bluetooth.MESSAGE_STATE_CHANGE, state, -1).SendToTarget();
            }
            catch
            {
                m_BTPort.WriteLogFile("BluetoothManager (SetState) ERROR");
            }

        }


        [MethodImpl(MethodImplOptions.Synchronized)]
        public int GetState()
        {
            return m_state;
        }


        /// <summary>
        /// Puts the manager back into listening mode. It stops any dial-out and connected threads
        /// but keeps an existing AcceptThread, so calling it again does not open a second server
        /// socket. ConnectThread calls it after every failed connect.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Init()
        {

            // Cancel any thread attempting to make a connection
            if (connectThread != null)
            {
                connectThread.Cancel();
                connectThread = null;
            }

            // Cancel any thread currently running a connection
            if (connectedThread != null)
            {
                connectedThread.Cancel();
                connectedThread = null;
            }

            // Start the thread to listen on a BluetoothServerSocket
            if (acceptThread == null)
            {
                acceptThread = new AcceptThread(this);
                // If the constructor cannot open a server socket, Run returns at once, yet the
                // state below still becomes STATE_LISTEN.
                acceptThread.Start();
            }

            SetState(Bluetooth.STATE_LISTEN);
        }

        /// <summary>
        /// Stops the threads in the order connected, dialing, accepting, then sets STATE_NONE. All
        /// exceptions are swallowed. ConnectionLost calls this while already holding the same
        /// monitor, which is allowed because the lock is re-entrant.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Close()
        {
            try
            {
                if (m_BTPort != null)
                {
                    m_BTPort.WriteLogFile("BluetoothManager: Close");
                }

                if (connectedThread != null)
                {
                    // Cancel marks the close as requested before closing the streams. The read
                    // that then fails reports ConnectionLost(false), which runs the port's Close
                    // branch instead of the reconnect branch.
                    connectedThread.Cancel();
                    connectedThread = null;
                }

                if (connectThread != null)
                {
                    connectThread.Cancel();
                    connectThread = null;
                }

                if (acceptThread != null)
                {
                    acceptThread.Cancel();
                    acceptThread = null;
                }

                SetState(Bluetooth.STATE_NONE);

            }
            catch
            {
            }
        }

        /**
       * Start the ConnectThread to initiate a connection to a remote device.
       * @param address  The address of the BluetoothDevice to connect
       */

        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool Open(string address)
        {

            // True only when a socket was created and ConnectThread was started. The connection
            // result arrives later, on the worker thread, through Connected or ConnectionFailed.
            bool bRet = false;
            m_Address = address;
 
            try
            {

                // Get the BluetoothDevice object
                BluetoothDevice device = m_BTadapter.GetRemoteDevice(address);

                // GetRemoteDevice throws for an address the adapter rejects. The catch below logs
                // it, and Open returns false.
                if (device != null)
                {
                    // Cancel any thread attempting to make a connection
                    if (m_state == Bluetooth.STATE_CONNECTING && connectThread != null)
                    {
                        // A pending dial is cancelled only while the state is STATE_CONNECTING. In
                        // any other state the old thread reference is simply replaced.
                        connectThread.Cancel();
                        connectThread = null;
                    }

                    // Cancel any thread currently running a connection
                    if (connectedThread != null)
                    {
                        connectedThread.Cancel();
                        connectedThread = null;
                    }

                    // Start the thread to connect with the given device
                    connectThread = new ConnectThread(device, this);

                    // When socket creation failed, the thread is not started, the state stays as
                    // it was and Open returns false.
                    if (connectThread.SocketAvailable)
                    {
                        connectThread.Start();
                        SetState(Bluetooth.STATE_CONNECTING);

                        bRet = true;
                    }
                }
            }
            catch (System.Exception ex)
            {
                m_BTPort.WriteLogFile("BluetoothManager (Open) ERROR: " + ex.Message);
            }


            return bRet;
        }

        /**
         * Start the ConnectedThread to begin managing a Bluetooth connection
         * @param socket  The BluetoothSocket on which the connection was made
         * @param device  The BluetoothDevice that has been connected
         */
        [MethodImpl(MethodImplOptions.Synchronized)]
        protected void Connected(BluetoothSocket socket, BluetoothDevice device)
        {

            // Cancel the thread that completed the connection
            if (connectThread != null)
            {
                // ConnectThread clears connectThread before it calls Connected, so this branch
                // does not close the socket that just connected.
                connectThread.Cancel();
                connectThread = null;
            }

            // Cancel any thread currently running a connection
            if (connectedThread != null)
            {
                connectedThread.Cancel();
                connectedThread = null;
            }

            // Cancel the accept thread because we only want to connect to one device
            if (acceptThread != null)
            {
                // Closing the server socket makes AcceptThread's blocked Accept throw. The socket
                // already accepted stays open because it is separate from the server socket.
                acceptThread.Cancel();
                acceptThread = null;
            }

            // Start the thread to manage the connection and perform transmissions
            connectedThread = new ConnectedThread(socket, this, m_BTPort);
            // ConnectedThread now owns the socket. Its read loop runs until Cancel or a read
            // error.
            connectedThread.Start();

            // Send the name of the connected device back to the UI Activity
            Message msg = m_handler.ObtainMessage(Bluetooth.MESSAGE_DEVICE_NAME);
            Bundle bundle = new Bundle();
            bundle.PutString(BUNDLE_DEVICE_NAME, device.Name);
            msg.Data = bundle;
            m_handler.SendMessage(msg);

            // This is set only after ConnectedThread has started. AcceptThread's loop watches for
            // STATE_CONNECTED and stops when it sees it.
            SetState(Bluetooth.STATE_CONNECTED);
            // Clearing both flags lets a later loss call DoOnConnectionLost again.
            m_bIsReconnecting = false;
            m_bAbortReconnect = false;
        }

        /**
         * Indicate that the connection attempt failed and notify the UI Activity.
         */

        private void ConnectionFailed()
        {
            try
            {
                // This method is not synchronized. ConnectThread calls Init right after it, which
                // sets STATE_LISTEN again while holding the lock.
                SetState(Bluetooth.STATE_LISTEN);

                // Send a failure message back to the Activity
                Message msg = m_handler.ObtainMessage(Bluetooth.MESSAGE_TOAST);
                Bundle bundle = new Bundle();
                bundle.PutString("msg", "Unable to connect device");
                msg.Data = bundle;
                m_handler.SendMessage(msg);
            }
            catch
            {
                m_BTPort.WriteLogFile("BluetoothManager (ConnectionFailed) ERROR");
            }

        }

        /**
         * Indicate that the connection was lost and notify the UI Activity.
         */

        private void SendMessageConnectionLost()
        {
            try
            {
                // Send a failure message back to the Activity
                Message msg = m_handler.ObtainMessage(Bluetooth.MESSAGE_TOAST);
                Bundle bundle = new Bundle();
                bundle.PutString("msg", "Device connection was lost");
                msg.Data = bundle;
                m_handler.SendMessage(msg);
            }
            catch
            {

            }
        }

        /**
         * Handle a lost connection, reconnecting if requested.
         */

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void ConnectionLost(bool reconnecting)
        {
            // The reconnecting argument is true only when ConnectedThread's read failed without
            // Cancel having been called first.
            try
            {
                m_BTPort.WriteLogFile("Bluetooth: ConnectionLost");

                //if reconecta
                if (reconnecting && m_BTPort.AutoReconnect)
                {

                    SetState(Bluetooth.STATE_LISTEN);
                    m_BTPort.WriteLogFile("Bluetooth: Reconnecting...");
                    // Close cancels the connected thread that is running this method. This is
                    // harmless because its read loop has already ended.
                    Close();
                    // Only the first loss after a successful Connected notifies the port. Later
                    // losses only log and close until Connected clears the flag.
                    if (!m_bIsReconnecting)
                    {
                        m_bIsReconnecting = true;
                        m_BTPort.DoOnConnectionLost();
                    }
                }
                else
                {
                    m_BTPort.Close();
                    SetState(Bluetooth.STATE_LISTEN);
                }

            }
            catch (System.IO.IOException ex)
            {
                m_BTPort.WriteLogFile("BluetoothManager (ConnectionLost) ERROR:" + ex.Message);
            }
        }

        /**
         * Write to the ConnectedThread in an unsynchronized manner
         * @param out The bytes to write
         * @see ConnectedThread#Write(byte[])
         */

        public void WriteData(byte[] @out)
        {
            // Create temporary object
            ConnectedThread r;
            // Synchronize a copy of the ConnectedThread

            lock (this)
            {

                // When not connected the bytes are dropped without any error. The thread is copied
                // while the lock is held so that a slow write does not block state changes.
                if (m_state != Bluetooth.STATE_CONNECTED) return;
                r = connectedThread;
            }
            // Perform the write unsynchronized
            r.Write(@out);
        }

        /**
         * Write to the ConnectedThread in an unsynchronized manner
         * @param out The bytes to write
         * @see ConnectedThread#WriteAndWait(byte[])
         */

        public void WriteDataAndWait(byte[] @out)
        {
            // Create temporary object
            ConnectedThread r;
            // Synchronize a copy of the ConnectedThread

            lock (this)
            {

                // Same guard as WriteData. The bytes go to WriteAndWait, which starts an
                // asynchronous write and returns without waiting for it.
                if (m_state != Bluetooth.STATE_CONNECTED) return;
                r = connectedThread;
            }
            // Perform the write unsynchronized
            r.WriteAndWait(@out);
        }

        /// <summary>
        /// When nothing has been saved yet, both values default to true, so the first run tries
        /// insecure sockets first.
        /// </summary>
        private void LoadSettings(out bool firstTime, out bool insecureMode)
        {
            ISharedPreferences settings = m_context.GetSharedPreferences("BTSettings", FileCreationMode.Private);
            firstTime = settings.GetBoolean("FirstTime", true);
            insecureMode = settings.GetBoolean("InsecureMode", true);
        }

        /// <summary>
        /// Always clears FirstTime, so every later socket uses only the stored mode, with no
        /// fallback.
        /// </summary>
        private void SaveSettings(bool insecureMode)
        {
            ISharedPreferencesEditor editor = m_context.GetSharedPreferences("BTSettings", FileCreationMode.Private).Edit();
            editor.PutBoolean("FirstTime", false);
            editor.PutBoolean("InsecureMode", insecureMode);
            editor.Commit();
        }

        /// <summary>
        /// Reads the adapter's bonded set twice, once for the count and once to copy, so the array
        /// is sized from the first read.
        /// </summary>
        public static BluetoothDevice[] PairedDevices
        {
            get
            {
                BluetoothDevice[] btDevices = new BluetoothDevice[BluetoothAdapter.DefaultAdapter.BondedDevices.Count];

                BluetoothAdapter.DefaultAdapter.BondedDevices.CopyTo(btDevices, 0);

                return btDevices;
            }
        }

        /// <summary>
        /// Returns the upper-cased address, or an empty string for null input. With a space, the
        /// text after the last space is used: "ID 00:11:22:aa:bb:cc" gives "00:11:22:AA:BB:CC". If
        /// the text ends in a space, the whole string is kept.
        /// </summary>
        public static string ExtractBTAddressFromQRCode(string sCodeQR)
        {

            string sAddress = "";

            if (sCodeQR != null)
            {
                if (sCodeQR.Contains(" "))
                {
                    sAddress = sCodeQR;
                    int nPosSpace = 0;

                    nPosSpace = sCodeQR.LastIndexOf(" ");

                    if (nPosSpace + 1 < sCodeQR.Length)
                    {
                        sAddress = sCodeQR.Substring(nPosSpace + 1);
                    }

                }
                else
                {
                    //hay que intercalar ":" entre cada par de digitos hex
                    for (int i = 0; i < sCodeQR.Length; i++)
                    {
                        sAddress += sCodeQR[i];
                        if (i % 2 == 1 && (i < sCodeQR.Length - 1))
                        {
                            sAddress += ":";
                        }
                    }
                }
            }

            return sAddress.ToUpper();
        }

        /// <summary>
        /// Returns an empty string whenever no device is stored in m_ConnectedDevice.
        /// </summary>
        public string DeviceName
        {
            get
            {
                if (m_ConnectedDevice != null)
                {
                    return m_ConnectedDevice.Name;
                }
                else
                {
                    return "";
                }
            }
        }

        /**
        * This thread runs while listening for incoming connections. It behaves
        * like a server-side client. It runs until a connection is accepted
        * (or until cancelled).
        */
        private class AcceptThread : Thread
        {
            // The local server socket
            private BluetoothServerSocket m_ServerSocket;

            private BluetoothManager m_BTManager;
            /// <summary>
            /// A failure to open the server socket leaves m_ServerSocket null, and Run then exits
            /// right away.
            /// </summary>
            public AcceptThread(BluetoothManager service)
            {
                m_BTManager = service;

                // Create a new listening server socket
                BluetoothServerSocket tmp = null;

                try
                {
                    // GetListenUsingRfComm catches errors from the adapter itself and returns
                    // null.
                    tmp = GetListenUsingRfComm(SDP_NAME, MY_UUID);
                }
                catch (IOException e)
                {
                    m_BTManager.m_BTPort.WriteLogFile("AcceptThread ERROR: " + e.Message);
                    Log.Error(TAG, "listen() failed", e);
                }

                m_ServerSocket = tmp;
            }

            public override void Run()
            {
                Name = "AcceptThread";

                BluetoothSocket socket = null;

                if (m_ServerSocket == null)
                {
                    return;
                }

                if (m_BTManager == null)
                {
                    return;
                }

                // Listen to the server socket if we're not connected
                while (m_BTManager.m_state != Bluetooth.STATE_CONNECTED)
                {
                    try
                    {
                        // This is a blocking call and will only return on a
                        // successful connection or an exception
                        socket = m_ServerSocket.Accept();
                    }
                    catch (IOException e)
                    {
                        m_BTManager.m_BTPort.WriteLogFile("AcceptThread (Run) ERROR: " + e.Message);
                        Log.Error(TAG, "accept() failed", e);
                        break;
                    }

                    // If a connection was accepted

                    if (socket != null)
                    {
                        lock (this)
                        {
                            // STATE_LISTEN falls through to STATE_CONNECTING, so an incoming
                            // connection can replace a dial that is in progress. Connected cancels
                            // that dial.
                            switch (m_BTManager.m_state)
                            {
                                case Bluetooth.STATE_LISTEN:

                                case Bluetooth.STATE_CONNECTING:

                                    // Situation normal. Start the connected thread.
                                    m_BTManager.Connected(socket, socket.RemoteDevice);
                                    // Connected cancels this thread's server socket and sets
                                    // STATE_CONNECTED, so the while test then ends the loop.
                                    break;
                                case Bluetooth.STATE_NONE:
                                case Bluetooth.STATE_CONNECTED:
                                    // Either not ready or already connected. Terminate new socket.
                                    try
                                    {
                                        // In STATE_NONE or STATE_CONNECTED the new socket is
                                        // closed and the loop keeps listening.
                                        socket.Close();
                                    }
                                    catch (IOException e)
                                    {
                                        m_BTManager.m_BTPort.WriteLogFile("AcceptThread (Run) ERROR: " + e.Message);
                                        Log.Error(TAG, "Could not close unwanted socket", e);
                                    }
                                    break;
                            }
                        }
                    }


                }

            }

            /// <summary>
            /// Closing the server socket is what unblocks Accept in Run. The resulting IOException
            /// breaks the loop.
            /// </summary>
            public void Cancel()
            {
                if (m_ServerSocket != null)
                {
                    try
                    {
                        m_ServerSocket.Close();
                    }
                    catch (IOException e)
                    {
                        m_BTManager.m_BTPort.WriteLogFile("AcceptThread (Cancel) ERROR: " + e.Message);
                        Log.Error(TAG, "close() of server failed", e);
                    }
                }

            }

            /// <summary>
            /// Any exception becomes error=true with a null socket. The insecure call opens an
            /// unauthenticated RFCOMM listener, and the other call opens an authenticated one.
            /// </summary>
            private BluetoothServerSocket GetListenRfcomm(bool insecureMode, string sdpName, UUID uuid, out bool error)
            {
                BluetoothServerSocket serverSocket = null;
                error = false;
                if (insecureMode)
                {

                    try
                    {
                        serverSocket = m_BTManager.m_BTadapter.ListenUsingInsecureRfcommWithServiceRecord(sdpName, uuid);
                        error = false;
                    }
                    catch
                    {
                        error = true;
                        serverSocket = null;
                    }

                }
                else
                {

                    try
                    {
                        serverSocket = m_BTManager.m_BTadapter.ListenUsingRfcommWithServiceRecord(sdpName, uuid);
                        error = false;
                    }
                    catch
                    {

                        error = true;
                        serverSocket = null;
                    }
                }

                return serverSocket;

            }

            /// <summary>
            /// On the first run it tries insecure mode and falls back to secure mode. Unlike the
            /// socket factory in ConnectThread, it never saves the mode that worked. After the
            /// first run it uses only the saved mode.
            /// </summary>
            private BluetoothServerSocket GetListenUsingRfComm(string sdpName, UUID uuid)
            {

                bool error = false;
                BluetoothServerSocket serverSocket = null;

                bool firstTime = false;
                bool insecureMode = true;

                m_BTManager.LoadSettings(out firstTime, out insecureMode);

                if (firstTime)
                {
                    serverSocket = GetListenRfcomm(true, sdpName, uuid, out error);
                    if ((error) || (serverSocket == null))
                    {
                        error = false;
                        serverSocket = GetListenRfcomm(false, sdpName, uuid, out error);
                    }

                }
                else
                {
                    serverSocket = GetListenRfcomm(insecureMode, sdpName, uuid, out error);
                }

                return serverSocket;
            }
        }

        /**
         * This thread runs while attempting to make an outgoing connection
         * with a device. It runs straight through; the connection either
         * succeeds or fails.
         */
        protected partial class ConnectThread : Thread
        {
            private BluetoothSocket m_Socket;
            private BluetoothDevice m_Device;
            private BluetoothManager m_BTManager;
            private bool bContine;
            /// <summary>
            /// Only creates the socket. When creation fails, m_Socket stays null, SocketAvailable
            /// is false and Open does not start the thread.
            /// </summary>
            public ConnectThread(BluetoothDevice device, BluetoothManager service)
            {

                m_Device = device;
                m_BTManager = service;


                // Get a BluetoothSocket for a connection with the
                // given BluetoothDevice

                BluetoothSocket tmp = null;

                try
                {
                    tmp = GetCreateRfcommSocket(device, MY_UUID);
                }
                catch (IOException e)
                {
                    m_BTManager.m_BTPort.WriteLogFile("ConnectThread ERROR: " + e.Message);
                    Log.Error(TAG, "create() failed", e);
                }

                m_Socket = tmp;
            }

            public bool SocketAvailable
            {
                get
                {
                    return m_Socket != null;
                }
            }

            public override void Run()
            {
                Log.Info(TAG, "BEGIN mConnectThread");

                Name = "ConnectThread";

                // Always cancel discovery because it will slow down a connection
                bContine = false;

                if (m_Socket != null)
                {
                    try
                    {
                        if (m_BTManager != null)
                        {
                            m_BTManager.m_BTadapter.CancelDiscovery();
                        }
                        // Three strategies are tried in order of priority: scanning channels when
                        // UseNextChannel is set, a fixed Channel above zero, or a plain Connect
                        // through the service record.
                        if (m_BTManager != null && m_BTManager.m_BTPort != null && m_BTManager.m_BTPort.UseNextChannel)
                        {
                            // On SDK levels above 23 the channels are scanned downward from 30 to
                            // 0. On older levels they are scanned upward from 0 to 29.
                            if (((int)Build.VERSION.SdkInt) > 23)
                            {
                                bContine = SetNextChannel_Android7(); //falla la conexion bluetooth en Android 7 (no en android 8.1)
                            }
                            else
                            {
                                bContine = SetNextChannel();
                            }
                        }
                        else if (m_BTManager != null && m_BTManager.m_BTPort != null && m_BTManager.m_BTPort.Channel > 0)
                        {
                            bContine = ChangeBTChannel(m_BTManager.m_BTPort.Channel);
                        }
                        else
                        {
                            m_Socket.Connect();
                            bContine = true;
                        }


                    }
                    catch (IOException e)
                    {

                        if (m_BTManager != null)
                        {
                            // Shows the failure toast, then closes the socket and calls Init to
                            // listen again. It returns without calling Connected.
                            m_BTManager.ConnectionFailed();

                            // Some 4.2 devices have problems with secure sockets. Retry an insecure one...

                            if (e.Message.IndexOf("[JSR82] connect: Connection is not created") >= 0)
                            {
                                bool firstTime = false;
                                bool insecureMode = true;

                                m_BTManager.LoadSettings(out firstTime, out insecureMode);
                                m_BTManager.SaveSettings(!insecureMode);
                            }

                            try
                            {
                                Log.Error(TAG, "closing socket during connection failure", e);
                                m_Socket.Close();

                            }
                            catch (IOException ex)
                            {
                                m_BTManager.m_BTPort.WriteLogFile("ConnectThread (Run) ERROR: " + ex.Message);
                                Log.Error(TAG, "unable to close() socket during connection failure", ex);
                            }

                            // Start the service over to restart listening mode
                            m_BTManager.Init();
                        }
                        return;
                    }


                    // A strategy that returns false without throwing gets the same cleanup, but
                    // the saved mode is not flipped.
                    if (!bContine)
                    {
                        if (m_BTManager != null)
                        {
                            m_BTManager.ConnectionFailed();
                            try
                            {
                                m_Socket.Close();
                            }
                            catch (IOException ex)
                            {
                                Log.Error(TAG, "unable to close() socket during connection failure", ex);
                            }
                            m_BTManager.Init();
                        }
                        return;
                    }

                    // Reset the ConnectThread because we're done
                    lock (this)
                    {
                        if (m_BTManager != null)
                        {
                            // The field is cleared before Connected runs, so Connected does not
                            // call Cancel on this thread, which would close the socket that just
                            // connected.
                            m_BTManager.connectThread = null;
                        }

                    }


                    // Start the connected thread

                    if (m_BTManager != null)
                    {
                        m_BTManager.Connected(m_Socket, m_Device);
                    }


                }
            }


            /// <summary>
            /// Tries channels 0 through 29, which is 30 attempts, and stops at the first success.
            /// </summary>
            private bool SetNextChannel()
            {
                bool bConnected = false;

                for (int i = 0; i < 30; i++)
                {
                    bConnected = ChangeBTChannel(i);
                    if (bConnected) break;

                }
                return bConnected;
            }

            /// <summary>
            /// Tries channels 30 down to 0, which is 31 attempts, and stops at the first success.
            /// </summary>
            private bool SetNextChannel_Android7()
            {
                bool bConnected = false;

                for (int i = 30; i >= 0; i--) //falla la conexion bluetooth en Android 7 (no en android 8.1)
                {
                    bConnected = ChangeBTChannel(i);
                    if (bConnected) break;

                }
                return bConnected;
            }

            /// <summary>
            /// Closing the socket makes a blocking Connect in Run throw, which sends Run down its
            /// IOException path: a toast, then Init.
            /// </summary>
            public void Cancel()
            {
                if (m_Socket != null)
                {
                    try
                    {
                        m_Socket.Close();
                    }
                    catch (IOException e)
                    {
                        m_BTManager.m_BTPort.WriteLogFile("ConnectThread (Cancel) ERROR: " + e.Message);
                        Log.Error(TAG, "close() of connect socket failed", e);
                    }
                }

            }
            /// <summary>
            /// Any exception becomes error=true with a null socket. The insecure variant creates an
            /// unauthenticated socket.
            /// </summary>
            private BluetoothSocket GetRfcommSocket(bool insecureMode, BluetoothDevice device, UUID uuid, out bool error)
            {

                BluetoothSocket sockeT = null;
                error = false;

                if (insecureMode)
                {

                    try
                    {
                        sockeT = device.CreateInsecureRfcommSocketToServiceRecord(uuid);
                        error = false;
                    }
                    catch
                    {
                        error = true;
                        sockeT = null;
                    }

                }
                else
                {

                    try
                    {
                        sockeT = device.CreateRfcommSocketToServiceRecord(uuid);
                        error = false;
                    }
                    catch
                    {

                        error = true;
                        sockeT = null;
                    }
                }

                return sockeT;

            }
            /// <summary>
            /// On the first run it tries insecure mode, then secure mode, and saves whichever
            /// succeeded, which also clears FirstTime. If both fail nothing is saved, so the next
            /// attempt runs this first-time logic again. After that, only the saved mode is tried.
            /// </summary>
            private BluetoothSocket GetCreateRfcommSocket(BluetoothDevice device, UUID uuid)
            {

                bool error = false;
                BluetoothSocket sockeT = null;

                bool firstTime = false;
                bool insecureMode = true;

                m_BTManager.LoadSettings(out firstTime, out insecureMode);
                if (firstTime)
                {
                    //Try with insecureMode first
                    insecureMode = true; //try with insecureMode first
                    // If the insecure attempt fails and the secure one succeeds, insecureMode
                    // becomes false and false is saved.
                    sockeT = GetRfcommSocket(true, device, uuid, out error);
                    if ((error) || (sockeT == null))
                    {
                        error = false;
                        sockeT = GetRfcommSocket(false, device, uuid, out error); //if error, try with insecureMode false 
                        if ((!error) && (sockeT != null))
                        {
                            insecureMode = false;
                        }
                    }

                    if ((!error) && (sockeT != null))
                    {
                        m_BTManager.SaveSettings(insecureMode); //se guarda el ultimo modo correcto
                    }
                }
                else
                {
                    error = false;
                    sockeT = GetRfcommSocket(insecureMode, device, uuid, out error);
                }

                return sockeT;
            }
        }

        /**
                * This thread runs during a connection with a remote device.
                * It handles all incoming and outgoing transmissions.
                */
        private class ConnectedThread : Thread
        {
            private BluetoothSocket m_Socket;
            private System.IO.Stream m_InStream;
            private System.IO.Stream m_OutStream;
            private BluetoothManager m_BTManager;
            /// <summary>
            /// True while an asynchronous write started by WriteAndWait is still pending. Further
            /// WriteAndWait calls are ignored until the callback clears it.
            /// </summary>
            private bool bBeginWrite;
            private bool m_Run;
            /// <summary>
            /// One 1024-byte buffer is reused for every read, so ProcessDataReceived sees the same
            /// array each time.
            /// </summary>
            private byte[] buffer = new byte[1024];
            /// <summary>
            /// Stays true until the streams are obtained and is set again by Cancel. Run passes its
            /// inverse to ConnectionLost, so only a drop that nobody requested asks for a
            /// reconnect.
            /// </summary>
            private bool m_Close = true;
            private Bluetooth m_BTPort;
            /// <summary>
            /// When getting the streams throws, m_Run stays false, so Run never reads, and m_Close
            /// stays true.
            /// </summary>
            public ConnectedThread(BluetoothSocket socket, BluetoothManager service, Bluetooth port)
            {
                Log.Debug(TAG, "create ConnectedThread: ");
                m_Socket = socket;
                m_BTManager = service;
                System.IO.Stream tmpIn = null;
                System.IO.Stream tmpOut = null;
                m_Close = true;
                m_BTPort = port;

                // Get the BluetoothSocket input and output streams
                try
                {
                    tmpIn = socket.InputStream;
                    tmpOut = socket.OutputStream;
                    m_Run = true;
                    m_Close = false;
                }
                catch (IOException e)
                {
                    m_BTPort.WriteLogFile("ConnectedThread ERROR: " + e.Message);
                    Log.Error(TAG, "temp sockets not created", e);
                }

                m_InStream = tmpIn;
                m_OutStream = tmpOut;
            }

            public override void Run()
            {
                Log.Info(TAG, "BEGIN mConnectedThread");

                // Keep listening to the InputStream while connected

                while (m_Run)
                {

                    try
                    {


                        // Read from the InputStream
                        int bytes = m_InStream.Read(buffer, 0, buffer.Length);
                        m_BTPort.ProcessDataReceived(buffer, bytes);

                    }
                    catch (IOException e)
                    {
                        m_BTPort.WriteLogFile("ConnectedThread (Run) ERROR: " + e.Message);
                        m_Run = false;
                        // After Cancel this passes false, because m_Close is true. A drop that
                        // nobody requested passes true.
                        m_BTManager.ConnectionLost(!m_Close);
                        break;
                    }
                }
            }

            /**
             * Write to the connected OutStream.
             * @param buffer  The bytes to write
             */
            public void Write(byte[] buffer)
            {
                try
                {
                    m_OutStream.Write(buffer, 0, buffer.Length);

                    // Share the sent message back to the UI Activity
                    m_BTManager.m_handler.ObtainMessage(Bluetooth.MESSAGE_WRITE, -1, -1, buffer).SendToTarget();
                }
                catch (IOException e)
                {
                    m_BTPort.WriteLogFile("ConnectedThread (Write) ERROR: " + e.Message);
                    Log.Error(TAG, "Exception during write", e);
                }
            }

            /// <summary>
            /// Starts an asynchronous write only when no write is pending. A buffer passed while
            /// bBeginWrite is set is dropped. m_InStream is handed over as the state object, and
            /// the callback does not use it.
            /// </summary>
            public void WriteAndWait(byte[] buffer)
            {
                try
                {
                    if ((buffer != null) && (m_OutStream != null) && (!bBeginWrite))
                    {
                        bBeginWrite = true;
                        m_OutStream.BeginWrite(buffer, 0, buffer.Length, writeCallback, m_InStream);
                    }
                }
                catch (IOException e)
                {
                    m_BTPort.WriteLogFile("ConnectedThread (WriteAndWait) ERROR: " + e.Message);
                    Log.Error(TAG, "Exception during write", e);
                }
            }



            /// <summary>
            /// Runs when the write finishes. EndWrite completes it and clears bBeginWrite.
            /// Exceptions are swallowed.
            /// </summary>
            private void writeCallback(IAsyncResult result)
            {
                if (m_OutStream != null)
                {
                    try
                    {
                        if (bBeginWrite)
                        {
                            m_OutStream.EndWrite(result);
                            bBeginWrite = false;
                        }
                    }
                    catch { }
                }

            }

            public void Cancel()
            {

                try
                {

                    // Set before the streams close, so the read that fails then is no lost connection.
                    m_Close = true;
                    if (m_InStream != null)
                    {
                        try
                        {
                            m_InStream.Close();
                        }
                        catch { };
                    }

                    if (m_OutStream != null)
                    {
                        try
                        {
                            m_OutStream.Close();
                        }
                        catch { };
                    }



                    // Cancelar thread
                    m_Run = false;

                    if (m_Socket != null)
                    {
                        m_Socket.Close();
                    }
                }
                catch (IOException e)
                {
                    m_BTPort.WriteLogFile("ConnectedThread (Cancel) ERROR: " + e.Message);
                    Log.Error(TAG, "close() of connect socket failed", e);
                }


            }
        }

    }
}
