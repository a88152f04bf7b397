using Android.App;
using Android.OS;
using App.Gps.Settings;
using MIRITIA.Components.UI;
using MIRITIA.Core;
using Zenith_Manager_Android.Utils;

namespace Zenith_Manager_Android.Activities
{
    /// <summary>
    /// The app's settings, as MainActivity and the receiver screens read them from Settings.xml:
    /// connect to the last receiver at start, NMEA file logging and its file name, and the units
    /// and decimals of distances and heights. Ok writes them and returns Ok; Back changes nothing.
    /// </summary>
    [Activity(Label = "Settings")]
    public class Settings : BaseActivity, ToolBar.IOnBarListener
    {
        private const short BUTTON_BACK = 0;
        private const short BUTTON_CONFIRM = 1;

        private static readonly DistanceUnits[] Units = { DistanceUnits.Meters, DistanceUnits.Feet, DistanceUnits.IntFeet };

        private PanelSwitchInput swAutoConnect;
        private PanelSwitchInput swNMEAFileWrite;
        private PanelTextInput edtNMEAFileName;
        private PanelComboInput cbUnitsDistance;
        private PanelIntegerInput edtDigitsDistance;
        private PanelIntegerInput edtDigitsHeight;

        public Settings()
            : base(AppBarOptions.InViewScroll | AppBarOptions.ShowBottomBar)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.settings);

            AppBar.Title = ResourceStrings.ReadPrefixedString(4531);
            AppBar.SetAppIcon(0);
            BottomBar.AddButton(BottomBarButton.BackTransparent);
            BottomBar.AddButton(BottomBarButton.ConfirmTransparent);
            BottomBar.RegisterBarListener(this);

            XMLSettings settings = MainActivity.AppActivity.XMLSettingsFile;

            swAutoConnect = FindViewById<PanelSwitchInput>(Resource.Id.swAutoConnect);
            swAutoConnect.Caption = nameof(settings.AutoConnect);
            swAutoConnect.SwitchComponent.Checked = settings.AutoConnect;

            swNMEAFileWrite = FindViewById<PanelSwitchInput>(Resource.Id.swNMEAFileWrite);
            swNMEAFileWrite.Caption = nameof(settings.NMEAFileWrite);
            swNMEAFileWrite.SwitchComponent.Checked = settings.NMEAFileWrite;

            edtNMEAFileName = FindViewById<PanelTextInput>(Resource.Id.edtNMEAFileName);
            edtNMEAFileName.Caption = nameof(settings.NMEAFileName);
            edtNMEAFileName.EditComponent.Text = settings.NMEAFileName;

            string[] unitNames = new string[Units.Length];
            int unitIndex = 0;
            for (int i = 0; i < Units.Length; i++)
            {
                unitNames[i] = StringConverter.DistanceUnitToString(Units[i]);
                if (Units[i] == settings.UnitsDistance)
                    unitIndex = i;
            }
            cbUnitsDistance = FindViewById<PanelComboInput>(Resource.Id.cbUnitsDistance);
            cbUnitsDistance.Caption = nameof(settings.UnitsDistance);
            cbUnitsDistance.ComboComponent.SetSpinner(cbUnitsDistance.Caption, unitNames, unitIndex);

            edtDigitsDistance = FindViewById<PanelIntegerInput>(Resource.Id.edtDigitsDistance);
            edtDigitsDistance.Caption = nameof(settings.DigitsDistance);
            edtDigitsDistance.EditComponent.Value = settings.DigitsDistance;

            edtDigitsHeight = FindViewById<PanelIntegerInput>(Resource.Id.edtDigitsHeight);
            edtDigitsHeight.Caption = nameof(settings.DigitsHeight);
            edtDigitsHeight.EditComponent.Value = settings.DigitsHeight;
        }

        public void OnBarItemClicked(ToolBar sender, int position)
        {
            if (sender != BottomBar)
                return;

            switch (position)
            {
                case BUTTON_BACK:
                    SetResult(Result.Canceled);
                    Finish();
                    break;
                case BUTTON_CONFIRM:
                    XMLSettings settings = MainActivity.AppActivity.XMLSettingsFile;
                    settings.AutoConnect = swAutoConnect.SwitchComponent.Checked;
                    settings.NMEAFileWrite = swNMEAFileWrite.SwitchComponent.Checked;
                    settings.NMEAFileName = edtNMEAFileName.EditComponent.Text;
                    settings.UnitsDistance = Units[cbUnitsDistance.ComboComponent.SelectedItemPosition];
                    settings.DigitsDistance = edtDigitsDistance.EditComponent.Value;
                    settings.DigitsHeight = edtDigitsHeight.EditComponent.Value;
                    settings.Save();
                    SetResult(Result.Ok);
                    Finish();
                    break;
            }
        }
    }
}
