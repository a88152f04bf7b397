/*
 * Shows an end-user license in a WebView and lets the user pick one of two language versions from
 * a combo box. The license files ship as assets. Once storage permissions are granted they are
 * copied into the personal folder, and each selection loads the chosen copy by file URL. OnResume
 * asks for missing permissions. mbIsRequesting blocks both page loads and repeat requests until
 * OnRequestPermissionsResult clears it. The first bottom-bar button cancels; the second records
 * acceptance through MainActivity and returns Ok.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using MIRITIA.Components.UI;
using Zenith_Manager_Android.Utils;
using Uri = Android.Net.Uri;

namespace Zenith_Manager_Android.License
{
    [Activity(Label = "EndUserLicense")]
    public class EndUserLicense : BaseActivity, ToolBar.IOnBarListener
    {
        public const string PARAM_LANGUAGE = "_lang";
        /// <summary>
        /// Matched in OnRequestPermissionsResult so that only this screen's request triggers the
        /// asset copy.
        /// </summary>
        private const int REQUEST_PERMISSION_CODE = 100;
        private PanelComboInput objPanelCombo;
        private WebView wvEndUserLicense;
        private string[] arrEuDocs;
        /// <summary>
        /// True from the moment OnResume issues a permission request until its result arrives.
        /// While true, language selections are ignored and no second request is started.
        /// </summary>
        private bool mbIsRequesting = false;
        public static EventHandler_AcceptEndUserLicense AcceptEndUserLicenseProc;
        private string msCallAct = Literal.RESULT_CODE_SUCCESS;

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            msCallAct = Intent.GetStringExtra(Literal.PARAM_CALL_ACT);
            SetContentView(Resource.Layout.EndUserLicense);

            objPanelCombo = FindViewById<PanelComboInput>(Resource.Id.pnlEndUserLanguage);
            wvEndUserLicense = FindViewById<WebView>(Resource.Id.webviewEndUserLicense);

            InitView();
        }

        private void InitView()
        {
            // Without permissions the copy is deferred until OnRequestPermissionsResult reports a
            // full grant.
            if (IsAllPermissionAvailable())
            {
                CopyEndUserAsset(GNSSUtils.EN_END_USER_LICENSE);
                CopyEndUserAsset(GNSSUtils.ID_END_USER_LICENSE);
            }

            AppBar.Title = GetResString(Zenith_Manager_Android.Resource.String.lic_item_license);
            AppBar.SetAppIcon(0, false);
            BottomBar.AddButton(BottomBarButton.Back);
            BottomBar.AddButton(BottomBarButton.Save);
            BottomBar.AddButton(BottomBarButton.Close, Literal.CAPTION_CLOSE);
            BottomBar.RegisterBarListener(this);
            arrEuDocs = new string[] { GetResString(Zenith_Manager_Android.Resource.String.lblLanguageEN), GetResString(Zenith_Manager_Android.Resource.String.lblLanguageID) };
            objPanelCombo.Caption = GetResString(Zenith_Manager_Android.Resource.String.app_language);
            // Index 0 is the English entry in arrEuDocs, so the combo starts on English.
            int iTmp = 0;

            // Position 0 maps to the English file and any other position to the second file.
            // Events that arrive during a pending request, or without permissions, load nothing.
            objPanelCombo.ComboComponent.ItemSelected += (o, args) =>
            {
                if (!mbIsRequesting)
                {
                    if (IsAllPermissionAvailable())
                    {
                        if (args.Position == 0)
                        {
                            LoadEndUserWebView(GNSSUtils.EN_END_USER_LICENSE);
                        }
                        else
                        {
                            LoadEndUserWebView(GNSSUtils.ID_END_USER_LICENSE);
                        }
                    }
                }
            };
            // Called after the handler is attached, so the handler is already registered when the
            // spinner is populated.
            objPanelCombo.ComboComponent.SetSpinner(objPanelCombo.Caption, arrEuDocs, iTmp);

            WebSettings webSettings = wvEndUserLicense.Settings;
            webSettings.JavaScriptEnabled = true;
            // Passing false clears only the in-memory cache, not the disk files.
            wvEndUserLicense.ClearCache(false);
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (!IsAllPermissionAvailable())
            {
                if (!mbIsRequesting)
                {
                    mbIsRequesting = true;
                    RequestPermission();
                }
            }
        }

        /// <summary>
        /// Positions follow the order of the AddButton calls: 0 is Back and 1 is Save. Other
        /// positions match neither branch and leave the screen open.
        /// </summary>
        public void OnBarItemClicked(ToolBar sender, int position)
        {
            if (position == 0)
            {
                SetResult(Result.Canceled);
                Finish();
            }
            else if (position == 1)
            {
                // Acceptance is recorded before the Ok result is set and the activity finishes.
                MainActivity.SetEndUserLicense(this);
                SetResult(Result.Ok);
                Finish();
            }
        }

        /// <summary>
        /// File.Create truncates any existing file, so each call replaces the copy with the current
        /// asset. Errors from opening the asset or writing the file are not caught here.
        /// </summary>
        public void CopyEndUserAsset(string sFileName)
        {
            string sPublicDocs = GNSSUtils.GetPersonalFolderPath();
            using (Stream source = Resources.Assets.Open(sFileName))
            using (FileStream dest = System.IO.File.Create(System.IO.Path.Combine(sPublicDocs, sFileName)))
                source.CopyTo(dest);
        }

        private string GetResString(int resId)
        {
            return Resources.GetString(resId);
        }

        private void LoadEndUserWebView(string sLn)
        {
            string sPublicDocs = GNSSUtils.GetPersonalFolderPath();
            System.Uri url = new System.Uri(System.IO.Path.Combine(sPublicDocs, sLn));
            wvEndUserLicense.Settings.AllowFileAccess = true;
            wvEndUserLicense.LoadUrl(url.ToString());
        }

        /// <summary>
        /// Below API 23 storage permissions are granted at install, so the method returns true.
        /// From API 23 on it returns false at the first permission not granted.
        /// </summary>
        public bool IsAllPermissionAvailable()
        {
            bool bAllAvail = true;
            if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
            {
                string[] arrPermissions = new string[]{
                    Manifest.Permission.ReadExternalStorage,
                    Manifest.Permission.WriteExternalStorage,
                };

                foreach (string permission in arrPermissions)
                {
                    if (CheckSelfPermission(permission) != Permission.Granted)
                    {
                        bAllAvail = false;
                        break;
                    }
                }
            }
            return bAllAvail;
        }

        /// <summary>
        /// Does nothing below API 23. On newer systems the answer arrives in
        /// OnRequestPermissionsResult tagged with REQUEST_PERMISSION_CODE.
        /// </summary>
        private void RequestPermission()
        {
            if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
            {
                RequestPermissions(new string[]
                {
                    Manifest.Permission.ReadExternalStorage,
                    Manifest.Permission.WriteExternalStorage,
                }, REQUEST_PERMISSION_CODE);
            }
        }

        /// <summary>
        /// Opens the system application-details settings page for this app, where the user can
        /// grant permissions by hand.
        /// </summary>
        internal class OpenSettingsClickListener : Java.Lang.Object, View.IOnClickListener
        {
            BaseActivity objActivity;

            public OpenSettingsClickListener()
            {
            }

            public OpenSettingsClickListener(BaseActivity objActivity)
            {
                this.objActivity = objActivity;
            }

            public void OnClick(View v)
            {
                try
                {
                    // The data URI is the GNSSUtils.ANDROID_PACKAGE prefix followed by the running
                    // app's package name.
                    objActivity.StartActivity(new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings,
                            Uri.Parse(GNSSUtils.ANDROID_PACKAGE + Android.App.Application.Context.PackageName)));

                }
                catch (Exception)
                {
                    // If the first launch throws, the same settings action is retried without the
                    // package URI.
                    Intent intent = new Intent();
                    intent.SetAction(Android.Provider.Settings.ActionApplicationDetailsSettings);
                    objActivity.StartActivity(intent);
                }
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            if (requestCode == REQUEST_PERMISSION_CODE)
            {
                if (grantResults.Length > 0)
                {
                    bool bOk = false;
                    // bOk ends true only if every entry is Granted; the first denial sets it false
                    // and stops the loop.
                    foreach (var item in grantResults)
                    {
                        if (item == Permission.Granted)
                        {
                            bOk = true;
                        }
                        else
                        {
                            bOk = false;
                            break;
                        }
                    }
                    // Cleared whether or not the grant succeeded, so the next OnResume can ask
                    // again if permissions are still missing.
                    mbIsRequesting = false;
                    if (bOk)
                    {
                        CopyEndUserAsset(GNSSUtils.EN_END_USER_LICENSE);
                        CopyEndUserAsset(GNSSUtils.ID_END_USER_LICENSE);
                        // Repopulates the spinner with its current position kept, now that the
                        // asset copies exist.
                        objPanelCombo.ComboComponent.SetSpinner(objPanelCombo.Caption, arrEuDocs, objPanelCombo.ComboComponent.SelectedItemPosition);
                    }
                }
            }
        }
    }
}
