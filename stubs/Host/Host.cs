// Stand-in for the Android device itself: the host (a phone driver or a test) sets the device root,
// registers the app assembly, starts the launcher activity and acts on the screen. It owns the main
// looper, the activity stack, registered receivers, open windows (dialogs) and the toasts shown.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Content.Res;
using Android.Views;

namespace Android.App
{
    public static partial class Host
    {
        static readonly object sync = new object();
        static string deviceRoot;
        static Assembly app;
        static string packageName;
        static readonly List<Activity> stack = new List<Activity>();
        static readonly List<object> windows = new List<object>();
        static readonly Dictionary<object, (View, Action)> windowParts = new Dictionary<object, (View, Action)>();
        static readonly List<string> toasts = new List<string>();
        static readonly List<Exception> crashes = new List<Exception>();
        static readonly List<(Context, BroadcastReceiver, IntentFilter)> receivers = new List<(Context, BroadcastReceiver, IntentFilter)>();
        static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();

        // ================= device and app =================

        /// <summary>The folder the whole device lives in: files, caches, prefs, external storage.
        /// Setting it resets the device (no activities, receivers, services, windows, toasts).</summary>
        public static string DeviceRoot
        {
            get
            {
                lock (sync)
                {
                    if (deviceRoot == null) DeviceRoot = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "android-device-" + System.Diagnostics.Process.GetCurrentProcess().Id);
                    return deviceRoot;
                }
            }
            set
            {
                lock (sync)
                {
                    deviceRoot = System.IO.Path.GetFullPath(value);
                    Directory.CreateDirectory(deviceRoot);
                    stack.Clear(); windows.Clear(); windowParts.Clear(); toasts.Clear(); crashes.Clear(); receivers.Clear(); services.Clear();
                    Looper.MainLooper.Clear();
                    Android.Content.SharedPreferences.ForgetAll();
                    Android.Content.Res.Resources.ResetDevice();
                    Android.OS.Environment.ExternalStorageState = Android.OS.Environment.MediaMounted;
                    SetNetwork(true);
                    sticky.Clear();
                    SetBatteryLevel(100);
                    StartClock();
                    SetPersonalFolders(Dir("files").AbsolutePath);
                }
            }
        }

        /// <summary>.NET's special folders as on the device: Personal (and MyDocuments) is the app's files
        /// dir, the home folder too. (.NET on Linux reads the documents folder from user-dirs.dirs, which is
        /// kept outside the files dir.)</summary>
        static void SetPersonalFolders(string files)
        {
            string config = System.IO.Path.Combine(DataDir, ".xdg-config");
            Directory.CreateDirectory(config);
            File.WriteAllText(System.IO.Path.Combine(config, "user-dirs.dirs"), "XDG_DOCUMENTS_DIR=\"" + files + "\"\n");
            System.Environment.SetEnvironmentVariable("HOME", files);
            System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
        }

        /// <summary>The app's private data folder (files, shared_prefs, cache... lie in it).</summary>
        public static string DataDir { get { return System.IO.Path.Combine(DeviceRoot, "data"); } }

        /// <summary>The shared external storage ("sdcard").</summary>
        public static string ExternalStorage { get { string p = System.IO.Path.Combine(DeviceRoot, "sdcard"); Directory.CreateDirectory(p); return p; } }

        /// <summary>A folder of the app's data dir (or of external storage for "external/..."), created on demand.</summary>
        public static Java.IO.File Dir(string relative)
        {
            string p = relative.StartsWith("external/") ? System.IO.Path.Combine(ExternalStorage, relative.Substring(9)) : System.IO.Path.Combine(DataDir, relative);
            Directory.CreateDirectory(p);
            return new Java.IO.File(p);
        }

        /// <summary>The app assembly: its embedded resources (layouts, values, assets, manifest) and its designer.</summary>
        public static Assembly App
        {
            get
            {
                if (app == null)
                {
                    Type designer = Android.Runtime.ResourceIdManager.FindApplicationDesigner();
                    if (designer != null) app = designer.Assembly;
                }
                return app;
            }
        }

        public static void RegisterApp(Assembly assembly) { app = assembly; packageName = null; }

        /// <summary>The embedded resource of the app under that logical name, or null.</summary>
        public static Stream OpenResource(string logicalName)
        {
            Assembly a = App;
            return a == null ? null : a.GetManifestResourceStream(logicalName);
        }

        public static XDocument Manifest
        {
            get
            {
                using (Stream s = OpenResource("AndroidManifest.xml"))
                    return s == null ? null : XDocument.Load(s);
            }
        }

        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        public static string PackageName
        {
            get
            {
                if (packageName == null)
                {
                    XDocument m = Manifest;
                    packageName = m == null ? "app" : (string)m.Root.Attribute("package") ?? "app";
                }
                return packageName;
            }
        }

        /// <summary>The activity type the manifest names as MAIN/LAUNCHER (else the [Activity(MainLauncher = true)] one).</summary>
        public static Type LauncherActivity
        {
            get
            {
                XDocument m = Manifest;
                if (m != null)
                    foreach (XElement a in m.Descendants("activity"))
                    {
                        bool launcher = a.Descendants("intent-filter").Any(f =>
                            f.Elements("action").Any(x => (string)x.Attribute(android + "name") == Intent.ActionMain) &&
                            f.Elements("category").Any(x => (string)x.Attribute(android + "name") == Intent.CategoryLauncher));
                        if (launcher) return ResolveActivity((string)a.Attribute(android + "name"));
                    }
                if (App != null)
                    foreach (Type t in App.GetTypes())
                    {
                        var at = t.GetCustomAttribute<ActivityAttribute>();
                        if (at != null && at.MainLauncher) return t;
                    }
                return null;
            }
        }

        static Type ResolveActivity(string name)
        {
            if (name == null) return null;
            if (name.StartsWith(".")) name = PackageName + name;
            Type[] types = App.GetTypes();
            return types.FirstOrDefault(t => t.FullName == name)
                ?? types.FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase))
                ?? types.FirstOrDefault(t => t.Name == name.Substring(name.LastIndexOf('.') + 1) && typeof(Activity).IsAssignableFrom(t));
        }

        /// <summary>Starts the manifest's launcher activity, waits until the looper is idle and returns it.</summary>
        public static Activity StartLauncher(int timeoutMillis = 10000)
        {
            Type t = LauncherActivity;
            if (t == null) throw new InvalidOperationException("No launcher activity in the app's AndroidManifest.xml");
            var launch = new Intent(Application.Context, t);
            launch.SetAction(Intent.ActionMain);
            launch.AddCategory(Intent.CategoryLauncher);
            launch.AddFlags(ActivityFlags.NewTask);
            return Launch(launch, timeoutMillis);
        }

        /// <summary>Starts an activity from the launcher (no caller), waits for idle, returns the top activity.</summary>
        public static Activity Launch(Intent intent, int timeoutMillis = 10000)
        {
            StartActivity(null, intent, -1, null);
            WaitIdle(timeoutMillis);
            return Top;
        }

        // ================= the main looper =================

        public static Looper MainLooper { get { return Looper.MainLooper; } }
        public static bool OnMainThread { get { return Looper.MainLooper.IsCurrentThread; } }

        public static void Post(Action action) { Looper.MainLooper.Enqueue(action, SystemClock.UptimeMillis()); }

        public static void RunOnUiThread(Action action)
        {
            if (OnMainThread) action();
            else Post(action);
        }

        /// <summary>Runs the action on the main looper and waits for it; rethrows what it threw.</summary>
        public static void Invoke(Action action, int timeoutMillis = 30000)
        {
            if (OnMainThread) { action(); return; }
            Exception error = null;
            var done = new System.Threading.ManualResetEventSlim();
            Post(() => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } });
            if (!done.Wait(timeoutMillis)) throw new TimeoutException("The main looper did not run the action in time");
            if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        public static T Invoke<T>(Func<T> func, int timeoutMillis = 30000)
        {
            T result = default(T);
            Invoke(() => { result = func(); }, timeoutMillis);
            return result;
        }

        /// <summary>Waits until the main looper runs nothing and has nothing due now (timed posts for later
        /// don't count) and no AsyncTask work is left. False on timeout.</summary>
        public static bool WaitIdle(int timeoutMillis = 10000)
        {
            if (OnMainThread) return true;
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMillis);
            while (true)
            {
                int left = Math.Max(0, (int)(end - DateTime.UtcNow).TotalMilliseconds);
                if (!Looper.MainLooper.WaitIdle(left)) return false;
                // background work of AsyncTasks posts its results to the looper when it ends
                if (AsyncTask.Busy)
                {
                    if (DateTime.UtcNow >= end) return false;
                    System.Threading.Thread.Sleep(5);
                    continue;
                }
                // again: a message may post another one just as the wait ends
                if (Looper.MainLooper.WaitIdle(left) && !AsyncTask.Busy) return true;
            }
        }

        /// <summary>Lets the device run for a while (timed posts, threads), then waits for idle.</summary>
        public static void Run(int millis)
        {
            System.Threading.Thread.Sleep(millis);
            WaitIdle();
        }

        /// <summary>Exceptions that reached the main looper or ended a Java thread and no handler took
        /// (a device would crash).</summary>
        public static IList<Exception> Crashes { get { lock (sync) return crashes.ToList(); } }

        public static event Action<Exception> Crashed;

        internal static void ReportUnhandled(Exception e)
        {
            if (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
            bool handled = false;
            try { handled = Android.Runtime.AndroidEnvironment.RaiseUnhandled(e); }
            catch (Exception again) { Console.Error.WriteLine("Unhandled exception handler failed: " + again); }
            if (handled) return;
            lock (sync) crashes.Add(e);
            Console.Error.WriteLine("Unhandled exception (the app would crash) on thread " + (System.Threading.Thread.CurrentThread.Name ?? "#" + System.Threading.Thread.CurrentThread.ManagedThreadId) + ": " + e);
            var c = Crashed;
            if (c != null) c(e);
        }

        // ================= activities =================

        public static Activity Top { get { lock (sync) return stack.Count == 0 ? null : stack[stack.Count - 1]; } }
        public static IList<Activity> Activities { get { lock (sync) return stack.ToList(); } }

        internal static void StartActivity(Context from, Intent intent, int requestCode, Bundle options)
        {
            Activity caller = from as Activity;
            intent = intent.ForDelivery();
            Post(() =>
            {
                Type type = intent.Component;
                if (type == null || !typeof(Activity).IsAssignableFrom(type))
                {
                    if (caller != null && requestCode >= 0) caller.PerformActivityResult(requestCode, Result.Canceled, null);
                    return;
                }
                Activity top = Top;
                if ((intent.Flags & ActivityFlags.ClearTop) != 0)
                {
                    Activity existing = Activities.LastOrDefault(a => a.GetType() == type);
                    if (existing != null)
                    {
                        foreach (Activity a in Activities.SkipWhile(a => a != existing).Skip(1).Reverse()) Destroy(a);
                        existing.Intent = intent;
                        existing.PerformNewIntent(intent);
                        if (!existing.Resumed) existing.PerformResume();
                        return;
                    }
                }
                var act = (Activity)Activator.CreateInstance(type);
                act.Intent = intent;
                act.AttachBase(Application.Context);
                act.Caller = caller;
                act.RequestCode = requestCode;
                if (top != null && top.Resumed) top.PerformPause();
                lock (sync) stack.Add(act);
                act.PerformCreate(null);
                act.PerformStart();
                act.PerformResume();
            });
        }

        internal static void FinishActivity(Activity act)
        {
            Post(() =>
            {
                bool wasTop;
                lock (sync)
                {
                    if (!stack.Contains(act)) return;
                    wasTop = stack[stack.Count - 1] == act;
                }
                Destroy(act);
                Activity caller = act.Caller;
                if (caller != null && act.RequestCode >= 0 && Activities.Contains(caller))
                {
                    Result code; Intent data;
                    lock (act) { code = act.ResultCode; data = act.ResultData; }
                    caller.PerformActivityResult(act.RequestCode, code, data);
                }
                Activity top = Top;
                if (wasTop && top != null && !top.Resumed && !top.IsFinishing) top.PerformResume();
            });
        }

        internal static void FinishAffinity(Activity act)
        {
            foreach (Activity a in Activities) { a.MarkFinishing(); }
            Post(() => { foreach (Activity a in Activities.AsEnumerable().Reverse()) Destroy(a); });
        }

        static void Destroy(Activity act)
        {
            act.MarkFinishing();
            if (act.Resumed) act.PerformPause();
            act.PerformStop();
            act.PerformDestroy();
            lock (sync)
            {
                stack.Remove(act);
                // the activity's windows (dialogs, popups) go with it
                windows.RemoveAll(w => w is Dialog ? ((Dialog)w).Context == act : windowParts.ContainsKey(w) && windowParts[w].Item1 != null && windowParts[w].Item1.Context == act);
                foreach (object k in windowParts.Keys.Where(k => !windows.Contains(k)).ToList()) windowParts.Remove(k);
                receivers.RemoveAll(r => r.Item1 == act);
            }
        }

        /// <summary>The device's back key: closes the top window (a dialog is cancelled if it may be),
        /// else goes to the top activity.</summary>
        public static void Back()
        {
            Invoke(() =>
            {
                object w = TopWindow;
                if (w != null) { DismissWindow(w); return; }
                Activity top = Top;
                if (top == null) return;
                var down = new KeyEvent(KeyEventActions.Down, Keycode.Back);
                if (!top.DispatchKeyEvent(down)) top.OnBackPressed();
            });
            WaitIdle();
        }

        // ================= services, receivers =================

        static readonly Dictionary<string, string> serviceTypes = new Dictionary<string, string>
        {
            { Context.LayoutInflaterService, "Android.Views.LayoutInflater" },
            { Context.WindowService, "Android.Views.WindowManagerImpl" },
            { Context.InputMethodService, "Android.Views.InputMethods.InputMethodManager" },
            { Context.LocationService, "Android.Locations.LocationManager" },
            { Context.UsbService, "Android.Hardware.Usb.UsbManager" },
            { Context.AudioService, "Android.Media.AudioManager" },
            { Context.SensorService, "Android.Hardware.SensorManager" },
            { Context.BluetoothService, "Android.Bluetooth.BluetoothManager" },
            { Context.ConnectivityService, "Android.Net.ConnectivityManager" },
            { Context.WifiService, "Android.Net.Wifi.WifiManager" },
        };

        internal static Java.Lang.Object GetSystemService(string name, Context context)
        {
            if (name == Context.LayoutInflaterService) return new LayoutInflater(context);
            lock (sync)
            {
                Java.Lang.Object s;
                if (services.TryGetValue(name, out s)) return s;
                string typeName;
                if (!serviceTypes.TryGetValue(name, out typeName)) return null;
                Type t = typeof(Host).Assembly.GetType(typeName);
                if (t == null) return null;
                ConstructorInfo ctx = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(Context) }, null);
                ConstructorInfo none = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ctx != null) s = (Java.Lang.Object)ctx.Invoke(new object[] { Application.Context });
                else if (none != null) s = (Java.Lang.Object)none.Invoke(null);
                else return null;
                services[name] = s;
                return s;
            }
        }

        static readonly Dictionary<string, Intent> sticky = new Dictionary<string, Intent>();
        static System.Threading.Timer clock;

        /// <summary>The device battery (the sticky ACTION_BATTERY_CHANGED broadcast): level of 100, not plugged.</summary>
        public static void SetBatteryLevel(int level, bool plugged = false)
        {
            var i = new Intent(Intent.ActionBatteryChanged);
            i.PutExtra("level", level);
            i.PutExtra("scale", 100);
            i.PutExtra("plugged", plugged ? 1 : 0);
            i.PutExtra("status", plugged ? (level >= 100 ? 5 : 2) : 3);
            i.PutExtra("present", true);
            lock (sync) sticky[i.Action] = i;
            SendBroadcast(null, i);
        }

        /// <summary>The system clock's ACTION_TIME_TICK broadcast at the start of every minute.</summary>
        static void StartClock()
        {
            if (clock != null) return;
            clock = new System.Threading.Timer(_ =>
            {
                SendBroadcast(null, new Intent(Intent.ActionTimeTick));
                clock.Change(60000 - (int)(DateTime.Now.TimeOfDay.TotalMilliseconds % 60000), System.Threading.Timeout.Infinite);
            }, null, 60000 - (int)(DateTime.Now.TimeOfDay.TotalMilliseconds % 60000), System.Threading.Timeout.Infinite);
        }

        /// <summary>A sticky broadcast (like ACTION_BATTERY_CHANGED): given to receivers at registration.</summary>
        public static void SetSticky(Intent intent) { lock (sync) sticky[intent.Action] = intent; SendBroadcast(Application.Context, intent); }

        internal static Intent RegisterReceiver(Context context, BroadcastReceiver receiver, IntentFilter filter)
        {
            Intent last = null;
            lock (sync)
            {
                if (receiver != null) receivers.Add((context, receiver, filter));
                foreach (var kv in sticky) if (filter.HasAction(kv.Key)) last = kv.Value;
            }
            if (last != null && receiver != null)
            {
                Intent i = last;
                Post(() => { receiver.IsInitialStickyBroadcast = true; receiver.OnReceive(context, i); receiver.IsInitialStickyBroadcast = false; });
            }
            return last;
        }

        internal static void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (sync)
            {
                if (receivers.RemoveAll(r => r.Item2 == receiver) == 0)
                    throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
            }
        }

        /// <summary>Delivers the intent to each receiver whose filter has its action, on the main looper.</summary>
        public static void SendBroadcast(Context from, Intent intent)
        {
            List<(Context, BroadcastReceiver, IntentFilter)> targets;
            lock (sync) targets = receivers.Where(r => r.Item3.Matches(intent)).ToList();
            foreach (var r in targets)
            {
                var t = r;
                Post(() =>
                {
                    bool still;
                    lock (sync) still = receivers.Contains(t);
                    if (still) t.Item2.OnReceive(t.Item1, intent);
                });
            }
        }

        // ================= windows, toasts =================

        /// <summary>Windows over the current activity (dialogs, popups), oldest first.</summary>
        public static IList<object> Windows { get { lock (sync) return windows.ToList(); } }
        public static IList<Dialog> Dialogs { get { lock (sync) return windows.OfType<Dialog>().ToList(); } }

        public static void ShowWindow(object window) { ShowWindow(window, null, null); }

        /// <summary>A window (dialog, popup, menu) over the current activity: its content view and how
        /// to dismiss it (used by Back).</summary>
        public static void ShowWindow(object window, View content, Action dismiss)
        {
            lock (sync)
            {
                windows.Remove(window);
                windows.Add(window);
                windowParts[window] = (content, dismiss);
            }
        }

        public static void CloseWindow(object window) { lock (sync) { windows.Remove(window); windowParts.Remove(window); } }

        /// <summary>The top open window, or null.</summary>
        public static object TopWindow { get { lock (sync) return windows.Count == 0 ? null : windows[windows.Count - 1]; } }

        /// <summary>The content view of a window: a dialog's window content, a popup's content view.</summary>
        public static View WindowContent(object window)
        {
            var d = window as Dialog;
            if (d != null) return d.Window.ContentView;
            lock (sync)
            {
                (View, Action) parts;
                if (windowParts.TryGetValue(window, out parts) && parts.Item1 != null) return parts.Item1;
            }
            return window as View;
        }

        /// <summary>Dismisses a window the way the device's back key does.</summary>
        static void DismissWindow(object window)
        {
            var d = window as Dialog;
            if (d != null) { d.OnBackPressed(); return; }
            Action dismiss = null;
            lock (sync)
            {
                (View, Action) parts;
                if (windowParts.TryGetValue(window, out parts)) dismiss = parts.Item2;
            }
            if (dismiss != null) dismiss();
            else CloseWindow(window);
        }

        /// <summary>Called by Toast.Show: the host keeps the text for the phone to print.</summary>
        public static void RecordToast(string text) { lock (sync) toasts.Add(text ?? ""); }
        /// <summary>The toasts shown since the last call.</summary>
        public static IList<string> TakeToasts() { lock (sync) { var t = toasts.ToList(); toasts.Clear(); return t; } }

        // ================= network =================

        /// <summary>Whether the device has a network (default: online over Wi-Fi at 54 Mbps).</summary>
        public static bool NetworkConnected { get; private set; } = true;
        public static Android.Net.ConnectivityType NetworkType { get; private set; } = Android.Net.ConnectivityType.Wifi;
        public static int WifiLinkSpeed { get; private set; } = 54;

        public static void SetNetwork(bool connected, Android.Net.ConnectivityType type = Android.Net.ConnectivityType.Wifi, int wifiLinkSpeedMbps = 54)
        {
            NetworkConnected = connected; NetworkType = type; WifiLinkSpeed = wifiLinkSpeedMbps;
        }

        // ================= paths =================

    }
}
