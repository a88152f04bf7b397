extern alias Vendor;
using Android.Content;
using Android.OS;
using Vendor::Device.Service;
using Vendor::Device.Utils.Serial;
using Device = Vendor::Device;
using Java.IO;
using Java.Lang;
using MIRITIA.Core;
using System.IO;
using System.Text;

namespace MIRITIA.Communication
{
    /// <summary>
    /// PortCOM port : use JNI stubs
    /// </summary>
    public class SerialCOMPort : Serial
    {
        Device.Utils.Serial.SerialPort m_port;

        SerialReadThread m_SerialReadThread = null;

        IDeviceService mDeviceService;

        string  m_portName = "";
        int     m_baudrate = 0;

        /// <summary>
        /// COM Port constructor
        /// </summary>
        /// <param name="context"></param>
        public SerialCOMPort(Context context) : base (context)
        {
            m_port = null;
            m_SerialReadThread = null;
            m_portName = "";
            m_baudrate = 0;
        }

        /// <summary>
        /// Perform any additional action on timeout event.
        /// </summary>
        protected override void DoOnTimeOut()
        {
            base.DoOnTimeOut();
            // Clearing the flag makes Write and WriteData drop output until the port is opened
            // again.
            m_bConnected = false;     // when timeout, do not resend if any command is pending in queue

            if (m_SerialReadThread != null)
            {
                // Interrupt only stops the reader at its next loop check; a ReadByte already
                // blocked keeps waiting.
                m_SerialReadThread.Interrupt();
            }
        }

        IDeviceService getDeviceService()
        {

            if (mDeviceService == null)
            {
                // The service handle is cached after the first lookup and reused for every power
                // switch.
                mDeviceService = DeviceServiceStub.AsInterface(ServiceManager.GetService("DeviceService"));
            }
            return mDeviceService;
        }

        //------ internal Port
        /// is posple port open and listening
        public override bool IsOpen
        {
            get { return m_port != null && m_bConnected == true; }
        }

        /// PORT IDENTIFIER
        public override PortType Port
        {
            get { return PortType.Serial; }
        }

        //------------------------------------
        /// Open port serial
        public override bool Open(CommSettings comm)
        {
            return Open(comm.COMPort, comm.BaudRate);
        }

        public bool Open(string port, int baudrate)
        {
            m_portName = port;
            m_baudrate = baudrate;

            // Power to the expansion is cycled off then on, 600 ms each, before the port is
            // touched, so every Open costs at least 1.7 s including the settle delay below.
            getDeviceService().SetExpansion3p3vPower(false);
            SystemClock.Sleep(600);

            getDeviceService().SetExpansion3p3vPower(true);
            SystemClock.Sleep(600);

            // Open Port
            if (m_port == null)
            {
                // The first Open creates the port and its reader; later Opens close the port and
                // create a new port object and reader.
                m_port = new SerialPort(new Java.IO.File(port), baudrate, 0);
                m_SerialReadThread = new SerialReadThread(this);
            }
            else
            {
                // Cancel has an empty body, so on reopen the running reader is interrupted before
                // the port is closed.
                m_SerialReadThread.Cancel();
                m_SerialReadThread.Interrupt();
                m_port.ClosePort();
                m_port = new SerialPort(new Java.IO.File(port), baudrate, 0);
                m_SerialReadThread = new SerialReadThread(this);
            }
            // A Java thread can be started only once, so each Open starts a newly created reader.
            m_SerialReadThread.Start();
            
            // Half a second is given for the reader to start before writes are allowed.
            SystemClock.Sleep(500);
            m_bConnected = true;

            // Comm OK
            return true;
        }

        /// Close port serial
        public override void Close()
        {
            if (m_port != null)
            {
                m_bConnected = false;
                // The reader is interrupted before the input stream is closed, so its blocked read
                // fails and the catch ends the loop.
                m_SerialReadThread.Interrupt();
                m_SerialReadThread = null;

                m_port.InputStream.Close();

                m_port.Close();
                m_port = null;

                // Expansion power is switched off only when a port was open; Close on a closed
                // port does nothing.
                getDeviceService().SetExpansion3p3vPower(false);
                SystemClock.Sleep(600);
            }
        }

        /// <summary>
        /// this is the way to send commands without blocking
        /// </summary>
        /// <param name="data"></param>
        public void Write(string data)
        {
            byte[] bbuf = Encoding.ASCII.GetBytes(data);
            Write(bbuf);
        }

        /// <summary>
        /// this is the way to send commands without blocking
        /// </summary>
        /// <param name="data"></param>
        public void Write(byte[] data)
        {
            // Output is silently dropped while not connected, including after a timeout.
            if (m_bConnected)
            {
                m_port.OutputStream.Write(data, 0, data.Length);
                SendOutCallback();
            }
        }

        /// <summary>
        /// this is the way to send commands without blocking
        /// </summary>
        /// <param name="sendData"></param>
        /// <param name="bWaitResponse"></param>
        public override void WriteData(byte[] sendData, bool bWaitResponse)
        {
            if (m_bConnected)
            {
                m_port.OutputStream.Write(sendData, 0, sendData.Length);
                SendOutCallback();
            }
        }

        public Stream InputStream
        {
            get
            {
                if (m_port != null)
                {
                  return  m_port.InputStream;
                }
                return null;
            }
        }
    }

    // using java.lang.Thread for Android
    public class SerialReadThread : Java.Lang.Thread
    {
        SerialCOMPort m_port;

        Java.Lang.StringBuilder receiveBuffer;
        // A simple pattern that identifies '\r' '\n' terminated strings
        Java.Util.Regex.Pattern pattern;

        public SerialReadThread(SerialCOMPort port)
        {
            m_port = port;
            receiveBuffer = new Java.Lang.StringBuilder();
            // Group 0 is the whole frame including the CR LF, so frames reach ProcessDataReceived
            // with the terminator.
            pattern = Java.Util.Regex.Pattern.Compile("(.+)\\r\\n");
        }

        public override void Run()
        {
            if (m_port.InputStream != null)
            {

                while (!IsInterrupted) // Continuously listen for incoming data until thread is cancelled
                {
                    try
                    {
                         if (m_port.InputStream == null)
                        {
                            break;
                        }

                        int read = m_port.InputStream.ReadByte();      // blocking operation
                        // A zero byte is skipped as well as end of stream, so NUL never enters the
                        // buffer.
                        if (read > 0)
                        {
                            // Each byte becomes one char, so only single-byte data frames
                            // correctly.
                            receiveBuffer.Append((char)read);

                            // Will be used to exit the while(true) from CSV and 
                            // also if there is trash in the line, that is not \r\n but some other character (white space, etc)
                            bool noMatchFoundOrLeftoverContainsCSVstart = true;
                            // The buffer is rescanned until no terminated frame remains; one byte
                            // can complete at most one frame.
                            do 
                            {
                                string sBuff = receiveBuffer.ToString();
                                Java.Util.Regex.Matcher matcher = pattern.Matcher(sBuff);     // in loop because we need to clean the leftovers

                                // If new line, find, etc.
                                if (matcher.Find() && matcher.GroupCount() == 1)
                                {
                                    // we have found a frame. Get it and remove it from the buffer
                                    string sMatch = matcher.Group(0);
                                    byte[] btData = Encoding.ASCII.GetBytes(sMatch);
                                    m_port.ProcessDataReceived(btData, btData.Length);

                                    // we have already processed the buffer data so remove it from it
                                    receiveBuffer.Delete(matcher.Start(0), matcher.End(0));
                                }
                                else
                                {
                                    noMatchFoundOrLeftoverContainsCSVstart = false;
                                }
                            }
                            while (noMatchFoundOrLeftoverContainsCSVstart);
                        }
                    }
                    catch
                    {
                        // Any read failure ends the thread, so reading resumes only after the port
                        // is opened again.
                        break; // when there is nothing to read = failure or disconnect
                    }
                }
            }
        }

        public void Cancel()
        {
        }
    }
}
