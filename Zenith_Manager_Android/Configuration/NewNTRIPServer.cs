using Android.App;
using Android.Content;
using Android.OS;
using MIRITIA.Components.UI;
using Zenith_manager_Android.Profile;

namespace Zenith_Manager_Android.Configuration
{
    /// <summary>
    /// Adds ("isNew" true) or edits an NTRIP caster: name, address, port, user and password. The
    /// caster comes back under "NTRIPServer" with the row index it was opened with under "id".
    /// </summary>
    [Activity(Label = "NewNTRIPServer")]
    public class NewNTRIPServer : BaseActivity, ToolBar.IOnBarListener
    {
        private PanelTextInput inputName;
        private PanelTextInput inputIP;
        private PanelTextInput inputPort;
        private PanelTextInput inputUser;
        private PanelTextInput inputPwd;

        private int fIndex = -1;
        private NTRIPServer fServer;

        public NewNTRIPServer() : base(AppBarOptions.NeedMenu) { }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.newntripserver);

            bool isNew = Intent.GetBooleanExtra("isNew", true);
            fIndex = Intent.GetIntExtra("id", -1);
            if (isNew)
            {
                fServer = new NTRIPServer();
                fServer.NetworkMode = NetworkMode.NTRIP;
            }
            else
                fServer = Intent.GetSerializableExtra("NTRIPServer") as NTRIPServer;

            if (fServer == null)
            {
                SetResult(Result.Canceled);
                Finish();
                return;
            }

            AppBar.Title = isNew ? "New NTRIP Server" : "NTRIP Server: " + fServer.Name;
            AppBar.SetAppIcon();
            BottomBar.AddButton(BottomBarButton.Cancel);
            BottomBar.AddButton(BottomBarButton.Save, "Save");
            BottomBar.RegisterBarListener(this);

            inputName = FindViewById<PanelTextInput>(Resource.Id.ntripname);
            inputName.Caption = "Name";
            inputIP = FindViewById<PanelTextInput>(Resource.Id.ntripip);
            inputIP.Caption = "IP";
            inputPort = FindViewById<PanelTextInput>(Resource.Id.ntripport);
            inputPort.Caption = "Port";
            inputUser = FindViewById<PanelTextInput>(Resource.Id.ntripuser);
            inputUser.Caption = "UserID";
            inputPwd = FindViewById<PanelTextInput>(Resource.Id.ntrippwd);
            inputPwd.Caption = "Password";

            inputName.EditComponent.Text = fServer.Name;
            inputIP.EditComponent.Text = fServer.IP;
            inputPort.EditComponent.Text = fServer.Port;
            inputUser.EditComponent.Text = fServer.UserID;
            inputPwd.EditComponent.Text = fServer.Password;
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
                SaveData();
        }

        /// <summary>
        /// A caster needs a name and an address; the first missing one is asked for.
        /// </summary>
        private void SaveData()
        {
            if (inputName.EditComponent.Text.Trim().Length == 0)
            {
                Messages.MessageWarningOK(this, "Warning", "Name required.");
                return;
            }
            if (inputIP.EditComponent.Text.Trim().Length == 0)
            {
                Messages.MessageWarningOK(this, "Warning", "IP required.");
                return;
            }

            fServer.Name = inputName.EditComponent.Text;
            fServer.IP = inputIP.EditComponent.Text.Trim();
            fServer.Port = inputPort.EditComponent.Text.Trim();
            fServer.UserID = inputUser.EditComponent.Text;
            fServer.Password = inputPwd.EditComponent.Text;

            Intent intRes = new Intent();
            intRes.PutExtra("id", fIndex);
            intRes.PutExtra("NTRIPServer", (Java.IO.ISerializable)fServer);
            SetResult(Result.Ok, intRes);
            Finish();
        }
    }
}
