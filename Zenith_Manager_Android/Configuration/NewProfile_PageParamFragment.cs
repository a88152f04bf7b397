/*
 * Shows and edits the GNSS receiver parameters of a new instrument profile: antenna height, cutoff
 * angle, the constellations and SBAS to use, the GPS L2C signal and the position update rate.
 * OnCreateView inflates the layout, finds and captions each panel control, and shows or hides the
 * signal section by receiver model. It then calls FillParam, which loads values from the owner's
 * profile into the current* fields and the controls and decides which switches are visible or
 * enabled. OnPause copies the controls back into those fields and into updateFrequencyIndex.
 * GetParametersUpdFrequencyIndex maps a stored rate to its combo position.
 */
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using MIRITIA.Components.UI;
using static Zenith_Manager_Android.MainActivity;
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using Zenith_Manager_Android.GPS;
using Zenith_manager_Android.Profile;
using MIRITIA.Instruments.GPS;

namespace Zenith_Manager_Android.Configuration
{

	/// <summary>
	/// All model-dependent choices read OwnerForm: its receiverInfo, instrumentProfile, rtkProfile,
	/// instrumentTypeProfile and labelList drive what this page shows.
	/// </summary>
	public class NewProfile_PageParamFragment : Fragment
	{
		private NewInstrumentProfile OwnerForm;

		public View view = null;
		/// <summary>
		/// Combo entry keys, rebuilt on each FillParam call; an entry's position in this list is
		/// the combo index stored in updateFrequencyIndex.
		/// </summary>
		private ArrayList cbComboChoises;

		/// <summary>
		/// Working copies of the edited values. FillParam loads them from the profile, and OnPause
		/// reloads them from the controls.
		/// </summary>
		private double currentHeight;
		private int currentCutoffAngle;
		private bool currentUseGlonass;
		private bool currentUseBeiDou;
		private bool currentUseGalileo;
		private bool currentUseSBAS;
		private bool currentUseGPSL2CSignal = true;

		public PanelLabelInput lbTitle;
		public PanelDistanceInput edtHAntenna;
		public PanelIntegerInput edtCutOffAngle;
		public PanelSwitchInput swUseGlonass;
		public PanelSwitchInput swUseBeiDou;
		public PanelSwitchInput swUseGalileo;
		public PanelSwitchInput swUseSBAS;
		public PanelSwitchInput swUseGPSL2CSignal;
		public PanelComboInput cbUpdateFreq;

		public PanelLabelInput lbTitleSignal;
		public LinearLayout lytSignalContainer;

		public PanelLatLongInput edtLat;
		public PanelLatLongInput edtLong;

		/// <summary>
		/// Combo position of the update rate, in the 0 to 4 range produced by
		/// GetParametersUpdFrequencyIndex; written by FillParam and OnPause.
		/// </summary>
		internal int updateFrequencyIndex = 1;

		public NewProfile_PageParamFragment(NewInstrumentProfile ma)
		{
			OwnerForm = ma;
		}

		/// <summary>
		/// Leaves OwnerForm null, while OnCreateView and FillParam dereference it, so only the
		/// one-argument constructor gives a page that can build its view.
		/// </summary>
		public NewProfile_PageParamFragment()
		{
			
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{

			view = inflater.Inflate(Resource.Layout.NewProfile_PageParam, container, false);

            lbTitle = view.FindViewById<PanelLabelInput>(Resource.Id.lbTitle);
			// labelList must hold at least six entries for this index to be valid.
			lbTitle.Caption = OwnerForm.labelList[5];

			edtHAntenna = view.FindViewById<PanelDistanceInput>(Resource.Id.edtHAntenna);
			edtHAntenna.Caption = "STLT_ANTENNAEDIT";
			// Display unit and decimal digits come from the app settings file, not from the
			// profile being edited.
			edtHAntenna.EditComponent.DistanceType = AppActivity.XMLSettingsFile.UnitsDistance;
			edtHAntenna.EditComponent.DecDigits = AppActivity.XMLSettingsFile.DigitsHeight;

			edtCutOffAngle = view.FindViewById<PanelIntegerInput>(Resource.Id.edtCutOffAngle);
			edtCutOffAngle.Caption = "STLT_CUTOFFANGLE";

			swUseGlonass = view.FindViewById<PanelSwitchInput>(Resource.Id.swUseGlonass);
			swUseGlonass.Caption = "General_Glonass";

			swUseBeiDou = view.FindViewById<PanelSwitchInput>(Resource.Id.swUseBeiDou);
			swUseBeiDou.Caption = "General_Beidou";

			swUseGalileo = view.FindViewById<PanelSwitchInput>(Resource.Id.swUseGalileo);
			swUseGalileo.Caption = "General_Galileo";

			swUseSBAS = view.FindViewById<PanelSwitchInput>(Resource.Id.swUseSBAS);
			swUseSBAS.Caption = "General_SBAS";

			swUseGPSL2CSignal = view.FindViewById<PanelSwitchInput>(Resource.Id.swUseGPSL2CSignal);
			swUseGPSL2CSignal.Caption = "STLT_GPSL2CSIGNAL";

			cbUpdateFreq = view.FindViewById<PanelComboInput>(Resource.Id.cbUpdateFreq);
			cbUpdateFreq.Caption = "STLT_GPSUPDATEFREQ";
			cbUpdateFreq.ComboComponent.SetDialogStyle(Resource.Style.AppCompatAlertDialogStyle);

			lbTitleSignal = view.FindViewById<PanelLabelInput>(Resource.Id.lbTitleSignal);
			lytSignalContainer = view.FindViewById<LinearLayout>(Resource.Id.lytSignalContainer);

			// ZalnolixZenith06 hides the whole signal section and its title. Its constellation
			// choices are fixed in FillParam.
			if ((OwnerForm.receiverInfo.ModelID == GNSSModel.ZalnolixZenith06))
			{
				lytSignalContainer.Visibility = ViewStates.Gone;
				lbTitleSignal.Visibility = ViewStates.Gone;
			}
			else
			{
				lytSignalContainer.Visibility = ViewStates.Visible;
				lbTitleSignal.Visibility = ViewStates.Visible;
			}
			// FillParam runs only after every control has been found, since it writes into all of
			// them and reads the view field.
			FillParam();
			return view;
		}

		public override void OnPause()
		{
			base.OnPause();

			// Read here while the controls still exist, so the values outlive the view. FillParam
			// reloads these fields from the profile on the next OnCreateView, so they are not
			// pushed back into new controls by this class.
			currentHeight = edtHAntenna.EditComponent.Value;
			currentCutoffAngle = edtCutOffAngle.EditComponent.Value;
			currentUseGlonass = swUseGlonass.SwitchComponent.Checked;
			currentUseBeiDou = swUseBeiDou.SwitchComponent.Checked;
			currentUseGalileo = swUseGalileo.SwitchComponent.Checked;
			currentUseSBAS = swUseSBAS.SwitchComponent.Checked;
			currentUseGPSL2CSignal = swUseGPSL2CSignal.SwitchComponent.Checked;

			// SelectedItemPosition is the list position, so it matches the
			// GetParametersUpdFrequencyIndex numbering only while the entry order in FillParam is
			// kept.
			updateFrequencyIndex = cbUpdateFreq.ComboComponent.SelectedItemPosition;
		}

        public override void OnResume()
        {
            base.OnResume();
        }

		public void FillParam()
		{
			// The cast throws InvalidCastException if the owner's profile is not an
			// InstrumentProfileGPS.
			InstrumentProfileGPS iSettings = (InstrumentProfileGPS)OwnerForm.instrumentProfile;

			currentHeight = iSettings.AntennaSettings.Height;

			currentCutoffAngle = iSettings.GPSSettings.CutOffAngle;

			// On ZalnolixZenith06 the Glonass, BeiDou and Galileo switches are forced on and later
			// disabled, so the user cannot turn them off whatever the profile holds.
			currentUseGlonass = iSettings.GPSSettings.UseGlonass || (OwnerForm.receiverInfo.ModelID == GNSSModel.ZalnolixZenith06);

			currentUseBeiDou = iSettings.GPSSettings.UseBeiDou || (OwnerForm.receiverInfo.ModelID == GNSSModel.ZalnolixZenith06);

			currentUseGalileo = iSettings.GPSSettings.UseGalileo || (OwnerForm.receiverInfo.ModelID == GNSSModel.ZalnolixZenith06);

			currentUseSBAS = iSettings.GPSSettings.UseSBAS;

			currentUseGPSL2CSignal = iSettings.GPSSettings.UseGPSL2CSignal;

			// Example: a stored tenTimesForSecond gives index 3, which the range check below turns
			// into 2 on ZalnolixZenith15.
			updateFrequencyIndex = GetParametersUpdFrequencyIndex((GPSUpdateFrequency)iSettings.GPSSettings.UpdateFrequency);

			this.edtHAntenna.EditComponent.Value = currentHeight;
			this.edtCutOffAngle.EditComponent.Value = currentCutoffAngle;
			this.swUseGlonass.SwitchComponent.Checked = currentUseGlonass;
			this.swUseBeiDou.SwitchComponent.Checked = currentUseBeiDou;
			this.swUseGalileo.SwitchComponent.Checked = currentUseGalileo;
			this.swUseSBAS.SwitchComponent.Checked = currentUseSBAS;
			this.swUseGPSL2CSignal.SwitchComponent.Checked = currentUseGPSL2CSignal;

			// Holds the last constellation switch made visible, checked in the order Glonass,
			// BeiDou, Galileo; stays null when none is shown.
			PanelSwitchInput lastSwitch = null;

			cbComboChoises = new ArrayList();
			cbComboChoises.Add("STLT_AGNSS0");
			cbComboChoises.Add("STLT_AGNSS1");
			cbComboChoises.Add("STLT_AGNSS2");

            // The combo list position is the value saved back as updateFrequencyIndex, so entries
            // must stay in the same order as the cases in GetParametersUpdFrequencyIndex.
            // ZalnolixZenith15 gets only the first three entries.
            if (OwnerForm.receiverInfo.ModelID != GNSSModel.ZalnolixZenith15)
            {
                cbComboChoises.Add("STLT_AGNSS3");
                cbComboChoises.Add("STLT_AGNSS4");
            }

            // Any index outside the list falls back to 2, which maps to fiveTimesForSecond in
            // GetParametersUpdFrequencyIndex. This also covers a saved 10 or 20 Hz rate (index 3
            // or 4) on ZalnolixZenith15, whose list stops at index 2.
            if ((updateFrequencyIndex < 0) || (updateFrequencyIndex >= cbComboChoises.Count))
            {
                updateFrequencyIndex = 2; //5 per second
            }

            // A null SupportGLONASS is handled like false and hides the switch; BeiDou and Galileo
            // below follow the same rule.
            if (OwnerForm.receiverInfo.SupportGLONASS.HasValue)
            {
                if (OwnerForm.receiverInfo.SupportGLONASS.Value)
                {
                    this.swUseGlonass.Visibility = ViewStates.Visible;
                    this.swUseGlonass.Separator_Visibility = ViewStates.Visible;
                    this.swUseGlonass.Enabled = (OwnerForm.receiverInfo.ModelID != GNSSModel.ZalnolixZenith06);
                    lastSwitch = swUseGlonass;
                }
                else
                {
                    this.swUseGlonass.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                this.swUseGlonass.Visibility = ViewStates.Gone;
            }

            if (OwnerForm.receiverInfo.SupportBeidou.HasValue)
            {
                if (OwnerForm.receiverInfo.SupportBeidou.Value)
                {
                    this.swUseBeiDou.Visibility = ViewStates.Visible;
                    this.swUseBeiDou.Separator_Visibility = ViewStates.Visible;
                    this.swUseBeiDou.Enabled = (OwnerForm.receiverInfo.ModelID != GNSSModel.ZalnolixZenith06);
                    lastSwitch = swUseBeiDou;
                }
                else
                {
                    this.swUseBeiDou.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                this.swUseBeiDou.Visibility = ViewStates.Gone;
            }

			if (OwnerForm.receiverInfo.SupportGalileo.HasValue)
			{
				if (OwnerForm.receiverInfo.SupportGalileo.Value)
				{
					this.swUseGalileo.Visibility = ViewStates.Visible;
					this.swUseGalileo.Separator_Visibility = ViewStates.Visible;
					this.swUseGalileo.Enabled = (OwnerForm.receiverInfo.ModelID != GNSSModel.ZalnolixZenith06);
					lastSwitch = swUseGalileo;
				}
				else
				{
					this.swUseGalileo.Visibility = ViewStates.Gone;
				}
			}
			else
			{
				this.swUseGalileo.Visibility = ViewStates.Gone;
			}

			// SBAS is offered only for a GPS rover with no RTK device; in every other case its
			// switch is hidden.
			if ((OwnerForm.rtkProfile.GetRTKDevice() == RTKDevices.NoRTK) && (OwnerForm.instrumentTypeProfile.GetInstrumentType() == InstrumentType.itGPSRover))
			{
				this.swUseSBAS.Visibility = Android.Views.ViewStates.Visible;
			}
			else
			{
				this.swUseSBAS.Visibility = Android.Views.ViewStates.Gone;
				// With SBAS gone, the last shown constellation switch ends the list, so its
				// separator is hidden as well.
				if (lastSwitch != null)
				{
					lastSwitch.Separator_Visibility = Android.Views.ViewStates.Gone;
				}
			}

			lbTitleSignal = view.FindViewById<PanelLabelInput>(Resource.Id.lbTitleSignal);
			lytSignalContainer = view.FindViewById<LinearLayout>(Resource.Id.lytSignalContainer);

			// Loads the entry keys into the spinner with updateFrequencyIndex preselected, which
			// after the range check above always points inside the list.
			cbUpdateFreq.ComboComponent.SetSpinner(cbUpdateFreq.Caption, cbComboChoises, updateFrequencyIndex);
		}
		
		/// <summary>
		/// Maps a stored rate to its combo position: everySecond 0, twoTimesForSecond 1,
		/// fiveTimesForSecond 2, tenTimesForSecond 3, twentyTimesForSecond 4.
		/// </summary>
		public int GetParametersUpdFrequencyIndex(GPSUpdateFrequency updateFrequency)
		{
			switch (updateFrequency)
			{
				case GPSUpdateFrequency.everySecond:
					return 0;
				case GPSUpdateFrequency.twoTimesForSecond:
					return 1;
				case GPSUpdateFrequency.fiveTimesForSecond:
					return 2;
				case GPSUpdateFrequency.tenTimesForSecond:
					return 3;
				case GPSUpdateFrequency.twentyTimesForSecond:
					return 4;
				default:
					break;
			}
			// Any other enum value falls back to position 0, the everySecond entry.
			return 0;
		}
    }
}
