/*
 * Runs a static GNSS survey on the shared receiver. It shows live position and per-constellation
 * satellite counts, logs to file and points for a set occupation time, tracks progress, and stops
 * or aborts the session. Starting runs a background waiting task that opens the receiver's file
 * log. Its completion step opens point logging, begins the measure and writes a small .stat
 * parameter file keyed by the receiver serial. If the receiver is still logging when the activity
 * starts or resumes, that file is read back to resume the session. A timer paced by the profile's
 * update frequency refreshes the panels, and epoch events drive the progress bar and end the
 * measure once logging completes.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Timers;

using MIRITIA.Components.UI;
using static MIRITIA.Components.UI.Messages;
using MIRITIA.Core;

using Android.OS;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Content.Res;

using App.Gps.Settings;
using Zenith_Manager_Android.GPS;
using Zenith_Manager_Android.Utils;
using MIRITIA.Instruments.GPS;
using MIRITIA.Topo.GPS;

namespace Zenith_Manager_Android.Activities
{
	[Activity(Label = "StaticSurveyWork")]
    public class StaticSurveyWork : BaseActivity, ToolBar.IOnBarListener
    {
		/// <summary>
		/// Extension appended to LOG_STATIC_PARAMS plus the receiver serial to form the parameter
		/// file name. ReadStaticParamsLogFile, SaveStaticParamsFile and DeleteStaticFile all build
		/// the same path in the raw data folder, so there is one .stat file per receiver serial.
		/// </summary>
		private const string _logInfo = ".stat";

		// Controles de la app
		private ImageButton _imgBattery;
        private PanelLabelInput _pltProject;
        private LinearLayout _llProgress;
        /// <summary>
        /// Its Max is set to the occupation time in seconds when a measure starts, and
        /// ShowLoggingTime builds its text from the Progress value.
        /// </summary>
        private ProgressBar _pbStaticTime;
        private TextView _tvStaticTime;
        private PanelLatLongInput _pltLat;
        private PanelLatLongInput _pltLon;
        private PanelDistanceInput _pldHeight;
        /// <summary>
        /// Read-only counts of satellites used per constellation and in total, filled by
        /// RefreshGPSData and RefreshStaticGPSData.
        /// </summary>
        private PanelIntegerInput _pliRecepGPS, _pliRecepGLONASS, _pliRecepBEIDOU, _pliRecepGALILEO, _pliRecepSBAS, _pliTotalRecep;
        // Para la lectura de la posición
        private System.Timers.Timer _positionTimer;
        // Receptor
        private Zenith_Manager_Android.GPS.GPSReceiver _zenithReceiver;
        // Mostrar posiciones o no
        private bool _showLatLon;
        /// <summary>
        /// True from OnCreate until the end of the first OnResume. While it is true, StartPolling
        /// runs the full first-polling sequence, whose callback handles any resume, so OnResume
        /// skips its own resume check that time.
        /// </summary>
        private bool _backWork;

        /// <summary>
        /// The base activity receives the menuBackHelp app bar layout.
        /// </summary>
        public StaticSurveyWork() : base(AppBarOptions.menuBackHelp)
        { 
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The layout must be set before the FindViewById lookups further down, or they find
            // nothing.
            SetContentView(Resource.Layout.StaticSurveyWork);

            // Cabecera
            AppBar.Title = Resources.GetString(Resource.String.Content_Title_Static_Survey);
            AppBar.SetAppIcon(0, false);

            // GPS Receiver
            _zenithReceiver = MainActivity.AppActivity.ZenithReceiver;

            _backWork = true;

            // Controles de la cabecera
            _imgBattery = AppBar.AddNotifyButton(Resource.Drawable.battery_100, 1, ToolBar.SeparatorType.stLeft);
            _imgBattery.Click += delegate {
                // Tapping the battery icon asks MainActivity to check the battery, passing whether
                // receiver polling is currently active.
                MainActivity.AppActivity.DoCheckBatteryLevel(_zenithReceiver.PollingActive, true);
            };

            // Control del pie
            BottomBar.AddButton(BottomBarButton.Exit);
            BottomBar.AddButton(BottomBarButton.Help);

            // Exit and Help are added first, so the start and abort buttons sit at positions 2 and
            // 3, the indices OnBarItemClicked and ShowStaticButtons use. The abort button starts
            // Gone and is shown only while measuring.
            BottomBar.AddButtonWithImage(Resource.Drawable.start, Resources.GetString(Resource.String.Content_Title_Start_Log), ViewStates.Visible, 2);
            BottomBar.AddButtonWithImage(Resource.Drawable.unit, Resources.GetString(Resource.String.Content_Title_Abort_Log), ViewStates.Gone, 4);

            BottomBar.RegisterBarListener(this);

            // Eventos del GPS
            _zenithReceiver.GPSData.OnMeasuredEpoch += _zenithReceiver_OnMeasuredEpoch;
            _zenithReceiver.GPSData.OnMeasureCompleted += _zenithReceiver_OnMeasureCompleted;

            // Como es opening measure estático, inicializamos la calidad para que no haya restos de un measure anterior
           _zenithReceiver.GPSData.ResetControlQuality();

            // Ponemos la altura de la antena
           _zenithReceiver.GPSData.AntennaHeight = _zenithReceiver.profileGPS.AntennaSettings.Height;

            _pltProject = FindViewById<PanelLabelInput>(Resource.Id.pltProjectName);
            _llProgress = FindViewById<LinearLayout>(Resource.Id.llProgress);
            _pbStaticTime = FindViewById<ProgressBar>(Resource.Id.pbStaticTimer);
            _tvStaticTime = FindViewById<TextView>(Resource.Id.tvStaticTimer);
            _pltLat = FindViewById<PanelLatLongInput>(Resource.Id.plAvgLatitude);
            _pltLat.Caption = Resources.GetString(Resource.String.Content_Panel_Latitude_Caption);
            // The latitude and longitude panels share format and digit settings and differ only in
            // LatitudeInput. All panels are read-only because they only display receiver output.
            _pltLat.EditComponent.LatitudeInput = true;
            _pltLat.EditComponent.AngleType = MainActivity.AppActivity.XMLSettingsFile.FormatLatLong;
            _pltLat.EditComponent.DecDigits = MainActivity.AppActivity.XMLSettingsFile.DigitsLatLong;
            _pltLat.EditComponent.ReadOnly = true;
            _pltLon = FindViewById<PanelLatLongInput>(Resource.Id.plAvgLongitude);
            _pltLon.Caption = Resources.GetString(Resource.String.Content_Panel_Longitude_Caption);
            _pltLon.EditComponent.LatitudeInput = false;
            _pltLon.EditComponent.AngleType = MainActivity.AppActivity.XMLSettingsFile.FormatLatLong;
            _pltLon.EditComponent.DecDigits = MainActivity.AppActivity.XMLSettingsFile.DigitsLatLong;
            _pltLon.EditComponent.ReadOnly = true;
            _pldHeight = FindViewById<PanelDistanceInput>(Resource.Id.plAvgHeight);
            _pldHeight.Caption = Resources.GetString(Resource.String.Content_Panel_Height_Caption);
            _pldHeight.EditComponent.DistanceType = MainActivity.AppActivity.XMLSettingsFile.UnitsDistance;
            _pldHeight.EditComponent.DecDigits = MainActivity.AppActivity.XMLSettingsFile.DigitsHeight;
            _pldHeight.EditComponent.ReadOnly = true;
            _pliRecepGPS = FindViewById<PanelIntegerInput>(Resource.Id.plRecepGPS);
            _pliRecepGPS.EditComponent.ReadOnly = true;
            _pliRecepGLONASS = FindViewById<PanelIntegerInput>(Resource.Id.plRecepGlonass);
            _pliRecepGLONASS.EditComponent.ReadOnly = true;
            _pliRecepBEIDOU = FindViewById<PanelIntegerInput>(Resource.Id.plRecepBeidou);
            _pliRecepBEIDOU.EditComponent.ReadOnly = true;
            _pliRecepGALILEO = FindViewById<PanelIntegerInput>(Resource.Id.plRecepGalileo);
            _pliRecepGALILEO.EditComponent.ReadOnly = true;
            _pliRecepSBAS = FindViewById<PanelIntegerInput>(Resource.Id.plRecepSBAS);
            _pliRecepSBAS.EditComponent.ReadOnly = true;
            _pliTotalRecep = FindViewById<PanelIntegerInput>(Resource.Id.plTotalRecep);
            _pliTotalRecep.EditComponent.ReadOnly = true;

            // Para mostrar primero los datos del GPS
            _showLatLon = false;

            _positionTimer = new System.Timers.Timer();
            _positionTimer.Elapsed += _positionTimer_Elapsed;
            // Maps the profile's update frequency to a timer interval in milliseconds; for example
            // fiveTimesForSecond gives 200, and any unlisted value falls back to 1000.
            // RefreshGPSData updates the panels only on every other tick, so at 200 ms they change
            // every 400 ms while KeepAlive is still sent every tick. The timer is not started
            // here; StartPolling or FirstPollingCompleted starts it.
            switch (_zenithReceiver.profileGPS.GPSSettings.UpdateFrequency)
            {
                case (int)GPSUpdateFrequency.everySecond:
                    _positionTimer.Interval = 1000;
                    break;
                case (int)GPSUpdateFrequency.twoTimesForSecond:
                    _positionTimer.Interval = 500;
                    break;
                case (int)GPSUpdateFrequency.fiveTimesForSecond:
                    _positionTimer.Interval = 200;
                    break;
                case (int)GPSUpdateFrequency.tenTimesForSecond:
                    _positionTimer.Interval = 100;
                    break;
                case (int)GPSUpdateFrequency.twentyTimesForSecond:
                    _positionTimer.Interval = 50;
                    break;
                default:
                    _positionTimer.Interval = 1000;
                    break;
            }
		}

		protected override void OnDestroy()
		{
            // Liberamos
            if (_positionTimer != null)
            {
                // The handler is removed before stopping and disposing, so no further tick posts
                // RefreshGPSData against views that are being torn down.
                _positionTimer.Elapsed -= _positionTimer_Elapsed;
                _positionTimer.Stop();
                _positionTimer.Dispose();
            }

            // En este caso es obligatorio parar la medida, ha podido entrar a la app durante la medida estática y se ha
            // entrado en esta misma Activity.
			if (_zenithReceiver.GPSData.Measuring)
                _zenithReceiver.GPSData.StopMeasure();
			
			// Detaches from the long-lived receiver so its events stop calling into this destroyed
			// instance and its released views.
			_zenithReceiver.GPSData.OnMeasuredEpoch -= _zenithReceiver_OnMeasuredEpoch;
            _zenithReceiver.GPSData.OnMeasureCompleted -= _zenithReceiver_OnMeasureCompleted;

            // Restauramos al perfil general
            _zenithReceiver.profileGPS.UpdateProfile();

            // Ahora sí lo liberamos
            base.OnDestroy();
		}

		protected override void OnResume()
		{
			// Base handling runs first; StartPolling then restarts the timer and receiver polling
			// that OnPause stopped.
			base.OnResume();

            // Se pone el polling según el perfil
            StartPolling();

            // Si estamos haciendo un measure estático, comenzamos leyendo el fichero de logging
            if (!_backWork)
            {
                // On resumes after the first, if the receiver is still logging and the .stat file
                // reads back, the saved log name, start time and occupation time are restored on
                // the receiver. StartOrStopStaticMeasure(true) then takes the resume branch when
                // GPSData is not already measuring, which skips opening a new file log.
                if (_zenithReceiver.IsLoggingData())
                {
                    string fileName, logParams;
                    DateTime startTime;
                    short occupationTime;

                    // A missing file, or any of the four lines without an '=', makes the read
                    // fail, and nothing is resumed.
                    if (ReadStaticParamsLogFile(out fileName, out logParams, out startTime, out occupationTime))
                    {
                        _zenithReceiver.RestartStaticLogData(fileName, startTime, occupationTime);
                        StartOrStopStaticMeasure(true);
                    }
                }
            }

            // From here on, StartPolling takes the direct path and OnResume does its own resume
            // check.
            _backWork = false;
		}

		protected override void OnPause()
		{
			base.OnPause();

            // Parar el polling
            StopPolling();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
        }

        public override void OnBatteryPolling()
        {
            base.OnBatteryPolling();

            // Levels are fetched before BatteryALevel is read, so the icon reflects this poll.
            _zenithReceiver.GetBatteryLevels();

            // Mostrar nivel de batería
            ShowBatteryLevel(_zenithReceiver.GPSData.BatteryALevel);
        }

        // Función que gestiona la visibilidad del control utilizado para notificar el nivel de batería
        private void ShowBatteryLevel(int battery)
        {
            // Thresholds: 90 and above shows full, 65 to 89 shows 80, 35 to 64 shows 50, 10 to 34
            // shows 20, below 10 shows empty. For example 70 gives battery_80 and 9 gives
            // battery_0.
            if (battery >= 90)
            {
                _imgBattery.SetImageResource(Resource.Drawable.battery_100);
            }
            else if (battery >= 65)
            {
                _imgBattery.SetImageResource(Resource.Drawable.battery_80);
            }
            else if (battery >= 35)
            {
                _imgBattery.SetImageResource(Resource.Drawable.battery_50);
            }
            else if (battery >= 10)
            {
                _imgBattery.SetImageResource(Resource.Drawable.battery_20);
            }
            else
            {
                _imgBattery.SetImageResource(Resource.Drawable.battery_0);
            }
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
        }

        public void OnBarItemClicked(ToolBar sender, int position)
        {
            // Position 0 is Exit. While measuring, a confirmation with exit wording is shown, and
            // a yes runs the stop and cleanup but does not itself finish the activity. Otherwise
            // the activity closes with Result.Canceled.
            if (position == 0)
            {
                // No se puede salir con la medida iniciada
                if (_zenithReceiver.GPSData.Measuring)
                { 
                    ConfirmStopStaticMeasure(true);
                }
                else
                {
                    SetResult(Result.Canceled);
                    Finish();
                }
            }
            else if ((position == 2) || (position == 3))
            {
                // Start / Stop
                StartOrStopStaticMeasure(false);
            }
        }

        /// <summary>
        /// Sale de la actividad si se confirma el mensaje
        /// </summary>
        public void ExitAndContinueLog(Context context, DialogButton button, int messageID = -1)
        {
            // A yes closes the activity with Result.Ok without calling StopStaticMeasure, so
            // receiver logging and the .stat file are left in place. OnDestroy then stops only the
            // GPSData measure.
            if (button == DialogButton.yesButton)
            {
                // Para sacar el resultado adecuado en la aplicaión lanzadora
                SetResult(Result.Ok);
                // Abandonamos esta actividad
                Finish();
            }
        }

        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            // Enter and numpad Enter act like the start/stop button and return true so the key is
            // consumed; all other keys go to the base handler.
            if ((keyCode == Keycode.Enter) || (keyCode == Keycode.NumpadEnter))
            {
                StartOrStopStaticMeasure(false);
                return true;
            }
            else
                return base.OnKeyDown(keyCode, e);
        }

        /// <summary>
        /// Same key mapping as OnKeyDown, but it reads e.KeyCode and returns false for other keys
        /// instead of passing them on.
        /// </summary>
        private bool _iOnToolBar_OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if ((e.KeyCode == Keycode.Enter) || (e.KeyCode == Keycode.NumpadEnter))
            {
                StartOrStopStaticMeasure(false);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Reads the .stat file that SaveStaticParamsFile writes: four key=value lines in a fixed
        /// order. It returns true only if the file exists and all four lines contain an '='. The
        /// outs start as empty strings, zero and the current time, so every out has a value even on
        /// failure.
        /// </summary>
        private bool ReadStaticParamsLogFile(out string fileName, out string logParams, out DateTime startTime, out short occupationTime)
        { 
            bool Error = false;

            fileName = "";
            logParams = "";
            occupationTime = 0;
            startTime = DateTime.Now;

            string path = GNSSUtils.GetRawDataPath();

            string fileLog = MainActivity.LOG_STATIC_PARAMS + _zenithReceiver.SerialReceiver + _logInfo;
            fileLog = Path.Combine(path, fileLog);

            if (File.Exists(fileLog))
            {
                StreamReader staticParamsFile = new StreamReader(fileLog);

                // ReadLine returns null past the end, so a file with fewer than four lines fails
                // the check below.
                string line1 = staticParamsFile.ReadLine();
                string line2 = staticParamsFile.ReadLine();
                string line3 = staticParamsFile.ReadLine();
                string line4 = staticParamsFile.ReadLine();

                if ((line1 != null) && (line2 != null) && (line3 != null) && (line4 != null))
                {
                    // Keys are not compared; line order alone decides meaning. Only the text
                    // between the first and second '=' is kept, so a value containing '=' would be
                    // cut at that point.
                    string[] sDatos = line1.Split('=');
                    if (sDatos.Length > 1)
                        fileName = sDatos[1];
                    else
                        Error = true;

                    sDatos = line2.Split('=');
                    if (sDatos.Length > 1)
                        logParams = sDatos[1];
                    else
                        Error = true;

                    sDatos = line3.Split('=');
                    if (sDatos.Length > 1)
                        startTime = new DateTime(Convert.ToInt64(sDatos[1]));
                    else
                        Error = true;

                    sDatos = line4.Split('=');
                    if (sDatos.Length > 1)
                        occupationTime = Convert.ToInt16(sDatos[1]);
                    else
                        Error = true;
                }
                else
                    Error = true;

                // The reader is closed whether or not the four lines parsed.
                staticParamsFile.Close();
            }
            else
                Error = true;

            // Error counts failures, so the result is its inverse.
            return !Error;
        }

        /// <summary>
        /// Graba el fichero de parámetros de la medida estática
        /// </summary>
        private void SaveStaticParamsFile()
        {
            //Borramos un posible archivo .stat
            DeleteStaticFile();

            // The first saved line is the log file name from settings and the second is this
            // GetLogFileName value. ReadStaticParamsLogFile returns them as fileName and
            // logParams, so resuming passes the settings name to RestartStaticLogData.
            string fileName = _zenithReceiver.GetLogFileName();
            // Stored as raw ticks so the read side can rebuild the start time exactly, with no
            // date formatting involved.
            long startTime = _zenithReceiver.StartLoggingTime.Ticks;
            int occupationTime = _zenithReceiver.OccupationTime;
            string path = GNSSUtils.GetRawDataPath();

            // Grabar el fichero de parámetros estáticos .stat
            string fileLog = MainActivity.LOG_STATIC_PARAMS + _zenithReceiver.SerialReceiver + _logInfo;
            fileLog = Path.Combine(path, fileLog);

            // Any previous file has just been deleted, so this writes a fresh four-line file.
            StreamWriter staticParamsFile = new StreamWriter(fileLog);
            staticParamsFile.WriteLine("FicheroLog=" + MainActivity.AppActivity.XMLSettingsFile.StaticSurveyLogFile);
            staticParamsFile.WriteLine("ParamsLog=" + fileName);
            staticParamsFile.WriteLine("StartTime=" + startTime.ToString());
            staticParamsFile.WriteLine("OccupationTime=" + occupationTime.ToString());
            staticParamsFile.Close();            
        }

        /// <summary>
        /// A missing file is not an error. This runs before every save and at the end of every
        /// stop, so a finished session leaves nothing to resume.
        /// </summary>
        private void DeleteStaticFile()
        {
            string path = GNSSUtils.GetRawDataPath();

            string fileLog = MainActivity.LOG_STATIC_PARAMS + _zenithReceiver.SerialReceiver + _logInfo;
            fileLog = Path.Combine(path, fileLog);

            if (File.Exists(fileLog))
            {
                File.Delete(fileLog);
            }
        }

        /// <summary>
        /// Refresca los datos del GPS
        /// </summary>
        private void _positionTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the view refresh is
            // posted to the UI thread.
            RunOnUiThread(RefreshGPSData);
        }

        private void StartPolling()
        {
            // La primera vez se espera a que arranque el polling del GPS
            if (_backWork)
            {
                // On the first resume, polling starts through MainActivity's first-polling
                // sequence, and the timer is started in its callback rather than here.
                RunOnUiThread(RestartPolling);
                return;
            }
            
            // Later resumes start the display timer and standard receiver polling directly.
            _positionTimer.Start();
            _zenithReceiver.StartPolling(GPSPollingRequest.prStandard);
        }

        /// <summary>
        /// Al arrancar el polling se retoma la medida estática en curso, si la hay
        /// </summary>
        private void FirstPollingCompleted(Context AContext, bool AResult, object AMessage = null)
        {
            // Runs after the first polling whatever AResult says. If the receiver is still
            // logging, it restores the saved session from the .stat file and resumes the measure.
            if (_zenithReceiver.IsLoggingData())
            {
                string fileName, logParams;
                DateTime startTime;
                short occupationTime;

                if (ReadStaticParamsLogFile(out fileName, out logParams, out startTime, out occupationTime))
                {
                    _zenithReceiver.RestartStaticLogData(fileName, startTime, occupationTime);
                    StartOrStopStaticMeasure(true);
                }
            }

            // The timer starts after the resume attempt, whether or not anything was resumed.
            _positionTimer.Start();
        }
        private void StopPolling()
        {
            _positionTimer.Stop();
            _zenithReceiver.StopPolling();
        }
        private void RestartPolling()
        {
            // FirstPollingCompleted is passed as the completion step, so it runs once that first
            // polling has finished.
            MainActivity.AppActivity.StartFirstGPSPolling(this, new WaitingDialogTaskCompleteProc(FirstPollingCompleted));
        }

        /// <summary>
        /// Inicia la medida si no se está midiendo o pide confirmación para detenerla
        /// </summary>
        private void StartOrStopStaticMeasure(bool AResume)
        {
            // The Measuring flag alone decides between starting and stopping; AResume matters only
            // when starting.
            if (!_zenithReceiver.GPSData.Measuring)
                StartStaticMeasure(AResume);
            else
                ConfirmStopStaticMeasure(false);
        }

        private void StartStaticMeasure(bool AResume)
        {
            // Clears quality statistics so figures from an earlier measure do not carry into this
            // one.
            _zenithReceiver.GPSData.ResetControlQuality();

            // Actualizar los botones
            ShowStaticButtons(false);

            StartStaticMeasureSending(AResume);
        }

        /// <summary>
        /// Pregunta al usuario si quiere detener la medida mientras no haya terminado
        /// </summary>
        private void ConfirmStopStaticMeasure(bool AExit)
        {
            // Asks first when the occupation time is 0 (open-ended) or logging has not yet
            // completed. Once a timed session has completed, it stops directly. The exit variant
            // adds a second message paragraph.
            if ((MainActivity.AppActivity.XMLSettingsFile.StaticSurveyOccupationTime == 0) || !_zenithReceiver.LoggingCompleted())
            {
                string message;
                if (AExit)
                    message = ResourceStrings.ReadPrefixedString(48240) + Common.CRCR + ResourceStrings.ReadPrefixedString(48341);
                else
                    message = ResourceStrings.ReadPrefixedString(48390);

                // The dialog's callback is the StopStaticMeasure overload that takes a button, so
                // only a yes stops the measure.
                MessageInformationYesNo(this, AppBar.Title, message, new MessageButtonClick(StopStaticMeasure), -1, false);
            }
            else
                StopStaticMeasure(this, DialogButton.yesButton);
        }

        // Función que indica al usuario la confirmación de si se quiere abortar el proceso en curso
        public void StopStaticMeasure(Context context, DialogButton button, int messageID = -1)
        {
            if (button == DialogButton.yesButton)
            {
                // A confirmed stop passes Abort false, so point logging is stopped and kept rather
                // than aborted.
                StopStaticMeasure(false);
            }
        }

        ///
        /// Función que visibiliza los controles según se está midiendo o no
        /// 
        private void ShowStaticButtons(bool AStopped)
        {
            // When stopped, abort is hidden, start is shown and the progress views are Gone. When
            // measuring, start becomes Invisible and keeps its space, abort shows, and the
            // progress bar appears only for a timed session (occupation time above 0).
            if (AStopped)
            {
                BottomBar.SetButtonVisibility(3, ViewStates.Gone);
                BottomBar.SetButtonVisibility(2, ViewStates.Visible);

                _pltProject.Visibility = ViewStates.Gone;
                _llProgress.Visibility = ViewStates.Gone;
                _pbStaticTime.Visibility = ViewStates.Gone;
                _tvStaticTime.Visibility = ViewStates.Gone;
            }
            else
            {
                BottomBar.SetButtonVisibility(2, ViewStates.Invisible);
                BottomBar.SetButtonVisibility(3, ViewStates.Visible);

                _pltProject.Visibility = ViewStates.Visible;
                _llProgress.Visibility = ViewStates.Visible;
                if (MainActivity.AppActivity.XMLSettingsFile.StaticSurveyOccupationTime > 0)
                    _pbStaticTime.Visibility = ViewStates.Visible;
                _tvStaticTime.Visibility = ViewStates.Visible;
            }
		}

        /// Función que formatea los valores para ser mostrados
        private string GetQualityItem(string AName, string AValue, string AUnits)
        {
            // Joins the three parts with CONTROL_CHAR; for example ("A","B","C") gives A, control
            // char, B, control char, C.
            return AName + CommandControl.CONTROL_CHAR + AValue + CommandControl.CONTROL_CHAR + AUnits;
        }

		/// <summary>
		/// Función que rellena los datos de progreso de la medida
		/// </summary>
		private string[] GetStaticMeasureQuality()
		{
			// Returns an empty array when there is no receiver.
			ArrayList qualityItems = new ArrayList();
			
			if (_zenithReceiver != null)
			{
				GPSFixQuality fix;
				int nAux;
				short gpsVisible, glonassVisible, beidouVisible, galileoVisible;
				float rmsH, rmsV, rmsAux1, rmsAux2, hdop, vdop, pdop, gdop;
				double aux, height;
				DateTime initTime, endTime;
				
				// One call fills every output used below.
				_zenithReceiver.GPSData.MeasureQuality(out nAux, out fix, out gpsVisible, out glonassVisible,
                                                        out beidouVisible, out galileoVisible,
				                                        out rmsH, out rmsV, out rmsAux1, out rmsAux2,
				                                        out aux, out height, out hdop, out vdop, out pdop, out gdop,
				                                        out initTime, out endTime);

				// The first two entries show aux and height, formatted with the distance and
				// height digit settings; rmsH and rmsV follow. In each entry the formatted value
				// is the third argument to GetQualityItem, after the prefixed string.
				qualityItems.Add(GetQualityItem(Resources.GetString(Resource.String.Content_QualityItem_RMSH), ResourceStrings.ReadPrefixedString(9928),
				                                StringConverter.DistanceToString(aux, MainActivity.AppActivity.XMLSettingsFile.UnitsDistance, 
				                                                       MainActivity.AppActivity.XMLSettingsFile.DigitsDistance, true)));
				qualityItems.Add(GetQualityItem(Resources.GetString(Resource.String.Content_QualityItem_RMSV), ResourceStrings.ReadPrefixedString(9928),
				                                StringConverter.DistanceToString(height, MainActivity.AppActivity.XMLSettingsFile.UnitsDistance, 
				                                                       MainActivity.AppActivity.XMLSettingsFile.DigitsHeight, true)));
				// An empty entry without any control characters.
				qualityItems.Add("");
				qualityItems.Add(GetQualityItem(Resources.GetString(Resource.String.Content_QualityItem_RMSE_H), ResourceStrings.ReadPrefixedString(9928),
				                                StringConverter.DistanceToString(rmsH, MainActivity.AppActivity.XMLSettingsFile.UnitsDistance, 
				                                                       MainActivity.AppActivity.XMLSettingsFile.DigitsDistance, true)));
				qualityItems.Add(GetQualityItem(Resources.GetString(Resource.String.Content_QualityItem_RMSE_V), ResourceStrings.ReadPrefixedString(9928),
				                                StringConverter.DistanceToString(rmsV, MainActivity.AppActivity.XMLSettingsFile.UnitsDistance, 
				                                                       MainActivity.AppActivity.XMLSettingsFile.DigitsHeight, true)));
				qualityItems.Add(GetQualityItem(ResourceStrings.ReadPrefixedString(48552), ResourceStrings.ReadPrefixedString(9928), nAux.ToString()));
				qualityItems.Add(GetQualityItem(ResourceStrings.ReadPrefixedString(48565), ResourceStrings.ReadPrefixedString(9928), gpsVisible.ToString()));
				qualityItems.Add(GetQualityItem(ResourceStrings.ReadPrefixedString(48582), ResourceStrings.ReadPrefixedString(9928), glonassVisible.ToString()));
                qualityItems.Add(GetQualityItem(ResourceStrings.ReadPrefixedString(48607), ResourceStrings.ReadPrefixedString(9928), beidouVisible.ToString()));
                qualityItems.Add(GetQualityItem(ResourceStrings.ReadPrefixedString(48630), ResourceStrings.ReadPrefixedString(9928), galileoVisible.ToString()));
				// DOP values use a format string read from resources and StringConverter's number
				// format info.
				qualityItems.Add(GetQualityItem(ResourceStrings.ReadPrefixedString(48655), ResourceStrings.ReadPrefixedString(9928), vdop.ToString(ResourceStrings.ReadPrefixedString(48664), StringConverter.nfs.nfi)));
				qualityItems.Add(GetQualityItem(ResourceStrings.ReadPrefixedString(48669), ResourceStrings.ReadPrefixedString(9928), hdop.ToString(ResourceStrings.ReadPrefixedString(48664), StringConverter.nfs.nfi)));
				qualityItems.Add(GetQualityItem(ResourceStrings.ReadPrefixedString(48678), ResourceStrings.ReadPrefixedString(9928), pdop.ToString(ResourceStrings.ReadPrefixedString(48664), StringConverter.nfs.nfi)));
				qualityItems.Add(GetQualityItem(ResourceStrings.ReadPrefixedString(48687), ResourceStrings.ReadPrefixedString(9928), gdop.ToString(ResourceStrings.ReadPrefixedString(48664), StringConverter.nfs.nfi)));
			}
			
			// ToArray with typeof(string) builds a string array, which the cast then exposes as
			// string[].
			return (string[])qualityItems.ToArray(typeof(string));
		}

        /// Función que gestiona la finalización de la medida
        private void StopStaticMeasure(bool Abort)
        {
            // The measure stops first so no further epoch events try to advance the session while
            // logging is torn down.
            _zenithReceiver.GPSData.StopMeasure();

            // Abortar o parar el logging de puntos
            LogOrAbortStaticData(Abort);

            // Parar el logging del receptor
            ProcessMeasureStop();

            // Borramos el fichero que gestiona la aplicación de Zenith_Manager
            DeleteStaticFile();

            // Actualizar los botones y parar si es necesario
            ShowStaticButtons(true);
        }  

        /// ***********************************************************************************
        /// 
        /// Lanza un hilo para todo esto
        /// 
        /// ***********************************************************************************
        private void StartStaticMeasureSending(bool AResume)
        {
            // On resume the receiver is already logging to file, so the waiting task is skipped.
            // Only the progress bar is reset and the GPSData measure restarted; the start time was
            // restored earlier by RestartStaticLogData.
            if (AResume)
            {
                // Se retoma la medida en curso
                _pbStaticTime.Max = MainActivity.AppActivity.XMLSettingsFile.StaticSurveyOccupationTime * 60;
                _pbStaticTime.Progress = 0;

                _zenithReceiver.GPSData.StartMeasure(1000000);

                float gdop = _zenithReceiver.GetGDOP();
                return;
            }

            // On a fresh start, StartStaticMeasureSendingEx runs behind a waiting dialog, and the
            // completion overload of this method receives its bool result.
            WaitingDialogTask task = new WaitingDialogTask(this,
                                            Resources.GetString(Resource.String.Content_Title_Static_Survey),
                                            Resources.GetString(Resource.String.Task_UI_Start_Static_Measure),
                                            new WaitingDialogTaskMainProc(StartStaticMeasureSendingEx),
                                            new WaitingDialogTaskCompleteProc(StartStaticMeasureSending));
            task.Execute("");
        }

        /// <summary>
        /// Función que inicia el logging
        /// </summary>
        private bool StartStaticMeasureSendingEx(WaitingDialogTaskUpdateMessage AAction, object ASender = null, params Java.Lang.String[] args)
        {
            // Primero paramos el logging si estuviera arrancado
            _zenithReceiver.StopFileLogging();

            // Se prepara el equipo para generar el fichero .raw del postproceso
            _zenithReceiver.profileGPS.GPSSettings.LogDataPP = true;

            bool Failed;

            // The Failed flag becomes the task result. A false result leads the completion step to
            // warn and abort.
            _zenithReceiver.StartFileLogging(true, MainActivity.AppActivity.XMLSettingsFile.StaticSurveyLogFile, out Failed);
            if (Failed)
            {
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Función que se ejecuta al terminar de iniciar el logging
        /// </summary>
        private void StartStaticMeasureSending(Context AContext, bool AResult, object AMessage = null)
        {
            // On success, point logging starts. On failure, a warning shows with LastErrorMessage
            // after a blank line when there is one, and the session is aborted.
            if (AResult)
            {
                StartStaticPointLogging();
                return;
            }

            string s = _zenithReceiver.LastErrorMessage;
            if (!string.IsNullOrWhiteSpace(s))
                MessageWarningOK(this, MainActivity.APPLICATION_NAME, Resources.GetString(Resource.String.Message_Start_Static_Warning) +
                       Common.CRCR + s);
            else
                MessageWarningOK(this, MainActivity.APPLICATION_NAME, Resources.GetString(Resource.String.Message_Start_Static_Warning));

            // Por si acaso paro todo
            StopStaticMeasure(true);
        }
        /// <summary>
        /// Adapts StopLoggingSendingEx to the WaitingDialogTaskMainProc signature.
        /// </summary>
        private bool StopLoggingSending(WaitingDialogTaskUpdateMessage ACallback, object ASender = null, params Java.Lang.String[] args)
        {
            bool Started = StopLoggingSendingEx();
            return Started;
        }
        /// <summary>
        /// Point logging is aborted before file logging is stopped, with a one-second pause after
        /// each active step. The raw flag is then cleared, and the method returns true in every
        /// case.
        /// </summary>
        private bool StopLoggingSendingEx()
        {
            // Parar la medida si se están usando los eventos internos del GPS
            if (_zenithReceiver.IsPointLogging)
            {
                _zenithReceiver.AbortPointLogging();
                // Esperamos
                System.Threading.Thread.Sleep(1000);
            }

            if (_zenithReceiver.IsFileLogging)
            {
                _zenithReceiver.StopFileLogging();
                // Esperamos
                System.Threading.Thread.Sleep(1000);
            }

            // En este punto, ya no debe estar generar los pulsos de raw
            _zenithReceiver.profileGPS.GPSSettings.LogDataPP = false;

            return true;
        }

        private void ProcessMeasureStop()
        {
            // No completion step is given; the shutdown runs behind a waiting dialog and reports
            // nothing back.
            WaitingDialogTask task = new WaitingDialogTask(this,
                                            Resources.GetString(Resource.String.Content_Title_Static_Survey),
                                            Resources.GetString(Resource.String.Task_UI_Prepare_Log),
                                            new WaitingDialogTaskMainProc(StopLoggingSending),
                                            null);
            task.Execute("");
        }
        /// <summary>
        /// Max is the occupation time in minutes times 60; for example 10 minutes gives 600.
        /// </summary>
        private void StartStaticPointLogging()
        {
            // Configurar la barra de progreso
            _pbStaticTime.Max = MainActivity.AppActivity.XMLSettingsFile.StaticSurveyOccupationTime * 60;
            _pbStaticTime.Progress = 0;

            // Primero prepara el Logging
            if (LogStaticData((short)(MainActivity.AppActivity.XMLSettingsFile.StaticSurveyOccupationTime * 60)))
            {
                // Lo iniciamos
                _zenithReceiver.GPSData.StartMeasure(1000000);

                // The GPSData measure starts only once point logging has started.
                float gdop = _zenithReceiver.GetGDOP();
                // Written only after point logging starts successfully, so a later start finds a
                // session worth resuming.
                SaveStaticParamsFile();
            }
            else
            {
                // Same warning as a failed file-log start, followed by an abort.
                string s = _zenithReceiver.LastErrorMessage;
                if (!string.IsNullOrWhiteSpace(s))
                    MessageWarningOK(this, MainActivity.APPLICATION_NAME, Resources.GetString(Resource.String.Message_Start_Static_Warning) +
                           Common.CRCR + s);
                else
                    MessageWarningOK(this, MainActivity.APPLICATION_NAME, Resources.GetString(Resource.String.Message_Start_Static_Warning));

                // Por si acaso paro todo
                StopStaticMeasure(true);
            } 
        }

        /// <summary>
        /// Point logging starts only while file logging is active; otherwise the method returns
        /// false and the caller warns. Any leftover point logging is aborted first. The length in
        /// seconds is cast to short, so it must fit in 32767 seconds, about 546 minutes.
        /// </summary>
        private bool LogStaticData(short measureTime)
        {
            bool bStarted = false;
            if (_zenithReceiver.IsFileLogging)
            {
                if (_zenithReceiver.IsPointLogging)
                {
                    // El logging aún no se ha parado
                    _zenithReceiver.AbortPointLogging();
                }
            
                bStarted = _zenithReceiver.StartPointLogging(MainActivity.AppActivity.XMLSettingsFile.StaticSurveyLogFile, measureTime,
                                                                         _zenithReceiver.AntennaHeight.Value);
            }
            return bStarted;
        }
        /// <summary>
        /// Acts only while point logging. Abort discards the point log, while a normal stop passes
        /// the log file name and antenna height.
        /// </summary>
        private void LogOrAbortStaticData(bool AAbort)
        {
            if (_zenithReceiver.IsPointLogging)
            { 
                if (AAbort)
                {
                    _zenithReceiver.AbortPointLogging();
                    return;
                }
                
                _zenithReceiver.StopPointLogging(MainActivity.AppActivity.XMLSettingsFile.StaticSurveyLogFile, _zenithReceiver.AntennaHeight.Value); 
            }
        }

        /// <summary>
        /// Panels update only on ticks where _showLatLon is true, and the flag flips at the end of
        /// every tick. Because it starts false, the first tick only sends KeepAlive.
        /// </summary>
        private void RefreshGPSData()
        {
            if (_showLatLon)
            {
                bool simulation;
                GPSPosition position;
                XYZPoint aux;

                // Position panels change only when GetPosition succeeds; satellite counts are
                // written either way.
                if (_zenithReceiver.GPSData.GetPosition(out position, out simulation, out aux))
                {
                    _pltLat.EditComponent.Value = position.Latitude;
                    _pltLon.EditComponent.Value = position.Longitude;
                    _pldHeight.EditComponent.Value = position.Height;
                }

                _pliRecepGPS.EditComponent.Value = _zenithReceiver.GPSData.Satellites.UsedSatellitesGPS;
                _pliRecepGLONASS.EditComponent.Value = _zenithReceiver.GPSData.Satellites.UsedSatellitesGLONASS;
                _pliRecepBEIDOU.EditComponent.Value = _zenithReceiver.GPSData.Satellites.UsedSatellitesBEIDOU;
                _pliRecepGALILEO.EditComponent.Value = _zenithReceiver.GPSData.Satellites.UsedSatellitesGALILEO;
                _pliRecepSBAS.EditComponent.Value = _zenithReceiver.GPSData.Satellites.UsedSatellitesSBAS;
                _pliTotalRecep.EditComponent.Value = _zenithReceiver.GPSData.Satellites.UsedSatellites;
            }

            _zenithReceiver.KeepAlive();

            _showLatLon = !_showLatLon;
        }

        /// <summary>
        /// Acts only while point logging. Progress is Max minus LoggingTimeSeconds(); for example
        /// Max 600 and 150 gives 450.
        /// </summary>
        private void _zenithReceiver_OnMeasuredEpoch(short measureSeconds)
        {
            if (_zenithReceiver.IsPointLogging)
            {
                _pbStaticTime.Progress = _pbStaticTime.Max - _zenithReceiver.LoggingTimeSeconds();

                RunOnUiThread(ShowLoggingTime);

                // When logging completes, the measure stops here and FinishStaticMeasure is posted
                // to run the full stop sequence on the UI thread.
                if (_zenithReceiver.LoggingCompleted())
                {
                    _zenithReceiver.GPSData.StopMeasure();

                    RunOnUiThread(FinishStaticMeasure);
                }
            }
        }
        /// <summary>
        /// Measure completion only posts a refresh of the position and satellite panels.
        /// </summary>
        private void _zenithReceiver_OnMeasureCompleted()
        {
            // Actualizar los datos del GPS
            RunOnUiThread(RefreshStaticGPSData);
        }
        private void ShowLoggingTime()
        {
            // With occupation time 0, the receiver's LoggingTime text is shown. Otherwise Progress
            // is shown in whole minutes from 120 up, in minutes with the second unit text from 60
            // to 119, and in seconds below 60. For example 150 shows 2, 90 shows 1 and 45 shows
            // 45, each with its unit text.
            if (MainActivity.AppActivity.XMLSettingsFile.StaticSurveyOccupationTime == 0)
            {
                // Visualizar el tiempo que lleva grabando
                _tvStaticTime.Text = _zenithReceiver.LoggingTime();
            }
            else
            {
                if (_pbStaticTime.Progress >= 120)
                    _tvStaticTime.Text = (_pbStaticTime.Progress / 60).ToString() + Resources.GetString(Resource.String.Task_Text_Time);
                else
                    if (_pbStaticTime.Progress >= 60)
                    _tvStaticTime.Text = (_pbStaticTime.Progress / 60).ToString() + Resources.GetString(Resource.String.Task_Text_Time2);
                else
                    _tvStaticTime.Text = _pbStaticTime.Progress.ToString() + Resources.GetString(Resource.String.Task_Text_Time3);
            }
        }
        /// <summary>
        /// Reuses the confirmed-stop path with a yes button, so the session ends with Abort false.
        /// </summary>
        private void FinishStaticMeasure()
        {
            // Terminar la medida estática
            StopStaticMeasure(this, DialogButton.yesButton);
        }
        /// <summary>
        /// Same update as the active branch of RefreshGPSData, without the toggle or KeepAlive.
        /// </summary>
        private void RefreshStaticGPSData()
        {
            bool simulation;
            GPSPosition position;
            XYZPoint aux;

            if (_zenithReceiver.GPSData.GetPosition(out position, out simulation, out aux))
            {
                _pltLat.EditComponent.Value = position.Latitude;
                _pltLon.EditComponent.Value = position.Longitude;
                _pldHeight.EditComponent.Value = position.Height;
            }

            _pliRecepGPS.EditComponent.Value = _zenithReceiver.GPSData.Satellites.UsedSatellitesGPS;
            _pliRecepGLONASS.EditComponent.Value = _zenithReceiver.GPSData.Satellites.UsedSatellitesGLONASS;
            _pliRecepBEIDOU.EditComponent.Value = _zenithReceiver.GPSData.Satellites.UsedSatellitesBEIDOU;
            _pliRecepGALILEO.EditComponent.Value = _zenithReceiver.GPSData.Satellites.UsedSatellitesGALILEO;
            _pliRecepSBAS.EditComponent.Value = _zenithReceiver.GPSData.Satellites.UsedSatellitesSBAS;
            _pliTotalRecep.EditComponent.Value = _zenithReceiver.GPSData.Satellites.UsedSatellites;
        }
    }
}
