/*
 * Shows a form for defining a custom antenna for the connected receiver and sends it to the
 * receiver when the user confirms. OnCreate loads the layout, and initializeUI binds a name field
 * and six distance panels, which start at zero in the units and decimals set in the app settings.
 * Four of the panels are shown only for two receiver models. The bottom bar either closes the
 * screen or opens a Yes/No dialog whose callback, AddNewBaseAntenna, checks the name, sends the
 * values to the receiver and asks for its antenna list to confirm the name was stored.
 */
using Android.App;
using Android.OS;
using MIRITIA.Components.UI;
using System.Collections.Generic;
using Zenith_Manager_Android.GPS;
using App.Gps.Settings;

namespace Zenith_Manager_Android.Activities
{
	/// <summary>
	/// Describes the activity AntennaManagement.
	/// </summary>
	[Activity(Label = "AntennaManagement")]
	public class AntennaManagement : BaseActivity, ToolBar.IOnBarListener
	{
		/// <summary>
		/// Lista de ID de receptores Zenith admitidos en la aplicación
		/// </summary>
		private List<string> lstZenithIds;

		/// <summary>
		/// Compared with the position reported by the bottom bar, where positions follow the order
		/// in which initializeUI adds the buttons.
		/// </summary>
		const short Action_Return = 0;
		const short Action_Save = 1;

		PanelTextInput cpanAntennaName;

		/// <summary>
		/// Each distance panel gets the distance units and decimal digits from the shared settings
		/// file, so values are entered in the user's chosen units.
		/// </summary>
		PanelDistanceInput cpanVerticalAntennaHeight;

		PanelDistanceInput cpanAntennaHeight;

		PanelDistanceInput cpanRTKPhaseCenter;

		PanelDistanceInput cpanPhaseCenter;

		PanelDistanceInput cpanRTKReferencePoint;

		PanelDistanceInput cpanReferencePoint;

		public AntennaManagement()
		{
			lstZenithIds = new List<string> {
				ResourceStrings.ReadPrefixedString(45234),
				ResourceStrings.ReadPrefixedString(11419),
				ResourceStrings.ReadPrefixedString(45263),
				ResourceStrings.ReadPrefixedString(45282),
				ResourceStrings.ReadPrefixedString(45307),
				ResourceStrings.ReadPrefixedString(45330),
				ResourceStrings.ReadPrefixedString(45353),
				ResourceStrings.ReadPrefixedString(45382),
				ResourceStrings.ReadPrefixedString(45407),
				ResourceStrings.ReadPrefixedString(11396),
				ResourceStrings.ReadPrefixedString(45436),
				ResourceStrings.ReadPrefixedString(45459),
				ResourceStrings.ReadPrefixedString(26038),
				ResourceStrings.ReadPrefixedString(26061),
				ResourceStrings.ReadPrefixedString(45482),
			};
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// The layout must be set before initializeUI, because FindViewById only searches the
			// current content view.
			SetContentView(Resource.Layout.antennamanagement_activity);

			initializeUI();
		}

		private void initializeUI()
		{
			#region Inicializar UI
			AppBar.Title = ResourceStrings.ReadPrefixedString(44832);
			AppBar.SetAppIcon(0);

			BottomBar.AddButton(BottomBarButton.Ok);
			BottomBar.AddButton(BottomBarButton.Close);
			BottomBar.AddButton(BottomBarButton.Help, ResourceStrings.ReadPrefixedString(39193));
			BottomBar.RegisterBarListener(this);

			cpanAntennaName = FindViewById<PanelTextInput>(Resource.Id.cpanAntennaManagement_AntennaName);

			cpanVerticalAntennaHeight = FindViewById<PanelDistanceInput>(Resource.Id.cpanAntennaManagement_VerHeight);

			cpanAntennaHeight = FindViewById<PanelDistanceInput>(Resource.Id.cpanAntennaManagement_AntennaHeight);
			cpanRTKPhaseCenter = FindViewById<PanelDistanceInput>(Resource.Id.cpanAntennaManagement_RTKPhaseCenter);
			cpanPhaseCenter = FindViewById<PanelDistanceInput>(Resource.Id.cpanAntennaManagement_PhaseCenter);
			cpanRTKReferencePoint = FindViewById<PanelDistanceInput>(Resource.Id.cpanAntennaManagement_RTKReferencePoint);
			cpanReferencePoint = FindViewById<PanelDistanceInput>(Resource.Id.cpanAntennaManagement_ReferencePoint);

			// Applied to the RTK phase center, phase center, RTK reference point and reference
			// point panels, which are hidden for every other receiver model.
			Android.Views.ViewStates vsExtraOffsets = Android.Views.ViewStates.Gone;

			if (MainActivity.AppActivity.ZenithReceiver.ModelID == GNSSModel.ZalnolixZenith16 || MainActivity.AppActivity.ZenithReceiver.ModelID == GNSSModel.ZalnolixZenith40)
				vsExtraOffsets = Android.Views.ViewStates.Visible;
			else
				vsExtraOffsets = Android.Views.ViewStates.Gone;


			//Establecer datos en el tipo de distancia
			cpanVerticalAntennaHeight.EditComponent.DistanceType = MainActivity.AppActivity.XMLSettingsFile.UnitsDistance;
			cpanVerticalAntennaHeight.EditComponent.DecDigits = MainActivity.AppActivity.XMLSettingsFile.DigitsDistance;
			// Every panel starts at 0.0, so a hidden panel is still read when saving and
			// contributes zero.
			cpanVerticalAntennaHeight.EditComponent.Value = 0.0;

			cpanAntennaHeight.EditComponent.DistanceType = MainActivity.AppActivity.XMLSettingsFile.UnitsDistance;
			cpanAntennaHeight.EditComponent.DecDigits = MainActivity.AppActivity.XMLSettingsFile.DigitsDistance;
			cpanAntennaHeight.EditComponent.Value = 0.0;

			cpanRTKPhaseCenter.EditComponent.DistanceType = MainActivity.AppActivity.XMLSettingsFile.UnitsDistance;
			cpanRTKPhaseCenter.EditComponent.DecDigits = MainActivity.AppActivity.XMLSettingsFile.DigitsDistance;
			cpanRTKPhaseCenter.EditComponent.Value = 0.0;
			cpanRTKPhaseCenter.Visibility = vsExtraOffsets;
		

			cpanPhaseCenter.EditComponent.DistanceType = MainActivity.AppActivity.XMLSettingsFile.UnitsDistance;
			cpanPhaseCenter.EditComponent.DecDigits = MainActivity.AppActivity.XMLSettingsFile.DigitsDistance;
			cpanPhaseCenter.EditComponent.Value = 0.0;
			cpanPhaseCenter.Visibility = vsExtraOffsets;

			cpanRTKReferencePoint.EditComponent.DistanceType = MainActivity.AppActivity.XMLSettingsFile.UnitsDistance;
			cpanRTKReferencePoint.EditComponent.DecDigits = MainActivity.AppActivity.XMLSettingsFile.DigitsDistance;
			cpanRTKReferencePoint.EditComponent.Value = 0.0;
			cpanRTKReferencePoint.Visibility = vsExtraOffsets;

			cpanReferencePoint.EditComponent.DistanceType = MainActivity.AppActivity.XMLSettingsFile.UnitsDistance;
			cpanReferencePoint.EditComponent.DecDigits = MainActivity.AppActivity.XMLSettingsFile.DigitsDistance;
			cpanReferencePoint.EditComponent.Value = 0.0;
			cpanReferencePoint.Visibility = vsExtraOffsets;
			#endregion
		}

		public void OnBarItemClicked(ToolBar sender, int position)
		{
			// Only bottom-bar clicks are handled, and any position other than the two constants,
			// such as the third button, does nothing.
			if (sender == BottomBar)
			{
				if (position == Action_Return)
				{
					// Closes the screen with an Ok result without sending anything to the
					// receiver.
					SetResult(Result.Ok);
					Finish();
				}
				else if (position == Action_Save)
				{
					// The save runs only in the dialog callback, which receives the button the
					// user pressed.
					Messages.MessageWarningYesNo(this, AppBar.Title, ResourceStrings.ReadPrefixedString(44855), AddNewBaseAntenna);
				}
			}
		}

		public void AddNewBaseAntenna(Android.Content.Context context, Messages.DialogButton button, int iMessageId = -1)
		{
			// Any answer other than Yes leaves the form unchanged.
			if (button == Messages.DialogButton.Yes)
			{
				// A null, empty or whitespace-only name shows a warning and stops before any
				// values are read.
				if (cpanAntennaName.EditComponent.Text == null || cpanAntennaName.EditComponent.Text.Trim().Length == 0)
				{
					Messages.MessageWarningOK(this, AppBar.Title, ResourceStrings.ReadPrefixedString(44934));
					return;
				}

				string sAntennaName = cpanAntennaName.EditComponent.Text.Trim();

				if (lstZenithIds.IndexOf(sAntennaName.ToUpper()) >= 0)
				{
					Messages.MessageWarningOK(this, AppBar.Title, ResourceStrings.ReadPrefixedString(44991));
					return;
				}

				bool bProcessFailed = false;

				// These two values are never read from the form, so zero is sent for both.
				double dVerticalHeight = 0, dHztHeight = 0;
				
				// Each panel value is turned into text and parsed back to a double before it is
				// sent.
				double dReferencePoint = MIRITIA.Core.StringConverter.StringToDouble(cpanVerticalAntennaHeight.EditComponent.Value.ToString());
				double dPhaseCenter = MIRITIA.Core.StringConverter.StringToDouble(cpanAntennaHeight.EditComponent.Value.ToString());
				double dRTKPhaseCenter = MIRITIA.Core.StringConverter.StringToDouble(cpanRTKPhaseCenter.EditComponent.Value.ToString());
				double dAntennaPhaseCenter = MIRITIA.Core.StringConverter.StringToDouble(cpanPhaseCenter.EditComponent.Value.ToString());
				double dRTKReferencePoint = MIRITIA.Core.StringConverter.StringToDouble(cpanRTKReferencePoint.EditComponent.Value.ToString());
				double dAntennaReferencePoint = MIRITIA.Core.StringConverter.StringToDouble(cpanReferencePoint.EditComponent.Value.ToString());

				// The save counts as failed unless both receiver calls succeed and the name is
				// found.
				bProcessFailed = true;

				string sResponse;
				// Arguments are passed in a fixed order: name, the two zero heights, then the
				// vertical-height, antenna-height, RTK phase center, phase center, RTK reference
				// point and reference point panel values.
				if (MainActivity.AppActivity.ZenithReceiver.SetAntennaSettings(sAntennaName, //Name
																				dVerticalHeight,
																				dHztHeight,
																				dReferencePoint, //VerticalOffset,
																				dPhaseCenter,
																				dRTKPhaseCenter,
																				dAntennaPhaseCenter,
																				dRTKReferencePoint,
																				dAntennaReferencePoint,
																				out sResponse))
				{
					// If the list cannot be read, the save stays marked as failed even though the
					// settings were sent.
					if (MainActivity.AppActivity.ZenithReceiver.GetAntennasList(out sResponse))
					{
						// A case-sensitive substring search over the whole response text, so the
						// name counts as stored if it appears anywhere in it, including inside a
						// longer name.
						bProcessFailed = sResponse.IndexOf(sAntennaName) < 0;
					}
				}
				else
				{
					bProcessFailed = true;
				}

				// In both cases the user gets a message and the screen stays open for further
				// edits.
				if (bProcessFailed)
				{
					Messages.MessageWarningOK(this, AppBar.Title, ResourceStrings.ReadPrefixedString(45036));
				}
				else
				{
					Messages.MessageInformationOK(this, AppBar.Title, ResourceStrings.ReadPrefixedString(45155));
				}
			}
		}
	}
}
