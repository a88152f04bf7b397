/*
 * Collects the settings for a static survey log (file name, occupation time, logging rate,
 * post-processing file format and antenna height) from the shared GPS receiver and the app
 * settings file, and writes them back when Start is pressed. OnCreate builds each combo list and
 * picks its starting entry from stored values, then calls CalcFreeSpace. CalcFreeSpace runs
 * MemoryCheckTask in the background, which reads the receiver's memory and sets nSpaceForLog.
 * IsFirstRun makes sure that a receiver already logging sends the user straight to
 * StaticSurveyWork at most once per creation. Proccess refuses to save while the file name is
 * invalid or nSpaceForLog is non-zero, and OnBarItemClicked finishes with Ok only when Proccess
 * succeeds.
 */
using System;
using System.Globalization;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Content.PM;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using MIRITIA.Core;
using MIRITIA.Components.UI;
using Zenith_manager_Android.Profile;
using Zenith_Manager_Android.GPS;
using MIRITIA;
using MIRITIA.CoreAndroid;
using MIRITIA.Instruments.GPS;

namespace Zenith_Manager_Android.Activities
{
    /// <summary>
    /// Implements the bar listener so that clicks on BottomBar arrive in OnBarItemClicked.
    /// </summary>
    [Activity(Label = "dlgStaticSurveyData")]
    public class StaticSurveyData : BaseActivity, MIRITIA.Components.UI.ToolBar.IOnBarListener
    {
        public const string PARAM_STATIC = "_static";

        /// <summary>
        /// Request codes passed to StartActivityForResult. OnActivityResult dispatches on them, so
        /// each must stay distinct.
        /// </summary>
        public const int RC_FILEMANAGER = 1;
        public const int RC_CALC_HANTENNA = 2;
        private const int RC_WORK = 3;
        
        private PanelTextInput tvLogFile;
        private PanelComboInput cbOccupationTime;
        private PanelComboInput cbTimeLogging;
        private PanelComboInput cbPPSave;
        private PanelTextInput tvFreeSpace;
        private PanelIntegerInput edOccupationTime;
        private PanelDistanceButtonInput tvAntennaHeight;

        /// <summary>
        /// Taken from MainActivity in OnCreate, so settings written here change the receiver object
        /// shared with the rest of the app.
        /// </summary>
        private GPSReceiver gpsReceiver;

        /// <summary>
        /// 0 lets logging start, 1 means the receiver's memory could not be read, and 2 means free
        /// memory is at most 2% of total. Proccess shows a different warning for 1 and for 2. The
        /// value is reset in OnCreate and at the start of every memory check.
        /// </summary>
        private int nSpaceForLog = 0;

        /// <summary>
        /// Limits the automatic jump to StaticSurveyWork to one per OnCreate. StartLoggingIfReady
        /// clears it on its first call.
        /// </summary>
        internal bool IsFirstRun = true;     

        //------------------------------------------------------------
        public StaticSurveyData() : base()
        {

        }

        //------------------------------------------------------------
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            nSpaceForLog = 0;
            SetContentView(Resource.Layout.dlgStaticSurveyData);
            IsFirstRun = true;

            AppBar.Title = GetText(Resource.String.static_survey);
            this.AppBar.SetAppIcon(0, false);
            this.FindViewById<PanelLabelInput>(Resource.Id.editCaption).Caption = GetText(Resource.String.log_to);
            // The cast reaches the receiver held by the main activity, so no new connection is
            // made here.
            gpsReceiver = ((MainActivity)MainActivity.AppActivity).ZenithReceiver;
            // The array is sized for the entries added below: 10 for the full list and 8 when the
            // first two rates are left out. Changing a size without matching the additions leaves
            // null entries or overflows the array.
            string[] lstLoggingTimes;
            if (gpsReceiver.ModelID != GNSSModel.ZalnolixZenith15)
                lstLoggingTimes = new string[10];
            else
                lstLoggingTimes = new string[8];
            int i = 0;
            if (gpsReceiver.ModelID != GNSSModel.ZalnolixZenith15)
            {
                lstLoggingTimes[i++] = GetText(Resource.String.RoverHighRate);
                lstLoggingTimes[i++] = GetText(Resource.String.RoverMediumRate);
            }
            lstLoggingTimes[i++] = GetText(Resource.String.RoverLowRate);
            lstLoggingTimes[i++] = GetText(Resource.String.Rover1Hz);
            lstLoggingTimes[i++] = GetText(Resource.String.Rover2Hz);
            lstLoggingTimes[i++] = GetText(Resource.String.Rover5Hz);
            lstLoggingTimes[i++] = GetText(Resource.String.Rover10Hz);
            lstLoggingTimes[i++] = GetText(Resource.String.Rover15Hz);
            lstLoggingTimes[i++] = GetText(Resource.String.Rover30Hz);
            lstLoggingTimes[i++] = GetText(Resource.String.Rover60Hz);
            // Turns the stored rate into a spinner position, so the list order above must follow
            // enumTimeLogging. The three named rates compare against GPS_FixInterval values, and
            // the others against plain numbers. A value not listed, such as 20, falls back to the
            // 1 Hz entry.
            int nTimeLoggingIndex;
            switch (gpsReceiver.profileGPS.GPSSettings.LoggingRate)
            {
                case (Int16)GPS_FixInterval.RoverHighRate:
                    nTimeLoggingIndex = (int)enumTimeLogging.RoverHighRate;
                    break;
                case (Int16)GPS_FixInterval.RoverMediumRate:
                    nTimeLoggingIndex = (int)enumTimeLogging.RoverMediumRate;
                    break;
                case (Int16)GPS_FixInterval.RoverLowRate:
                    nTimeLoggingIndex = (int)enumTimeLogging.RoverLowRate;
                    break;
                case 1:
                    nTimeLoggingIndex = (int)enumTimeLogging.Rover1Hz;
                    break;
                case 2:
                    nTimeLoggingIndex = (int)enumTimeLogging.Rover2Hz;
                    break;
                case 5:
                    nTimeLoggingIndex = (int)enumTimeLogging.Rover5Hz;
                    break;
                case 10:
                    nTimeLoggingIndex = (int)enumTimeLogging.Rover10Hz;
                    break;
                case 15:
                    nTimeLoggingIndex = (int)enumTimeLogging.Rover15Hz;
                    break;
                case 30:
                    nTimeLoggingIndex = (int)enumTimeLogging.Rover30Hz;
                    break;
                case 60:
                    nTimeLoggingIndex = (int)enumTimeLogging.Rover60Hz;
                    break;
                default:
                    nTimeLoggingIndex = (int)enumTimeLogging.Rover1Hz;
                    break;
            }
            // The ZalnolixZenith15 list drops the first two entries, so the index shifts down by
            // two. For example, a stored 5 maps to Rover5Hz in the full list and to two places
            // earlier in the short list. High and medium rates would go negative, so they are
            // clamped to the first entry.
            if (gpsReceiver.ModelID == GNSSModel.ZalnolixZenith15)
            {
                nTimeLoggingIndex -= 2;   // Estos receptores no soportan los dos seguimientos de datos...
                if (nTimeLoggingIndex < 0)
                    nTimeLoggingIndex = 0;
            }

            // The order must follow enumTimeOccupation. Enum values choose the start position
            // here, and both the Custom test in ItemSelected and the switch in Proccess compare
            // positions against it.
            string[] lstOccupationTime = {  GetText(Resource.String.static_special),
                                            GetText(Resource.String.static_5min_occupation),
                                            GetText(Resource.String.static_10min_occupation),
                                            GetText(Resource.String.static_15min_occupation),
                                            GetText(Resource.String.static_20min_occupation),
                                            GetText(Resource.String.static_30min_occupation),
                                            GetText(Resource.String.static_45min_occupation),
                                            GetText(Resource.String.static_60min_occupation),
                                            GetText(Resource.String.static_90min_occupation),
                                            GetText(Resource.String.static_120min_occupation),
                                            GetText(Resource.String.static_custom) };
            int nOccupationTimeIndex;
            // A stored 0 or less selects the special entry. A positive value not in the list, such
            // as 25, selects Custom and appears in edOccupationTime below.
            if (MainActivity.AppActivity.XMLSettingsFile.StaticSurveyOccupationTime > 0)
                switch (MainActivity.AppActivity.XMLSettingsFile.StaticSurveyOccupationTime)
                {
                    case 5: nOccupationTimeIndex = (int)enumTimeOccupation.Min5; break;
                    case 10: nOccupationTimeIndex = (int)enumTimeOccupation.Min10; break;
                    case 15: nOccupationTimeIndex = (int)enumTimeOccupation.Min15; break;
                    case 20: nOccupationTimeIndex = (int)enumTimeOccupation.Min20; break;
                    case 30: nOccupationTimeIndex = (int)enumTimeOccupation.Min30; break;
                    case 45: nOccupationTimeIndex = (int)enumTimeOccupation.Min45; break;
                    case 60: nOccupationTimeIndex = (int)enumTimeOccupation.Min60; break;
                    case 90: nOccupationTimeIndex = (int)enumTimeOccupation.Min90; break;
                    case 120: nOccupationTimeIndex = (int)enumTimeOccupation.Min120; break;
                    default: nOccupationTimeIndex = (int)enumTimeOccupation.Custom; break;
                }
            else
                nOccupationTimeIndex = (int)enumTimeOccupation.Special;

            const int nMaxLength = 30;
            // The default file name is the current time as six digits, so 14:05:09 gives 140509.
            // The check below trims any text longer than 30 characters.
            tvLogFile = FindViewById<PanelTextInput>(Resource.Id.tvLogFile);
            tvLogFile.Caption = GetText(Resource.String.file_name);
            tvLogFile.EditComponent.SetLenght(nMaxLength);
            tvLogFile.EditComponent.Text = DateTime.Now.ToString("HHmmss", CultureInfo.InvariantCulture);
            if (nMaxLength > 0)
            {
                if (tvLogFile.EditComponent.Text.Length > nMaxLength)
                    tvLogFile.EditComponent.Text = tvLogFile.EditComponent.Text.Substring(0, nMaxLength);
            }
            tvLogFile.EditComponent.RequestFocus();
            edOccupationTime = FindViewById<PanelIntegerInput>(Resource.Id.edOccupationTime);
            edOccupationTime.Caption = GetText(Resource.String.other_minutes);
            // The minimum of 1 applies to the custom minutes. Proccess copies this value, cast to
            // short, when Custom is selected.
            edOccupationTime.EditComponent.MinValue = 1;
            edOccupationTime.EditComponent.CheckMinValue = true;
            edOccupationTime.EditComponent.Value = MainActivity.AppActivity.XMLSettingsFile.StaticSurveyOccupationTime;
            cbOccupationTime = FindViewById<PanelComboInput>(Resource.Id.cbOccupationTime);
            cbOccupationTime.Caption = GetText(Resource.String.occupation_time);
            // Shows the minutes box only while the Custom entry is selected and hides it for every
            // fixed duration.
            cbOccupationTime.ComboComponent.ItemSelected += ((object sender, AdapterView.ItemSelectedEventArgs e) =>
            {
                if (e.Position == (int)enumTimeOccupation.Custom)
                    edOccupationTime.Visibility = ViewStates.Visible;
                else
                    edOccupationTime.Visibility = ViewStates.Gone;

            });
            cbOccupationTime.ComboComponent.SetSpinner(cbOccupationTime.Caption, lstOccupationTime, nOccupationTimeIndex);
            cbTimeLogging = FindViewById<PanelComboInput>(Resource.Id.cbTime);
            cbTimeLogging.Caption = GetText(Resource.String.logging_rate);
            // On the shorter model nTimeLoggingIndex has already been shifted to match the
            // eight-entry list.
            cbTimeLogging.ComboComponent.SetSpinner(cbTimeLogging.Caption, lstLoggingTimes, nTimeLoggingIndex);
            string[] lstPPSave;
            int nPPIndex = 0;
            // ZalnolixZenith16 and ZalnolixZenith40 get a fourth format entry. Every other model gets
            // only three, so a stored Rinex304 on those models falls to the default entry.
            if ((gpsReceiver.ModelID == GNSSModel.ZalnolixZenith16) || (gpsReceiver.ModelID == GNSSModel.ZalnolixZenith40))
            {
                lstPPSave = new string[4];
                lstPPSave[0] = GetText(Resource.String.DefaultRinex);
                lstPPSave[1] = GetText(Resource.String.Rinex2);
                lstPPSave[2] = GetText(Resource.String.Rinex3);
                lstPPSave[3] = GetText(Resource.String.Rinex304);
                // Positions 1 to 3 used here must match the TPPSave values that Proccess compares
                // against. Otherwise a saved format comes back as a different entry.
                switch (gpsReceiver.profileGPS.GPSSettings.PPFileType)
                {
                    case TPPFileType.Rinex2:
                        nPPIndex = 1;
                        break;
                    case TPPFileType.Rinex3:
                        nPPIndex = 2;
                        break;
                    case TPPFileType.Rinex304:
                        nPPIndex = 3;
                        break;
                    default:
                        nPPIndex = 0;
                        break;
                }
            }
            else
            {
                lstPPSave = new string[3];
                lstPPSave[0] = GetText(Resource.String.DefaultRinex);
                lstPPSave[1] = GetText(Resource.String.Rinex2);
                lstPPSave[2] = GetText(Resource.String.Rinex3);
                switch (gpsReceiver.profileGPS.GPSSettings.PPFileType)
                {
                    case TPPFileType.Rinex2:
                        nPPIndex = 1;
                        break;
                    case TPPFileType.Rinex3:
                        nPPIndex = 2;
                        break;
                    default:
                        nPPIndex = 0;
                        break;
                }
            }
            cbPPSave = FindViewById<PanelComboInput>(Resource.Id.cbPPSave);
            cbPPSave.Caption = GetText(Resource.String.store_airborne);
            cbPPSave.ComboComponent.SetSpinner(cbPPSave.Caption, lstPPSave, nPPIndex);

            // A null receiver height shows as 0.0 rather than leaving the field empty.
            double HeightValue = 0.0;
            if (gpsReceiver.AntennaHeight != null)
                HeightValue = (double)gpsReceiver.AntennaHeight;

            tvAntennaHeight = FindViewById<PanelDistanceButtonInput>(Resource.Id.tvHeight);
            tvAntennaHeight.Caption = GetText(Resource.String.m_antenna_height);
            tvAntennaHeight.EditComponent.Value = HeightValue;
            // Opens the height calculator seeded with the current value. Its result returns in
            // OnActivityResult under RC_CALC_HANTENNA.
            tvAntennaHeight.EditComponent.OnEditButtonClick += delegate
            {
                Intent intent = new Intent(this, typeof(CalcHeightGPSBase));
                Intent extras = intent.PutExtra(CalcHeightGPSBase.PARAM_HEIGHT, tvAntennaHeight.EditComponent.Value);
                StartActivityForResult(intent, RC_CALC_HANTENNA);
            };
            // Each edit writes the height to GPSData straight away; Start sends it to the receiver
            // through gpsReceiver.AntennaHeight, as the calculator result is.
            tvAntennaHeight.EditComponent.AfterTextChanged += delegate (object sender, Android.Text.AfterTextChangedEventArgs e)
            {
                gpsReceiver.GPSData.AntennaHeight = tvAntennaHeight.EditComponent.Value;
            };
            ((DistanceEdit)tvAntennaHeight.EditComponent).DistanceType = MainActivity.AppActivity.XMLSettingsFile.UnitsDistance;
            ((DistanceEdit)tvAntennaHeight.EditComponent).DecDigits = MainActivity.AppActivity.XMLSettingsFile.DigitsDistance;

            tvFreeSpace = FindViewById<PanelTextInput>(Resource.Id.tvFreeSpace);
            tvFreeSpace.Caption = GetText(Resource.String.space_free);
            // The field is read-only and is filled by MemoryCheckTask.
            tvFreeSpace.EditComponent.Enabled = false;
            tvAntennaHeight.Separator_Visibility = ViewStates.Visible;
            tvFreeSpace.Visibility = ViewStates.Visible;
            // OnBarItemClicked treats positions 0, 1 and 2 as Cancel, Files and Start, so
            // reordering these calls means changing that switch too.
            BottomBar.AddButton(BottomBarButton.Cancel);
            BottomBar.AddButton(BottomBarButton.Files, GetText(Resource.String.Files), ViewStates.Visible, 1);
            BottomBar.AddButton(BottomBarButton.Start, GetText(Resource.String.start_survey));
            BottomBar.RegisterBarListener(this);

            // Runs last because it may open StaticSurveyWork at once, and the memory task writes
            // into tvFreeSpace, which is set up just above.
            CalcFreeSpace();
        }

        //------------------------------------------------------------
        internal void StartLoggingIfReady()
        {
            // Only the first call after OnCreate acts, whether it comes from CalcFreeSpace or from
            // MemoryCheckTask finishing. A receiver found logging reopens StaticSurveyWork, and
            // RC_WORK brings its result back.
            if (IsFirstRun)
            {
                IsFirstRun = false;
                if (gpsReceiver.IsLoggingData())
                {
                    Intent work = new Intent(this, typeof(Activities.StaticSurveyWork));
                    StartActivityForResult(work, RC_WORK);
                }
            }
        }

        //------------------------------------------------------------
        private void CalcFreeSpace()
        {
            // On the first run with the receiver already logging, the memory check is skipped and
            // the work screen opens directly. Otherwise MemoryCheckTask starts, and its completion
            // calls StartLoggingIfReady. That call does nothing once IsFirstRun is false, so later
            // calls only refresh the free space.
            if (IsFirstRun)
            {
                if (gpsReceiver.IsLoggingData())
                {
                    StartLoggingIfReady();
                    return;
                }
                // The empty Java string is the single parameter the AsyncTask call takes.
                // RunInBackground does not read it.
                _ = new MemoryCheckTask(this).Execute(new Java.Lang.String(""));
                return;
            }
            _ = new MemoryCheckTask(this).Execute(new Java.Lang.String(""));
        }
        //------------------------------------------------------------
        private class MemoryCheckTask : AsyncTask<Java.Lang.String, int, bool>
        {
            /// <summary>
            /// Holds the activity so that the background work can set its flag and reach its views
            /// and receiver.
            /// </summary>
            private StaticSurveyData act;
            public MemoryCheckTask(StaticSurveyData parentAct) : base()
            {
                this.act = parentAct;
            }

            protected override void OnPreExecute()
            {
                //NothingToDo
            }

            /// <summary>
            /// Runs off the UI thread, so views are changed only through RunOnUiThread. For
            /// example, Total 8000 and Avail 150 give 0.01875, which is at most 0.02, so the flag
            /// becomes 2 and Start is blocked. Avail 200 gives 0.025 and leaves the flag at 0.
            /// </summary>
            protected override bool RunInBackground(params Java.Lang.String[] @params)
            {
                bool bReturn = false;
                act.nSpaceForLog = 0;
                
                try
                {
                    if (act.gpsReceiver.GetMemoryInfo(out long Total, out long Avail))
                    {
                        act.RunOnUiThread(() =>
                        {
                            act.tvFreeSpace.EditComponent.Text = FileUtils.FileLengthToString(Avail);
                        });
                        // A total of 0 or less skips the ratio, which avoids dividing by zero, and
                        // leaves the flag at 0.
                        if (Total > 0)
                        {
                            if (((double)Avail / (double)Total) <= 0.02)    // Memoria sobre el 2%...
                            {
                                act.nSpaceForLog = 2;
                            }
                        }
                    }
                    else
                    {
                        // When the memory read fails, the flag blocks Start and a fixed label from
                        // the language manager replaces the size text.
                        act.nSpaceForLog = 1;
                        act.RunOnUiThread(() =>
                        {
                            act.tvFreeSpace.EditComponent.Text = LanguageManager.Current.asLabel877;
                        });
                    }
                }
                catch
                {

                }
                return bReturn;
            }

            /// <summary>
            /// Runs after the memory read, so on the first run a logging receiver opens the work
            /// screen only once the free space has been shown.
            /// </summary>
            protected override void OnPostExecute(bool result)
            {
                act.RunOnUiThread(() =>
                {
                    act.StartLoggingIfReady();
                });      
            }
        }
        //------------------------------------------------------------
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Returning from the file manager, whatever its result, runs a new memory check so the
            // flag and free space are current.
            if (requestCode == RC_FILEMANAGER)
            {
                CalcFreeSpace();
            }
            else if (requestCode == RC_CALC_HANTENNA)
            {
                if (resultCode == Result.Ok)
                {
                    // The current value is the fallback if the extra is missing. A cancelled
                    // calculator leaves the height unchanged.
                    tvAntennaHeight.EditComponent.Value = data.GetDoubleExtra(CalcHeightGPSBase.PARAM_HEIGHT, tvAntennaHeight.EditComponent.Value);
                    gpsReceiver.AntennaHeight = tvAntennaHeight.EditComponent.Value;
                }


            }

            else if (requestCode == RC_WORK)
            {
                if (resultCode == Result.Ok)
                {
                    // When the work screen ends with Ok, this screen closes as Canceled. Any other
                    // result keeps it open and refreshes the free space.
                    SetResult(Result.Canceled);
                    Finish();
                }
                else
                {
                    CalcFreeSpace();
                }
            }

        }

        //------------------------------------------------------------
        protected override void OnResume()
        {
            base.OnResume();
        }


        //------------------------------------------------------------
        bool Proccess()
        {
            // Checks the file name first and the memory flag second, and writes settings only when
            // both pass. The result tells OnBarItemClicked whether to close.
            bool bReturn = false;

            if (!FileUtils.ValidFileName(this.tvLogFile.EditComponent.Text))
            {
                Messages.MessageWarningOK((Context)this, MainActivity.APPLICATION_NAME, LanguageManager.Current.asMessage413);
                tvLogFile.EditComponent.RequestFocus();
            }
            else
            if (nSpaceForLog > 0)
            {
                if (nSpaceForLog == 1)
                    Messages.MessageWarningOK((Context)this, MainActivity.APPLICATION_NAME, LanguageManager.Current.asMessage6509 + Common.CR + LanguageManager.Current.asMessage6510);
                else if (nSpaceForLog == 2)
                    Messages.MessageWarningOK((Context)this, MainActivity.APPLICATION_NAME, LanguageManager.Current.asMessage6524);
            }
            else
            {
                // The file name and occupation time go to the settings file, while rate, format
                // and height go to the receiver's profile and object.
                MainActivity.AppActivity.XMLSettingsFile.StaticSurveyLogFile = tvLogFile.EditComponent.Text;
                // Positions follow enumTimeOccupation. Custom takes the typed minutes, so 25 is
                // stored as 25, and the special entry stores 0, which OnCreate reads back as
                // special.
                switch (cbOccupationTime.ComboComponent.SelectedItemPosition)
                {
                    case (Int16)enumTimeOccupation.Special: MainActivity.AppActivity.XMLSettingsFile.StaticSurveyOccupationTime = 0; break;
                    case (Int16)enumTimeOccupation.Min5: MainActivity.AppActivity.XMLSettingsFile.StaticSurveyOccupationTime = 5; break;
                    case (Int16)enumTimeOccupation.Min10: MainActivity.AppActivity.XMLSettingsFile.StaticSurveyOccupationTime = 10; break;
                    case (Int16)enumTimeOccupation.Min15: MainActivity.AppActivity.XMLSettingsFile.StaticSurveyOccupationTime = 15; break;
                    case (Int16)enumTimeOccupation.Min20: MainActivity.AppActivity.XMLSettingsFile.StaticSurveyOccupationTime = 20; break;
                    case (Int16)enumTimeOccupation.Min30: MainActivity.AppActivity.XMLSettingsFile.StaticSurveyOccupationTime = 30; break;
                    case (Int16)enumTimeOccupation.Min45: MainActivity.AppActivity.XMLSettingsFile.StaticSurveyOccupationTime = 45; break;
                    case (Int16)enumTimeOccupation.Min60: MainActivity.AppActivity.XMLSettingsFile.StaticSurveyOccupationTime = 60; break;
                    case (Int16)enumTimeOccupation.Min90: MainActivity.AppActivity.XMLSettingsFile.StaticSurveyOccupationTime = 90; break;
                    case (Int16)enumTimeOccupation.Min120: MainActivity.AppActivity.XMLSettingsFile.StaticSurveyOccupationTime = 120; break;
                    case (Int16)enumTimeOccupation.Custom: MainActivity.AppActivity.XMLSettingsFile.StaticSurveyOccupationTime = (short)edOccupationTime.EditComponent.Value; break;
                }
                // This is the reverse of the shift made in OnCreate. On a ZalnolixZenith15, position
                // 0 in the short list is RoverLowRate, so adding 2 brings it back to the full
                // enumeration before the switch. The two shifts must stay in step.
                int nPos = this.cbTimeLogging.ComboComponent.SelectedItemPosition;
                if (gpsReceiver.ModelID == GNSSModel.ZalnolixZenith15)
                    nPos += 2;

                // A position that matches no case leaves the stored rate as it was.
                switch (nPos)
                {
                    case (Int16)enumTimeLogging.RoverHighRate: gpsReceiver.profileGPS.GPSSettings.LoggingRate = (Int16)GPS_FixInterval.RoverHighRate; break;
                    case (Int16)enumTimeLogging.RoverMediumRate: gpsReceiver.profileGPS.GPSSettings.LoggingRate = (Int16)GPS_FixInterval.RoverMediumRate; break;
                    case (Int16)enumTimeLogging.RoverLowRate: gpsReceiver.profileGPS.GPSSettings.LoggingRate = (Int16)GPS_FixInterval.RoverLowRate; break;
                    case (Int16)enumTimeLogging.Rover1Hz: gpsReceiver.profileGPS.GPSSettings.LoggingRate = 1; break;
                    case (Int16)enumTimeLogging.Rover2Hz: gpsReceiver.profileGPS.GPSSettings.LoggingRate = 2; break;
                    case (Int16)enumTimeLogging.Rover5Hz: gpsReceiver.profileGPS.GPSSettings.LoggingRate = 5; break;
                    case (Int16)enumTimeLogging.Rover10Hz: gpsReceiver.profileGPS.GPSSettings.LoggingRate = 10; break;
                    case (Int16)enumTimeLogging.Rover15Hz: gpsReceiver.profileGPS.GPSSettings.LoggingRate = 15; break;
                    case (Int16)enumTimeLogging.Rover30Hz: gpsReceiver.profileGPS.GPSSettings.LoggingRate = 30; break;
                    case (Int16)enumTimeLogging.Rover60Hz: gpsReceiver.profileGPS.GPSSettings.LoggingRate = 60; break;
                }
                // Any position that matches none of the TPPSave cases stores the Default format.
                switch (cbPPSave.ComboComponent.SelectedItemPosition)
                {
                    case (int)TPPSave.saveRinex2: gpsReceiver.profileGPS.GPSSettings.PPFileType = TPPFileType.Rinex2; break;
                    case (int)TPPSave.saveRinex3: gpsReceiver.profileGPS.GPSSettings.PPFileType = TPPFileType.Rinex3; break;
                    case (int)TPPSave.saveRinex304: gpsReceiver.profileGPS.GPSSettings.PPFileType = TPPFileType.Rinex304; break;
                    default: gpsReceiver.profileGPS.GPSSettings.PPFileType = TPPFileType.Default; break;
                }
                // Storage is set to the SD card every time, whatever the profile held before.
                gpsReceiver.profileGPS.GPSSettings.PPMemoryType = PPMemoryType.SDCard;
                // Sends the new rate to the receiver only after it has been stored in the profile.
                gpsReceiver.SetLoggingRate(gpsReceiver.profileGPS.GPSSettings.LoggingRate);
                // The final height goes to the receiver object and covers typed edits as well as
                // calculator results.
                gpsReceiver.AntennaHeight = tvAntennaHeight.EditComponent.Value;
                bReturn = true;
            }

            return bReturn;
        }

        //------------------------------------------------------------
        public void OnBarItemClicked(MIRITIA.Components.UI.ToolBar sender, int position)
        {
            // Only clicks from the bottom bar are handled, and their positions follow the
            // AddButton order in OnCreate.
            if (sender == BottomBar)
            {
                switch (position)
                {
                    case 0:     // Cancel
                        SetResult(Result.Canceled);
                        Finish();
                        break;
                    case 1:     // Files
                        Intent managerIntent = new Intent(this, typeof(RawFileManager));
                        StartActivityForResult(managerIntent, RC_FILEMANAGER);
                        break;
                    case 2:     // Start
                        // A failed Proccess leaves the screen open with its warning shown, so the
                        // user can correct the input.
                        if (Proccess())
                        {
                            SetResult(Result.Ok);
                            Finish();
                        }
                        break;
                        
                }
            }

        }

    }
}
