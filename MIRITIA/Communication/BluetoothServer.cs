/*
 * Runs an RFCOMM server that accepts one client at a time and turns its traffic into events.
 * AcceptThread listens under SDP_NAME and the static uuid, accepts a single socket, closes the
 * listener, and hands the socket to ManageConnectedSocket, which starts a ConnectedThread.
 * ConnectedThread reads in 1024-byte chunks and posts each chunk to BluetoothHandler, which runs
 * on the main looper, updates m_Connected and raises OnConnected, OnDisconnected or
 * OnReceiveCommand. Outgoing data goes from WriteData through DoWriteData to the connected
 * thread's output stream. When a connected thread is cancelled, it posts READY_TO_CONN, and the
 * handler then restarts listening.
 */
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MIRITIA.Core;
using System.Runtime.CompilerServices;
using Android.Util;
using Java.Util;
using Java.Lang;
using Java.IO;

namespace MIRITIA.Communication
{
    public class BluetoothServer
    {
        // Message types sent from the BluetoothManager Handler
        private const int STATE_CONNECTION_STARTED = 0;
        private const int STATE_CONNECTION_LOST = 1;
        /// <summary>
        /// Posted only by ConnectedThread.Cancel; the handler answers it by calling StartListening.
        /// </summary>
        private const int READY_TO_CONN = 2;
        private const int MESSAGE_READ = 3;

        // Key names received from the BluetoothManager Handler
        public const string DEVICE_NAME = "device_name";

        /// <summary>
        /// The string passed to the connect and disconnect handlers is the remote device name,
        /// carried under the "NAMES" bundle key.
        /// </summary>
        public delegate void EventHandler_OnConnected(string deviceName);
        public delegate void EventHandler_OnDisconnected(string deviceName);
        /// <summary>
        /// Receives the read bytes decoded as ASCII and upper-cased, for example "ok\r" arrives as
        /// "OK\r".
        /// </summary>
        public delegate void EventHandler_OnReceiveCommand(string command);

        /// <summary>
        /// connected listener, triggers when remote device connects or disconnects
        /// </summary>
        public event EventHandler_OnConnected OnConnected = null;
        public event EventHandler_OnDisconnected OnDisconnected = null;
        /// <summary>
        /// receiving data listener, triggers when remote device sends us data
        /// </summary>
        public event EventHandler_OnReceiveCommand OnReceiveCommand = null;

        // Unique UUID for this application
        private string uuid1 = "05f2934c-1e81-4554-bb08-44aa761afbfb";

        private static string TAG = "BluetoothManager";
        /// <summary>
        /// Static, and reassigned from uuid1 in every constructor; AcceptThread reads it when it
        /// opens its listening socket.
        /// </summary>
        private static UUID uuid;

        // Name for the SDP record when creating server socket
        private const string SDP_NAME = "BluetoothManager";

        /// <summary>
        /// Becomes true only when the handler processes STATE_CONNECTION_STARTED, so writes issued
        /// between socket hand-off and that message are dropped by DoWriteData.
        /// </summary>
        private bool m_Connected;
        private Context m_context;
        protected BluetoothAdapter m_BTadapter;
        private List<BluetoothSocket> mSockets;
        private AcceptThread accThread;
        private ConnectedThread mConnectedThread;
        private BluetoothHandler handle;

        public BluetoothServer(Context context)
        {
            m_context = context;
            m_BTadapter = BluetoothAdapter.DefaultAdapter;

            uuid = UUID.FromString(uuid1);
            mSockets = new List<BluetoothSocket>();
            mConnectedThread = null;
            // Bound to the main looper, so HandleMessage and all three events run on the main
            // thread whichever thread posts the message.
            handle = new BluetoothHandler(this, Looper.MainLooper);
            m_Connected = false;

            // initialize connected listener
            OnConnected = null;
            OnDisconnected = null;
            OnReceiveCommand = null;
        }

        /// <summary>
        /// Runs on the AcceptThread after a client is accepted; the reader thread starts before the
        /// connect message is posted.
        /// </summary>
        private void ManageConnectedSocket(BluetoothSocket socket)
        {
            mConnectedThread = new ConnectedThread(this, socket);
            mConnectedThread.Start();

            Message sm = handle.ObtainMessage(STATE_CONNECTION_STARTED);
            Bundle b = new Bundle();
            b.PutString("NAMES", socket.RemoteDevice.Name);
            sm.Data = b;

            handle.SendMessage(sm);
        }

        /// <summary>
        /// Cancels any existing accept thread, then cancels the connected thread and returns if one
        /// exists. A new accept thread starts only when no connected thread exists. Cancelling the
        /// connected thread posts READY_TO_CONN, which calls this again.
        /// </summary>
        public void StartListening()
        {
            if (accThread != null)
            {
                accThread.Cancel();
                accThread = null;
            }

            // Returning here leaves accThread null; the READY_TO_CONN posted by Cancel brings the
            // handler back into this method, which then starts the accept thread.
            if (mConnectedThread != null)
            {
                mConnectedThread.Cancel();
                mConnectedThread = null;
                return;
            }

            accThread = new AcceptThread(this);
            accThread.Start();
        }

        /// <summary>
        /// Unlike StartListening, this ignores any connected thread and always starts a fresh
        /// accept thread, closing the previous listener first.
        /// </summary>
        public void StartConnection()
        {
            if (accThread == null)
                accThread = new AcceptThread(this);
            else
            {
                accThread.Cancel();
                accThread = new AcceptThread(this);
            }

            accThread.Start();
        }

        /// <summary>
        /// Synchronized on the instance, which is the same lock DoWriteData takes, so a write
        /// cannot pick up the connected thread while Close is clearing it.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Close()
        {
            m_Connected = false;

            if (mConnectedThread != null)
            {
                // Cancel posts READY_TO_CONN, so once the handler runs, StartListening opens a new
                // accept thread even after Close.
                mConnectedThread.Cancel();
                mConnectedThread = null;
            }

            if (accThread != null)
            {
                accThread.Cancel();
                accThread = null;
            }
        }

        public void WriteData(string data)
        {
            // A carriage return from StringConverter.CR is appended, and characters outside ASCII
            // are encoded as '?'.
            byte[] arrayBytes = Encoding.ASCII.GetBytes(data + StringConverter.CR);
            DoWriteData(arrayBytes);
        }

        public void WriteData(byte[] data)
        {
            DoWriteData(data);
        }

        private void DoWriteData(byte[] buffer)
        {
            // The thread reference is taken under the lock and the write happens outside it, so a
            // slow write does not hold up Close.
            ConnectedThread r;
            lock (this)
            {
                if (!m_Connected || mConnectedThread == null)
                    return;

                r = mConnectedThread;
            }

            r.Write(buffer);
        }

        public bool IsConnected { get { return m_Connected; } }

        #region Inner classes
        /// <summary>
        /// Handler
        /// </summary>
        private class BluetoothHandler : Handler
        {
            private BluetoothServer m_BTManager;

            /// <summary>
            /// Without a looper the handler binds to the current thread's looper; only the looper
            /// constructor is used in this class.
            /// </summary>
            public BluetoothHandler(BluetoothServer manager)
            {
                m_BTManager = manager;
            }

            public BluetoothHandler(BluetoothServer manager, Looper looper)
                : base(looper)
            {
                m_BTManager = manager;
            }

            public override void HandleMessage(Message msg)
            {
                switch (msg.What)
                {
                    // The connected flag is set here on the main thread, not in
                    // ManageConnectedSocket.
                    case STATE_CONNECTION_STARTED: // we are connected
                        m_BTManager.m_Connected = true;

                        if (m_BTManager.OnConnected != null)
                            m_BTManager.OnConnected.Invoke(msg.Data.GetString("NAMES"));
                        break;

                    case STATE_CONNECTION_LOST: // we are disconnected
                        m_BTManager.m_Connected = false;

                        if (m_BTManager.OnDisconnected != null)
                            m_BTManager.OnDisconnected.Invoke(msg.Data.GetString("NAMES"));
                        break;

                    // Clears the flag and re-enters StartListening; this completes the restart
                    // that StartListening deferred when it cancelled a connected thread.
                    case READY_TO_CONN:
                        m_BTManager.m_Connected = false;
                        m_BTManager.StartListening();
                        break;

                    // Obj is a private copy of the reader's buffer and Arg1 is the byte count from
                    // Read; a zero-byte read decodes to an empty string and raises no event.
                    case MESSAGE_READ:
                        // construct a string from the buffer
                        byte[] readBuf = (byte[])msg.Obj;
                        // Decoded as ASCII, as WriteData encodes, for Arg1 bytes.
                        string readMessage = System.Text.Encoding.ASCII.GetString(readBuf, 0, msg.Arg1);

                        Log.Debug(BluetoothServer.TAG, "received: " + readMessage);
                        if (readMessage.Length > 0)
                        {
                            if (m_BTManager.OnReceiveCommand != null)
                                m_BTManager.OnReceiveCommand(readMessage.ToUpper());
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Opens its listening socket in the constructor; if that throws, the socket stays null and
        /// Run ends at once with nothing posted.
        /// </summary>
        private class AcceptThread : Java.Lang.Thread
        {
            private BluetoothServer m_BTManager;
            private BluetoothServerSocket mmServerSocket;

            public AcceptThread(BluetoothServer manager)
            {
                m_BTManager = manager;
                BluetoothServerSocket tmp = null;
                try
                {
                    tmp = m_BTManager.m_BTadapter.ListenUsingRfcommWithServiceRecord(SDP_NAME, uuid);
                }
                catch { }
                mmServerSocket = tmp;
            }

            public override void Run()
            {
                Log.Error(TAG, "Running?");
                BluetoothSocket socket = null;
                if (mmServerSocket == null)
                    return;
                // Loops until Accept yields a socket; an IOException, including the one caused by
                // Cancel closing the listener, ends the thread without a hand-off.
                while (true)
                {
                    try
                    {
                        if (mmServerSocket != null)
                            socket = mmServerSocket.Accept();
                    }
                    catch (Java.IO.IOException e)
                    {
                        e.PrintStackTrace();
                        return;
                    }

                    if (socket != null)
                        break;
                }

                // The listener is closed after one client, so each accept thread serves at most
                // one connection.
                try
                {
                    mmServerSocket.Close();
                }
                catch (Java.IO.IOException e)
                {
                    e.PrintStackTrace();
                }
                m_BTManager.ManageConnectedSocket(socket);
            }

            /// <summary>
            /// Closing the server socket makes a blocked Accept throw, which ends Run.
            /// </summary>
            public void Cancel()
            {
                try
                {
                    if (mmServerSocket != null)
                        mmServerSocket.Close();
                }
                catch { }
            }
        }

        private class ConnectedThread : Java.Lang.Thread
        {
            private BluetoothServer m_BTManager;
            private BluetoothSocket mmSocket;
            private System.IO.Stream mmInStream;
            private System.IO.Stream mmOutStream;
            private bool m_Run;

            /// <summary>
            /// If the streams cannot be obtained they stay null, and the first Read fails inside
            /// Run, which then posts STATE_CONNECTION_LOST.
            /// </summary>
            public ConnectedThread(BluetoothServer manager, BluetoothSocket socket)
            {
                Log.Debug(TAG, "create ConnectedThread");
                m_BTManager = manager;

                mmSocket = socket;
                System.IO.Stream tmpIn = null;
                System.IO.Stream tmpOut = null;

                try
                {
                    tmpIn = socket.InputStream;
                    tmpOut = socket.OutputStream;
                }
                catch (System.IO.IOException e)
                {
                    Log.Error(TAG, "temp sockets not created", e);
                }

                mmInStream = tmpIn;
                mmOutStream = tmpOut;
                m_Run = true;
            }

            public override void Run()
            {
                Log.Info(TAG, "BEGIN mConnectedThread");
                // One buffer is reused for every read; a copy is passed to the handler.
                byte[] buffer = new byte[1024];
                int bytes;

                // keep listening to the InputStream while connected
                while (m_Run)
                {
                    // Any exception, including a read interrupted by Cancel closing the socket,
                    // stops the loop and reports the connection as lost.
                    try
                    {
                        // Read from the InputStream
                        bytes = mmInStream.Read(buffer, 0, buffer.Length);
                        // Send the obtained bytes to the UI Activity
                        m_BTManager.handle.ObtainMessage(MESSAGE_READ, bytes, -1, (byte[])buffer.Clone()).SendToTarget();
                    }
                    catch (System.Exception e)
                    {
                        m_Run = false;
                        Log.Error(TAG, "disconnected", e);
                        ConnectionLost();
                    }
                }
            }

            /// <summary>
            /// Posts the remote device name so that OnDisconnected receives it; the message is also
            /// sent from write failures while the reader keeps running.
            /// </summary>
            public void ConnectionLost()
            {
                Message ms = m_BTManager.handle.ObtainMessage(STATE_CONNECTION_LOST);
                Bundle b = new Bundle();
                b.PutString("NAMES", mmSocket.RemoteDevice.Name);
                ms.Data = b;

                m_BTManager.handle.SendMessage(ms);
            }

            /**
             * Write to the connected OutStream.
             * @param buffer
             *            The bytes to write
             */
            public void Write(byte[] buffer)
            {
                // Only Java and .NET IOExceptions are caught and reported as a lost connection;
                // other exceptions propagate to the WriteData caller.
                try
                {
                    mmOutStream.Write(buffer, 0, buffer.Length);
                }
                catch (Java.IO.IOException e)
                {
                    Log.Error(TAG, "Exception during write", new object[] { e });
                    ConnectionLost();
                }
                catch (System.IO.IOException e)
                {
                    Log.Error(TAG, "Exception during write", new object[] { e });
                    ConnectionLost();
                }
            }

            /// <summary>
            /// READY_TO_CONN is posted only if closing the socket does not throw; on an IOException
            /// it is only logged and listening is not restarted.
            /// </summary>
            public void Cancel()
            {
                try
                {
                    if (mmSocket != null)
                        mmSocket.Close();

                    Message msg = m_BTManager.handle.ObtainMessage(READY_TO_CONN);
                    m_BTManager.handle.SendMessage(msg);
                }
                catch (System.IO.IOException e)
                {
                    Log.Error(TAG, "close() of connect socket failed", e);
                }
            }
        }
        #endregion
    }
}
