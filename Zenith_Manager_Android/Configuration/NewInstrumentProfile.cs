using System;
using System.Collections;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using App.Gps.Settings;
using Android.Support.Design.Widget;
using Android.Views;
using MIRITIA.Components.UI;
using Zenith_Manager_Android.Components;
using Zenith_Manager_Android.GPS;
using Zenith_Manager_Android.Instruments;
using Zenith_manager_Android.Profile;
using MIRITIA.Instruments.GPS;
using MIRITIA.Topo.GPS;

namespace Zenith_Manager_Android.Configuration
{
    /// <summary>
    /// The profile wizard. New (extra 5184 true) starts from the connected receiver's profile; Load
    /// (false) from the saved profile picked at the top. It shows the pages that fit the profile:
    /// the parameters, the radio or GPRS link of its RTK device, and the base start for a base.
    /// Ok writes the pages into the profile, keeps it in the saved list and returns it (4987) with
    /// its place in the list (5004); Cancel returns nothing.
    /// </summary>
    [Activity(Label = "NewInstrumentProfile")]
    public class NewInstrumentProfile : BaseActivity, ToolBar.IOnBarListener
    {
        public const int REQUEST_PROVIDERS = 1;
        public const int REQUEST_NTRIPSERVERS = 2;
        public const int REQUEST_MOUNTPOINTS = 3;
        public const int REQUEST_RADIOCHANNELS = 4;

        private const short BUTTON_CANCEL = 0;
        private const short BUTTON_OK = 1;

        public List<string> labelList = new List<string> { "Instrument", "Connection", "RTK", "Radio", "GPRS", "Parameters", "Base" };
        public string[] gpsModelInfo;
        public bool isToRemoteBase;
        public bool isConvertToStation;
        public int captureRTKChannelRequest = REQUEST_RADIOCHANNELS;

        public NewProfile_PageParamFragment paramPage;
        public NewProfile_PageRTKRadioFragment rtkRadioPage;
        public NewProfile_PageRTKGPRSFragment gprsPage;
        public NewProfile_PageStartBaseFragment M;

        private InstrumentProfile m_Profile;
        private bool m_bNew;
        private int m_Index = -1;
        private PanelTextInput edtName;
        private PanelComboInput cbProfiles;
        private AdvanceViewPager viewPager;
        private TabLayout tabLayout;

        public NewInstrumentProfile() : base(AppBarOptions.NeedMenu) { }

        #region Names the pages use
        public GPSReceiver receiverInfo { get { return MainActivity.AppActivity.ZenithReceiver; } }
        public GPSReceiver gpsModelFirmware { get { return receiverInfo; } }
        public GPSReceiver Profile { get { return receiverInfo; } }

        public InstrumentProfile instrumentProfile { get { return m_Profile; } }
        public InstrumentProfile InstrumentProfile { get { return m_Profile; } }
        public InstrumentProfile c963a76353c79905cc42337821e575988 { get { return m_Profile; } }

        public NewInstrumentProfile rtkProfile { get { return this; } }
        public NewInstrumentProfile InstrumentProfileRTK { get { return this; } }
        public NewInstrumentProfile c4f51fc7c4d16090827fc5e81db3e5215 { get { return this; } }

        public NewInstrumentProfile instrumentTypeProfile { get { return this; } }
        public NewInstrumentProfile InstrumentType { get { return this; } }
        public NewInstrumentProfile c064da03c466f5e408e39be72fd00228b { get { return this; } }

        public List<string> c85f0a042726fc11797000f825ea550d5 { get { return labelList; } }
        public List<string> Messages { get { return labelList; } }
        public bool c96fdb2a83c4fdc16563b7ca7ecad1916 { get { return receiverInfo.ModelID == GNSSModel.ZalnolixZenith25 || receiverInfo.ModelID == GNSSModel.ZalnolixZenith25PRO; } }
        public bool c015a38e0ae62003cfc215009bbbb6f2c { get { return receiverInfo.ModelID == GNSSModel.ZalnolixZenith40; } }
        public int cd82ce22a1aea9a3fce0781aa3a4f7fdb { get { return REQUEST_MOUNTPOINTS; } }
        public int cf2a3e0da46c59710aef93b7d0b5bf548 { get { return REQUEST_NTRIPSERVERS; } }
        public int c5170bfeb9e34e0ef02b0135591c507f0 { get { return REQUEST_PROVIDERS; } }

        public RTKDevice GetRTKDevice()
        {
            return ((InstrumentProfileGPS)m_Profile).RTKSettings.RTKDevice;
        }

        public Zenith_manager_Android.Profile.InstrumentType GetInstrumentType()
        {
            return m_Profile.InstrumentType;
        }

        /// <summary>
        /// Gives the profile the caster picked on the GPRS page, so the receiver asks that caster.
        /// </summary>
        public void c4136d1c1fb4bf719e0df4b0e81d0ea59(InstrumentProfileGPS profile)
        {
            NTRIPServer server = SelectedNTRIPServer();
            if (server != null)
                profile.RTKSettings.NTRIPServer = server;
        }
        #endregion

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.newinstrumentprofile);

            m_bNew = Intent.GetBooleanExtra(ResourceStrings.ReadPrefixedString(5184), true);
            gpsModelInfo = new string[] { receiverInfo.ModelName, receiverInfo.SerialReceiver, receiverInfo.Firmware, receiverInfo.ModelName + " " + receiverInfo.Firmware };

            AppBar.Title = ResourceStrings.ReadPrefixedString(m_bNew ? 6564 : 6583);
            AppBar.SetAppIcon();
            BottomBar.AddButton(BottomBarButton.Cancel);
            BottomBar.AddButton(BottomBarButton.OK);
            BottomBar.RegisterBarListener(this);

            edtName = FindViewById<PanelTextInput>(Resource.Id.edtProfileName);
            edtName.Caption = "Name";
            cbProfiles = FindViewById<PanelComboInput>(Resource.Id.cbProfiles);
            cbProfiles.Caption = "Profile";
            viewPager = FindViewById<AdvanceViewPager>(Resource.Id.vpNewProfile);
            tabLayout = FindViewById<TabLayout>(Resource.Id.tabsNewProfile);
            viewPager.PageSelected += (sender, e) =>
            {
                if (M != null && e.Position == viewPager.Adapter.Count - 1)
                    M.FillBaseCoordinates();
            };

            if (m_bNew)
            {
                cbProfiles.Visibility = ViewStates.Gone;
                SetProfile(receiverInfo.profileGPS.Clone(), -1);
                return;
            }

            List<InstrumentProfile> profiles = MainActivity.AppActivity.instrumentProfiles;
            ArrayList names = new ArrayList();
            foreach (InstrumentProfile profile in profiles)
                names.Add(profile.Name);
            cbProfiles.ComboComponent.SetSpinner(cbProfiles.Caption, names, 0);
            cbProfiles.ComboComponent.ItemSelected += (sender, e) =>
            {
                if (e.Position >= 0 && e.Position < profiles.Count && e.Position != m_Index)
                    SetProfile(((InstrumentProfileGPS)profiles[e.Position]).Clone(), e.Position);
            };
            SetProfile(((InstrumentProfileGPS)profiles[0]).Clone(), 0);
        }

        /// <summary>
        /// Makes the profile the one being edited and builds the pages that fit it.
        /// </summary>
        private void SetProfile(InstrumentProfileGPS profile, int index)
        {
            m_Profile = profile;
            m_Index = index;
            edtName.EditComponent.Text = profile.Name;
            isToRemoteBase = profile.InstrumentType == Zenith_manager_Android.Profile.InstrumentType.itGPSBase;

            TabPageAdapter adapter = new TabPageAdapter(SupportFragmentManager);
            paramPage = new NewProfile_PageParamFragment(this);
            adapter.AddFragment(paramPage, labelList[5]);
            rtkRadioPage = null;
            gprsPage = null;
            M = null;
            RTKDevice device = profile.RTKSettings.RTKDevice;
            if (device == RTKDevice.rtkRadioInternal || device == RTKDevice.rtkRadioExternal)
            {
                rtkRadioPage = new NewProfile_PageRTKRadioFragment(this);
                adapter.AddFragment(rtkRadioPage, labelList[3]);
            }
            else if (device == RTKDevice.rtkGPRSInternal || device == RTKDevice.rtkGPRSExternal)
            {
                gprsPage = new NewProfile_PageRTKGPRSFragment(this);
                adapter.AddFragment(gprsPage, labelList[4]);
            }
            if (profile.InstrumentType == Zenith_manager_Android.Profile.InstrumentType.itGPSBase)
            {
                M = new NewProfile_PageStartBaseFragment(this);
                adapter.AddFragment(M, labelList[6]);
            }
            viewPager.Adapter = adapter;
            viewPager.OffscreenPageLimit = adapter.Count;
            tabLayout.SetupWithViewPager(viewPager);
        }

        public void OnBarItemClicked(ToolBar sender, int position)
        {
            if (sender != BottomBar)
                return;
            if (position == BUTTON_CANCEL)
            {
                SetResult(Result.Canceled);
                Finish();
            }
            else if (position == BUTTON_OK)
                SaveProfile();
        }

        /// <summary>
        /// A profile needs a name. A new one is added to the saved list; a loaded one keeps its
        /// place.
        /// </summary>
        private void SaveProfile()
        {
            if (edtName.EditComponent.Text == null || edtName.EditComponent.Text.Trim().Length == 0)
            {
                MIRITIA.Components.UI.Messages.MessageWarningOK(this, MainActivity.APPLICATION_NAME, "Name required.");
                return;
            }

            InstrumentProfileGPS profile = (InstrumentProfileGPS)m_Profile;
            profile.Name = edtName.EditComponent.Text.Trim();
            ReadPages(profile);

            List<InstrumentProfile> profiles = MainActivity.AppActivity.instrumentProfiles;
            if (m_bNew)
            {
                profiles.Add(profile);
                m_Index = profiles.Count - 1;
                new InstrumentsProfiles().SaveProfilesList(profiles);
            }

            Intent intent = new Intent();
            intent.PutExtra(ResourceStrings.ReadPrefixedString(4987), (Java.IO.ISerializable)profile);
            intent.PutExtra(ResourceStrings.ReadPrefixedString(5004), m_Index);
            SetResult(Result.Ok, intent);
            Finish();
        }

        /// <summary>
        /// Writes what the pages show into the profile.
        /// </summary>
        private void ReadPages(InstrumentProfileGPS profile)
        {
            if (paramPage != null && paramPage.view != null)
            {
                profile.AntennaSettings.Height = paramPage.edtHAntenna.EditComponent.Value;
                profile.GPSSettings.CutOffAngle = (short)paramPage.edtCutOffAngle.EditComponent.Value;
                profile.GPSSettings.UseGlonass = paramPage.swUseGlonass.SwitchComponent.Checked;
                profile.GPSSettings.UseBeiDou = paramPage.swUseBeiDou.SwitchComponent.Checked;
                profile.GPSSettings.UseGalileo = paramPage.swUseGalileo.SwitchComponent.Checked;
                profile.GPSSettings.UseSBAS = paramPage.swUseSBAS.SwitchComponent.Checked;
                profile.GPSSettings.UseGPSL2CSignal = paramPage.swUseGPSL2CSignal.SwitchComponent.Checked;
                GPSUpdateFrequency[] frequencies = { GPSUpdateFrequency.everySecond, GPSUpdateFrequency.twoTimesForSecond, GPSUpdateFrequency.fiveTimesForSecond, GPSUpdateFrequency.tenTimesForSecond, GPSUpdateFrequency.twentyTimesForSecond };
                int index = paramPage.cbUpdateFreq.ComboComponent.SelectedItemPosition;
                if (index >= 0 && index < frequencies.Length)
                    profile.GPSSettings.UpdateFrequency = (short)frequencies[index];
            }

            if (gprsPage != null && gprsPage.view != null)
            {
                ArrayList providers = new ArrayList();
                InstrumentsProfiles.LoadProvidersList(providers);
                int index = gprsPage.cbProvider.ComboComponent.SelectedItemPosition;
                if (index >= 0 && index < providers.Count)
                    profile.RTKSettings.Provider = (GSMProvider)providers[index];
                NTRIPServer server = SelectedNTRIPServer();
                if (server != null)
                    profile.RTKSettings.NTRIPServer = server;
                profile.RTKSettings.CurrentMountpoint = gprsPage.edtMountpoint.EditComponent.Text;
                profile.RTKSettings.NetworkType = gprsPage.RTKNetworkType;
                profile.RTKSettings.MessageType = gprsPage.RTKMessageType;
                profile.RTKSettings.SendGPUID = gprsPage.swSendGPUID.SwitchComponent.Checked;
                profile.RTKSettings.GPUIDJobID = gprsPage.GetGPUIDJobID();
                profile.RTKSettings.GPUIDUserID = gprsPage.GetGPUIDUserID();
            }

            if (rtkRadioPage != null && rtkRadioPage.view != null)
            {
                profile.RTKSettings.RadioChannel = (short)rtkRadioPage.cbRadioChannels.ComboComponent.SelectedItemPosition;
                profile.RTKSettings.RadioFrequenceList = rtkRadioPage.radioFrequencies;
                profile.RTKSettings.RadioMode = rtkRadioPage.RTKRadioMode;
                profile.RTKSettings.RadioSpacing = rtkRadioPage.RTKRadioSpacing;
                profile.RTKSettings.RadioPower = rtkRadioPage.RTKRadioPower;
                profile.RTKSettings.MessageType = rtkRadioPage.RTKMessageType;
                profile.RTKSettings.RadioFEC = rtkRadioPage.FecSwitch.SwitchComponent.Checked;
                profile.RTKSettings.UseBaseID = rtkRadioPage.swSetBaseID.SwitchComponent.Checked;
                profile.RTKSettings.BaseID = rtkRadioPage.edtBaseID.EditComponent.Value.ToString();
                profile.RTKSettings.FCCUse = rtkRadioPage.swUseFCC.SwitchComponent.Checked;
                profile.RTKSettings.FCCCallSignInterval = (short)rtkRadioPage.edtFCCCallSignInterval.EditComponent.Value;
                profile.RTKSettings.FCCCallSignID = rtkRadioPage.edtFCCCallSignID.EditComponent.Text;
            }

            if (M != null && M.view != null)
            {
                profile.BaseGPSPosition = new GPSPosition(M.latitudeInput.EditComponent.Value, M.longitudeInput.EditComponent.Value, M.heightInput.EditComponent.Value);
                profile.GPSSettings.LogDataPP = M.logDataSwitch.SwitchComponent.Checked;
            }
        }

        private NTRIPServer SelectedNTRIPServer()
        {
            if (gprsPage == null || gprsPage.view == null)
                return null;
            ArrayList servers = new ArrayList();
            InstrumentsProfiles.LoadNTRIPServersList(servers);
            int index = gprsPage.cbNTRIP.ComboComponent.SelectedItemPosition;
            if (index >= 0 && index < servers.Count)
                return (NTRIPServer)servers[index];
            return null;
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            switch (requestCode)
            {
                case REQUEST_PROVIDERS:
                    if (gprsPage != null)
                        gprsPage.LoadProviders();
                    break;
                case REQUEST_NTRIPSERVERS:
                    if (gprsPage != null)
                        gprsPage.LoadNTRIPServers();
                    break;
                case REQUEST_MOUNTPOINTS:
                    Mountpoint mountpoint = resultCode == Result.Ok ? data.GetSerializableExtra(MountPoints.EXTRA_MOUNTPOINT) as Mountpoint : null;
                    if (gprsPage != null && mountpoint != null)
                        gprsPage.SetMountPoint(mountpoint);
                    break;
                case REQUEST_RADIOCHANNELS:
                    // RadioFrequences answers Canceled whichever button closes it: its list is
                    // read from the extras.
                    if (rtkRadioPage != null && data != null && data.GetStringExtra(RadioFrequences.PARAM_FREQ_LIST) != null)
                    {
                        rtkRadioPage.radioFrequencies = data.GetStringExtra(RadioFrequences.PARAM_FREQ_LIST);
                        rtkRadioPage.radioSpacingIndex = data.GetIntExtra(RadioFrequences.PARAM_RADIOSPACING_INDEX, rtkRadioPage.radioSpacingIndex);
                        rtkRadioPage.LoadChannels(true);
                    }
                    break;
            }
        }
    }
}
