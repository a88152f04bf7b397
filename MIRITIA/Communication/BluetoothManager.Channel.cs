using Android.Bluetooth;
using Android.Util;
using Java.IO;

namespace MIRITIA.Communication
{
    public partial class BluetoothManager
    {
        protected partial class ConnectThread
        {
            /// <summary>
            /// Connects to the device on the given RFCOMM channel instead of the one its service
            /// record names. On success the new socket replaces m_Socket; on failure m_Socket is
            /// left as it was and false is returned, so the caller can try the next channel.
            /// </summary>
            private bool ChangeBTChannel(int channel)
            {
                BluetoothSocket socket = null;
                try
                {
                    socket = m_Device.CreateRfcommSocket(channel);
                    socket.Connect();
                }
                catch (System.Exception e)
                {
                    Log.Debug(TAG, "channel " + channel.ToString() + " failed: " + e.Message);
                    try
                    {
                        if (socket != null)
                        {
                            socket.Close();
                        }
                    }
                    catch (IOException)
                    {
                    }
                    return false;
                }

                try
                {
                    m_Socket.Close();
                }
                catch (IOException)
                {
                }
                m_Socket = socket;
                return true;
            }
        }
    }
}
