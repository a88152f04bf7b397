// Stand-in Zenith GNSS receiver behind a Bluetooth serial link: NMEA once a second, one reply line per command.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;

namespace Stubs.Devices
{
    public partial class ZenithSatellite
    {
        public int Prn;
        public int Elevation;
        public int Azimuth;
        public int Snr;
        public bool Used = true;
    }

    /// <summary>
    /// Sends GGA, GSA, GSV and RMC (with valid checksums) once a second once a position is given.
    /// It cannot know the receiver's command set: every command line gets one reply line, the reply
    /// registered for that command (SetReply), else the command back followed by ",OK". It keeps the
    /// commands it received. Silent stops all output.
    /// </summary>
    public partial class ZenithReceiver : StandInDevice
    {
        static readonly CultureInfo inv = CultureInfo.InvariantCulture;
        readonly object sync = new object();
        readonly Dictionary<string, string> replies = new Dictionary<string, string>();
        readonly List<string> received = new List<string>();
        List<ZenithSatellite> satellites = new List<ZenithSatellite>();
        bool hasPosition;
        double latitude, longitude, height;

        /// <summary>GGA fix quality (1 single, 2 DGPS, 4 RTK fixed, 5 RTK float).</summary>
        public int FixQuality = 1;
        public double Hdop = 0.9, Vdop = 1.4, Pdop = 1.7;
        /// <summary>When true the receiver sends nothing: no NMEA and no replies.</summary>
        public volatile bool Silent;

        public void SetPosition(double latitudeDeg, double longitudeDeg, double heightM, IEnumerable<ZenithSatellite> sats)
        {
            lock (sync)
            {
                latitude = latitudeDeg;
                longitude = longitudeDeg;
                height = heightM;
                satellites = new List<ZenithSatellite>(sats ?? new ZenithSatellite[0]);
                hasPosition = true;
            }
        }

        /// <summary>The reply line the receiver gives to this command line (without line end).</summary>
        public void SetReply(string command, string reply)
        {
            lock (sync) replies[command.Trim()] = reply;
        }

        /// <summary>Raised for each command line before it is answered (a test may change the receiver's replies, as its state).</summary>
        public event Action<string> CommandReceived;

        public List<string> ReceivedCommands
        {
            get { lock (sync) return new List<string>(received); }
        }

        protected override void Serve(Link link)
        {
            var nmea = new Thread(() => SendNmea(link)) { IsBackground = true, Name = "ZenithNmea" };
            nmea.Start();
            ServeLines(link, command => Answer(link, command));
        }

        void Answer(Link link, string command)
        {
            string reply;
            lock (sync)
            {
                received.Add(command);
                if (CommandReceived != null)
                    CommandReceived(command);
                if (!replies.TryGetValue(command.Trim(), out reply))
                    reply = command + ",OK";
            }
            if (!Silent)
                Send(link, reply + "\r\n");
        }

        void SendNmea(Link link)
        {
            while (!link.IsClosed)
            {
                string block = null;
                lock (sync)
                    if (hasPosition) block = NmeaBlock(DateTime.UtcNow);
                if (block != null && !Silent && !Send(link, block))
                    return;
                Thread.Sleep(1000);
            }
        }

        static bool Send(Link link, string text)
        {
            try
            {
                byte[] b = Encoding.ASCII.GetBytes(text);
                link.DeviceOut.Write(b, 0, b.Length);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        string NmeaBlock(DateTime utc)
        {
            var used = satellites.FindAll(s => s.Used);
            string time = utc.ToString("HHmmss.ff", inv);
            string lat = Angle(Math.Abs(latitude), 2) + "," + (latitude >= 0 ? "N" : "S");
            string lon = Angle(Math.Abs(longitude), 3) + "," + (longitude >= 0 ? "E" : "W");
            var sb = new StringBuilder();
            sb.Append(Sentence("GPGGA," + time + "," + lat + "," + lon + "," + FixQuality + "," + used.Count.ToString("00", inv) + "," +
                               Hdop.ToString("0.0", inv) + "," + height.ToString("0.000", inv) + ",M,0.000,M,,"));
            var gsa = new StringBuilder("GPGSA,A," + (used.Count >= 4 ? "3" : used.Count > 0 ? "2" : "1"));
            for (int i = 0; i < 12; i++)
                gsa.Append(",").Append(i < used.Count ? used[i].Prn.ToString("00", inv) : "");
            gsa.Append(",").Append(Pdop.ToString("0.0", inv)).Append(",").Append(Hdop.ToString("0.0", inv)).Append(",").Append(Vdop.ToString("0.0", inv));
            sb.Append(Sentence(gsa.ToString()));
            int pages = Math.Max(1, (satellites.Count + 3) / 4);
            for (int p = 0; p < pages; p++)
            {
                var gsv = new StringBuilder("GPGSV," + pages + "," + (p + 1) + "," + satellites.Count.ToString("00", inv));
                for (int i = p * 4; i < Math.Min(satellites.Count, p * 4 + 4); i++)
                {
                    var s = satellites[i];
                    gsv.Append(",").Append(s.Prn.ToString("00", inv)).Append(",").Append(s.Elevation.ToString("00", inv))
                       .Append(",").Append(s.Azimuth.ToString("000", inv)).Append(",").Append(s.Snr.ToString("00", inv));
                }
                sb.Append(Sentence(gsv.ToString()));
            }
            sb.Append(Sentence("GPRMC," + time + ",A," + lat + "," + lon + ",0.00,0.00," + utc.ToString("ddMMyy", inv) + ",,,A"));
            return sb.ToString();
        }

        /// <summary>Degrees as NMEA ddmm.mmmmmm (latitude) or dddmm.mmmmmm (longitude).</summary>
        static string Angle(double deg, int degDigits)
        {
            int d = (int)deg;
            double m = (deg - d) * 60.0;
            if (Math.Round(m, 6) >= 60.0) { d++; m = 0; }
            return d.ToString(new string('0', degDigits), inv) + m.ToString("00.000000", inv);
        }

        /// <summary>"$" + body + "*" + checksum (XOR of the body's characters, two hex digits) + CR LF.</summary>
        public static string Sentence(string body)
        {
            int cs = 0;
            foreach (char c in body) cs ^= c;
            return "$" + body + "*" + cs.ToString("X2", inv) + "\r\n";
        }
    }
}
