using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Hardware;
using MIRITIA.Communication;
using MIRITIA.CoreAndroid;
using Stubs.Devices;
using Xunit;

namespace Zenith.Tests
{
    [CollectionDefinition("Communication", DisableParallelization = true)]
    public class CommunicationCollection { }

    // The ports of 003 and the CoreAndroid helpers of 006, through their public calls.
    [Collection("Communication")]
    public class CommunicationTests : DeviceFixture
    {
        const string Address = "00:80:25:3A:11:7C";
        public CommunicationTests() : base("zenith-comm-") { }

        static Bluetooth OpenBluetooth(ZenithReceiver rx)
        {
            BluetoothRadio.Pair("Zenith30 0042", Address, rx);
            var port = new Bluetooth(Application.Context);
            var comm = new CommSettings { PortType = PortType.PortBT, BTAddress = Address };
            Assert.True(port.Open(comm));
            return port;
        }

        [Fact]
        public void Bluetooth_CommandAnswerStreamAndLoss()
        {
            var rx = new ZenithReceiver();
            rx.SetReply("GET,DEVICE.SN", "@GNSS,GET,DEVICE.SN,OK,Z30-0042");
            Bluetooth port = OpenBluetooth(rx);
            try
            {
                string answer;
                Assert.True(port.SendCommand("GET,DEVICE.SN\r\n", out answer));
                Assert.Equal("@GNSS,GET,DEVICE.SN,OK,Z30-0042\r\n", answer);
                Assert.Equal(new[] { "GET,DEVICE.SN" }, rx.ReceivedCommands);

                // Unasked lines go to OnReceivedData: 45.5 N, 11.25 E is 4530.000000,N and 01115.000000,E.
                var text = new StringBuilder();
                port.OnReceivedData += (data, len) => { lock (text) text.Append(Encoding.ASCII.GetString(data, 0, len)); };
                rx.SetPosition(45.5, 11.25, 100, new[] { new ZenithSatellite { Prn = 5, Elevation = 40, Azimuth = 120, Snr = 44 } });
                Assert.True(WaitFor(() => { lock (text) return text.ToString().Contains("*") && text.ToString().Contains("$GPRMC"); }, 5000));
                string gga;
                lock (text) gga = text.ToString().Split('\n').First(l => l.StartsWith("$GPGGA"));
                Assert.Contains(",4530.000000,N,01115.000000,E,1,01,", gga);

                // The receiver goes away: with auto reconnect the port reports the loss.
                int lost = 0;
                port.AutoReconnect = true;
                port.OnConnectionLost += (s, e) => Interlocked.Increment(ref lost);
                BluetoothRadio.Remove(Address);
                Assert.True(WaitFor(() => lost == 1, 5000));
            }
            finally
            {
                port.AbortReconnect();
                port.Close();
            }
        }

        [Fact]
        public void Bluetooth_Open_FailsForADeviceNotInRange()
        {
            BluetoothRadio.AddNearby("Zenith30 0042", Address, new ZenithReceiver());
            BluetoothRadio.Remove(Address);
            var port = new Bluetooth(Application.Context);
            try
            {
                Assert.False(port.Open(new CommSettings { PortType = PortType.PortBT, BTAddress = Address }));
                Assert.False(port.IsOpen);
            }
            finally
            {
                port.Close();
            }
        }

        [Fact]
        public void Serial_NoAnswer_TimesOut()
        {
            var rx = new ZenithReceiver { Silent = true };
            Bluetooth port = OpenBluetooth(rx);
            try
            {
                int timeouts = 0;
                port.OnTimeout += () => Interlocked.Increment(ref timeouts);
                port.TimeoutLength = 1;
                var sw = Stopwatch.StartNew();
                string answer;
                Assert.False(port.SendCommand("GET,GPS.STATUS\r\n", out answer));
                Assert.Equal("", answer);
                Assert.InRange(sw.ElapsedMilliseconds, 900, 3000);
                Assert.True(timeouts >= 1);
                Assert.Equal(new[] { "GET,GPS.STATUS" }, rx.ReceivedCommands);
            }
            finally
            {
                port.Close();
            }
        }

        // A device that answers within the write itself, as a fast link may.
        private class InstantAnswerPort : Serial
        {
            public InstantAnswerPort() : base(Application.Context) { Connected = true; }
            public override void WriteData(byte[] sendData, bool bWaitResponse) { ProcessDataReceived(sendData, sendData.Length); }
            public override bool Open(CommSettings comm) { return true; }
            public override void Close() { }
            public override PortType Port { get { return PortType.PortBT; } }
            public override bool IsOpen { get { return true; } }
        }

        [Fact]
        public void Serial_AnAnswerArrivingDuringTheWrite_IsKept()
        {
            string answer;
            Assert.True(new InstantAnswerPort().SendCommand("GET,GPS.STATUS\r\n", out answer));
            Assert.Equal("GET,GPS.STATUS\r\n", answer);
        }

        // A device that answers later, when the test hands it the reply.
        private class LaterAnswerPort : InstantAnswerPort
        {
            public override void WriteData(byte[] sendData, bool bWaitResponse) { }
        }

        // A send without a wait, made while another thread waits for an answer, leaves that answer to it.
        [Fact]
        public void Serial_ASendWithoutWait_DoesNotTakeAnotherThreadsAnswer()
        {
            var port = new LaterAnswerPort();
            port.TimeoutLength = 2;
            string answer = null;
            var waiting = Task.Run(() => port.SendCommand("GET,GPS.STATUS\r\n", out answer));
            Assert.True(SpinWait.SpinUntil(() => port.IsWaitingAnswer, 5000));
            Assert.True(port.SendData(Encoding.ASCII.GetBytes("RTCM")));
            byte[] reply = Encoding.ASCII.GetBytes("@GNSS,GET,GPS.STATUS,OK\r\n");
            port.ProcessDataReceived(reply, reply.Length);
            Assert.True(waiting.Result);
            Assert.Equal("@GNSS,GET,GPS.STATUS,OK\r\n", answer);
        }

        // A reset through the BaseFilter interface clears the low-pass output, here a NaN reading.
        [Fact]
        public void LowPassFilter_ResetThroughBaseFilter_ClearsTheOutput()
        {
            Sensorfilter.filter.BaseFilter filter = new Sensorfilter.filter.averaging.LowPassFilter();
            filter.Filter(new[] { float.NaN, 2f, 3f });
            filter.reset();
            Assert.Equal(new[] { 4f, 5f, 6f }, filter.Filter(new[] { 4f, 5f, 6f }));
        }

        // The compass hands on its readings as invariant text; the server reads a client's ASCII line.
        [Fact]
        public void CompassAndServer_HandOnReadableText()
        {
            var compass = new CompassPort(Application.Context);
            string frame = null;
            compass.OnReceivedData += (data, len) => frame = Encoding.ASCII.GetString(data, 0, len);
            Assert.True(compass.Open(new CommSettings()));
            SensorManager.Instance.Push(SensorType.Orientation, 123.5f, -2.25f, 1f);
            compass.Close();
            Assert.Equal("123.5,-2.25,1", frame);

            var server = new BluetoothServer(Application.Context);
            var got = new StringBuilder();
            server.OnReceiveCommand += c => { lock (got) got.Append(c); };
            server.StartListening();
            try
            {
                Link link = null;
                Assert.True(WaitFor(() => (link = BluetoothRadio.ConnectToPhone(Address, "05f2934c-1e81-4554-bb08-44aa761afbfb")) != null, 20000));
                link.DeviceOut.Write(Encoding.ASCII.GetBytes("measure pt17\r\n"), 0, 14);
                Assert.True(WaitFor(() => { lock (got) return got.ToString() == "MEASURE PT17\r\n"; }, 20000));
            }
            finally
            {
                server.Close();
            }
        }

        // Open to an LE device returns, twice to a present one (connected) and once to an absent one.
        [Fact]
        public void BluetoothLE_Open_ReturnsForPresentAndAbsentDevices()
        {
            var device = new GattStandIn();
            device.AddService(BluetoothGattCallbackBase.BTLE_SERVICE.ToString(),
                BluetoothGattCallbackBase.BTLE_CHARACTERISTIC_GENERIC_1.ToString(), BluetoothGattCallbackBase.BTLE_CHARACTERISTIC_GENERIC_2.ToString());
            BluetoothRadio.AddNearby("LE 0042", Address, device);
            // A device without the optional GENERIC_4 still ends its notification chain connected.
            var device3 = new GattStandIn();
            device3.AddService(BluetoothGattCallbackBase.BTLE_SERVICE.ToString(), BluetoothGattCallbackBase.BTLE_CHARACTERISTIC_GENERIC_1.ToString(),
                BluetoothGattCallbackBase.BTLE_CHARACTERISTIC_GENERIC_2.ToString(), BluetoothGattCallbackBase.BTLE_CHARACTERISTIC_GENERIC_3.ToString());
            BluetoothRadio.AddNearby("LE 0043", "00:80:25:3A:11:7D", device3);
            var ports = new List<BluetoothLEService>();
            try
            {
                foreach (var (address, connected) in new[] { (Address, true), (Address, true), ("00:80:25:3A:99:99", false), ("00:80:25:3A:11:7D", true) })
                {
                    var port = new BluetoothLEService(Application.Context);
                    port.GattCallback = new BluetoothGattCallbackBase(port);
                    ports.Add(port);
                    Task<bool> open = Task.Run(() => port.Open(new CommSettings { BTAddress = address }));
                    Assert.True(open.Wait(10000), "Open to " + address + " did not return");
                    Assert.Equal(connected, open.Result);
                    Assert.Equal(connected, port.IsOpen);
                }
                // The device notifies GENERIC_1 (a little-endian float) as the phone asked it to.
                string got = null;
                ports[0].OnReceivedData += (data, len) => got = Encoding.ASCII.GetString(data, 0, len);
                // A value shorter than a float is dropped.
                device.Notify(BluetoothGattCallbackBase.BTLE_CHARACTERISTIC_GENERIC_1.ToString(), new byte[] { 1, 2 });
                device.Notify(BluetoothGattCallbackBase.BTLE_CHARACTERISTIC_GENERIC_1.ToString(), BitConverter.GetBytes(1.5f));
                Assert.True(WaitFor(() => got != null, 10000));
                Assert.Equal(1.5f.ToString(), got);
            }
            finally
            {
                ports.ForEach(p => p.Close());
            }
        }

        [Fact]
        public void FileSimulation_ReplaysTheAssetLineByLineAndStartsOver()
        {
            // The test assembly carries assets/replay.txt ("A", "B", "C"); the app's assets are read
            // the same way from the app's assembly.
            Host.RegisterApp(typeof(CommunicationTests).Assembly);
            var sim = new FileSimulation(Application.Context);
            try
            {
                var lines = new List<string>();
                sim.OnReceivedData += (data, len) => { lock (lines) lines.Add(Encoding.ASCII.GetString(data, 0, len)); };
                Assert.True(sim.Open(new CommSettings { PortType = PortType.PORT_TYPE_FILE, FileSimulator = "replay.txt" }));
                Assert.True(WaitFor(() => { lock (lines) return lines.Count >= 5; }, 5000));
                lock (lines)
                    Assert.Equal(new[] { "A\r\n", "B\r\n", "C\r\n", "A\r\n", "B\r\n" }, lines.Take(5).ToArray());
            }
            finally
            {
                sim.Close();
                Host.RegisterApp(null);
            }
        }

        // Reset of an existing mock provider leaves it in place and enabled, taking new locations.
        [Fact]
        public void MockLocationProvider_Reset_KeepsTheProvider()
        {
            var mock = new MockLocationProvider("zenith-mock", Application.Context);
            try
            {
                Assert.True(mock.Available);
                mock.Reset();
                mock.SetLocation(45.5, 11.25, 100, 0.02, 90);
                Assert.Equal(45.5, Android.Locations.LocationManager.Instance.GetLastKnownLocation("zenith-mock").Latitude, 9);
            }
            finally
            {
                mock.Close();
            }
        }

        [Fact]
        public void FileUtils_ZipFile_PacksTheFilesThatExist()
        {
            string dir = Path.Combine(root, "zip");
            Directory.CreateDirectory(dir);
            string a = Path.Combine(dir, "a.txt"), b = Path.Combine(dir, "b.log");
            File.WriteAllText(a, "first");
            File.WriteAllBytes(b, Enumerable.Range(0, 3000).Select(i => (byte)(i % 251)).ToArray());
            string zip = Path.Combine(dir, "out.zip");

            Assert.True(FileUtils.ZipFile(new ArrayList { a, Path.Combine(dir, "missing.txt"), b }, zip));

            using (var z = System.IO.Compression.ZipFile.OpenRead(zip))
            {
                Assert.Equal(new[] { "a.txt", "b.log" }, z.Entries.Select(e => e.FullName).ToArray());
                using (var r = new StreamReader(z.Entries[0].Open())) Assert.Equal("first", r.ReadToEnd());
                var ms = new MemoryStream();
                using (var s = z.Entries[1].Open()) s.CopyTo(ms);
                Assert.Equal(File.ReadAllBytes(b), ms.ToArray());
            }
        }

        // A folder copied to a USB drive whose permission is still being asked keeps every file.
        [Fact]
        public void FileUtils_CopyDirectoryToUSBStorage_CopiesEveryFileWhilePermissionIsAsked()
        {
            string src = Path.Combine(root, "export");
            Directory.CreateDirectory(src);
            foreach (string n in new[] { "a.txt", "b.txt", "c.txt" })
                File.WriteAllText(Path.Combine(src, n), n);
            var drive = new Android.Hardware.Usb.UsbDevice("/dev/bus/usb/001/002", 0x0781, 0x5567) { StorageFolder = Path.Combine(root, "usb") };
            Android.Hardware.Usb.UsbManager.Instance.Attach(drive);
            try
            {
                Host.Invoke(() => new FileUtils.UsbStorage(Application.Context).CopyDirectoryToUSBStorage(Application.Context, src, "Export"));
                string dest = Path.Combine(root, "usb", "Export");
                Assert.True(SpinWait.SpinUntil(() => Directory.Exists(dest) && Directory.GetFiles(dest).Length == 3, 10000));
                Assert.Equal("a.txt", File.ReadAllText(Path.Combine(dest, "a.txt")));
            }
            finally
            {
                Android.Hardware.Usb.UsbManager.Instance.Detach(drive);
            }
        }

        [Theory]
        [InlineData("Zenith30 00:80:25:39:ab:01", "00:80:25:39:AB:01")]
        [InlineData("0080253aab01", "00:80:25:3A:AB:01")]
        public void ExtractBTAddressFromQRCode_TakesTheLastWordOrColonsTheHexDigits(string qr, string address)
        {
            Assert.Equal(address, BluetoothManager.ExtractBTAddressFromQRCode(qr));
        }
    }
}
