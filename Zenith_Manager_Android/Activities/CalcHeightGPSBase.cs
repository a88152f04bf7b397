/*
 * Lets the user derive a height from a slant distance and an antenna height by Pythagoras. The
 * height passed in through the intent seeds the form: the antenna height starts at 0.15 and the
 * slant distance is built from both values. Editing either input then recomputes the read-only
 * height field. Accept returns that height to the caller under the same extra key it was read
 * from, and Cancel returns a cancelled result.
 */
using Android.App;
using Android.OS;
using MIRITIA.Components.UI;
using MIRITIA.Localization;
using System;
using static MIRITIA.Components.UI.BaseActivity;

namespace Zenith_Manager_Android.Activities
{
    [Activity(Label = "CalcHeightGPSBase")]
    public class CalcHeightGPSBase : BaseActivity, ToolBar.IOnBarListener
	{
		#region Attributes Declaration

		private PanelLabelInput _lblHeight;
		private PanelDistanceInput _peHAntenna;
		private PanelDistanceInput _peLSD;
		private PanelDistanceInput _peHeight;
		/// <summary>
		/// Starting height from the launching intent; it is only read while the form is built.
		/// </summary>
		private double _valueHGA;
		#endregion

		#region Constants Declaration

		enum MENU_ITEMS : short
		{
			CANCEL = 0,
			ACCEPT = 1
		}

		/// <summary>
		/// Both constants hold the same string.
		/// </summary>
		public const String PARAM_HANTENNA = "_hAntenna";
		public const String PARAM_HEIGHT = PARAM_HANTENNA;

		#endregion

		#region Events Implementation


		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.calc_height_gps_base);

			// Defaults to 0 when the extra is absent, which gives a starting slant distance of
			// 0.15. This must be read before GetForm, which uses it.
			_valueHGA = this.Intent.GetDoubleExtra(Localization.CAPTION_PARAM_HANTENNA, 0);

			GetForm();
		}

		#endregion

		#region Methods Implementation

		void GetForm()
		{
			AppBar.Title = Localization.CAPTION_F_CALCSURVEYHEIGHTGPS;
			AppBar.SetAppIcon(0, false);

			this._lblHeight = FindViewById<PanelLabelInput>(Resource.Id.lblHeight);
			this._peHAntenna = FindViewById<PanelDistanceInput>(Resource.Id.peHAntenna);
			this._peLSD = FindViewById<PanelDistanceInput>(Resource.Id.peLSD);
			this._peHeight = FindViewById<PanelDistanceInput>(Resource.Id.peHeight);

			this._lblHeight.Caption = Localization.CAPTION_LBLHEIGHT_OBL;
			this._peHAntenna.Caption = Localization.CAPTION_PEHANTENNA_OBL;
			this._peLSD.Caption = Localization.CAPTION_PELSD_OBL;
			this._peHeight.Caption = Localization.CAPTION_PEHEIGHT_OBL;

			this._peHAntenna.EditComponent.DistanceType = MainActivity.AppActivity.XMLSettingsFile.UnitsDistance;
			this._peHAntenna.EditComponent.DecDigits = MainActivity.AppActivity.XMLSettingsFile.DigitsDistance;
			// Must be set before the slant distance below, which reads it.
			this._peHAntenna.EditComponent.Value = 0.15;
			this._peHAntenna.EditComponent.AfterTextChanged += OnDataChanged;

			this._peLSD.EditComponent.DistanceType = MainActivity.AppActivity.XMLSettingsFile.UnitsDistance;
			this._peLSD.EditComponent.DecDigits = MainActivity.AppActivity.XMLSettingsFile.DigitsHeight;
			// The hypotenuse of the height and antenna sides, e.g. height 2 and antenna 0.15 give
			// sqrt(4.0225), about 2.0056.
			this._peLSD.EditComponent.Value = Math.Sqrt(Math.Pow(_valueHGA, 2) + Math.Pow(_peHAntenna.EditComponent.Value, 2));
			this._peLSD.EditComponent.AfterTextChanged += OnDataChanged;

			this._peHeight.EditComponent.DistanceType = MainActivity.AppActivity.XMLSettingsFile.UnitsDistance;
			this._peHeight.EditComponent.DecDigits = MainActivity.AppActivity.XMLSettingsFile.DigitsHeight;
			// The height is only ever computed, never typed.
			this._peHeight.EditComponent.Enabled = false;
			this._peHeight.EditComponent.Value = _valueHGA;

			BottomBar.AddButton(BottomBarButton.CANCEL);
			BottomBar.AddButton(BottomBarButton.ACCEPT);
			BottomBar.AddButton(BottomBarButton.BACK, Localization.CAPTION_BTN_EXIT);

			BottomBar.RegisterBarListener(this);
		}

		void OnDataChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
		{
			CalcHeightGround();
		}

		void CalcHeightGround()
        {
			// For example, slant 5 and antenna 3 give a height of 4. Slant 1 and antenna 1.5 give
			// a negative square, so the height is clamped to 0 rather than taking the root of a
			// negative.
			if (Math.Pow(this._peLSD.EditComponent.Value, 2) - Math.Pow(this._peHAntenna.EditComponent.Value, 2) > 0)
				this._peHeight.EditComponent.Value = Math.Sqrt(Math.Pow(this._peLSD.EditComponent.Value, 2) - Math.Pow(this._peHAntenna.EditComponent.Value, 2));
			else
				this._peHeight.EditComponent.Value = 0;
        }

		public void OnBarItemClicked(ToolBar sender, int position)
		{
			// Only positions 0 and 1 are handled, so any other position does nothing here.
			if (position == (short)MENU_ITEMS.CANCEL)
			{
				this.SetResult(Result.Canceled);
				this.Finish();
			} 
			else if (position == (short)MENU_ITEMS.ACCEPT)
			{
                Android.Content.Intent resultIntent = new Android.Content.Intent();
				resultIntent.PutExtra(Localization.CAPTION_PARAM_HANTENNA, _peHeight.EditComponent.Value);
				this.SetResult(Result.Ok, resultIntent);
				this.Finish();
			}
		}

		#endregion
	}
}
