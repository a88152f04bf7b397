using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Zenith_manager_Android.NTRIP
{
    /// <summary>
    /// Phone-side NTRIP client over TCP: asks a caster for one mountpoint's corrections (with the
    /// user's credentials), hands each block received to OnCorrections, sends the caster the
    /// rover's GGA sentence every GGA_INTERVAL ms, and reconnects while the stream is wanted. It
    /// also downloads the caster's source table.
    /// </summary>
    public class NTRIPSocket
    {
        private const int CONNECT_TIMEOUT = 10000;
        private const int GGA_INTERVAL = 10000;
        private const int RECONNECT_DELAY = 2000;

        private readonly string m_sHost;
        private readonly int m_iPort;
        private readonly string m_sUser;
        private readonly string m_sPassword;

        private TcpClient m_client;
        private NetworkStream m_stream;
        private Thread m_thread;
        private volatile bool m_bStop;
        private volatile bool m_bConnected;
        private string m_sMountpoint;

        public event TEventOnCorrections OnCorrections;
        public event TEventOnRequestGGA OnRequestGGA;
        public event TEventOnReconnecting OnReconnecting;

        public string LastError = "";

        public NTRIPSocket(string sHost, int iPort, string sUser, string sPassword)
        {
            m_sHost = sHost;
            m_iPort = iPort;
            m_sUser = sUser != null ? sUser : "";
            m_sPassword = sPassword != null ? sPassword : "";
        }

        public bool IsConnected { get { return m_bConnected; } }

        /// <summary>
        /// Opens the mountpoint; true once the caster has accepted the request. The stream then runs
        /// on its own thread until Disconnect.
        /// </summary>
        public bool Connect(string sMountpoint, string sGGA)
        {
            m_sMountpoint = sMountpoint;
            m_bStop = false;
            if (!OpenStream(sGGA))
                return false;
            m_thread = new Thread(ReceiveLoop);
            m_thread.IsBackground = true;
            m_thread.Start();
            return true;
        }

        public void Disconnect()
        {
            m_bStop = true;
            CloseStream();
            Thread thread = m_thread;
            m_thread = null;
            if (thread != null && thread != Thread.CurrentThread)
                thread.Join(CONNECT_TIMEOUT);
        }

        /// <summary>
        /// Fills lst with the lines of the caster's source table (between the answer line and
        /// ENDSOURCETABLE).
        /// </summary>
        public bool GetSourceTable(List<string> lst)
        {
            try
            {
                using (TcpClient client = Open())
                {
                    NetworkStream stream = client.GetStream();
                    SendRequest(stream, "");
                    string sAnswer = ReadLine(stream);
                    if (sAnswer == null || !sAnswer.StartsWith("SOURCETABLE 200"))
                    {
                        LastError = sAnswer != null ? sAnswer : "No answer";
                        return false;
                    }
                    string sLine;
                    while ((sLine = ReadLine(stream)) != null && !sLine.StartsWith("ENDSOURCETABLE"))
                    {
                        lst.Add(sLine);
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                LastError = e.Message;
                return false;
            }
        }

        private TcpClient Open()
        {
            TcpClient client = new TcpClient();
            if (!client.ConnectAsync(m_sHost, m_iPort).Wait(CONNECT_TIMEOUT))
            {
                client.Close();
                throw new IOException("Timeout connecting to " + m_sHost + ":" + m_iPort);
            }
            client.ReceiveTimeout = CONNECT_TIMEOUT;
            return client;
        }

        private void SendRequest(NetworkStream stream, string sMountpoint)
        {
            string sAuth = Convert.ToBase64String(Encoding.ASCII.GetBytes(m_sUser + ":" + m_sPassword));
            string sRequest = "GET /" + sMountpoint + " HTTP/1.0\r\n" +
                              "User-Agent: NTRIP Client/1.0\r\n" +
                              "Accept: */*\r\n" +
                              "Authorization: Basic " + sAuth + "\r\n\r\n";
            byte[] data = Encoding.ASCII.GetBytes(sRequest);
            stream.Write(data, 0, data.Length);
        }

        private bool OpenStream(string sGGA)
        {
            try
            {
                TcpClient client = Open();
                NetworkStream stream = client.GetStream();
                SendRequest(stream, m_sMountpoint);
                string sAnswer = ReadLine(stream);
                bool bOk = sAnswer != null && (sAnswer.StartsWith("ICY 200") || (sAnswer.StartsWith("HTTP/") && sAnswer.Contains(" 200")));
                if (bOk && sAnswer.StartsWith("HTTP/"))
                {
                    // NTRIP 2 answers with HTTP headers up to an empty line.
                    string sHeader;
                    while ((sHeader = ReadLine(stream)) != null && sHeader.Length > 0) { }
                }
                if (!bOk)
                {
                    LastError = sAnswer != null ? sAnswer : "No answer";
                    client.Close();
                    return false;
                }
                client.ReceiveTimeout = 0;
                m_client = client;
                m_stream = stream;
                m_bConnected = true;
                SendGGA(sGGA);
                return true;
            }
            catch (Exception e)
            {
                LastError = e.Message;
                return false;
            }
        }

        private void CloseStream()
        {
            m_bConnected = false;
            TcpClient client = m_client;
            m_client = null;
            m_stream = null;
            if (client != null)
                client.Close();
        }

        private void SendGGA(string sGGA)
        {
            NetworkStream stream = m_stream;
            if (stream != null && !string.IsNullOrEmpty(sGGA))
            {
                byte[] data = Encoding.ASCII.GetBytes(sGGA.TrimEnd('\r', '\n') + "\r\n");
                stream.Write(data, 0, data.Length);
            }
        }

        private void ReceiveLoop()
        {
            byte[] buffer = new byte[4096];
            DateTime lastGGA = DateTime.Now;
            while (!m_bStop)
            {
                try
                {
                    NetworkStream stream = m_stream;
                    if (stream == null)
                        throw new IOException("Closed");
                    if (stream.DataAvailable)
                    {
                        int n = stream.Read(buffer, 0, buffer.Length);
                        if (n <= 0)
                            throw new IOException("Closed by the caster");
                        byte[] data = new byte[n];
                        Array.Copy(buffer, data, n);
                        if (OnCorrections != null)
                            OnCorrections(data);
                    }
                    else if (m_client.Client.Poll(100000, SelectMode.SelectRead) && m_client.Client.Available == 0)
                    {
                        throw new IOException("Closed by the caster");
                    }
                    if ((DateTime.Now - lastGGA).TotalMilliseconds >= GGA_INTERVAL)
                    {
                        lastGGA = DateTime.Now;
                        if (OnRequestGGA != null)
                            SendGGA(OnRequestGGA());
                    }
                }
                catch (Exception e)
                {
                    if (m_bStop)
                        break;
                    LastError = e.Message;
                    CloseStream();
                    if (OnReconnecting != null)
                        OnReconnecting();
                    while (!m_bStop && !OpenStream(OnRequestGGA != null ? OnRequestGGA() : ""))
                    {
                        Thread.Sleep(RECONNECT_DELAY);
                    }
                }
            }
        }

        private static string ReadLine(NetworkStream stream)
        {
            StringBuilder sb = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                if (b == '\n')
                    return sb.ToString().TrimEnd('\r');
                sb.Append((char)b);
            }
            return sb.Length > 0 ? sb.ToString() : null;
        }
    }
}
