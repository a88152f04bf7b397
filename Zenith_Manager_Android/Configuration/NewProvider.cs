/*
 * Android screen that creates or edits one GSM provider record and hands it back to the calling
 * activity. OnCreate reads the mode and list index from the launching intent, wires up the bottom
 * bar and the text panels, then calls LoadData to fill the panels from a new or passed-in
 * provider. Bar clicks either cancel or call SaveData, which validates the fields, copies them
 * into the provider and returns it with the same index as the activity result.
 */
using Android.App;
using Android.OS;
using Android.Content;
using Android.Locations;
using Android.Views;
using Android.Runtime;
using MIRITIA.Components.UI;

namespace Zenith_Manager_Android.Configuration
{
    [Activity(Label = "Providers")]
    public class NewProvider : BaseActivity, ToolBar.IOnBarListener
        {
        public const string PARAM_PROVIDER_NEW = "_new";
        public const string PARAM_PROVIDER_INDEX = "_index";
        public const string PARAM_PROVIDER_OBJ = "_provide";

        private PanelTextInput inputName;
        private PanelTextInput inputAPN;
        private PanelTextInput inputPwd;
        private PanelTextInput inputUser;
        private PanelTextInput inputPIN;

        /// <summary>
        /// Defaults match the fallbacks used when reading the intent, so a launch without extras
        /// behaves as a new-provider request.
        /// </summary>
        private bool fbNew = true;
        private int fIndex = -1;

        private Zenith_manager_Android.Profile.GSMProvider fProvider;

        public NewProvider(): base(AppBarOptions.NeedMenu){}

        protected override void OnCreate(Bundle savedInstanceState)
            {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.newprovider);

            // With no extras the screen runs in new mode with index -1.
            fbNew = Intent.GetBooleanExtra(PARAM_PROVIDER_NEW, true);
            fIndex = Intent.GetIntExtra(PARAM_PROVIDER_INDEX, -1);

            BottomBar.AddButton(BottomBarButton.Cancel);
            BottomBar.AddButton(BottomBarButton.Expanded);
            BottomBar.AddButton(BottomBarButton.Save, "Save");

            // Registering is what routes bottom bar clicks to OnBarItemClicked.
            BottomBar.RegisterBarListener(this);

            inputName = FindViewById<PanelTextInput>(Resource.Id.providername);
            inputName.Caption = "Gmail";

            inputAPN = FindViewById<PanelTextInput>(Resource.Id.providerapn);
            inputAPN.Caption = "APN";

            inputUser = FindViewById<PanelTextInput>(Resource.Id.providerid);
            inputUser.Caption = "UserID";

            inputPwd = FindViewById<PanelTextInput>(Resource.Id.providerpwd);
            inputPwd.Caption = "Password";

            inputPIN = FindViewById<PanelTextInput>(Resource.Id.providerpin);
            inputPIN.Caption = "PIN CODE";

            inputName.RequestFocus();

            // Must run after every panel is looked up, because LoadData writes into their edit
            // components.
            LoadData();
            }

        private void LoadData()
            {
            if (fbNew) 
                {
                fProvider = new Zenith_manager_Android.Profile.GSMProvider();
                }
            else
                {
                // A missing extra, or one that is not a GSMProvider, yields null through the as
                // cast and is handled by the check below.
                fProvider = Intent.GetSerializableExtra(PARAM_PROVIDER_OBJ) as Zenith_manager_Android.Profile.GSMProvider;
                }

            // Returning right after Finish keeps the title and field setup from touching a null
            // provider.
            if (fProvider == null)
                {
                SetResult(Result.Canceled);
                this.Finish();
                return;
                }

            if (fbNew)
                {
                AppBar.Title = "New Provider";
                }
            else
                {
                AppBar.Title = "Provider: " + fProvider.Name;
                }

            AppBar.SetAppIcon();

            inputName.EditComponent.Text = fProvider.Name;
            inputAPN.EditComponent.Text = fProvider.APN;
            inputUser.EditComponent.Text = fProvider.UserID;
            inputPwd.EditComponent.Text = fProvider.Password;
            inputPIN.EditComponent.Text = fProvider.PIN;

            inputName.EditComponent.RequestFocus();
            }

        public void OnBarItemClicked(ToolBar sender, int position)
            {
            if (sender == BottomBar)
                {
                // Position 0 ends the screen with a cancelled result and no data; position 1 goes
                // through validation in SaveData; any other position does nothing.
                switch (position)
                    {
                    case (0): //Cancel
                        SetResult(Result.Canceled);
                        this.Finish();
                        return;
                    case (1): //Save
                        SaveData();
                        return;
                    }
                }
            }

        private void SaveData()
            {
            // Trim is used only for the check, so "  " is rejected while " net " passes and is
            // stored untrimmed.
            if (inputName.EditComponent.Text.Trim().Length == 0)
                {
                Messages.MessageWarningOK(this, "Warning", "Name required.");
                inputName.EditComponent.RequestFocus();
                return;
                }

            if (inputAPN.EditComponent.Text.Trim().Length == 0)
                {
                Messages.MessageWarningOK(this, "Warning", "APN required.");
                inputAPN.EditComponent.RequestFocus();
                return;
                }

            // Fields are copied only after both required checks pass, so a rejected save leaves
            // the provider unchanged.
            fProvider.Name = inputName.EditComponent.Text;
            fProvider.APN = inputAPN.EditComponent.Text;
            fProvider.UserID = inputUser.EditComponent.Text;
            fProvider.Password = inputPwd.EditComponent.Text;
            fProvider.PIN = inputPIN.EditComponent.Text;

            Intent intRes = new Intent();
            // The index is echoed back unchanged, letting the caller know which entry to replace;
            // it stays -1 when none was supplied.
            intRes.PutExtra(PARAM_PROVIDER_INDEX, fIndex);
            // The cast selects the serializable PutExtra overload; it throws if the provider type
            // does not implement Java.IO.ISerializable.
            intRes.PutExtra(PARAM_PROVIDER_OBJ, (Java.IO.ISerializable)fProvider);

            SetResult(Result.Ok, intRes);
            this.Finish();
            }
        }

}
