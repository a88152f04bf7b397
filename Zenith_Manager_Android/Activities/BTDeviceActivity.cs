/*
 * Shows an edit screen for one receiver entry: the starting intent supplies an index, a name and a
 * PIN, which fill two text inputs. The bottom bar ends the activity in one of three ways, each
 * read back by the manager in OnActivityResult: cancel, confirm with the edited name and PIN plus
 * the unchanged index, or a delete request that carries only the index.
 */
using Android.App;
using Android.Content;
using Android.OS;
using App.Gps.Settings;
using MIRITIA.Components.UI;
using MIRITIA.Core;
using Zenith_Manager_Android.Utils;

namespace Zenith_Manager_Android.Activities
{
    [Activity(Label = "BTDevice")]
    public class BTDeviceActivity : BaseActivity, ToolBar.IOnBarListener
    {
        public const string PARAM_DEVICE_INDEX = "_index";

        public const string PARAM_DEVICE_NAME = "_name";

        public const string PARAM_DEVICE_PIN = "_pin";

        private PanelTextInput inputName;

        private PanelTextInput inputPin;

        /// <summary>
        /// Stays -1 when the intent carries no index extra; it is sent back unchanged on confirm
        /// and delete so the caller can find the entry it opened.
        /// </summary>
        private int deviceIndex = -1;

        private string deviceName = "";

        private string devicePin = "";

        private const short BUTTON_BACK = 0;

        private const short BUTTON_CONFIRM = 1;

        public BTDeviceActivity()
            : base(AppBarOptions.InViewScroll | AppBarOptions.ShowBottomBar)
        {

        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.BTDeviceLayout);
            // The three extras use the same ReadPrefixedString keys that the manager uses when it
            // starts this screen and when it reads the reply, so the key numbers here, in
            // OnBarItemClicked and in the manager must stay in step.
            deviceIndex = Intent.GetIntExtra(ResourceStrings.ReadPrefixedString(5004), -1);
            deviceName = Intent.GetStringExtra(ResourceStrings.ReadPrefixedString(45605));
            devicePin = Intent.GetStringExtra(ResourceStrings.ReadPrefixedString(45616));
            // If the name extra is absent, deviceName is null and the title is just the prefix
            // string, because string concatenation treats null as empty.
            AppBar.Title = ResourceStrings.ReadPrefixedString(45710) + deviceName;
            AppBar.SetAppIcon(0);
            // Positions follow the AddButton order: back is 0, confirm 1 and delete 2, which are
            // the values OnBarItemClicked switches on.
            BottomBar.AddButton(BottomBarButton.BackTransparent);
            BottomBar.AddButton(BottomBarButton.ConfirmTransparent);
            BottomBar.AddButton(BottomBarButton.Delete, ResourceStrings.ReadPrefixedString(9522));
            BottomBar.RegisterBarListener(this);
            inputName = FindViewById<PanelTextInput>(Resource.Id.inputName);
            inputName.Caption = ResourceStrings.ReadPrefixedString(45721);
            inputPin = FindViewById<PanelTextInput>(Resource.Id.inputPin);
            inputPin.Caption = ResourceStrings.ReadPrefixedString(11466);
            _ = inputName.EditComponent.Text = deviceName;
            _ = inputPin.EditComponent.Text = devicePin;
        }

        public void OnBarItemClicked(ToolBar sender, int position)
        {
            if (sender == BottomBar)
            {
                switch (position)
                {
                    case 0:
                        // Cancel returns no intent, so the manager skips its update branch and
                        // nothing is changed.
                        SetResult(Result.Canceled);
                        Finish();
                        break;
                    case 1:
                        {
                            // Confirm reads the current input texts rather than deviceName and
                            // devicePin, so whatever was typed into the two fields is what the
                            // manager stores.
                            Intent intent2 = new Intent();
                            _ = intent2.PutExtra(ResourceStrings.ReadPrefixedString(5004), deviceIndex);
                            _ = intent2.PutExtra(ResourceStrings.ReadPrefixedString(45605), inputName.EditComponent.Text);
                            _ = intent2.PutExtra(ResourceStrings.ReadPrefixedString(45616), inputPin.EditComponent.Text);
                            SetResult(Result.Ok, intent2);
                            Finish();
                            break;
                        }
                    case 2:
                        {
                            // The manager asks before it deletes the receiver at this index.
                            Intent intent2 = new Intent();
                            _ = intent2.PutExtra(ResourceStrings.ReadPrefixedString(5004), deviceIndex);
                            SetResult(Result.FirstUser, intent2);
                            Finish();
                            break;
                        }
                }
            }
        }
    }
}
