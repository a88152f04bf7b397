using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using MIRITIA.Components.UI;
using Xunit;
using Resource = MIRITIAComponents.Resource;
using Toast = MIRITIA.Components.UI.Toast;

namespace Zenith.Tests
{
    /// <summary>A screen as the app builds them on the library: app bar, a list, two edits, bottom bar.</summary>
    public class UIScreen : BaseActivity, ToolBar.IOnBarListener
    {
        public const int RC_NAME = 7;
        public readonly List<int> BarClicks = new List<int>();
        public readonly List<int> DoubleClicks = new List<int>();
        public readonly List<Tuple<int, Result>> Results = new List<Tuple<int, Result>>();
        public TextEdit NameEdit;
        public DistanceEdit HeightEdit;
        public ListView List;

        public UIScreen() : base() { }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            LinearLayout root = new LinearLayout(this) { Orientation = Orientation.Vertical };
            root.AddView(new AppBar(this) { Id = Resource.Id.appbar });
            NameEdit = new TextEdit(this);
            HeightEdit = new DistanceEdit(this);
            List = new ListView(this);
            root.AddView(NameEdit);
            root.AddView(HeightEdit);
            root.AddView(List);
            root.AddView(new BottomBar(this) { Id = Resource.Id.bottombar });
            SetContentView(root);

            AppBar.Title = "Stations";
            BottomBar.AddButton(BottomBarButton.Back);
            BottomBar.AddButton(BottomBarButton.Delete, "Delete");
            BottomBar.AddButton(BottomBarButton.OK);
            BottomBar.RegisterBarListener(this);
            BottomBar.OnBarItemDoubleClicked += (sender, position) => DoubleClicks.Add(position);
        }

        public void OnBarItemClicked(ToolBar sender, int position)
        {
            if (sender == BottomBar)
                BarClicks.Add(position);
        }

        public void AskWithKeyboard(string prompt, EditText edit)
        {
            BaseDlgKeyboardActivity.SetDlgKeyboard(prompt, edit);
            StartActivityForResult(new Intent(this, typeof(BaseDlgKeyboardActivity)), RC_NAME);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            Results.Add(Tuple.Create(requestCode, resultCode));
        }
    }

    // The UI library (004) driven through the stand-in's host as a user does.
    public class UITests : IDisposable
    {
        readonly string root;
        readonly UIScreen screen;

        public UITests()
        {
            root = Path.Combine(Path.GetTempPath(), "zenith-ui-" + Guid.NewGuid().ToString("N"));
            Host.DeviceRoot = root;
            Host.RegisterApp(typeof(BaseActivity).Assembly);
            screen = (UIScreen)Host.Launch(new Intent(Application.Context, typeof(UIScreen)));
        }

        public void Dispose()
        {
            // A failed test may leave a dialog or the keyboard open (BaseDlgKeyboardActivity.Active);
            // the tests after it expect neither.
            foreach (Dialog d in Host.Dialogs)
                Host.Invoke(() => d.Dismiss());
            BaseDlgKeyboardActivity keyboard = Host.Top as BaseDlgKeyboardActivity;
            if (keyboard != null)
                Host.Invoke(() => keyboard.Finish());
            Host.WaitIdle();
            try { Directory.Delete(root, true); } catch { }
        }

        static View Button(ToolBar bar, int position) { return Host.Invoke(() => bar.GetButtonView(position)); }

        static TextView TextIn(View root, string text)
        {
            return Host.Walk(root).OfType<TextView>().FirstOrDefault(t => t.Text == text);
        }

        // ---- a BaseActivity screen with app bar and bottom bar ----

        [Fact]
        public void BottomBarButtonsReportTheirPositionAndBackActsAsTheBackButton()
        {
            Assert.Equal("Stations", Host.Invoke(() => screen.AppBar.Title));
            Host.Tap(Button(screen.BottomBar, 1));
            Assert.Equal(new[] { 1 }, screen.BarClicks);
            Assert.Equal("Delete", Host.TextOf(Button(screen.BottomBar, 1)));

            // The hardware back key presses the bar's Back button (position 0) instead of closing.
            Host.Key(Keycode.Back);
            Assert.Equal(new[] { 1, 0 }, screen.BarClicks);
            Assert.Same(screen, Host.Top);
        }

        [Fact]
        public void ASecondTapWithinHalfASecondIsADoubleClickNotAClick()
        {
            Host.Tap(Button(screen.BottomBar, 2));
            Host.Run(100);
            Host.Tap(Button(screen.BottomBar, 2));
            Assert.Equal(new[] { 2 }, screen.BarClicks);
            Assert.Equal(new[] { 2 }, screen.DoubleClicks);
        }

        // ---- keyboard dialogs ----

        static EditText KeyboardEdit(out BaseDlgKeyboardActivity keyboard)
        {
            keyboard = Assert.IsType<BaseDlgKeyboardActivity>(Host.Top);
            BaseDlgKeyboardActivity k = keyboard;
            return Host.Invoke(() => (EditText)k.FindViewById<LinearLayout>(Resource.Id.panelEdit).GetChildAt(0));
        }

        [Fact]
        public void KeyboardDialogGivesTheTypedTextToTheCaller()
        {
            screen.NameEdit.Text = "PT1";
            Host.Invoke(() => screen.AskWithKeyboard("Name", screen.NameEdit));
            Host.WaitIdle();
            BaseDlgKeyboardActivity keyboard;
            EditText edit = KeyboardEdit(out keyboard);
            Assert.Equal("PT1", edit.Text);
            Assert.Equal("Name", Host.Invoke(() => keyboard.AppBar.Title));

            Host.EnterText(edit, "Base 7");
            Host.Tap(Button(keyboard.BottomBar, 3));   // OK

            Assert.Same(screen, Host.Top);
            Assert.Equal(Tuple.Create(UIScreen.RC_NAME, Result.Ok), screen.Results.Last());
            Assert.Equal("Base 7", screen.NameEdit.Text);
        }

        [Fact]
        public void KeyboardDialogForADistanceSetsTheValueAndUndoAndBackKeepTheOldOne()
        {
            Host.Invoke(() => screen.HeightEdit.Value = 1.5);
            Host.Invoke(() => screen.AskWithKeyboard("Height", screen.HeightEdit));
            Host.WaitIdle();
            BaseDlgKeyboardActivity keyboard;
            EditText edit = KeyboardEdit(out keyboard);
            Assert.IsType<DistanceEdit>(edit);

            Host.EnterText(edit, "2.25");
            Host.Tap(Button(keyboard.BottomBar, 2));   // Undo puts the owner's text back
            Assert.Equal("1.500m", edit.Text);
            Host.EnterText(edit, "2.25");
            Host.Run(600);                              // a bar tap within 500 ms of the last is a double tap
            Host.Tap(Button(keyboard.BottomBar, 3));   // OK
            Assert.Equal(2.25, screen.HeightEdit.Value, 9);
            Assert.Equal(Result.Ok, screen.Results.Last().Item2);

            // Back leaves without touching the value.
            Host.Invoke(() => screen.AskWithKeyboard("Height", screen.HeightEdit));
            Host.WaitIdle();
            edit = KeyboardEdit(out keyboard);
            Host.EnterText(edit, "9");
            Host.Tap(Button(keyboard.BottomBar, 0));
            Assert.Equal(Result.Canceled, screen.Results.Last().Item2);
            Assert.Equal(2.25, screen.HeightEdit.Value, 9);

            // The units button cycles cm, if, in, yd: the text stays the number plus one unit, which OK reads.
            Host.Invoke(() => screen.AskWithKeyboard("Height", screen.HeightEdit));
            Host.WaitIdle();
            edit = KeyboardEdit(out keyboard);
            View units = Host.Walk(keyboard.FindViewById<LinearLayout>(Resource.Id.panelEdit)).OfType<IconButton>().Single();
            for (int i = 0; i < 4; i++)
            {
                Host.Tap(units);
                Assert.Equal("2.250" + Host.TextOf(units), edit.Text);
            }
            var metres = new Dictionary<string, double> { { "cm", 0.01 }, { "if", 0.3048 }, { "in", 0.0254 }, { "yd", 0.9144 } };
            double expected = 2.25 * metres[Host.TextOf(units)];
            Host.Tap(Button(keyboard.BottomBar, 3));   // OK
            Assert.Equal(expected, screen.HeightEdit.Value, 0.001);   // the owner keeps millimetres
            Assert.False(BaseDlgKeyboardActivity.Active);
        }

        [Fact]
        public void KeyboardDialogWithAnEmptyDistanceGivesZero()
        {
            Host.Invoke(() => screen.HeightEdit.Value = 3);
            Host.Invoke(() => screen.AskWithKeyboard("Height", screen.HeightEdit));
            Host.WaitIdle();
            BaseDlgKeyboardActivity keyboard;
            EditText edit = KeyboardEdit(out keyboard);
            Host.EnterText(edit, "");
            Host.Tap(Button(keyboard.BottomBar, 3));
            Assert.Equal(Result.Ok, screen.Results.Last().Item2);
            Assert.Equal(0.0, screen.HeightEdit.Value, 9);
        }
        [Fact]
        public void KeyboardDialogEditHandlesTheBackKeyItsDialogTakes()
        {
            Host.Invoke(() => screen.AskWithKeyboard("Name", screen.NameEdit));
            Host.WaitIdle();
            BaseDlgKeyboardActivity keyboard;
            TextEdit edit = Assert.IsType<TextEdit>(KeyboardEdit(out keyboard));
            Assert.True(Host.Invoke(() => edit.OnKeyPreIme(Keycode.Back, new KeyEvent(KeyEventActions.Up, Keycode.Back))));
            Host.WaitIdle();
            Assert.Same(screen, Host.Top);
            Assert.Equal(Result.Canceled, screen.Results.Last().Item2);
        }

        // ---- messages ----

        static Android.App.AlertDialog TopDialog() { return Host.Dialogs.OfType<Android.App.AlertDialog>().LastOrDefault(); }

        [Fact]
        public void WarningYesNoShowsItsTextAndReportsThePressedButton()
        {
            var pressed = new List<Tuple<Messages.DialogButton, int>>();
            Host.Invoke(() => Messages.MessageWarningYesNo(screen, "Delete", "Delete 3 points?", (c, b, id) => pressed.Add(Tuple.Create(b, id)), 12));
            Host.WaitIdle();
            Android.App.AlertDialog d = TopDialog();
            Assert.Equal("Delete", d.TitleText);
            Assert.Equal("Delete 3 points?", Host.Invoke(() => d.FindViewById<TextView>(Android.Resource.Id.Message).Text));
            Assert.Equal("Yes", Host.TextOf(d.GetButton((int)DialogButtonType.Positive)));
            Assert.Equal("No", Host.TextOf(d.GetButton((int)DialogButtonType.Negative)));

            Host.Tap(d.GetButton((int)DialogButtonType.Negative));
            Assert.Equal(new[] { Tuple.Create(Messages.DialogButton.No, 12) }, pressed);
            Assert.Empty(Host.Dialogs);

            Host.Invoke(() => Messages.MessageWarningYesNo(screen, "Delete", "Delete 3 points?", (c, b, id) => pressed.Add(Tuple.Create(b, id)), 13));
            Host.WaitIdle();
            Host.PressDialogButton(DialogButtonType.Positive);
            Assert.Equal(Tuple.Create(Messages.DialogButton.Yes, 13), pressed.Last());
        }

        [Fact]
        public void InformationWarningAndErrorMessagesCloseWithTheirOneButton()
        {
            var pressed = new List<Messages.DialogButton>();
            Host.Invoke(() => Messages.MessageInformationOK(screen, "Survey", "Survey saved", (c, b, id) => pressed.Add(b)));
            Host.WaitIdle();
            Assert.Equal("Survey saved", TopDialog().MessageText);
            Host.PressDialogButton(DialogButtonType.Neutral);
            Host.Invoke(() => Messages.MessageWarningOK(screen, "Receiver", "No fix", (c, b, id) => pressed.Add(b)));
            Host.WaitIdle();
            Host.PressDialogButton(DialogButtonType.Neutral);
            Assert.Equal(new[] { Messages.DialogButton.Ok, Messages.DialogButton.Ok }, pressed);

            Host.Invoke(() => Messages.MessageError(screen, "Port busy"));
            Host.WaitIdle();
            Android.App.AlertDialog error = TopDialog();
            Assert.Equal("Error", error.TitleText);
            Assert.Equal("Port busy", error.MessageText);
            Host.PressDialogButton(DialogButtonType.Neutral);
            Assert.Empty(Host.Dialogs);
        }

        [Fact]
        public void ListPromptWithYesAndNoShowsYesAndNoButtons()
        {
            var pressed = new List<Tuple<Messages.DialogButton, int>>();
            Host.Invoke(() => Messages.MessagePrompt_List(screen, Messages.DialogButton.Yes | Messages.DialogButton.No, "Port", new[] { "Bluetooth", "Serial" }, 1, (b, i) => pressed.Add(Tuple.Create(b, i))));
            Host.WaitIdle();
            Android.App.AlertDialog d = TopDialog();
            Assert.Equal("Yes", Host.TextOf(d.GetButton((int)DialogButtonType.Positive)));
            Assert.Equal("No", Host.TextOf(d.GetButton((int)DialogButtonType.Negative)));
            Host.PressDialogButton(DialogButtonType.Positive);
            Assert.Equal(new[] { Tuple.Create(Messages.DialogButton.Ok, 1) }, pressed);
        }

        // ---- panels inflated from layout XML ----

        const string PanelsXml =
            "<LinearLayout xmlns:android=\"http://schemas.android.com/apk/res/android\" xmlns:app=\"http://schemas.android.com/apk/res-auto\" android:orientation=\"vertical\">" +
            "<MIRITIA.Components.UI.PanelTextInput android:id=\"@+id/lbTitle\" app:caption=\"Point name\" />" +
            "<MIRITIA.Components.UI.PanelDistanceInput app:caption=\"Antenna height\" app:layouttype=\"1\" />" +
            "<MIRITIA.Components.UI.PanelComboInput app:caption=\"Protocol\" />" +
            "<MIRITIA.Components.UI.PanelSwitchInput app:caption=\"Use FEC\" app:showcaption=\"false\" />" +
            "</LinearLayout>";

        [Fact]
        public void PanelsFromLayoutXmlTakeTheirCaptionAndKeepTheirValue()
        {
            LinearLayout panels = Host.Invoke(() => (LinearLayout)LayoutInflater.From(screen).Inflate(XmlReader.Create(new StringReader(PanelsXml)), null));
            PanelTextInput text = (PanelTextInput)panels.GetChildAt(0);
            PanelDistanceInput distance = (PanelDistanceInput)panels.GetChildAt(1);
            PanelComboInput combo = (PanelComboInput)panels.GetChildAt(2);
            PanelSwitchInput sw = (PanelSwitchInput)panels.GetChildAt(3);

            Assert.Equal("Point name", text.Caption);
            Assert.Equal("Point name", text.FindViewById<TextView>(Resource.Id.lbCaption).Text);
            Assert.Equal("Antenna height", distance.Caption);
            Assert.NotNull(distance.FindViewById<LinearLayout>(Resource.Id.root));
            Assert.Equal(ViewStates.Gone, sw.FindViewById<TextView>(Resource.Id.lbCaption).Visibility);

            Host.Invoke(() =>
            {
                text.EditComponent.Text = "PT 4";
                distance.EditComponent.Value = 1.75;
                combo.ComboComponent.SetSpinner(combo.Caption, new[] { "CMR", "RTCM3" }, 1);
                sw.SwitchComponent.Checked = true;
            });
            Assert.Equal("PT 4", text.EditComponent.Text);
            Assert.Equal(1.75, distance.EditComponent.Value, 9);
            Assert.Equal("RTCM3", combo.ComboComponent.Text);
            Assert.True(sw.SwitchComponent.Checked);
        }

        [Fact]
        public void SwitchTogglesOnATapButNotOnACancelledTouch()
        {
            SwitchButton sw = Host.Invoke(() => new SwitchButton(screen));
            int changes = 0;
            sw.OnChangedValue += (sender, e) => changes++;

            // A touch taken away (e.g. by a scrolling parent) ends in Cancel, not Up.
            Host.Invoke(() =>
            {
                long down = SystemClock.UptimeMillis();
                sw.DispatchTouchEvent(MotionEvent.Obtain(down, down, MotionEventActions.Down, 1, 1, 0));
                sw.DispatchTouchEvent(MotionEvent.Obtain(down, down, MotionEventActions.Cancel, 1, 1, 0));
            });
            Assert.False(sw.Checked);
            Assert.Equal(0, changes);

            Host.Tap(sw);
            Assert.True(sw.Checked);
            Assert.Equal(1, changes);
        }

        [Fact]
        public void ComboInputOpensOneListOnATapBesideItsIconInComboModeAndNoneInActionMode()
        {
            ComboInput combo = Host.Invoke(() =>
            {
                var c = new ComboInput(screen);
                c.ComboInputMode = ComboInputMode.Combo;
                c.SetSpinner("Protocol", new[] { "CMR", "RTCM3" }, 0);
                c.Layout(0, 0, 400, 60);   // laid out as on screen: its centre is left of the icon
                return c;
            });
            Host.Tap(combo);
            Assert.Single(Host.Dialogs);
            Host.PressDialogButton(DialogButtonType.Negative);
            Assert.Empty(Host.Dialogs);

            Host.Invoke(() => combo.ComboInputMode = ComboInputMode.Action);
            Host.Tap(combo);
            Assert.Empty(Host.Dialogs);
        }

        // ---- lists, popup menu, menu dialog ----

        [Fact]
        public void ListAdapterReportsItemClicksAndCollectsTheCheckedItemsInMultiDelete()
        {
            ArrayList items = new ArrayList { new Java.Lang.String("Base"), new Java.Lang.String("Rover"), new Java.Lang.String("Radio") };
            var clicked = new List<int>();
            var states = new List<AdvanceListViewAdapter.AdapterState>();
            AdvanceListViewAdapter adapter = Host.Invoke(() =>
            {
                // The provider row holds the check box (chDelete) the multi modes show.
                var a = new AdvanceListViewAdapter(screen, screen, screen.List, items, Zenith_Manager_Android.Resource.Layout.list_item_provider);
                a.OnItemClick += (sender, e) => clicked.Add(e.Position);
                a.OnStateChange += state => states.Add(state);
                screen.List.Adapter = a;
                return a;
            });
            Assert.Equal(3, screen.List.ChildCount);

            Host.Tap(screen.List.GetChildAt(1));
            Assert.Equal(new[] { 1 }, clicked);

            Host.Invoke(() => adapter.SetMultiDeleteMode());
            Host.Tap(screen.List.GetChildAt(0));
            Host.Tap(screen.List.GetChildAt(2));
            Host.Tap(screen.List.GetChildAt(0));
            Host.Tap(screen.List.GetChildAt(0));
            Assert.Equal(new[] { 1 }, clicked);
            Assert.Equal(AdvanceListViewAdapter.AdapterState.MultiDelete, adapter.State);
            Assert.Equal(new object[] { items[0], items[2] }, adapter.CheckedItems.ToArray());

            // Ticking a row's own check box counts as well.
            Host.Tap(screen.List.GetChildAt(1).FindViewById<CheckBox>(Resource.Id.chDelete));
            Assert.Equal(new object[] { items[0], items[1], items[2] }, adapter.CheckedItems.ToArray());
            Assert.True(screen.List.GetChildAt(1).FindViewById<CheckBox>(Resource.Id.chDelete).Checked);

            Host.Invoke(() => adapter.ClearSelection());
            Assert.Empty(adapter.CheckedItems);
            Assert.Equal(AdvanceListViewAdapter.AdapterState.Normal, states.Last());
        }

        [Fact]
        public void ListAdapterWithDeleteWithSwipeShowsTheDeleteButtonOfTheSwipedRow()
        {
            ArrayList items = new ArrayList { new Java.Lang.String("Base"), new Java.Lang.String("Rover") };
            var deletes = new List<object>();
            AdvanceListViewAdapter adapter = Host.Invoke(() =>
            {
                var a = new AdvanceListViewAdapter(screen, screen, screen.List, items, Zenith_Manager_Android.Resource.Layout.list_item_provider);
                a.OnDeleteButtonClick += (sender, e) => deletes.Add(sender);
                screen.List.Adapter = a;
                a.DeleteWithSwipe = true;
                // Rows 60 px high that take no touch themselves, so a drag on them reaches the list.
                for (int i = 0; i < 2; i++)
                {
                    screen.List.GetChildAt(i).Layout(0, 60 * i, 400, 60 * (i + 1));
                    screen.List.GetChildAt(i).Enabled = false;
                }
                return a;
            });

            // A quick drag right to left along row 1.
            Host.Invoke(() =>
            {
                long t = SystemClock.UptimeMillis();
                screen.List.DispatchTouchEvent(MotionEvent.Obtain(t, t, MotionEventActions.Down, 300, 90, 0));
                screen.List.DispatchTouchEvent(MotionEvent.Obtain(t, t + 50, MotionEventActions.Move, 200, 90, 0));
                screen.List.DispatchTouchEvent(MotionEvent.Obtain(t, t + 100, MotionEventActions.Up, 100, 90, 0));
            });
            Host.WaitIdle();
            Assert.Equal(AdvanceListViewAdapter.AdapterState.Delete, adapter.State);
            Button delete = screen.List.GetChildAt(1).FindViewById<Button>(Resource.Id.btnDelete);
            Assert.Equal(ViewStates.Visible, delete.Visibility);
            Assert.Equal(ViewStates.Gone, screen.List.GetChildAt(0).FindViewById<Button>(Resource.Id.btnDelete).Visibility);
            Host.Tap(delete);
            Assert.Equal(new object[] { delete }, deletes);
        }

        class MenuListener : Java.Lang.Object, PopupWindows.IActionItemClickListener, PopupWindows.IPopupDismissListener
        {
            public readonly List<Tuple<int, int>> Clicks = new List<Tuple<int, int>>();
            public int Dismissed;
            public void OnPopUpMenuItemClick(PopupWindows source, int pos, int actionId) { Clicks.Add(Tuple.Create(pos, actionId)); }
            public void OnPopupDismiss() { Dismissed++; }
        }

        [Fact]
        public void PopupMenuItemClickReachesTheListenerAndClosesTheMenu()
        {
            var listener = new MenuListener();
            PopupMenu menu = Host.Invoke(() =>
            {
                var m = new PopupMenu(screen);
                m.AddPopupItem(new PopupItem(21, "Edit"));
                m.AddPopupItem(new PopupItem(22, "Delete"));
                m.SetOnActionItemClickListener(listener);
                m.SetOnDismissListener(listener);
                m.Show(screen.NameEdit);
                return m;
            });
            Assert.Single(Host.Windows);
            TextView title = TextIn(Host.WindowContent(Host.Windows[0]), "Delete");
            Host.Tap((View)title.Parent);   // the item row takes the tap
            Assert.Equal(new[] { Tuple.Create(1, 22) }, listener.Clicks);
            Assert.Empty(Host.Windows);
            // Closed by an item: the dismiss listener is not told.
            Assert.Equal(0, listener.Dismissed);

            Host.Invoke(() => menu.Show(screen.NameEdit));
            Host.Back();
            Assert.Empty(Host.Windows);
            Assert.Equal(1, listener.Dismissed);
        }

        [Fact]
        public void MenuListDialogGivesTheTagOfTheChosenItem()
        {
            var chosen = new List<int>();
            var items = new List<QuickAction> { new QuickAction("Bluetooth", 40), new QuickAction("Serial", 41), new QuickAction("USB", 42) };
            Host.Invoke(() => Dialogs.DialogMenuList(screen, "Port", items, false, false, i => chosen.Add(i)));
            Host.WaitIdle();
            Android.App.AlertDialog d = TopDialog();
            Assert.Equal(new[] { "Bluetooth", "Serial", "USB" }, d.ItemTexts);
            Host.PressDialogItem(1);
            Assert.Equal(new[] { 41 }, chosen);
            Assert.Empty(Host.Dialogs);
        }

        // ---- toast ----

        [Fact]
        public void ToastTextReachesTheHost()
        {
            Host.TakeToasts();
            Host.Invoke(() => Toast.MakeText(screen, "Profile saved", ToastLength.Short).Show());
            Assert.Equal(new[] { "Profile saved" }, Host.TakeToasts());
        }
    }
}
