// Stand-in for the user's hands and eyes on the device: the host taps, types, presses keys and dialog
// buttons, and reads the screen as text. Every action runs on the main looper and then waits until
// the looper is idle.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.Content;
using Android.Views;

namespace Android.App
{
    public static partial class Host
    {
        /// <summary>The view hierarchies on screen, top first: open windows' contents, then the top activity's window.</summary>
        public static IList<View> ScreenRoots
        {
            get
            {
                var roots = new List<View>();
                foreach (object w in Windows.Reverse())
                {
                    View c = WindowContent(w);
                    if (c != null) roots.Add(c);
                }
                Activity top = Top;
                if (top != null) roots.Add(top.Window.DecorView);
                return roots;
            }
        }

        /// <summary>The id an id name stands for in the app's designer (Resource.Id.name), or 0.</summary>
        public static int IdOf(string idName)
        {
            return Android.Content.Res.Resources.System.ResolveReference(idName.StartsWith("@") ? idName : "@id/" + idName);
        }

        /// <summary>The id name of a view (its Resource.Id field name), or null.</summary>
        public static string IdName(View v)
        {
            if (v.Id == View.NoId) return null;
            string kind, name;
            return Android.Content.Res.Resources.System.TryName(v.Id, out kind, out name) ? name : null;
        }

        /// <summary>The first visible view on screen with that id name, or with that text; null if none.</summary>
        public static View Find(string idOrText)
        {
            return Invoke(() =>
            {
                int id = IdOf(idOrText);
                foreach (View root in ScreenRoots)
                {
                    View v = id != 0 ? root.FindViewById(id) : null;
                    if (v != null && v.IsShown) return v;
                    v = Walk(root).FirstOrDefault(x => x.IsShown && TextOf(x) == idOrText);
                    if (v != null) return v;
                }
                return null;
            });
        }

        /// <summary>The view and its descendants, in order.</summary>
        public static IEnumerable<View> Walk(View root)
        {
            yield return root;
            var g = root as ViewGroup;
            if (g == null) yield break;
            foreach (View c in g.Children.ToList())
                foreach (View d in Walk(c)) yield return d;
        }

        /// <summary>The text a view shows (its Text property), or null if it has none.</summary>
        public static string TextOf(View v)
        {
            PropertyInfo p = v.GetType().GetProperty("Text", typeof(string));
            return p == null || !p.CanRead ? null : p.GetValue(v) as string;
        }

        static void Act(Action action)
        {
            Invoke(action);
            WaitIdle();
        }

        static MotionEvent Touch(View v, MotionEventActions action, long downTime)
        {
            int[] at = new int[2];
            v.GetLocationOnScreen(at);
            float x = at[0] + v.Width / 2f, y = at[1] + v.Height / 2f;
            MotionEvent e = MotionEvent.Obtain(downTime, Android.OS.SystemClock.UptimeMillis(), action, x, y, 0);
            e.OffsetLocation(-at[0], -at[1]);
            return e;
        }

        /// <summary>Taps the view as a finger does: a touch down and up at its centre (touch listeners see
        /// both; a clickable view clicks on the up).</summary>
        public static void Tap(View v)
        {
            Act(() =>
            {
                long down = Android.OS.SystemClock.UptimeMillis();
                v.DispatchTouchEvent(Touch(v, MotionEventActions.Down, down));
                v.DispatchTouchEvent(Touch(v, MotionEventActions.Up, down));
            });
        }

        /// <summary>Taps the view found by id name or text; false if there is none on screen.</summary>
        public static bool Tap(string idOrText)
        {
            View v = Find(idOrText);
            if (v == null) return false;
            Tap(v);
            return true;
        }

        public static void LongClick(View v) { Act(() => v.PerformLongClick()); }

        /// <summary>Types into a text view: its text becomes the given text (watchers and events run).</summary>
        public static void EnterText(View v, string text)
        {
            Act(() =>
            {
                v.RequestFocus();
                PropertyInfo p = v.GetType().GetProperty("Text", typeof(string));
                if (p == null || !p.CanWrite) throw new InvalidOperationException(v + " takes no text");
                p.SetValue(v, text);
            });
        }

        /// <summary>A key press (down and up) to the focused view, else to the top window or activity.</summary>
        public static void Key(Keycode code)
        {
            Act(() =>
            {
                foreach (KeyEventActions a in new[] { KeyEventActions.Down, KeyEventActions.Up })
                {
                    var e = new KeyEvent(a, code);
                    object w = TopWindow;
                    var d = w as Dialog;
                    Activity top = Top;
                    View focus = d != null ? d.CurrentFocus : top != null ? top.CurrentFocus : null;
                    if (focus != null && focus.DispatchKeyEvent(e)) continue;
                    if (d != null) d.DispatchKeyEvent(e);
                    else if (top != null) top.DispatchKeyEvent(e);
                }
            });
        }

        /// <summary>Presses a button of the top alert dialog (DialogButtonType.Positive/Negative/Neutral).</summary>
        public static void PressDialogButton(DialogButtonType which)
        {
            AlertDialog d = Dialogs.OfType<AlertDialog>().LastOrDefault();
            if (d == null) throw new InvalidOperationException("No alert dialog is open");
            Act(() => d.Press(which));
        }

        /// <summary>Taps item i of the top alert dialog's list.</summary>
        public static void PressDialogItem(int index)
        {
            AlertDialog d = Dialogs.OfType<AlertDialog>().LastOrDefault();
            if (d == null) throw new InvalidOperationException("No alert dialog is open");
            Act(() => d.PressItem(index));
        }

        /// <summary>The top activity's options menu as the app built it (OnCreateOptionsMenu), or null.</summary>
        public static HostMenu OptionsMenu()
        {
            return Invoke(() => Top == null ? null : Top.OptionsMenu);
        }

        /// <summary>Presses a menu item (from OptionsMenu, an open context menu or a submenu).</summary>
        public static void PressMenuItem(HostMenuItem item) { Act(() => item.Menu.Perform(item)); }

        /// <summary>The screen as text: the top activity, its views (id name, type, text or state), open
        /// windows, and the toasts shown since the last call.</summary>
        public static string Describe()
        {
            string text = Invoke(() =>
            {
                var sb = new StringBuilder();
                Activity top = Top;
                sb.AppendLine("[" + (top == null ? "no activity" : top.GetType().Name + (top.Title != null ? " \"" + top.Title + "\"" : "")) + "]");
                if (top != null) DescribeView(sb, top.Window.DecorView, 0);
                foreach (object w in Windows)
                {
                    var ad = w as AlertDialog;
                    var dlg = w as Dialog;
                    sb.AppendLine("{" + w.GetType().Name + (dlg != null && dlg.TitleText != null ? " \"" + dlg.TitleText + "\"" : "") + "}");
                    if (ad != null)
                    {
                        if (ad.MessageText != null) sb.AppendLine("  message: " + ad.MessageText);
                        if (ad.ItemTexts != null)
                            for (int i = 0; i < ad.ItemTexts.Count; i++)
                                sb.AppendLine("  item " + i + (i == ad.CheckedItem ? " (*)" : "") + ": " + ad.ItemTexts[i]);
                        foreach (DialogButtonType b in new[] { DialogButtonType.Positive, DialogButtonType.Neutral, DialogButtonType.Negative })
                            if (ad.ButtonText((int)b) != null) sb.AppendLine("  button " + b.ToString().ToLowerInvariant() + ": " + ad.ButtonText((int)b));
                        if (ad.CustomView != null) DescribeView(sb, ad.CustomView, 1);
                    }
                    else if (w is HostMenu)
                    {
                        var m = (HostMenu)w;
                        foreach (HostMenuItem i in m.Items) if (i.IsVisible) sb.AppendLine("  menu: " + i.Title);
                    }
                    else
                    {
                        View c = WindowContent(w);
                        if (c != null) DescribeView(sb, c, 1);
                    }
                }
                return sb.ToString();
            });
            foreach (string t in TakeToasts()) text += "(toast) " + t + Environment.NewLine;
            return text;
        }

        static void DescribeView(StringBuilder sb, View v, int depth)
        {
            if (v.Visibility == ViewStates.Gone) return;
            string id = IdName(v);
            string t = TextOf(v);
            var parts = new List<string>();
            if (id != null) parts.Add("#" + id);
            if (t != null && t.Length > 0) parts.Add("\"" + t.Replace("\n", "\\n") + "\"");
            PropertyInfo ch = v.GetType().GetProperty("Checked", typeof(bool));
            if (ch != null && ch.CanRead) parts.Add((bool)ch.GetValue(v) ? "[x]" : "[ ]");
            if (!v.Enabled) parts.Add("(disabled)");
            if (v.Visibility == ViewStates.Invisible) parts.Add("(invisible)");
            bool leaf = !(v is ViewGroup) || ((ViewGroup)v).ChildCount == 0;
            if (parts.Count > 0 || leaf)
            {
                sb.Append(new string(' ', depth * 2)).Append(v.GetType().Name);
                foreach (string p in parts) sb.Append(' ').Append(p);
                sb.AppendLine();
                depth++;
            }
            var g = v as ViewGroup;
            if (g != null) foreach (View c in g.Children.ToList()) DescribeView(sb, c, depth);
        }
    }
}
