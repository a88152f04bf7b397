/*
 * Lists the saved receivers and lets the user pick one, edit or delete entries, add entries from a
 * device scan, or take one straight from a QR code. InstrumentsProfiles loads the list into the
 * devices ArrayList, and the adapter reads that same list, so additions and removals on devices
 * appear once the adapter is notified. Edits, additions and deletions set the changed flag, and
 * SaveIfChanged writes the list back before the activity finishes. A pick leaves through the
 * static selectedDevices list, which the caller reads through SelectedDevice after an Ok result.
 * The edit and scan screens report back through OnActivityResult with request codes 1 and 2.
 */
using System;
using System.Collections;
using App.Gps.Settings;
using Zenith_Manager_Android.Instruments;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using MIRITIA.BarCode;
using MIRITIA.Components.UI;
using MIRITIA.Core;
using Zenith_Manager_Android.Utils;
using PopupMenu = MIRITIA.Components.UI.PopupMenu;

namespace Zenith_Manager_Android.Activities
{
    [Activity(Label = "BTManager")]
    public class BTManagerActivity : BaseActivity, ToolBar.IOnBarListener, PopupWindows.IActionItemClickListener, PopupWindows.IPopupDismissListener
    {
        /// <summary>
        /// Its Tag holds the row position set by ShowContextMenu. OnPopUpMenuItemClick and
        /// OnDeleteConfirm both read it back, so it must be set before either of them runs.
        /// </summary>
        internal PopupMenu contextMenu;

        private ListView listView;

        private DeviceListAdapter deviceListAdapter;

        /// <summary>
        /// This is the same list instance that the adapter shows, and InstrumentsProfiles both
        /// fills it and saves it.
        /// </summary>
        private ArrayList devices;

        /// <summary>
        /// Set by edits, additions and deletions, and cleared only by SaveIfChanged.
        /// </summary>
        private bool changed;

        /// <summary>
        /// Read from the starting intent and only passed on to the scan screen.
        /// </summary>
        private bool useBTLRSlot;

        /// <summary>
        /// Static so the caller can still read the pick after this activity finishes. OnCreate
        /// replaces it with a new empty list each time, so an earlier pick is gone once the screen
        /// opens again.
        /// </summary>
        private static ArrayList selectedDevices;

        public const string PARAM_BTMANAGER_CHANGED = "_changed";

        public const string PARAM_USE_BTLRSLOT = "_useBTLRSlot";

        private const short BUTTON_BACK = 0;

        private const short BUTTON_SCAN_QRCODE = 1;

        private const short BUTTON_ADD = 2;

        private const short REQUEST_EDIT_DEVICE = 1;

        private const short REQUEST_SCAN_DEVICES = 2;

        private const short MENU_EDIT = 1;

        private const short MENU_DELETE = 2;

        public BTManagerActivity()
            : base(AppBarOptions.InViewScroll | AppBarOptions.ShowBottomBar)
        {

        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.BTManagerLayout);
            useBTLRSlot = Intent.GetBooleanExtra(ResourceStrings.ReadPrefixedString(45513), false);
            AppBar.Title = ResourceStrings.ReadPrefixedString(45538);
            AppBar.SetAppIcon(0);
            BottomBar.AddButton(BottomBarButton.BackTransparent);
            // Bar positions follow the add order: back is 0, the QR scan 1, and the Save-styled
            // button 2, which OnBarItemClicked maps to a device scan.
            BottomBar.AddButtonWithImage(Resource.Drawable.bt_success, ResourceStrings.ReadPrefixedString(45573), ViewStates.Visible, 1);
            BottomBar.AddButton(BottomBarButton.Save, ResourceStrings.ReadPrefixedString(38672));
            BottomBar.RegisterBarListener(this);
            listView = FindViewById<ListView>(Resource.Id.lv_main);
            devices = new ArrayList();
            selectedDevices = new ArrayList();
            InstrumentsProfiles.LoadBTDevicesList(devices);
            deviceListAdapter = new DeviceListAdapter(this, this, listView, devices, Resource.Layout.InstrumentListItemLayout)
            {
                DeleteWithSwipe = false,
                MultiDelete = true
            };
            deviceListAdapter.OnContextButtonClick += new AdvanceListViewAdapter.EventHandler_ContextButtonClick(Adapter_ContextButtonClick);
            listView.Adapter = deviceListAdapter;
            listView.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(ListView_ItemClick);
            contextMenu = new PopupMenu(this, PopupMenu.PopupAnchor.Right);
            // The ids 1 and 2 are the actionId values that OnPopUpMenuItemClick tests for, edit
            // and delete.
            contextMenu.AddPopupItem(new PopupItem(1, ResourceStrings.ReadPrefixedString(39233), Resources.GetDrawable(Resource.Drawable.popup_edit)));
            contextMenu.AddPopupItem(new PopupItem(2, ResourceStrings.ReadPrefixedString(39180), Resources.GetDrawable(Resource.Drawable.popup_delete)));
            contextMenu.SetOnActionItemClickListener(this);
            contextMenu.SetOnDismissListener(this);
            // With nothing saved, the scan screen opens at once; if it returns nothing,
            // OnActivityResult closes this screen too.
            if (devices.Count == 0)
            {
                StartDeviceScan();
            }
        }

        public void OnBarItemClicked(ToolBar sender, int position)
        {
            if (sender != BottomBar)
            {
                return;
            }
            switch (position)
            {
                case 0:
                    {
                        Intent intent2 = new Intent();
                        // The flag is copied into the result before SaveIfChanged clears it, so
                        // the caller still learns that a save happened; with these two lines
                        // swapped the extra would always be false.
                        intent2.PutExtra(ResourceStrings.ReadPrefixedString(45588), changed);
                        SaveIfChanged();
                        SetResult(Result.Canceled, intent2);
                        Finish();
                        break;
                    }
                case 1:
                    // The result arrives later in OnBarCodeScanned, and this activity stays open
                    // until then.
                    BarCodeReader.Scan(MainActivity.AppActivity.Application, OnBarCodeScanned);
                    break;
                case 2:
                    StartDeviceScan();
                    break;
            }
        }

        private void OnBarCodeScanned(string code)
        {
            // BTAddressFromQRCode returns the value that goes into
            // c4c11b233a6b8db0c6ac4d8b0099b8046 and hands back, through its out parameter, the
            // text used for cc8b536d14001854a910605c485b0d1af.
            code = GNSSUtils.BTAddressFromQRCode(code, out string text);
            BTDevice device = new BTDevice
            {
                c4c11b233a6b8db0c6ac4d8b0099b8046 = code,
                cc8b536d14001854a910605c485b0d1af = text,
                cfb0e408482e3d2c140f0dc716b694744 = true
            };
            // A QR-scanned receiver is returned to the caller but is not added to the saved list.
            // Pending edits are saved before leaving.
            _ = selectedDevices.Add(device);
            SaveIfChanged();
            SetResult(Result.Ok);
            Finish();
        }

        private void SaveIfChanged()
        {
            // The flag is reset before saving, so a second call saves nothing until another change
            // sets it again.
            if (changed)
            {
                changed = false;
                InstrumentsProfiles.SaveBTDevicesList(devices);
            }
        }

        private void StartDeviceScan()
        {
            Intent intent = new Intent(this, typeof(BTDeviceScanActivity));
            _ = intent.PutExtra(ResourceStrings.ReadPrefixedString(45513), useBTLRSlot);
            // Request code 2 routes the reply to the scan branch of OnActivityResult.
            StartActivityForResult(intent, 2);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            switch (requestCode)
            {
                case 1:
                    if (resultCode == Result.Ok)
                    {
                        // The flag is set as soon as the editor returns Ok, even when the index
                        // turns out to be out of range and no entry is updated.
                        changed = true;
                        int intExtra = data.GetIntExtra(ResourceStrings.ReadPrefixedString(5004), -1);
                        string stringExtra = data.GetStringExtra(ResourceStrings.ReadPrefixedString(45605));
                        string stringExtra2 = data.GetStringExtra(ResourceStrings.ReadPrefixedString(45616));
                        // The index must lie within the adapter's range: for example, the -1
                        // default, or an index of 5 with four entries, updates nothing.
                        if (intExtra >= 0 && intExtra < deviceListAdapter.Count && (deviceListAdapter[intExtra] is BTDevice device))
                        {
                            device.cc8b536d14001854a910605c485b0d1af = stringExtra;
                            device.ce575dcd0929c4e4bcf346ed80225dd4f = stringExtra2;
                        }
                    }
                    // The selection is cleared for every reply from the editor, including cancel.
                    deviceListAdapter.ClearSelection();
                    // This opens the confirmation dialog, but the entry that OnDeleteConfirm
                    // removes is the one at contextMenu.Tag, which ShowContextMenu set when the
                    // row's menu was opened before Edit was chosen.
                    if (resultCode == Result.FirstUser)
                        DeleteDevice(data.GetIntExtra(ResourceStrings.ReadPrefixedString(5004), -1));
                    break;
                case 2:
                    // The scan screen's static SelectedDevice list supplies the picks, and an
                    // empty list adds nothing.
                    if (resultCode == Result.Ok && BTDeviceScanActivity.SelectedDevice.Count > 0)
                    {
                        AddDevices(BTDeviceScanActivity.SelectedDevice);
                    }
                    // This also covers a cancelled first scan. An empty list is never kept open,
                    // and pending changes are saved before closing.
                    if (devices.Count == 0)
                    {
                        SaveIfChanged();
                        SetResult(Result.Canceled);
                        Finish();
                    }
                    break;
            }
        }

        private void Adapter_ContextButtonClick(object sender, EventArgs e)
        {
            // The context button sits inside the row, so its parent is the row view that
            // GetPositionForView can place.
            Android.Views.View view = ((View)sender).Parent as View;
            int positionForView = listView.GetPositionForView(view);
            deviceListAdapter.ClearSelection();
            ((AdvanceListViewAdapter)deviceListAdapter).SetSelectedItem(positionForView, true);
            ShowContextMenu(sender, positionForView);
        }

        private void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            deviceListAdapter.ClearSelection();
            deviceListAdapter.SetSelectedItem(e.Position, true);
            selectedDevices.Clear();
            // SetSelectedItem keeps only one entry, so the loop stops at the clicked row: a click
            // on row 3 leaves just {3: true}, and devices[3] is the single item handed back.
            for (int i = 0; i < listView.Adapter.Count; i++)
            {
                if (listView.Adapter is DeviceListAdapter adapter && adapter.GetSelectedItems().Get(i))
                {
                    _ = selectedDevices.Add(adapter[i]);
                    // The save sits inside the match, so it runs at most once and only when a
                    // selected row is found.
                    SaveIfChanged();
                    break;
                }
            }
            SetResult(Result.Ok);
            Finish();
        }

        /// <summary>
        /// Meant to be read after this activity returns Ok; it holds at most one device, taken
        /// either from a row click or from a QR scan.
        /// </summary>
        public static ArrayList SelectedDevice => selectedDevices;

        /// <summary>
        /// A linear scan through the adapter using string ==, which compares ordinally and is
        /// case-sensitive, so two values that differ only in letter case count as different.
        /// </summary>
        private bool ContainsDevice(string address)
        {
            bool result = false;
            for (int i = 0; i < deviceListAdapter.Count; i++)
            {
                BTDevice device = deviceListAdapter[i];
                if (device.c4c11b233a6b8db0c6ac4d8b0099b8046 == address)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// The adapter reads the same devices list, so ContainsDevice sees entries added earlier in
        /// this loop: if newDevices holds the same value twice, only the first copy is added.
        /// </summary>
        private void AddDevices(ArrayList newDevices)
        {
            bool flag = false;
            for (int i = 0; i < newDevices.Count; i++)
            {
                BTDevice device = (BTDevice)newDevices[i];
                if (!ContainsDevice(device.c4c11b233a6b8db0c6ac4d8b0099b8046))
                {
                    flag = true;
                    _ = devices.Add(device);
                }
            }
            // The changed flag is set only when at least one entry was new.
            if (flag)
            {
                changed = true;
            }
            deviceListAdapter.ClearSelection();
            // Scrolls to the last entry, where new ones were appended.
            ListViewUtils.EnsureVisible(listView, devices.Count - 1);
        }

        private void EditDevice(int position)
        {
            // Only in-range positions that hold a BTDevice open the editor, because the indexer
            // returns null for any other item.
            if (position >= 0 && position < deviceListAdapter.Count && deviceListAdapter[position] != null)
            {
                Intent intent = new Intent(this, typeof(BTDeviceActivity));
                // The position goes to the editor and comes back as its index extra, which is how
                // OnActivityResult finds the entry to update.
                _ = intent.PutExtra(ResourceStrings.ReadPrefixedString(5004), position);
                _ = intent.PutExtra(ResourceStrings.ReadPrefixedString(45605), deviceListAdapter[position].cc8b536d14001854a910605c485b0d1af);
                _ = intent.PutExtra(ResourceStrings.ReadPrefixedString(45616), deviceListAdapter[position].ce575dcd0929c4e4bcf346ed80225dd4f);
                StartActivityForResult(intent, 1);
            }
        }

        private void DeleteDevice(int position)
        {
            if (position >= 0 && position < deviceListAdapter.Count)
            {
                BTDevice device = deviceListAdapter[position];
                // The message is built from resource strings around the entry's
                // cc8b536d14001854a910605c485b0d1af value, and the answer arrives in
                // OnDeleteConfirm.
                Messages.MessageWarningYesNo(this, ResourceStrings.ReadPrefixedString(45538), string.Concat(ResourceStrings.ReadPrefixedString(45625), Common.CRCR, ResourceStrings.ReadPrefixedString(13677), device.cc8b536d14001854a910605c485b0d1af, ResourceStrings.ReadPrefixedString(39500)), new Messages.MessageButtonClick(OnDeleteConfirm));
            }
        }

        private void OnDeleteConfirm(Context context, Messages.DialogButton button, int id = -1)
        {
            if (button == Messages.DialogButton.Yes)
            {
                changed = true;
                // The position comes from the menu's Tag, not from the argument passed to
                // DeleteDevice.
                int position = (int)contextMenu.Tag;
                BTDevice o = deviceListAdapter[position];
                // Remove deletes the first element equal to this object, and the adapter is then
                // told to redraw.
                devices.Remove(o);
                deviceListAdapter.NotifyDataSetChanged();
                // Scrolls back to where the removed row used to be.
                ListViewUtils.EnsureVisible(listView, position);
            }
            else
            {
                // On any answer other than Yes the entry stays, and only the highlight is dropped.
                deviceListAdapter.ClearSelection();
            }
        }

        private void ShowContextMenu(object sender, int position)
        {
            // The position is stored before the menu is shown, so that the menu callbacks can read
            // it.
            contextMenu.Tag = position;
            contextMenu.Show((View)sender);
        }

        public void OnPopUpMenuItemClick(PopupWindows source, int pos, int actionId)
        {
            // actionId matches the ids given to AddPopupItem in OnCreate: 1 edits, 2 deletes, and
            // any other value is ignored.
            if (actionId != 1)
            {
                if (actionId != 2)
                {
                    return;
                }
                int position = (int)contextMenu.Tag;
                DeleteDevice(position);
            }
            else
            {
                int position = (int)contextMenu.Tag;
                EditDevice(position);
            }
        }

        public void OnPopupDismiss()
        {
            // Removes the row highlight whenever the menu closes.
            deviceListAdapter.ClearSelection();
        }

        /// <summary>
        /// An adapter over the devices list with its own single-entry selection map, which GetView
        /// uses for the row background and ListView_ItemClick reads to find the pick.
        /// </summary>
        private class DeviceListAdapter : AdvanceListViewAdapter
        {
            private Activity activity;

            private ArrayList items;

            private SparseBooleanArray selectedItems;

            public DeviceListAdapter(Activity activity, Context context, ListView listView, ArrayList items, int layoutId)
                : base(activity, context, listView, items, layoutId, Resource.Drawable.LayoutBorder3D)
            {
                this.activity = activity;
                this.items = items;
                selectedItems = new SparseBooleanArray();
            }

            public override long GetItemId(int position)
            {
                // Ids are positions, so they shift when an entry is removed.
                return position;
            }

            /// <summary>
            /// The as cast gives null for an element that is not a BTDevice, instead of throwing.
            /// </summary>
            public BTDevice this[int position] => items[position] as BTDevice;

            /// <summary>
            /// Counts the shared list directly, so the count changes as soon as devices does.
            /// </summary>
            public override int Count => items.Count;

            public SparseBooleanArray GetSelectedItems()
            {
                return selectedItems;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                View view = base.GetView(position, convertView, parent);
                TextView textView = view.FindViewById<TextView>(Resource.Id.lblInstrument);
                TextView textView2 = view.FindViewById<TextView>(Resource.Id.lblAddress);
                ImageView imageView = view.FindViewById<ImageView>(Resource.Id.imgChannelType);
                BTDevice device = items[position] as BTDevice;
                textView.Text = device.cc8b536d14001854a910605c485b0d1af;
                textView2.Text = device.c4c11b233a6b8db0c6ac4d8b0099b8046;
                // Any failure in the selection lookup falls back to the unselected background.
                try
                {
                    if (selectedItems != null)
                    {
                        if (selectedItems.Get(position))
                        {
                            view.SetBackgroundResource(Resource.Drawable.LayoutBorder3D);
                        }
                        else
                        {
                            view.SetBackgroundResource(17170445);
                        }
                    }
                    else
                    {
                        view.SetBackgroundResource(17170445);
                    }
                }
                catch
                {
                    view.SetBackgroundResource(17170445);
                }
                return view;
            }

            /// <summary>
            /// This method hides the base method rather than overriding it, so it runs only when
            /// called through a DeviceListAdapter reference. Because it clears the map first, at
            /// most one position is selected after it runs.
            /// </summary>
            public new void SetSelectedItem(int position, bool selected)
            {
                try
                {
                    selectedItems.Clear();
                    selectedItems.Put(position, selected);
                    NotifyDataSetChanged();
                }
                catch { }
            }

            public void ClearSelection()
            {
                try
                {
                    selectedItems.Clear();
                    // The redraw is posted through the activity's UI thread.
                    activity.RunOnUiThread(NotifyChanged);
                }
                catch { }
            }

            private void NotifyChanged()
            {
                NotifyDataSetChanged();
            }
        }
    }
}
