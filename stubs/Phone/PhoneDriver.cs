// The host's side of the phone, shared by the console phone (Program) and the tests: sets the device
// root, pairs the stand-in receiver, starts the app's launcher activity, prints what the screen
// shows and acts on it as a user's finger would (through the views' own click and text paths).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android.App;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;

namespace Phone
{
    public sealed class PhoneDriver : IDisposable
    {
        // Bars take two presses within 500 ms of device time as a double press (the first one counts
        // from time 0): taps on a bar are kept apart.
        private const int BAR_TAP_GAP = 600;
        private long lastBarTap;
        private int reportedCrashes;

        /// <summary>The receiver paired with the phone, its Bluetooth name and address.</summary>
        public const string RECEIVER_NAME = "ZENITH30 0001";
        public const string RECEIVER_ADDRESS = "00:1A:7D:DA:71:13";

        public string DeviceRoot { get; private set; }

        /// <summary>The stand-in receiver paired with the phone; it streams a position once a second.</summary>
        public Stubs.Devices.ZenithReceiver Receiver { get; private set; }

        /// <summary>
        /// A phone whose device lives in that folder (a fresh temporary one if null): the app's
        /// files, preferences and storage stay there from one start to the next.
        /// </summary>
        public PhoneDriver(string deviceRoot = null)
        {
            DeviceRoot = deviceRoot ?? Path.Combine(Path.GetTempPath(), "zenith-phone-" + Guid.NewGuid().ToString("N"));
            Host.DeviceRoot = DeviceRoot;
            Host.RegisterApp(typeof(Zenith_Manager_Android.MainActivity).Assembly);

            Stubs.Devices.Camera.ImageFile = null;
            Stubs.Devices.BluetoothRadio.Reset();
            Receiver = new Stubs.Devices.ZenithReceiver();
            Receiver.SetPosition(45.4642, 9.19, 122.5, new[]
            {
                new Stubs.Devices.ZenithSatellite { Prn = 3, Elevation = 61, Azimuth = 45, Snr = 47 },
                new Stubs.Devices.ZenithSatellite { Prn = 8, Elevation = 35, Azimuth = 130, Snr = 42 },
                new Stubs.Devices.ZenithSatellite { Prn = 14, Elevation = 22, Azimuth = 250, Snr = 38 },
                new Stubs.Devices.ZenithSatellite { Prn = 27, Elevation = 48, Azimuth = 310, Snr = 44 },
            });
            // Its identity, answered in the form the receiver driver reads it (model, serial, firmware).
            Receiver.SetReply(Zenith_Manager_Android.GPS.Utils.GetPlatformLanguageTag(Zenith_Manager_Android.GPS.TLngTags.lngQueryReceiverInfo),
                "!OK,!INFO,Zenith30,3000001,1.0");
            // It works as a rover (its mode field holds the tag the driver looks for), logs nothing
            // yet, and has an SD card of 1000000 KB with 250000 KB used.
            Func<Zenith_Manager_Android.GPS.TLngTags, string> tag = Zenith_Manager_Android.GPS.Utils.GetPlatformLanguageTag;
            Receiver.SetReply(App.Gps.Settings.ResourceStrings.ReadPrefixedString(26121), "!OK,MODE," + App.Gps.Settings.ResourceStrings.ReadPrefixedString(26154));
            Receiver.SetReply(tag(Zenith_Manager_Android.GPS.TLngTags.lngQueryLog), "!OK,!LOG," + tag(Zenith_Manager_Android.GPS.TLngTags.lngZero));
            Receiver.SetReply(tag(Zenith_Manager_Android.GPS.TLngTags.lngMedia), "!OK,!MEDIA,16,1000000,250000");
            // Its memory holds two log files (one list group: name, size, date, time each); the first
            // is one chunk of 11 bytes, sent after its count and the comma tag the driver looks for.
            string comma = tag(Zenith_Manager_Android.GPS.TLngTags.lngComma);
            string data = tag(Zenith_Manager_Android.GPS.TLngTags.lngContDataType);
            Receiver.SetReply(tag(Zenith_Manager_Android.GPS.TLngTags.lngPttList) + data + comma + tag(Zenith_Manager_Android.GPS.TLngTags.lngZero),
                "!OK,!LIST," + tag(Zenith_Manager_Android.GPS.TLngTags.lngOne) + ",2,1,SITE0001.DAT,11,13122026,093000,2,SITE0002.DAT,2048,13122026,101500");
            Receiver.SetReply(tag(Zenith_Manager_Android.GPS.TLngTags.lngPttGet) + data + comma + "SITE0001.DAT" + comma + "1800" + tag(Zenith_Manager_Android.GPS.TLngTags.lngTransferType),
                "!OK,!GET,1,1,1,1,11,11" + comma + "Zenith data");
            // Its battery is at 80 %, and its SD card holds two firmware files.
            Receiver.SetReply(tag(Zenith_Manager_Android.GPS.TLngTags.lngQueryBattery), "!OK,!BAT,80");
            Receiver.SetReply(tag(Zenith_Manager_Android.GPS.TLngTags.lngFirmwareList),
                "!OK,!FW,2,Z30_FW_2_1.zip,1572864,01122026,120000,Z30_FW_2_0.zip,1048576,15092026,083000");
            // It keeps the antennas it is sent (tag, name, heights) and lists their names.
            string antennaSet = Zenith_Manager_Android.GPS.Utils.GetPlatformLanguageTag(Zenith_Manager_Android.GPS.TLngTags.lngAntennaSet) + ",";
            string antennaList = Zenith_Manager_Android.GPS.Utils.GetPlatformLanguageTag(Zenith_Manager_Android.GPS.TLngTags.lngAntennaList);
            string antennas = "!OK," + antennaList;
            Receiver.SetReply(antennaList, antennas);
            Receiver.CommandReceived += command =>
            {
                if (command.StartsWith(antennaSet))
                    Receiver.SetReply(antennaList, antennas += "," + command.Split(',')[1]);
            };
            Stubs.Devices.BluetoothRadio.Pair(RECEIVER_NAME, RECEIVER_ADDRESS, Receiver);
        }

        public Activity Top { get { return Host.Top; } }

        /// <summary>Starts the launcher activity of the app's manifest and waits until it is idle.</summary>
        public Activity Start()
        {
            return Host.StartLauncher();
        }

        public void Back()
        {
            Host.Back();
            Host.WaitIdle();
        }

        public void Wait(double seconds)
        {
            Host.Run((int)(seconds * 1000));
        }

        /// <summary>Exceptions that reached the main looper with no handler: on a device, crashes.</summary>
        public IList<Exception> Crashes { get { return Host.Crashes; } }

        /// <summary>The toasts shown since the last call.</summary>
        public IList<string> TakeToasts()
        {
            return Host.TakeToasts();
        }

        /// <summary>
        /// Closes the app: every activity is finished as the system would on leaving it, and its
        /// receiver link ends with its process, unheard (the next phone's radio drops no live link).
        /// </summary>
        public void Dispose()
        {
            Activity top = Host.Top;
            if (top != null)
            {
                Host.Invoke(() => top.FinishAffinity());
                Host.WaitIdle();
            }
            Zenith_Manager_Android.MainActivity app = Zenith_Manager_Android.MainActivity.AppActivity;
            if (app != null && app.ZenithReceiver != null)
                app.ZenithReceiver.DisconnectDevice(false);
        }

        #region Screen
        /// <summary>
        /// The top activity's views (name of the id, kind, value), its tabs and drawer, the open
        /// windows over it and the toasts shown since the last look.
        /// </summary>
        public string Screen()
        {
            Host.WaitIdle();
            StringBuilder sb = new StringBuilder();
            Host.Invoke(() =>
            {
                Activity top = Host.Top;
                if (top == null)
                {
                    sb.AppendLine("(no activity)");
                    return;
                }
                sb.AppendLine("== " + top.GetType().Name);
                DescribeView(top.Window.DecorView, sb, 1);
                NavigationView drawer = FindFirst<NavigationView>(top.Window.DecorView);
                if (drawer != null)
                {
                    sb.AppendLine("  drawer:");
                    DescribeMenu(drawer.Menu, sb, 2);
                }
                foreach (object window in Host.Windows)
                {
                    Dialog dialog = window as Dialog;
                    sb.AppendLine("  window: " + (dialog != null ? dialog.TitleText : window.GetType().Name));
                    View content = Host.WindowContent(window);
                    if (content != null)
                        DescribeView(content, sb, 2);
                    IMenu menu = window as IMenu;
                    if (menu != null)
                        DescribeMenu(menu, sb, 2);
                    AlertDialog list = window as AlertDialog;
                    if (list != null && list.ItemTexts != null)
                        for (int i = 0; i < list.ItemTexts.Count; i++)
                            sb.AppendLine("    - " + (i == list.CheckedItem ? "(*) " : "") + list.ItemTexts[i]);
                }
            });
            foreach (string toast in Host.TakeToasts())
                sb.AppendLine("  toast: " + toast);
            IList<Exception> crashes = Host.Crashes;
            for (int i = reportedCrashes; i < crashes.Count; i++)
                sb.AppendLine("  crash: " + crashes[i].GetType().Name + ": " + crashes[i].Message);
            reportedCrashes = crashes.Count;
            return sb.ToString();
        }

        private static void DescribeView(View view, StringBuilder sb, int depth)
        {
            if (view.Visibility != ViewStates.Visible)
                return;

            string name = IdName(view.Id);
            string value = ValueOf(view);
            if (name != null || value != null)
                sb.AppendLine(new string(' ', depth * 2) + (name ?? "") + " (" + view.GetType().Name + ")" + (value != null ? ": " + value : ""));

            MIRITIA.Components.UI.ToolBar bar = view as MIRITIA.Components.UI.ToolBar;
            if (bar != null)
            {
                if (bar is MIRITIA.Components.UI.AppBar)
                    sb.AppendLine(new string(' ', depth * 2 + 2) + "title: " + ((MIRITIA.Components.UI.AppBar)bar).Title);
                List<string> buttons = new List<string>();
                View button;
                for (int i = 0; (button = bar.GetItemFromPosition(i)) != null; i++)
                    if (button.Visibility == ViewStates.Visible)
                        buttons.Add(i + ":" + (button is TextView && ((TextView)button).Text != "" ? ((TextView)button).Text : "(" + button.GetType().Name + ")"));
                sb.AppendLine(new string(' ', depth * 2 + 2) + "buttons: " + string.Join(" | ", buttons));
                return;
            }

            TabLayout tabs = view as TabLayout;
            if (tabs != null)
            {
                List<string> titles = new List<string>();
                for (int i = 0; i < tabs.TabCount; i++)
                {
                    string text = tabs.GetTabAt(i).Text;
                    titles.Add(i == tabs.SelectedTabPosition ? "[" + text + "]" : text);
                }
                sb.AppendLine(new string(' ', depth * 2 + 2) + "tabs: " + string.Join(" | ", titles));
            }

            ViewGroup group = view as ViewGroup;
            if (group != null && !(view is NavigationView) && tabs == null)
                for (int i = 0; i < group.ChildCount; i++)
                    DescribeView(group.GetChildAt(i), sb, name != null || value != null ? depth + 1 : depth);
        }

        private static string ValueOf(View view)
        {
            CompoundButton check = view as CompoundButton;
            if (check != null)
                return (check.Checked ? "[x] " : "[ ] ") + check.Text;
            TextView text = view as TextView;
            if (text != null)
                return text.Text ?? "";
            MIRITIA.Components.UI.SwitchButtonBase switchButton = view as MIRITIA.Components.UI.SwitchButtonBase;
            if (switchButton != null)
                return switchButton.Checked ? "[x]" : "[ ]";
            return null;
        }

        private static void DescribeMenu(IMenu menu, StringBuilder sb, int depth)
        {
            for (int i = 0; i < menu.Size(); i++)
            {
                IMenuItem item = menu.GetItem(i);
                if (!item.IsVisible)
                    continue;
                sb.AppendLine(new string(' ', depth * 2) + "- " + item.TitleFormatted);
                if (item.HasSubMenu)
                    DescribeMenu(item.SubMenu, sb, depth + 1);
            }
        }

        private static string IdName(int id)
        {
            if (id <= 0)
                return null;
            try
            {
                return Android.Content.Res.Resources.System.GetResourceEntryName(id);
            }
            catch (Android.Content.Res.Resources.NotFoundException)
            {
                return null;
            }
        }
        #endregion

        #region Acting
        /// <summary>
        /// Taps, in this order: a button of the top window; "bottombar:N" or "appbar:N", the bar's
        /// Nth button; "tab:N" or a tab's title; a drawer entry by its title; a view by the name of its
        /// id (a panel's control); a view or list row showing that text. False when nothing matches.
        /// </summary>
        public bool Tap(string target)
        {
            Host.WaitIdle();
            bool barTap = target.StartsWith("bottombar:") || target.StartsWith("appbar:");
            if (barTap)
            {
                int wait = BAR_TAP_GAP - (int)(Android.OS.SystemClock.UptimeMillis() - lastBarTap);
                if (wait > 0)
                    System.Threading.Thread.Sleep(wait);
            }
            bool done = Host.Invoke(() => TapOnUiThread(target));
            if (barTap)
                lastBarTap = Android.OS.SystemClock.UptimeMillis();
            Host.WaitIdle();
            return done;
        }

        private bool TapOnUiThread(string target)
        {
            Activity top = Host.Top;
            if (top == null)
                return false;

            object window = Host.TopWindow;
            if (window != null)
            {
                IMenu windowMenu = window as IMenu;
                if (windowMenu != null && PerformMenuItem(windowMenu, target))
                    return true;
                View content = Host.WindowContent(window);
                if (content != null && ClickText(content, target))
                    return true;
                AlertDialog list = window as AlertDialog;
                int item = list != null && list.ItemTexts != null ? list.ItemTexts.IndexOf(target) : -1;
                if (item >= 0)
                {
                    list.PressItem(item);
                    return true;
                }
            }

            View root = top.Window.DecorView;
            string[] bar = target.Split(':');
            if (bar.Length == 2 && (bar[0] == "bottombar" || bar[0] == "appbar"))
            {
                MIRITIA.Components.UI.ToolBar toolBar = root.FindViewById(Id(bar[0])) as MIRITIA.Components.UI.ToolBar;
                View button = toolBar == null ? null : toolBar.GetItemFromPosition(int.Parse(bar[1]));
                return button != null && button.PerformClick();
            }

            TabLayout tabs = FindFirst<TabLayout>(root);
            if (tabs != null)
            {
                for (int i = 0; i < tabs.TabCount; i++)
                    if (target == "tab:" + i || target == tabs.GetTabAt(i).Text)
                    {
                        tabs.GetTabAt(i).Select();
                        return true;
                    }
            }

            NavigationView drawer = FindFirst<NavigationView>(root);
            if (drawer != null && PerformMenuItem(drawer.Menu, target))
                return true;

            int id = Id(target);
            View byId = id > 0 ? root.FindViewById(id) : null;
            if (byId != null)
                return byId.PerformClick() || ClickFirst(byId);

            return ClickText(root, target);
        }

        /// <summary>
        /// Presses the button drawn at the right end of the edit box of the field with that id name
        /// (a touch down and up there, where the field takes it).
        /// </summary>
        public bool TapEditButton(string idName)
        {
            Host.WaitIdle();
            bool done = Host.Invoke(() =>
            {
                View view = Host.Top == null || Id(idName) <= 0 ? null : Host.Top.Window.DecorView.FindViewById(Id(idName));
                EditText field = view as EditText ?? FindFirst<EditText>(view);
                if (field == null)
                    return false;
                foreach (MotionEventActions action in new[] { MotionEventActions.Down, MotionEventActions.Up })
                    field.DispatchTouchEvent(MotionEvent.Obtain(0, 0, action, field.Width, field.PaddingTop, 0));
                return true;
            });
            Host.WaitIdle();
            return done;
        }

        /// <summary>
        /// Sets the text of the field with that id name (the edit box inside a panel), as typing it
        /// would.
        /// </summary>
        public bool Type(string idName, string text)
        {
            Host.WaitIdle();
            bool done = Host.Invoke(() =>
            {
                Activity top = Host.Top;
                if (top == null)
                    return false;
                int id = Id(idName);
                object window = Host.TopWindow;
                View content = window != null ? Host.WindowContent(window) : null;
                View view = content != null && id > 0 ? content.FindViewById(id) : null;
                if (view == null && id > 0)
                    view = top.Window.DecorView.FindViewById(id);
                TextView field = view as EditText ?? FindFirst<EditText>(view) ?? view as TextView;
                if (field == null)
                    return false;
                field.RequestFocus();
                field.Text = text;
                return true;
            });
            Host.WaitIdle();
            return done;
        }

        private static bool PerformMenuItem(IMenu menu, string title)
        {
            for (int i = 0; i < menu.Size(); i++)
            {
                IMenuItem item = menu.GetItem(i);
                if (!item.IsVisible)
                    continue;
                if (item.TitleFormatted.ToString() == title && !item.HasSubMenu)
                    return ((Android.Views.HostMenu)menu).Perform((Android.Views.HostMenuItem)item);
                if (item.HasSubMenu && PerformMenuItem(item.SubMenu, title))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Clicks the visible view showing the text; a row of a list is clicked as a list item.
        /// </summary>
        private static bool ClickText(View root, string text)
        {
            View found = FindByText(root, text);
            if (found == null)
                return false;
            for (View child = found; child != null; child = child.Parent as View)
            {
                ListView list = child.Parent as ListView;
                if (list != null)
                {
                    int position = list.IndexOfChild(child);
                    return list.PerformItemClick(child, position, list.Adapter.GetItemId(position));
                }
            }
            // A text that takes no clicks passes the tap to the first view around it that does.
            for (View taker = found; taker != null; taker = taker.Parent as View)
                if (taker.Clickable || taker.HasOnClickListeners)
                    return taker.PerformClick();
            return found.PerformClick();
        }

        /// <summary>A tap on a panel lands on the first view inside it that takes clicks (its switch, its button).</summary>
        private static bool ClickFirst(View view)
        {
            if (view.Visibility != ViewStates.Visible)
                return false;
            if (view.HasOnClickListeners)
                return view.PerformClick();
            ViewGroup group = view as ViewGroup;
            if (group != null)
                for (int i = 0; i < group.ChildCount; i++)
                    if (ClickFirst(group.GetChildAt(i)))
                        return true;
            return false;
        }

        private static View FindByText(View view, string text)
        {
            if (view.Visibility != ViewStates.Visible)
                return null;
            TextView textView = view as TextView;
            if (textView != null && textView.Text == text)
                return view;
            ViewGroup group = view as ViewGroup;
            if (group != null)
                for (int i = 0; i < group.ChildCount; i++)
                {
                    View found = FindByText(group.GetChildAt(i), text);
                    if (found != null)
                        return found;
                }
            return null;
        }

        private static T FindFirst<T>(View view) where T : View
        {
            if (view == null)
                return null;
            if (view is T)
                return (T)view;
            ViewGroup group = view as ViewGroup;
            if (group != null)
                for (int i = 0; i < group.ChildCount; i++)
                {
                    T found = FindFirst<T>(group.GetChildAt(i));
                    if (found != null)
                        return found;
                }
            return null;
        }

        private static int Id(string name)
        {
            System.Reflection.FieldInfo field = typeof(Zenith_Manager_Android.Resource.Id).GetField(name);
            return field == null ? 0 : (int)field.GetValue(null);
        }
        #endregion
    }
}
