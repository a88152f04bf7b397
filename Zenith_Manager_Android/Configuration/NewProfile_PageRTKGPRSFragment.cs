/*
 * Builds the RTK-over-GPRS page of a new instrument profile, where the user picks a GSM provider,
 * an NTRIP server, a mount point, a data format and a network type, plus optional GPUID job and
 * user IDs. The constructor stores the profile and fills the fixed lists. OnCreateView finds the
 * panels, loads the provider and NTRIP server lists and then runs FillGPRS, which copies the
 * profile's RTKSettings into the cached fields and the controls. Choosing the trailing entry of
 * either list, or the mount point button, starts another activity for a result, using request
 * codes taken from the profile. The public properties and getters turn the current selections back
 * into profile values, and OnPause saves the selections into the cached fields.
 */
using System;
using System.Collections;
using System.Drawing;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;

using MIRITIA.Components.UI;

using App.Gps.Settings;
using Zenith_manager_Android.Profile;
using Zenith_Manager_Android;
using MIRITIA.Instruments.GPS;

namespace Zenith_Manager_Android.Configuration
{
	public class NewProfile_PageRTKGPRSFragment : Android.Support.V4.App.Fragment
	{
		// COMPONENTS
		private PanelLabelInput pliCategoryGPRS;

		/// <summary>
		/// These panels stay null until OnCreateView runs, so the read-back properties and getters
		/// below need the view to have been created first.
		/// </summary>
		public  PanelComboInput cbProvider;
		public  PanelComboInput cbNTRIP;
		public  PanelTextButtonInput edtMountpoint;
		public  PanelComboInput cbDataFormat;
		public  PanelComboInput cbNetworkType;
		public  PanelSwitchInput swSendGPUID;
		public  PanelTextInput edtGPUIDJobID;
		public  PanelTextInput edtGPUIDUserID;

		public View view;
		private NewInstrumentProfile newProfile;

		/// <summary>
		/// Each name list runs parallel to its object list, with one extra navigation entry at the
		/// end, so providerNames.Count is providers.Count + 1 and ntripServerNames.Count is
		/// ntripServers.Count + 1.
		/// </summary>
		private ArrayList providerNames;
		private ArrayList providers;
		private ArrayList ntripServerNames;
		private ArrayList ntripServers;
		/// <summary>
		/// dataFormats is rebuilt by FillGPRS, while networkTypes and rtcmProcessModes are fixed
		/// once in the constructor.
		/// </summary>
		private ArrayList dataFormats;
		private ArrayList networkTypes;
		private ArrayList rtcmProcessModes;

		private int providerIndex;
		/// <summary>
		/// -1 means no NTRIP server is chosen yet; LoadNTRIPServers runs before FillGPRS, so on
		/// first load it passes -1 to SetSpinner.
		/// </summary>
		private int ntripServerIndex = -1;
		private int dataFormatIndex;
		private int networkTypeIndex;
		private bool useRTCM31;
		private int rtcmProcessModeIndex;
		private string mountpoint = "";
		private bool useRTCM1025 = true;
		private bool sendGPUID;
		private string gpuidJobID = "";
		private string gpuidUserID = "";

		public NewProfile_PageRTKGPRSFragment()
		{
		}

		/// <summary>
		/// The parameterless constructor leaves every list null, which is why OnPause checks
		/// providerNames before using the lists.
		/// </summary>
		public NewProfile_PageRTKGPRSFragment(NewInstrumentProfile ma)
		{
			newProfile = ma;

			providerNames = new ArrayList();
			ntripServerNames = new ArrayList();
			dataFormats = new ArrayList();
			networkTypes = new ArrayList();
			// The order of networkTypes must match the RTKNetworkType getter (1 IMAX, 2 MAX, 3
			// VRS, 4 FKP, anything else Nearest), and FillGPRS uses the enum's integer value as
			// the position in this list.
			int nearestIndex = networkTypes.Add("Nearest RTK");
			int imaxIndex = networkTypes.Add("iMAX");
			networkTypes.Add("MAX");
			int vrsIndex = networkTypes.Add("VRS");
			int fkpIndex = networkTypes.Add("FKP");
			rtcmProcessModes = new ArrayList();
			// These positions match the mapping in FillGPRS: HorizontalOnly is 1, VerticalOnly is
			// 2, and any other mode is 0.
			int bothIndex = rtcmProcessModes.Add("Horizontal + Vertical");
			int horizontalIndex = rtcmProcessModes.Add("Horizontal Only");
			int verticalIndex = rtcmProcessModes.Add("Vertical Only");
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			view = inflater.Inflate(Resource.Layout.NewProfilePageRTKGPRSFragmentLayout, container, false);
			try
			{
				pliCategoryGPRS = view.FindViewById<PanelLabelInput>(Resource.Id.pli__categ_GPRS);
				pliCategoryGPRS.Caption = newProfile.c85f0a042726fc11797000f825ea550d5[4];

				cbProvider = view.FindViewById<PanelComboInput>(Resource.Id.cbRTKProvider);
				cbProvider.Caption = "Provider";
                cbNTRIP = view.FindViewById<PanelComboInput>(Resource.Id.cbNTRIPServer);
				cbNTRIP.Caption = "NTRIP Server";
				edtMountpoint = view.FindViewById<PanelTextButtonInput>(Resource.Id.edtMountpoint);
				edtMountpoint.Caption = "Mount Point";
				// The handler builds a temporary GPS profile from the profile's communication
				// settings, passes it to the profile, and then opens MountPoints for the server
				// name at the NTRIP combo's current position.
				edtMountpoint.EditComponent.OnEditButtonClick += delegate
				{
					try
					{
						InstrumentProfileGPS instrumentProfileGPS = new InstrumentProfileGPS(true);
						instrumentProfileGPS.ComSettings = newProfile.c963a76353c79905cc42337821e575988.ComSettings;
						// The first flag that is true decides the GPRS device; if neither is set,
						// GPRSDevice keeps the value the InstrumentProfileGPS constructor gave it.
						if (newProfile.c96fdb2a83c4fdc16563b7ca7ecad1916)
						{
							instrumentProfileGPS.RTKSettings.GPRSDevice = Zenith_manager_Android.Profile.RTKDeviceModel.Zenith25InternalGPRS;
						}
						else if (newProfile.c015a38e0ae62003cfc215009bbbb6f2c)
						{
							instrumentProfileGPS.RTKSettings.GPRSDevice = Zenith_manager_Android.Profile.RTKDeviceModel.Zenith40InternalGPRS;
						}
						newProfile.c4136d1c1fb4bf719e0df4b0e81d0ea59(instrumentProfileGPS);
						Intent intent = new Intent(base.Activity, typeof(MountPoints));
						string str = (string)ntripServerNames[cbNTRIP.ComboComponent.SelectedItemPosition];
						intent.PutExtra("EXTRA_NTRIPSERVER", str);
						// PutExtra returns the same Intent, so all three extras go out on intent.
						Intent intent2 = intent.PutExtra("EXTRA_PROFILE", instrumentProfileGPS);
						Intent intent3 = intent.PutExtra("EXTRA_ENABLEFILTER", true);
						((Activity)base.Activity).StartActivityForResult(intent, newProfile.cd82ce22a1aea9a3fce0781aa3a4f7fdb);
					}
					catch
					{
					}
				};
				cbDataFormat = view.FindViewById<PanelComboInput>(Resource.Id.cbDataFormat);
				cbDataFormat.Caption = "Data Format";
                cbNetworkType = view.FindViewById<PanelComboInput>(Resource.Id.cbNetworkType);
				cbNetworkType.Caption = "Network Type";
				swSendGPUID = view.FindViewById<PanelSwitchInput>(Resource.Id.psiSendGPUID);
				// The GPUID panels start hidden; FillGPRS later shows the switch, and
				// SendGPUIDChanged shows the two ID fields only while the switch is checked.
				swSendGPUID.Visibility = ViewStates.Gone;
				swSendGPUID.Caption = "Send GPUID";
				swSendGPUID.SwitchComponent.OnChangedValue += new System.EventHandler(SendGPUIDChanged);
				swSendGPUID.Separator_Visibility = ViewStates.Gone;
				edtGPUIDJobID = view.FindViewById<PanelTextInput>(Resource.Id.edtGPUIDJobID);
				edtGPUIDJobID.Visibility = ViewStates.Gone;
				edtGPUIDJobID.Caption = "GPUID Job #";
				edtGPUIDUserID = view.FindViewById<PanelTextInput>(Resource.Id.edtGPUIDUserID);
				edtGPUIDUserID.Visibility = ViewStates.Gone;
				edtGPUIDUserID.Caption = "GPUID User ID";

				// The lists must be loaded before FillGPRS, because it looks up names with IndexOf
				// and reads ntripServers by index.
				LoadProviders();
				LoadNTRIPServers();
				FillGPRS();

				// The selection handlers are attached only after the lists and the initial
				// selections are in place.
				cbProvider.ComboComponent.ItemSelected += new System.EventHandler<AdapterView.ItemSelectedEventArgs>(ProviderSpinChanged);
				cbNTRIP.ComboComponent.ItemSelected += new System.EventHandler<AdapterView.ItemSelectedEventArgs>(NtripSpinChanged);
			}
			catch (Exception ex)
			{
			}
			return view;
		}

		public override void OnPause()
		{
			base.OnPause();
			// This returns early when the view was never created or the fragment was built with
			// the parameterless constructor.
			if (edtGPUIDUserID == null || providerNames == null)
			{
				return;
			}
			// The check Position < Count - 1 leaves out the navigation entry. For example, with 3
			// providers the list holds 4 names, and position 3 ("Go to Providers") is not stored.
			if (cbProvider.ComboComponent.SelectedItemPosition < providerNames.Count - 1)
			{
				providerIndex = cbProvider.ComboComponent.SelectedItemPosition;
			}
			if (cbNTRIP.ComboComponent.SelectedItemPosition < ntripServerNames.Count - 1)
			{
				ntripServerIndex = cbNTRIP.ComboComponent.SelectedItemPosition;
			}
			mountpoint = edtMountpoint.EditComponent.Text;
			dataFormatIndex = cbDataFormat.ComboComponent.SelectedItemPosition;
			networkTypeIndex = cbNetworkType.ComboComponent.SelectedItemPosition;
			sendGPUID = swSendGPUID.SwitchComponent.Checked;
			gpuidJobID = edtGPUIDJobID.EditComponent.Text;
			gpuidUserID = edtGPUIDUserID.EditComponent.Text;
		}

		/// <summary>
		/// The handler shows or hides the separator and both ID fields together; FillGPRS calls it
		/// with null arguments to bring them in line with the switch.
		/// </summary>
		private void SendGPUIDChanged(object sender, EventArgs e)
		{
			if (swSendGPUID.SwitchComponent.Checked)
			{
				swSendGPUID.Separator_Visibility = ViewStates.Visible;
				edtGPUIDJobID.Visibility = ViewStates.Visible;
				edtGPUIDUserID.Visibility = ViewStates.Visible;
				return;
			}
			swSendGPUID.Separator_Visibility = ViewStates.Gone;
			edtGPUIDJobID.Visibility = ViewStates.Gone;
			edtGPUIDUserID.Visibility = ViewStates.Gone;
		}

		public void FillGPRS()
		{
			// IndexOf returns -1 when the profile's provider or server name is not in the loaded
			// lists; the provider is then reset to 0, while the NTRIP combo is left unselected.
			providerIndex = providerNames.IndexOf(((InstrumentProfileGPS)newProfile.c963a76353c79905cc42337821e575988).RTKSettings.Provider.Name);
			ntripServerIndex = ntripServerNames.IndexOf(((InstrumentProfileGPS)newProfile.c963a76353c79905cc42337821e575988).RTKSettings.NTRIPServer.Name);
			mountpoint = ((InstrumentProfileGPS)newProfile.c963a76353c79905cc42337821e575988).RTKSettings.CurrentMountpoint;
			dataFormatIndex = GetMessageTypeIndex(((InstrumentProfileGPS)newProfile.c963a76353c79905cc42337821e575988).RTKSettings.MessageType);
			networkTypeIndex = (int)((InstrumentProfileGPS)newProfile.c963a76353c79905cc42337821e575988).RTKSettings.NetworkType;
			useRTCM31 = ((InstrumentProfileGPS)newProfile.c963a76353c79905cc42337821e575988).RTKSettings.RTCM31;
			if (((InstrumentProfileGPS)newProfile.c963a76353c79905cc42337821e575988).RTKSettings.RTCM31ProcessMode == Zenith_manager_Android.Profile.RTCM31ProcessMode.HorizontalOnly)
			{
				rtcmProcessModeIndex = 1;
			}
			else if (((InstrumentProfileGPS)newProfile.c963a76353c79905cc42337821e575988).RTKSettings.RTCM31ProcessMode == Zenith_manager_Android.Profile.RTCM31ProcessMode.VerticalOnly)
			{
				rtcmProcessModeIndex = 2;
			}
			else
			{
				rtcmProcessModeIndex = 0;
			}
			sendGPUID = ((InstrumentProfileGPS)newProfile.c963a76353c79905cc42337821e575988).RTKSettings.SendGPUID;
			gpuidJobID = ((InstrumentProfileGPS)newProfile.c963a76353c79905cc42337821e575988).RTKSettings.GPUIDJobID;
			gpuidUserID = ((InstrumentProfileGPS)newProfile.c963a76353c79905cc42337821e575988).RTKSettings.GPUIDUserID;
			useRTCM1025 = ((InstrumentProfileGPS)newProfile.c963a76353c79905cc42337821e575988).RTKSettings.RTCM1025;
            // When the profile's RTK device is external GPRS, the provider combo is hidden.
            cbProvider.Visibility = newProfile.c4f51fc7c4d16090827fc5e81db3e5215.GetRTKDevice() == Zenith_manager_Android.Profile.RTKDevice.rtkGPRSExternal ? ViewStates.Gone : ViewStates.Visible;

			if (providerIndex < 0 || providerIndex >= providerNames.Count)
			{
				providerIndex = 0;
			}
			cbProvider.ComboComponent.BeginUpdate();
			cbProvider.ComboComponent.SetSelection(providerIndex);
			cbProvider.ComboComponent.EndUpdate();
			if (ntripServerIndex >= 0)
			{
				cbNTRIP.ComboComponent.BeginUpdate();
				cbNTRIP.ComboComponent.SetSelection(ntripServerIndex);
				cbNTRIP.ComboComponent.EndUpdate();
			}
			edtMountpoint.EditComponent.Text = mountpoint;
			// The list is cleared first, so repeated calls do not add the entries twice; the first
			// three entries are always added, and a fourth only for a GPS base instrument.
			dataFormats.Clear();
			dataFormats.Add(ResourceStrings.ReadPrefixedString(3760));
			int cmrPlusIndex = dataFormats.Add(ResourceStrings.ReadPrefixedString(3771));
			dataFormats.Add(ResourceStrings.ReadPrefixedString(3780));
			if (newProfile.c064da03c466f5e408e39be72fd00228b.GetInstrumentType() == Zenith_manager_Android.Profile.InstrumentType.itGPSBase)
			{
				int msmIndex = dataFormats.Add(ResourceStrings.ReadPrefixedString(3787));
			}
			cbNetworkType.Visibility = ViewStates.Visible;
			UpdateNTRIPServerFields(ntripServerIndex);
			// Clamping keeps the index inside the current list. For example, a stored RTCM3MSM
			// gives index 3, but on a non-base instrument the list holds only 3 entries, so the
			// format falls back to 0 (RTCM3).
			if (dataFormatIndex < 0 || dataFormatIndex >= dataFormats.Count)
			{
				dataFormatIndex = 0;
			}
			cbDataFormat.ComboComponent.SetSpinner(cbDataFormat.Caption, dataFormats, dataFormatIndex);
			if (networkTypeIndex < 0 || networkTypeIndex >= networkTypes.Count)
			{
				networkTypeIndex = 0;
			}
			cbNetworkType.ComboComponent.SetSpinner(cbNetworkType.Caption, networkTypes, networkTypeIndex);
			if (rtcmProcessModeIndex < 0 || rtcmProcessModeIndex >= rtcmProcessModes.Count)
			{
				rtcmProcessModeIndex = 0;
			}

			bool flag = false;
			if (ntripServerIndex >= 0)
			{
				if (ntripServerIndex < ntripServers.Count)
				{
					Zenith_manager_Android.Profile.NTRIPServer nTRIPServer = (Zenith_manager_Android.Profile.NTRIPServer)ntripServers[ntripServerIndex];
					flag = (nTRIPServer.NetworkMode == Zenith_manager_Android.Profile.NetworkMode.NTRIP);
				}
			}
			// The switch always starts unchecked here, whatever the profile held; SendGPUIDChanged
			// then hides the ID fields to match.
			swSendGPUID.Visibility = ViewStates.Visible;
			sendGPUID = false;
			swSendGPUID.SwitchComponent.Checked = sendGPUID;
			SendGPUIDChanged(null, null);
			// The ID fields are filled even while hidden, so they already hold the profile's
			// values when the switch is turned on.
			edtGPUIDJobID.EditComponent.Text = gpuidJobID;
			edtGPUIDUserID.EditComponent.Text = gpuidUserID;
		}

		/// <summary>
		/// BeginUpdate and EndUpdate sit in try/finally, so EndUpdate still runs if loading the
		/// list throws; the selection passed in is the cached providerIndex, which is 0 before
		/// FillGPRS has run.
		/// </summary>
		public void LoadProviders()
		{
			try
			{
				cbProvider.ComboComponent.BeginUpdate();
				providerNames.Clear();
				providers = new ArrayList();
				Zenith_Manager_Android.Instruments.InstrumentsProfiles.LoadProvidersList(providers);
				for (int i = 0; i < providers.Count; i++)
				{
					int num = providerNames.Add(((Zenith_manager_Android.Profile.GSMProvider)providers[i]).Name);
				}
				int lastIndex = providerNames.Add("Go to Providers");
				cbProvider.ComboComponent.SetSpinner(cbProvider.Caption, providerNames, providerIndex);
			}
			finally
			{
				cbProvider.ComboComponent.EndUpdate();
			}
		}

		/// <summary>
		/// This follows the same pattern as LoadProviders, with "Go to NTRIP Servers" as the
		/// trailing entry.
		/// </summary>
		public void LoadNTRIPServers()
		{
			try
			{
				cbNTRIP.ComboComponent.BeginUpdate();
				ntripServerNames.Clear();
				ntripServers = new ArrayList();
				Zenith_Manager_Android.Instruments.InstrumentsProfiles.LoadNTRIPServersList(ntripServers);
				for (int i = 0; i < ntripServers.Count; i++)
				{
					int num = ntripServerNames.Add(((Zenith_manager_Android.Profile.NTRIPServer)ntripServers[i]).Name);
				}
				int lastIndex = ntripServerNames.Add("Go to NTRIP Servers");
				cbNTRIP.ComboComponent.SetSpinner(cbNTRIP.Caption, ntripServerNames, ntripServerIndex);
			}
			finally
			{
				cbNTRIP.ComboComponent.EndUpdate();
			}
		}

		/// <summary>
		/// Choosing the trailing entry opens NTRIPServers for a result and leaves ntripServerIndex
		/// unchanged. For a real server in NTRIP mode, switching from one chosen server to another
		/// clears the mount point (for example, 0 to 1), and an empty mount point re-enables the
		/// data format that SetMountPoint may have locked.
		/// </summary>
		private void NtripSpinChanged(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			if (e.Position == ntripServerNames.Count - 1)
			{
				Intent intent = new Intent(base.Activity, typeof(NTRIPServers));
				((Activity)base.Activity).StartActivityForResult(intent, newProfile.cf2a3e0da46c59710aef93b7d0b5bf548);
			}
			else if (e.Position >= 0)
			{
				if (e.Position < ntripServerNames.Count - 1)
				{
					Zenith_manager_Android.Profile.NTRIPServer nTRIPServer = (Zenith_manager_Android.Profile.NTRIPServer)ntripServers[e.Position];
					if (nTRIPServer.NetworkMode == Zenith_manager_Android.Profile.NetworkMode.NTRIP)
					{
						if (ntripServerIndex >= 0)
						{
							if (ntripServerIndex != e.Position)
							{
								edtMountpoint.EditComponent.Text = "";
							}
						}
						if (edtMountpoint.EditComponent.Text.Trim().Length == 0)
						{
							cbDataFormat.ComboComponent.SetEnabled(true);
						}
					}
					ntripServerIndex = cbNTRIP.ComboComponent.SelectedItemPosition;
					UpdateNTRIPServerFields(e.Position);
				}
			}
		}

		/// <summary>
		/// Choosing the trailing entry opens Providers for a result; any other position becomes the
		/// cached providerIndex.
		/// </summary>
		private void ProviderSpinChanged(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			if (e.Position == providerNames.Count - 1)
			{
				Intent intent = new Intent(base.Activity, typeof(Providers));
				((Activity)base.Activity).StartActivityForResult(intent, newProfile.c5170bfeb9e34e0ef02b0135591c507f0);
			}
			else
			{
				providerIndex = cbProvider.ComboComponent.SelectedItemPosition;
			}
		}

		/// <summary>
		/// For a valid index this shows the mount point and network type panels; for an invalid
		/// index it hides nothing.
		/// </summary>
		private void UpdateNTRIPServerFields(int serverIndex)
		{
			if (serverIndex >= 0)
			{
				if (serverIndex < ntripServers.Count)
				{
					Zenith_manager_Android.Profile.NTRIPServer nTRIPServer = (Zenith_manager_Android.Profile.NTRIPServer)ntripServers[serverIndex];
					edtMountpoint.Visibility = ViewStates.Visible;
					cbNetworkType.Visibility = ViewStates.Visible;
				}
			}
		}

		/// <summary>
		/// The data format is matched by comparing strings with the entries of dataFormats. When a
		/// match is found, the combo is selected and disabled so it stays in line with the mount
		/// point; otherwise the combo is re-enabled for the user to choose.
		/// </summary>
		public void SetMountPoint(Zenith_manager_Android.Profile.Mountpoint mountPoint)
		{
			mountpoint = mountPoint.Name;
			edtMountpoint.EditComponent.Text = mountpoint;
			int num = dataFormats.IndexOf(mountPoint.DataFormat);
			if (num >= 0)
			{
				cbDataFormat.ComboComponent.SetSelection(num);
				cbDataFormat.ComboComponent.SetEnabled(false);
				return;
			}
			cbDataFormat.ComboComponent.SetEnabled(true);
		}

        /// <summary>
        /// This returns the job ID only while the switch is both visible and checked, and otherwise
        /// returns an empty string.
        /// </summary>
        public string GetGPUIDJobID()
        {
            if (this.swSendGPUID.Visibility == ViewStates.Visible)
            {
                if (this.swSendGPUID.SwitchComponent.Checked)
                {
                    return this.edtGPUIDJobID.EditComponent.Text;

                }
            }
            return "";
        }

        /// <summary>
        /// The user ID uses the same visible-and-checked rule as GetGPUIDJobID.
        /// </summary>
        public string GetGPUIDUserID()
        {
            if (this.swSendGPUID.Visibility == ViewStates.Visible)
            {
                if (this.swSendGPUID.SwitchComponent.Checked)
                {
                    return this.edtGPUIDUserID.EditComponent.Text;

                }
            }
            return "";
        }

		/// <summary>
		/// Positions follow the order of dataFormats built in FillGPRS; -1 or any other position
		/// falls back to RTCM3.
		/// </summary>
		public Zenith_manager_Android.Profile.RTKMessageType RTKMessageType
		{
			get
			{
				switch (this.cbDataFormat.ComboComponent.SelectedItemPosition)
				{
					case 0:
						{
							return Zenith_manager_Android.Profile.RTKMessageType.RTCM3;
						}
					case 1:
						{
							return Zenith_manager_Android.Profile.RTKMessageType.CMRPLUS;
						}
					case 2:
						{
							return Zenith_manager_Android.Profile.RTKMessageType.CMR;
						}
					case 3:
						{
							return Zenith_manager_Android.Profile.RTKMessageType.RTCM3MSM;
						}
				}
				return Zenith_manager_Android.Profile.RTKMessageType.RTCM3;
			}
		}

		/// <summary>
		/// This is the inverse of the RTKMessageType property; RTCM2, RTCA and unknown types have
		/// no list entry and map to 0, which is RTCM3.
		/// </summary>
		private int GetMessageTypeIndex(Zenith_manager_Android.Profile.RTKMessageType messageType)
		{

			switch (messageType)
			{
				case Zenith_manager_Android.Profile.RTKMessageType.RTCM3:
					return 0;
				case Zenith_manager_Android.Profile.RTKMessageType.CMRPLUS:
					return 1;
				case Zenith_manager_Android.Profile.RTKMessageType.CMR:
					return 2;
				case Zenith_manager_Android.Profile.RTKMessageType.RTCM3MSM:
					return 3;
				case Zenith_manager_Android.Profile.RTKMessageType.RTCM2:
				case Zenith_manager_Android.Profile.RTKMessageType.RTCA:
				default:
					return 0;
			}
		}

		/// <summary>
		/// This returns null when there are no providers or when the selection is -1 or the
		/// trailing "Go to Providers" entry, which sits at position providers.Count; because it
		/// uses "as", it also returns null for an item that is not a GSMProvider.
		/// </summary>
		public Zenith_manager_Android.Profile.GSMProvider Provider
		{
			get
			{
				if (providers.Count > 0)
				{
					if (cbProvider.ComboComponent.SelectedItemPosition >= 0)
					{
						if (cbProvider.ComboComponent.SelectedItemPosition < providers.Count)
						{
							return providers[cbProvider.ComboComponent.SelectedItemPosition] as Zenith_manager_Android.Profile.GSMProvider;
						}
					}
				}
				return null;
			}
		}

		/// <summary>
		/// This returns null on the same terms as Provider, using the NTRIP combo and ntripServers.
		/// </summary>
		public Zenith_manager_Android.Profile.NTRIPServer NTRIPServer
		{
			get
			{
				if (ntripServers.Count > 0)
				{
					if (cbNTRIP.ComboComponent.SelectedItemPosition >= 0)
					{
						if (cbNTRIP.ComboComponent.SelectedItemPosition < ntripServers.Count)
						{
							return ntripServers[cbNTRIP.ComboComponent.SelectedItemPosition] as Zenith_manager_Android.Profile.NTRIPServer;
						}
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Position 0, -1 or any unmatched position returns Nearest, in line with the order of
		/// networkTypes.
		/// </summary>
		public Zenith_manager_Android.Profile.RTKNetworkType RTKNetworkType
		{
			get
			{
				switch (cbNetworkType.ComboComponent.SelectedItemPosition)
				{
					case 1:
						{
							return Zenith_manager_Android.Profile.RTKNetworkType.IMAX;
						}
					case 2:
						{
							return Zenith_manager_Android.Profile.RTKNetworkType.MAX;
						}
					case 3:
						{
							return Zenith_manager_Android.Profile.RTKNetworkType.VRS;
						}
					case 4:
						{
							return Zenith_manager_Android.Profile.RTKNetworkType.FKP;
						}
				}
				return Zenith_manager_Android.Profile.RTKNetworkType.Nearest;
			}
		}
    }
}
