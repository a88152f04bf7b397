using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content;
using Android.Views;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Support.V4.View;
using Android.Support.V4.App;
using Java.Lang;
using Android.Bluetooth;
using Android.Speech;
using MIRITIA.CoreAndroid;
using Android.Content.PM;
using Android.Net;
using Android.Graphics.Drawables;
using Resource = MIRITIAComponents.Resource;

namespace MIRITIA.Components.UI
{
	/// <summary>
	/// Base for the app's screens. It keeps the screen on and applies a display density chosen per
	/// controller model. It installs itself as the uncaught exception logger. It manages the
	/// optional app bar notification icons for time, battery, weather, Bluetooth signal and voice
	/// command between OnResume and OnPause. It routes activity results to callbacks registered per
	/// request code.
	/// </summary>
	public abstract class BaseActivity : FragmentActivity, Thread.IUncaughtExceptionHandler
	{
		/// <summary>
		/// Request codes matched in OnActivityResult; RC_TABLE_SELECTPOINT and RC_CAD_SELECTPOINT
		/// both go to the topo point callback, and any other code is ignored.
		/// </summary>
		public const short RC_TABLE_SELECTPOINT		= 1000;
		public const short RC_TABLE_SELECTLAYER		= 1001;
		public const short RC_TABLE_SELECTSURVCODE	= 1002;
		public const short RC_TABLE_SELECTFEATURE	= 1003;
		public const short RC_TABLE_SELECTTYPELINE	= 1004;
		public const short RC_GENERIC_ACTIVITYRESULT	= 1005;
		public const short RC_CAD_SELECTPOINT		= 1006;

		public const short RC_HANTENNAGPS			= 1100;

		/// <summary>
		/// Static, so it is shared by every activity instance: it stays true until a WeatherPolling
		/// call actually starts a fetch, so only the first resume in the process fetches weather
		/// and later resumes show the cached result.
		/// </summary>
		public static bool FirstWeatherPolling = true;

		/// <summary>
		/// Ids handed to AppBar.AddNotifyButton and SetNotyfyVisibility to address each
		/// notification icon on the bar.
		/// </summary>
		private const int NOTIFY_WEATHER	= 0;
		private const int NOTIFY_BATTERY	= 1;
		private const int NOTIFY_UPDATE		= 2;
		private const int NOTIFY_BTRSSI		= 3;
		private const int NOTIFY_VOICECOMMAND = 4;

		private TextView m_lblTime;
		private ImageButton m_imgDevBattery;
		private ImageButton m_imgWeather;
		private ImageButton m_imgVoiceCommand;
		internal ImageButton m_imgBTRSSI;

		private AppBarOptions m_appBarOptions;
		/// <summary>
		/// Static; holds the last sticky battery intent read by OnBatteryPolling.
		/// </summary>
		private static Intent batteryStatus;

		/// <summary>
		/// Counts time-tick broadcasts, which arrive once a minute. UpdateNotification polls
		/// battery when this counter wraps to 0 at 10 and weather when m_iWeatherRequest wraps to 0
		/// at 60.
		/// </summary>
		private int m_iBatteryRequest;
		private int m_iWeatherRequest;
		private BroadcastReceiver m_NotifyReceiver;
		private BluetoothInfoReceiver m_BTReceiver;
		/// <summary>
		/// Records whether m_BTReceiver is currently registered, so OnPause unregisters it at most
		/// once per registration.
		/// </summary>
		private bool m_bBTReceiverRegistered;
		/// <summary>
		/// Static so the chain survives across activity instances; it is only overwritten when the
		/// current default handler is not a BaseActivity, so one activity never chains to another.
		/// </summary>
		private static Thread.IUncaughtExceptionHandler m_PreviousExceptionHandler;

		/// <summary>
		/// Flipped by the voice command button; OnResume restarts listening when it is still true.
		/// </summary>
		private bool m_bVoiceCommandActive;
		private SpeechRecognizerManager m_SpeechRecognizer;

		protected EventHandler<EventArgs> initializedEventHandler;

		/// <summary>
		/// Static and shared by all screens; -1 means no reading yet, which makes OnResume poll the
		/// battery instead of reusing the last level.
		/// </summary>
		private static double m_dDeviceBatteryLevel = -1;
		public static bool MeteoInfo = true;
		public static bool BluetoothInfo = false;
		public string BluetoothDeviceName = "";

		/// <summary>
		/// Static, so a logo handler set by one activity is used by every activity's app bar.
		/// </summary>
		private static LogoClickProc m_LogoClickProc = null;

		/// <summary>
		/// Result callbacks used by OnActivityResult; each stays null until its Set method is
		/// called, and a null callback silently drops that result.
		/// </summary>
		private SelectCompleteProc m_SelectTopoPointCompleteProc;
		private SelectCompleteProc m_SelectLayerCompleteProc;
		private SelectCompleteProc m_SelectSurveyCodeCompleteProc;
		private SelectCompleteProc m_SelectFeatureCompleteProc;
		private SelectCompleteProc m_SelectTypeLineCompleteProc;

		private SelectCompleteProc m_SelectHAntennaGPSCompleteProc;

		private SelectCompleteProc m_GenericCompleteProc	= null;
		private WeatherTask m_WeatherTask;
		private bool m_bExceptionEventAssigned;
		/// <summary>
		/// Drives Bluetooth discovery every 10 seconds while resumed; its Elapsed handler runs on a
		/// thread-pool thread, not the UI thread.
		/// </summary>
		private System.Timers.Timer m_tmUpdateBTRSSI;

		/// <summary>
		/// Set in OnResume and cleared in OnPause.
		/// </summary>
		public static Activity CurrentActivity		= null;

		/// <summary>
		/// Read by SetContentView(int) to decide whether to run DisableMultiTouch on the new
		/// layout.
		/// </summary>
		public static bool DeactivateMultiTouch		= true;

		public static BatteryDeviceInfoProc OnBatteryDeviceInfo;

		protected BaseActivity()
			: base()
		{
			// No app bar features, so OnResume adds no icons and registers no receivers.
			m_appBarOptions = AppBarOptions.None;
		}

		protected BaseActivity(AppBarOptions appBarOptions)
			: base()
		{
			// Time and DeviceBattery are masked out of whatever the caller passes; for example
			// Weather|Time|VoiceCommand is stored as Weather|VoiceCommand.
			m_appBarOptions = appBarOptions;
			m_appBarOptions &= ~AppBarOptions.Time;
			m_appBarOptions &= ~AppBarOptions.DeviceBattery;
		}

		/// <summary>
		/// Overrides the density for known controller models on both the given context and the
		/// application context, so resources resolved through either use the same bucket; other
		/// models are left unchanged. It is reapplied in OnResume and OnConfigurationChanged so the
		/// override is restored after the system supplies a new configuration.
		/// </summary>
		public static void AdjustDeviceDensity(Context context)
		{
			if (Device.ControllerModel == ControllerModel.TDS_NMGroup || Device.ControllerModel == ControllerModel.NMGroup)
			{
				Android.Content.Res.Configuration configuration = context.Resources.Configuration;
				// NM groups use the TV density bucket (213 dpi) with no further scale override.
				configuration.DensityDpi = (int)Android.Content.Res.DensityClass.Tv;
				context.Resources.UpdateConfiguration(configuration, context.Resources.DisplayMetrics);

				configuration = Application.Context.Resources.Configuration;
				configuration.DensityDpi = (int)Android.Content.Res.DensityClass.Tv;
				Application.Context.Resources.UpdateConfiguration(configuration, Application.Context.Resources.DisplayMetrics);
			}
			else if (Device.ControllerModel == ControllerModel.G7 || Device.ControllerModel == ControllerModel.G9 ||
						Device.ControllerModel == ControllerModel.G10)
			{
				Android.Content.Res.Configuration configuration = context.Resources.Configuration;
				configuration.DensityDpi = (int)Android.Content.Res.DensityClass.Medium;
				context.Resources.UpdateConfiguration(configuration, context.Resources.DisplayMetrics);
				// Written after UpdateConfiguration, which derives Density from DensityDpi
				// (medium, 160 dpi, gives 1.0); setting it afterwards makes dp and sp scale by
				// 1.25 instead.
				context.Resources.DisplayMetrics.Density = 1.25f;
				context.Resources.DisplayMetrics.ScaledDensity = 1.25f;

				configuration = Application.Context.Resources.Configuration;
				configuration.DensityDpi = (int)Android.Content.Res.DensityClass.Medium;
				Application.Context.Resources.UpdateConfiguration(configuration, Application.Context.Resources.DisplayMetrics);
				Application.Context.Resources.DisplayMetrics.Density = 1.25f;
				Application.Context.Resources.DisplayMetrics.ScaledDensity = 1.25f;
			}
			else if (Device.ControllerModel == ControllerModel.ZCADGroup)
			{
				// One specific manufacturer and model pair gets the high density bucket. Other
				// ZCAD devices get TV density, and both branches force a normal screen size
				// layout.
				if (Build.Manufacturer.ToUpper() == "ZOOMSMART" && Build.Model.ToUpper() == "LT600T")
				{
					Android.Content.Res.Configuration configuration = context.Resources.Configuration;
					configuration.DensityDpi = (int)Android.Content.Res.DensityClass.High;
					context.Resources.UpdateConfiguration(configuration, context.Resources.DisplayMetrics);

					configuration = Application.Context.Resources.Configuration;
					configuration.DensityDpi = (int)Android.Content.Res.DensityClass.High;
					configuration.ScreenLayout = Android.Content.Res.ScreenLayout.SizeNormal;
					Application.Context.Resources.UpdateConfiguration(configuration, Application.Context.Resources.DisplayMetrics);
				}
				else
				{
					Android.Content.Res.Configuration configuration = context.Resources.Configuration;
					configuration.DensityDpi = (int)Android.Content.Res.DensityClass.Tv;
					configuration.ScreenLayout = Android.Content.Res.ScreenLayout.SizeNormal;
					context.Resources.UpdateConfiguration(configuration, context.Resources.DisplayMetrics);

					configuration = Application.Context.Resources.Configuration;
					configuration.DensityDpi = (int)Android.Content.Res.DensityClass.Tv;
					configuration.ScreenLayout = Android.Content.Res.ScreenLayout.SizeNormal;
					Application.Context.Resources.UpdateConfiguration(configuration, Application.Context.Resources.DisplayMetrics);
				}
			}
			else if (Device.ControllerModel == ControllerModel.TDS_RMGroup)
			{
				Android.Content.Res.Configuration configuration = context.Resources.Configuration;
				configuration.DensityDpi = (int)Android.Content.Res.DensityClass.Medium;
				context.Resources.UpdateConfiguration(configuration, context.Resources.DisplayMetrics);
				// Density 1.2 and ScaledDensity 1.25 differ here, so dp-based sizes scale by 1.2
				// while sp-based text scales by 1.25.
				context.Resources.DisplayMetrics.Density = 1.2f;
				context.Resources.DisplayMetrics.ScaledDensity = 1.25f;

				configuration = Application.Context.Resources.Configuration;
				configuration.DensityDpi = (int)Android.Content.Res.DensityClass.Medium;
				Application.Context.Resources.UpdateConfiguration(configuration, Application.Context.Resources.DisplayMetrics);
				Application.Context.Resources.DisplayMetrics.Density = 1.2f;
				Application.Context.Resources.DisplayMetrics.ScaledDensity = 1.25f;
			}
		}

		/// <summary>
		/// These bar properties search the view tree on every access, so they return null before
		/// SetContentView or when the layout lacks that id; callers check for null before use.
		/// </summary>
		public ActionBar ActionBar
		{
			get
			{
				return FindViewById<ActionBar>(Resource.Id.actionbar);
			}
		}

		public AppBar AppBar
		{
			get
			{
				return FindViewById<AppBar>(Resource.Id.appbar);
			}
		}

		public TitleBar TitleBar
		{
			get
			{
				return FindViewById<TitleBar>(Resource.Id.titlebar);
			}
		}

		public BottomBar BottomBar
		{
			get
			{
				return FindViewById<BottomBar>(Resource.Id.bottombar);
			}
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// Keeps the display awake for as long as this window is visible.
			Window.AddFlags(WindowManagerFlags.KeepScreenOn);
			AdjustDeviceDensity(this);

			// Saves the platform's handler only when it is not already one of these activities, so
			// UncaughtException can pass the crash on to it afterwards.
			if (!(Thread.DefaultUncaughtExceptionHandler is BaseActivity))
				m_PreviousExceptionHandler = Thread.DefaultUncaughtExceptionHandler;
			// Each newly created activity replaces the previous one as the default handler, so
			// crashes are logged under the most recently created activity's class name.
			Thread.DefaultUncaughtExceptionHandler = this;
			EnabledExceptionEventHandler();
		}

		public override View OnCreateView(string name, Context context, IAttributeSet attrs)
		{
			return base.OnCreateView(name, context, attrs);
		}

		public override void SetContentView(int layoutResID)
		{
			// Multi-touch is disabled again after each layout load, because the new view tree has
			// splitting enabled by default.
			base.SetContentView(layoutResID);

			if (DeactivateMultiTouch)
				DisableMultiTouch();
		}

		/// <summary>
		/// Walks the view tree from the decor view and turns off motion event splitting on every
		/// ViewGroup. A second finger therefore cannot reach a different child while the first is
		/// down. Non-ViewGroup roots are left alone.
		/// </summary>
		public void DisableMultiTouch(View root = null)
		{
			if (root == null)
				root = Window.DecorView.RootView;

			if (root != null)
			{
				// FrameLayout is tested first because it is also a ViewGroup. The decor view is a
				// FrameLayout, so only its first child is descended into, and the same holds for
				// FrameLayouts nested deeper.
				if (root is FrameLayout)
				{
					if (((Android.Widget.FrameLayout)root).ChildCount > 0)
					{
						DisableMultiTouch(((Android.Widget.FrameLayout)root).GetChildAt(0));
					}
				}
				else if (root is ViewGroup)
				{
					((Android.Views.ViewGroup)root).MotionEventSplittingEnabled = false;
				
					for (int i = 0; i < ((Android.Views.ViewGroup)root).ChildCount; i++)
					{
						if (((Android.Views.ViewGroup)root).GetChildAt(i) is Android.Views.ViewGroup)
							DisableMultiTouch(((Android.Views.ViewGroup)root).GetChildAt(i) as ViewGroup);
					}
				}
			}
		}
		
		/// <summary>
		/// Builds the app bar icons lazily, each guarded by its null field so repeated resumes do
		/// not add duplicate buttons. It then starts polling and registers the receivers that
		/// OnPause unregisters.
		/// </summary>
		protected override void OnResume()
		{
			base.OnResume();

			AdjustDeviceDensity(this);
			EnabledExceptionEventHandler();

			CurrentActivity = this;

			if (m_SpeechRecognizer != null && m_bVoiceCommandActive)
				m_SpeechRecognizer.StartListening();

			// Without an app bar in the layout every option is cleared, so none of the blocks
			// below dereference AppBar.
			if (this.AppBar == null)
				m_appBarOptions = AppBarOptions.None;

			// Subscribed on every resume and removed in OnPause; removal with a fresh delegate
			// works because delegate equality compares target and method.
			if (this.AppBar != null)
				this.AppBar.OnLogoItemClick += new EventHandler(AppBarLogoClick);

			if ((m_appBarOptions & AppBarOptions.Time) == AppBarOptions.Time && m_lblTime == null)
			{
				m_lblTime = this.AppBar.TimeView;
				m_lblTime.Visibility = ViewStates.Visible;

				m_lblTime.Text = DateTime.Now.ToString("HH:mm");
			}

			if ((m_appBarOptions & AppBarOptions.DeviceBattery) == AppBarOptions.DeviceBattery && m_imgDevBattery == null)
			{
				m_imgDevBattery = this.AppBar.AddNotifyButton(Resource.Drawable.ic_battDev100, NOTIFY_BATTERY, 
					ToolBar.SeparatorType.Before | ToolBar.SeparatorType.After, 0);
				m_imgDevBattery.Click += new EventHandler(DevBatteryClick);
			}

			// The timer is created here but started only after the Bluetooth receiver is
			// registered below.
			if (BluetoothInfo && (m_appBarOptions & AppBarOptions.BluetoothRSSI) == AppBarOptions.BluetoothRSSI && m_imgBTRSSI == null)
			{
				m_imgBTRSSI = this.AppBar.AddNotifyButton(Resource.Drawable.ic_BTRssi0, NOTIFY_BTRSSI, ToolBar.SeparatorType.Before, 0);

				m_tmUpdateBTRSSI = new System.Timers.Timer();
				m_tmUpdateBTRSSI.Interval = 10000;
				m_tmUpdateBTRSSI.Elapsed += (object sender, System.Timers.ElapsedEventArgs e) =>
				{
					// Stopping before the discovery call and restarting after it makes the next
					// tick come 10 seconds after this one finishes, instead of overlapping with
					// it.
					m_tmUpdateBTRSSI.Stop();
					if (!BluetoothAdapter.DefaultAdapter.IsDiscovering)
						BluetoothAdapter.DefaultAdapter.StartDiscovery();
					m_tmUpdateBTRSSI.Start();
				};
			}

			if ((m_appBarOptions & AppBarOptions.VoiceCommand) == AppBarOptions.VoiceCommand && m_imgVoiceCommand == null)
			{
				// The voice button is added only when a speech recognition service exists on the
				// device.
				if (SpeechRecognizer.IsRecognitionAvailable(this))
				{
					m_imgVoiceCommand = this.AppBar.AddNotifyButton(Resource.Drawable.ic_noaudio, NOTIFY_VOICECOMMAND, ToolBar.SeparatorType.Before, 0);
					m_imgVoiceCommand.Click += new EventHandler(ImgVoiceCommandClick);
				}
			}

			if (m_appBarOptions != AppBarOptions.None)
			{
				// Starting the battery counter at -1 makes the first minute tick poll the battery;
				// the weather counter starts at 0, so the next scheduled fetch comes 60 ticks
				// later.
				m_iBatteryRequest = -1;
				m_iWeatherRequest = 0;
				// Passing FirstWeatherPolling fetches weather only on the first resume in the
				// process; later resumes redraw the cached data.
				WeatherPolling(FirstWeatherPolling);

				if (m_NotifyReceiver == null)
					m_NotifyReceiver = new NotifyBroadcast(this);

				// A negative shared level means no reading yet; otherwise the level read by an
				// earlier screen is reused for the icon.
				if (m_dDeviceBatteryLevel< 0)
					OnBatteryPolling();
				else
					UpdateBatteryIcon();

				// The minute tick broadcast can only be received by a receiver registered at run
				// time, so it is registered on each resume.
				if ((m_appBarOptions & AppBarOptions.Time) == AppBarOptions.Time)
					this.RegisterReceiver(m_NotifyReceiver, new IntentFilter(Intent.ActionTimeTick));

				if (BluetoothInfo && (m_appBarOptions & AppBarOptions.BluetoothRSSI) == AppBarOptions.BluetoothRSSI)
				{
					if (m_BTReceiver == null)
						m_BTReceiver = new BluetoothInfoReceiver(this);

					IntentFilter filter = new IntentFilter();
					filter.AddAction(BluetoothDevice.ActionFound);
					filter.AddAction(BluetoothDevice.ActionBondStateChanged);
					// Found and bond-change broadcasts come from the discovery that the timer
					// restarts every 10 seconds.
					RegisterReceiver(m_BTReceiver, filter);
					m_bBTReceiverRegistered = true;
					if (m_tmUpdateBTRSSI != null)
						m_tmUpdateBTRSSI.Start();
				}
			}
		}

		/// <summary>
		/// Undoes OnResume so a paused screen receives no broadcasts, logs no exceptions and runs
		/// no timer or weather fetch.
		/// </summary>
		protected override void OnPause()
		{
			base.OnPause();

			CurrentActivity = null;

			// The resuming activity subscribes its own handlers, so each exception is logged once,
			// by the foreground screen.
			DisabledExceptionEventHandler();

			if (m_SpeechRecognizer != null)
				m_SpeechRecognizer.StopListening();

			// Unregisters only under the same Time condition used to register in OnResume.
			if ((m_appBarOptions & AppBarOptions.Time) == AppBarOptions.Time && m_NotifyReceiver != null)
			{
				if (m_NotifyReceiver != null)
					this.UnregisterReceiver(m_NotifyReceiver);
			}

			if ((m_appBarOptions & AppBarOptions.BluetoothRSSI) == AppBarOptions.BluetoothRSSI && m_BTReceiver != null)
			{
				if (m_tmUpdateBTRSSI != null)
					m_tmUpdateBTRSSI.Stop();
				
				if (m_BTReceiver != null && m_bBTReceiverRegistered)
				{
					m_bBTReceiverRegistered = false;
					UnregisterReceiver(m_BTReceiver);
				}
			}

			if (this.AppBar != null)
				this.AppBar.OnLogoItemClick -= new EventHandler(AppBarLogoClick);

			if (m_WeatherTask != null)
				m_WeatherTask.Cancel(true);
		}

		protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			// Activity results arrive before OnResume, so the handlers are enabled here to cover
			// the callbacks below.
			EnabledExceptionEventHandler();

			// Callbacks are not cleared after use, so a later result with the same code calls the
			// same callback again.
			if (requestCode == RC_TABLE_SELECTPOINT || requestCode == RC_CAD_SELECTPOINT)
			{
				if (m_SelectTopoPointCompleteProc != null)
					m_SelectTopoPointCompleteProc(resultCode, data);
			}
			else if (requestCode == RC_TABLE_SELECTLAYER)
			{
				if (m_SelectLayerCompleteProc != null)
					m_SelectLayerCompleteProc(resultCode, data);
			}
			else if (requestCode == RC_TABLE_SELECTSURVCODE)
			{
				if (m_SelectSurveyCodeCompleteProc != null)
					m_SelectSurveyCodeCompleteProc(resultCode, data);
			}
			else if (requestCode == RC_TABLE_SELECTFEATURE)
			{
				if (m_SelectFeatureCompleteProc != null)
					m_SelectFeatureCompleteProc(resultCode, data);
			}
			else if (requestCode == RC_TABLE_SELECTTYPELINE)
			{
				if (m_SelectTypeLineCompleteProc != null)
					m_SelectTypeLineCompleteProc(resultCode, data);
			}
			else if (requestCode == RC_HANTENNAGPS)
			{
				if (m_SelectHAntennaGPSCompleteProc != null)
					m_SelectHAntennaGPSCompleteProc(resultCode, data);
			}
			else if (requestCode == RC_GENERIC_ACTIVITYRESULT)
			{
				if (m_GenericCompleteProc != null)
					m_GenericCompleteProc(resultCode, data);
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Receivers were already unregistered in OnPause; here only the managed peers and the
			// bar views are released.
			if (this.AppBar != null)
				this.AppBar.Dispose();
			if (this.TitleBar != null)
				this.TitleBar.Dispose();
			if (this.BottomBar != null)
				this.BottomBar.Dispose();

			if (m_tmUpdateBTRSSI != null)
			{
				m_tmUpdateBTRSSI.Stop();
				m_tmUpdateBTRSSI.Dispose();
			}

			if (m_NotifyReceiver != null)
				m_NotifyReceiver.Dispose();

			if (m_BTReceiver != null)
				m_BTReceiver.Dispose();

			if (m_SpeechRecognizer != null)
				m_SpeechRecognizer.Destroy();
		}

		public override void OnBackPressed()
		{
			// When the bottom bar has a back button (index 0 or more), the system back key runs
			// the same handler as tapping it; otherwise the default behaviour applies.
			if (this.BottomBar != null && this.BottomBar.BackButtonIndex >= 0)
			{
				this.BottomBar.DoClick(this.BottomBar, this.BottomBar.BackButtonIndex);
			}
			else
				base.OnBackPressed();
		}

		public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
		{
			base.OnConfigurationChanged(newConfig);
			if (this.BottomBar != null)
			{
				// The exact type is compared, so subclasses of LinearLayout.LayoutParams are
				// skipped. Rebuilding the params reloads the bar height from resources for the new
				// configuration.
				if (this.BottomBar.LayoutParameters.GetType() == typeof(Android.Widget.LinearLayout.LayoutParams))
				{
					this.BottomBar.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(
						Android.Widget.LinearLayout.LayoutParams.FillParent,
						(int)Resources.GetDimension(MIRITIAComponents.Resource.Dimension.bottombar_height)
					);
					this.BottomBar.UpdateLayout();
				}
			}

			// Reapplied last so the per-model density replaces the one carried in newConfig.
			AdjustDeviceDensity(this);
		}

		private void AppBarLogoClick(object sender, EventArgs e)
		{
			if (m_LogoClickProc != null)
				m_LogoClickProc();
		}

		private void EnabledExceptionEventHandler()
		{
			// The flag prevents a second subscription, which would write every exception to the
			// log twice.
			if (!m_bExceptionEventAssigned)
			{
				m_bExceptionEventAssigned = true;
				AppDomain.CurrentDomain.UnhandledException += ExceptionEventHandler;
				AndroidEnvironment.UnhandledExceptionRaiser += ExceptionRaiser;
			}
		}

		private void DisabledExceptionEventHandler()
		{
			// Unsubscribes unconditionally; removing a handler that is not subscribed has no
			// effect.
			m_bExceptionEventAssigned = false;
			AppDomain.CurrentDomain.UnhandledException -= ExceptionEventHandler;
			AndroidEnvironment.UnhandledExceptionRaiser -= ExceptionRaiser;
		}

		/// <summary>
		/// The logging is in try/catch with an empty catch so a failure while logging cannot throw
		/// again from inside the crash handler. LogManager is forced active so the report is
		/// written even when logging is off.
		/// </summary>
		public void UncaughtException(Thread thread, Throwable ex)
		{
			try
			{
				LogManager.Active = true; 
				LogManager.WriteLogFile(LocalClassName + ":UncaughtException");
				LogManager.WriteLogFile(ex.Message);

				// Only the top exception's trace and one level of Cause are written; deeper causes
				// are not followed.
				StackTraceElement[] trace = ex.GetStackTrace();
				System.Text.StringBuilder report = new System.Text.StringBuilder();
				report.AppendLine(ex.Message);
				report.AppendLine("--------- Stack trace ---------");
				for (int i = 0; i < trace.Length; i++)
				{
					report.AppendLine(trace[i].ToString());
				}

				Throwable cause = ex.Cause;
				if (cause != null)
				{
					report.AppendLine("");
					report.AppendLine("--------- Cause ---------");
					report.AppendLine(cause.ToString());
					trace = cause.GetStackTrace();
					for (int i = 0; i < trace.Length; i++)
					{
						report.AppendLine(trace[i].ToString());
					}
				}

				report.AppendLine("");
				report.AppendLine("--------- Device ---------"); 
				report.AppendLine("Brand: " + Build.Brand);
				report.AppendLine("Device: " + Build.Device);
				report.AppendLine("Model: " + Build.Model);
				report.AppendLine("Android Ver.: " + Build.VERSION.Release);

				// These lines are written before the report, so the log shows the header, the
				// message, the version and then the full report.
				LogManager.WriteLogFile("--------- Application ---------");
				LogManager.WriteLogFile("Ver.: " + LogManager.AppVersion);

				LogManager.WriteLogFile(report.ToString());
			}
			catch
			{ }

			// After logging, the crash is passed to the saved platform handler so its normal
			// handling still runs.
			if (m_PreviousExceptionHandler != null)
				m_PreviousExceptionHandler.UncaughtException(thread, ex);
		}

		private void ExceptionEventHandler(object sender, UnhandledExceptionEventArgs e)
		{
			try 
			{
				// A non-Exception object makes this cast throw, which the empty catch swallows, so
				// nothing is logged for it.
				System.Exception ex = (System.Exception)e.ExceptionObject;
				MIRITIA.CoreAndroid.LogManager.Active = true; 
				MIRITIA.CoreAndroid.LogManager.WriteLogFile("ExceptionEventHandler");
				WriteException(ex);
			}
			catch
			{ }
		}

		private void ExceptionRaiser(object sender, RaiseThrowableEventArgs e)
		{
			try 
			{
				MIRITIA.CoreAndroid.LogManager.Active = true; 
				MIRITIA.CoreAndroid.LogManager.WriteLogFile(LocalClassName + ":ExceptionRaiser");
				// Handled is left untouched, so the exception continues to propagate after it is
				// logged.
				WriteException(e.Exception);
			}
			catch
			{ }
		}
		
		/// <summary>
		/// Writes each part as its own log entry. A null exception writes nothing, although the
		/// caller has already written its header line.
		/// </summary>
		private void WriteException(System.Exception e)
		{
			if (e != null) 
			{
				MIRITIA.CoreAndroid.LogManager.WriteLogFile("ERROR: " + e.Message);
				
				MIRITIA.CoreAndroid.LogManager.WriteLogFile("--------- Stack trace ---------"); 
				MIRITIA.CoreAndroid.LogManager.WriteLogFile(e.StackTrace);
					
				MIRITIA.CoreAndroid.LogManager.WriteLogFile("--------- Device ---------"); 
				MIRITIA.CoreAndroid.LogManager.WriteLogFile("Brand: " + Build.Brand);
				MIRITIA.CoreAndroid.LogManager.WriteLogFile("Device: " + Build.Device);
				MIRITIA.CoreAndroid.LogManager.WriteLogFile("Model: " + Build.Model);
				MIRITIA.CoreAndroid.LogManager.WriteLogFile("Android Ver.: " + Build.VERSION.Release);

				MIRITIA.CoreAndroid.LogManager.WriteLogFile("--------- Application ---------"); 
				MIRITIA.CoreAndroid.LogManager.WriteLogFile("Ver.: " + MIRITIA.CoreAndroid.LogManager.AppVersion);
			}
		}

		/// <summary>
		/// Each setter replaces the single callback for its request code; passing null drops later
		/// results for that code.
		/// </summary>
		public void SetSelectTopoPointCompleteProc(SelectCompleteProc proc)
		{
			m_SelectTopoPointCompleteProc = proc;
		}

		public void SetSelectLayerCompleteProc(SelectCompleteProc proc)
		{
			m_SelectLayerCompleteProc = proc;
		}

		public void SetSelectSurveyCodeCompleteProc(SelectCompleteProc proc)
		{
			m_SelectSurveyCodeCompleteProc = proc;
		}

		public void SetSelectFeatureCompleteProc(SelectCompleteProc proc)
		{
			m_SelectFeatureCompleteProc = proc;
		}

		public void SetSelectTypeLineCompleteProc(SelectCompleteProc proc)
		{
			m_SelectTypeLineCompleteProc = proc;
		}

		public void SetSelectHAntennaGPSCompleteProc(SelectCompleteProc proc)
		{
			m_SelectHAntennaGPSCompleteProc = proc;
		}

		public void SetGenericActivityCompleteProc(SelectCompleteProc proc)
		{
			m_GenericCompleteProc = proc;
		}

		public void SetLogoClick(LogoClickProc proc)
		{
			// Stored in a static field, so it changes the logo handler for every activity.
			m_LogoClickProc = proc;
		}

		/// <summary>
		/// Runs once per minute tick. After a resume the battery counter goes -1 to 0 on tick 1 and
		/// polls, then 1 to 9, and wraps to 0 on tick 11. The weather counter goes from 0 to 60 by
		/// tick 60, wraps and fetches.
		/// </summary>
		private void UpdateNotification()
		{
			if (m_lblTime != null)
			{
				m_lblTime.Text = DateTime.Now.ToString("HH:mm");
			}

			m_iBatteryRequest++;
			if (m_iBatteryRequest >= 10)
				m_iBatteryRequest = 0;
			if (m_iBatteryRequest == 0)
				OnBatteryPolling();

			m_iWeatherRequest++;
			if (m_iWeatherRequest >= 60)
				m_iWeatherRequest = 0;
			if (m_iWeatherRequest == 0)
				WeatherPolling(true);
		}

		/// <summary>
		/// Forwards minute ticks to the owning activity; it holds that activity for as long as the
		/// receiver lives.
		/// </summary>
		private class NotifyBroadcast : BroadcastReceiver
		{
			BaseActivity m_activity;
			
			public NotifyBroadcast(BaseActivity activity)
			{
				m_activity = activity;
			}

			public override void OnReceive(Context context, Intent intent)
			{
				if (intent.Action.CompareTo(Intent.ActionTimeTick) == 0)
					m_activity.UpdateNotification();
			}
		}

		public virtual void OnBatteryPolling()
		{
			if (m_imgDevBattery != null)
			{
				// Registering a null receiver only returns the current sticky battery intent
				// without registering anything.
				batteryStatus = this.RegisterReceiver(null, new IntentFilter(Intent.ActionBatteryChanged));

				if (batteryStatus != null)
				{
					float level = batteryStatus.GetIntExtra("level", -1);
					float scale = batteryStatus.GetIntExtra("scale", -1);
					// The extras are stored as floats so the division is not truncated; for
					// example level 45 and scale 100 give 45.0, which shows the 50 icon.
					m_dDeviceBatteryLevel = (level / scale) * 100.0;

					UpdateBatteryIcon();
				}
			}
		}

		/// <summary>
		/// Maps RSSI in dBm to four icons: -60 or stronger is full, -70 gives 50, -80 gives 25, and
		/// -90 gives 0. With Bluetooth info off, the button is hidden instead.
		/// </summary>
		public virtual void OnBluetoothRSSI(short rssi)
		{
			if (m_imgBTRSSI != null)
			{
				if (BluetoothInfo)
				{
					if (rssi >= -60)
						m_imgBTRSSI.SetImageResource(Resource.Drawable.ic_BTRssi100);
					else if (rssi >= -75)
						m_imgBTRSSI.SetImageResource(Resource.Drawable.ic_BTRssi50);
					else if (rssi >= -85)
						m_imgBTRSSI.SetImageResource(Resource.Drawable.ic_BTRssi25);
					else
						m_imgBTRSSI.SetImageResource(Resource.Drawable.ic_BTRssi0);
				}
				else
				{
					AppBar.SetNotyfyVisibility(NOTIFY_BTRSSI, ViewStates.Gone);
				}
			}
		}

		private void UpdateBatteryIcon()
		{
			if (m_imgDevBattery != null)
			{
				// Levels from 90 show the full icon, from 65 the 75 icon, from 35 the 50 icon and
				// from 10 the 25 icon. Values from 0 to below 10 show the empty icon, and a
				// negative level clears the image.
				if (m_dDeviceBatteryLevel >= 90)
					m_imgDevBattery.SetImageResource(Resource.Drawable.ic_battDev100);
				else if (m_dDeviceBatteryLevel >= 65)
					m_imgDevBattery.SetImageResource(Resource.Drawable.ic_battDev75);
				else if (m_dDeviceBatteryLevel >= 35)
					m_imgDevBattery.SetImageResource(Resource.Drawable.ic_battDev50);
				else if (m_dDeviceBatteryLevel >= 10)
					m_imgDevBattery.SetImageResource(Resource.Drawable.ic_battDev25);
				else if (m_dDeviceBatteryLevel >= 0)
					m_imgDevBattery.SetImageResource(Resource.Drawable.ic_battDev0);
				else
					m_imgDevBattery.SetImageDrawable(null);
			}
		}

		/// <summary>
		/// Creates the weather button on first use and keeps it hidden until data arrives. True
		/// starts a new background fetch; false redraws the cached weather.
		/// </summary>
		public virtual void WeatherPolling(bool runWeatherTask)
		{
			if (MeteoInfo && (m_appBarOptions & AppBarOptions.Weather) == AppBarOptions.Weather)
			{
				Log.Debug("BaseActivity", "WeatherPollingIn - 01");
				if (m_imgWeather == null)
				{
					Log.Debug("BaseActivity", "WeatherPollingIn - 02");
					bool bTimeExist = ((m_appBarOptions & AppBarOptions.Time) == AppBarOptions.Time);
					ToolBar.SeparatorType separator = ToolBar.SeparatorType.None;
					// A separator is added before the weather icon only when no time label sits
					// beside it.
					if (!bTimeExist)
						separator = ToolBar.SeparatorType.Before;
					m_imgWeather = this.AppBar.AddNotifyButton(0, NOTIFY_WEATHER, separator, 0);
					this.AppBar.SetNotyfyVisibility(NOTIFY_WEATHER, ViewStates.Gone);
					m_imgWeather.Click += new EventHandler(WeatherClick);
				}

				try
				{
					if (runWeatherTask)
					{
						FirstWeatherPolling = false;

						// A new task is created per call, and only the latest is kept for OnPause
						// to cancel.
						m_WeatherTask = new WeatherTask(this);
						m_WeatherTask.Execute("");
					}
					else
					{
						Weather lastWeather = OpenWeatherAPI.LastWeatherData;
						// An Unknown type means no usable cached data, so the icon stays hidden.
						if (lastWeather.Type != WeatherType.Unknown)
						{
							m_imgWeather.SetImageResource(OpenWeatherAPI.GetWeatherIcon(lastWeather.Type, true));
							AppBar.SetNotyfyVisibility(NOTIFY_WEATHER, ViewStates.Visible);
						}
						else
						{
							AppBar.SetNotyfyVisibility(NOTIFY_WEATHER, ViewStates.Gone);
						}
					}
				}
				catch (System.Exception ex)
				{
					Log.Debug("BaseActivity", "WeatherPollingExc: " + ex.Message);
				}
				Log.Debug("BaseActivity", "WeatherPollingOut");
			}
			else if (!MeteoInfo && m_imgWeather != null)
			{
				AppBar.SetNotyfyVisibility(NOTIFY_WEATHER, ViewStates.Gone);
			}
		}

		private void WeatherClick(object sender, EventArgs e)
		{
			Intent newIntent = new Intent(this, typeof(WeatherActivity));
			StartActivity(newIntent);
		}

		/// <summary>
		/// Fetches current weather off the UI thread and then shows or hides the app bar icon
		/// according to the result.
		/// </summary>
		private class WeatherTask : AsyncTask<Java.Lang.String, int, bool>
		{
			BaseActivity m_activity;
			Weather data;

			public WeatherTask(BaseActivity activity)
				: base()
			{
				m_activity = activity;
			}

			protected override void OnPreExecute()
			{
			}

			protected override bool RunInBackground(params Java.Lang.String[] @params)
			{
				try
				{
					// Pooled AsyncTask threads are reused, and Looper.Prepare throws if the thread
					// already has a looper, so it is only prepared when missing.
					if (Looper.MyLooper() == null)
						Looper.Prepare();

					data = OpenWeatherAPI.CurrentWeatherByDeviceLocation();
					// Success means a known weather type came back; an Unknown type or any
					// exception reports false and hides the icon.
					if (data.Type != WeatherType.Unknown)
						return true;
				}
				catch (System.Exception)
				{ }
				
				return false;
			}

			protected override void OnPostExecute(bool result)
			{
				try
				{
					// OnPostExecute already runs on the UI thread, so RunOnUiThread executes the
					// action immediately.
					m_activity.RunOnUiThread(()=>
					{
						if (result)
						{
							m_activity.m_imgWeather.SetImageResource(OpenWeatherAPI.GetWeatherIcon(data.Type, true));
							m_activity.AppBar.SetNotyfyVisibility(NOTIFY_WEATHER, ViewStates.Visible);
						}
						else
						{
							m_activity.AppBar.SetNotyfyVisibility(NOTIFY_WEATHER, ViewStates.Gone);
						}
					});
				}
				catch (System.Exception)
				{
				}
			}
		}

		private void DevBatteryClick(object sender, EventArgs e)
		{
			// Runs the static battery info callback, if one is set.
			if (OnBatteryDeviceInfo != null)
				OnBatteryDeviceInfo();
		}

		private void ImgVoiceCommandClick(object sender, EventArgs e)
		{
			// The state flips first, so the first click turns listening on.
			m_bVoiceCommandActive = !m_bVoiceCommandActive;

			// The recognizer is built on the first click only, after loading the voice commands,
			// and is reused until OnDestroy.
			if (m_SpeechRecognizer == null)
			{
				if (VoiceCommandManager.Manager != null)
					VoiceCommandManager.Manager.Load();

				m_SpeechRecognizer = new SpeechRecognizerManager(this);
				m_SpeechRecognizer.OnVoiceCommand += new SpeechRecognizerManager.EventHandler_VoiceCommand(SpeechRecognizer_OnVoiceCommand);
			}

			if (m_SpeechRecognizer != null)
			{
				if (m_bVoiceCommandActive)
				{
					if (VoiceCommandManager.Manager != null)
						MIRITIA.CoreAndroid.Sound.PlaySound(VoiceCommandManager.Manager.SoundPath + "OK-XPAD.wav", null);
					m_imgVoiceCommand.SetImageResource(Resource.Drawable.ic_audio);
					m_SpeechRecognizer.StartListening();
				}
				else
				{
					m_imgVoiceCommand.SetImageResource(Resource.Drawable.ic_noaudio);
					m_SpeechRecognizer.StopListening();
				}
			}
		}

		/// <summary>
		/// Called with a matched command and its value; subclasses override it to act on voice
		/// input.
		/// </summary>
		public virtual void OnVoiceCommand(ActionCommand command, string sValue)
		{
		}

		private bool SpeechRecognizer_OnVoiceCommand(string command)
		{
			string value = null;
			ActionCommand oCommand = null;
			if (VoiceCommandManager.Manager != null)
				oCommand = VoiceCommandManager.Manager.FindActionFromText(command, out value);
			// Text with no matching command is echoed in a toast between ## marks.
			if (oCommand != null)
				OnVoiceCommand(oCommand, value);
			else
			{
				Toast.MakeText(this, "## " + command + " ##", ToastLength.Long).Show();
			}

			return false;
		}

		/// <summary>
		/// Pins the requested orientation to the current one, judged from the rotation and from
		/// which side is longer. At rotation 90 with width greater than height, this gives
		/// Landscape; at rotation 270 it gives ReverseLandscape. At rotation 90 with height
		/// greater, it gives ReversePortrait.
		/// </summary>
		public void LockOrientation()
		{
			//Disable orientation change
			Display display = this.WindowManager.DefaultDisplay;
			SurfaceOrientation rotation = display.Rotation;
			DisplayMetrics dm = new DisplayMetrics();
			display.GetMetrics(dm);
			Point realSize = new Point();
			realSize.X = dm.WidthPixels;
			realSize.Y = dm.HeightPixels;

			if (rotation == SurfaceOrientation.Rotation0 || rotation == SurfaceOrientation.Rotation180)
			{
				// width is longer side
				if (realSize.X > realSize.Y) // 1     Landscape
				{
					if (rotation == SurfaceOrientation.Rotation0)
						this.RequestedOrientation = ScreenOrientation.Landscape;
					else
						this.RequestedOrientation = ScreenOrientation.ReverseLandscape;
				}
				else // 2     Portrait
				{
					if (rotation == SurfaceOrientation.Rotation0)
						this.RequestedOrientation = ScreenOrientation.Portrait;
					else
						this.RequestedOrientation = ScreenOrientation.ReversePortrait;
				}
			}
			else
			{
				// width is shorter side
				if (realSize.X > realSize.Y) // 1     Landscape
				{
					if (rotation == SurfaceOrientation.Rotation90)
						this.RequestedOrientation = ScreenOrientation.Landscape;
					else
						this.RequestedOrientation = ScreenOrientation.ReverseLandscape;
				}
				else // 2     Portrait
				{
					if (rotation == SurfaceOrientation.Rotation90)
						this.RequestedOrientation = ScreenOrientation.ReversePortrait;
					else
						this.RequestedOrientation = ScreenOrientation.Portrait;
				}
			}
		}
	}
}
