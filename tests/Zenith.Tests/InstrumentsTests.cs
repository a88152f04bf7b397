using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Android.App;
using MIRITIA;
using MIRITIA.Communication;
using MIRITIA.Core;
using MIRITIA.Instruments.GPS;
using MIRITIA.Instruments.TPS;
using MIRITIA.Topo.GPS;
using Stubs.Devices;
using Xunit;
using Zenith_manager_Android.NTRIP;
using Zenith_manager_Android.Profile;
using Zenith_Manager_Android.GPS;
using Zenith_Manager_Android.Instruments;
using Zenith_Manager_Android.Utils;

namespace Zenith.Tests
{
    // 007 (NMEA receiver, quality control, total stations) and the 010 receiver model.
    [Collection("Device")]
    public class InstrumentsTests : DeviceFixture
    {
        const string ReceiverAddress = "00:80:25:3A:11:7C";
        const string TpsAddress = "00:80:25:3A:22:8D";
        public InstrumentsTests() : base("zenith-instr-") { }

        static string Nmea(string body, int checksumError = 0)
        {
            int cs = 0;
            foreach (char c in body) cs ^= c;
            return "$" + body + "*" + (cs ^ checksumError).ToString("X2");
        }

        static GPS_Data FixedData(float hrms, float pdop, short gps)
        {
            var data = new GPS_Data(new InstrumentProfileGPS(true), new BubblePosition());
            data.Quality = GPSFixQuality.fqRTKFixed;
            data.HRMS = hrms;
            data.VRMS = 0.02f;
            data.PDOP = pdop;
            data.Satellites.UsedSatellitesGPS = gps;
            // RMS 5 cm / 10 cm, PDOP 3, at least 5 satellites, fixed only
            data.SetControlQuality(true, 0.05f, 0.10f, true, 3.0f, true, 5, false, TCheckSensorsMode.None, 0, true, false, 0);
            return data;
        }

        // Job 1: GPS_Nmea reads GGA/GSA/GSV from a FileSimulation asset; a bad checksum is dropped.
        [Fact]
        public void NmeaReceiver_FromFileSimulation_GivesPositionQualityDopAndSatellites()
        {
            // 45°30' N 11°15' E, 100 m + 2.5 m geoid, RTK fixed; then a GGA elsewhere with a wrong checksum.
            string[] lines =
            {
                Nmea("GPGGA,120000.00,4530.000000,N,01115.000000,E,4,08,0.9,100.000,M,2.500,M,1.0,0001"),
                Nmea("GPGSA,A,3,05,12,,,,,,,,,,,1.8,0.9,1.5"),
                Nmea("GPGSV,1,1,02,05,40,120,44,12,30,200,38"),
                Nmea("GPGGA,120001.00,1000.000000,S,02000.000000,W,1,05,2.0,50.000,M,0.000,M,,", 0x5A),
            };
            var profile = new InstrumentProfileGPS(true);
            profile.ComSettings.PortType = PortType.File;
            profile.ComSettings.FileSimulator = "track.nmea";
            System.Reflection.Assembly app = Host.App;
            Host.RegisterApp(new AssetOverlay(app, "track.nmea", string.Join("\r\n", lines) + "\r\n"));
            var receiver = new GPS_Nmea(Application.Context, profile, new BubblePosition(), true);
            string connected = null;
            receiver.OnGPSConnected += (r, msg) => connected = msg;
            receiver.ConnectDevice();
            try
            {
                Assert.Equal("NMEA", connected);
                Assert.True(WaitFor(() => receiver.GPSData.Satellites.UsedSatellitesGPS == 2, 5000));
                Thread.Sleep(600); // the bad GGA goes by
                GPSPosition pos;
                Assert.True(receiver.GPSData.GetPosition(out pos));
                Assert.Equal(0.794124809657, pos.Latitude, 9);   // 45.5° in radians
                Assert.Equal(0.196349540849, pos.Longitude, 9);  // 11.25° in radians
                Assert.Equal(102.5, pos.Height, 6);
                Assert.Equal(GPSFixQuality.fqRTKFixed, receiver.GPSData.Quality);
                Assert.Equal(1.8f, receiver.GPSData.PDOP);
                Assert.Equal(0.9f, receiver.GPSData.HDOP);
                Assert.Equal(1.5f, receiver.GPSData.VDOP);
            }
            finally
            {
                receiver.DisconnectDevice(false);
                receiver.DisposeDevice(true);
                Host.RegisterApp(app);
            }
        }

        // GGA's time fraction is a decimal fraction of a second; fix quality 2 is differential.
        [Fact]
        public void NmeaParser_Gga_ReadsTimeFractionAndDifferentialQuality()
        {
            var parser = new TNMEAParser();
            GPSFixQuality quality = GPSFixQuality.fqUnknown;
            DateTime time = default(DateTime);
            parser.OnPosition += (lat, lon, h) => { };
            parser.OnQuality += (q, age, dt) => { quality = q; time = dt; };
            parser.OnUsedSatellites += n => { };
            parser.OnBaseName += b => { };
            parser.ParseGPGGA("$GPGGA,123519.50,4807.038,N,01131.000,E,2,08,0.9,545.4,M,46.9,M,,");
            Assert.Equal(GPSFixQuality.fqDGPS, quality);
            Assert.Equal(new TimeSpan(0, 12, 35, 19, 500), time.TimeOfDay);
        }

        // A sentence whose handling throws is passed over, and the sentences after it are still read.
        [Fact]
        public void NmeaParser_ASentenceThatThrows_DoesNotBlockTheRest()
        {
            var parser = new TNMEAParser();
            int fixes = 0;
            parser.OnPosition += (lat, lon, h) => { };
            parser.OnQuality += (q, age, dt) => fixes++;
            parser.OnUsedSatellites += n => { };
            parser.OnBaseName += b => { };
            string gga = Nmea("GPGGA,123519.50,4807.038,N,01131.000,E,2,08,0.9,545.4,M,46.9,M,,") + "\r\n";
            // "$GPX" is too short to hold an identifier.
            parser.ParseBasic(Nmea("GPX") + "\r\n" + gga);
            parser.ParseBasic(gga);
            Assert.Equal(2, fixes);

            // Parse (its checksum reads code page 437, as on the phone): "@GERTCM10" is too short
            // for the 11-character @GERTC identifier.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            parser.Parse("@" + Nmea("GERTCM10").Substring(1) + "\r\n" + gga);
            parser.Parse(gga);
            Assert.Equal(4, fixes);

            // ParseAlrinor, which the NMEA receiver reads with, passes over "$GPX" the same way.
            int counts = 0;
            parser.OnUsedSatellites += n => counts++;
            parser.ParseAlrinor(Nmea("GPX") + "\r\n" + gga);
            parser.ParseAlrinor(gga);
            Assert.Equal(2, counts);
        }

        // A consumer that takes only positions reads GGA, GLL and the POS and TPV records without
        // the events it left unsubscribed.
        [Fact]
        public void NmeaParser_OnlyOnPositionSubscribed_ReadsEachSentence()
        {
            var parser = new TNMEAParser();
            int positions = 0;
            parser.OnPosition += (lat, lon, h) => positions++;
            parser.ParseGPGGA("$GPGGA,123519.50,4807.038,N,01131.000,E,2,08,0.9,545.4,M,46.9,M,,");
            parser.ParseGPGLL("$GPGLL,4807.038,N,01131.000,E");
            parser.ParseAlrinorPOS("$PLEIR,POS,120000.00,171226,0,8,0,254,0,0,5,0,0,1,0,0,1,0,1,4530.0000,01115.0000,100.0,0.01,0.01,0.02");
            parser.ParseAlrinorTPV("$PLEIR,TPV" + string.Concat(System.Linq.Enumerable.Repeat(",0.03", 24)));
            Assert.Equal(2, positions);
        }

        // A line end split between two reads (CR at the end of one, LF at the start of the next)
        // keeps the sentence after it.
        [Fact]
        public void NmeaParser_LineEndSplitBetweenReads_KeepsTheNextSentence()
        {
            var parser = new TNMEAParser();
            int fixes = 0;
            parser.OnPosition += (lat, lon, h) => fixes++;
            string gga = Nmea("GPGGA,123519.50,4807.038,N,01131.000,E,2,08,0.9,545.4,M,46.9,M,,");
            parser.ParseBasic(gga + "\r");
            parser.ParseBasic("\n" + gga + "\r\n");
            Assert.Equal(2, fixes);
        }

        // GLONASS, BeiDou and Galileo numbers get their offset; empty slots of a short GSV stay 0.
        [Fact]
        public void NmeaParser_GsvWithFewerThanFourSatellites_LeavesEmptySlotsEmpty()
        {
            var parser = new TNMEAParser();
            var numbers = new List<int>();
            parser.OnSatellites += (type, sv1, az1, el1, snr1, sv2, az2, el2, snr2, sv3, az3, el3, snr3, sv4, az4, el4, snr4, first, last) =>
                numbers.AddRange(new[] { sv1, sv2, sv3, sv4 });
            parser.ParseGPGSV("$GLGSV,1,1,02,01,40,120,44,02,30,200,38", SatelliteType.stGLONASS);
            Assert.Equal(new[] { 65, 66, 0, 0 }, numbers);
        }

        // Job 2: epochs that pass the limits are averaged; the measure ends at N epochs.
        [Fact]
        public void GpsData_MeasureOverEpochs_GivesTheMeanPosition()
        {
            GPS_Data data = FixedData(0.01f, 1.5f, 7);
            data.AntennaHeight = 1.8;
            short lastEpoch = 0;
            bool completed = false;
            data.OnMeasuredEpoch += e => lastEpoch = e;
            data.OnMeasureCompleted += () => completed = true;

            data.StartMeasure(3);
            data.SetPosition(0.8000000, 0.2000000, 101.0, null);
            data.SetPosition(0.8000002, 0.2000004, 101.2, null);
            data.SetPosition(0.8000004, 0.2000008, 101.4, null);
            data.SetPosition(0.9, 0.3, 200.0, null); // after the end: not taken

            Assert.True(completed);
            Assert.Equal(3, lastEpoch);
            GPSPosition mean;
            Assert.Equal(3, data.MeasurePosition(out mean));
            Assert.Equal(0.8000002, mean.Latitude, 10);
            Assert.Equal(0.2000004, mean.Longitude, 10);
            Assert.Equal(99.4, mean.Height, 6); // 101.2 less the 1.8 m antenna
        }

        // Job 2: each limit that fails is reported, and an epoch taken while it fails is not averaged.
        [Fact]
        public void GpsData_FailingLimits_AreReportedAndEpochsSkipped()
        {
            GPS_Data data = FixedData(0.20f, 4.0f, 3);
            data.Quality = GPSFixQuality.fqRTKFloat;
            var changes = new List<bool>();
            data.OnMeasuredEpoch += e => { };
            data.OnMeasureCompleted += () => { };

            data.StartMeasure(5);
            data.SetPosition(0.8, 0.2, 100.0, ok => changes.Add(ok));

            Assert.False(data.ControlQualityStatus);
            Assert.Equal(0, data.MeasuredEpochs);
            bool fixedFailed, hrmsFailed, vrmsFailed, dopFailed, satFailed, ageFailed;
            GPSFixQuality quality;
            double hrms, vrms, pdop;
            short sats;
            int age;
            data.ControlQualityStatusFailed(out fixedFailed, out quality, out hrmsFailed, out hrms, out vrmsFailed, out vrms,
                out dopFailed, out pdop, out satFailed, out sats, out ageFailed, out age);
            Assert.True(fixedFailed);
            Assert.Equal(GPSFixQuality.fqRTKFloat, quality);
            Assert.True(hrmsFailed);
            Assert.Equal(0.2, hrms, 6);
            Assert.False(vrmsFailed);
            Assert.True(dopFailed);
            Assert.True(satFailed);
            Assert.Equal(3, sats);
            Assert.False(ageFailed);

            // All limits met again: the state change is reported once and the epoch counts.
            data.Quality = GPSFixQuality.fqRTKFixed;
            data.HRMS = 0.01f;
            data.PDOP = 1.5f;
            data.Satellites.UsedSatellitesGPS = 6;
            data.SetPosition(0.8, 0.2, 100.0, ok => changes.Add(ok));
            Assert.Equal(new[] { true }, changes);
            Assert.Equal(1, data.MeasuredEpochs);
        }

        // Job 3: the receiver driver over the Bluetooth stand-in: connect, stream, a setting, disconnect.
        [Fact]
        public void ZenithReceiver_OverBluetooth_ConnectsPollsSetsAndDisconnects()
        {
            var rx = new ZenithReceiver();
            // GetModelSerialAndFirmware reads "!OK,!tag,model,serial,firmware".
            rx.SetReply(Zenith_Manager_Android.GPS.Utils.GetPlatformLanguageTag(TLngTags.lngQueryReceiverInfo), "!OK,!INFO,Zenith40,1234567,5.2");
            rx.SetPosition(45.5, 11.25, 100, new[]
            {
                new ZenithSatellite { Prn = 5, Elevation = 40, Azimuth = 120, Snr = 44 },
                new ZenithSatellite { Prn = 12, Elevation = 30, Azimuth = 200, Snr = 38 },
            });
            BluetoothRadio.Pair("Zenith40 1234567", ReceiverAddress, rx);

            var profile = new InstrumentProfileGPS(true);
            profile.ComSettings.PortType = PortType.PortBT;
            profile.ComSettings.BTAddress = ReceiverAddress;
            GPSReceiver receiver = new ZalnolixZenithReceiver(Application.Context, profile, GNSSModel.None);
            receiver.ConnectDevice();
            try
            {
                Assert.True(receiver.IsConnected);
                Assert.Equal(GNSSModel.ZalnolixZenith40, receiver.ModelID);
                Assert.Equal("ZalnoLix Zenith40", receiver.ModelName);
                Assert.Equal("1234567", receiver.SerialReceiver);

                receiver.StartPolling(GPSPollingRequest.prStandard);
                GPSPosition pos = new GPSPosition();
                Assert.True(WaitFor(() => receiver.GPSData.GetPosition(out pos), 5000));
                Assert.Equal(0.794124809657, pos.Latitude, 8);
                Assert.Equal(0.196349540849, pos.Longitude, 8);
                Assert.True(WaitFor(() => receiver.GPSData.Satellites.UsedSatellitesGPS == 2, 5000));

                // The cut-off setting goes out as its hidden command plus the angle, and is answered.
                receiver.StopPolling();
                receiver.SetCutOff(12);
                Assert.Contains(App.Gps.Settings.ResourceStrings.ReadPrefixedString(22006) + "12", rx.ReceivedCommands);
            }
            finally
            {
                receiver.DisconnectDevice(false);
            }
            Assert.False(receiver.IsConnected);
            receiver.DisposeDevice(true);
        }

        // Job 4: a GeoCOM total station over a port: one measurement with the atmosphere correction.
        [Fact]
        public void GeoComTotalStation_MeasuresAnglesAndCorrectedDistance()
        {
            var tps = new GeoComInstrument();
            BluetoothRadio.Pair("TS 0815", TpsAddress, tps);
            var profile = new InstrumentProfileTPS();
            profile.ComSettings.PortType = PortType.PORT_TYPE_BLUETOOTH;
            profile.ComSettings.BTAddress = TpsAddress;
            profile.TPSSettings.EDMMode = TPSEDMMode.Standard;
            profile.TPSSettings.AtmosphericCorrection = true;
            profile.TPSSettings.Temperature = 20;
            profile.TPSSettings.Pressure = 900;
            TPSInstrument instrument = new TPS_AlrinorGeoCOM(Application.Context, profile);
            string connected = null;
            instrument.OnTPSConnected += (t, s) => connected = s;
            instrument.ConnectDevice(false);
            try
            {
                Assert.Equal("TPS Alrinor GeoCOM", connected);
                double ha, va;
                XDouble sd;
                Assert.True(instrument.ReadTPSData(true, false, 1, out ha, out va, out sd));
                Assert.Equal(1.2345, ha, 9);
                Assert.Equal(1.5, va, 9);
                Assert.True(sd.IsValue);
                // 20 °C, 900 hPa: (286.338 - 0.29535 * 900 / (1 + 20 / 273.15)) ppm = 38.658 ppm
                Assert.Equal(250.009665, sd.Value, 5);
            }
            finally
            {
                instrument.DisconnectDevice();
                instrument.DisposeDevice(true);
            }
        }

        // Job 4: the Zoom80 needs the authentication library, which refuses: it reports not found.
        [Fact]
        public void Zoom80_AuthenticationRefused_ReportsNotFound()
        {
            var tps = new GeoComInstrument();
            BluetoothRadio.Pair("Zoom80 4711", TpsAddress, tps);
            var profile = new InstrumentProfileTPS();
            profile.IDInstrument = TPSInstrument.ID_TPS_ZALNOLIX_ZOOM80;
            profile.ComSettings.PortType = PortType.PORT_TYPE_BLUETOOTH;
            profile.ComSettings.BTAddress = TpsAddress;
            TPSInstrument instrument = new TPS_ZalnoLixZoom80(Application.Context, profile);
            bool notFound = false, connected = false;
            instrument.OnTPSNotFound += t => notFound = true;
            instrument.OnTPSConnected += (t, s) => connected = true;
            instrument.ConnectDevice(false);
            try
            {
                Assert.True(notFound);
                Assert.False(connected);
                Assert.False(instrument.IsConnected);
                Assert.Contains("%R1Q,5105:", tps.Received);
                Assert.DoesNotContain(tps.Received, c => c.StartsWith("%R1Q,5106:"));
            }
            finally
            {
                instrument.DisconnectDevice();
                instrument.DisposeDevice(true);
            }
        }

        // Job 4: a Zipp20 whose profile asks for no polling still lets the bubble polling be switched.
        [Fact]
        public void Zipp20_WithoutUpdateFrequency_SwitchesBubblePolling()
        {
            var profile = new InstrumentProfileTPS();
            profile.TPSSettings.UpdateFrequency = 0;
            TPSInstrument instrument = new TPS_ZalnoLixZipp20(Application.Context, profile);
            instrument.PollingEBubble = true;
            Assert.True(instrument.PollingEBubble);
        }

        // Job 4: GSI OnLine in continuous EDM mode: the start of tracking is asked once and not
        // reported as a measurement with zero angles.
        [Fact]
        public void GsiOnLine_ContinuousStartOrAReplyThatIsNoMeasurement_IsNoMeasurement()
        {
            var tps = new ReplyingInstrument(request => request == "BEEP/2" ? null : "?");
            BluetoothRadio.Pair("TS 1201", TpsAddress, tps);
            var profile = new InstrumentProfileTPS();
            profile.ComSettings.PortType = PortType.PORT_TYPE_BLUETOOTH;
            profile.ComSettings.BTAddress = TpsAddress;
            profile.TPSSettings.EDMMode = TPSEDMMode.Continuous;
            TPSInstrument instrument = new TPS_AlrinorGSIOnLine(Application.Context, profile);
            instrument.ConnectDevice(false);
            try
            {
                Assert.True(instrument.IsConnected);
                double ha, va;
                XDouble sd;
                Assert.False(instrument.ReadTPSData(true, false, 1, out ha, out va, out sd));
                Assert.False(instrument.CurrentHA.IsValue);
                Assert.Single(tps.Received, r => r == "GET/M/WI31/WI21/WI22");

                // In single-shot mode a reply that is no measurement ("?") is no measurement either.
                profile.TPSSettings.EDMMode = TPSEDMMode.Standard;
                Assert.False(instrument.ReadTPSData(true, false, 1, out ha, out va, out sd));
                Assert.False(instrument.CurrentHA.IsValue);
            }
            finally
            {
                instrument.DisconnectDevice();
                instrument.DisposeDevice(true);
            }
        }

        // Job 4: each driver reads angles in the unit it writes them in: the Sokkia SET sets its
        // horizontal angle in degrees, and the Trimble 5600 reads the gons it writes.
        [Fact]
        public void SokkiaSetAndTrimble5600_ReadAndWriteAnglesInOneUnit()
        {
            var sokkia = new ReplyingInstrument(request => request == "A" ? "0" : null);
            var trimble = new ReplyingInstrument(request => request == "RG" ? "0\r7=100.0000\r8=300.0000\r>" : ">");
            foreach (var (device, id) in new[] { (sokkia, 0), (trimble, 1) })
            {
                BluetoothRadio.Pair("TS " + id, TpsAddress, device);
                var profile = new InstrumentProfileTPS();
                profile.ComSettings.PortType = PortType.PORT_TYPE_BLUETOOTH;
                profile.ComSettings.BTAddress = TpsAddress;
                TPSInstrument instrument = id == 0 ? (TPSInstrument)new TPS_SokkiaSET(Application.Context, profile) : new TPS_Trimble5600(Application.Context, profile);
                instrument.ConnectDevice(false);
                try
                {
                    Assert.True(instrument.IsConnected);
                    if (id == 0)
                    {
                        Assert.True(instrument.SetHorizontalAngle(Math.PI / 2));
                        Assert.True(WaitFor(() => sokkia.Received.Contains("/Dc 90.0000"), 5000));
                        continue;
                    }
                    double ha, va;
                    XDouble sd;
                    Assert.True(instrument.ReadTPSData(false, false, 1, out ha, out va, out sd));
                    Assert.Equal(Math.PI / 2, ha, 9);
                    Assert.Equal(3 * Math.PI / 2, va, 9);
                }
                finally
                {
                    instrument.DisconnectDevice();
                    instrument.DisposeDevice(true);
                }
            }
        }

        // Job 4: the lock status changes into and out of LockedIn when no lock handler is attached.
        [Fact]
        public void TotalStation_LockStatus_ChangesWithoutLockHandlers()
        {
            TPSInstrument instrument = new TPS_ZalnoLixZipp20(Application.Context, new InstrumentProfileTPS());
            instrument.CurrentLockStatus = TPSLockStatus.LockedIn;
            instrument.CurrentLockStatus = TPSLockStatus.LockedOut;
            Assert.Equal(TPSLockStatus.LockedOut, instrument.CurrentLockStatus);
        }

        // Job 4: a Nikon reply whose horizontal angle does not parse is no measurement.
        [Fact]
        public void Nikon_UnparsableAngle_IsNoMeasurement()
        {
            var tps = new ReplyingInstrument(request => "HA=---------\r\nVA=100000000");
            BluetoothRadio.Pair("NPL 362", TpsAddress, tps);
            var profile = new InstrumentProfileTPS();
            profile.ComSettings.PortType = PortType.PORT_TYPE_BLUETOOTH;
            profile.ComSettings.BTAddress = TpsAddress;
            TPSInstrument instrument = new TPS_Nikkon(Application.Context, profile);
            instrument.ConnectDevice(false);
            try
            {
                Assert.True(instrument.IsConnected);
                double ha, va;
                XDouble sd;
                Assert.False(instrument.ReadTPSData(false, false, 1, out ha, out va, out sd));
                Assert.Equal(TPSMeasureResult.CommunicationError, instrument.CurrentStatus);
            }
            finally
            {
                instrument.DisconnectDevice();
                instrument.DisposeDevice(true);
            }
        }

        // Job 5: the instruments file (profiles, Bluetooth devices, providers, NTRIP servers) and XMLSettings.
        [Fact]
        public void ProfilesAndSettingsFiles_AreSavedAndReadBack()
        {
            string folder = Path.Combine(GNSSUtils.GetPersonalFolderPath(), ApplicationDocument.APP_DATA_SETTINGS);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Instruments.xml"),
                "<Profiles><Instruments /><MyBTDevices /><GSMProviders /><NTRIPServers /><NMEAOutput /></Profiles>");
            var profiles = new InstrumentsProfiles();

            var rover = new InstrumentProfileGPS(true) { Name = "Rover A", IDInstrument = 42, Current = true };
            rover.GPSSettings.CutOffAngle = 12;
            rover.RTKSettings.RTKDevice = RTKDevice.rtkGPRSExternal;
            rover.RTKSettings.CurrentMountpoint = "MOUNT1";
            rover.AntennaSettings.Height = 1.85;
            var basis = new InstrumentProfileGPS(false) { Name = "Base B", IDInstrument = 43 };
            profiles.SaveProfilesList(new List<InstrumentProfile> { rover, basis });

            var loaded = new List<InstrumentProfile>();
            Assert.Equal(0, new InstrumentsProfiles().LoadProfilesList(loaded));
            Assert.Equal(2, loaded.Count);
            var r = (InstrumentProfileGPS)loaded[0];
            Assert.Equal("Rover A", r.Name);
            Assert.Equal(42, r.IDInstrument);
            Assert.Equal(InstrumentType.itGPSRover, r.InstrumentType);
            Assert.Equal(12, r.GPSSettings.CutOffAngle);
            Assert.Equal(RTKDevice.rtkGPRSExternal, r.RTKSettings.RTKDevice);
            Assert.Equal("MOUNT1", r.RTKSettings.CurrentMountpoint);
            Assert.Equal(1.85, r.AntennaSettings.Height, 6);
            Assert.Equal(InstrumentType.itGPSBase, loaded[1].InstrumentType);
            Assert.False(loaded[1].Current);

            InstrumentsProfiles.SaveBTDevicesList(new ArrayList { new App.Gps.Settings.BTDevice { DeviceName = "Zenith40 1234567", MACAddress = ReceiverAddress, BTPIN = "1234", Paired = true } });
            var devices = new ArrayList();
            InstrumentsProfiles.LoadBTDevicesList(devices);
            var dev = (App.Gps.Settings.BTDevice)Assert.Single(devices);
            Assert.Equal(ReceiverAddress, dev.MACAddress);
            Assert.Equal("1234", dev.BTPIN);
            Assert.True(dev.Paired);

            InstrumentsProfiles.SaveProvidersList(new ArrayList { new GSMProvider { Name = "Net", APN = "internet", UserID = "u", Password = "p" } });
            var providers = new ArrayList();
            InstrumentsProfiles.LoadProvidersList(providers);
            Assert.Equal("internet", ((GSMProvider)Assert.Single(providers)).APN);

            InstrumentsProfiles.SaveNTRIPServersList(new ArrayList { new NTRIPServer { Name = "Caster", IP = "127.0.0.1", Port = "2101", UserID = "u", Password = "p", NetworkMode = NetworkMode.NTRIP } });
            var servers = new ArrayList();
            InstrumentsProfiles.LoadNTRIPServersList(servers);
            var server = (NTRIPServer)Assert.Single(servers);
            Assert.Equal("2101", server.Port);
            Assert.Equal(NetworkMode.NTRIP, server.NetworkMode);

            string settingsFile = Path.Combine(root, "Settings.xml");
            var settings = new XMLSettings(settingsFile);
            settings.LastBTAddress = ReceiverAddress;
            settings.AutoConnect = true;
            settings.LastConnection = PortType.PortBT;
            var again = new XMLSettings(settingsFile);
            Assert.Equal(ReceiverAddress, again.LastBTAddress);
            Assert.True(again.AutoConnect);
            Assert.Equal(PortType.BlueTooth, again.LastConnection);
            Assert.Equal(3, again.DigitsHeight); // never set: the default
        }

        // The antenna's pole type and the total station's micro-movement values survive a copy
        // through writeObject/readObject, as Intent extras are copied.
        [Fact]
        public void AntennaAndTotalStationSettings_KeepTheirValuesThroughSerialization()
        {
            var antenna = new GPSAntenna { Height = 1.8, PoleType = TPoleType.Prims360_GRZ122 };
            var antennaCopy = (GPSAntenna)Java.IO.Serialization.Copy(antenna);
            Assert.Equal(1.8, antennaCopy.Height, 6);
            Assert.Equal(TPoleType.Prims360_GRZ122, antennaCopy.PoleType);

            var tps = new TPSSettings { MicroMovementsDistance = 25, MicroMovementsShift = 0.05f };
            var tpsCopy = (TPSSettings)Java.IO.Serialization.Copy(tps);
            Assert.Equal(25f, tpsCopy.MicroMovementsDistance);
            Assert.Equal(0.05f, tpsCopy.MicroMovementsShift);
        }

        // A satellite's azimuth is named by its compass sector; south-west has its own name.
        [Fact]
        public void Satellite_AzimuthText_NamesTheSouthWestSector()
        {
            Assert.Equal("SW", Satellite.GetAzimuthText((float)(225 * Math.PI / 180), false));
            Assert.Equal("S", Satellite.GetAzimuthText((float)Math.PI, false));
        }

        // The base position and the NMEA simulation's coordinates read back on a phone
        // whose decimal separator is a comma.
        [Fact]
        public void BasePosition_IsReadBack_UnderADecimalCommaCulture()
        {
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                Assert.Equal("0,5", 0.5.ToString());
                string folder = Path.Combine(GNSSUtils.GetPersonalFolderPath(), ApplicationDocument.APP_DATA_SETTINGS);
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "Instruments.xml"), "<Profiles><Instruments /></Profiles>");
                var basis = new InstrumentProfileGPS(false) { Name = "Base", IDInstrument = InstrumentsProfiles.ID_GPS_NMEA_SIMULATION };
                basis.BaseGPSPosition = new GPSPosition(0.7934, 0.1604, 122.5);
                basis.GPSSettings.Latitude = 0.7934;
                basis.GPSSettings.Longitude = 0.1604;
                new InstrumentsProfiles().SaveProfilesList(new List<InstrumentProfile> { basis });

                var loaded = new List<InstrumentProfile>();
                new InstrumentsProfiles().LoadProfilesList(loaded);
                var b = (InstrumentProfileGPS)Assert.Single(loaded);
                Assert.Equal(new GPSPosition(0.7934, 0.1604, 122.5), b.BaseGPSPosition);
                Assert.Equal(new[] { 0.7934, 0.1604 }, new[] { b.GPSSettings.Latitude, b.GPSSettings.Longitude });
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        // Job 6: source table and corrections from a stand-in caster on 127.0.0.1; the receiver's
        // position goes to the caster and the corrections on to the receiver.
        [Fact]
        public void NtripClient_GetsSourceTableAndForwardsCorrectionsToTheReceiver()
        {
            using (var caster = new Caster("user", "secret"))
            {
                var profile = new InstrumentProfileGPS(true);
                profile.ComSettings.PortType = PortType.PortBT;
                profile.ComSettings.BTAddress = ReceiverAddress;
                profile.RTKSettings.RTKDevice = RTKDevice.rtkGPRSExternal;
                profile.RTKSettings.NTRIPServer.IP = "127.0.0.1";
                profile.RTKSettings.NTRIPServer.Port = caster.Port.ToString();
                profile.RTKSettings.NTRIPServer.UserID = "user";
                profile.RTKSettings.NTRIPServer.Password = "secret";
                profile.RTKSettings.CurrentMountpoint = "MOUNT1";

                var nmea = new GPS_Nmea_Extended(Application.Context, profile, new BubblePosition(), false);
                var mountpoints = new List<Mountpoint>();
                Assert.True(nmea.GetMountpointList(true, mountpoints, false));
                Mountpoint mp = Assert.Single(mountpoints);
                Assert.Equal("MOUNT1", mp.Name);
                Assert.Equal("RTCM 3.2", mp.DataFormat);
                Assert.Equal("GPS+GLO", mp.NavSystem);
                Assert.Equal("2", mp.Carrier);
                Assert.Equal("1", mp.Solution);

                var rx = new ZenithReceiver();
                rx.SetPosition(45.5, 11.25, 100, new[] { new ZenithSatellite { Prn = 5, Elevation = 40, Azimuth = 120, Snr = 44 } });
                BluetoothRadio.Pair("Zenith40 1234567", ReceiverAddress, rx);
                GPSReceiver receiver = new ZalnolixZenithReceiver(Application.Context, profile, GNSSModel.ZalnolixZenith40);
                receiver.ConnectDevice();
                try
                {
                    receiver.StartPolling(GPSPollingRequest.prStandard);
                    GPSPosition pos = new GPSPosition();
                    Assert.True(WaitFor(() => receiver.GPSData.GetPosition(out pos), 5000));
                    Assert.True(receiver.ConnectGPRS());
                    Assert.True(receiver.IsConnectedGPRS());
                    // The caster gets the receiver's last GGA; its corrections (D3 00 13 3E D0 00 03 8A,
                    // CR LF, 41) reach the receiver, which reads the part before CR LF as a line.
                    Assert.True(WaitFor(() => caster.Gga.Exists(l => l.StartsWith("$GPGGA,") && l.Contains(",4530.")), 5000));
                    string first = Encoding.Latin1.GetString(Caster.Corrections, 0, 8);
                    Assert.True(WaitFor(() => rx.ReceivedCommands.Contains(first), 5000));
                    receiver.DisconnectGPRS();
                    Assert.False(receiver.IsConnectedGPRS());
                }
                finally
                {
                    receiver.DisconnectDevice(false);
                    receiver.DisposeDevice(true);
                }

                var wrong = new NTRIPSocket("127.0.0.1", caster.Port, "user", "guess");
                Assert.False(wrong.Connect("MOUNT1", ""));
                Assert.StartsWith("HTTP/1.0 401", wrong.LastError);
            }
        }

        /// <summary>
        /// The app assembly as the device reads it, with one more asset the test makes.
        /// </summary>
        class AssetOverlay : System.Reflection.Assembly
        {
            readonly System.Reflection.Assembly app;
            readonly string name;
            readonly byte[] content;

            public AssetOverlay(System.Reflection.Assembly app, string name, string text)
            {
                this.app = app;
                this.name = "assets/" + name;
                content = Encoding.ASCII.GetBytes(text);
            }

            public override Stream GetManifestResourceStream(string resourceName)
            {
                return resourceName == name ? new MemoryStream(content) : app.GetManifestResourceStream(resourceName);
            }

            public override string[] GetManifestResourceNames()
            {
                var names = new List<string>(app.GetManifestResourceNames()) { name };
                return names.ToArray();
            }
        }

        /// <summary>
        /// A GeoCOM total station: answers the requests the drivers make with return code 0, one
        /// measurement of HA 1.2345, VA 1.5 rad and 250.000 m, and a random number for the
        /// authentication challenge.
        /// </summary>
        class GeoComInstrument : StandInDevice
        {
            readonly List<string> received = new List<string>();

            public List<string> Received { get { lock (received) return new List<string>(received); } }

            protected override void Serve(Link link)
            {
                ServeLines(link, request => Answer(link, request));
            }

            void Answer(Link link, string request)
            {
                lock (received) received.Add(request);
                if (!request.StartsWith("%R1Q,"))
                    return; // e.g. BEEP/2: no answer
                string rpc = request.Substring(5).Split(':')[0];
                string reply;
                if (rpc == "2108")
                    reply = "%R1P,0,0:0,1.2345,1.5,250.000";
                else if (rpc == "5105")
                    reply = "%R1P,0,0:0,12345";
                else if (rpc == "5034")
                    reply = "%R1P,0,0:0,3,0,1";
                else
                    reply = "%R1P,0,0:0";
                byte[] b = Encoding.ASCII.GetBytes(reply + "\r\n");
                link.DeviceOut.Write(b, 0, b.Length);
            }
        }

        /// <summary>
        /// An instrument that answers each CR-ended request, empty ones too, with the reply the
        /// test gives for it plus CR LF (none for null). It keeps the requests it is sent.
        /// </summary>
        class ReplyingInstrument : StandInDevice
        {
            readonly Func<string, string> reply;
            readonly List<string> received = new List<string>();

            public ReplyingInstrument(Func<string, string> reply) { this.reply = reply; }

            public List<string> Received { get { lock (received) return new List<string>(received); } }

            protected override void Serve(Link link)
            {
                ServeLines(link, request =>
                {
                    lock (received) received.Add(request);
                    string answer = reply(request);
                    if (answer == null)
                        return;
                    byte[] b = Encoding.ASCII.GetBytes(answer + "\r\n");
                    link.DeviceOut.Write(b, 0, b.Length);
                }, true);
            }
        }

        /// <summary>
        /// An NTRIP caster on 127.0.0.1: the source table for "/", the corrections for /MOUNT1 with
        /// the right Basic credentials, 401 otherwise. It keeps the GGA sentences it is sent.
        /// </summary>
        class Caster : IDisposable
        {
            public static readonly byte[] Corrections = { 0xD3, 0x00, 0x13, 0x3E, 0xD0, 0x00, 0x03, 0x8A, 0x0D, 0x0A, 0x41 };
            readonly TcpListener listener;
            readonly string auth;
            readonly List<string> gga = new List<string>();
            volatile bool stop;

            public Caster(string user, string password)
            {
                auth = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(user + ":" + password));
                listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                new Thread(Accept) { IsBackground = true }.Start();
            }

            public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

            public List<string> Gga { get { lock (gga) return new List<string>(gga); } }

            void Accept()
            {
                try
                {
                    while (!stop)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        new Thread(() => Serve(client)) { IsBackground = true }.Start();
                    }
                }
                catch (Exception) { }
            }

            void Serve(TcpClient client)
            {
                using (client)
                {
                    try
                    {
                        var reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                        var stream = client.GetStream();
                        string request = reader.ReadLine();
                        string header, authorization = null;
                        while (!string.IsNullOrEmpty(header = reader.ReadLine()))
                            if (header.StartsWith("Authorization: "))
                                authorization = header.Substring(15);
                        string path = request.Split(' ')[1];
                        if (path == "/")
                        {
                            Write(stream, "SOURCETABLE 200 OK\r\nContent-Type: text/plain\r\n\r\n" +
                                "STR;MOUNT1;Padova;RTCM 3.2;1004(1),1012(1);2;GPS+GLO;NET;ITA;45.50;11.25;1;1;gen;none;B;N;9600;\r\n" +
                                "CAS;127.0.0.1;2101;Test;none;0;ITA;45.50;11.25;\r\n" +
                                "ENDSOURCETABLE\r\n");
                            return;
                        }
                        if (path != "/MOUNT1" || authorization != auth)
                        {
                            Write(stream, "HTTP/1.0 401 Unauthorized\r\n\r\n");
                            return;
                        }
                        Write(stream, "ICY 200 OK\r\n");
                        stream.Write(Corrections, 0, Corrections.Length);
                        string line;
                        while (!stop && (line = reader.ReadLine()) != null)
                            lock (gga) gga.Add(line);
                    }
                    catch (Exception) { }
                }
            }

            static void Write(NetworkStream stream, string text)
            {
                byte[] b = Encoding.ASCII.GetBytes(text);
                stream.Write(b, 0, b.Length);
            }

            public void Dispose()
            {
                stop = true;
                listener.Stop();
            }
        }
    }
}
