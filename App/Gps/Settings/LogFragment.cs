using System;
using System.Collections;
using System.Globalization;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using MIRITIA.Core;
using Zenith_Manager_Android;
using Zenith_Manager_Android.GPS;
using Zenith_Manager_Android.Utils;
using MIRITIA.Topo.GPS;

namespace App.Gps.Settings
{
	/// <summary>
	/// The third tab: what the connected receiver streams (position, fix quality, satellites) and
	/// the NMEA file logging, rebuilt on every polling tick.
	/// </summary>
	internal class LogFragment : Android.Support.V4.App.Fragment
	{
		public View RootView;

		private Activity activity;
		private ListView listView;
		private TextView emptyTextView;
		private ColorItemAdapter adapter;

		public LogFragment()
		{
		}

		public LogFragment(MainActivity mainActivity)
		{
			activity = mainActivity;
		}

		private ArrayList Items
		{
			get
			{
				if (adapter != null)
					return adapter.Items;
				return null;
			}
			set
			{
				if (adapter != null)
				{
					adapter.Items = value;
					adapter.NotifyDataSetChanged();
				}

				bool hasItems = adapter != null && adapter.Items != null && adapter.Items.Count > 0;
				if (listView != null && emptyTextView != null)
				{
					listView.Visibility = hasItems ? ViewStates.Visible : ViewStates.Gone;
					emptyTextView.Visibility = hasItems ? ViewStates.Gone : ViewStates.Visible;
				}
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			if (activity == null)
			{
				activity = Activity;
			}
			adapter = new ColorItemAdapter(activity, activity, ColorItemAdapter.ColorKind.Tertiary);
			RootView = inflater.Inflate(Resource.Layout.Content_Log, container, false);
			listView = RootView.FindViewById<ListView>(Resource.Id.lvLog);
			emptyTextView = RootView.FindViewById<TextView>(Resource.Id.lblLogEmpty);

			if (listView != null)
				listView.Adapter = adapter;

			if (emptyTextView != null)
			{
				emptyTextView.SetTextColor(Android.Graphics.Color.ParseColor(ResourceStrings.ReadPrefixedString(4478)));
				emptyTextView.Text = ResourceStrings.ReadPrefixedString(2160);
			}

			return RootView;
		}

		public void ClearItems()
		{
			if (Items != null)
				Items.Clear();
			Items = null;
		}

		/// <summary>
		/// Runs on the polling timer's thread; the rows are handed to the list on the UI thread.
		/// Nothing is shown while no receiver is connected.
		/// </summary>
		public void LoadReceiverInfo(GPSReceiver receiver, XMLSettings settings)
		{
			if (receiver == null || !receiver.IsConnected || activity == null)
				return;

			ArrayList entries = new ArrayList();
			entries.Add(new InfoItem { Title = nameof(GPSPosition), IsHeader = true });

			GPSPosition position;
			if (receiver.GPSData.GetPosition(out position))
			{
				entries.Add(new InfoItem { Title = nameof(position.Latitude), Value = StringConverter.LatLongToString(position.Latitude, settings.FormatLatLong, settings.DigitsLatLong, true, true) });
				entries.Add(new InfoItem { Title = nameof(position.Longitude), Value = StringConverter.LatLongToString(position.Longitude, settings.FormatLatLong, settings.DigitsLatLong, false, true) });
				entries.Add(new InfoItem { Title = nameof(position.Height), Value = StringConverter.DistanceToString(position.Height, settings.UnitsDistance, settings.DigitsHeight, true) });
			}
			entries.Add(new InfoItem { Title = nameof(receiver.GPSData.Quality), Value = receiver.GPSData.Quality.ToString() });
			entries.Add(new InfoItem { Title = nameof(receiver.GPSData.Satellites.UsedSatellites), Value = receiver.GPSData.Satellites.UsedSatellites.ToString(CultureInfo.InvariantCulture) });
			entries.Add(new InfoItem { Title = nameof(receiver.GPSData.HDOP), Value = receiver.GPSData.HDOP.ToString("0.0", CultureInfo.InvariantCulture) });

			entries.Add(new InfoItem { Title = nameof(settings.NMEAFileWrite), IsHeader = true });
			entries.Add(new InfoItem { Title = nameof(settings.NMEAFileName), Value = settings.NMEAFileWrite ? settings.NMEAFileName : "-" });

			activity.RunOnUiThread(() => Items = entries);
		}
	}
}
