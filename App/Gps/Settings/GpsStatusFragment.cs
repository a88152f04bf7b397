/*
 * Builds a list of labelled rows describing a connected GNSS receiver and shows it in a ListView,
 * or shows a label when the list is empty. LoadReceiverInfo collects header and value rows into a
 * fresh ArrayList, grouped into sections: identity and firmware, satellite system support, GSM
 * modem and UHF radio. ReceiverInfoState carries that list to the UI thread, where it goes through
 * the Items setter into the ColorItemAdapter. OnCreateView must run first, because it creates the
 * adapter and finds the views that the setter toggles.
 */
using System;
using System.Collections;
using System.Globalization;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using MIRITIA.Core;
using Zenith_Manager_Android;
using Zenith_Manager_Android.GPS;

namespace App.Gps.Settings
{
	/// <summary>
	/// The adapter, list view and label exist only after OnCreateView; until then the Items setter
	/// changes nothing.
	/// </summary>
	internal class GpsStatusFragment : Android.Support.V4.App.Fragment
	{
		public const string HighlightColorHex = "#D86D35";

		/// <summary>
		/// The inflated layout, kept public so code outside the fragment can reach it.
		/// </summary>
		public View RootView;

		/// <summary>
		/// Receives UI-thread callbacks from LoadReceiverInfo; when it is null at that call, a
		/// NullReferenceException is thrown.
		/// </summary>
		private Activity activity;
		private ListView listView;
		private TextView emptyTextView;
		private ColorItemAdapter adapter;

		/// <summary>
		/// With this constructor activity stays null until OnCreateView copies the host Activity
		/// into it.
		/// </summary>
		public GpsStatusFragment()
		{
		}

		public GpsStatusFragment(MainActivity mainActivity)
		{
			activity = mainActivity;
		}

		/// <summary>
		/// Returns null before the adapter exists. The setter replaces the adapter's list,
		/// refreshes it and shows either the list or the empty label.
		/// </summary>
		private ArrayList Items
		{
			get
			{
				if (adapter != null)
				{
					return adapter.Items;
				}
				return null;
			}
			set
			{
				if (adapter != null)
				{
					adapter.Items = value;
					adapter.NotifyDataSetChanged();
				}

				// A null or zero-length list counts as empty. Example: assigning an ArrayList with
				// 0 entries hides the list view and shows the empty label.
				bool hasItems = adapter != null && adapter.Items != null && adapter.Items.Count > 0;

				// Both views must have been found in the layout; if either is missing, visibility
				// is left unchanged.
				if (listView != null && emptyTextView != null)
				{
					if (hasItems)
					{
						listView.Visibility = ViewStates.Visible;
						emptyTextView.Visibility = ViewStates.Gone;
						return;
					}
					listView.Visibility = ViewStates.Gone;
					emptyTextView.Visibility = ViewStates.Visible;
				}
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Keeps an activity passed to the constructor, and otherwise falls back to the hosting
			// Activity.
			if (activity == null)
			{
				activity = Activity;
			}
			// The adapter is built before the views are found, so it is ready to attach as soon as
			// the list view is found.
			adapter = new ColorItemAdapter(activity, activity, ColorItemAdapter.ColorKind.Primary);
			RootView = inflater.Inflate(Zenith_Manager_Android.Resource.Layout.Content_Status, container, false);
			listView = RootView.FindViewById<ListView>(Zenith_Manager_Android.Resource.Id.lvStatus);
			emptyTextView = RootView.FindViewById<TextView>(Zenith_Manager_Android.Resource.Id.lblStatusEmpty);

			if (listView != null)
			{
				listView.Adapter = adapter;
			}

			if (emptyTextView != null)
			{
				emptyTextView.SetTextColor(Color.ParseColor(ResourceStrings.ReadPrefixedString(3806)));
				emptyTextView.Text = ResourceStrings.ReadPrefixedString(2160);
			}

			return RootView;
		}

		/// <summary>
		/// Clears the current list in place before dropping it, so any other holder of the same
		/// ArrayList sees it emptied. The null assignment then shows the empty label.
		/// </summary>
		public void ClearItems()
		{
			if (Items != null)
			{
				Items.Clear();
			}
			Items = null;
		}

		public void LoadReceiverInfo(GPSReceiver receiver)
		{
			// Rows go into a new list, not the one the adapter holds, so the adapter only ever
			// sees a finished list.
			ReceiverInfoState state = new ReceiverInfoState();
			state.Owner = this;
			state.Entries = new ArrayList();

			// Hardware, boot, QZSS, PPP and radio detail rows appear only for the two models
			// tested here.
			bool isExtendedModel = receiver.ModelID == GNSSModel.ZalnolixZenith16 || receiver.ModelID == GNSSModel.ZalnolixZenith40;

			InfoItem item = new InfoItem();
			item.Title = ResourceStrings.ReadPrefixedString(3821);
			item.IsHeader = true;
			state.Entries.Add(item);

			item = new InfoItem();
			item.Title = ResourceStrings.ReadPrefixedString(3846);
			item.Value = receiver.SerialReceiver;
			state.Entries.Add(item);

			// The firmware row is left out when the receiver reports no firmware.
			if (receiver.Firmware != null)
			{
				item = new InfoItem();
				item.Title = ResourceStrings.ReadPrefixedString(3879);
				if (receiver.ModelID == GNSSModel.ZalnolixZenith06)
				{
					item.Value = receiver.Firmware;
				}
				else
				{
					// Every model except the one tested above has its firmware converted to a
					// number. It is re-formatted with a resource format string under the invariant
					// culture, so the decimal separator does not follow the device locale.
					double firmware = StringConverter.StringToDouble(receiver.Firmware);
					item.Value = firmware.ToString(ResourceStrings.ReadPrefixedString(3898), CultureInfo.InvariantCulture);
				}
				state.Entries.Add(item);
			}

			string engineSerial = receiver.GNSSMESerialNumber;
			if (engineSerial != null)
			{
				item = new InfoItem();
				item.Title = ResourceStrings.ReadPrefixedString(3907);
				item.Value = engineSerial;
				state.Entries.Add(item);
			}

			if (isExtendedModel)
			{
				string engineHardware = receiver.GNSSMEHardwareVersion;
				if (engineHardware != null)
				{
					item = new InfoItem();
					item.Title = ResourceStrings.ReadPrefixedString(3942);
					item.Value = engineHardware;
					state.Entries.Add(item);
				}
			}

			string engineFirmware = receiver.GNSSMEFirmwareVersion;
			if (engineFirmware != null)
			{
				item = new InfoItem();
				item.Title = ResourceStrings.ReadPrefixedString(3997);
				item.Value = engineFirmware;
				state.Entries.Add(item);
			}

			if (isExtendedModel)
			{
				string engineBoot = receiver.GNSSMEBootVersion;
				if (engineBoot != null)
				{
					item = new InfoItem();
					item.Title = ResourceStrings.ReadPrefixedString(4052);
					item.Value = engineBoot;
					state.Entries.Add(item);
				}
			}

			item = new InfoItem();
			item.Title = ResourceStrings.ReadPrefixedString(4099);
			item.IsHeader = true;
			state.Entries.Add(item);

			item = new InfoItem();
			// This row always shows the same string id that the support rows below use for true.
			item.Title = ResourceStrings.ReadPrefixedString(4146);
			item.Value = ResourceStrings.ReadPrefixedString(2775);
			state.Entries.Add(item);

			bool? support = receiver.SupportGLONASS;
			if (support.HasValue)
			{
				item = new InfoItem();
				item.Title = ResourceStrings.ReadPrefixedString(4155);
				// A null support flag leaves the row out entirely, while a false one shows the
				// string id used for false.
				item.Value = ResourceStrings.ReadPrefixedString(support.Value ? 2775 : 2782);
				state.Entries.Add(item);
			}

			support = receiver.SupportBeidou;
			if (support.HasValue)
			{
				item = new InfoItem();
				item.Title = ResourceStrings.ReadPrefixedString(4172);
				item.Value = ResourceStrings.ReadPrefixedString(support.Value ? 2775 : 2782);
				state.Entries.Add(item);
			}

			support = receiver.SupportGalileo;
			if (support.HasValue)
			{
				item = new InfoItem();
				item.Title = ResourceStrings.ReadPrefixedString(4187);
				item.Value = ResourceStrings.ReadPrefixedString(support.Value ? 2775 : 2782);
				state.Entries.Add(item);
			}

			if (isExtendedModel)
			{
				support = receiver.SupportQZSS;
				if (support.HasValue)
				{
					item = new InfoItem();
					item.Title = ResourceStrings.ReadPrefixedString(4204);
					item.Value = ResourceStrings.ReadPrefixedString(support.Value ? 2775 : 2782);
					state.Entries.Add(item);
				}
			}

			if (isExtendedModel)
			{
				support = receiver.SupportPPP;
				if (support.HasValue)
				{
					DateTime? pppDate = receiver.SupportPPPDate;
					item = new InfoItem();
					item.Title = ResourceStrings.ReadPrefixedString(4215);
					// The date row is filled only when support is true and a date is present.
					// Support with no date shows the same text as no support. The date is
					// formatted with the current culture, because no provider is given.
					if (support.Value && pppDate.HasValue)
					{
						item.Value = ResourceStrings.ReadPrefixedString(4224) + pppDate.Value.ToString(ResourceStrings.ReadPrefixedString(4235)) + ResourceStrings.ReadPrefixedString(4256);
					}
					else
					{
						item.Value = ResourceStrings.ReadPrefixedString(2782);
					}
					state.Entries.Add(item);
				}
			}

			// The whole GSM section, header included, is skipped for this one model. Every other
			// model gets the header and a row showing whether GSM is present.
			if (receiver.ModelID != GNSSModel.ZalnolixZenith16)
			{
				item = new InfoItem();
				item.Title = ResourceStrings.ReadPrefixedString(4259);
				item.IsHeader = true;
				state.Entries.Add(item);

				item = new InfoItem();
				item.Title = ResourceStrings.ReadPrefixedString(4280);
				item.Value = ResourceStrings.ReadPrefixedString(receiver.HasGSM ? 2775 : 2782);
				state.Entries.Add(item);

				if (receiver.HasGSM)
				{
					string moduleName = receiver.GSMModuleName;
					if (moduleName != null)
					{
						item = new InfoItem();
						item.Title = ResourceStrings.ReadPrefixedString(4321);
						item.Value = moduleName;
						state.Entries.Add(item);
					}

					string hardwareRevision = receiver.GSMHardwareRevision;
					if (hardwareRevision != null)
					{
						item = new InfoItem();
						item.Title = ResourceStrings.ReadPrefixedString(4346);
						item.Value = hardwareRevision;
						state.Entries.Add(item);
					}

					string gsmFirmware = receiver.GSMFirmware;
					// The GSM firmware row is added only when the value holds something besides
					// whitespace. It reuses the title id of the receiver firmware row.
					if (gsmFirmware != null && gsmFirmware.Trim().Length > 0)
					{
						item = new InfoItem();
						item.Title = ResourceStrings.ReadPrefixedString(3879);
						item.Value = gsmFirmware;
						state.Entries.Add(item);
					}

					string imei = receiver.GSMIMEINumber;
					if (imei != null)
					{
						item = new InfoItem();
						item.Title = ResourceStrings.ReadPrefixedString(4383);
						item.Value = imei;
						state.Entries.Add(item);
					}
				}
			}

			item = new InfoItem();
			item.Title = ResourceStrings.ReadPrefixedString(4408);
			item.IsHeader = true;
			state.Entries.Add(item);

			item = new InfoItem();
			item.Title = ResourceStrings.ReadPrefixedString(4280);
			item.Value = ResourceStrings.ReadPrefixedString(receiver.HasUHF ? 2775 : 2782);
			state.Entries.Add(item);

			// The radio detail rows need both a UHF radio and one of the two extended models.
			// Otherwise only the presence row is shown.
			if (receiver.HasUHF && isExtendedModel)
			{
				string radioName = receiver.RadioModuleName;
				if (radioName != null)
				{
					item = new InfoItem();
					item.Title = ResourceStrings.ReadPrefixedString(4321);
					item.Value = radioName;
					state.Entries.Add(item);
				}

				string radioHardware = receiver.RadioHardwareRevision;
				if (radioHardware != null)
				{
					item = new InfoItem();
					item.Title = ResourceStrings.ReadPrefixedString(4346);
					item.Value = radioHardware;
					state.Entries.Add(item);
				}

				string radioFirmware = receiver.RadioFirmwareVersion;
				if (radioFirmware != null)
				{
					item = new InfoItem();
					item.Title = ResourceStrings.ReadPrefixedString(4443);
					item.Value = radioFirmware;
					state.Entries.Add(item);
				}
			}

			// Building the list does not touch any views; only the swap into the adapter is
			// marshalled to the UI thread, so this method may be called from a background thread.
			// The activity must be set, either by the MainActivity constructor or by OnCreateView.
			activity.RunOnUiThread(new Action(state.ApplyEntries));
		}

		/// <summary>
		/// Holds the owner and the finished list together, so that a single Action can pass them to
		/// RunOnUiThread.
		/// </summary>
		private sealed class ReceiverInfoState
		{
			public GpsStatusFragment Owner;
			public ArrayList Entries;

			/// <summary>
			/// Runs on the UI thread and assigns the list through the Items setter, which refreshes
			/// the adapter and switches between the list and the empty label.
			/// </summary>
			internal void ApplyEntries()
			{
				Owner.Items = Entries;
			}
		}
	}
}
