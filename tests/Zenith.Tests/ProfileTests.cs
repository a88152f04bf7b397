using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Phone;
using Xunit;
using Zenith_Manager_Android.Configuration;

namespace Zenith.Tests
{
    // Receiver profiles (new, load, save) and the wizard's screens, driven from the
    // launcher with the licence accepted and the stand-in receiver connected.
    [Collection("Phone")]
    public class ProfileTests
    {
        // Replies written from the driver's parsing code (hidden strings read as "#" + index in
        // hex): identity "!OK,tag,model,serial(7 digits),firmware"; the role query 26121 is a rover
        // when field 2 holds 26154, else a base; "$EUAT,0008" (internal modem) or "$EUAT,0012" (internal radio)
        // names the RTK device when field 3 is 9928.
        private const string IDENTITY = "#00001B";
        private const string ROVER = "#006609=>!OK,#006609,#00662A";
        private const string BASE = "#006609=>!OK,#006609,BASE";
        private const string GPRS = "$EUAT,0008=>!OK,$EUAT,0008,#0026C8,1";
        private const string RADIO = "$EUAT,0012=>!OK,$EUAT,0012,#0026C8,1";

        // Survey tab buttons: New 0, Load 1, Save 2 (the gap after Load takes no position). The
        // cut-off command is 22006 followed by the angle; applied 5992, saved 5017, name missing
        // 5106 and 5127.
        private const string CUTOFF = "#0055F6";
        private const string APPLIED = "message (TextView): #001768";

        private static PhoneDriver ConnectedPhone(string root, params string[] replies)
        {
            PhoneDriver phone = new PhoneDriver(root);
            phone.Receiver.SetReply(IDENTITY, "!OK," + IDENTITY + ",Zenith40,1234567,3.1");
            foreach (string reply in replies)
            {
                string[] parts = reply.Split(new[] { "=>" }, StringSplitOptions.None);
                phone.Receiver.SetReply(parts[0], parts[1]);
            }
            phone.Start();
            Assert.True(phone.Tap("bottombar:1"));
            Assert.True(phone.Tap("#00146E"));
            phone.Wait(2);
            Assert.True(phone.Tap(PhoneDriver.RECEIVER_NAME));
            phone.Wait(1);
            Assert.True(phone.Tap(PhoneDriver.RECEIVER_NAME));
            // Connected once the info is read: Connect reads as Disconnect (6691).
            for (int i = 0; i < 20 && !phone.Screen().Contains("- #001A23"); i++)
                phone.Wait(0.5);
            Assert.True(Zenith_Manager_Android.MainActivity.AppActivity.ZenithReceiver.IsConnected);
            // The receiver's settings (its RTK device) are read after Connect turns to Disconnect.
            Assert.True(Android.App.Host.WaitIdle(60000));
            Assert.True(phone.Tap("tab:1"));
            return phone;
        }

        private static string NewRoot()
        {
            return Path.Combine(Path.GetTempPath(), "zenith-profile-" + Guid.NewGuid().ToString("N"));
        }

        private static string MyInstruments(string root)
        {
            return File.ReadAllText(Directory.GetFiles(root, "MyInstruments.xml", SearchOption.AllDirectories).Single());
        }

        [Fact]
        public void NewProfile_ShowsTheRadioPage_KeepsTheValues_SavesAndApplies_CancelChangesNothing_TwoKeepTheirOwnCutOff()
        {
            string root = NewRoot();
            using (PhoneDriver phone = ConnectedPhone(root, ROVER, RADIO))
            {
                Assert.True(phone.Tap("bottombar:0"));
                Assert.Contains("tabs: [PARAMETERS] | RADIO" + Environment.NewLine, phone.Screen());
                Assert.True(phone.Type("edtCutOffAngle", "12"));
                Assert.True(phone.Tap("bottombar:0"));
                Assert.DoesNotContain("Instrument ", MyInstruments(root));

                Assert.True(phone.Tap("bottombar:0"));
                Assert.True(phone.Type("edtProfileName", "Rover 12"));
                Assert.True(phone.Type("edtCutOffAngle", "12"));
                Assert.True(phone.Tap("bottombar:1"));
                phone.Wait(2);

                Assert.Contains("Name=\"Rover 12\"", MyInstruments(root));
                Assert.Contains("CutOffAngle=\"12\"", MyInstruments(root));
                Assert.Contains(CUTOFF + "12", phone.Receiver.ReceivedCommands);
                Assert.Contains(APPLIED, phone.Screen());

                Assert.True(phone.Tap("OK"));
                Assert.True(phone.Tap("bottombar:0"));
                Assert.True(phone.Type("edtProfileName", "Rover 7"));
                Assert.True(phone.Type("edtCutOffAngle", "7"));
                Assert.True(phone.Tap("bottombar:1"));
                Assert.Contains("CutOffAngle=\"12\"", MyInstruments(root));
                Assert.Contains("CutOffAngle=\"7\"", MyInstruments(root));
            }
        }

        [Fact]
        public void SaveThenLoad_TheNameDialogSavesTheCurrentProfile_AnEmptyNameIsRefused_APickedProfileIsApplied()
        {
            string root = NewRoot();
            using (PhoneDriver phone = ConnectedPhone(root, ROVER, RADIO))
            {
                Assert.True(phone.Tap("bottombar:2"));
                Assert.True(phone.Tap("bottombar:3"));
                Assert.Contains("message (TextView): #0013F2", phone.Screen());
                Assert.True(phone.Tap("OK"));
                Assert.DoesNotContain("Instrument ", MyInstruments(root));

                foreach (string name in new[] { "Field A", "Field B" })
                {
                    Assert.True(phone.Tap("bottombar:2"));
                    Assert.True(phone.Type("panelEdit", name));
                    Assert.True(phone.Tap("bottombar:3"));
                    Assert.Contains("message (TextView): #001399", phone.Screen());
                    Assert.True(phone.Tap("OK"));
                }
                Assert.Contains("Name=\"Field B\"", MyInstruments(root));

                Assert.True(phone.Tap("bottombar:1"));
                Assert.True(phone.Tap("cbProfiles"));
                string screen = phone.Screen();
                Assert.Contains("- (*) Field A" + Environment.NewLine, screen);
                Assert.Contains("- Field B" + Environment.NewLine, screen);
                Assert.True(phone.Tap("Field B"));
                Assert.True(phone.Type("edtCutOffAngle", "9"));
                int sent = phone.Receiver.ReceivedCommands.Count;
                Assert.True(phone.Tap("bottombar:1"));
                phone.Wait(2);

                Assert.Contains(CUTOFF + "9", phone.Receiver.ReceivedCommands.Skip(sent));
                Assert.Contains("message (TextView): #001768", phone.Screen());
            }
        }

        [Fact]
        public void Providers_AddEditDelete_AndThePickedProviderGoesIntoTheProfile_TheMountpointIsConnected()
        {
            string root = NewRoot();
            // The modem reports itself running (flags 1), so the GPRS switch after the apply hangs up.
            using (PhoneDriver phone = ConnectedPhone(root, ROVER, GPRS, "$EUSET,2162=>$EUSET,2162,OK,1"))
            {
                Assert.True(phone.Tap("bottombar:0"));
                Assert.True(phone.Tap("GPRS"));
                Assert.True(phone.Tap("cbRTKProvider"));
                Assert.True(phone.Tap("Go to Providers"));
                // A provider needs a name, then an APN; the first one missing is asked for.
                Assert.True(phone.Tap("bottombar:3"));
                Assert.True(phone.Tap("bottombar:1"));
                Assert.Contains("message (TextView): Name required.", phone.Screen());
                Assert.True(phone.Tap("OK"));
                Assert.True(phone.Type("providername", "Vodafone"));
                Assert.True(phone.Tap("bottombar:1"));
                Assert.Contains("message (TextView): APN required.", phone.Screen());
                Assert.True(phone.Tap("OK"));
                Assert.True(phone.Tap("bottombar:0"));
                foreach (string[] provider in new[] { new[] { "Vodafone", "web.omnitel.it" }, new[] { "TIM", "ibox.tim.it" } })
                {
                    Assert.True(phone.Tap("bottombar:3"));
                    Assert.True(phone.Type("providername", provider[0]));
                    Assert.True(phone.Type("providerapn", provider[1]));
                    Assert.True(phone.Tap("bottombar:1"));
                }
                Assert.True(phone.Tap("Vodafone"));
                Assert.True(phone.Type("providerpin", "1234"));
                Assert.True(phone.Tap("bottombar:1"));
                Assert.True(phone.Tap("btnAction"));
                Assert.True(phone.Tap("delete"));
                Assert.True(phone.Tap("Yes"));
                Assert.True(phone.Tap("bottombar:0"));

                string file = MyInstruments(root);
                Assert.DoesNotContain("web.omnitel.it", file);
                Assert.Contains("<MyProvider Name=\"TIM\" APN=\"ibox.tim.it\"", file);

                Assert.True(phone.Tap("cbRTKProvider"));
                Assert.True(phone.Tap("TIM"));
                Assert.True(phone.Type("edtMountpoint", "MILANO3"));
                Assert.True(phone.Type("edtProfileName", "GSM"));
                Assert.True(phone.Tap("bottombar:1"));
                Assert.Contains("ProviderName=\"TIM\" APN=\"ibox.tim.it\"", MyInstruments(root));
                // After the dial, the mount point command 22881 with the mount point (the driver
                // then waits 30 s).
                Assert.True(SpinWait.SpinUntil(() => phone.Receiver.ReceivedCommands.Any(command => command.StartsWith("#005961MILANO3")), 60000));
            }
        }

        [Fact]
        public void Casters_AddEditDelete_AndTheMountpointPickedFromTheCastersTableFillsTheField()
        {
            TcpListener caster = new TcpListener(IPAddress.Loopback, 0);
            caster.Start();
            Thread serve = new Thread(() =>
            {
                try
                {
                    while (true)
                        using (TcpClient client = caster.AcceptTcpClient())
                        {
                            NetworkStream stream = client.GetStream();
                            stream.Read(new byte[4096], 0, 4096);
                            byte[] table = Encoding.ASCII.GetBytes("SOURCETABLE 200 OK\r\nSTR;MILANO3;Milano;RTCM 3;1004(1);2;GPS+GLO;NET;ITA;45.46;9.19;1;0;sNTRIP;none;B;N;9600;\r\nENDSOURCETABLE\r\n");
                            stream.Write(table, 0, table.Length);
                        }
                }
                catch (SocketException)
                {
                }
            }) { IsBackground = true };
            serve.Start();

            string root = NewRoot();
            try
            {
                using (PhoneDriver phone = ConnectedPhone(root, ROVER, GPRS))
                {
                    Assert.True(phone.Tap("bottombar:0"));
                    Assert.True(phone.Tap("GPRS"));
                    Assert.True(phone.Tap("cbNTRIPServer"));
                    Assert.True(phone.Tap("Go to NTRIP Servers"));
                    Assert.True(phone.Tap("bottombar:3"));
                    Assert.True(phone.Type("ntripname", "Caster"));
                    Assert.True(phone.Type("ntripip", "127.0.0.1"));
                    Assert.True(phone.Type("ntripport", "1"));
                    Assert.True(phone.Tap("bottombar:1"));
                    Assert.True(phone.Tap("Caster"));
                    Assert.True(phone.Type("ntripport", ((IPEndPoint)caster.LocalEndpoint).Port.ToString()));
                    Assert.True(phone.Tap("bottombar:1"));
                    // The first row is the caster the driver read from the receiver.
                    Assert.True(phone.Tap("btnAction"));
                    Assert.True(phone.Tap("_delete"));
                    Assert.True(phone.Tap("Yes"));
                    Assert.True(phone.Tap("bottombar:0"));
                    Assert.DoesNotContain("NTRIP Server 1", MyInstruments(root));
                    Assert.Contains("<MyNTRIPServer Name=\"Caster\" IP=\"127.0.0.1\" Port=\"" + ((IPEndPoint)caster.LocalEndpoint).Port + "\"", MyInstruments(root));

                    Assert.True(phone.Tap("cbNTRIPServer"));
                    Assert.True(phone.Tap("Caster"));
                    Assert.True(phone.TapEditButton("edtMountpoint"));
                    phone.Wait(2);
                    Assert.IsType<MountPoints>(phone.Top);
                    Assert.True(phone.Tap("MILANO3 RTCM 3"));
                    Assert.Contains("(TextEditButton): MILANO3" + Environment.NewLine, phone.Screen());
                }
            }
            finally
            {
                caster.Stop();
            }
        }

        [Fact]
        public void RadioFrequencies_AWrongPasswordIsRefused_TheRightOneOpensTheList_AndAnAddedFrequencyComesBack()
        {
            string root = NewRoot();
            // A phone set to a comma-decimal locale: the list still comes back in the invariant format.
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.DefaultThreadCurrentCulture;
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                using (PhoneDriver phone = ConnectedPhone(root, BASE, RADIO))
                {
                    Assert.True(phone.Tap("bottombar:0"));
                    Assert.True(phone.Tap("RADIO"));
                    Assert.True(phone.TapEditButton("cbRadioChannels"));
                    Assert.True(phone.Type("Edit_Password", "wrong"));
                    Assert.True(phone.Tap("accept"));
                    Assert.IsType<NewInstrumentProfile>(phone.Top);
                    Assert.Contains("toast: settings_astech_fixed_radiochannels_message", phone.Screen());

                    Assert.True(phone.TapEditButton("cbRadioChannels"));
                    Assert.True(phone.Type("Edit_Password", "<CHANNEL_UNLOCK_PASSWORD>"));
                    Assert.True(phone.Tap("accept"));
                    Assert.IsType<RadioFrequences>(phone.Top);
                    Assert.True(phone.Tap("ac_radiofreq_cmb_frequences"));
                    Assert.True(phone.Tap("New..."));
                    Assert.True(phone.Type("ac_radiofreq_edt_frequences", "438.125"));
                    Assert.True(phone.Tap("bottombar:0"));

                    Assert.IsType<NewInstrumentProfile>(phone.Top);
                    Assert.Contains("(ComboInput): 00 - 438.1250 MHz", phone.Screen());
                    Assert.True(phone.Type("edtProfileName", "Radio base"));
                    Assert.True(phone.Tap("bottombar:1"));
                    phone.Wait(2);
                    Assert.Contains("RadioFrequencyList=\"438.125\"", MyInstruments(root));
                }
            }
            finally
            {
                System.Globalization.CultureInfo.DefaultThreadCurrentCulture = culture;
            }
        }

        // A base profile takes the receiver's current position (45.4642 N 9.19 E, 122.5 m as the
        // phone's receiver streams it) and, with the antenna height the receiver reports (query
        // 28: "!OK,tag,height"), is started as a base: the start command is 23896 and its fields.
        // Loaded, it shows and keeps its own position.
        [Fact]
        public void NewBaseProfile_TakesTheCurrentPosition_AndStartsTheBase_LoadedShowsItsOwn()
        {
            string root = NewRoot();
            using (PhoneDriver phone = ConnectedPhone(root, BASE, RADIO, "#00001C=>!OK,#00001C,2.000"))
            {
                // The main screen's polling reads the position the receiver streams once a second.
                phone.Wait(3);
                Assert.True(phone.Tap("bottombar:0"));
                Assert.True(phone.Tap("BASE"));
                Assert.True(phone.Tap("newprofile_start_buttoncurrentposition"));
                phone.Wait(2);
                Assert.Contains("(DistanceEdit): 122.500m", phone.Screen());
                Assert.True(phone.Type("newprofile_start_gpsbaseheight", "100"));
                Assert.True(phone.Type("edtProfileName", "Base"));
                Assert.True(phone.Tap("bottombar:1"));
                phone.Wait(2);

                Assert.Contains("<BaseGPSPosition Latitude=\"0.7934", MyInstruments(root));
                Assert.Contains("Height=\"100\"", MyInstruments(root));
                Assert.Contains(phone.Receiver.ReceivedCommands, command => command.StartsWith("#005D58"));

                Assert.True(phone.Tap("OK"));
                Assert.True(phone.Tap("bottombar:1"));
                Assert.True(phone.Tap("BASE"));
                Assert.Contains("(DistanceEdit): 100.000m", phone.Screen());
                Assert.True(phone.Tap("bottombar:1"));
                Assert.Contains("<BaseGPSPosition Latitude=\"0.7934", MyInstruments(root));
                Assert.Contains("Height=\"100\"", MyInstruments(root));
            }
        }
    }
}
