using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using MIRITIA.Components.UI;
using Zenith_Manager_Android.Instruments;
using Zenith_manager_Android.Profile;

namespace Zenith_Manager_Android.Configuration
{
    /// <summary>
    /// The mount points of the NTRIP caster named in EXTRA_NTRIPSERVER, as the connected receiver
    /// reads them from the caster (the last list read is kept for that caster and shown when the
    /// receiver gives none). A tap returns the mount point under EXTRA_MOUNTPOINT.
    /// </summary>
    [Activity(Label = "MountPoints")]
    public class MountPoints : BaseActivity, ToolBar.IOnBarListener
    {
        public const string EXTRA_MOUNTPOINT = "EXTRA_MOUNTPOINT";

        private ListView listView;
        private TextView emptyView;
        private string serverName;
        private List<Mountpoint> mountpoints = new List<Mountpoint>();

        public MountPoints() : base(AppBarOptions.NeedMenu) { }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.mountpoints);

            serverName = Intent.GetStringExtra("EXTRA_NTRIPSERVER");
            AppBar.Title = "Mount Points: " + serverName;
            AppBar.SetAppIcon();
            BottomBar.AddButton(BottomBarButton.Cancel);
            BottomBar.AddButton(BottomBarButton.Refresh);
            BottomBar.RegisterBarListener(this);

            listView = FindViewById<ListView>(Resource.Id.lvMountpoints);
            emptyView = FindViewById<TextView>(Resource.Id.lblMountpointsEmpty);
            listView.ItemClick += ListView_ItemClick;

            ReadMountpoints();
        }

        public void OnBarItemClicked(ToolBar sender, int position)
        {
            if (sender != BottomBar)
                return;
            if (position == 0)
            {
                SetResult(Result.Canceled);
                Finish();
            }
            else if (position == 1)
                ReadMountpoints();
        }

        private void ReadMountpoints()
        {
            WaitingDialogTask task = new WaitingDialogTask(this, AppBar.Title, "", ReadMountpoints_Proc, ReadMountpoints_Complete);
            task.Execute("");
        }

        private bool ReadMountpoints_Proc(WaitingDialogTaskUpdateMessage updateMessage, object param, params Java.Lang.String[] Parameters)
        {
            List<Mountpoint> list = new List<Mountpoint>();
            GPS.GPSReceiver receiver = MainActivity.AppActivity.ZenithReceiver;
            // The list is read for the profile the page hands on (it names the picked caster).
            MIRITIA.Instruments.GPS.InstrumentProfileGPS profile = Intent.GetSerializableExtra("EXTRA_PROFILE") as MIRITIA.Instruments.GPS.InstrumentProfileGPS;
            MIRITIA.Instruments.GPS.InstrumentProfileGPS current = receiver != null ? receiver.profileGPS : null;
            if (receiver != null && profile != null)
                receiver.profileGPS = profile;
            bool read = receiver != null && receiver.IsConnected && receiver.GetMountpointList(true, list, false) && list.Count > 0;
            if (receiver != null)
                receiver.profileGPS = current;
            if (read)
                InstrumentsProfiles.SaveMountpointsList(serverName, list);
            else
            {
                list.Clear();
                InstrumentsProfiles.LoadMountpointsList(serverName, list);
            }
            mountpoints = list;
            return true;
        }

        private void ReadMountpoints_Complete(Context context, bool result, object param = null)
        {
            listView.Adapter = new MountpointAdapter(this, mountpoints);
            listView.Visibility = mountpoints.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
            emptyView.Visibility = mountpoints.Count > 0 ? ViewStates.Gone : ViewStates.Visible;
            emptyView.Text = "No mount points";
        }

        private void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            Intent intent = new Intent();
            intent.PutExtra(EXTRA_MOUNTPOINT, (Java.IO.ISerializable)mountpoints[e.Position]);
            SetResult(Result.Ok, intent);
            Finish();
        }

        private class MountpointAdapter : BaseAdapter<Mountpoint>
        {
            private Activity activity;
            private List<Mountpoint> items;

            public MountpointAdapter(Activity activity, List<Mountpoint> items)
            {
                this.activity = activity;
                this.items = items;
            }

            public override Mountpoint this[int position] => items[position];

            public override int Count => items.Count;

            public override long GetItemId(int position)
            {
                return position;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                TextView view = new TextView(activity);
                view.Text = items[position].Name + " " + items[position].DataFormat;
                return view;
            }
        }
    }
}
