/*
 * Builds the base-station start page of a new instrument profile and keeps its entries across page
 * switches. OnCreateView turns the stored logging rate and post-processing file type into spinner
 * positions and wires up the controls. It also starts MemoryCheckTask, which fills the free-space
 * field from a background thread. The Temp fields are the page's working copy: OnPause saves the
 * control values into them and FillBaseCoordinates writes them back, filling them from the
 * profile's base position only on its first call. OnCreateView must have run before OnPause,
 * FillBaseCoordinates or the switch handler, because all three use the controls it finds.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Java.Util;
using Java.Util.Concurrent;
using System;
using System.Globalization;
using System.Linq;

using MIRITIA;
using MIRITIA.Core;
using MIRITIA.Components.UI;
using MIRITIA.CoreAndroid;

using Zenith_Manager_Android.GPS;
using Zenith_manager_Android.Profile;
using App.Gps.Settings;
using MIRITIA.Instruments.GPS;
using MIRITIA.Topo.GPS;


namespace Zenith_Manager_Android.Configuration
{
    public class NewProfile_PageStartBaseFragment : Android.Support.V4.App.Fragment
    {
        public View view;

        /// <summary>
        /// NewInstrumentProfile handed in by the constructor. The page reads the profile, its GPS
        /// settings, messages and UI-thread dispatch through it.
        /// </summary>
        private NewInstrumentProfile M;

        private PanelLabelInput panelComment;
        internal PanelLatLongInput latitudeInput;
        internal PanelLatLongInput longitudeInput;
        internal PanelDistanceInput heightInput;
        private PanelButtonInput buttonUseCurrentPosition;
        internal PanelSwitchInput logDataSwitch;
        internal PanelTextInput dateInput;
        internal PanelComboInput loggingRateCombo;
        internal PanelComboInput ppFileTypeCombo;
        internal PanelTextInput memoryInput;

        /// <summary>
        /// Working copies of the page's values. OnPause saves control values here and
        /// FillBaseCoordinates puts them back. This lets entries outlive the view being rebuilt.
        /// </summary>
        private double TempGPSBaseHeight;
        private double TempGPSLatitude;
        private double TempGPSLongitude;
        private string TempNameRawFile;
        /// <summary>
        /// Stores a spinner position, not a logging rate code. It is an index into the list built
        /// in OnCreateView.
        /// </summary>
        private int TempLoggingRate;
        private int TempPostProcess;

        /// <summary>
        /// Written by MemoryCheckTask through the profile object: 0 means no problem was found, 1
        /// means the memory query failed, and 2 means free space is at or below 2% of total.
        /// </summary>
        internal int memoryStatus = 0;

        private bool firstTime = true; //Used to know if base position was filled already

        /// <summary>
        /// Constructor with no arguments. It leaves M unset, so the other constructor is the one
        /// that gives the page its profile.
        /// </summary>
        public NewProfile_PageStartBaseFragment()
        {
        }

        public NewProfile_PageStartBaseFragment(NewInstrumentProfile ma)
        {
            M = ma;
        }


        //When Form Load
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The layout is inflated before any FindViewById call below, because each of those
            // calls searches this view.
            view = inflater.Inflate(Resource.Layout.fragment_NewProfileStart, container, false);

            // Starts the free-space check asynchronously. Its result reaches the UI later through
            // a posted action, not through a return value here.
            RefreshMemoryInfo();

            //Prepare lists for Combos
            int ii = 0;
            string[] s;
            // The ZalnolixZenith15 list has two fewer entries than the others, because it leaves
            // out LogDataRate1 and LogDataRate5.
            if (M.Profile.ModelID != GNSSModel.ZalnolixZenith15)
            {
                s = new string[10];
            }
            else
            {
                s = new string[8];
            }
            if (M.Profile.ModelID != GNSSModel.ZalnolixZenith15)
            {
                // ii is the next free slot. Models other than ZalnolixZenith15 get the two extra
                // leading entries, so the shared entries after them fill indices 2..9. For
                // ZalnolixZenith15 they fill 0..7.
                s[ii] = Rsc.LogDataRate1;
                ii++;
                s[ii] = Rsc.LogDataRate5;
                ii++;
            }
            s[ii] = Rsc.LogDataRate10;
            ii++;
            s[ii] = Rsc.LogDataRate15;
            ii++;
            s[ii] = Rsc.LogDataRate30;
            ii++;
            s[ii] = Rsc.LogDataRate60;
            ii++;
            s[ii] = Rsc.LogDataRate120;
            ii++;
            s[ii] = Rsc.LogDataRate300;
            ii++;
            s[ii] = Rsc.LogDataRate900;
            ii++;
            s[ii] = Rsc.LogDataRate3600;

            //Comboboxes fills    
            switch (M.Profile.profileGPS.GPSSettings.LoggingRate)
            {
                // Maps the stored rate code to a position in the full 10-entry list. 1002, 1001
                // and 1000 go to 0-2, and 1, 2, 5, 10, 15, 30 and 60 go to 3-9. Any other code
                // falls back to position 3.
                case 1002:
                    TempLoggingRate = 0;
                    break;
                case 1001:
                    TempLoggingRate = 1;
                    break;
                case 1000:
                    TempLoggingRate = 2;
                    break;
                case 1:
                    TempLoggingRate = 3;
                    break;
                case 2:
                    TempLoggingRate = 4;
                    break;
                case 5:
                    TempLoggingRate = 5;
                    break;
                case 10:
                    TempLoggingRate = 6;
                    break;
                case 15:
                    TempLoggingRate = 7;
                    break;
                case 30:
                    TempLoggingRate = 8;
                    break;
                case 60:
                    TempLoggingRate = 9;
                    break;
                default:
                    TempLoggingRate = 3;
                    break;
            }
            // For ZalnolixZenith15 the list starts two entries later, so the position shifts down
            // by two. Codes that point to dropped entries are clamped to 0. For example, 1000
            // gives 2-2 = 0, 1002 gives 0-2 = -2, which is clamped to 0, and an unknown code gives
            // 3-2 = 1.
            if (M.Profile.ModelID == GNSSModel.ZalnolixZenith15)
            {
                TempLoggingRate -= 2;
                if (TempLoggingRate < 0)
                {
                    TempLoggingRate = 0;
                }
            }

            string[] ss = null;
            // Only ZalnolixZenith16 and ZalnolixZenith40 offer the RINEX304 option. On other
            // models a stored Rinex304 setting reaches the default branch and shows as the None
            // entry at position 0.
            if (M.Profile.ModelID == GNSSModel.ZalnolixZenith16 || M.Profile.ModelID == GNSSModel.ZalnolixZenith40)
            {
                ss = new string[4];
                ss[0] = Rsc.LogSatRawDataFileTypeNone;
                ss[1] = Rsc.LogSatRawDataFileTypeRINEX2;
                ss[2] = Rsc.LogSatRawDataFileTypeRINEX3;
                ss[3] = Rsc.LogSatRawDataFileTypeRINEX304;

                switch (M.Profile.profileGPS.GPSSettings.PPFileType)
                {
                    case Zenith_manager_Android.Profile.TPPFileType.Rinex2:
                        TempPostProcess = 1;
                        break;
                    case Zenith_manager_Android.Profile.TPPFileType.Rinex3:
                        TempPostProcess = 2;
                        break;
                    case Zenith_manager_Android.Profile.TPPFileType.Rinex304:
                        TempPostProcess = 3;
                        break;
                    default:
                        TempPostProcess = 0;
                        break;
                }
            }
            else
            {
                ss = new string[3];
                ss[0] = Rsc.LogSatRawDataFileTypeNone;
                ss[1] = Rsc.LogSatRawDataFileTypeRINEX2;
                ss[2] = Rsc.LogSatRawDataFileTypeRINEX3;

                switch (M.Profile.profileGPS.GPSSettings.PPFileType)
                {
                    case Zenith_manager_Android.Profile.TPPFileType.Rinex2:
                        TempPostProcess = 1;
                        break;
                    case Zenith_manager_Android.Profile.TPPFileType.Rinex3:
                        TempPostProcess = 2;
                        break;
                    default:
                        TempPostProcess = 0;
                        break;
                }
            }


            //Controls from look
            panelComment = view.FindViewById<PanelLabelInput>(Resource.Id.newprofile_start_comment);
            (panelComment).Caption = M.Messages[6];

            latitudeInput = view.FindViewById<PanelLatLongInput>(Resource.Id.newprofile_start_latitude);
            (latitudeInput).Caption = Rsc.PositionLatitude;
            // Both coordinate fields take their angle format and decimal count from the app's
            // settings file. The LatitudeInput flag is the only difference between them.
            latitudeInput.EditComponent.LatitudeInput = true;
            (latitudeInput.EditComponent).AngleType = MainActivity.AppActivity.XMLSettingsFile.FormatLatLong;
            (latitudeInput.EditComponent).DecDigits = MainActivity.AppActivity.XMLSettingsFile.DigitsLatLong;
            longitudeInput = view.FindViewById<PanelLatLongInput>(Resource.Id.newprofile_start_longitude);
            (longitudeInput).Caption = Rsc.PositionLongitude;
            longitudeInput.EditComponent.LatitudeInput = false;
            (longitudeInput.EditComponent).AngleType = MainActivity.AppActivity.XMLSettingsFile.FormatLatLong;
            (longitudeInput.EditComponent).DecDigits = MainActivity.AppActivity.XMLSettingsFile.DigitsLatLong;
            heightInput = view.FindViewById<PanelDistanceInput>(Resource.Id.newprofile_start_gpsbaseheight);
            (heightInput).Caption = Rsc.EllipsoidHeight;
            heightInput.EditComponent.DistanceType = MainActivity.AppActivity.XMLSettingsFile.UnitsDistance;
            (heightInput.EditComponent).DecDigits = MainActivity.AppActivity.XMLSettingsFile.DigitsHeight;
            buttonUseCurrentPosition = view.FindViewById<PanelButtonInput>(Resource.Id.newprofile_start_buttoncurrentposition);
            (buttonUseCurrentPosition).Caption = "";
            // The button reads the receiver's current fix and reports a failure to the user,
            // unlike the silent attempt in FillBaseCoordinates.
            buttonUseCurrentPosition.Click += ButtonUseCurrentPosition_Click;
            (buttonUseCurrentPosition.Button).Text = Rsc.BaseGPSUseCurrentPOsition;
            buttonUseCurrentPosition.SetButtonBackgroundColor(Resources.GetDrawable(Resource.Drawable.yellowcolor));
            (buttonUseCurrentPosition.Button).SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.button_blue_style));

            logDataSwitch = view.FindViewById<PanelSwitchInput>(Resource.Id.newprofile_start_logPP);
            (logDataSwitch).Caption = Rsc.ConfigBaseLogPP;
            // Casting to InstrumentProfileGPS assumes the profile is a GPS profile. If it were
            // not, the 'as' would give null and this line would throw.
            logDataSwitch.SwitchComponent.Checked = (M.InstrumentProfile as InstrumentProfileGPS).GPSSettings.LogDataPP;
            logDataSwitch.SwitchComponent.OnChangedValue += LogPostProcessing_OnChangedValue;
            DateTime DT = DateTime.Now;
            // Builds the default raw-file name from the current local time, for example
            // 20240105_0930. The invariant culture keeps the digits independent of the device
            // locale.
            TempNameRawFile = DT.ToString("yyyyMMdd_HHmm", CultureInfo.InvariantCulture);
            dateInput = view.FindViewById<PanelTextInput>(Resource.Id.newprofile_start_namerawfile);
            (dateInput).Caption = Rsc.ConfigBaseFile;
            // Caps the field at 30 characters. The default name is 13 characters, so it fits, and
            // the check below only trims text that is longer.
            dateInput.EditComponent.SetLenght(30);
            (dateInput.EditComponent).Text = TempNameRawFile;
            if (30 > 0)
            {
                if ((dateInput.EditComponent).Text.Length > 30)
                {
                    (dateInput.EditComponent).Text = ((dateInput.EditComponent).Text.Substring(0, 30));
                }
            }
            loggingRateCombo = view.FindViewById<PanelComboInput>(Resource.Id.newprofile_start_loggingrate);
            (loggingRateCombo).Caption = Rsc.ConfigLoggingRate;
            // The spinner is filled with the list built above and starts at the position computed
            // from the stored rate. That is why the two must stay aligned for each model.
            loggingRateCombo.ComboComponent.SetSpinner((loggingRateCombo).Caption, s, TempLoggingRate);
            ppFileTypeCombo = view.FindViewById<PanelComboInput>(Resource.Id.newprofile_start_postprocess);
            (ppFileTypeCombo).Caption = Rsc.ConfigPostProcess;
            ppFileTypeCombo.ComboComponent.SetSpinner((ppFileTypeCombo).Caption, ss, TempPostProcess);
            memoryInput = view.FindViewById<PanelTextInput>(Resource.Id.newprofile_start_freespace);
            (memoryInput).Caption = Rsc.ConfigFreeSpace;
            (memoryInput.EditComponent).Enabled = false;

            // Calls the switch handler directly so the logging controls start shown or hidden to
            // match the stored setting. The handler ignores its sender and event arguments, so
            // nulls are fine here.
            LogPostProcessing_OnChangedValue(null, null);

            return view;
        }


        public override void OnPause()
        {
            base.OnPause();

            // Saves what is on screen before the page leaves, so that a later FillBaseCoordinates
            // restores the user's edits and not the profile values.
            TempGPSLatitude = (latitudeInput.EditComponent).Value;
            TempGPSLongitude = (longitudeInput.EditComponent).Value;
            TempGPSBaseHeight = (heightInput.EditComponent).Value;
            TempNameRawFile = (dateInput.EditComponent).Text;
            TempLoggingRate = loggingRateCombo.ComboComponent.SelectedItemPosition;
            TempPostProcess = ppFileTypeCombo.ComboComponent.SelectedItemPosition;
        }

        /// <summary>
        /// Pushes the working copies into the controls. Only the first call loads them from the
        /// profile's base position. Later calls reuse whatever OnPause last saved.
        /// </summary>
        public void FillBaseCoordinates()
        {
            if (firstTime)
            {
                firstTime = false;
                TempGPSLatitude = (M.InstrumentProfile as InstrumentProfileGPS).BaseGPSPosition.Latitude;
                TempGPSLongitude = (M.InstrumentProfile as InstrumentProfileGPS).BaseGPSPosition.Longitude;
                TempGPSBaseHeight = (M.InstrumentProfile as InstrumentProfileGPS).BaseGPSPosition.Height;

                // A stored position of exactly 0,0 is taken as never set. In that case the page
                // tries the receiver's current fix without showing a warning if none is available.
                if (TempGPSLatitude == 0.0 && TempGPSLongitude == 0.0)
                {
                    this.DisplayBaseCurrentPosition(false);
                }
            }

            //Assign Values
            (latitudeInput.EditComponent).Value = TempGPSLatitude;
            (longitudeInput.EditComponent).Value = TempGPSLongitude;
            (heightInput.EditComponent).Value = TempGPSBaseHeight;
            (dateInput.EditComponent).Text = TempNameRawFile;
            loggingRateCombo.ComboComponent.SelectedItemPosition = TempLoggingRate;
            ppFileTypeCombo.ComboComponent.SelectedItemPosition = TempPostProcess;
        }

        private void ButtonUseCurrentPosition_Click(object sender, EventArgs e)
        {
            this.DisplayBaseCurrentPosition(true);
        }

        /// <summary>
        /// Asks the profile for a single position fix. On success the Temp fields and the three
        /// coordinate controls are updated together on the UI thread. If messages is false, a
        /// failed fix leaves everything as it was without telling the user.
        /// </summary>
        private void DisplayBaseCurrentPosition(bool messages)
        {
            GPSPosition gpos;

            bool bfixedsolution;
            XYZPoint ellip;
            // Only gpos is used from the fix. The fixed-solution flag and the XYZ point are
            // received but not read.
            if (M.Profile.GetSinglePosition(out gpos, out bfixedsolution, out ellip))
            {
                M.RunOnUiThread(new Action(() =>
                {
                    TempGPSLatitude = gpos.Latitude;
                    TempGPSLongitude = gpos.Longitude;
                    TempGPSBaseHeight = gpos.Height;
                    (latitudeInput.EditComponent).Value = TempGPSLatitude;
                    (longitudeInput.EditComponent).Value = TempGPSLongitude;
                    (heightInput.EditComponent).Value = TempGPSBaseHeight;
                }));

            }
            else
            {
                if (messages)
                {
                    Messages.MessageWarningOK(M, MainActivity.APPLICATION_NAME, Rsc.BaseGPSCurrentPositionErrorPPsolution);
                }
            }
        }


        /// <summary>
        /// Shows the separator, file name, logging rate, file type and free-space controls only
        /// while logging is switched on. Otherwise they are set to Gone, so they take no layout
        /// space.
        /// </summary>
        private void LogPostProcessing_OnChangedValue(object sender, EventArgs e)
        {
            if (logDataSwitch.SwitchComponent.Checked)
            {
                logDataSwitch.Separator_Visibility = ViewStates.Visible;
                dateInput.Visibility = ViewStates.Visible;
                loggingRateCombo.Visibility = ViewStates.Visible;
                ppFileTypeCombo.Visibility = ViewStates.Visible;
                memoryInput.Visibility = ViewStates.Visible;
            }
            else
            {
                logDataSwitch.Separator_Visibility = ViewStates.Gone;
                dateInput.Visibility = ViewStates.Gone;
                loggingRateCombo.Visibility = ViewStates.Gone;
                ppFileTypeCombo.Visibility = ViewStates.Gone;
                memoryInput.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Runs the memory check on a background thread. The task object is not kept, and the task
        /// itself publishes its results.
        /// </summary>
        private void RefreshMemoryInfo()
        {
            var task = new MemoryCheckTask(M).Execute("");
        }
    }
}

namespace App.Gps.Settings
{
    /// <summary>
    /// Background check of the receiver's memory. It reports free space into the page's free-space
    /// field and a status code into memoryStatus, reaching both through the profile's M member.
    /// </summary>
    internal class MemoryCheckTask : Android.OS.AsyncTask<Java.Lang.String, int, bool>
    {
        Zenith_Manager_Android.Configuration.NewInstrumentProfile android;
        public MemoryCheckTask(Zenith_Manager_Android.Configuration.NewInstrumentProfile ma)
        {
            android = ma;
        }

        protected override void OnPreExecute()
        {
        }

        /// <summary>
        /// Resets memoryStatus to 0 before the query, so a later run never keeps an older warning.
        /// UI text changes are posted through RunOnUiThread because this method runs off the UI
        /// thread.
        /// </summary>
        protected override bool RunInBackground(params Java.Lang.String[] p0)
        {
            bool ret = false;

            // The status stays 0 if any of the steps below throws, because the catch block ignores
            // exceptions.
            android.M.memoryStatus = 0;
            try
            {
                long available = 0;
                long total = 0;

                // GetMemoryInfo returns the total and available sizes through out parameters, and
                // its bool result tells whether the query worked.
                if (android.Profile.GetMemoryInfo(out total, out available))
                {
                    android.RunOnUiThread(() =>
                    {
                        (android.M.memoryInput.EditComponent).Text = FileUtils.FileLengthToString(available);
                    });

                    // The ratio is only computed when total is positive, which avoids dividing by
                    // zero. For example, 20 available out of 1000 total gives 0.02, so
                    // memoryStatus becomes 2, while 21 out of 1000 leaves it at 0.
                    if (total > 0)
                    {
                        if (((double)available / (double)total) <= 0.02)
                        {
                            android.M.memoryStatus = 2;
                        }
                    }

                }
                else
                {
                    // A failed query sets status 1 and clears the free-space field.
                    android.M.memoryStatus = 1;
                    android.RunOnUiThread(() =>
                    {
                        (android.M.memoryInput.EditComponent).Text = "";
                    });
                }

            }
            catch
            {
            }


            // ret keeps the false value it was given at the start, so OnPostExecute always
            // receives false.
            return ret;
        }
        protected override void OnPostExecute(bool result)
        {
        }
    }
}
