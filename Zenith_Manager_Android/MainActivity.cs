/*
 * Main screen of an Android app that connects over Bluetooth to a GPS/GNSS receiver, shows its
 * status, settings and log in three swipeable tabs, and starts configuration tasks through child
 * activities. A connection goes through DoConnectWithZenith or ConnectWithLastReceiver into
 * ConnectBT, which saves the address and model in the XML settings and hooks the receiver events.
 * The connected event then leads to ReadReceiverInfo, whose completion starts the NMEA file, reads
 * the battery and starts polling. A System.Timers.Timer, switched only by SetPollingAndTimer,
 * refreshes the log tab on every tick and, less often, the battery icon and the GPRS button. Child
 * activities are started with request codes and answered in OnActivityResult, where the
 * wasConnected and profileChanged flags decide whether polling resumes or OnResume reapplies the
 * profile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Timers;

using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Views;

using MenuItem = Android.Views.IMenuItem;

using MIRITIA.BarCode;
using MIRITIA.Communication;
using MIRITIA.Components.UI;
using MIRITIA.Core;
using MIRITIA.CoreAndroid;
using App.Gps.Settings;
using Zenith_Manager_Android.Activities;
using Zenith_Manager_Android.Components;
using Zenith_Manager_Android.Configuration;
using Zenith_Manager_Android.GPS;
using Zenith_Manager_Android.Instruments;
using Zenith_Manager_Android.Utils;
using Zenith_manager_Android.Profile;
using Settings = Zenith_Manager_Android.Activities.Settings;
using MIRITIA.Instruments.GPS;
using MIRITIA.Topo.GPS;


namespace Zenith_Manager_Android
{
    /// <summary>
    /// Registers the activity with Android. OnCreate publishes the instance in AppActivity, and
    /// user actions arrive through the bottom bar (ToolBar.IOnBarListener), the navigation drawer,
    /// the battery action button and the results of child activities.
    /// </summary>
    [Activity(Label = "Zenith_Manager_Android")]
    public class MainActivity : AdvBaseActivity, ToolBar.IOnBarListener
    {
        #region Static var
        /// <summary>
        /// Set in OnCreate to the most recently created instance, so static code can reach the
        /// receiver, the settings and the battery level through it; it stays null until the first
        /// OnCreate.
        /// </summary>
        public static MainActivity AppActivity;
        public static string APPLICATION_NAME = "Zenith30 Assistant";
        /// <summary>
        /// Compared with the version saved in shared preferences by IsNewVersion. It must stay
        /// parseable by System.Version, because the Version constructor there throws on a malformed
        /// string.
        /// </summary>
        public static string APPLICATION_VERSION = "1.2.9.8";
        public const string LOG_STATIC_PARAMS = "StaticParams_";
        #endregion

        #region Constants
        /// <summary>
        /// Item ids for the navigation drawer, matched in MyNavigationItemClicked; they must stay
        /// distinct from each other and from MenuReceiverBattery.
        /// </summary>
        private const short MenuConnect = 1;
        private const short MenuConnectQR = 2;
        private const short MenuSettings = 3;
        private const short MenuRawData = 4;
        private const short MenuStaticSurvey = 5;
        private const short MenuNMEAOutput = 6;
        private const short MenuAntenna = 7;
        private const short MenuUpdateFirmware = 8;
        private const short MenuAbout = 9;
        private const short MenuExit = 10;

        /// <summary>
        /// Positions of the three fragments, in the order InitTabsControls adds them to the pager
        /// adapter.
        /// </summary>
        private const short TABCONTROL_INFORMATION_INDEX = 0;
        private const short TABCONTROL_SURVEY_INDEX = 1;
        private const short TABCONTROL_CONFIG_INDEX = 2;

        /// <summary>
        /// Bottom bar positions. Their meaning depends on the selected tab, so the same number
        /// names different buttons on different tabs, and OnBarItemClicked switches on the tab
        /// first and only then on the position.
        /// </summary>
        private const short BUTTON_EXPORT_INFO = 0;
        private const short BUTTON_NEW_PROFILE = 0;
        private const short BUTTON_LOAD_PROFILE = 1;
        private const short BUTTON_SAVE_PROFILE = 2;
        private const short BUTTON_ANTENNA_HEIGHT = 0;
        private const short BUTTON_GPRS = 1;

        /// <summary>
        /// Timer period in milliseconds. The two counts below are in ticks of this timer: 450 × 200
        /// ms = 90 s between battery reads and 150 × 200 ms = 30 s between GPRS status reads, plus
        /// the time each tick takes, because OnTimedEvent restarts the timer only after its work.
        /// </summary>
        private const int TIMER_POLLING_INTERVAL = 200;
        private const int BATTERY_LEVEL_INTERVAL = 450;
        private const int GPRS_STATUS_INTERVAL = 150;

        /// <summary>
        /// Request codes passed to StartActivityForResult and dispatched in OnActivityResult; each
        /// must be unique.
        /// </summary>
        private const int REQUEST_SETTINGS = 1;
        private const int REQUEST_RAWDATA = 2;
        /// <summary>
        /// Public, unlike the other codes; OnActivityResult answers it by connecting to the first
        /// device in BTManagerActivity.SelectedDevice.
        /// </summary>
        public const int REQUEST_BTMANAGER = 3;
        private const int REQUEST_NMEAOUTPUT = 4;
        private const int REQUEST_STATICSURVEY = 5;
        private const int REQUEST_ANTENNAMANAGEMENT = 6;
        private const int REQUEST_LICENSE = 7;
        private const int REQUEST_ANTENNAHEIGHT = 8;
        private const int REQUEST_PROFILES = 9;
        private const int REQUEST_NEWPROFILE = 10;
        private const int REQUEST_FIRMWARE = 11;

        /// <summary>
        /// Id of the battery action button, outside the 1–10 range of the drawer ids, so
        /// OnActionButtonClick cannot mistake a drawer item for it.
        /// </summary>
        private const int MenuReceiverBattery = 100;
        #endregion

        #region Private var

        /// <summary>
        /// Load and save helper for the profile list, created together with _xmlSettingsFile by
        /// GNSSUtils.CreateXMLFilesForProfilesAndSettings; it stays null until the license is
        /// accepted and that call has run.
        /// </summary>
        private InstrumentsProfiles InstrumentsProfilesFile;
        /// <summary>
        /// In-memory profile list. OnActivityResult edits it and writes the whole list back through
        /// InstrumentsProfilesFile.SaveProfilesList.
        /// </summary>
        private List<InstrumentProfile> _instrumentProfiles;
        private XMLSettings _xmlSettingsFile;
        /// <summary>
        /// The receiver, or null before the first connection. GNSSUtils.ConnectByBT takes it by ref
        /// and may replace it; after a disconnect the object remains, so most checks test
        /// IsConnected as well as null.
        /// </summary>
        private GPSReceiver _zenithReceiver;
        /// <summary>
        /// Raises OnTimedEvent on a thread-pool thread. timerPollingActive mirrors its intended
        /// Enabled state, so the handler knows whether to restart it after a tick.
        /// </summary>
        private System.Timers.Timer TimerPolling;
        private bool timerPollingActive;
        /// <summary>
        /// gpsName, zenithType and showDeviceList carry DoConnectWithZenith's arguments to
        /// DoConnectWithZenith_Proc, which the task calls without them.
        /// </summary>
        private string gpsName;
        private GNSSModel zenithType;
        private bool showDeviceList;
        private string _zenithName;

        /// <summary>
        /// When false, the next DoConnectWithZenith runs without the waiting dialog;
        /// DoConnectWithZenith sets it back to true after each call, so the setting lasts for one
        /// connection.
        /// </summary>
        private bool showConnectingDialog;
        /// <summary>
        /// Set when a connection starts from a QR code or from a picked device marked FromQRCode.
        /// After the receiver info is read, the address and qrDeviceName are added to the Bluetooth
        /// list and the flag is cleared.
        /// </summary>
        private bool selectedFromQR;
        private string qrDeviceName;
        /// <summary>
        /// True only until the first OnResume, which runs the license check, the file creation and
        /// the optional auto-connect once.
        /// </summary>
        private bool doFirstStatistics;
        /// <summary>
        /// Connection state captured before opening the Settings, raw data, static survey or
        /// antenna screens, so OnActivityResult restarts polling only if the receiver was connected
        /// when the screen opened.
        /// </summary>
        private bool wasConnected;
        /// <summary>
        /// Set when a profile comes back from the profile screen. OnResume consumes it by calling
        /// ApplyProfile instead of only resuming polling.
        /// </summary>
        private bool profileChanged;
        private TabPageAdapter tabPagerAdapter;
        private TabLayout tabLayout;
        /// <summary>
        /// Timer tick counters for the battery and GPRS reads; ReadReceiverInfo_Complete resets
        /// both when a connection is made.
        /// </summary>
        private int BatteryLevelCounter;
        private int pollingGPRSCounter;
        /// <summary>
        /// Last battery percentage read, or null when none has been read or the last read failed.
        /// While it is null, timed battery reads also stop receiver polling.
        /// </summary>
        private int? ZenithReceiverBatteryLevel;
        /// <summary>
        /// Cached antenna height shown on the config tab button and used as the starting value of
        /// the height editor.
        /// </summary>
        private double? lastAntennaHeight;
        public bool ErrorReadingRadioChannels
        {
            get
            {
                return errorReadingRadioChannels;
            }
        }
        /// <summary>
        /// Filled through the out parameter of ReadReceiverConfiguration on each configuration
        /// read.
        /// </summary>
        private bool errorReadingRadioChannels;

        private ActionMenuItem miConnect;
        private ActionMenuItem miConnectQR;
        private ActionMenuItem miRawData;
        private ActionMenuItem miStaticSurvey;
        private ActionMenuItem miNMEAOutput;
        private ActionMenuItem miAntenna;
        private ActionMenuItem miUpdateFirmware;
        private ActionMenuItem miSettings;

        /// <summary>
        /// Editors created on first use by EditAntennaHeight and AskNewProfileName and reused. The
        /// keyboard dialog edits them in place, and OnActivityResult reads their values back.
        /// </summary>
        private DistanceEdit DistanceHeight;
        private TextEdit TxbxProfileName;

        private GpsStatusFragment gpsStatusFragment;
        private GpsSettingsFragment gpsSettingsFragment;
        private LogFragment logFragment;
        private AdvanceViewPager viewPager;

        #endregion

        public XMLSettings XMLSettingsFile
        {
            get
            {
                return _xmlSettingsFile;
            }
        }
        public int? ReceiverBatteryLevel
        {
            get
            {
                return ZenithReceiverBatteryLevel;
            }
        }
        public List<InstrumentProfile> instrumentProfiles
        {
            get
            {
                return _instrumentProfiles;
            }

            set
            {
                _instrumentProfiles = value;
            }
        }
        public GPSReceiver ZenithReceiver
        {
            get
            {
                return _zenithReceiver;
            }
        }

        /// <summary>
        /// Progress callback of the running ApplyProfile task; OnGPSProgress forwards receiver
        /// progress only while it is set.
        /// </summary>
        private ProgressDialogTaskUpdateProgressProc UpdateGPSProgressProc;
        
        #region Activity Events

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // From API 19, an instance that is not the root of its task finishes itself. The rest
            // of OnCreate still runs, because Finish only asks for the activity to close.
            if ((int) Android.OS.Build.VERSION.SdkInt >= 19) 
            {
                if (!IsTaskRoot)
                {
                    Finish();  
                }
            }
            
            SetThemesAndStyles();
            AppActivity = this;
            MIRITIA.Components.UI.SwitchButton.UseRoundImage = false;

            SetContentView(Resource.Layout.CombinedLayout);

            BottomBar.RegisterBarListener(this);

            // Starts with no receiver state or editors; SetActivity and OnResume build on these
            // values.
            UpdateGPSProgressProc = null;
            _zenithName = "";
            DistanceHeight = null;
            TxbxProfileName = null;

            errorReadingRadioChannels = false;

            // Stores the current version as soon as a newer build starts. After this write
            // IsNewVersion returns false, so the later GetEndUserLicense call in OnResume depends
            // only on the stored acceptance flag.
            if (IsNewVersion(this))
            {
                Android.Content.ISharedPreferences Pref = GetSharedPreferences("Zenith30Assistant", FileCreationMode.Private);
                ISharedPreferencesEditor PrefEdit = Pref.Edit();
                PrefEdit.PutString("appVersion", APPLICATION_VERSION);
                PrefEdit.Commit();
            }
                         

            // Installs a VM policy built with no detections, replacing any policy already set for
            // the process.
            StrictMode.VmPolicy.Builder builder = new StrictMode.VmPolicy.Builder();           
            StrictMode.SetVmPolicy(builder.Build());

            showConnectingDialog = true;
            selectedFromQR = false;
            doFirstStatistics = true;
            wasConnected = false;
            profileChanged = false;

            // The timer is created disabled. Only SetPollingAndTimer enables it, and only while a
            // receiver is connected.
            TimerPolling = new System.Timers.Timer();
            TimerPolling.Interval = TIMER_POLLING_INTERVAL;
            TimerPolling.Elapsed += new ElapsedEventHandler(OnTimedEvent);

            _zenithReceiver = null;

            _instrumentProfiles = new List<InstrumentProfile>();
        }
        protected override void SetActivity()
        {
            base.SetActivity();


            // Asks Android to switch Bluetooth on when the device has an adapter; Enable returns
            // without waiting for the adapter to be on.
            if (BluetoothAdapter.DefaultAdapter != null)
                BluetoothAdapter.DefaultAdapter.Enable();

            MenuButtonType = ActivityMenuButtonType.Menu;
            Title = APPLICATION_NAME;

            // The battery button is added before the action bar is built and then hidden;
            // ReadReceiverInfo_Proc shows it once a receiver is connected.
            ActionMenus.Add(new ActionMenuItem(Resource.Drawable.Status_Battery_0, "", MenuReceiverBattery, ActionMenuItemType.Button, (int)ShowAsAction.IfRoom, 1));
            ActionButtonBarCreateManually();
            SetActionButtonVisibility(MenuReceiverBattery, false);
            InitTabsControls();

            SetNavigationHeader(Resource.Drawable.ImageSplash, APPLICATION_NAME, "V"+ APPLICATION_VERSION, "");
            SetNavigationView();

            // Hides the drawer items that need a receiver. With false, SetReceiverConnected never
            // reads _zenithReceiver, so it works with the null receiver at this point.
            SetReceiverConnected(false);
        }
        private void InitTabsControls()
        {
            gpsStatusFragment = new GpsStatusFragment(this);
            gpsSettingsFragment = new GpsSettingsFragment(this);
            logFragment = new LogFragment(this);

            tabPagerAdapter = new TabPageAdapter(this.SupportFragmentManager);
            tabPagerAdapter.AddFragment(gpsStatusFragment, ResourceStrings.ReadPrefixedString(4646));
            tabPagerAdapter.AddFragment(gpsSettingsFragment, ResourceStrings.ReadPrefixedString(4669));
            tabPagerAdapter.AddFragment(logFragment, ResourceStrings.ReadPrefixedString(4696));

            viewPager = FindViewById<AdvanceViewPager>(Resource.Id.vpTabControl);
            viewPager.Adapter = tabPagerAdapter;
            // Keeps all three fragments alive, so switching tabs does not recreate them and the
            // items they loaded stay in place.
            viewPager.OffscreenPageLimit = 3;
            viewPager.PagerEnabled = true;


            tabLayout = FindViewById<TabLayout>(Resource.Id.slidingTabs);
            tabLayout.Visibility = ViewStates.Visible;
            tabLayout.SetupWithViewPager(viewPager);
            tabLayout.TabSelected += TabLayout_TabSelected;

            // Builds the bottom bar for the initially selected tab; the handler ignores both of
            // its arguments.
            TabLayout_TabSelected(null, null);
        }


        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            // Retitles the first two tabs for the new orientation; OnResume does the same from the
            // current screen shape.
            ChangePagersTitles_ForOrientation(newConfig.Orientation);
        }

        /// <summary>
        /// Rebuilds the bottom bar for the selected tab. Button positions must match the BUTTON_*
        /// constants used in OnBarItemClicked. For example, on the survey tab the empty slot
        /// after Load only holds room and takes no position, so the save button is reached at
        /// BUTTON_SAVE_PROFILE.
        /// </summary>
        private void TabLayout_TabSelected(object sender, TabLayout.TabSelectedEventArgs e)
        {
            RunOnUiThread(() =>
            {
                // The bar is cleared and rebuilt on every tab selection, so button positions
                // always belong to the tab now shown.
                BottomBar.Clear();
                Android.Graphics.Color tabColor = new Android.Graphics.Color(0, 0, 0);

                switch (tabLayout.SelectedTabPosition)
                {
                    case TABCONTROL_INFORMATION_INDEX:
                        tabColor = Android.Graphics.Color.ParseColor(ResourceStrings.ReadPrefixedString(3806));
                        BottomBar.AddButtonWithImage(Resource.Drawable.Tab_ExportInfo, ResourceStrings.ReadPrefixedString(6543), ViewStates.Visible, 0);
                        BottomBar.AddButton(BottomBarButton.Empty);
                        BottomBar.AddButton(BottomBarButton.Empty);
                        BottomBar.AddButton(BottomBarButton.Empty);
                        break;
                    case TABCONTROL_SURVEY_INDEX:
                        tabColor = Android.Graphics.Color.ParseColor(ResourceStrings.ReadPrefixedString(2145));
                        BottomBar.AddButtonWithImage(Resource.Drawable.Surv_NewProfile, ResourceStrings.ReadPrefixedString(6564), ViewStates.Visible, 0);
                        BottomBar.AddButtonWithImage(Resource.Drawable.Surv_OpenProfile, ResourceStrings.ReadPrefixedString(6583), ViewStates.Visible, 0);
                        BottomBar.AddButton(BottomBarButton.Empty);
                        BottomBar.AddButtonWithImage(Resource.Drawable.Surv_SaveProfile, ResourceStrings.ReadPrefixedString(6592), ViewStates.Visible, 0);
                        break;
                    case TABCONTROL_CONFIG_INDEX:
                        tabColor = Android.Graphics.Color.ParseColor(ResourceStrings.ReadPrefixedString(4478));
                        BottomBar.AddButtonWithImage(Resource.Drawable.ConfTab_CustomLog, ResourceStrings.ReadPrefixedString(6601), ViewStates.Visible, 0);
                        BottomBar.AddButton(BottomBarButton.Empty);
                        BottomBar.AddButton(BottomBarButton.Text, ResourceStrings.ReadPrefixedString(6415));
                        // Both methods check the selected tab and the bar's child count, so they
                        // must run after the buttons above are added.
                        UpdateGPRSButton(false);
                        UpdateAntennaHeightButton();
                        break;
                }

                tabLayout.SetSelectedTabIndicatorColor(tabColor);
                tabLayout.SetSelectedTabIndicatorHeight(DimensionConverter.DPToPixel(this, 8));
                tabLayout.SetTabTextColors(Android.Graphics.Color.ParseColor(ResourceStrings.ReadPrefixedString(6604)), tabColor);
            });

            // Refreshes the drawer items for the current connection state after the tab change.
            if (_zenithReceiver != null)
                SetReceiverConnected(_zenithReceiver.IsConnected);
        }
        protected override void OnPause()
        {
            // Stops the timer and receiver polling before the activity leaves the foreground;
            // OnResume or OnActivityResult restart them.
            SetPollingAndTimer(false, true);
            base.OnPause();
        }
        protected override void OnResume()
        {
            base.OnResume();

            Android.Content.Res.Orientation newOrientation = Android.Content.Res.Orientation.Portrait;
            if (MIRITIA.CoreAndroid.Device.IsLandscape(this))
                newOrientation = Android.Content.Res.Orientation.Landscape;
            ChangePagersTitles_ForOrientation(newOrientation);


            // First resume: the license check, then the settings files, then the optional
            // auto-connect. Returning early leaves polling off; a connection started here turns it
            // on when ReadReceiverInfo completes.
            if (doFirstStatistics)
            {
                doFirstStatistics = false;

                // Without an accepted license the license screen opens. Its Ok result creates the
                // settings files in OnActivityResult, which Android delivers before the next
                // OnResume; that resume takes the else branch, so AutoConnect is not checked
                // during that launch.
                if (!GetEndUserLicense(this))
                {
                    ReadEndUserLicense();
                    return;
                }

                GNSSUtils.CreateXMLFilesForProfilesAndSettings(ref InstrumentsProfilesFile, ref _xmlSettingsFile);
                if (_xmlSettingsFile.AutoConnect)
                {
                    ConnectWithLastReceiver();
                    return;
                }
            }
            else
            {
                // A profile returned by the profile screen is sent to the receiver;
                // ApplyProfile_Complete restarts polling itself, hence the return.
                if (profileChanged)
                {
                    ApplyProfile();
                    return;
                }

                // Has no effect unless a receiver is connected, because SetPollingAndTimer checks
                // IsConnected.
                SetPollingAndTimer(true, true);
            }
        }
        public override void OnBackPressed()
        {
            DoBackButtonAction();
        }
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            TNMEAOutput nmeaOut;
            Intent intent = null;
            InstrumentProfileGPS profile;
            int position;

            base.OnActivityResult(requestCode, resultCode, data);

            // Cancelled or failed results are ignored, except for the license screen, where
            // anything but Ok closes the app.
            if (resultCode != Result.Ok)
            {
                if (requestCode == REQUEST_LICENSE)
                    Finish();
                return;
            }

            switch (requestCode)
            {
                // Takes the first selected device, picks one of two model values from its name,
                // saves it as the last Bluetooth connection and connects without showing the
                // device list.
                case REQUEST_BTMANAGER:
                    if (BTManagerActivity.SelectedDevice != null)
                        if (BTManagerActivity.SelectedDevice.Count > 0)
                        {
                            BTDevice BTDev = (BTDevice) BTManagerActivity.SelectedDevice[0];
                            selectedFromQR = BTDev.FromQRCode;
                            qrDeviceName = BTDev.Name;
                            _xmlSettingsFile.LastConnection = PortType.PortBT;
                            _xmlSettingsFile.LastBTAddress = BTDev.BTAddress;

                            if (GNSSUtils.IsZenith25DeviceName(BTDev.Name))
                                _xmlSettingsFile.LastReceiverModel = (int) GNSSModel.ZalnolixZenith25;
                            else
                                _xmlSettingsFile.LastReceiverModel = (int) GNSSModel.ZalnolixZenith03;

                            showConnectingDialog = true;
                            DoConnectWithZenith(_xmlSettingsFile.LastBTAddress, (GNSSModel) _xmlSettingsFile.LastReceiverModel, false);
                        }
                    break;
                // The warning is shown first, then NMEA output is started and the receiver is
                // disconnected without closing the port; this case does not reconnect.
                case REQUEST_NMEAOUTPUT:
                    Messages.MessageWarningOK(this, APPLICATION_NAME, "NMEA Output Requested" + MIRITIA.Core.Common.CRCR + "This action will restart the receiver");

                    nmeaOut = data.GetSerializableExtra(NMEAOutput.PARAM_NMEA_SETTINGS) as TNMEAOutput;
                    
                    _zenithReceiver.StartNMEAOutput(nmeaOut);
                    
                    DisconnectReceiver(false);
                    break;
               
                // Ok from the static survey data screen opens the survey work screen.
                case REQUEST_STATICSURVEY:
                    intent = new Intent(this, typeof(StaticSurveyWork));
                    StartActivity(intent);
                    break;

                // These screens were opened with polling stopped: resume only if connected before,
                // refresh the antenna label after Settings, and start or end the NMEA file to
                // match NMEAFileWrite, which Settings may have changed.
                case REQUEST_SETTINGS:
                case REQUEST_RAWDATA:
                case REQUEST_ANTENNAMANAGEMENT:
                    if (wasConnected) SetPollingAndTimer(true, true);

                    if (requestCode == REQUEST_SETTINGS) UpdateAntennaHeightButton();
                    WriteRawFile(_xmlSettingsFile.NMEAFileWrite);

                    break;
                // The files that the first OnResume skipped before acceptance are created here.
                case REQUEST_LICENSE:
                    GNSSUtils.CreateXMLFilesForProfilesAndSettings(ref InstrumentsProfilesFile, ref _xmlSettingsFile);
                    break;
                // DistanceHeight was edited in place by the keyboard dialog; its value is pushed
                // to the receiver and cached for the button label.
                case REQUEST_ANTENNAHEIGHT:
                    _zenithReceiver.AntennaHeight = DistanceHeight.Value;
                    lastAntennaHeight = DistanceHeight.Value;

                    UpdateAntennaHeightButton();

                    break;
                // The returned profile replaces the list entry only when the position is in range
                // (the default -1 means no entry). It becomes the receiver's profile in every
                // case, and OnResume applies it because profileChanged is set.
                case REQUEST_PROFILES:
                    profile = data.GetSerializableExtra(ResourceStrings.ReadPrefixedString(4987)) as InstrumentProfileGPS;
                    position = data.GetIntExtra(ResourceStrings.ReadPrefixedString(5004), -1);
                    if (position >= 0)
                        if (position < _instrumentProfiles.Count)
                       {
                           _instrumentProfiles[position] = profile;
                           InstrumentsProfilesFile.SaveProfilesList(_instrumentProfiles);
                       }
                    _zenithReceiver.profileGPS = profile;
                    profileChanged = true;
                    break;
                // A non-blank name saves a copy of the receiver's current profile under that name
                // and clears the box. A null, empty or whitespace name falls through to the
                // warning; for example, "  " trims to length 0 and warns.
                case REQUEST_NEWPROFILE:
                    if (TxbxProfileName.Text != null)
                        if (TxbxProfileName.Text.Trim().Length > 0)
                        {
                            InstrumentProfileGPS Pr = _zenithReceiver.profileGPS.Clone() ;
                            Pr.Name = TxbxProfileName.Text;
                            _instrumentProfiles.Add(Pr);
                            InstrumentsProfilesFile.SaveProfilesList(_instrumentProfiles);
                            TxbxProfileName.Text = "";
                            Messages.MessageInformationOK(this, APPLICATION_NAME, ResourceStrings.ReadPrefixedString(5017));
                            break;
                        }
                    
                    Messages.MessageWarningOK(this, APPLICATION_NAME, ResourceStrings.ReadPrefixedString(5106) + MIRITIA.Core.Common.CRCR + ResourceStrings.ReadPrefixedString(5127));
                    break;
                // After the firmware screen returns Ok, the last receiver is reconnected behind a
                // waiting dialog.
                case REQUEST_FIRMWARE:
                    ConnectWithLastReceiver();
                    break;
            }

        }
        #endregion

        #region Test
        protected override void OnActionButtonClick(ActionMenuItem item)
        {
            int i = item.ItemId;
            // Only the battery button is handled: the level is read at once, with receiver polling
            // stopped during the read, and shown in a toast.
            if(i == MenuReceiverBattery)
            {
                DoCheckBatteryLevel(true, true);
            }
        }
        #endregion

        #region Navigation Menu & Bar

        public override void OnBarItemClicked(MIRITIA.Components.UI.ToolBar sender, int position)
        {
            // Other toolbars are passed to the base class; only the bottom bar is handled here.
            if (sender != BottomBar)
            {
                base.OnBarItemClicked(sender, position);
                return;
            }

            // Every bottom bar action needs a connected receiver; otherwise a toast is shown and
            // nothing else happens.
            if (_zenithReceiver == null || !_zenithReceiver.IsConnected)
            {
                RunOnUiThread(() => MIRITIA.Components.UI.Toast.MakeText(Android.App.Application.Context, ResourceStrings.ReadPrefixedString(51121), Android.Widget.ToastLength.Long).Show());
                return;
            }

            Intent intent;
            switch (tabLayout.SelectedTabPosition)
            {
                case TABCONTROL_INFORMATION_INDEX:
                    if (position == BUTTON_EXPORT_INFO)
                        GNSSUtils.ExportInfoFile(this, _zenithReceiver, APPLICATION_NAME, Android.App.Application.Context.ApplicationContext.PackageManager.GetPackageInfo(Android.App.Application.Context.ApplicationContext.PackageName, 0).VersionName);
                    break;
                case TABCONTROL_SURVEY_INDEX:
                    switch (position)
                    {
                        // New and Load open the same profile screen, told apart by the boolean
                        // extra, and both answer as REQUEST_PROFILES. Polling stops first and
                        // resumes through OnResume or ApplyProfile.
                        case BUTTON_NEW_PROFILE:
                            SetPollingAndTimer(false, true);
                            intent = new Intent(this, typeof(NewInstrumentProfile));
                            intent.PutExtra(ResourceStrings.ReadPrefixedString(5184), true);
                            intent.PutExtra(ResourceStrings.ReadPrefixedString(5207), _xmlSettingsFile.LastBTAddress);
                            StartActivityForResult(intent, REQUEST_PROFILES);
                            break;
                        case BUTTON_LOAD_PROFILE:
                            // Loading needs at least one saved profile; with an empty list a toast
                            // is shown instead.
                            if (_instrumentProfiles.Count > 0)
                            {
                                SetPollingAndTimer(false, true);
                                intent = new Intent(this, typeof(NewInstrumentProfile));
                                intent.PutExtra(ResourceStrings.ReadPrefixedString(5184), false);
                                intent.PutExtra(ResourceStrings.ReadPrefixedString(5207), _xmlSettingsFile.LastBTAddress);
                                StartActivityForResult(intent, REQUEST_PROFILES);
                                break;
                            }
                            RunOnUiThread(() => MIRITIA.Components.UI.Toast.MakeText(Android.App.Application.Context, ResourceStrings.ReadPrefixedString(51060), Android.Widget.ToastLength.Long).Show());
                            break;
                        // Only asks for a name; the save happens in OnActivityResult under
                        // REQUEST_NEWPROFILE.
                        case BUTTON_SAVE_PROFILE:
                            AskNewProfileName();
                            break;
                    }
                    break;
                case TABCONTROL_CONFIG_INDEX:
                    switch (position)
                    {
                        case BUTTON_ANTENNA_HEIGHT:
                            EditAntennaHeight();
                            break;
                        case BUTTON_GPRS:
                            ManageGPRS();
                            break;
                    }
                    break;
            }
        }

        protected void SetNavigationView()
        {
            // Rebuilds the drawer from scratch. The mi* fields keep the items whose text, icon or
            // visibility change later with the connection state.
            NavigationMenus.Clear();

            miConnect = new ActionMenuItem(Resource.Drawable.BT_Connect, ResourceStrings.ReadPrefixedString(5230), MenuConnect, ActionMenuItemType.Button, (int)ShowAsAction.IfRoom, 1);
            NavigationMenus.Add(miConnect);

            miConnectQR = new ActionMenuItem(Resource.Drawable.Menu_QRCode, ResourceStrings.ReadPrefixedString(5263), MenuConnectQR, ActionMenuItemType.Button, (int)ShowAsAction.IfRoom, 1);
            NavigationMenus.Add(miConnectQR);

            // Submenu headers have no icon (-1) and id 0, which MyNavigationItemClicked does not
            // handle.
            ActionMenuItem miTools = new ActionMenuItem(-1, ResourceStrings.ReadPrefixedString(5318), 0, ActionMenuItemType.SubMenu, (int)ShowAsAction.IfRoom, 1);
            NavigationMenus.Add(miTools);

            miRawData = new ActionMenuItem(Resource.Drawable.Menu_RawData, ResourceStrings.ReadPrefixedString(5333), MenuRawData, ActionMenuItemType.Button, (int)ShowAsAction.IfRoom, 1);
            miTools.SubMenu.Add(miRawData);

            miStaticSurvey = new ActionMenuItem(Resource.Drawable.Menu_StaticSurvey, ResourceStrings.ReadPrefixedString(5350), MenuStaticSurvey, ActionMenuItemType.Button, (int)ShowAsAction.IfRoom, 1);
            miTools.SubMenu.Add(miStaticSurvey);

            miNMEAOutput = new ActionMenuItem(Resource.Drawable.Menu_NMEAOutput, ResourceStrings.ReadPrefixedString(5377), MenuNMEAOutput, ActionMenuItemType.Button, (int)ShowAsAction.IfRoom, 1);
            miTools.SubMenu.Add(miNMEAOutput);

            miAntenna = new ActionMenuItem(Resource.Drawable.Menu_Antenna, ResourceStrings.ReadPrefixedString(5400), MenuAntenna, ActionMenuItemType.Button, (int)ShowAsAction.IfRoom, 1);
            miTools.SubMenu.Add(miAntenna);

            miUpdateFirmware = new ActionMenuItem(Resource.Drawable.Menu_Update, ResourceStrings.ReadPrefixedString(5423), MenuUpdateFirmware, ActionMenuItemType.Button, (int)ShowAsAction.IfRoom, 1);
            miTools.SubMenu.Add(miUpdateFirmware);

            ActionMenuItem miAbout = new ActionMenuItem(-1, ResourceStrings.ReadPrefixedString(5454), 0, ActionMenuItemType.SubMenu, (int)ShowAsAction.IfRoom, 1);
            NavigationMenus.Add(miAbout);

            miSettings = new ActionMenuItem(Resource.Drawable.Menu_Settings, ResourceStrings.ReadPrefixedString(4531), MenuSettings, ActionMenuItemType.Button, (int)ShowAsAction.IfRoom, 1);
            miAbout.SubMenu.Add(miSettings);

            miAbout.SubMenu.Add(new ActionMenuItem(Resource.Drawable.Menu_About, ResourceStrings.ReadPrefixedString(5465), MenuAbout, ActionMenuItemType.Button, (int)ShowAsAction.IfRoom, 1));

            miAbout.SubMenu.Add(new ActionMenuItem(Resource.Drawable.Menu_Shutdown, ResourceStrings.ReadPrefixedString(5476) + APPLICATION_NAME, MenuExit, ActionMenuItemType.Button, (int)ShowAsAction.IfRoom, 1));

            CreateNavigationMenu();

            OnNavigationMenuItemClick += MyNavigationItemClicked;
        }

        private void MyNavigationItemClicked(MenuItem item)
        {
            switch (item.ItemId)
            {
                // Connect toggles. With no connected receiver it opens the device list; otherwise
                // it disconnects and closes the port, and the false flag makes the next connect
                // run without the waiting dialog.
                case MenuConnect:
                    selectedFromQR = false;
                    if (_zenithReceiver == null || !_zenithReceiver.IsConnected)
                    {
                        DoConnectWithZenith("", GNSSModel.None, true);
                        break;
                    }
                    showConnectingDialog = false;
                    DisconnectReceiver(true);
                    break;
                // Ignored while connected, when ReadReceiverInfo_Proc hides this item; the scan
                // result arrives in ReadingResult.
                case MenuConnectQR:
                    if (_zenithReceiver != null && _zenithReceiver.IsConnected)
                        break;
                    selectedFromQR = true;
                    BarCodeReader.Scan(Application, ReadingResult);
                    break;
                case MenuSettings:
                    // wasConnected is read before polling stops, for use in OnActivityResult.
                    wasConnected = _zenithReceiver != null && _zenithReceiver.IsConnected;
                    SetPollingAndTimer(false, true);
                    StartActivityForResult(new Intent(this, typeof(Settings)), REQUEST_SETTINGS);
                    break;
                case MenuRawData:
                    wasConnected = _zenithReceiver != null && _zenithReceiver.IsConnected;
                    SetPollingAndTimer(false, true);
                    StartActivityForResult(new Intent(this, typeof(RawFileManager)), REQUEST_RAWDATA);
                    break;
                case MenuStaticSurvey:
                    if (_zenithReceiver != null)
                    {
                        // A receiver known to be set as base (SystemGNSSAsRover false) is refused
                        // with a warning; a rover or an unknown setting (null) goes on to the
                        // survey data screen.
                        if (_zenithReceiver.SystemGNSSAsRover.HasValue && !_zenithReceiver.SystemGNSSAsRover.Value)
                        {
                            Messages.MessageWarningOK(this, APPLICATION_NAME, ResourceStrings.ReadPrefixedString(5489) + MIRITIA.Core.Common.CR + ResourceStrings.ReadPrefixedString(5564) + MIRITIA.Core.Common.CRCR + ResourceStrings.ReadPrefixedString(5631));
                            break;
                        }
                        wasConnected = _zenithReceiver.IsConnected;
                        SetPollingAndTimer(false, true);
                        StartActivityForResult(new Intent(this, typeof(StaticSurveyData)), REQUEST_STATICSURVEY);
                    }
                    break;
                // Unlike the other screens, wasConnected is not updated here; the result path
                // disconnects the receiver instead of resuming polling.
                case MenuNMEAOutput:
                    SetPollingAndTimer(false, true);
                    StartActivityForResult(new Intent(this, typeof(NMEAOutput)), REQUEST_NMEAOUTPUT);
                    break;
                case MenuAntenna:
                    if (_zenithReceiver != null)
                    {
                        wasConnected = _zenithReceiver.IsConnected;
                        SetPollingAndTimer(false, true);
                        StartActivityForResult(new Intent(this, typeof(AntennaManagement)), REQUEST_ANTENNAMANAGEMENT);
                    }
                    break;
                case MenuUpdateFirmware:
                    if (_zenithReceiver != null)
                    {
                        // Firmware update goes ahead only when GNSSUtils.CheckIfSDIsPresent
                        // returns true; otherwise a toast is shown.
                        if (GNSSUtils.CheckIfSDIsPresent(_zenithReceiver))
                        {
                            SetPollingAndTimer(false, true);
                            StartActivityForResult(new Intent(this, typeof(UpdateFirmware)), REQUEST_FIRMWARE);
                            break;
                        }
                        RunOnUiThread(() => MIRITIA.Components.UI.Toast.MakeText(Android.App.Application.Context, ResourceStrings.ReadPrefixedString(51212), Android.Widget.ToastLength.Long).Show());
                    }
                    break;
                case MenuAbout:
                    GNSSUtils.OpenAboutActivity();
                    break;
                // Exit uses the same confirmation as the back button.
                case MenuExit:
                    DoBackButtonAction();
                    break;
            }

        }
        private void ReadingResult(string result)
        {
            // Null or empty scans are ignored. The model starts at a default value and changes
            // when a name check matches; BTAddressFromQRCode returns the address and fills
            // qrDeviceName for the later Bluetooth list entry.
            if (result != null && result.Length > 0)
            {
                GNSSModel model = GNSSModel.ZalnolixZenith40;
                if (GNSSUtils.IsZenith25DeviceName(result))
                    model = GNSSModel.ZalnolixZenith25;
                else if (GNSSUtils.IsZenith06DeviceName(result))
                    model = GNSSModel.ZalnolixZenith06;

                DoConnectWithZenith(GNSSUtils.BTAddressFromQRCode(result, out qrDeviceName), model, false);
            }
        }
        private void InitializeReceiverEvents(bool InitializeEvents = true)
        {
            // true hooks all receiver events, gives the receiver a fresh default profile and calls
            // GPSConnected; false removes the same handlers and accepts a null receiver.
            // Subscribing expects _zenithReceiver to be set, as after a successful ConnectBT.
            if (InitializeEvents) {
                _zenithReceiver.OnGPSConnected += new OnGPSConnectedEventHandler(OnGPSAppConnected);
                _zenithReceiver.OnGPSImpossibleToConnect += new OnGPSImpossibleToConnectEventHandler(OnGPSAppImpossibeToConnect);
                _zenithReceiver.OnGPSDisconnected += new OnGPSEventHandler(OnGPSAppDisconnected);
                _zenithReceiver.OnGPSSendMessagges += new OnGPSSendMessaggesEventHandler(OnGPSAppSendMessagges);
                _zenithReceiver.OnGPSReceiveMessagges += new OnGPSReceiveMessaggesEventHandler(OnGPSAppReceiveMessagges);
                _zenithReceiver.OnGPSGetBatteryLevel+= new OnGPSGetBatteryLevelEventHandler(OnGPSGetBatteryLevel);
                _zenithReceiver.OnGPSProgress += new OnGPSProgressEventHandler(OnGPSProgress);
                _zenithReceiver.OnConnectionLost += OnZenithReceiverOnConnectionLost;
                
                // ReadReceiverSettings later passes this profile to ReadReceiverConfiguration.
                _zenithReceiver.profileGPS = new InstrumentProfileGPS(true);
                _zenithReceiver.GPSConnected("");
            }
            else
            {
                if (_zenithReceiver != null)
                {
                    _zenithReceiver.OnGPSConnected -= OnGPSAppConnected;
                    _zenithReceiver.OnGPSImpossibleToConnect -= OnGPSAppImpossibeToConnect;
                    _zenithReceiver.OnGPSDisconnected -= OnGPSAppDisconnected;
                    _zenithReceiver.OnGPSSendMessagges -= OnGPSAppSendMessagges;
                    _zenithReceiver.OnGPSReceiveMessagges -= OnGPSAppReceiveMessagges;
                    _zenithReceiver.OnGPSGetBatteryLevel -= OnGPSGetBatteryLevel;
                    _zenithReceiver.OnGPSProgress -= OnGPSProgress;
                    _zenithReceiver.OnConnectionLost -= OnZenithReceiverOnConnectionLost;
                }
            }
        }

        #endregion

        #region Connection Zenith with APP

        private void DoConnectWithZenith(string deviceName = "", GNSSModel model = GNSSModel.None, bool pShowDeviceList = false)
        {
            // Arguments are stored in fields because DoConnectWithZenith_Proc receives only the
            // task's parameters.
            gpsName = deviceName;
            zenithType = model;
            showDeviceList = pShowDeviceList;

            // With the dialog flag the work runs through a WaitingDialogTask; without it, directly
            // in the caller.
            if (showConnectingDialog)
            {
                WaitingDialogTask task = new WaitingDialogTask(this, ResourceStrings.ReadPrefixedString(5726), "Connecting...", DoConnectWithZenith_Proc, null);
                task.Execute();
            }
            else
                DoConnectWithZenith_Proc(null, null, null);

            showConnectingDialog = true;
        }
        private bool DoConnectWithZenith_Proc(WaitingDialogTaskUpdateMessage updateMessage, object param, params Java.Lang.String[] Parameters)
        {
            bool success = false;
            SetReceiverConnected(false);
            // The port type is fixed to Bluetooth, so ConnectBT is the path taken.
            PortType portType = PortType.PortBT;
            if (portType == PortType.PortBT)
            {
                success = ConnectBT(showDeviceList, gpsName, zenithType);
            }
            return success;
        }
        private bool ConnectBT(bool pShowDeviceList, string btAddress, GNSSModel model)
        {
            string btAddr = btAddress;
            // ConnectByBT takes the receiver, the address and the model by ref and may change
            // them. On success the possibly updated address and the receiver's ModelID are saved
            // as the last connection before the events are hooked.
            if (GNSSUtils.ConnectByBT(this, ref _zenithReceiver, pShowDeviceList, ref btAddr, ref model))
            {
                _xmlSettingsFile.LastConnection = PortType.PortBT;
                _xmlSettingsFile.LastBTAddress = btAddr;
                _xmlSettingsFile.LastReceiverModel = (int)_zenithReceiver.ModelID;

                InitializeReceiverEvents(true);
                return true;
            }
            return false;
        }
        private void ConnectWithLastReceiver()
        {
            WaitingDialogTask task = new WaitingDialogTask(this, ResourceStrings.ReadPrefixedString(5726), "Connecting...", ConnectWithLastReceiver_Proc, null);
            task.Execute("");
        }
        private bool ConnectWithLastReceiver_Proc(WaitingDialogTaskUpdateMessage updateMessage, object param, params Java.Lang.String[] Parameters)
        {
            bool success = false;
            SetReceiverConnected(false);
            // Only a last Bluetooth connection is retried. On failure the last connection is
            // cleared, so later calls of this method return false without trying.
            PortType portType = _xmlSettingsFile.LastConnection;
            if (portType == PortType.PortBT)
            {
                if (ConnectBT(false, _xmlSettingsFile.LastBTAddress, (GNSSModel)XMLSettingsFile.LastReceiverModel))
                    success = true;
                else
                {
                    _xmlSettingsFile.LastConnection = PortType.PortNone;
                    _xmlSettingsFile.LastCOM = "";
                }
            }
            return success;
        }
        private void DisconnectReceiver(bool disconnectPort)
        {
            // The order is needed: the NMEA file is closed and polling stopped while the receiver
            // still reports connected, because SetPollingAndTimer calls StopPolling only on a
            // connected receiver; then the device is disconnected and the UI reset.
            WriteRawFile(false);
            SetPollingAndTimer(false, true);
            if (_zenithReceiver != null)
                _zenithReceiver.DisconnectDevice(disconnectPort);
            NotifyReceiverDisconnected();
        }
        private void NotifyReceiverDisconnected()
        {
            RunOnUiThread(() => SetDisconnectedState());
        }
        private void SetDisconnectedState()
        {
            Title = APPLICATION_NAME;
            SetActionButtonVisibility(MenuReceiverBattery, false);
            ClearTabsItems();
            // Handlers are removed, so the next connection, which hooks them again, does not get
            // them twice.
            InitializeReceiverEvents(false);
            SetReceiverConnected(false);
            // Clearing LastConnection means ConnectWithLastReceiver will not retry this receiver
            // until a new connection saves it again.
            _xmlSettingsFile.LastConnection = PortType.PortNone;
            RunOnUiThread(() =>
            {
                SetNavigationViewItemText(miConnect.ItemId, ResourceStrings.ReadPrefixedString(5230));
                SetNavigationViewItemIcon(miConnect.ItemId, Resource.Drawable.BT_Connect);
                SetNavigationViewItemVisible(miConnectQR.ItemId, true);
                MIRITIA.Components.UI.Toast.MakeText(Android.App.Application.Context, _zenithName + ResourceStrings.ReadPrefixedString(6619), Android.Widget.ToastLength.Long).Show();
            });
        }
        private void OnGPSGetBatteryLevel(int level)
        {
        }
        private void OnGPSAppReceiveMessagges(string message, bool value)
        {
        }
        private void OnGPSAppSendMessagges(string message, bool value)
        {
        }
        private void OnGPSAppDisconnected(GPSReceiver receiver)
        {
        }
        private void OnZenithReceiverOnConnectionLost(object sender, EventArgs e)
        {
            // A lost link is handled as a full disconnect, port included, followed by a toast.
            DisconnectReceiver(true);
            RunOnUiThread(() => MIRITIA.Components.UI.Toast.MakeText(Android.App.Application.Context, ResourceStrings.ReadPrefixedString(51251), Android.Widget.ToastLength.Long).Show());
        }
        private void OnGPSAppConnected(GPSReceiver receiver, string message)
        {
            // The toast and the info read are posted to the UI thread, so this handler works from
            // whatever thread raises the event.
            RunOnUiThread(() =>
            {
                MIRITIA.Components.UI.Toast.MakeText(Android.App.Application.Context, ResourceStrings.ReadPrefixedString(6652), Android.Widget.ToastLength.Long).Show();
                ReadReceiverInfo();
            });
        }
        private void OnGPSAppImpossibeToConnect(GPSReceiver receiver, string message)
        {
            RunOnUiThread(() => MIRITIA.Components.UI.Toast.MakeText(Android.App.Application.Context, ResourceStrings.ReadPrefixedString(51286), Android.Widget.ToastLength.Long).Show());
        }
        private void ReadReceiverInfo()
        {
            // Reads the receiver info behind a waiting dialog; ReadReceiverInfo_Complete then
            // starts the file writing, the battery read and polling.
            WaitingDialogTask task = new WaitingDialogTask(this, _zenithReceiver.ModelName + ResourceStrings.ReadPrefixedString(5806), ResourceStrings.ReadPrefixedString(5827), ReadReceiverInfo_Proc, ReadReceiverInfo_Complete);
            task.Execute("");
        }
        private bool ReadReceiverInfo_Proc(WaitingDialogTaskUpdateMessage updateMessage, object param, params Java.Lang.String[] Parameters)
        {
            // _zenithName holds the model name for the title and for the disconnect toast; a null
            // ModelName leaves it empty.
            _zenithName = "";
            if (_zenithReceiver.ModelName != null)
                _zenithName = _zenithReceiver.ModelName;

            if (_zenithReceiver.IsConnected)
            {
                RunOnUiThread(() =>
                {
                    SetNavigationViewItemText(miConnect.ItemId, ResourceStrings.ReadPrefixedString(6691));
                    SetNavigationViewItemIcon(miConnect.ItemId, Resource.Drawable.BT_Disconnect);
                    SetNavigationViewItemVisible(miConnectQR.ItemId, false);
                });
                UpdateAntennaHeightButton();
                gpsStatusFragment.LoadReceiverInfo(_zenithReceiver);
                if (_zenithReceiver.IsConnected)
                {
                    RunOnUiThread(() =>
                    {
                        Title = _zenithName;
                        SetActionButtonVisibility(MenuReceiverBattery, true);
                    });
                    // Profiles are loaded and the configuration read before SetReceiverConnected,
                    // so the drawer items appear only after the settings tab is built.
                    GNSSUtils.LoadInstrumentProfiles(_zenithReceiver, InstrumentsProfilesFile, ref _instrumentProfiles);
                    ReadReceiverSettings(true);
                    SetReceiverConnected(true);
                    // A QR connection adds the device to the Bluetooth list once, with the name
                    // from the code.
                    if (selectedFromQR)
                    {
                        GNSSUtils.AddDeviceToBTList(_xmlSettingsFile.LastBTAddress, qrDeviceName);
                        selectedFromQR = false;
                    }
                }
            }
            // Returns true even when the receiver is no longer connected; the completion checks
            // IsConnected again.
            return true;
        }
        private void ReadReceiverInfo_Complete(Context context, bool result, object param = null)
        {
            if (_zenithReceiver.IsConnected)
            {
                WriteRawFile(true);
                // The counters restart, so the next timed battery read is 450 ticks away. The
                // battery is read at once instead, without stopping polling, which is only started
                // on the following lines.
                BatteryLevelCounter = 0;
                DoCheckBatteryLevel(false, false);
                pollingGPRSCounter = 0;
                SetPollingAndTimer(true, true);
            }
        }
        private void ReadReceiverSettings(bool readConfiguration = true)
        {
            // With readConfiguration false only the settings tab is rebuilt from the profile
            // already held, as after ApplyProfile.
            if (readConfiguration)
            {
                _zenithReceiver.ReadReceiverConfiguration(_zenithReceiver.profileGPS, out errorReadingRadioChannels);
                // For an external GPRS RTK device the connection details come from the app
                // settings: the Bluetooth name and address, and the NTRIP server and mountpoint
                // that ApplyProfile_Proc saved.
                if (_zenithReceiver.profileGPS.RTKSettings.RTKDevice == RTKDevice.rtkGPRSExternal)
                {
                    _zenithReceiver.profileGPS.ComSettings.BTDevice = _zenithReceiver.ModelName;
                    _zenithReceiver.profileGPS.ComSettings.BTAddress = _xmlSettingsFile.LastBTAddress;
                    _zenithReceiver.profileGPS.RTKSettings.NTRIPServer.IP = _xmlSettingsFile.GPRSExternalIP;
                    _zenithReceiver.profileGPS.RTKSettings.NTRIPServer.Port = _xmlSettingsFile.GPRSExternalPort;
                    _zenithReceiver.profileGPS.RTKSettings.NTRIPServer.UserID = _xmlSettingsFile.GPRSExternalUserId;
                    _zenithReceiver.profileGPS.RTKSettings.NTRIPServer.Password = _xmlSettingsFile.GPRSExternalPassword;
                    _zenithReceiver.profileGPS.RTKSettings.CurrentMountpoint = _xmlSettingsFile.GPRSExternalMountpoint;
                    // ManageGPRS is posted to the UI thread because it starts a dialog task.
                    RunOnUiThread(() => ManageGPRS());

                    ArrayList servers = new ArrayList();
                    InstrumentsProfiles.LoadNTRIPServersList(servers);
                    // If a saved NTRIP server matches on IP, port, user and password, that stored
                    // object replaces the profile's server; the first match wins, and with no
                    // match the server built above stays.
                    foreach (NTRIPServer server in servers)
                    {
                        if (server.IP == _zenithReceiver.profileGPS.RTKSettings.NTRIPServer.IP
                            && server.Port == _zenithReceiver.profileGPS.RTKSettings.NTRIPServer.Port
                            && server.UserID == _zenithReceiver.profileGPS.RTKSettings.NTRIPServer.UserID
                            && server.Password == _zenithReceiver.profileGPS.RTKSettings.NTRIPServer.Password)
                        {
                            _zenithReceiver.profileGPS.RTKSettings.NTRIPServer = server;
                            break;
                        }
                    }
                }
            }

            // Runs in both cases, so the settings tab always reflects profileGPS.
            gpsSettingsFragment.BuildSettingsList(_zenithReceiver);
        }
        private void ApplyProfile()
        {
            // Cleared before the task starts, so a resume during the task does not apply the
            // profile again.
            profileChanged = false;
            ProgressDialogTask task = new ProgressDialogTask(this, ResourceStrings.ReadPrefixedString(5890), _zenithReceiver.ModelName, ApplyProfile_Proc, ApplyProfile_Complete, false, null);
            task.Execute("");
        }
        private bool ApplyProfile_Proc(Context context, ProgressDialogTaskUpdateProgressProc updateProgress, params Java.Lang.String[] Parameters)
        {
            bool success = false;
            try
            {
                // Routes receiver progress events to this task's progress bar until the finally
                // block removes the callback.
                SetGPSProgressProc(updateProgress);
                success = _zenithReceiver.ConfigureReceiver(_zenithReceiver.profileGPS);
                // The external GPRS server is saved back to the app settings, whether or not
                // configuration succeeded, for ReadReceiverSettings to restore on the next
                // connection.
                if (_zenithReceiver.profileGPS.RTKSettings.RTKDevice == RTKDevice.rtkGPRSExternal)
                {
                    _xmlSettingsFile.GPRSExternalIP = _zenithReceiver.profileGPS.RTKSettings.NTRIPServer.IP;
                    _xmlSettingsFile.GPRSExternalPort = _zenithReceiver.profileGPS.RTKSettings.NTRIPServer.Port;
                    _xmlSettingsFile.GPRSExternalUserId = _zenithReceiver.profileGPS.RTKSettings.NTRIPServer.UserID;
                    _xmlSettingsFile.GPRSExternalPassword = _zenithReceiver.profileGPS.RTKSettings.NTRIPServer.Password;
                    _xmlSettingsFile.GPRSExternalMountpoint = _zenithReceiver.profileGPS.RTKSettings.CurrentMountpoint;
                }
                // A successful configuration on a receiver set as base (SystemGNSSAsRover false)
                // with a known antenna height starts the base at the profile's base position,
                // logging to the static survey file when LogDataPP is set and otherwise with no
                // file name.
                if (success && _zenithReceiver.SystemGNSSAsRover.HasValue && !_zenithReceiver.SystemGNSSAsRover.Value && _zenithReceiver.AntennaHeight.HasValue)
                {
                    bool started;
                    GPSPosition basePosition = new GPSPosition(_zenithReceiver.profileGPS.BaseGPSPosition.Latitude, _zenithReceiver.profileGPS.BaseGPSPosition.Longitude, _zenithReceiver.profileGPS.BaseGPSPosition.Height);
                    if (_zenithReceiver.profileGPS.GPSSettings.LogDataPP)
                        _zenithReceiver.StartBase("", _zenithReceiver.AntennaHeight.Value, basePosition, _xmlSettingsFile.StaticSurveyLogFile, out started);
                    else
                        _zenithReceiver.StartBase("", _zenithReceiver.AntennaHeight.Value, basePosition, "", out started);
                }
                gpsStatusFragment.LoadReceiverInfo(_zenithReceiver);
                ReadReceiverSettings(false);
            }
            catch
            {
                // Any exception counts as a failed apply, which ApplyProfile_Complete reports with
                // a warning.
                success = false;
            }
            finally
            {
                SetGPSProgressProc(null);
            }
            return success;
        }
        private void ApplyProfile_Complete(Context context, bool result)
        {
            if (!result)
                Messages.MessageWarningOK(this, APPLICATION_NAME, ResourceStrings.ReadPrefixedString(5931) + MIRITIA.Core.Common.CRCR + _zenithReceiver.ModelName);
            else
                Messages.MessageInformationOK(this, APPLICATION_NAME, ResourceStrings.ReadPrefixedString(5992));

            // Whatever the result, polling resumes, the GPRS step runs and the NMEA file is
            // started again.
            SetPollingAndTimer(true, true);
            ManageGPRS();
            WriteRawFile(true);
        }

        private void SetReceiverConnected(bool Connected)
        {
            // Raw data, static survey, antenna and firmware items need a connection and a model
            // other than the 06 value; NMEA output needs only the connection. When Connected is
            // false the && stops before ModelID, so a null receiver is not read.
            RunOnUiThread(() =>
            {
                SetNavigationViewItemVisible(miRawData.ItemId, Connected && _zenithReceiver.ModelID != GNSSModel.ZalnolixZenith06);
                SetNavigationViewItemVisible(miStaticSurvey.ItemId, Connected && _zenithReceiver.ModelID != GNSSModel.ZalnolixZenith06);
                SetNavigationViewItemVisible(miNMEAOutput.ItemId, Connected);
                SetNavigationViewItemVisible(miAntenna.ItemId, Connected && _zenithReceiver.ModelID != GNSSModel.ZalnolixZenith06);
                SetNavigationViewItemVisible(miUpdateFirmware.ItemId, Connected && _zenithReceiver.ModelID != GNSSModel.ZalnolixZenith06);
            });
        }
        private void ClearTabsItems()
        {
            // Each fragment is checked for null, because a disconnect can be reported before
            // InitTabsControls has created them.
            if (gpsStatusFragment != null)
                gpsStatusFragment.ClearItems();
            if (gpsSettingsFragment != null)
                gpsSettingsFragment.ClearItems();
            if (logFragment != null)
                logFragment.ClearItems();
        }
        private void ChangePagersTitles_ForOrientation(Android.Content.Res.Orientation orientation)
        {
            // Landscape keeps the normal tab titles; portrait uses other strings for the first two
            // tabs only, and the log tab title never changes. Skipped until InitTabsControls has
            // created the adapter.
            string primaryTitle = ResourceStrings.ReadPrefixedString(4646);
            string secondaryTitle = ResourceStrings.ReadPrefixedString(4669);
            if (orientation == Android.Content.Res.Orientation.Portrait)
            {
                primaryTitle = ResourceStrings.ReadPrefixedString(6039);
                secondaryTitle = ResourceStrings.ReadPrefixedString(6048);
            }
            if (tabPagerAdapter != null)
                RunOnUiThread(() =>
                {
                    tabPagerAdapter.SetTitle(primaryTitle, 0);
                    tabPagerAdapter.SetTitle(secondaryTitle, 1);
                    tabPagerAdapter.NotifyDataSetChanged();
                });
        }
        private void SetPollingAndTimer(bool active, bool withPolling = true)
        {
            // The timer and timerPollingActive are on only when asked for and a receiver is
            // connected, so false always stops them. For example, active true with no receiver
            // leaves both off.
            TimerPolling.Enabled = timerPollingActive = active && _zenithReceiver != null && _zenithReceiver.IsConnected;

            // withPolling false touches only the timer and leaves the receiver's own polling as it
            // was; DoCheckBatteryLevel uses this for reads that do not stop polling.
            if (withPolling && _zenithReceiver != null && _zenithReceiver.IsConnected)
            {
                if (active)
                    _zenithReceiver.StartPolling(GPSPollingRequest.prStandard);
                else
                    _zenithReceiver.StopPolling();
            }
        }
        private void WriteRawFile(bool start)
        {
            // start true on a connected receiver opens a new file only if NMEAFileWrite is set;
            // start false, or a disconnected receiver, ends writing. With start true, connected
            // and NMEAFileWrite false, nothing happens, so a file already open keeps going.
            if (_zenithReceiver != null)
            {
                if (start && _zenithReceiver.IsConnected)
                {
                    if (_xmlSettingsFile.NMEAFileWrite)
                    {
                        // The name is NMEAFileName, a resource string, the current local time
                        // formatted by a resource format string with the invariant culture, and a
                        // last resource string, inside GNSSUtils.GetNMEAFilesDataPath(), so each
                        // start gets a new time-stamped file.
                        string fileName = Path.Combine(GNSSUtils.GetNMEAFilesDataPath(), _xmlSettingsFile.NMEAFileName + ResourceStrings.ReadPrefixedString(6063) + DateTime.Now.ToString(ResourceStrings.ReadPrefixedString(6066), CultureInfo.InvariantCulture) + ResourceStrings.ReadPrefixedString(2125));
                        _zenithReceiver.StartWriteFileNMEA(fileName);
                    }
                }
                else
                    _zenithReceiver.EndWriteFileNMEA();
            }
        }
        private void DoBackButtonAction()
        {
            // Connected: a two-item menu whose choice index goes straight to ExitAction as option
            // 0 or 1. Not connected: a yes/no question whose Yes calls ExitAction(1).
            if (_zenithReceiver != null && _zenithReceiver.IsConnected)
            {
                List<QuickAction> actions = new List<QuickAction>();
                actions.Add(new QuickAction(ResourceStrings.ReadPrefixedString(6097), 0));
                actions.Add(new QuickAction(ResourceStrings.ReadPrefixedString(6158), 1));
                Dialogs.DialogMenuList(this, ResourceStrings.ReadPrefixedString(6187), actions, false, true, Resources.GetDimensionPixelSize(Resource.Dimension.DialogMenuListWidth), ExitAction);
                return;
            }
            Messages.MessageWarningYesNo(this, APPLICATION_NAME, ResourceStrings.ReadPrefixedString(6198), ExitQuestionClick, -1);
        }
        private void ExitQuestionClick(Context context, Messages.DialogButton button, int index = -1)
        {
            if (button == Messages.DialogButton.Yes)
                ExitAction(1);
        }
        private void ExitAction(int option)
        {
            // Option 0 switches the receiver off, option 1 disconnects it and closes the port; in
            // every case a present receiver is then disposed, and the activity always finishes.
            WriteRawFile(false);
            if (_zenithReceiver != null)
            {
                switch (option)
                {
                    case 0:
                        _zenithReceiver.SwitchOFF();
                        break;
                    case 1:
                        _zenithReceiver.DisconnectDevice(true);
                        break;
                }
                _zenithReceiver.DisposeDevice(true);
            }
            Finish();
        }
        private void UpdateAntennaHeightButton()
        {
            // The cache is refreshed from the receiver when one exists; a null AntennaHeight
            // clears it.
            if (_zenithReceiver != null)
                lastAntennaHeight = _zenithReceiver.AntennaHeight;

            // Labels the button only when the config tab is shown and its bar has been built.
            if (tabLayout.SelectedTabPosition == TABCONTROL_CONFIG_INDEX && BottomBar.ChildCount > 0)
                RunOnUiThread(() =>
                {
                    if (lastAntennaHeight.HasValue)
                    {
                        // The text is a prefix plus the height in the user's distance units and
                        // decimal digits; with no height a fixed resource text is shown.
                        string text = ResourceStrings.ReadPrefixedString(6730) + StringConverter.DistanceToString(lastAntennaHeight.Value, _xmlSettingsFile.UnitsDistance, _xmlSettingsFile.DigitsHeight, true);
                        BottomBar.SetButtonText(BUTTON_ANTENNA_HEIGHT, text);
                    }
                    else
                        BottomBar.SetButtonText(BUTTON_ANTENNA_HEIGHT, ResourceStrings.ReadPrefixedString(6747));
                });
        }
        private void EditAntennaHeight()
        {
            // Created once, so units and decimal digits are read from the settings only at
            // creation; the editor steps by 0.1.
            if (DistanceHeight == null)
            {
                DistanceHeight = new DistanceEdit(this);
                DistanceHeight.DecDigits = _xmlSettingsFile.DigitsHeight;
                DistanceHeight.DistanceType = _xmlSettingsFile.UnitsDistance;
                DistanceHeight.StepIncrease = 0.1;
            }
            // Starts from the cached height; without one the editor keeps its last value.
            if (lastAntennaHeight.HasValue)
                DistanceHeight.Value = lastAntennaHeight.Value;

            // The editor is handed to the keyboard dialog activity through a static setter before
            // the activity starts; the result arrives as REQUEST_ANTENNAHEIGHT.
            BaseDlgKeyboardActivity.SetDlgKeyboard(ResourceStrings.ReadPrefixedString(6281), DistanceHeight);
            Intent intent = new Intent(this, typeof(BaseDlgKeyboardActivity));
            StartActivityForResult(intent, REQUEST_ANTENNAHEIGHT);
        }
        private void AskNewProfileName()
        {
            // The text box is reused, and OnActivityResult clears it only after a successful save,
            // so a rejected name is still there on the next attempt.
            if (TxbxProfileName == null)
                TxbxProfileName = new TextEdit(this);

            BaseDlgKeyboardActivity.SetDlgKeyboard(ResourceStrings.ReadPrefixedString(6310), TxbxProfileName);
            Intent intent = new Intent(this, typeof(BaseDlgKeyboardActivity));
            StartActivityForResult(intent, REQUEST_NEWPROFILE);
        }
        private void ManageGPRS()
        {
            string message;
            bool gprsActive;
            // The dialog message reflects the state before the change: one text when GPRS reads as
            // active, the other when it is inactive or unreadable.
            if (GNSSUtils.GetGPRSStatus(_zenithReceiver, out gprsActive) && gprsActive)
                message = ResourceStrings.ReadPrefixedString(6335);
            else
                message = ResourceStrings.ReadPrefixedString(6378);

            WaitingDialogTask task = new WaitingDialogTask(this, ResourceStrings.ReadPrefixedString(6415), message, ManageGPRS_Proc, ManageGPRS_Complete);
            task.Execute("");
        }
        /// <summary>
        /// All the work is in GNSSUtils.DoManageGPRS; the task always reports success.
        /// </summary>
        private bool ManageGPRS_Proc(WaitingDialogTaskUpdateMessage updateMessage, object param, params Java.Lang.String[] Parameters)
        {
            GNSSUtils.DoManageGPRS(_zenithReceiver);
            return true;
        }
        /// <summary>
        /// Refreshes the GPRS button with a toast and resumes polling.
        /// </summary>
        private void ManageGPRS_Complete(Context context, bool result, object param = null)
        {
            UpdateGPRSButton(true);
            SetPollingAndTimer(true, true);
        }
        private void UpdateGPRSButton(bool showToasts)
        {
            // Called from the timer thread as well as the UI thread, so bar changes are posted. It
            // needs the config tab with at least two bar children, the GPRS button being at
            // position 1.
            if (tabLayout.SelectedTabPosition == TABCONTROL_CONFIG_INDEX && BottomBar.ChildCount >= 2)
            {
                // Exceptions from the status read are swallowed, so a timer tick or tab switch
                // carries on without them.
                try
                {
                    bool gprsActive;
                    // An unreadable status hides the button (Invisible, so it keeps its space); a
                    // readable one shows it with one of two texts.
                    if (GNSSUtils.GetGPRSStatus(_zenithReceiver, out gprsActive))
                    {
                        RunOnUiThread(() =>
                        {
                            BottomBar.SetButtonVisibility(BUTTON_GPRS, ViewStates.Visible);
                            if (gprsActive)
                                BottomBar.SetButtonText(BUTTON_GPRS, ResourceStrings.ReadPrefixedString(51381));
                            else
                                BottomBar.SetButtonText(BUTTON_GPRS, ResourceStrings.ReadPrefixedString(51412));

                            if (showToasts)
                            {
                                if (gprsActive)
                                    MIRITIA.Components.UI.Toast.MakeText(Android.App.Application.Context, ResourceStrings.ReadPrefixedString(51437), Android.Widget.ToastLength.Long).Show();
                                else
                                    MIRITIA.Components.UI.Toast.MakeText(Android.App.Application.Context, ResourceStrings.ReadPrefixedString(51468), Android.Widget.ToastLength.Long).Show();
                            }
                        });
                    }
                    else
                        RunOnUiThread(() => BottomBar.SetButtonVisibility(BUTTON_GPRS, ViewStates.Invisible));
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Starts standard polling behind a waiting dialog shown in the given context; the caller's
        /// completion proc runs afterwards. Unlike SetPollingAndTimer, it does not enable the
        /// timer.
        /// </summary>
        public void StartFirstGPSPolling(Context context, WaitingDialogTaskCompleteProc StartGPSPollingCompleteProc = null)
        {
            WaitingDialogTask task = new WaitingDialogTask(context, _zenithReceiver.ModelName, ResourceStrings.ReadPrefixedString(6424), StartFirstGPSPolling_Proc, StartGPSPollingCompleteProc);
            task.Execute("");
        }
        private bool StartFirstGPSPolling_Proc(WaitingDialogTaskUpdateMessage updateMessage, object param, params Java.Lang.String[] Parameters)
        {
            _zenithReceiver.StartPolling(GPSPollingRequest.prStandard);
            return true;
        }
        /// <summary>
        /// Runs on a thread-pool thread every TIMER_POLLING_INTERVAL ms. The timer is stopped on
        /// entry and restarted in finally, so a slow tick (a battery query or GPRS status read over
        /// Bluetooth) never overlaps the next one, and an exception still leaves the timer running,
        /// unless SetPollingAndTimer switched it off meanwhile.
        /// </summary>
        private void OnTimedEvent(object sender, ElapsedEventArgs e)
        {
            TimerPolling.Stop();
            try
            {
                // Counts ticks; at 450 the battery is read, stopping receiver polling only while
                // no level is known yet.
                BatteryLevelCounter++;
                if (BatteryLevelCounter >= BATTERY_LEVEL_INTERVAL)
                {
                    DoCheckBatteryLevel(!ZenithReceiverBatteryLevel.HasValue, false);
                    BatteryLevelCounter = 0;
                }

                // The GPRS status is read every 150 ticks, without toasts.
                pollingGPRSCounter++;
                if (pollingGPRSCounter >= GPRS_STATUS_INTERVAL)
                {
                    UpdateGPRSButton(false);
                    pollingGPRSCounter = 0;
                }

                // Every tick refreshes the log tab from the receiver and the settings.
                if (logFragment != null)
                    logFragment.LoadReceiverInfo(_zenithReceiver, _xmlSettingsFile);
            }
            finally
            {
                if (timerPollingActive)
                    TimerPolling.Start();
            }
        }
        #endregion

        #region Battery

        public void DoCheckBatteryLevel(bool DoStopPolling, bool printToast = false)
        {
            if (_zenithReceiver != null && _zenithReceiver.IsConnected)
            {
                // The timer, and polling when DoStopPolling is true, are off during the query and
                // restarted in finally even if the read throws.
                SetPollingAndTimer(false, DoStopPolling);
                try
                {
                    byte level;
                    // A failed read sets the level to null; the icon keeps its last image.
                    if (_zenithReceiver.IsConnected && _zenithReceiver.GetBatteryLevel(out level))
                        SetBatteryLevel(level);
                    else
                        ZenithReceiverBatteryLevel = null;
                }
                finally
                {
                    SetPollingAndTimer(true, DoStopPolling);
                }
            }

            // On the UI thread, as from the battery button, RunOnUiThread runs SetBatteryLevel at
            // once, so the toast shows the new level; from the timer thread the store is posted,
            // and this check may see the previous value.
            if (printToast && ZenithReceiverBatteryLevel.HasValue)
                RunOnUiThread(() => MIRITIA.Components.UI.Toast.MakeText(Android.App.Application.Context, ResourceStrings.ReadPrefixedString(6766) + ZenithReceiverBatteryLevel.ToString() + ResourceStrings.ReadPrefixedString(6797), Android.Widget.ToastLength.Long).Show());
        }
        private void SetBatteryLevel(int level)
        {
            RunOnUiThread(() => UpdateBatteryIcon(level));
        }
        private void UpdateBatteryIcon(int level)
        {
            ZenithReceiverBatteryLevel = level;
            int icon;
            // Thresholds: 90 and up full, 70–89 the 75 icon, 50–69 the 50 icon, 21–49 the 25 icon,
            // 20 and below empty. For example, 85 gives the 75 icon and 20 the empty one.
            if (ZenithReceiverBatteryLevel >= 90)
                icon = Resource.Drawable.Status_Battery_100;
            else if (ZenithReceiverBatteryLevel >= 70)
                icon = Resource.Drawable.Status_Battery_75;
            else if (ZenithReceiverBatteryLevel >= 50)
                icon = Resource.Drawable.Status_Battery_50;
            else if (ZenithReceiverBatteryLevel > 20)
                icon = Resource.Drawable.Status_Battery_25;
            else
                icon = Resource.Drawable.Status_Battery_0;

            SetActionButtonIcon(MenuReceiverBattery, icon);
        }
        #endregion

        #region License & Preferences

        private void ReadEndUserLicense()
        {
            // The license screen gets the stored language; its result comes back as
            // REQUEST_LICENSE.
            Intent intent = new Intent(this, typeof(License.EndUserLicense));
            intent.PutExtra(ResourceStrings.ReadPrefixedString(6471), GetLanguage(this));
            StartActivityForResult(intent, REQUEST_LICENSE);
        }
        public static bool GetEndUserLicense(Context context)
        {
            // Acceptance is read from one preferences file and the version from another; a build
            // newer than the saved version forces false.
            ISharedPreferences pref = context.GetSharedPreferences(ResourceStrings.ReadPrefixedString(4531), FileCreationMode.Private);
            bool accepted = pref.GetBoolean(ResourceStrings.ReadPrefixedString(6482), false);
            if (IsNewVersion(context))
                accepted = false;
            return accepted;
        }
        public static bool IsNewVersion(Context context)
        {
            Version currentVersion = new Version(APPLICATION_VERSION);
            ISharedPreferences pref = context.GetSharedPreferences("Zenith30Assistant", FileCreationMode.Private);
            // The default (no version stored yet) is a hidden string that reads as no version: it
            // counts as older than any.
            Version savedVersion;
            if (!Version.TryParse(pref.GetString("appVersion", ResourceStrings.ReadPrefixedString(6511)), out savedVersion))
                return true;
            return savedVersion < currentVersion;
        }
        public static void SetEndUserLicense(Context context)
        {
            // Writes the acceptance flag that GetEndUserLicense reads; the flag stays stored, but
            // GetEndUserLicense ignores it whenever IsNewVersion returns true.
            ISharedPreferences pref = context.GetSharedPreferences(ResourceStrings.ReadPrefixedString(4531), FileCreationMode.Private);
            ISharedPreferencesEditor prefEdit = pref.Edit();
            prefEdit.PutBoolean(ResourceStrings.ReadPrefixedString(6482), true);
            prefEdit.Commit();
        }
        public static string GetLanguage(Context context)
        {
            ISharedPreferences pref = context.GetSharedPreferences(ResourceStrings.ReadPrefixedString(4531), FileCreationMode.Private);
            // Falls back to English when no language is stored.
            return pref.GetString(ResourceStrings.ReadPrefixedString(6526), MIRITIA.LanguageManager.LANGUAGE_ENGLISH);
        }
        #endregion

        #region Styles & Progress

        public static void SetThemesAndStyles()
        {
            // Static, and sets process-wide StyleManager values; OnCreate calls it before
            // SetContentView.
            StyleManager.Application_Theme = Resource.Style.AppTheme;
            StyleManager.Application_Style = ApplicationStyle.Default;
            StyleManager.Dialog_Style = Resource.Style.DialogStyle;
            StyleManager.DialogProgress_Style = Resource.Style.DialogProgressStyle;
            StyleManager.DialogTitle_Style = Resource.Style.DialogTitleStyle;
            StyleManager.DialogMenu_Style = Resource.Style.DialogMenuStyle;

            ControllerModel controllerModel = MIRITIA.CoreAndroid.Device.ControllerModel;
            // Small-screen controller models get the compact toast style.
            if (controllerModel == ControllerModel.SmallScreen || controllerModel == ControllerModel.SmallScreenRugged)
                StyleManager.Toast_Style = Resource.Style.ToastStyle_Compact;
            else
                StyleManager.Toast_Style = Resource.Style.ToastStyle_Normal;

            Android.Graphics.Color accentColor = Android.App.Application.Context.Resources.GetColor(Resource.Color.colorAccent);
            // The toast background is the accent color with alpha 180 of 255, about 71% opaque.
            StyleManager.Toast_BackgroundStyle = System.Drawing.Color.FromArgb(180, accentColor.R, accentColor.G, accentColor.B).ToArgb();
            StyleManager.TextChecked_Style = Resource.Style.BoldFont;
            StyleManager.TextUnChecked_Style = Resource.Style.NormalFontDisabled;
            StyleManager.NormalFont = Resource.Style.NormalFont;
            StyleManager.NormalFontSmall = Resource.Style.NormalFontSmall;
            StyleManager.NormalFontXSmall = Resource.Style.NormalFontXSmall;
            StyleManager.BoldFont = Resource.Style.BoldFont;
            StyleManager.BoldFont_Blue = Resource.Style.BoldFont_Blue;
            StyleManager.BoldFont_White = Resource.Style.BoldFont_White;
            StyleManager.BoldFontLarge = Resource.Style.BoldFontLarge;
            StyleManager.DialogPickDate_Style = Resource.Style.DialogPickDateStyle;
            StyleManager.ProgressBarStyle = Resource.Drawable.ProgressBarDrawable;
            StyleManager.BottomBarButtonStyle = Resource.Style.BottomBarButton;
            StyleManager.SelectionColor = Resource.Color.colorSelection;
            StyleManager.DimNormalFont = Resource.Dimension.NormalFontSize;
            StyleManager.BoldFontSmallDisabled = Resource.Style.BoldFontSmallDisabled;
            StyleManager.CursorColor = accentColor.ToArgb();
        }
        private void OnGPSProgress(GPSReceiver receiver, int progress)
        {
            // Forwards receiver progress only while ApplyProfile_Proc has set a callback; outside
            // that window the events are dropped.
            if (UpdateGPSProgressProc != null)
                UpdateGPSProgressProc(progress);
        }
        public void SetGPSProgressProc(ProgressDialogTaskUpdateProgressProc proc)
        {
            UpdateGPSProgressProc = proc;
        }
        #endregion
    }
}
