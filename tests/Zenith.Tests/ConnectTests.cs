using System;
using System.IO;
using System.Linq;
using System.Threading;
using Phone;
using Stubs.Devices;
using Xunit;
using Zenith_Manager_Android;
using Zenith_Manager_Android.Activities;
using Zenith_Manager_Android.GPS;

namespace Zenith.Tests
{
    // Connecting to a receiver and seeing its status, each job from the app's start
    // (licence accepted). Hidden strings read as "#" + index in hex: the drawer's Connect 5230,
    // Disconnect 6691, Connect QR 5263, Tools' raw data 5333, Exit 5476; the connected toast 6652,
    // the disconnected toast's end 6619, the not-possible-to-connect toast 51286, the not-connected
    // toast 51121, the lost-connection toast 51251, the battery toast 6766 + level + 6797; the exit
    // menu 6187 with switch off 6097 and disconnect 6158; the saved list's edit 39233 and delete 39180.
    [Collection("Phone")]
    public class ConnectTests
    {
        private const string CONNECT = "#00146E";
        private const string DISCONNECT = "#001A23";
        private const string CONNECT_QR = "#00148F";
        private const string RAW_DATA = "#0014D5";
        private static readonly string EXIT = "#001564" + MainActivity.APPLICATION_NAME;
        private const string CANNOT_CONNECT = "#00C856";
        private const string CONNECTION_LOST = "#00C833";

        private static string NewRoot()
        {
            return Path.Combine(Path.GetTempPath(), "zenith-connect-" + Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// The receiver answers the identity query as the driver reads it:
        /// "!OK,tag,model,serial,firmware".
        /// </summary>
        private static void TellIdentity(PhoneDriver phone)
        {
            string query = Zenith_Manager_Android.GPS.Utils.GetPlatformLanguageTag(TLngTags.lngQueryReceiverInfo);
            phone.Receiver.SetReply(query, "!OK," + query + ",Zenith30,3000042,2.0");
        }

        /// <summary>Accepts the licence, then drawer Connect: the scan opens by itself on an empty list.</summary>
        private static void StartAndScan(PhoneDriver phone)
        {
            phone.Start();
            Assert.True(phone.Tap("bottombar:1"));
            Assert.True(phone.Tap(CONNECT));
            Assert.IsType<BTDeviceScanActivity>(phone.Top);
            phone.Wait(1);
        }

        private static void StartConnected(PhoneDriver phone)
        {
            TellIdentity(phone);
            StartAndScan(phone);
            Assert.True(phone.Tap(PhoneDriver.RECEIVER_NAME));
            Assert.True(phone.Tap(PhoneDriver.RECEIVER_NAME));
            Assert.True(MainActivity.AppActivity.ZenithReceiver.IsConnected);
            phone.TakeToasts();
        }

        private static string SavedList(string root)
        {
            return File.ReadAllText(Directory.GetFiles(root, "MyInstruments.xml", SearchOption.AllDirectories).Single());
        }

        [Fact]
        public void Connect_ScansSavesAndConnects_ThenShowsTheReceiverAndWhatItStreams()
        {
            string root = NewRoot();
            using (PhoneDriver phone = new PhoneDriver(root))
            {
                TellIdentity(phone);
                phone.Receiver.FixQuality = 4;
                phone.Receiver.SetPosition(41.5, 2.25, 100.25, new[]
                {
                    new ZenithSatellite { Prn = 2, Elevation = 50, Azimuth = 10, Snr = 45 },
                    new ZenithSatellite { Prn = 6, Elevation = 40, Azimuth = 100, Snr = 40 },
                    new ZenithSatellite { Prn = 9, Elevation = 30, Azimuth = 200, Snr = 35 },
                });
                // Discovery finds every device in range; the scan lists those named as the receivers are.
                BluetoothRadio.AddNearby("Z30 Base", "00:1A:7D:DA:71:20", new ZenithReceiver());
                BluetoothRadio.AddNearby("Headset", "00:1A:7D:DA:71:30", null);
                StartAndScan(phone);
                string screen = phone.Screen();
                // The paired receiver, also found by the scan, is listed once.
                Assert.Equal(2, screen.Split("TextView1 (TextView): " + PhoneDriver.RECEIVER_NAME).Length);
                Assert.Contains("TextView1 (TextView): Z30 Base", screen);
                Assert.DoesNotContain("Headset", screen);

                // The pick is added to the saved list, which the tap on it saves and connects.
                Assert.True(phone.Tap(PhoneDriver.RECEIVER_NAME));
                Assert.IsType<BTManagerActivity>(phone.Top);
                Assert.Contains("lblAddress (TextView): " + PhoneDriver.RECEIVER_ADDRESS, phone.Screen());
                Assert.True(phone.Tap(PhoneDriver.RECEIVER_NAME));
                Assert.IsType<MainActivity>(phone.Top);
                Assert.Contains("BTAddress=\"" + PhoneDriver.RECEIVER_ADDRESS + "\"", SavedList(root));

                screen = phone.Screen();
                Assert.Contains("txt_pageTitle (TextView): ZalnoLix Zenith30", screen);
                Assert.Contains("(TextView): 3000042", screen);
                Assert.Equal("2.0", MainActivity.AppActivity.ZenithReceiver.Firmware);
                Assert.Contains("- " + DISCONNECT + Environment.NewLine, screen);
                Assert.Contains("- " + RAW_DATA + Environment.NewLine, screen);
                Assert.DoesNotContain("- " + CONNECT_QR + Environment.NewLine, screen);
                Assert.Contains("toast: #0019FC", screen);

                // The third tab shows the streamed fix; the polling timer refreshes it.
                Assert.True(phone.Tap("#001258"));
                phone.Wait(1.5);
                screen = phone.Screen();
                Assert.Contains("N 41°30'00.0000\"", screen);
                Assert.Contains("E 2°15'00.0000\"", screen);
                Assert.Contains("100.250m", screen);
                Assert.Contains("fqRTKFixed", screen);
                Assert.Contains("(TextView): 3" + Environment.NewLine, screen);
                phone.Receiver.SetPosition(41.5, 2.25, 101.75, new[] { new ZenithSatellite { Prn = 2, Elevation = 50, Azimuth = 10, Snr = 45 } });
                phone.Wait(2);
                Assert.Contains("101.750m", phone.Screen());
            }
        }

        [Fact]
        public void SavedReceivers_EditAndDelete_AreKeptAcrossARestart_AndAnEmptyNameIsDropped()
        {
            string root = NewRoot();
            using (PhoneDriver phone = new PhoneDriver(root))
            {
                StartAndScan(phone);
                Assert.True(phone.Tap(PhoneDriver.RECEIVER_NAME));
                Assert.True(phone.Tap("btnAction"));
                Assert.True(phone.Tap("#009941"));
                Assert.IsType<BTDeviceActivity>(phone.Top);
                Assert.True(phone.Type("inputName", "Rover 7"));
                Assert.True(phone.Type("inputPin", "4321"));
                Assert.True(phone.Tap("bottombar:1"));
                Assert.Contains("lblInstrument (TextView): Rover 7", phone.Screen());
                // Delete on the edit screen asks on the list; No keeps the receiver.
                Assert.True(phone.Tap("btnAction"));
                Assert.True(phone.Tap("#009941"));
                Assert.True(phone.Tap("bottombar:2"));
                Assert.IsType<BTManagerActivity>(phone.Top);
                Assert.True(phone.Tap("No"));
                Assert.Contains("lblInstrument (TextView): Rover 7", phone.Screen());
                // Back saves the list.
                Assert.True(phone.Tap("bottombar:0"));
                Assert.IsType<MainActivity>(phone.Top);
            }

            using (PhoneDriver phone = new PhoneDriver(root))
            {
                phone.Start();
                Assert.True(phone.Tap(CONNECT));
                Assert.IsType<BTManagerActivity>(phone.Top);
                Assert.Contains("lblInstrument (TextView): Rover 7", phone.Screen());
                Assert.Contains("Name=\"Rover 7\" PIN=\"4321\"", SavedList(root));

                Assert.True(phone.Tap("btnAction"));
                Assert.True(phone.Tap("#00990C"));
                Assert.True(phone.Tap("Yes"));
                Assert.DoesNotContain("Rover 7", phone.Screen());
                Assert.True(phone.Tap("bottombar:0"));
                Assert.DoesNotContain("BTDevice ", SavedList(root));

                // A receiver whose name is emptied is saved so, but the list leaves it out when read.
                Assert.True(phone.Tap(CONNECT));
                Assert.IsType<BTDeviceScanActivity>(phone.Top);
                phone.Wait(1);
                Assert.True(phone.Tap(PhoneDriver.RECEIVER_NAME));
                Assert.True(phone.Tap("btnAction"));
                Assert.True(phone.Tap("#009941"));
                Assert.True(phone.Type("inputName", ""));
                Assert.True(phone.Tap("bottombar:1"));
                Assert.True(phone.Tap("bottombar:0"));
                Assert.Contains("Name=\"\"", SavedList(root));
                Assert.True(phone.Tap(CONNECT));
                Assert.IsType<BTDeviceScanActivity>(phone.Top);
            }
        }

        [Fact]
        public void Disconnect_OrTheReceiverTakenAway_StopsPolling_HidesTheTools_AndClearsTheTabs()
        {
            using (PhoneDriver phone = new PhoneDriver(NewRoot()))
            {
                StartConnected(phone);
                GPSReceiver receiver = MainActivity.AppActivity.ZenithReceiver;
                Assert.True(receiver.PollingActive);

                Assert.True(phone.Tap(DISCONNECT));
                Assert.False(receiver.IsConnected);
                Assert.False(receiver.PollingActive);
                string screen = phone.Screen();
                Assert.Contains("toast: ZalnoLix Zenith30#0019DB", screen);
                Assert.Contains("txt_pageTitle (TextView): " + MainActivity.APPLICATION_NAME, screen);
                Assert.Contains("- " + CONNECT + Environment.NewLine, screen);
                Assert.DoesNotContain("- " + RAW_DATA, screen);
                Assert.DoesNotContain("3000042", screen);
                Assert.True(phone.Tap("bottombar:0"));
                screen += string.Join(",", phone.TakeToasts());
                Assert.Contains("#00C7B1", screen);
                // The user's own disconnect is no lost connection.
                Assert.DoesNotContain(CONNECTION_LOST, screen);

                // Taken away while connected: the lost-connection toast, and Connect is back.
                Assert.True(phone.Tap(CONNECT));
                Assert.True(phone.Tap(PhoneDriver.RECEIVER_NAME));
                Assert.True(MainActivity.AppActivity.ZenithReceiver.IsConnected);
                BluetoothRadio.Remove(PhoneDriver.RECEIVER_ADDRESS);
                Assert.True(SpinWait.SpinUntil(() => phone.TakeToasts().Contains(CONNECTION_LOST), 30000));
                screen = phone.Screen();
                Assert.Contains("txt_pageTitle (TextView): " + MainActivity.APPLICATION_NAME, screen);
                Assert.Contains("- " + CONNECT + Environment.NewLine, screen);
            }
        }

        [Fact]
        public void AReceiverThatDoesNotAnswer_OrIsGone_CannotBeConnected_AndTheAppStaysUsable()
        {
            using (PhoneDriver phone = new PhoneDriver(NewRoot()))
            {
                StartAndScan(phone);
                Assert.True(phone.Tap(PhoneDriver.RECEIVER_NAME));
                phone.Receiver.Silent = true;
                Assert.True(phone.Tap(PhoneDriver.RECEIVER_NAME));
                // Each unanswered query waits for its timeout: the tap outlasts the phone's idle wait.
                phone.Wait(2);
                Assert.IsType<MainActivity>(phone.Top);
                Assert.Contains(CANNOT_CONNECT, phone.TakeToasts());
                Assert.False(MainActivity.AppActivity.ZenithReceiver.IsConnected);
                Assert.Contains("- " + CONNECT + Environment.NewLine, phone.Screen());

                BluetoothRadio.Remove(PhoneDriver.RECEIVER_ADDRESS);
                Assert.True(phone.Tap(CONNECT));
                Assert.IsType<BTManagerActivity>(phone.Top);
                Assert.True(phone.Tap(PhoneDriver.RECEIVER_NAME));
                Assert.Contains(CANNOT_CONNECT, phone.TakeToasts());
                Assert.True(phone.Tap("bottombar:0"));
                Assert.Contains("#00C7B1", phone.TakeToasts());
            }
        }

        [Fact]
        public void AutoConnect_ReconnectsTheLastReceiverAtTheNextStart_AndForgetsOneThatIsGone()
        {
            string root = NewRoot();
            using (PhoneDriver phone = new PhoneDriver(root))
            {
                StartConnected(phone);
                Assert.True(phone.Tap("#0011B3"));
                Assert.True(phone.Tap("swAutoConnect"));
                Assert.True(phone.Tap("bottombar:1"));
            }

            using (PhoneDriver phone = new PhoneDriver(root))
            {
                TellIdentity(phone);
                phone.Start();
                Assert.IsType<MainActivity>(phone.Top);
                Assert.True(MainActivity.AppActivity.ZenithReceiver.IsConnected);
                Assert.Contains("txt_pageTitle (TextView): ZalnoLix Zenith30", phone.Screen());
            }

            // The last receiver is no longer there: the start says so and the next one does not retry.
            using (PhoneDriver phone = new PhoneDriver(root))
            {
                BluetoothRadio.Remove(PhoneDriver.RECEIVER_ADDRESS);
                phone.Start();
                Assert.Contains(CANNOT_CONNECT, phone.TakeToasts());
                Assert.Equal(MIRITIA.Communication.PortType.PortNone, MainActivity.AppActivity.XMLSettingsFile.LastConnection);
            }
        }

        [Fact]
        public void ConnectQR_DecodesTheCamerasCode_ConnectsThatReceiver_AndSavesIt()
        {
            string root = NewRoot();
            using (PhoneDriver phone = new PhoneDriver(root))
            {
                TellIdentity(phone);
                Camera.ImageFile = QRCodeImage(root, "Zenith25 Rover " + PhoneDriver.RECEIVER_ADDRESS);
                phone.Start();
                Assert.True(phone.Tap("bottombar:1"));
                Assert.True(phone.Tap(CONNECT_QR));
                Assert.True(MainActivity.AppActivity.ZenithReceiver.IsConnected);
                Assert.Equal(GNSSModel.ZalnolixZenith25, MainActivity.AppActivity.ZenithReceiver.ModelID);
                Assert.Equal(PhoneDriver.RECEIVER_ADDRESS, MainActivity.AppActivity.XMLSettingsFile.LastBTAddress);
                Assert.Contains("Name=\"Zenith25 Rover\"", SavedList(root));

                Assert.True(phone.Tap(DISCONNECT));
                Assert.True(phone.Tap(CONNECT));
                Assert.Contains("lblInstrument (TextView): Zenith25 Rover", phone.Screen());

                // The saved list's own QR button saves the code's name too (a second receiver, answering as the first).
                BluetoothRadio.Pair("Z30", "00:1A:7D:DA:71:20", phone.Receiver);
                Camera.ImageFile = QRCodeImage(root, "Zenith30 Base 00:1A:7D:DA:71:20");
                Assert.True(phone.Tap("bottombar:1"));
                Assert.True(MainActivity.AppActivity.ZenithReceiver.IsConnected);
                Assert.Contains("Name=\"Zenith30 Base\"", SavedList(root));
            }
        }

        [Fact]
        public void Battery_ShowsTheLevel_OrNoneUnanswered_AndExitSwitchesTheReceiverOffAndCloses()
        {
            using (PhoneDriver phone = new PhoneDriver(NewRoot()))
            {
                string battery = Zenith_Manager_Android.GPS.Utils.GetPlatformLanguageTag(TLngTags.lngQueryBattery);
                phone.Receiver.SetReply(battery, battery + ",FAILED");
                StartConnected(phone);
                Assert.True(phone.Tap("appbar:0"));
                Assert.DoesNotContain(phone.TakeToasts(), t => t.StartsWith("#001A6E"));
                // The phone's receiver answers the battery query with 80 %.
                phone.Receiver.SetReply(battery, "!OK,!BAT,80");
                Assert.True(phone.Tap("appbar:0"));
                Assert.Contains("#001A6E80#001A8D", phone.TakeToasts());

                Assert.True(phone.Tap(EXIT));
                string screen = phone.Screen();
                Assert.Contains("window: #00182B", screen);
                Assert.Contains("- #0017D1", screen);
                Assert.Contains("- #00180E", screen);
                Assert.True(phone.Tap("#0017D1"));
                Assert.Null(phone.Top);
                Assert.Equal(Zenith_Manager_Android.GPS.Utils.GetPlatformLanguageTag(TLngTags.lngPowerDown), phone.Receiver.ReceivedCommands.Last());
            }
        }

        /// <summary>A QR code of the text, as a 32-bit BMP file under the test's folder.</summary>
        private static string QRCodeImage(string folder, string text)
        {
            ZXing.BarcodeWriterPixelData writer = new ZXing.BarcodeWriterPixelData
            {
                Format = ZXing.BarcodeFormat.QR_CODE,
                Options = new ZXing.Common.EncodingOptions { Width = 200, Height = 200, Margin = 2 }
            };
            ZXing.Rendering.PixelData pixels = writer.Write(text);
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "qr.bmp");
            using (BinaryWriter w = new BinaryWriter(File.Create(file)))
            {
                w.Write((byte)'B'); w.Write((byte)'M'); w.Write(54 + pixels.Pixels.Length); w.Write(0); w.Write(54);
                w.Write(40); w.Write(pixels.Width); w.Write(-pixels.Height); w.Write((short)1); w.Write((short)32);
                w.Write(0); w.Write(pixels.Pixels.Length); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
                w.Write(pixels.Pixels);
            }
            return file;
        }
    }
}
