/*
 * Lets the user pick a Bluetooth device whose name matches the product filters, and hands the
 * chosen entries back through the static SelectedDevice list with Result.Ok. OnCreate builds the
 * list and status views, registers a broadcast receiver for classic discovery and starts a scan.
 * Paired devices are listed first; then classic discovery runs inside a WaitingDialogTask whose
 * worker spins on the volatile isScanning flag until the receiver's discovery-finished handler
 * clears it. Discovery results gather in ScannedDevices and are merged by MAC into ListedDevices,
 * the list the adapter displays, on the UI thread, while a later LE scan adds its hits to both
 * lists directly. A separate serial-port path sends AT+ISCAN and parses the replies into the same
 * list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using Android.App;
using Android.Util;
using Zenith_Manager_Android.Core;
using MIRITIA.Components.UI;
using MIRITIA.Core;
using MIRITIA.Communication;
using Android.Support.V7.Widget;
using Android.Bluetooth;
using App.Gps.Settings;



namespace Zenith_Manager_Android.Activities
{
    /// <summary>
    /// Implements ToolBar.IOnBarListener so the bottom bar routes its button taps to
    /// OnBarItemClicked.
    /// </summary>
    [Activity(Label = "BTDeviceScanActivity")]
    public class BTDeviceScanActivity : BaseActivity, ToolBar.IOnBarListener
    {
        /// <summary>
        /// Intent extra key; OnCreate reads it as a boolean into _UseBTLRSlot, defaulting to false
        /// when the extra is absent.
        /// </summary>
        public const string PARAM_USE_BTLRSLOT = "_useBTLRSlot";

        #region Private constants

        /// <summary>
        /// Request code passed to StartActivityForResult when asking the user to enable Bluetooth;
        /// OnActivityResult matches on it to either resume scanning or close.
        /// </summary>
        private const int REQUEST_ENABLE_BT = 1;
        private const short DEVICE_ANDROID_BLUETOOTH = 0;
        private const short DEVICE_LRSLOT = 1;

        #endregion

        #region Member fields

        /// <summary>
        /// ListedDevices is the very ArrayList the adapter displays, while ScannedDevices collects
        /// discovery results and is merged into it by MAC. Both hold BTDevice entries.
        /// </summary>
        internal ArrayList ListedDevices;
        internal ArrayList ScannedDevices;

		internal DeviceListAdapter DeviceAdapter;
		private ScanDeviceReceiver _Scanreceiver;
        private BluetoothAdapter M_bluetoothadapter;

        /// <summary>
        /// Static, so SelectedDevice can still be read after the activity has finished; OnCreate
        /// replaces both on each launch.
        /// </summary>
        private static ListView _DeviceListSelected;
		private static ArrayList _selected_itens;

        private ProgressBar _BarProgress;
        private TextView _SpecialMessageId;
        private TextView _SpecialMsgDeviceNotFoundId;

        /// <summary>
        /// Volatile because the receiver clears it on the UI thread while _threadMain spins on it
        /// in the worker; without volatile the loop might never see the change.
        /// </summary>
        internal volatile bool isScanning;

        /// <summary>
        /// Only created on API 18 and later; it stays null on older systems, and the
        /// discovery-finished handler then skips the LE scan.
        /// </summary>
        internal BluetoothLEScanListener leScanListener;

        bool _UseBTLRSlot;

        internal bool isBusy;

        #endregion
        public BTDeviceScanActivity() : base(AppBarOptions.HomeAsRootParent)
		{
			
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
        
			// Create your application here
			SetContentView(Resource.Layout.Device_List);

			_UseBTLRSlot = Intent.GetBooleanExtra(PARAM_USE_BTLRSLOT, false);

            AppBar.Title = "Busca de dispositivos";

            AppBar.SetAppIcon(0, false);

            // Buttons are added in the order Cancel, Refresh, Accept; OnBarItemClicked acts on
            // positions 0 and 1.
            BottomBar.AddButton(BottomBarButton.Cancel);
            BottomBar.AddButton(BottomBarButton.Refresh);
            BottomBar.AddButton(BottomBarButton.Accept, "Configurar");
            BottomBar.RegisterBarListener(this);

            ListedDevices = new ArrayList();

			ScannedDevices = new ArrayList();
			// The adapter keeps a reference to ListedDevices, so later Add and Clear calls on that
			// list appear after NotifyDataSetChanged.
			DeviceAdapter = new DeviceListAdapter(this, this, ListedDevices);

			_DeviceListSelected = FindViewById<ListView>(Resource.Id.DeviceRadioList);
			_DeviceListSelected.Adapter = DeviceAdapter;
			_DeviceListSelected.SetSelector(Resource.Drawable.btn_dev_list_click_selector);

            // Each tap toggles the row's checked state, rebuilds the static selection from every
            // checked position and returns Result.Ok, so the first tap ends the activity.
            // _selected_itens is only assigned further down, which works because no tap is
            // delivered before OnCreate returns.
            _DeviceListSelected.ItemClick += (sender, e) =>
			{
				DeviceAdapter.SetItemChecked(e.Position, !DeviceAdapter.GetCheckedStates().Get(e.Position));
				
				_selected_itens.Clear();
				for (int i = 0; i < _DeviceListSelected.Adapter.Count; i++)
				{
                    if (DeviceAdapter.GetCheckedStates().Get(i) == true)
				    {
					
					       int nRet = _selected_itens.Add(DeviceAdapter[i]);

				    }
				}
                SetResult(Result.Ok);
                Finish();

            };

		    _selected_itens = new ArrayList();

            RelativeLayout layout = FindViewById<RelativeLayout>(Resource.Id.main_layout);

            _BarProgress = new ProgressBar(this);

            _BarProgress.Indeterminate = true;
            // A fixed id lets the message view below be anchored with LayoutRules.Below, since
            // RelativeLayout rules need an id on the anchor view.
            _BarProgress.Id = 1;
            _BarProgress.Visibility = ViewStates.Visible;

            RelativeLayout.LayoutParams lp = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent,
                ViewGroup.LayoutParams.WrapContent);
            lp.AddRule(LayoutRules.CenterInParent);

            _BarProgress.LayoutParameters = lp;
            layout.AddView(_BarProgress);

            _SpecialMessageId = new TextView(this);

            _SpecialMessageId.Visibility = ViewStates.Visible;
            _SpecialMessageId.SetTextAppearance(this, Resource.Style.TextApp);
            lp=new RelativeLayout.LayoutParams( 
                ViewGroup.LayoutParams.WrapContent,
                ViewGroup.LayoutParams.WrapContent);
            lp.AddRule(LayoutRules.CenterInParent);
            lp.AddRule(LayoutRules.Below, _BarProgress.Id);
            // 64 pixels of top padding keep the text clear of the progress bar, since both views
            // are also centred in the parent.
            _SpecialMessageId.SetPadding(0, 64, 0, 0);

            _SpecialMessageId.LayoutParameters = lp;
            _SpecialMessageId.Gravity = GravityFlags.CenterHorizontal;
            _SpecialMessageId.Text = "Procurando por dispositivos";

            layout.AddView(_SpecialMessageId);

            // All three status views start visible, but _startscanbluetooth hides them right away;
            // only the not-found message is shown again, by the finish paths when the adapter is
            // empty.
            _SpecialMsgDeviceNotFoundId = new TextView(this);

            _SpecialMsgDeviceNotFoundId.Visibility = ViewStates.Visible;
            _SpecialMsgDeviceNotFoundId.SetTextAppearance(this, Resource.Style.TextApp);
            lp = new RelativeLayout.LayoutParams(
                ViewGroup.LayoutParams.WrapContent,
                ViewGroup.LayoutParams.WrapContent);
            lp.AddRule(LayoutRules.CenterInParent);

            _SpecialMsgDeviceNotFoundId.LayoutParameters = lp;
            _SpecialMsgDeviceNotFoundId.Gravity = GravityFlags.CenterHorizontal;
            _SpecialMsgDeviceNotFoundId.Text = "Nenhum dispositivo encontrado";

            layout.AddView(_SpecialMsgDeviceNotFoundId);

            // BluetoothDevice.Type and StartLeScan need API 18 (JellyBeanMr2), which is why the
            // listener here and the type checks below are guarded by this version.
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr2)
            {

                leScanListener = new BluetoothLEScanListener(this);

            }

            // Receivers are registered and M_bluetoothadapter is assigned before the first scan,
            // because that scan reads the adapter field and relies on ActionFound broadcasts
            // reaching _Scanreceiver.
            _RegisterBluetoothReceivers();

            _startscanbluetooth();

		}
        #region Private Methods

        /// <summary>
        /// Register the events to bluetooth adapter
        /// </summary>
        private void _RegisterBluetoothReceivers()
        {
            // The receiver holds this activity so it can fill ScannedDevices and clear isScanning.
            _Scanreceiver = new ScanDeviceReceiver(this);
            // Create a filter the Intent that will review the name and state
            // changes related to Bluetooth
            IntentFilter filter = new IntentFilter(BluetoothDevice.ActionFound);
            // ActionDiscoveryFinished is what releases the worker's wait loop, so it must be part
            // of the filter.
            filter.AddAction(BluetoothAdapter.ActionDiscoveryFinished);
            // Registering   ScanDeviceReceiver to be able to receive the
            // status of the scan
            Intent intent = RegisterReceiver(_Scanreceiver, filter);

            // Instanciate BluetoothAdapter

            M_bluetoothadapter = BluetoothAdapter.DefaultAdapter;

        }

        /// <summary>
        /// Unregister bluetooth adapter events
        /// </summary>
        private void _UnRegisterBluetoothReceivers()
        {
            // When the activity is destroyed it must stop scanning and unregister the broadcast receiver

            if (M_bluetoothadapter != null)
            {
                bool NRet = M_bluetoothadapter.CancelDiscovery();
            }

            if (_Scanreceiver != null)
            {
                UnregisterReceiver(_Scanreceiver);
            }

        }

        /// <summary>
        /// Starts the discovery process inside a waiting dialog.
        /// </summary>
        private void _startscan()
        {
            // _threadMain, _threadComplete and _threadCanceled are handed to WaitingDialogTask,
            // which shows the searching message while the work runs; the colour is passed as an
            // ARGB int.
            WaitingDialogTask task = new WaitingDialogTask(this, "", "Procurando por dispositivos...",
                Resources.GetColor(Resource.Color.DefaultColor).ToArgb(), true,
                _threadMain, _threadComplete, _threadCanceled, null);
            task.Execute();

        }

        /// <summary>
        /// Cancels a running discovery first so each call begins a fresh one. If StartDiscovery
        /// returns false, isScanning is cleared at once and the wait loop falls straight through.
        /// Returns true in every case.
        /// </summary>
        private bool _threadMain(WaitingDialogTaskUpdateMessage msgtaskupdate, object cookies = null,
                            params Java.Lang.String[] param)
        {
            isScanning = true;
            if (M_bluetoothadapter != null)
            {
                if (M_bluetoothadapter.IsDiscovering)
                {
                    M_bluetoothadapter.CancelDiscovery();
                }
                if (!M_bluetoothadapter.StartDiscovery())
                {
                    isScanning = false;
                }
            }

            // Spins until isScanning turns false, which happens when the discovery-finished
            // broadcast arrives, discovery fails to start, the activity is destroyed, or after the
            // serial scan command returns. If none of these happens, this worker thread never
            // leaves the loop.
            while (isScanning)
            {

            };

            // ListedDevices and the adapter are touched only on the UI thread, hence the post
            // instead of a direct call.
            RunOnUiThread(() => { UpdateScanUI(); });
            return true;
        }

        /// <summary>
        /// Cancel callback of the waiting dialog: stops discovery if it is running and leaves
        /// isScanning alone.
        /// </summary>
        private void _threadCanceled()
        {
            if (M_bluetoothadapter != null)
            {
                if (M_bluetoothadapter.IsDiscovering)
                {
                    M_bluetoothadapter.CancelDiscovery();
                }
            }
        }

        /// <summary>
        /// Completion callback of the waiting dialog. Example: with ScannedDevices holding MACs A
        /// and B and ListedDevices already holding B, only A is appended, so running this after
        /// UpdateScanUI adds nothing twice.
        /// </summary>
        private void _threadComplete(Context context, bool update, object cookies = null)
        {
            // Like UpdateScanUI, this appends the scanned devices not listed yet.
            foreach (BTDevice litem in ScannedDevices)
            {
                if (!ContainsListedMac(litem.Mac))
                    ListedDevices.Add(litem);
            }

            DeviceAdapter.NotifyDataSetChanged();

        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Full scan, started from OnCreate, the Refresh button and OnActivityResult. If Bluetooth
        /// is off it asks the user to enable it and returns, and OnActivityResult picks up from
        /// there. Otherwise it rebuilds ListedDevices from paired devices and then starts
        /// discovery. ScannedDevices is not cleared here, so devices found by an earlier scan in
        /// the same activity are merged again and still count as known to ContainsDeviceName.
        /// </summary>
        private void _startscanbluetooth()
        {
            // When the device is visible, hide msg and progress bar and bring shortcut.
            //
            _SpecialMsgDeviceNotFoundId.Visibility = ViewStates.Gone;
            _SpecialMessageId.Visibility = ViewStates.Gone;
            _BarProgress.Visibility = ViewStates.Gone;


            // If bluetooth device not is visible The Ativity will be
            // closed and will be retured failure.
            if (M_bluetoothadapter.IsEnabled != true)
            {
                var intent = new Intent(BluetoothAdapter.ActionRequestEnable);
                StartActivityForResult(intent, REQUEST_ENABLE_BT);
                return;
            }

            ListedDevices.Clear();

            // List already matches.
            foreach (var item in M_bluetoothadapter.BondedDevices)
            {
                // A paired device passes when its name is null or empty, or contains ZENITH or Z30
                // in any case. Example: 'zenith-01' upper-cases to 'ZENITH-01' and is kept;
                // 'Headset' is dropped.
                if (item.Name == null || item.Name.Length == 0 ||
                    item.Name.ToUpper().IndexOf("ZENITH") >= 0 || item.Name.ToUpper().IndexOf("Z30") >= 0)
                {
                    var device = new BTDevice();

                    device.Name = item.Name;
                    // Addr receives the device name, not the address; the hardware address goes
                    // into Mac, which the list shows and the merge compares.
                    device.Addr = item.Name;
                    device.Mac = item.Address;

                    // Type is only read on API 18 and later; on earlier systems every entry stays
                    // non-BTLE.
                    if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr2)
                    {
                        if (item.Type == BluetoothDeviceType.Le)
                        {
                            device.IsBtle = true;
                        }
                    }

                    int nnDevice = ListedDevices.Add(device);

                }
            }

            DeviceAdapter.NotifyDataSetChanged();

            // Starts now, because is why the bluetooth adapter new
            // So should begins search and receive events.

            _startscan();

        }

        #endregion

        #region Event Methods
        /// <summary>
        /// Scans through a serial port instead: it opens LRSlotReader.PORT_NAME at 57600 baud,
        /// starts the waiting dialog, switches the module into AT mode and sends AT+ISCAN, whose
        /// replies go to Port_OnCheckEndReceive. After SendCommand returns, isScanning is cleared,
        /// which releases _threadMain's wait loop. Any exception is swallowed and the method still
        /// returns true.
        /// </summary>
        private bool _scanlleinterfacedevices(WaitingDialogTaskUpdateMessage msgtaskupdate, object cookies = null,
                            params Java.Lang.String[] param)
        {
            try
            {
                _SpecialMsgDeviceNotFoundId.Visibility = ViewStates.Gone;
                _SpecialMessageId.Visibility = ViewStates.Gone;
                _BarProgress.Visibility = ViewStates.Gone;

                SerialCOMPort port = new SerialCOMPort(this);

                if (port.Open(LRSlotReader.PORT_NAME, 57600) == true)
                {

                    _startscan();

                    ChangeMode(port, true);

                    // Handlers are attached before SendCommand so the parser sees the reply to
                    // AT+ISCAN.
                    port.OnReceivedData += Port_OnReceivedData;
                    port.OnCheckEndReceive += Port_OnCheckEndReceive;
                    port.TimeoutLength = 60;
                    string Response;
                    bool NRet = port.SendCommand("AT+ISCAN" + Common.CR, out Response);
                    isScanning = false;

                    MIRITIA.Components.UI.Toast.MakeText(this, "Scan BT concluído.", ToastLength.Short).Show();
   
                    port.Close();
                }
                // Dispose runs whether or not Open succeeded; Close only after a successful open.
                port.Dispose(false);

            }
            catch
            {

            }

            return true;
        }

        private void Port_OnReceivedData(byte[] buffer, int nLength)
        {
            // Do nothing, important implement this event.
        }

        /// <summary>
        /// Parses the whole buffer on each call, so ListedDevices is cleared first and rebuilt. A
        /// '+ienc:N' line sets how many result lines to expect, and each later '+iret:' line counts
        /// down whether or not it has four fields. At zero it updates the status views and returns
        /// true to end receiving. Example: '+ienc:2' followed by two '+iret:' lines returns true
        /// after the second; with only one present it returns false.
        /// </summary>
        private bool Port_OnCheckEndReceive(byte[] buffer, int nLength)
        {
            bool NFinish = false;
            int nPos;
            int nCount = 0;
         
            ListedDevices.Clear();

            // Decodes only the first nLength bytes as ASCII; splitting on both CR and LF leaves
            // empty entries between CRLF pairs, which the Length check skips.
            string Str = System.Text.Encoding.ASCII.GetString(buffer, 0, nLength);

            string[] Lines = Str.Split(new[] { '\r', '\n'});
            string Ret;
            foreach (var item in Lines)
            {
                Ret = item.Trim();
               
                if (Ret.Length > 0)
                {
                    if (Ret.Contains("+ienc:"))
                    {
                        nPos = Ret.IndexOf("+ienc:");
                        // The count is read from the text after the 6-character '+ienc:' tag; a
                        // second '+ienc:' line resets the count and clears the list again.
                        nCount = StringConverter.StringToInt(Ret.Substring(nPos + 6));
                        ListedDevices.Clear();
                    }
                    else if (Ret.Contains("+iret:") && nCount>0)
                    {
                        Ret = Ret.Replace("+iret:", "");
                        // Once the tag and this fixed prefix are removed, a usable entry has
                        // exactly four comma-separated fields: the first is the address as hex
                        // digits and the fourth is the name.
                        Ret = Ret.Replace("[0;255;255;255;0]_GAP,", "");
                        string[] Itens = Ret.Split(',');
                        if (Enumerable.Count(Itens) == 4)
                        {
                            var device = new BTDevice();
                            device.Name = Itens[3];
                            device.Addr = Itens[3];
                            string MacAddress = Itens[0];
                            // Example: '0a1b2c3d4e5f' upper-cases to '0A1B2C3D4E5F' and becomes
                            // '0A:1B:2C:3D:4E:5F'.
                            MacAddress = _StringToMac(MacAddress.ToUpper());
                            device.Mac = MacAddress;

                            // List changes are posted to the UI thread, like the other list
                            // updates in this activity.
                            RunOnUiThread(() =>
                            {

                                int nnDevice = ListedDevices.Add(device);
                                DeviceAdapter.NotifyDataSetChanged();
                            });

                        }

                        nCount--;

                        if (nCount == 0)
                        {

                            NFinish = true;

                            _SpecialMessageId.Visibility = ViewStates.Gone;
                            _BarProgress.Visibility = ViewStates.Gone;

                            // If there is no device found ,there will be message 
                            // otherwise the list of the found device will be populated.
                            //

                            if (DeviceAdapter.Count == 0)
                            {
                                _SpecialMsgDeviceNotFoundId.Visibility = ViewStates.Visible;
                            }
                            else
                            {                   
                                RunOnUiThread(() =>
                                {
                                    DeviceAdapter.NotifyDataSetChanged();
                                });
                            }

                            break;
                        }
                    }
                }
            }

            return NFinish;
        }

        /// <summary>
        /// Inserts a colon after every two characters and drops the trailing one. The input needs
        /// an even, non-zero length: an odd length makes the last Substring run past the end, and
        /// an empty string makes Substring(0, -1) throw.
        /// </summary>
        private string _StringToMac(string str)
        {
            string Sret = "";

            for (int i = 0; i < str.Length; i = i + 2)
            {
                Sret = Sret + str.Substring(i, 2) + ":";
            }

            Sret = Sret.Substring(0, Sret.Length - 1);
            return Sret;
        }

        /// <summary>
        /// Switches the serial module between modes. Entering AT mode sends '+++' with about 1.1
        /// seconds of silence on each side, the quiet period a Hayes-style escape sequence relies
        /// on; the other branch writes its string at once without waiting.
        /// </summary>
        public void ChangeMode(SerialCOMPort port, bool AT_Mode)
        {
            if (AT_Mode == true)
            {
                SystemClock.Sleep(1100);
                port.Write("+++");
                SystemClock.Sleep(1100);
            }
            else
            {
                port.Write("AT-EXIT-AT+MODE3");
            }
        }

        /// <summary>
        /// Only bottom-bar clicks are handled. Position 0 returns Result.Canceled and closes;
        /// position 1 reruns _startscanbluetooth, which clears the list and relists paired devices.
        /// Any other position does nothing here.
        /// </summary>
        public void OnBarItemClicked(ToolBar sender, int position)
        {
            if (sender == BottomBar)
            {
                switch (position)
                {
                    case 0:
                        SetResult(Result.Canceled);
                        Finish();
                        break;
                    case 1:
                        _startscanbluetooth();
                        break;
                }
            }
        }

        #endregion

        #region Overrided Methods

        /// <summary>
        /// Answer to the enable-Bluetooth request: on Ok the scan starts again from the top; any
        /// other result closes the activity without setting a result.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == REQUEST_ENABLE_BT)
            {
                if (resultCode == Result.Ok)
                {
                    _startscanbluetooth();
                    return;
                }
                Finish();
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Cancels discovery and unregisters the receiver, then clears isScanning so a worker still
        /// spinning in _threadMain leaves its loop instead of running on.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            _UnRegisterBluetoothReceivers();
            isScanning = false;

        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// To Update Searched Devices process and both memory and UI
        /// </summary>
        internal void UpdateScanUI()
        {
            // Copies the scanned devices not listed yet into ListedDevices. The adapter is bound
            // to ListedDevices, so the "none found" message also counts paired devices.
            foreach (BTDevice item in ScannedDevices)
            {
                if (!ContainsListedMac(item.Mac))
                    ListedDevices.Add(item);
            }

            // This runs on the UI thread through _threadMain's post, after isScanning has gone
            // false.
            DeviceAdapter.NotifyDataSetChanged();

            // If there is no device found ,there will be message otherwise the list of the
            // found device will be populated.
            //
            if (DeviceAdapter.Count == 0)
            {
                _SpecialMsgDeviceNotFoundId.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Linear search by MAC with exact, case-sensitive string equality; it keeps merges from
        /// ScannedDevices free of duplicates.
        /// </summary>
        internal bool ContainsListedMac(string mac)
        {
            foreach (BTDevice item in ListedDevices)
                if (item.Mac == mac)
                    return true;
            return false;
        }

        /// <summary>
        /// Checks whether a device with the given name was already found.
        /// </summary>
        internal bool ContainsDeviceName(string name)
        {
            // Case-insensitive name match against ScannedDevices only, so a paired device does not
            // block a discovered one of the same name; for example 'Zenith 1' matches 'ZENITH 1'.
            // Every entry has a non-null name, because both the receiver and the LE listener add a
            // device only when its name is not null.
            bool found = false;

            foreach (BTDevice item in ScannedDevices)
            {
                if (item.Name.ToUpper() == name.ToUpper())
                {
                    found = true;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Static, so the caller can read it once this activity has finished with Result.Ok; it
        /// holds BTDevice entries.
        /// </summary>
        public static ArrayList SelectedDevice
        {
            get { return _selected_itens; }
        }

        /// <summary>
        /// Shows the list it is given (ListedDevices) by reference and keeps checked flags in a
        /// SparseBooleanArray keyed by row position, so a flag belongs to a position rather than to
        /// a device.
        /// </summary>
        internal class DeviceListAdapter : BaseAdapter<BTDevice>
        {
            Activity _context;

            /// <param name="data">Represents the devices list</param>
            private ArrayList _data;
            
            private TextView _TextName;
            private TextView _TextAddress;
            private SparseBooleanArray _multiSelections;

            public DeviceListAdapter(Activity activity, Context context, ArrayList data)
			{
				_context = activity;
				_data = data;
				_multiSelections = new SparseBooleanArray();
			}

			/// <summary>
			/// Row ids are simply positions; there is no stable id per device.
			/// </summary>
			public override long GetItemId(int position)
			{
				return position;
			}

			public override BTDevice this[int position]
			{
				get { return _data[position] as BTDevice; }
			}

			public override int Count
			{
				get { return _data.Count; }
			}

			public SparseBooleanArray GetCheckedStates()
			{
				return _multiSelections;
			}

			/// <summary>
			/// Reuses convertView when given, otherwise inflates Device_Item_List. Each row shows
			/// Name and Mac and is highlighted when its position is checked. _TextName and
			/// _TextAddress are overwritten on every call and only matter within it.
			/// </summary>
			public override View GetView(int position, View convertView, ViewGroup parent)
			{
				View row = convertView;

				if (convertView == null)
				{
					row = _context.LayoutInflater.Inflate(Resource.Layout.Device_Item_List, parent, false) as LinearLayout;
				}

				_TextName = row.FindViewById<TextView>(Resource.Id.TextView1);
				_TextAddress = row.FindViewById<TextView>(Resource.Id.TextView2);

				var device = _data[position] as BTDevice;

				_TextName.Text = device.Name;
				_TextAddress.Text = device.Mac;

				if (_multiSelections != null && _multiSelections.Get(position) == true)
				{
					row.SetBackgroundResource(Resource.Color.btn_dev_list_click);
				}
				else
				{
					row.SetBackgroundResource(Android.Resource.Color.Transparent);
				}

				row.SetPadding(8, 8, 8, 8);
				return row;
			}

            /// <summary>
            /// Stores the flag and refreshes the list so GetView repaints the highlight.
            /// </summary>
            public void SetItemChecked(int position, bool value)
            {
                _multiSelections.Put(position, value);
                NotifyDataSetChanged();
            }
		}    

        #endregion

        #region Receivers 
        /// <summary>
        /// Receiver of all events of process of search of devices
        /// To don't lose performance, the tests are organized by 
        /// most probable first order of occurrence.
        /// </summary>
        public class ScanDeviceReceiver : BroadcastReceiver
        {
            BTDeviceScanActivity _activity;
          
            public ScanDeviceReceiver(BTDeviceScanActivity activity)
            {
                _activity = activity;
            }

            /// <summary>
            /// Handles the two actions in the filter. For ActionFound it only fills ScannedDevices,
            /// and the list view changes later, at merge time. For ActionDiscoveryFinished it
            /// starts the LE scan without awaiting it, hides the progress views, clears isScanning
            /// to release _threadMain's wait loop and shows a toast.
            /// </summary>
            public override void OnReceive(Context context, Intent intent)
            {
                string Action = intent.Action;

                if (Action == BluetoothDevice.ActionFound)
                {
                    BluetoothDevice device =(BluetoothDevice)intent.GetParcelableExtra(BluetoothDevice.ExtraDevice);
                    
                    if (device != null&& device.Name!=null)
                    { 
                        // To filter the possible devices in "Process" or in "connecting" consider only 
                        // the names that contains at last 1 caracter.
                        if (device.Name.Trim().Length > 0 && _activity.ContainsDeviceName(device.Name) == false)
                        {
                            // Case-insensitive: ZENITH or Z30 anywhere in the name.
                            if (device.Name.ToUpper().IndexOf("ZENITH") >= 0 || device.Name.ToUpper().IndexOf("Z30") >= 0)
                            {

                                var NewDevice = new BTDevice();

                                NewDevice.Name = device.Name;
                                NewDevice.Addr = device.Name;
                                NewDevice.Mac = device.Address;
                                if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr2)
                                {
                                    if (device.Type == BluetoothDeviceType.Le)
                                    {
                                        NewDevice.IsBtle = true;
                                    }
                                }
                                int nnDevice = _activity.ScannedDevices.Add(NewDevice);
                            }
                        }
                    }

                }

                else if (Action == (BluetoothAdapter.ActionDiscoveryFinished))
                {
                    if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr2)
                    {

                        if (_activity.leScanListener != null)
                        {

                            // The discard starts the 10-second LE scan in the background; the
                            // lines below do not wait for it, so isScanning goes false and the
                            // merge runs while LE results may still be arriving.
                            _=ScanBTLTEDevices();

                        }
                    }

                    _activity._SpecialMessageId.Visibility = ViewStates.Gone;
                    _activity._BarProgress.Visibility = ViewStates.Gone;

                    _activity.isScanning = false;
                    MIRITIA.Components.UI.Toast.MakeText(_activity, "Scan BT concluído.", ToastLength.Short).Show();
                }
            }

            /// <summary>
            /// Starts an LE scan with the activity's listener, waits 10 seconds without blocking
            /// the thread, then stops it. It uses BluetoothAdapter.DefaultAdapter directly rather
            /// than the activity's field.
            /// </summary>
            public async  Task ScanBTLTEDevices()
            {

                bool NRet = BluetoothAdapter.DefaultAdapter.StartLeScan(_activity.leScanListener);

                // Give it a few seconds to gather results...
                await Task.Delay(10000);
                BluetoothAdapter.DefaultAdapter.StopLeScan(_activity.leScanListener);

            }

        }

        /// <summary>
        /// Callback for the LE scan; its hits bypass the ScannedDevices-to-ListedDevices merge and
        /// are added to both lists directly.
        /// </summary>
        public class BluetoothLEScanListener : Java.Lang.Object, BluetoothAdapter.ILeScanCallback
        {
			BTDeviceScanActivity _activity;

			public BluetoothLEScanListener(BTDeviceScanActivity activity)
			{
				_activity = activity;
			}


			#region IBluetoothAdapterLeScanCallback implementation

			public void OnLeScan(Android.Bluetooth.BluetoothDevice device, int rssi, byte[] scanRecord)
			{
                // Unlike classic discovery, this name filter accepts an empty name or one
                // containing ZENITH, but not a name containing only Z30. Duplicates are checked by
                // name against ScannedDevices only, and every LE hit is marked IsBtle.
                if (device != null)
                {
                    if (device.Name != null && _activity.ContainsDeviceName(device.Name) == false)
                    {
                        if (device.Name.Length == 0 || device.Name.ToUpper().IndexOf("ZENITH") >= 0)
                        {

                            var NewDevice = new BTDevice();

                            NewDevice.Name = device.Name;
                            NewDevice.Addr = device.Name;
                            NewDevice.Mac = device.Address;
                            NewDevice.IsBtle = true;

                            int nnDevice = _activity.ScannedDevices.Add(NewDevice);
                            // The list and adapter changes are posted to the UI thread.
                            _activity.RunOnUiThread(() => {
                                _activity.ListedDevices.Add(NewDevice);
                                _activity.DeviceAdapter.NotifyDataSetChanged();
                                // The adapter has just had a device added, so this check does
                                // not trigger here.
                                if (_activity.DeviceAdapter.Count == 0)
                                {
                                    _activity._SpecialMsgDeviceNotFoundId.Visibility = ViewStates.Visible;
                                }
                            });

                        }
                    }
                }
            }

			#endregion
		}

		#endregion  
    }
}
