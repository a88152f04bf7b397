/*
 * Shows an HTML news page for an update in a web view and, on request, downloads the new APK and
 * its news page under a progress dialog before launching the installer. The boolean intent extra
 * PARAM_NEWS selects the mode. True shows the installed version's news with only closing buttons;
 * false shows the new version's news with a download button. It relies on AutoUpdate having been
 * initialized and a version check having set the new version, because the news URL, file names and
 * dialog text all come from there.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using MIRITIA.Components.UI;
using MIRITIA.CoreAndroid;
using System.Net.Cache;
using Android.Util;
using Java.IO;
using Zenith_Manager_Android.UpdateVersion;
using ToolBar = MIRITIA.Components.UI.ToolBar;

namespace Zenith_Manager_Android.UpdateVersion
{
    /// <summary>
    /// Новша форма нового обновления
    /// </summary>
    [Activity(Label = "NewUpdate")]
    public class NewUpdateActivity : BaseActivity, ToolBar.IOnBarListener
    {
        public const string PARAM_NEWS = "_news";
        /// <summary>
        /// Bar positions follow the order InitLearn adds the buttons: Ok first, then Download or
        /// Close.
        /// </summary>
        const short BOTTOM_BUT_OK = 0;
        const short BOTTOM_BUT_DOWNLOAD = 1;
        bool curOrNewNewsVer;
        public NewUpdateActivity(): base(AppBarOptions.Title|AppBarOptions.BackButton)
        { }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            curOrNewNewsVer = this.Intent.GetBooleanExtra(PARAM_NEWS, false);
            SetContentView(Resource.Layout.news);
            AppBar.Title = "Оповещения";
            AppBar.SetAppIcon(0, false);

            // Without internet the page cannot load, so the user is warned and the activity closes
            // with Canceled once the dialog is acknowledged.
            if (Device.CheckInternet(this))
            {
                InitLearn();
            }
            else
            {
                Messages.MessageWarningOK(this, AutoUpdate.strList[(int)AutoUpdate.Strings.no_internet_title], AutoUpdate.strList[(int)AutoUpdate.Strings.no_internet],
                    delegate(Android.Content.Context context, Messages.DialogButton db, int tag)
                    {
                        this.SetResult(Result.Canceled);
                        this.Finish();
                    });
            }
        }

        public void OnBarItemClicked(ToolBar sender, int position)
        {
            if (sender != this.BottomBar) return;
            // In news-only mode both buttons, Ok and Close, just close the activity.
            if (position == BOTTOM_BUT_OK || curOrNewNewsVer)
            {
                this.SetResult(Result.Canceled);
                this.Finish();
                return;
            }
            if (position == BOTTOM_BUT_DOWNLOAD) 
            { 
                DowloadNews();
                return;
            }
        }
        #region Private Methods
        void InitLearn()
        {
            this.AppBar.Title = AutoUpdate.strList[(int)AutoUpdate.Strings.check_update];

            this.BottomBar.AddButton(BottomBarButton.Ok);
            if (curOrNewNewsVer)
            { // Версия обновлениия уже загружена
                this.BottomBar.AddButton(BottomBarButton.Close);
            }
            else
            {
                this.BottomBar.AddButton(BottomBarButton.Download, AutoUpdate.strList[(int)AutoUpdate.Strings.update_news]);
            }

            this.BottomBar.RegisterBarListener(this);

            var web = this.FindViewById<Android.Webkit.WebView>(Resource.Id.htmlmsg);
            // The installed version's page may be an empty string when unreachable, while the new
            // version's page falls back to a root-level URL.
            if (curOrNewNewsVer)
                web.LoadUrl(AutoUpdate.GetCurrVerNewsUrl());
            else
                web.LoadUrl(AutoUpdate.GetNewsUrl()); 
        }

        /// <summary>
        /// Закачка оповещения
        /// </summary>
        void DowloadNews()
        {
            // The task takes an argument array, but DoInBackground does not read this single empty
            // string.
            Java.Lang.Object[] par = { "" };
            // The completion text ends with the app name and the dotted update version from
            // AutoUpdate.UpdateVer.
            var dtask = new ProgressDialogTask(this, AutoUpdate.strList[(int)AutoUpdate.Strings.downloading_update],
                AutoUpdate.strList[(int)AutoUpdate.Strings.update_downloaded] + MIRITIA.Core.Common.CRCR + AutoUpdate.AppName + " " + AutoUpdate.UpdateVer,
                DoInBackground, ExecutePostTask, false);
            dtask.Execute(par);
        }

        #region ProgressDialog DowloadTask
        private bool DoInBackground(Android.Content.Context context, ProgressDialogTaskUpdateProgressProc updProgress, params Java.Lang.String[] ppp)
        {
            bool ret = false;
            // The news page is fetched only after the APK download succeeds, and both must succeed
            // for a true result, so installation starts only when both files were saved.
            if (AutoUpdate.DownloadUpdate(updProgress))
            { // загружена обновление апк
                if (AutoUpdate.DownloadNews(updProgress))
                { // И загружена новость, теперь можно всю установку сделать
                    ret = true;
                }
            }
            return ret;
        }

        private void ExecutePostTask(Android.Content.Context context, bool result)
        {
            if (result)
            {
                MIRITIA.Components.UI.Toast.MakeText(this, AutoUpdate.strList[(int)AutoUpdate.Strings.new_ver_downloaded] + " " + AutoUpdate.UpdatePath,
                    ToastLength.Long).Show();

                // Opens the APK at UpdateApkName, the same path DownloadUpdate has just written.
                AutoUpdate.InstallUpdate();
            }
        }
        #endregion
        #endregion
    }
}
