/*
 * Shows and edits the RTK radio settings of an instrument profile: protocol, channel, spacing,
 * power, FEC, message format, base ID and FCC call sign options. OnCreateView wires the controls
 * and calls FillRTKRadio, which copies the profile's stored RTK settings into fields, converts
 * stored device values to spinner positions, builds the spinners and sets what is visible from the
 * RTK device source, the remote-base flag, the instrument type and the firmware.
 * LoadZalnolixRadioSettings can later overwrite those fields and selections with values read from
 * the receiver. OnPause copies the controls back into the fields, and the public properties turn
 * spinner positions back into device values, e.g. power position 1 gives 500. For a remote base
 * with an internal radio, channel changes go through a password dialog that, on a match, starts a
 * separate activity for a result.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using Android.Bluetooth;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using MIRITIA.Components.UI;
using Zenith_Manager_Android.GPS;
using Zenith_manager_Android.Profile;
using Android.Content;
using App.Gps.Settings;
using MIRITIA.Instruments.GPS;

namespace Zenith_Manager_Android.Configuration
{
    public class NewProfile_PageRTKRadioFragment : Fragment
    {
        /// <summary>
        /// Compared in ok_passwTDHClick with the trimmed text typed into the password dialog before
        /// the frequency editor is opened.
        /// </summary>
        const string rtk_default_pwd = "<CHANNEL_UNLOCK_PASSWORD>";


        /// <summary>
        /// Root view inflated in OnCreateView and returned to the host activity.
        /// </summary>
        public View view;   // Our view

        private NewInstrumentProfile newInstrumentProfile;

        ArrayList _RTKRadioFrequenceList;
        /// <summary>
        /// Display labels for the channel spinner, rebuilt by LoadChannels; Finish_RTKChannels uses
        /// its Count to clamp the channel index.
        /// </summary>
        ArrayList _RTKRadioChannelList;

        private PanelLabelInput panelGPSModel;
        public PanelComboInputActionButton cbRadioSpacing;
        public PanelComboInput cbRadioPower;
        public PanelComboInputActionButton cbRadioChannels;
        public PanelComboInput cbRadioProtocol;
        public PanelComboInput cbDataFormat;
        public PanelSwitchInput FecSwitch;
        public PanelSwitchInput swSetBaseID;
        public PanelUpDownIntegerInput edtBaseID;
        public PanelTextInput edtBaseIDText;
        TextView tvBaseIDHexNumber;

        Separator separatorFCC;
        Separator separatorGeneral;
        public PanelSwitchInput swUseFCC;
        public PanelUpDownIntegerInput edtFCCCallSignInterval;
        TextView tvFCCCallSignID;
        public PanelTextInput edtFCCCallSignID;

        /// <summary>
        /// Spinner positions, not device values: FillRTKRadio fills them from stored settings
        /// through the FromGNSS converters, FillRTKChannels and LoadChannels reset out-of-range
        /// ones to 0, and OnPause refreshes them from the controls.
        /// </summary>
        int _pRTKRadioMode;
        /// <summary>
        /// Internal so that code holding the profile's rtkRadioPage can read or set them, as
        /// LoadZalnolixRadioSettings does for the channel.
        /// </summary>
        internal int radioSpacingIndex, _pRTKRadioPower, _pRTKMessageType, _pRTKRadioChannel;
        bool _FEC;

        bool _useBaseID, _useFCC;
        short _FCCCallSignInterval;

        PanelPasswordInput edtPassword;
        /// <summary>
        /// Base ID kept as text; FillRTKRadio parses it for the numeric editor and also puts the
        /// raw text in edtBaseIDText.
        /// </summary>
        string _BaseID = "0000";
        string _FCCCallSignID = "";
        /// <summary>
        /// Channel frequencies joined by '|', one entry per channel index, with an empty string
        /// meaning no channel list. LoadChannels splits it for the spinner, and ok_passwTDHClick
        /// passes it to the frequency editor.
        /// </summary>
        internal string radioFrequencies = "";

        /// <summary>
        /// Public parameterless constructor, as Android needs for recreating fragments; it sets no
        /// profile and creates neither list.
        /// </summary>
        public NewProfile_PageRTKRadioFragment() { }

        /// <summary>
        /// Stores the profile the page reads settings and device state from, and creates the
        /// channel list that LoadChannels clears and refills.
        /// </summary>
        public NewProfile_PageRTKRadioFragment(NewInstrumentProfile p)
        {
            this.newInstrumentProfile = p;
            _RTKRadioChannelList = new ArrayList();
            _RTKRadioFrequenceList = new ArrayList();
        }

        /// <summary>
        /// Inflates the layout, looks up each control, sets captions and limits, attaches handlers
        /// and finally calls FillRTKRadio. Any exception in that block is caught and ignored, so
        /// the inflated view is returned even if setup stopped partway.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.config_NewInstrumentRTKRadio_Layout, container, false);
            try
            {
                panelGPSModel = view.FindViewById<PanelLabelInput>(Resource.Id.panelGPSModel);
                panelGPSModel.Caption = newInstrumentProfile.gpsModelInfo[3]; // Update from Settings or RTK Device




                cbRadioChannels = view.FindViewById<PanelComboInputActionButton>(Resource.Id.cbRadioChannels);
                cbRadioChannels.Caption = "Channel";
                cbRadioChannels.ComboComponent.ItemSelected += cbRadioChannels_ItemSelected; 
                // The channel and spacing action buttons share btnChannelsList_Clicked, which acts
                // only for a remote base with an internal radio.
                cbRadioChannels.ComboComponent.OnActionButtonClick += btnChannelsList_Clicked; 


                cbRadioProtocol = view.FindViewById<PanelComboInput>(Resource.Id.cbRadioProtocol);
                cbRadioProtocol.Caption = "Protocol";
                cbRadioProtocol.ComboComponent.ItemSelected += cbRadioProtocol_ItemSelected;


                cbRadioSpacing = view.FindViewById<PanelComboInputActionButton>(Resource.Id.cbRadioSpacing);
                cbRadioSpacing.Caption = "Spacing";
                cbRadioSpacing.ComboComponent.OnActionButtonClick += btnChannelsList_Clicked;

                cbRadioPower = view.FindViewById<PanelComboInput>(Resource.Id.cbRadioPower);
                cbRadioPower.Caption = "Power";

                FecSwitch = view.FindViewById<PanelSwitchInput>(Resource.Id.swFEC);
                FecSwitch.Caption = ResourceStrings.ReadPrefixedString(42793);



                cbDataFormat = view.FindViewById<PanelComboInput>(Resource.Id.cbDataFormat);
                cbDataFormat.Caption = "Message Type";
                cbDataFormat.ComboComponent.ItemSelected += cbDataFormat_ItemSelected;

                swSetBaseID = view.FindViewById<PanelSwitchInput>(Resource.Id.swSetBaseID);
                swSetBaseID.Caption = "Set Base ID";
                swSetBaseID.SwitchComponent.OnChangedValue += swSetBaseID_OnChangedValue;

                edtBaseID = view.FindViewById<PanelUpDownIntegerInput>(Resource.Id.edtBaseID);
                edtBaseID.Caption = "Base ID";

                edtBaseIDText = view.FindViewById<PanelTextInput>(Resource.Id.edtBaseIDText);
                edtBaseIDText.Caption = "Base ID";
                // Four-character text form of the base ID; OnPause reads it instead of the numeric
                // editor when the message position is 2.
                edtBaseIDText.EditComponent.SetLenght(4);
                edtBaseIDText.EditComponent.Text = "0000";

                // Limits are enforced, but MinValue and MaxValue for the base ID are set later by
                // cbDataFormat_ItemSelected according to the chosen message format.
                edtBaseID.EditComponent.CheckMinValue = true;
                edtBaseID.EditComponent.CheckMaxValue = true;

                tvBaseIDHexNumber = view.FindViewById<TextView>(Resource.Id.tvBaseIDHexNumber);

                swUseFCC = view.FindViewById<PanelSwitchInput>(Resource.Id.swUseFCC);
                swUseFCC.Caption = "Use FCC";
                swUseFCC.SwitchComponent.OnChangedValue += swUseFCC_OnChangedValue;

                edtFCCCallSignInterval = view.FindViewById<PanelUpDownIntegerInput>(Resource.Id.edtFCCCallSignInterval);
                edtFCCCallSignInterval.Caption = "Call Sign Interval";
                // The call sign interval is held to 0..30 by the checks enabled below.
                edtFCCCallSignInterval.EditComponent.MinValue = 0;
                edtFCCCallSignInterval.EditComponent.MaxValue = 30;

                edtFCCCallSignInterval.EditComponent.CheckMinValue = true;
                edtFCCCallSignInterval.EditComponent.CheckMaxValue = true;

                tvFCCCallSignID = view.FindViewById<TextView>(Resource.Id.tvFCCCallSignID);
                tvFCCCallSignID.Text = "sent every 30 minutes";

                edtFCCCallSignID = view.FindViewById<PanelTextInput>(Resource.Id.edtFCCCallSignID);
                edtFCCCallSignID.Caption = "Call Sign ID";
                edtFCCCallSignID.EditComponent.Text = "Call Sign ID";

                separatorFCC = view.FindViewById<Separator>(Resource.Id.separatorFCC);
                separatorGeneral = view.FindViewById<Separator>(Resource.Id.separatorGeneral);

                // Runs after every lookup above because FillRTKRadio and the handlers it calls
                // touch nearly every control.
                FillRTKRadio();
            }
            catch (Exception)
            {

            }

            return view;
        }


        /// <summary>
        /// Copies the controls' current state into the fields, so a later FillRTKChannels or
        /// LoadChannels starts from what the user chose. A null edtFCCCallSignID means OnCreateView
        /// never looked up the late controls, so nothing is read.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
            if (edtFCCCallSignID == null)
            {
                return;
            }

            // Save Internally
            _pRTKRadioMode = cbRadioProtocol.ComboComponent.SelectedItemPosition;
            radioSpacingIndex = cbRadioSpacing.ComboComponent.SelectedItemPosition;
            _pRTKRadioPower = cbRadioPower.ComboComponent.SelectedItemPosition;
            _pRTKMessageType = cbDataFormat.ComboComponent.SelectedItemPosition;
            _pRTKRadioChannel = cbRadioChannels.ComboComponent.SelectedItemPosition;


            _useBaseID = swSetBaseID.SwitchComponent.Checked;

            // Position 2 is CMR in the list built by FillRTKChannels; for it the base ID comes
            // from the text field, otherwise the numeric editor's value is turned into a string.
            if (_pRTKMessageType == 2)
                _BaseID = edtBaseIDText.EditComponent.Text;
            else
                _BaseID = edtBaseID.EditComponent.Value.ToString();

            _useFCC = swUseFCC.SwitchComponent.Checked;
            // The editor is held to 0..30, which fits a short; Convert.ToInt16 throws
            // OverflowException for a value outside the short range.
            _FCCCallSignInterval = System.Convert.ToInt16(edtFCCCallSignInterval.EditComponent.Value);
            _FCCCallSignID = edtFCCCallSignID.EditComponent.Text;

        }

        /// <summary>
        /// Loads the stored RTK settings into the page in a fixed order: visibility and input modes
        /// by device, stored values into fields, spinners built from those fields, switches and
        /// text edits, the FCC group, and last a call to swSetBaseID_OnChangedValue to line up the
        /// separators. InstrumentProfile is cast to InstrumentProfileGPS and its RTKSettings is
        /// read directly, so both must be non-null when this runs.
        /// </summary>
        public void FillRTKRadio()
        {

            Zenith_manager_Android.Profile.RTKDevice rtkDeviceSource = newInstrumentProfile.InstrumentProfileRTK.GetRTKDevice();

            InstrumentProfileGPS instGPS = ((InstrumentProfileGPS)newInstrumentProfile.InstrumentProfile);

            // An external radio on a remote base hides the model label and channel spinner; every
            // other combination shows them.
            if (rtkDeviceSource == Zenith_manager_Android.Profile.RTKDevice.rtkRadioExternal )
            {
                if (newInstrumentProfile.isToRemoteBase == true)
                {
                    this.panelGPSModel.Visibility = ViewStates.Gone;
                    this.cbRadioChannels.Visibility = ViewStates.Gone;
                }
                else
                {
                    this.panelGPSModel.Visibility = ViewStates.Visible;
                    this.cbRadioChannels.Visibility = ViewStates.Visible;
                }
            }
            else
            {
                this.panelGPSModel.Visibility = ViewStates.Visible;
                this.cbRadioChannels.Visibility = ViewStates.Visible;
            }


            if (newInstrumentProfile.isConvertToStation)
            {
                this.cbRadioChannels.Separator_Visibility = ViewStates.Gone;
            }
            else
            {
                this.cbRadioChannels.Separator_Visibility = ViewStates.Visible;
            }

            // If the device is not external, disable channel selection
            if (newInstrumentProfile.isToRemoteBase == true && newInstrumentProfile.InstrumentProfileRTK.GetRTKDevice() == Zenith_manager_Android.Profile.RTKDevice.rtkRadioInternal)
            {
                // The same condition gates the password dialog in btnChannelsList_Clicked, so for
                // this case the channel spinner is text only and channel editing goes through that
                // dialog.
                this.cbRadioChannels.ComboComponent.ComboInputMode = MIRITIA.Components.UI.ComboInputMode.Textual;
            } else {

                this.cbRadioChannels.ComboComponent.ComboInputMode = MIRITIA.Components.UI.ComboInputMode.EditText;
            }


            if (newInstrumentProfile.isToRemoteBase == true && newInstrumentProfile.InstrumentProfileRTK.GetRTKDevice() == Zenith_manager_Android.Profile.RTKDevice.rtkRadioInternal)
            {
                // Spacing becomes a read-only combo in that case; the cast to TextEdit gives
                // access to its ReadOnly flag.
                this.cbRadioSpacing.ComboComponent.ComboInputMode = MIRITIA.Components.UI.ComboInputMode.ComboBox;
                ((MIRITIA.Components.UI.TextEdit)this.cbRadioSpacing.ComboComponent).ReadOnly = true;
            }
            else
            {
                this.cbRadioSpacing.ComboComponent.ComboInputMode = MIRITIA.Components.UI.ComboInputMode.EditText;
            }



                // Stored channel index; LoadChannels later resets it to 0 if it falls outside the
                // built list.
                _pRTKRadioChannel = instGPS.RTKSettings.RadioChannel;

            // Frequencies already set, for example by LoadZalnolixRadioSettings, are kept. The
            // stored list is copied only while the field is still empty.
            if (radioFrequencies == "" && (instGPS != null) && (instGPS.RTKSettings != null) && (instGPS.RTKSettings.RadioFrequenceList.Length > 0))
            {
                radioFrequencies = instGPS.RTKSettings.RadioFrequenceList;
            }


            // Converters turn device values into spinner positions, e.g. stored power 500 becomes
            // position 1 and spacing 3 becomes position 2; unknown values fall back to position 0.
            _pRTKRadioMode = RTKRadioModeFromGNSS(instGPS.RTKSettings.RadioMode);
            radioSpacingIndex = RTKRadioSpacingFromGNSS(instGPS.RTKSettings.RadioSpacing);
            _pRTKRadioPower = RTKRadioPowerFromGNSS(instGPS.RTKSettings.RadioPower);
            _FEC = instGPS.RTKSettings.RadioFEC;
            _pRTKMessageType = RTKMessageTypeFromGNSS(instGPS.RTKSettings.MessageType);

            _useBaseID = instGPS.RTKSettings.UseBaseID;
            _BaseID = instGPS.RTKSettings.BaseID;

            _useFCC = instGPS.RTKSettings.FCCUse;
            _FCCCallSignInterval = instGPS.RTKSettings.FCCCallSignInterval;
            _FCCCallSignID = instGPS.RTKSettings.FCCCallSignID;

            // Builds protocol, spacing and power spinners only for an internal radio and the
            // message-format spinner in every case, selecting the positions just loaded.
            FillRTKChannels(rtkDeviceSource);


            // Frequencies are printed beside channel numbers only for a remote base with an
            // internal radio; otherwise the labels are two-digit indices alone.
            LoadChannels(newInstrumentProfile.isToRemoteBase == true && rtkDeviceSource == Zenith_manager_Android.Profile.RTKDevice.rtkRadioInternal);



            swSetBaseID.SwitchComponent.Checked = _useBaseID;
            edtBaseIDText.EditComponent.Text = _BaseID;
            swUseFCC.SwitchComponent.Checked = _useFCC;
            edtFCCCallSignInterval.EditComponent.Value = _FCCCallSignInterval;
            edtFCCCallSignID.EditComponent.Text = _FCCCallSignID;

            // External radio or conversion to station hides protocol, spacing, power and FEC; for
            // an external radio FillRTKChannels also does not fill those spinners.
            if ((newInstrumentProfile.InstrumentProfileRTK.GetRTKDevice() == Zenith_manager_Android.Profile.RTKDevice.rtkRadioExternal) || newInstrumentProfile.isConvertToStation == true)
            {
                cbRadioProtocol.Visibility = ViewStates.Gone;
                cbRadioSpacing.Visibility = ViewStates.Gone;
                cbRadioPower.Visibility = ViewStates.Gone;
                FecSwitch.Visibility = ViewStates.Gone;
            }
            else
            {
                cbRadioProtocol.Visibility = ViewStates.Visible;
                cbRadioSpacing.Visibility = ViewStates.Visible;
                cbRadioPower.Visibility = ViewStates.Visible;
                FecSwitch.Visibility = ViewStates.Visible;
            }

            // The base ID text is parsed by StringConverter.StringToInt for the numeric editor,
            // which stays enabled only while the switch is on.
            edtBaseID.EditComponent.Value = MIRITIA.Core.StringConverter.StringToInt(_BaseID);
            edtBaseID.EditComponent.SetEnabled(swSetBaseID.SwitchComponent.Checked);

            if (swSetBaseID.SwitchComponent.Checked)
            {
                this.tvBaseIDHexNumber.Visibility = ViewStates.Visible;
            }
            else
            {
                this.tvBaseIDHexNumber.Visibility = ViewStates.Gone;
            }

            // The call sign note starts hidden and is shown below only when the FCC group is
            // visible and its switch is on.
            this.tvFCCCallSignID.Visibility = ViewStates.Gone;

            // FCC options appear only for a GPS base using an internal radio on a remote base
            // whose firmware string parses to 5.1 or higher, e.g. "5.0" hides them and "5.2" shows
            // them.
            if (newInstrumentProfile.InstrumentType.GetInstrumentType() == Zenith_manager_Android.Profile.InstrumentType.itGPSBase)
            {
                if ((newInstrumentProfile.InstrumentProfileRTK.GetRTKDevice() == Zenith_manager_Android.Profile.RTKDevice.rtkRadioInternal) && newInstrumentProfile.isToRemoteBase == true)
                {
                    if (MIRITIA.Core.StringConverter.StringToDouble(newInstrumentProfile.gpsModelFirmware.Firmware) >= 5.1)
                    {
                        this.swUseFCC.Visibility = ViewStates.Visible;
                        this.edtFCCCallSignInterval.Visibility = ViewStates.Visible;

                        this.edtFCCCallSignID.Visibility = ViewStates.Visible;

                        if (this.swUseFCC.SwitchComponent.Checked == true)
                            this.tvFCCCallSignID.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        this.swUseFCC.Visibility = ViewStates.Gone;
                        this.edtFCCCallSignInterval.Visibility = ViewStates.Gone;

                        this.edtFCCCallSignID.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    this.swUseFCC.Visibility = ViewStates.Gone;
                    this.edtFCCCallSignInterval.Visibility = ViewStates.Gone;

                    this.edtFCCCallSignID.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                this.swUseFCC.Visibility = ViewStates.Gone;
                this.edtFCCCallSignInterval.Visibility = ViewStates.Gone;

                this.edtFCCCallSignID.Visibility = ViewStates.Gone;
            }


            // Called last so the separators follow the final visibility of swUseFCC set just
            // above; the handler does not use its sender or arguments.
            swSetBaseID_OnChangedValue(null, null);
        }






        /// <summary>
        /// Builds spinner lists from localized strings and selects the current field positions,
        /// resetting any out-of-range position to 0 first, e.g. a power position of 5 against three
        /// items becomes 0. Protocol, spacing and power lists are built only for an internal radio.
        /// </summary>
        void FillRTKChannels(Zenith_manager_Android.Profile.RTKDevice rtkDevice)
        {



            if (rtkDevice == Zenith_manager_Android.Profile.RTKDevice.rtkRadioInternal)
            {
                ArrayList ListProtocols = new System.Collections.ArrayList();
                // Insertion order defines the positions stored in _pRTKRadioMode, switched on in
                // cbRadioProtocol_selected and returned by RTKRadioMode, so those must change
                // together with this order.
                int _GRANITE = ListProtocols.Add(Zenith_Manager_Android.Resource.Strings.gpsSettings_RadioGraniteType.WithColon());
                int _ZenithPlus = ListProtocols.Add(Zenith_Manager_Android.Resource.Strings.gpsSettings_RadioZenithPlusType.WithColon());
                int _SATEL_3AS = ListProtocols.Add(Zenith_Manager_Android.Resource.Strings.gpsSettings_RadioSATEL3ASType.WithColon());
                int _FreeWave = ListProtocols.Add(Zenith_Manager_Android.Resource.Strings.gpsSettings_RadioFreeWaveType.WithColon());
                int _Pacific_Crest = ListProtocols.Add(Zenith_Manager_Android.Resource.Strings.gpsSettings_RadioPacificCrestType.WithColon());
                int _FHSS_Time_Master = ListProtocols.Add(Zenith_Manager_Android.Resource.Strings.gpsSettings_RadioTimeMasterType.WithColon());
                int _RealTime = ListProtocols.Add(Zenith_Manager_Android.Resource.Strings.gpsSettings_RadioRealTimeType.WithColon());
                int _Microhard = ListProtocols.Add(Zenith_Manager_Android.Resource.Strings.gpsSettings_RadioMicrohardType.WithColon());
                if ((_pRTKRadioMode < 0) || (_pRTKRadioMode >= ListProtocols.Count))
                    _pRTKRadioMode = 0;
                cbRadioProtocol.ComboComponent.SetSpinner(cbRadioProtocol.Caption, ListProtocols, _pRTKRadioMode);



                // Spacing positions 0..2 map to device values 1..3 through RTKRadioSpacing and
                // RTKRadioSpacingFromGNSS.
                ArrayList ListSpacing = new System.Collections.ArrayList();
                int _Normal = ListSpacing.Add(Zenith_Manager_Android.Resource.Strings.gpsSettings_RadioSpacingNormal.WithColon());
                int _Narrow = ListSpacing.Add(Zenith_Manager_Android.Resource.Strings.gpsSettings_RadioSpacingNarrow.WithColon());
                int _Medium = ListSpacing.Add(Zenith_Manager_Android.Resource.Strings.gpsSettings_RadioSpacingMedium.WithColon());
                if ((radioSpacingIndex < 0) || (radioSpacingIndex >= ListSpacing.Count))
                    radioSpacingIndex = 0;
                cbRadioSpacing.ComboComponent.SetSpinner(cbRadioSpacing.Caption, ListSpacing, radioSpacingIndex);

                // Power positions 0..2 map to 100, 500 and 1000 through RTKRadioPower and
                // RTKRadioPowerFromGNSS.
                ArrayList ListPower = new System.Collections.ArrayList();
                int _100mW = ListPower.Add(Zenith_Manager_Android.Resource.Strings.gpsSettings_RadioPowerLow.WithColon());
                int _RadioPowerMedium = ListPower.Add(Zenith_Manager_Android.Resource.Strings.gpsSettings_RadioPowerMedium.WithColon());
                int _RadioPowerHigh = ListPower.Add(Zenith_Manager_Android.Resource.Strings.gpsSettings_RadioPowerHigh.WithColon());
                if ((_pRTKRadioPower < 0) || (_pRTKRadioPower >= ListPower.Count))
                    _pRTKRadioPower = 0;
                cbRadioPower.ComboComponent.SetSpinner(cbRadioPower.Caption, ListPower, _pRTKRadioPower);
            }

            // Positions 0..2 are RTCM 3, CMR+ and CMR for every instrument; only a GPS base gets
            // position 3, RTCM 3.2, which RTKMessageType maps to RTCM3MSM.
            ArrayList ListDataType = new System.Collections.ArrayList();
            ListDataType.Clear();
            int _RTCM3 = ListDataType.Add("RTCM 3");
            int _CMRPLUS = ListDataType.Add("CMR+");
            int _CMR = ListDataType.Add("CMR");
            if (newInstrumentProfile.InstrumentType.GetInstrumentType() == Zenith_manager_Android.Profile.InstrumentType.itGPSBase)
            {
                int _RTCM3_2N = ListDataType.Add("RTCM 3.2");
            }

            // A stored position 3 on an instrument that is not a GPS base has no entry and falls
            // back to 0.
            if ((_pRTKMessageType < 0) || (_pRTKMessageType >= ListDataType.Count))
                _pRTKMessageType = 0;
            cbDataFormat.ComboComponent.SetSpinner(cbDataFormat.Caption, ListDataType, _pRTKMessageType);
        }

        /// <summary>
        /// For the two Zalnolix Zenith models, asks the receiver for its last preferred channel and
        /// that channel's radio settings, then pushes them into the spinners, FEC switch and
        /// fields. GetRadioSettings writes radioFrequencies directly through its out argument.
        /// Nothing changes for other models or when GetRadioSettings returns false.
        /// </summary>
        internal void LoadZalnolixRadioSettings()
        {
            // Read RTK Mode and Baud Rate
            if ((newInstrumentProfile.gpsModelFirmware.ModelID == GNSSModel.ZalnolixZenith16) || (newInstrumentProfile.gpsModelFirmware.ModelID == GNSSModel.ZalnolixZenith40))
            {

                short LastPreferenceChannel;
                ((Zenith_Manager_Android.GPS.ZalnolixZenithReceiver)newInstrumentProfile.gpsModelFirmware).GetRadioChannel(out LastPreferenceChannel);
                {
                    short _mode; bool _FEC; double _freq; double _datalink; short _spacing; short _power;
                    if (((Zenith_Manager_Android.GPS.ZalnolixZenithReceiver)newInstrumentProfile.gpsModelFirmware).GetRadioSettings(true, LastPreferenceChannel, out _mode, out _FEC, out _freq, out _datalink, out _spacing, out _power, out radioFrequencies))
                    {
                        _pRTKRadioChannel = LastPreferenceChannel;

                        // This condition repeats the enclosing model check, so inside this branch
                        // frequencies are always printed beside each channel number.
                        LoadChannels((newInstrumentProfile.gpsModelFirmware.ModelID == GNSSModel.ZalnolixZenith16) || (newInstrumentProfile.gpsModelFirmware.ModelID == GNSSModel.ZalnolixZenith40));

                        // Also sets the channel on the page the profile holds as rtkRadioPage,
                        // which may be this instance or another one.
                        newInstrumentProfile.rtkRadioPage._pRTKRadioChannel = LastPreferenceChannel;



                        // If the rebuilt spinner has no selection, the first channel is selected.
                        if (cbRadioChannels.ComboComponent.SelectedItemPosition < 0)
                            cbRadioChannels.ComboComponent.SelectedItemPosition = 0;






                        // A device value is used as a position only when it is below the item
                        // count, otherwise position 0 is used, e.g. mode 9 against eight protocols
                        // selects 0.
                        if (_mode < cbRadioProtocol.ComboComponent.Items.Length)
                        {
                            cbRadioProtocol.ComboComponent.SelectedItemPosition = _mode;
                            _pRTKRadioMode = _mode;
                        }
                        else
                        {
                            cbRadioProtocol.ComboComponent.SelectedItemPosition = 0;
                            _pRTKRadioMode = 0;
                        }

                        // Called directly so the FEC switch and spacing state follow the new
                        // protocol first; the device FEC value set just after then overrides the
                        // forced FEC state.
                        cbRadioProtocol_ItemSelected(null, null);

                        FecSwitch.SwitchComponent.Checked = _FEC;
                        // The local _FEC out variable hides the field, so this. is needed to store
                        // the device value in the field.
                        this._FEC = _FEC;

                        if (_spacing < cbRadioSpacing.ComboComponent.Items.Length)
                        {
                            cbRadioSpacing.ComboComponent.SelectedItemPosition = _spacing;
                            radioSpacingIndex = _spacing;
                        }
                        else
                        {
                            cbRadioSpacing.ComboComponent.SelectedItemPosition = 0;
                            radioSpacingIndex = 0;
                        }


                        if (_power < cbRadioPower.ComboComponent.Items.Length)
                        {
                            cbRadioPower.ComboComponent.SelectedItemPosition = _power;
                            _pRTKRadioPower = _power;
                        }
                        else
                        {
                            cbRadioPower.ComboComponent.SelectedItemPosition = 0;
                            _pRTKRadioPower = 0;
                        }
                    }
                }
            }


        }


        /// <summary>
        /// Rebuilds the channel spinner from radioFrequencies split on '|'. Each non-empty entry
        /// becomes a label from its split index padded to two digits, e.g. "1.5|2.25" gives "00"
        /// and "01", or with printFrequencies "00 - 1.5000 MHz". Empty entries are skipped but
        /// still use up an index, so "a||b" yields "00" and "02".
        /// </summary>
        public void LoadChannels(bool printFrequencies)
        {
            _RTKRadioChannelList.Clear();
            string k = radioFrequencies;
            if (k == null || k.Length == 0)
                k = "";

            if (k.Length > 0)
            {
                string[] _channelRadioListList = k.Split('|');
                for (int j = 0; j < _channelRadioListList.Length; j++)
                {
                    if (_channelRadioListList[j].Length > 0)
                    {
                        string _Temporal;

                        // Only the last two digits are kept, so index 7 becomes "07" and index 123
                        // becomes "23".
                        _Temporal = "00" + j.ToString();
                        _Temporal = _Temporal.Substring(_Temporal.Length - 2);

                        if (printFrequencies)
                        {
                            double _Freq = MIRITIA.Core.StringConverter.StringToDouble(_channelRadioListList[j]);
                            _Temporal = _Temporal + " - " + _Freq.ToString("F4", System.Globalization.CultureInfo.InvariantCulture) + " MHz";
                        }

                        int idx = _RTKRadioChannelList.Add(_Temporal);
                    }
                }

                // If every entry was empty, the list stays empty and the spinner keeps its
                // previous items.
                if (_RTKRadioChannelList.Count > 0)
                {
                    if ((_pRTKRadioChannel < 0) || (_pRTKRadioChannel >= _RTKRadioChannelList.Count))
                        _pRTKRadioChannel = 0;

                    cbRadioChannels.ComboComponent.SetSpinner(cbRadioChannels.Caption, _RTKRadioChannelList, _pRTKRadioChannel);
                }
            }
            else
            {
                // With no frequencies, a single item saying channels are unavailable is shown and
                // selected at 0.
                int idx = _RTKRadioChannelList.Add(Zenith_Manager_Android.Resource.Strings.gpsSettings_RadioChannelUnaviable);
                cbRadioChannels.ComboComponent.SetSpinner(cbRadioChannels.Caption, _RTKRadioChannelList, 0);
            }

        }

        void cbRadioChannels_ItemSelected(object sender, Android.Widget.AdapterView.ItemSelectedEventArgs e)
        {
        }
        /// <summary>
        /// Only a remote base with an internal radio gets the password prompt; in every other case
        /// the button does nothing.
        /// </summary>
        void btnChannelsList_Clicked(object sender, EventArgs e)
        {
            if (newInstrumentProfile.isToRemoteBase == true)
            {
                if (newInstrumentProfile.InstrumentProfileRTK.GetRTKDevice() == Zenith_manager_Android.Profile.RTKDevice.rtkRadioInternal)
                {
                    UnlockChannelPassword();
                }

            }

        }



        /// <summary>
        /// Shows a dialog with a password field that back or an outside touch cannot dismiss, only
        /// its buttons; the field is kept in edtPassword so the accept handler can read it.
        /// </summary>
        void UnlockChannelPassword()
        {
            View promptView = LayoutInflater.From(Activity).Inflate(Resource.Layout.configuration_password_dialog, null);

            Android.Support.V7.App.AlertDialog.Builder alertDialogBuilder =
                   new Android.Support.V7.App.AlertDialog.Builder(Activity);
            alertDialogBuilder.SetCancelable(false);
            alertDialogBuilder.SetView(promptView);

            alertDialogBuilder.SetNegativeButton(Zenith_Manager_Android.Resource.Strings.cancel, cancelClick);
            alertDialogBuilder.SetPositiveButton(Zenith_Manager_Android.Resource.Strings.accept, ok_passwTDHClick);
            alertDialogBuilder.SetTitle(Zenith_Manager_Android.Resource.Strings.passw_title);
            edtPassword = (PanelPasswordInput)promptView.FindViewById(Resource.Id.Edit_Password);

            edtPassword.Caption = "Password";

            Android.Support.V7.App.AlertDialog alertD = alertDialogBuilder.Create();

            alertD.Show();
        }

        /// <summary>
        /// On a match with rtk_default_pwd, starts the frequency editor for a result with the
        /// current frequency string and spacing position, using the profile's request code; because
        /// the Activity starts it, the result goes to the activity. A wrong, empty or missing
        /// password falls through to Finish_RTKChannels on the UI thread.
        /// </summary>
        private void ok_passwTDHClick(object sender, DialogClickEventArgs e)
        {
            if (edtPassword != null)
            {

                if (edtPassword.EditComponent.Text != null)
                {
                    string Password = edtPassword.EditComponent.Text.Trim();

                    if (Password == rtk_default_pwd)
                    {

                        Intent channelsIntent = new Intent(this.Activity, typeof(RadioFrequences));
                        channelsIntent.PutExtra(RadioFrequences.PARAM_FREQ_LIST, radioFrequencies);
                        channelsIntent.PutExtra(RadioFrequences.PARAM_RADIOSPACING_INDEX, radioSpacingIndex);
                        this.Activity.StartActivityForResult(channelsIntent, newInstrumentProfile.captureRTKChannelRequest);
                        return;
                    }
                }
            }
            this.Activity.RunOnUiThread(() => Finish_RTKChannels());
        }



        /// <summary>
        /// Shows a long toast and puts the channel spinner back on the stored index, reset to 0 if
        /// outside the current list.
        /// </summary>
        void Finish_RTKChannels()
        {
            MIRITIA.Components.UI.Toast.MakeText(this.Activity, GetString(Resource.String.settings_astech_fixed_radiochannels_message), ToastLength.Long).Show();

            if ((_pRTKRadioChannel < 0) || (_pRTKRadioChannel >= _RTKRadioChannelList.Count))
                _pRTKRadioChannel = 0;
            cbRadioChannels.ComboComponent.SetSelection(_pRTKRadioChannel);
        }

        private void cancelClick(object sender, DialogClickEventArgs e)
        {
            // canceled.
        }

        void cbRadioProtocol_ItemSelected(object sender, Android.Widget.AdapterView.ItemSelectedEventArgs e)
        {
            cbRadioProtocol_selected();
        }

        /// <summary>
        /// Sets FEC and spacing by protocol position: positions 0..5 force FEC on and 6 and 7 force
        /// it off, and FEC stays editable only at position 0. Positions 3..7 also enable the
        /// spacing combo, while 0..2 leave its enabled state as it was.
        /// </summary>
        private void cbRadioProtocol_selected()
        {
            switch (cbRadioProtocol.ComboComponent.SelectedItemPosition)
            {
                case 0: // Zenith+
                    FecSwitch.SwitchComponent.Checked = true;
                    FecSwitch.SwitchComponent.Enabled = true;
                    break;
                case 1: // Zenith-Granite
                    FecSwitch.SwitchComponent.Checked = true;
                    FecSwitch.SwitchComponent.Enabled = false;
                    break;
                case 2: // 3AS
                    FecSwitch.SwitchComponent.Checked = true;
                    FecSwitch.SwitchComponent.Enabled = false;
                    break;
                case 3: // Freewave
                case 4: // Pacific Crest
                case 5: // FHSS Time Master
                    FecSwitch.SwitchComponent.Checked = true;
                    FecSwitch.SwitchComponent.Enabled = false;
                    cbRadioSpacing.ComboComponent.Enabled = true;
                    break;
                case 6: // Real Time
                case 7: // Microhard
                    FecSwitch.SwitchComponent.Checked = false;
                    FecSwitch.SwitchComponent.Enabled = false;
                    cbRadioSpacing.ComboComponent.Enabled = true;
                    break;
            }
        }

        /// <summary>
        /// Sets the base ID range by message position: 0 and 3 allow 0..4095, 1 and 2 allow 0..31,
        /// each with its own hint text, and both show the numeric editor and hide the text field.
        /// Whatever the position, both editors are then enabled only while the base ID switch is
        /// on.
        /// </summary>
        void cbDataFormat_ItemSelected(object sender, Android.Widget.AdapterView.ItemSelectedEventArgs e)
        {
            if ((e.Position == 0) /*RTCM_30*/|| (e.Position == 3) /*RTCM_30_2N*/)
            {
                edtBaseIDText.Visibility = ViewStates.Gone;
                edtBaseID.Visibility = ViewStates.Visible;

                edtBaseID.EditComponent.MinValue = 0;
                edtBaseID.EditComponent.MaxValue = 4095;

                tvBaseIDHexNumber.Text = ResourceStrings.ReadPrefixedString(43110);
            }
            else
                if ((e.Position == 1) /*CMR_PLUS*/|| (e.Position == 2) /*CMR*/)
                {
                    edtBaseIDText.Visibility = ViewStates.Gone;
                    edtBaseID.Visibility = ViewStates.Visible;

                    edtBaseID.EditComponent.MinValue = 0;
                    edtBaseID.EditComponent.MaxValue = 31;

                    tvBaseIDHexNumber.Text = ResourceStrings.ReadPrefixedString(43129);
                }

            edtBaseID.EditComponent.SetEnabled(swSetBaseID.SwitchComponent.Checked);
            edtBaseIDText.EditComponent.SetEnabled(swSetBaseID.SwitchComponent.Checked);
        }

        /// <summary>
        /// Enables both base ID editors with the switch. When on, the hint shows and the FCC
        /// separator follows swUseFCC's visibility; when off, the hint and FCC separator hide, and
        /// the base ID separator shows only if the FCC switch is visible.
        /// </summary>
        void swSetBaseID_OnChangedValue(object sender, EventArgs e)
        {
            edtBaseID.EditComponent.SetEnabled(swSetBaseID.SwitchComponent.Checked);
            edtBaseIDText.EditComponent.SetEnabled(swSetBaseID.SwitchComponent.Checked);

            if (swSetBaseID.SwitchComponent.Checked == true)
            {
                this.tvBaseIDHexNumber.Visibility = ViewStates.Visible;
                this.edtBaseID.Separator_Visibility = ViewStates.Gone;

                if (this.swUseFCC.Visibility == ViewStates.Visible)
                    separatorFCC.Visibility = ViewStates.Visible;
                else
                    separatorFCC.Visibility = ViewStates.Gone;

            }
            else
            {
                this.tvBaseIDHexNumber.Visibility = ViewStates.Gone;

                if (this.swUseFCC.Visibility == ViewStates.Visible)
                    this.edtBaseID.Separator_Visibility = ViewStates.Visible;
                else
                    this.edtBaseID.Separator_Visibility = ViewStates.Gone;

                separatorFCC.Visibility = ViewStates.Gone;
            }

        }

        /// <summary>
        /// Enables the call sign fields with the switch, and while the call sign note shows,
        /// replaces the interval's own separator with the general separator.
        /// </summary>
        void swUseFCC_OnChangedValue(object sender, EventArgs e)
        {
            edtFCCCallSignInterval.EditComponent.SetEnabled(swUseFCC.SwitchComponent.Checked);
            edtFCCCallSignID.EditComponent.SetEnabled(swUseFCC.SwitchComponent.Checked);

            if (swUseFCC.SwitchComponent.Checked == true)
            {
                this.tvFCCCallSignID.Visibility = ViewStates.Visible;
                this.edtFCCCallSignInterval.Separator_Visibility = ViewStates.Gone;
                this.separatorGeneral.Visibility = ViewStates.Visible;
            }
            else
            {
                this.tvFCCCallSignID.Visibility = ViewStates.Gone;
                this.edtFCCCallSignInterval.Separator_Visibility = ViewStates.Visible;
                this.separatorGeneral.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Current protocol position used directly as the device mode, matching
        /// RTKRadioModeFromGNSS which returns its input unchanged; 0 before the view exists.
        /// </summary>
        public short RTKRadioMode
        {
            get
            {
                if (cbRadioProtocol != null)
                    return (short)cbRadioProtocol.ComboComponent.SelectedItemPosition;
                else
                    return 0;
            }

        }

        int RTKRadioModeFromGNSS(short _mode)
        {
            return _mode;
        }

        /// <summary>
        /// Converts the spacing position to device values 1..3; an unknown position gives 1, and 0
        /// is returned only when the view was never created.
        /// </summary>
        public short RTKRadioSpacing
        {
            get
            {
                if (cbRadioSpacing != null)
                    switch (cbRadioSpacing.ComboComponent.SelectedItemPosition)
                    {
                        case 0: return 1;
                        case 1: return 2;
                        case 2: return 3;
                        default: return 1;
                    }
                else
                    return 0;
            }

        }

        /// <summary>
        /// Inverse of RTKRadioSpacing; a stored 0 or any unknown value maps to position 0, so it
        /// reads back as 1.
        /// </summary>
        int RTKRadioSpacingFromGNSS(short _spacing)
        {
            switch (_spacing)
            {
                case 1: return 0;
                case 2: return 1;
                case 3: return 2;
                default: return 0;
            }
            
        }

        /// <summary>
        /// Position to power value, e.g. position 2 gives 1000; an unknown position and a missing
        /// view both give 100.
        /// </summary>
        public short RTKRadioPower
        {
            get
            {
                if (cbRadioPower != null)
                    switch (cbRadioPower.ComboComponent.SelectedItemPosition)
                    {
                        case 0: return 100;
                        case 1: return 500;
                        case 2: return 1000;
                        default: return 100;
                    }
                else
                    return 100;
            }

        }
        /// <summary>
        /// Inverse of RTKRadioPower; any value besides 100, 500 or 1000, e.g. 250, selects position
        /// 0 and so reads back as 100.
        /// </summary>
        int RTKRadioPowerFromGNSS(short _power)
        {
            switch (_power)
            {
                case 100: return 0;
                case 500: return 1;
                case 1000: return 2;
                default: return 0;
            }
            
        }
        

        /// <summary>
        /// Maps the format position to RTKMessageType, with position 3 giving RTCM3MSM.
        /// cbDataFormat is read without a null check, so this must be called only after the view
        /// has been created.
        /// </summary>
        public Zenith_manager_Android.Profile.RTKMessageType RTKMessageType
        {
            get
            {

                    switch ((int)cbDataFormat.ComboComponent.SelectedItemPosition)
                    {
                        case 0: return Zenith_manager_Android.Profile.RTKMessageType.RTCM3;
                        case 1: return Zenith_manager_Android.Profile.RTKMessageType.CMRPLUS;
                        case 2: return Zenith_manager_Android.Profile.RTKMessageType.CMR;
                        case 3: return Zenith_manager_Android.Profile.RTKMessageType.RTCM3MSM;
                        default: return Zenith_manager_Android.Profile.RTKMessageType.RTCM3;
                    }
            }

        }

        /// <summary>
        /// Inverse of RTKMessageType; any other message type selects position 0, RTCM 3.
        /// </summary>
        int RTKMessageTypeFromGNSS(Zenith_manager_Android.Profile.RTKMessageType _type)
        {
            switch (_type)
            {
                case Zenith_manager_Android.Profile.RTKMessageType.RTCM3: return 0;
                case Zenith_manager_Android.Profile.RTKMessageType.CMRPLUS: return 1;
                case Zenith_manager_Android.Profile.RTKMessageType.CMR: return 2;
                case Zenith_manager_Android.Profile.RTKMessageType.RTCM3MSM: return 3;
                default: return 0;
            }

        }
    }
}
