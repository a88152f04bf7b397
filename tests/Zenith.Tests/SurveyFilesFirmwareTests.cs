using System;
using System.IO;
using System.Linq;
using System.Threading;
using Phone;
using Xunit;
using Zenith_Manager_Android;
using Zenith_Manager_Android.Activities;
using Zenith_Manager_Android.GPS;

namespace Zenith.Tests
{
    // The static survey, the receiver's raw data files and the firmware update, from the
    // drawer's Tools (licence accepted, the paired receiver connected). Hidden strings read as "#" +
    // index in hex: the drawer's raw data 5333, static survey 5350 and firmware 5423 entries; the
    // base refusal 5489, 5564, 5631; the no SD card toast 51212. The receiver's answers are written
    // as its driver parses them.
    [Collection("Phone")]
    public class SurveyFilesFirmwareTests : IDisposable
    {
        private const string RAW_DATA = "#0014D5";
        private const string STATIC_SURVEY = "#0014E6";
        private const string FIRMWARE = "#00152F";

        private static string Tag(TLngTags tag)
        {
            return Zenith_Manager_Android.GPS.Utils.GetPlatformLanguageTag(tag);
        }

        private static string RawDataFolder(PhoneDriver phone)
        {
            return Path.Combine(phone.DeviceRoot, "sdcard", MainActivity.APPLICATION_NAME, "RawData");
        }

        private string root;

        public void Dispose()
        {
            if (root != null && Directory.Exists(root))
                Directory.Delete(root, true);
        }

        /// <summary>
        /// Accepts the licence and connects the paired receiver (serial 3000001) from the drawer,
        /// through the scan and the saved receivers list.
        /// </summary>
        private PhoneDriver StartConnected()
        {
            root = Path.Combine(Path.GetTempPath(), "zenith-tools-" + Guid.NewGuid().ToString("N"));
            PhoneDriver phone = new PhoneDriver(root);
            phone.Start();
            Assert.True(phone.Tap("bottombar:1"));
            Assert.True(phone.Tap("#00146E"));
            phone.Wait(1);
            Assert.True(phone.Tap(PhoneDriver.RECEIVER_NAME));
            Assert.True(phone.Tap(PhoneDriver.RECEIVER_NAME));
            phone.Wait(2);
            Assert.True(MainActivity.AppActivity.ZenithReceiver.IsConnected);
            phone.TakeToasts();
            return phone;
        }

        [Fact]
        public void StaticSurvey_HeightFromTheSlantThenTyped_LogsOnTheReceiver_KeepsTheResumeFile_AndStops()
        {
            using (PhoneDriver phone = StartConnected())
            {
                // A rover (its mode holds the rover tag) that does not answer its antenna height, not
                // logging, card 25 % used.
                phone.Receiver.SetReply(App.Gps.Settings.ResourceStrings.ReadPrefixedString(26121), "!OK,MODE," + App.Gps.Settings.ResourceStrings.ReadPrefixedString(26154));
                phone.Receiver.SetReply(Tag(TLngTags.lngQueryLog), "!OK,!LOG," + Tag(TLngTags.lngZero));
                phone.Receiver.SetReply(Tag(TLngTags.lngMedia), "!OK,!MEDIA,16,1000000,250000");
                Assert.True(phone.Tap(STATIC_SURVEY));
                Assert.IsType<StaticSurveyData>(phone.Top);
                // 1000000 - 250000 KB free.
                Assert.Contains("732.42 MB", phone.Screen());

                // Slant 0.39 m to the rim of a 0.15 m radius antenna: 0.36 m high (5-12-13).
                Assert.True(phone.TapEditButton("tvHeight"));
                Assert.IsType<CalcHeightGPSBase>(phone.Top);
                Assert.True(phone.Type("peLSD", "0.39"));
                Assert.Contains("0.360m", phone.Screen());
                Assert.True(phone.Tap("bottombar:1"));
                Assert.IsType<StaticSurveyData>(phone.Top);
                Assert.Contains("0.360m", phone.Screen());
                Assert.True(phone.Type("tvLogFile", "SITE_A"));
                // Then 1.8 m typed: sent once on Start, with the logging rate (1 Hz) and the file's stream start.
                Assert.True(phone.Type("tvHeight", "1.8"));

                Assert.True(phone.Tap("bottombar:2"));
                Assert.IsType<StaticSurveyWork>(phone.Top);
                phone.Wait(1);
                Assert.True(phone.Tap("bottombar:2"));
                phone.Wait(3);
                string screen = phone.Screen();
                Assert.Contains("3:Content_Title_Abort_Log", screen);
                // 45.4642 N 9.19 E: 45 deg 27.852', 9 deg 11.4'; the four GPS satellites in use.
                Assert.Contains("N 45°27'51.1200\"", screen);
                Assert.Contains("E 9°11'24.0000\"", screen);
                int gps = screen.IndexOf("plRecepGPS");
                Assert.Contains("(IntegerEdit): 4", screen.Substring(gps, screen.IndexOf("plRecepGlonass") - gps));
                Assert.Contains(Tag(TLngTags.lngPntLogStart), phone.Receiver.ReceivedCommands);
                Assert.Single(phone.Receiver.ReceivedCommands, c => c.StartsWith(App.Gps.Settings.ResourceStrings.ReadPrefixedString(21293) +
                    1.8.ToString(App.Gps.Settings.ResourceStrings.ReadPrefixedString(2140), MIRITIA.Core.StringConverter.nfs.nfi)));
                Assert.Contains(Tag(TLngTags.lngLoggingRate) + "1", phone.Receiver.ReceivedCommands);
                Assert.Contains(Tag(TLngTags.lngStreamStart) + "SITE_A", phone.Receiver.ReceivedCommands);
                string stat = Path.Combine(RawDataFolder(phone), MainActivity.LOG_STATIC_PARAMS + "3000001.stat");
                string[] lines = File.ReadAllLines(stat);
                Assert.Equal(4, lines.Length);
                Assert.Equal("FicheroLog=SITE_A", lines[0]);
                // One minute of occupation, in seconds.
                Assert.Equal("OccupationTime=60", lines[3]);

                Assert.True(phone.Tap("bottombar:3"));
                Assert.True(phone.Tap("Yes"));
                phone.Wait(3);
                Assert.Contains(phone.Receiver.ReceivedCommands, c => c.StartsWith(Tag(TLngTags.lngPntLogEnd) + "SITE_A"));
                Assert.Contains(Tag(TLngTags.lngStreamStopRinex) + "SITE_A" + Tag(TLngTags.lngStreamStopRinex2), phone.Receiver.ReceivedCommands);
                Assert.False(File.Exists(stat));
                Assert.Contains("2:Content_Title_Start_Log", phone.Screen());
                Assert.Empty(phone.Crashes);
            }
        }

        [Fact]
        public void StaticSurvey_ARunningSurvey_IsTakenUpFromItsResumeFile()
        {
            using (PhoneDriver phone = StartConnected())
            {
                // The receiver logs (field 2 of its log state not zero), started 20 s ago for 60 s.
                phone.Receiver.SetReply(App.Gps.Settings.ResourceStrings.ReadPrefixedString(26121), "!OK,MODE," + App.Gps.Settings.ResourceStrings.ReadPrefixedString(26154));
                phone.Receiver.SetReply(Tag(TLngTags.lngQueryLog), "!OK,!LOG," + Tag(TLngTags.lngOne));
                Directory.CreateDirectory(RawDataFolder(phone));
                File.WriteAllLines(Path.Combine(RawDataFolder(phone), MainActivity.LOG_STATIC_PARAMS + "3000001.stat"), new[]
                {
                    "FicheroLog=SITE_B", "ParamsLog=", "StartTime=" + DateTime.Now.AddSeconds(-20).Ticks, "OccupationTime=60"
                });
                Assert.True(phone.Tap(STATIC_SURVEY));
                phone.Wait(2);
                Assert.IsType<StaticSurveyWork>(phone.Top);
                Assert.True(MainActivity.AppActivity.ZenithReceiver.IsPointLogging);
                Assert.InRange(MainActivity.AppActivity.ZenithReceiver.LoggingTimeSeconds(), 20, 40);
                Assert.Contains("3:Content_Title_Abort_Log", phone.Screen());

                // Its Stop ends the stream of the file the resume file names, as an uninterrupted survey's does
                // (the point log ends with the height the receiver reports).
                phone.Receiver.SetReply(Tag(TLngTags.lngQueryAntennaHeight), "!OK," + Tag(TLngTags.lngQueryAntennaHeight) + ",2.000");
                Assert.True(phone.Tap("bottombar:3"));
                Assert.True(phone.Tap("Yes"));
                Assert.True(SpinWait.SpinUntil(() => phone.Receiver.ReceivedCommands.Contains(
                    Tag(TLngTags.lngStreamStopRinex) + "SITE_B" + Tag(TLngTags.lngStreamStopRinex2)), 60000));
                Assert.Empty(phone.Crashes);
            }
        }

        [Fact]
        public void StaticSurvey_OnAReceiverSetAsBase_IsRefused()
        {
            using (PhoneDriver phone = StartConnected())
            {
                phone.Receiver.SetReply(App.Gps.Settings.ResourceStrings.ReadPrefixedString(26121), "!OK,MODE,BASE");
                Assert.True(phone.Tap(STATIC_SURVEY));
                Assert.IsType<MainActivity>(phone.Top);
                Assert.Contains("#001571", phone.Screen());
            }
        }

        [Fact]
        public void StaticSurvey_WithTwoPercentOfTheCardFree_DoesNotStart()
        {
            using (PhoneDriver phone = StartConnected())
            {
                phone.Receiver.SetReply(App.Gps.Settings.ResourceStrings.ReadPrefixedString(26121), "!OK,MODE," + App.Gps.Settings.ResourceStrings.ReadPrefixedString(26154));
                phone.Receiver.SetReply(Tag(TLngTags.lngQueryLog), "!OK,!LOG," + Tag(TLngTags.lngZero));
                phone.Receiver.SetReply(Tag(TLngTags.lngMedia), "!OK,!MEDIA,16,1000,980");
                Assert.True(phone.Tap(STATIC_SURVEY));
                phone.Wait(1);
                Assert.True(phone.Tap("bottombar:2"));
                Assert.IsType<StaticSurveyData>(phone.Top);
                Assert.Contains("asMessage6524", phone.Screen());
            }
        }

        [Fact]
        public void RawData_ListsTheReceiversFiles_DownloadsOne_AndDeletesOne()
        {
            using (PhoneDriver phone = StartConnected())
            {
                string comma = Tag(TLngTags.lngComma);
                string data = Tag(TLngTags.lngContDataType);
                // One group (its flag 1 ends the list) of two files: name, size, date, time each.
                phone.Receiver.SetReply(Tag(TLngTags.lngPttList) + data + comma + Tag(TLngTags.lngZero),
                    "!OK,!LIST," + Tag(TLngTags.lngOne) + ",2,1,A0410001.DAT,5,04102026,071500,2,B0410002.DAT,4096,05102026,160000");
                // One chunk of 5 bytes, after its count and the comma the driver looks for.
                phone.Receiver.SetReply(Tag(TLngTags.lngPttGet) + data + comma + "A0410001.DAT" + comma + "1800" + Tag(TLngTags.lngTransferType),
                    "!OK,!GET,1,1,1,1,5,5" + comma + "GNSS!");
                Assert.True(phone.Tap(RAW_DATA));
                phone.Wait(1);
                string screen = phone.Screen();
                Assert.Contains("textViewListRowTitle (TextView): A0410001", screen);
                Assert.Contains("textViewListRowDate (TextView): 05/10 16:00:00", screen);

                // A longer file of the same name from an earlier download is replaced whole.
                Directory.CreateDirectory(RawDataFolder(phone));
                File.WriteAllText(Path.Combine(RawDataFolder(phone), "A0410001.DAT"), "AN OLDER, LONGER FILE");
                // Options, then the entry that shows the save-to-device button.
                Assert.True(phone.Tap("bottombar:1"));
                Assert.True(phone.Tap("MenuDeleteMulti"));
                Assert.True(phone.Tap("A0410001"));
                Assert.True(phone.Tap("bottombar:3"));
                Assert.True(phone.Tap("Yes"));
                phone.Wait(1);
                Assert.Equal("GNSS!", File.ReadAllText(Path.Combine(RawDataFolder(phone), "A0410001.DAT")));
                Assert.True(phone.Tap("OK"));

                // Options, then multi-delete.
                Assert.True(phone.Tap("bottombar:1"));
                Assert.True(phone.Tap("MenuSort"));
                Assert.True(phone.Tap("B0410002"));
                Assert.True(phone.Tap("bottombar:2"));
                Assert.True(phone.Tap("Yes"));
                Assert.Contains(Tag(TLngTags.lngPttDelete) + data + Tag(TLngTags.lngRIName) + "B0410002.DAT", phone.Receiver.ReceivedCommands);
                screen = phone.Screen();
                Assert.DoesNotContain("B0410002", screen);
                Assert.Contains("A0410001", screen);
                Assert.Empty(phone.Crashes);
            }
        }

        [Fact]
        public void Firmware_NeedsAnSDCard_ListsTheFiles_RefusesALowBattery_UploadsAndReconnects()
        {
            using (PhoneDriver phone = StartConnected())
            {
                phone.Receiver.SetReply(Tag(TLngTags.lngMedia), "!OK,!MEDIA,0");
                Assert.True(phone.Tap(FIRMWARE));
                Assert.Contains("#00C80C", phone.TakeToasts());
                Assert.IsType<MainActivity>(phone.Top);

                phone.Receiver.SetReply(Tag(TLngTags.lngMedia), "!OK,!MEDIA,16,1000000,250000");
                phone.Receiver.SetReply(Tag(TLngTags.lngFirmwareList), "!OK,!FW,1,Z30_3_0.zip,2097152,02112026,143000");
                phone.Receiver.SetReply(Tag(TLngTags.lngQueryBattery), "!OK,!BAT,29");
                Assert.True(phone.Tap(FIRMWARE));
                Assert.IsType<UpdateFirmware>(phone.Top);
                phone.Wait(1);
                string screen = phone.Screen();
                Assert.Contains("firmware_file_name (TextView): Z30_3_0", screen);
                Assert.Contains("firmware_file_size (TextView): 2.0 MB", screen);
                Assert.Contains(new DateTime(2026, 11, 2, 14, 30, 0).ToString(), screen);

                Assert.True(phone.Tap("Z30_3_0"));
                Assert.Contains("LOW_BATTERY_CHARGE", phone.Screen());
                Assert.True(phone.Tap("OK"));

                phone.Receiver.SetReply(Tag(TLngTags.lngQueryBattery), "!OK,!BAT,30");
                Assert.True(phone.Tap("Z30_3_0"));
                Assert.True(phone.Tap("OK"));
                Assert.True(phone.Tap("Yes"));
                Assert.True(phone.Tap("OK"));
                phone.Wait(3);
                Assert.Contains(Tag(TLngTags.lngFirmwareUpload) + "Z30_3_0.zip", phone.Receiver.ReceivedCommands);
                // The outcome stays on screen until it is closed.
                Assert.True(SpinWait.SpinUntil(() => phone.Screen().Contains("UPLOADING_FIRMWARE_COMPLETE"), 60000));
                Assert.True(phone.Tap("OK"));
                Assert.IsType<MainActivity>(phone.Top);
                // Back on the main screen the app connects again: a second identity query.
                Assert.Equal(2, phone.Receiver.ReceivedCommands.Count(c => c == Tag(TLngTags.lngQueryReceiverInfo)));
                Assert.True(MainActivity.AppActivity.ZenithReceiver.IsConnected);
                Assert.Empty(phone.Crashes);
            }
        }
    }
}
