using System;
using System.IO;
using System.Linq;
using Phone;
using Xunit;
using Zenith_Manager_Android;
using Zenith_Manager_Android.License;

namespace Zenith.Tests
{
    /// <summary>
    /// The phone plays one device per process (the Android stand-in's host is static): the tests
    /// that drive the app through it run one after the other.
    /// </summary>
    [CollectionDefinition("Phone", DisableParallelization = true)]
    public class PhoneCollection
    {
    }

    // The start, from the manifest's launcher through the licence to the main screen.
    [Collection("Phone")]
    public class AppStartTests
    {
        // Hidden strings read as "#" + index in hex: the tab titles 6039, 6048 and 4696 (the phone
        // is held in portrait), the drawer's Connect 5230, Connect QR 5263, Tools 5318 (raw data 5333, static survey
        // 5350, NMEA output 5377, antenna 5400, firmware 5423), About header 5454, Settings 4531,
        // About 5465 and Exit 5476; the survey tab's buttons 6564, 6583, 6592 and the
        // not-connected toast 51121.
        [Fact]
        public void Start_AcceptingTheLicence_ShowsTheMainScreen_AndTheNextStartGoesStraightThere()
        {
            string root = Path.Combine(Path.GetTempPath(), "zenith-start-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (PhoneDriver phone = new PhoneDriver(root))
                {
                    phone.Start();
                    Assert.IsType<EndUserLicense>(phone.Top);
                    Assert.True(phone.Tap("bottombar:1"));

                    Assert.IsType<MainActivity>(phone.Top);
                    string screen = phone.Screen();
                    Assert.Contains("txt_pageTitle (TextView): Zenith30 Assistant", screen);
                    Assert.Contains("tabs: [#001797] | #0017A0 | #001258", screen);
                    foreach (string shown in new[] { "#00146E", "#00148F", "#0014C6", "#00154E", "#0011B3", "#001559", "#001564Zenith30 Assistant" })
                        Assert.Contains("- " + shown + Environment.NewLine, screen);
                    foreach (string hidden in new[] { "#0014D5", "#0014E6", "#001501", "#001518", "#00152F" })
                        Assert.DoesNotContain("- " + hidden, screen);
                    Assert.Single(Directory.GetFiles(root, "Settings.xml", SearchOption.AllDirectories));
                    Assert.Single(Directory.GetFiles(root, "MyInstruments.xml", SearchOption.AllDirectories));

                    Assert.True(phone.Tap("#0017A0"));
                    screen = phone.Screen();
                    Assert.Contains("tabs: #001797 | [#0017A0] | #001258", screen);
                    Assert.Contains("#0019A4", screen);
                    Assert.Contains("#0019B7", screen);
                    Assert.Contains("#0019C0", screen);

                    Assert.True(phone.Tap("bottombar:0"));
                    Assert.Contains("#00C7B1", phone.TakeToasts());
                    Assert.Empty(phone.Crashes);
                }

                using (PhoneDriver phone = new PhoneDriver(root))
                {
                    phone.Start();
                    Assert.IsType<MainActivity>(phone.Top);
                }
            }
            finally
            {
                try { Directory.Delete(root, true); } catch { }
            }
        }

        [Fact]
        public void RefusingTheLicence_ClosesTheApp_AndTheNextStartAsksAgain()
        {
            string root = Path.Combine(Path.GetTempPath(), "zenith-refuse-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (PhoneDriver phone = new PhoneDriver(root))
                {
                    phone.Start();
                    Assert.True(phone.Tap("bottombar:0"));
                    Assert.Null(phone.Top);
                    Assert.Empty(Directory.GetFiles(root, "Settings.xml", SearchOption.AllDirectories));
                }

                using (PhoneDriver phone = new PhoneDriver(root))
                {
                    phone.Start();
                    Assert.IsType<EndUserLicense>(phone.Top);
                }
            }
            finally
            {
                try { Directory.Delete(root, true); } catch { }
            }
        }
    }
}
