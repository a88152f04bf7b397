// Stand-in for the user's hands on the device: the host finds views, taps, types, presses keys, dialog
// buttons and menu items. Every action runs on the main looper and then waits until
// the looper is idle.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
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

        /// <summary>Presses a menu item (from OptionsMenu or an open submenu).</summary>
        public static void PressMenuItem(HostMenuItem item) { Act(() => item.Menu.Perform(item)); }
    }
}
