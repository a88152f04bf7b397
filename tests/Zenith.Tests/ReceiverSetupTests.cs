using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Phone;
using Xunit;
using Zenith_Manager_Android;
using Zenith_Manager_Android.Activities;
using Zenith_Manager_Android.GPS;
using Zenith_Manager_Android.Utils;

namespace Zenith.Tests
{
    // The receiver set-up screens and commands, each from the app's start (licence
    // accepted). Hidden strings read as "#" + index in hex: the drawer's Settings 4531, About 5465,
    // NMEA output 5377, antenna 5400; the configuration tab 4696; the antenna height button's
    // prefix 6730; the GPRS button's up 51381 and down 51412 texts, its up toast 51437; the antenna
    // screen's blank name refusal 44934, reserved name 45234 and its refusal 44991, saved 45155, not
    // saved 45036.
    [Collection("Phone")]
    public class ReceiverSetupTests
    {
        private const string SETTINGS = "#0011B3";
        private const string CONFIG_TAB = "#001258";

        private static string NewRoot()
        {
            return Path.Combine(Path.GetTempPath(), "zenith-setup-" + Guid.NewGuid().ToString("N"));
        }

        private static string Tag(TLngTags tag)
        {
            return Zenith_Manager_Android.GPS.Utils.GetPlatformLanguageTag(tag);
        }

        /// <summary>
        /// Accepts the licence and connects the paired receiver from the drawer, through the scan
        /// and the saved receivers list. The receiver answers the identity query as the driver
        /// reads it: "!OK,tag,model,serial,firmware".
        /// </summary>
        private static void StartConnected(PhoneDriver phone)
        {
            phone.Receiver.SetReply(Tag(TLngTags.lngQueryReceiverInfo), "!OK," + Tag(TLngTags.lngQueryReceiverInfo) + ",Zenith40,1234567,2.1.0");
            phone.Start();
            Assert.True(phone.Tap("bottombar:1"));
            Assert.True(phone.Tap("#00146E"));
            phone.Wait(1);
            Assert.True(phone.Tap(PhoneDriver.RECEIVER_NAME));
            Assert.True(phone.Tap(PhoneDriver.RECEIVER_NAME));
            // Connected once the info is read: Connect reads as Disconnect (6691).
            for (int i = 0; i < 20 && !phone.Screen().Contains("- #001A23"); i++)
                phone.Wait(0.5);
            Assert.True(MainActivity.AppActivity.ZenithReceiver.IsConnected);
            phone.TakeToasts();
        }

        /// <summary>A tap on a distance field opens the keyboard screen; its OK gives the field the value.</summary>
        private static void TypeDistance(PhoneDriver phone, string panel, string value)
        {
            Assert.True(phone.Tap(panel));
            Assert.IsType<MIRITIA.Components.UI.BaseDlgKeyboardActivity>(phone.Top);
            Assert.True(phone.Type("panelEdit", value));
            Assert.True(phone.Tap("bottombar:3"));
        }

        [Fact]
        public void AutoConnect_SetInSettings_IsKeptAcrossARestart()
        {
            string root = NewRoot();
            using (PhoneDriver phone = new PhoneDriver(root))
            {
                phone.Start();
                Assert.True(phone.Tap("bottombar:1"));
                Assert.True(phone.Tap(SETTINGS));
                Assert.IsType<Settings>(phone.Top);
                Assert.Contains("AutoConnect", phone.Screen());
                Assert.True(phone.Tap("swAutoConnect"));
                Assert.True(phone.Tap("bottombar:1"));
                Assert.IsType<MainActivity>(phone.Top);
            }

            using (PhoneDriver phone = new PhoneDriver(root))
            {
                phone.Start();
                Assert.True(phone.Tap(SETTINGS));
                string screen = phone.Screen();
                int autoConnect = screen.IndexOf("swAutoConnect");
                int nmeaLog = screen.IndexOf("swNMEAFileWrite");
                Assert.Contains("[x]", screen.Substring(autoConnect, nmeaLog - autoConnect));
                Assert.Contains("[ ]", screen.Substring(nmeaLog));
                // Back leaves the settings as they were.
                Assert.True(phone.Tap("swAutoConnect"));
                Assert.True(phone.Tap("bottombar:0"));
                Assert.True(MainActivity.AppActivity.XMLSettingsFile.AutoConnect);
            }
        }

        [Fact]
        public void Antenna_IsSentToTheReceiver_AndAReservedNameIsRefused()
        {
            using (PhoneDriver phone = new PhoneDriver(NewRoot()))
            {
                StartConnected(phone);
                Assert.True(phone.Tap("#001518"));
                Assert.IsType<AntennaManagement>(phone.Top);

                // A blank name, and a reserved name in any case, are refused before anything is sent.
                Assert.True(phone.Type("cpanAntennaManagement_AntennaName", "  "));
                Assert.True(phone.Tap("bottombar:1"));
                Assert.True(phone.Tap("Yes"));
                Assert.Contains("#00AF86", phone.Screen());
                Assert.True(phone.Tap("OK"));
                Assert.True(phone.Type("cpanAntennaManagement_AntennaName", "#00b0b2"));
                Assert.True(phone.Tap("bottombar:1"));
                Assert.True(phone.Tap("Yes"));
                Assert.Contains("#00AFBF", phone.Screen());
                Assert.True(phone.Tap("OK"));
                Assert.DoesNotContain(phone.Receiver.ReceivedCommands, c => c.StartsWith(Tag(TLngTags.lngAntennaSet)));

                // The receiver lists the antenna once it has it.
                Assert.True(phone.Type("cpanAntennaManagement_AntennaName", " ZEN_POLE "));
                TypeDistance(phone, "cpanAntennaManagement_VerHeight", "0.12");
                TypeDistance(phone, "cpanAntennaManagement_AntennaHeight", "0.065");
                Assert.True(phone.Tap("bottombar:1"));
                Assert.True(phone.Tap("Yes"));
                Assert.Contains("#00B063", phone.Screen());
                // Name, vertical and horizontal heights (left at zero), reference point, phase
                // centre, then the RTK and antenna offsets the Zenith40 shows (zero).
                Assert.Contains(Tag(TLngTags.lngAntennaSet) + ",ZEN_POLE,0.0000,0.0000,0.1200,0.0650,0.0000,0.0000,0.0000,0.0000", phone.Receiver.ReceivedCommands);
                Assert.True(phone.Tap("OK"));

                // An antenna the receiver refuses is reported as not saved.
                phone.Receiver.SetReply(Tag(TLngTags.lngAntennaSet) + ",OTHER,0.0000,0.0000,0.1200,0.0650,0.0000,0.0000,0.0000,0.0000", "!FAILED");
                Assert.True(phone.Type("cpanAntennaManagement_AntennaName", "OTHER"));
                Assert.True(phone.Tap("bottombar:1"));
                Assert.True(phone.Tap("Yes"));
                Assert.Contains("#00AFEC", phone.Screen());
            }
        }

        [Fact]
        public void AntennaHeight_FromTheConfigurationTab_IsSentAndShownOnItsButton()
        {
            using (PhoneDriver phone = new PhoneDriver(NewRoot()))
            {
                StartConnected(phone);
                Assert.True(phone.Tap(CONFIG_TAB));
                string screen = phone.Screen();
                Assert.Contains("0:#001A5B", screen);
                // No modem link to switch: the GPRS button is hidden.
                Assert.DoesNotContain("| 2:", screen);
                Assert.True(phone.Tap("bottombar:0"));
                Assert.True(phone.Type("panelEdit", "1.85"));
                // The receiver answers the height query with the height it now holds.
                phone.Receiver.SetReply(Tag(TLngTags.lngQueryAntennaHeight), "!OK," + Tag(TLngTags.lngQueryAntennaHeight) + ",1.850");
                Assert.True(phone.Tap("bottombar:3"));

                Assert.IsType<MainActivity>(phone.Top);
                Assert.Contains("0:#001A4A1.850m", phone.Screen());
                // Both height settings went out, the value written with the driver's (hidden)
                // number format.
                string height = 1.85.ToString("#00085C", CultureInfo.InvariantCulture);
                Assert.Contains("#00532D" + height + "#005348", phone.Receiver.ReceivedCommands);
                Assert.Contains("#00534D" + height + "#005348", phone.Receiver.ReceivedCommands);

                // Back from the settings, the button shows the height in the units chosen there:
                // 1.85 m / 0.3048 = 6.0696 ft.
                Assert.True(phone.Tap(SETTINGS));
                Assert.True(phone.Tap("cbUnitsDistance"));
                Assert.True(phone.Tap("ft"));
                Assert.True(phone.Tap("bottombar:1"));
                Assert.Contains("0:#001A4A6.070ft", phone.Screen());
            }
        }

        [Fact]
        public void NMEAOutput_SendsTheRatesToTheReceiver_AndKeepsThemInTheSettings()
        {
            string root = NewRoot();
            using (PhoneDriver phone = new PhoneDriver(root))
            {
                StartConnected(phone);
                Assert.True(phone.Tap("#001501"));
                Assert.IsType<NMEAOutput>(phone.Top);
                Assert.True(phone.Tap("ciBaudRate"));
                Assert.True(phone.Tap("baudRate38400"));
                Assert.True(phone.Tap("ciGGA"));
                Assert.True(phone.Tap("x5Hz"));
                Assert.True(phone.Tap("ciGSV"));
                Assert.True(phone.Tap("disable"));
                Assert.True(phone.Tap("bottombar:1"));

                Assert.IsType<MainActivity>(phone.Top);
                Assert.Contains("This action will restart the receiver", phone.Screen());
                // Port 0 (internal), 38400 baud; GGA 5 Hz is every 200 ms, GSV off; the others keep
                // the settings' defaults: GLL 20 Hz (50 ms), GSA index 2 (5000), GST, RMC index 0
                // (1000), ZDA and VTG 20 Hz (50 ms).
                Assert.Contains(Tag(TLngTags.lngNMEAOutput) + ",0,38400,200,50,5000,0,1000,1000,50,50", phone.Receiver.ReceivedCommands);
                // The receiver restarts: the app lets it go.
                Assert.False(MainActivity.AppActivity.ZenithReceiver.IsConnected);
            }

            XMLSettings settings = new XMLSettings(Directory.GetFiles(root, XMLSettings.FileName, SearchOption.AllDirectories).Single());
            Assert.Equal(2, settings.NMEABaudRate);
            Assert.Equal(2, settings.NMEAGGA);
            Assert.Equal(4, settings.NMEAGSV);
            Assert.Equal(2, settings.NMEAGSA);
        }

        [Fact]
        public void InformationExport_WritesTheReceiversInformation_ToAFileUnderTheDeviceRoot()
        {
            string root = NewRoot();
            using (PhoneDriver phone = new PhoneDriver(root))
            {
                StartConnected(phone);
                Assert.True(phone.Tap("bottombar:0"));
                string file = Directory.GetFiles(root, "*.txt", SearchOption.AllDirectories).Single();
                Assert.Contains(file, phone.Screen());
                Assert.StartsWith("ZalnoLix Zenith40_1234567_", Path.GetFileName(file));

                string[] lines = File.ReadAllLines(file);
                Assert.Equal("Zenith30 Assistant " + MainActivity.APPLICATION_VERSION, lines[0]);
                Assert.Contains("Model: ZalnoLix Zenith40", lines);
                Assert.Contains("Serial: 1234567", lines);
                Assert.Contains("Firmware: 2.1.0", lines);
            }
        }

        [Fact]
        public void GPRSLink_Toggles_AndTheButtonShowsTheNewState()
        {
            using (PhoneDriver phone = new PhoneDriver(NewRoot()))
            {
                // The receiver's corrections come by its internal modem (field 3 of the modem
                // query is the hidden "yes" 9928). Its modem flags (field 3, bit 1 running) follow
                // the Zenith40's dial 20328 and hang-up 20409 commands.
                phone.Receiver.SetReply("$EUAT,0008", "$EUAT,0008,1,#0026C8,0");
                phone.Receiver.SetReply("$EUSET,2162", "$EUSET,2162,OK,4");
                phone.Receiver.CommandReceived += command =>
                {
                    if (command == "#004F68")
                        phone.Receiver.SetReply("$EUSET,2162", "$EUSET,2162,OK,21");
                    else if (command == "#004FB9")
                        phone.Receiver.SetReply("$EUSET,2162", "$EUSET,2162,OK,4");
                };
                StartConnected(phone);
                Assert.True(phone.Tap(CONFIG_TAB));
                Assert.Contains("1:#00C8D4", phone.Screen());

                Assert.True(phone.Tap("bottombar:1"));
                // The dial is followed by the mount point command and the driver's 30 s wait.
                string screen = phone.Screen();
                for (int i = 0; i < 180 && !screen.Contains("1:#00C8B5"); i++)
                {
                    phone.Wait(0.5);
                    screen += phone.Screen();
                }
                Assert.Contains("1:#00C8B5", screen);
                Assert.Contains("toast: #00C8ED", screen);
                // The modem's init 23569 goes before the dial.
                Assert.Contains("#005C11", phone.Receiver.ReceivedCommands);

                Assert.True(phone.Tap("bottombar:1"));
                phone.Wait(1);
                screen = phone.Screen();
                Assert.Contains("1:#00C8D4", screen);
                Assert.Contains("toast: #00C90C", screen);
                Assert.Contains("#004FB9", phone.Receiver.ReceivedCommands);
            }
        }

        [Fact]
        public void About_ShowsTheAppsNameAndVersion()
        {
            using (PhoneDriver phone = new PhoneDriver(NewRoot()))
            {
                phone.Start();
                Assert.True(phone.Tap("bottombar:1"));
                Assert.True(phone.Tap("#001559"));
                string screen = phone.Screen();
                Assert.Contains("window: Zenith30 Assistant", screen);
                Assert.Contains("Zenith30 Assistant" + Environment.NewLine + "V1.2.9.8", screen.Replace("\r\n", Environment.NewLine).Replace("\n", Environment.NewLine));
                Assert.True(phone.Tap("OK"));
                Assert.DoesNotContain("window:", phone.Screen());
            }
        }
    }
}
