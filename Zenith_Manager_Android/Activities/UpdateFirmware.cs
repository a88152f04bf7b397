/*
 * Lists the firmware files a connected receiver reports on its storage and uploads the one the
 * user picks. On creation a waiting-dialog task fetches the file list; its completion step
 * refreshes the list view or shows the empty-state text. Tapping a file runs guard checks, then a
 * chain of warning dialogs whose callbacks lead to a progress-dialog task that performs the
 * upload. While the upload runs, events from the receiver advance a counter that drives the
 * progress dialog. The activity finishes with Ok after any upload attempt, or with Canceled when
 * the user backs out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using Zenith_Manager_Android.GPS;

using App.Gps.Settings;

using MIRITIA.Components.UI;
using MIRITIA.Core;

namespace Zenith_Manager_Android.Activities
{
    [Activity(Label = "UpdateFirmware")]
    public class UpdateFirmware : BaseActivity, ToolBar.IOnBarListener
    {
        const int CTE_REQUEST_CODE = 0;
        const string CTE_RAW_DATA_FILES = "Raw data files.zip";
        private TextView mTextViewEmptyView;
        private ListView mListViewFirmwareFiles;
        /// <summary>
        /// Backing store shared with the adapter; it holds FirmwareFileInfo items, so position
        /// indexes from the list view map directly into it.
        /// </summary>
        private ArrayList mFirmwareFilesInfoList;
        private AdvanceListViewAdapter mListAdapter;
        /// <summary>
        /// Receiver object taken from the main activity in OnCreate; every query, upload and
        /// progress event goes through it.
        /// </summary>
        private GPSReceiver mGPS;
        /// <summary>
        /// Set when a file is tapped and passes the checks, then read by the upload task once the
        /// dialogs are confirmed.
        /// </summary>
        private string mFileNameFirmware;
        private bool mWatchingProgress;
        /// <summary>
        /// Counts firmware-upload events for the current upload; it is reset to zero each time
        /// watching starts.
        /// </summary>
        private int mCounterProgress;
        /// <summary>
        /// Progress callback handed in by the progress dialog task, kept so the event handler can
        /// report to it from outside the task.
        /// </summary>
        private ProgressDialogTaskUpdateProgressProc mUpdateProgress;

        public UpdateFirmware() : base(AppBarOptions.OnlyText)
        {

        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The receiver is read before the file-list task starts at the end of this method,
            // because that task needs it.
            mGPS = MainActivity.AppActivity.ZenithReceiver;
            SetContentView(Resource.Layout.UpdateFirmware);

            AppBar.Title = Texts.GetString("UPDATE_FIRMWARE");
            AppBar.SetAppIcon(0);

            BottomBar.AddButton(BottomBarButton.BackArrow);
            BottomBar.AddButton(BottomBarButton.Separator);
            BottomBar.AddButton(BottomBarButton.Separator);
            BottomBar.RegisterBarListener(this);

            mFirmwareFilesInfoList = new ArrayList();
            mTextViewEmptyView = FindViewById<TextView>(Resource.Id.empty_view);
            mTextViewEmptyView.Text = Texts.GetString("GETTING_DATA");
            mListViewFirmwareFiles = FindViewById<ListView>(Resource.Id.lv_FirmwareFiles);
            // The adapter and this activity share mFirmwareFilesInfoList, so filling the list
            // later is enough for the adapter to show new rows after NotifyDataSetChanged.
            mListAdapter = new FirmwareFileAdapter(this, this, mListViewFirmwareFiles, mFirmwareFilesInfoList, Resource.Layout.list_firmware_files);
            mListAdapter.OnItemClick += List_OnItemCick;
            mListViewFirmwareFiles.Adapter = mListAdapter;

            mFileNameFirmware = "";

            GetFirmwareFilesToUpload();
        }

        private void UpdateEmptyViewText()
        {
            // Toggles between the list and the empty-state text, which starts out as the "getting
            // data" message set in OnCreate.
            if (mListAdapter.Count > 0)
            {
                mTextViewEmptyView.Visibility = ViewStates.Gone;
                mListViewFirmwareFiles.Visibility = ViewStates.Visible;
            }
            else
            {
                mTextViewEmptyView.Visibility = ViewStates.Visible;
                mListViewFirmwareFiles.Visibility = ViewStates.Gone;
            }
        }

        private void GetFirmwareFilesToUpload()
        {
            WaitingDialogTaskMainProc mainProc;
            WaitingDialogTaskCompleteProc completeProc;

            mainProc = doGetListFirmwareFilesIntoLocalFolder;
            completeProc = doUploadFirmwareFilesListComplete;

            // doGetListFirmwareFilesIntoLocalFolder does the work and
            // doUploadFirmwareFilesListComplete refreshes the UI afterwards.
            WaitingDialogTask task = new WaitingDialogTask(this, AppBar.Title, Texts.GetString("CHECKING_FIRMWARE_FILES_DEVICE"), mainProc, completeProc);
            task.Execute("");
        }

        private void List_OnItemCick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Taps are ignored while the adapter is in a selecting state, so a tap then does not
            // start an upload.
            if (mListAdapter.State == AdvanceListViewAdapter.AdapterState.Normal)
                List_TapItem(e.Position);
        }

        private void List_TapItem(int position)
        {
            FirmwareFileInfo firmwareFileInfo;

            // Positions outside the list are ignored, as are entries that are not
            // FirmwareFileInfo.
            if (position >= 0 && position < mFirmwareFilesInfoList.Count)
            {
                firmwareFileInfo = mFirmwareFilesInfoList[position] as FirmwareFileInfo;

                if (firmwareFileInfo != null)
                {
                    // File names longer than 20 characters are refused with a warning; a
                    // 21-character name stops here and nothing is stored.
                    if (firmwareFileInfo.fileName.Length > 20)
                    {
                        Messages.MessageWarningOK(this, MainActivity.APPLICATION_NAME, Texts.GetString("MUST_BE_ZIP_FILE") + Common.CRCR + Texts.GetString("DESELECT_FILE"));
                        return;
                    }

                    byte level;

                    // The upload is blocked only when the level is read successfully and is under
                    // 30, so 29 is refused and 30 passes. If the read fails, the check is skipped.
                    if ((mGPS.GetBatteryLevel(out level) == true && level < 30))
                    {
                        Messages.MessageWarningOK(this, MainActivity.APPLICATION_NAME, Texts.GetString("MUST_BE_ZIP_FILE") + Common.CRCR + Texts.GetString("LOW_BATTERY_CHARGE"));
                        return;
                    }

                    // The chosen name is stored before the first warning, so the upload later uses
                    // this file even though several dialogs come in between.
                    mFileNameFirmware = firmwareFileInfo.fileName;
                    // Closing this message calls WarningMessageUp, which starts the confirmation
                    // chain.
                    Messages.MessageWarningOK(this, MainActivity.APPLICATION_NAME, Texts.GetString("MUST_BE_ZIP_FILE") + Common.CRCR + Texts.GetString("ARE_YOU_SURE_UPLOAD_FIRMWARE") + Common.CRCR + Texts.GetString("CURRENT_FIRMWARE_VERSION") + Common.CR + Texts.GetString("CURRENT_SOFTWARE_VERSION") + Common.CR + Texts.GetString("DEVICE_WILL_RESTART") + Common.CR + Texts.GetString("UPDATE_PROCESS_TAKE_MIN_UP_TO_10") + Common.CR + ResourceStrings.ReadPrefixedString(49490) + Common.CRCR + Texts.GetString("RECOMMENDED_SOCKET_POWER_CABLE"), WarningMessageUp);
                }
            }
        }

        private void WarningMessageUp(Context context, Messages.DialogButton button, int id)
        {
            // A second warning, this time Yes/No; only Yes in TapButtonYesNo goes on toward the
            // upload.
            Messages.MessageWarningYesNo(this, MainActivity.APPLICATION_NAME, Texts.GetString("MUST_BE_ZIP_FILE") + Common.CRCR + Texts.GetString("UPLOADING_FIRMWARE_PROCCESS_WARNING"), TapButtonYesNo);
        }

        private void TapButtonYesNo(Context context, Messages.DialogButton button, int id = -1)
        {
            if (button == Messages.DialogButton.Yes)
            {
                ConfirmPositionInfo2();
            }
        }

        private void ConfirmPositionInfo2()
        {
            // One more OK message; closing it calls SetBeaconPosition2, which starts the upload.
            Messages.MessageWarningOK(this, MainActivity.APPLICATION_NAME, Texts.GetString("MUST_BE_ZIP_FILE") + Common.CRCR + ResourceStrings.ReadPrefixedString(49806), SetBeaconPosition2);
        }

        private void SetBeaconPosition2(Context context, Messages.DialogButton button, int id)
        {
            ProgressDialogTask task = new ProgressDialogTask(this, Texts.GetString("UPLOADING_FIRMWARE_IN_PROGRESS"), Texts.GetString("UPLOADING_FIRMWARE_WAIT"), UploadFirmwareTask, UploadFirmwareComplete);

            // UploadFirmwareTask does the upload and UploadFirmwareComplete receives its boolean
            // result.
            task.Execute("1");
        }

        private bool UploadFirmwareTask(Context context, ProgressDialogTaskUpdateProgressProc pUpdateProcedure, Java.Lang.String[] arg)
        {
            // The progress callback is stored before watching starts, so the first upload event
            // already has somewhere to report.
            mUpdateProgress = pUpdateProcedure;
            UploadFirmwareWatingProgress();

            // The task result is whatever the receiver's upload call returns, which selects the
            // success or warning message in UploadFirmwareComplete.
            return mGPS.UploadFirmwareIntoSystem(mFileNameFirmware);
        }

        private void UploadFirmwareComplete(Context context, bool result)
        {
            // The handler is unsubscribed before the result is shown, so a later upload from this
            // activity does not add a second handler and count each event twice.
            UploadFirmwareStopWatchingProgress();

            if (result == true)
            {
                Messages.MessageInformationOK(this, MainActivity.APPLICATION_NAME, Texts.GetString("UPLOADING_FIRMWARE_COMPLETE"), UploadFirmwareResultClosed);
            }
            else
            {
                Messages.MessageWarningOK(this, MainActivity.APPLICATION_NAME, Texts.GetString("MUST_BE_ZIP_FILE") + Common.CRCR + Texts.GetString("BASE_STATION_UNREACHABLE"), UploadFirmwareResultClosed);
            }
        }

        private void UploadFirmwareResultClosed(Context context, Messages.DialogButton button, int id)
        {
            // Returns Ok whether the upload succeeded or failed; the caller only learns that an
            // attempt was made. Finish runs once the message is closed.
            SetResult(Result.Ok);
            Finish();
        }

        private void UploadFirmwareWatingProgress()
        {
            mWatchingProgress = true;
            mCounterProgress = 0;

            // Subscribed just before the upload call and removed in UploadFirmwareComplete, which
            // brackets event counting to one upload.
            mGPS.OnUploadingFirmware += mGPS_OnUploadingFirmware;
        }

        private void UploadFirmwareStopWatchingProgress()
        {
            mGPS.OnUploadingFirmware -= mGPS_OnUploadingFirmware;

            mWatchingProgress = false;
        }

        private void mGPS_OnUploadingFirmware(object sender, EventArgs e)
        {
            // Each event adds one, and the running count is what is reported. After three events
            // the dialog receives 3.
            mCounterProgress++;

            if (mUpdateProgress != null)
                mUpdateProgress(mCounterProgress);
        }

        public void OnBarItemClicked(ToolBar sender, int position)
        {
            if (sender == BottomBar)
            {
                if (position == 0)
                {
                    // Position 0 is the back arrow, the first button added in OnCreate. In a
                    // selection state it only clears the selection. Otherwise it leaves the
                    // activity with Canceled.
                    if (mListAdapter.State == AdvanceListViewAdapter.AdapterState.Selecting || mListAdapter.State == AdvanceListViewAdapter.AdapterState.Selected)
                    {
                        mListAdapter.DeleteWithSwipe = true;
                        mListAdapter.ClearSelection();
                    }
                    else
                    {
                        SetResult(Result.Canceled);
                        Finish();
                    }
                }
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
        }

        private bool doGetListFirmwareFilesIntoLocalFolder(WaitingDialogTaskUpdateMessage pUpdateMessageProc, object userParameter, params Java.Lang.String[] arg)
        {
            // Returns false only when there is no receiver, which makes the completion step skip
            // the adapter refresh.
            if (mGPS != null)
            {
                List<FirmwareFileInfo> firmwareFilesInfoList;
                bool result;

                firmwareFilesInfoList = new List<FirmwareFileInfo>();
                // Entries are collected into a local list first and copied into the shared
                // ArrayList inside RunOnUiThread, so the adapter's backing data is changed only on
                // the UI thread.
                result = mGPS.GetFirmwareFilesListIntoSD(firmwareFilesInfoList);

                RunOnUiThread(() =>
                {
                    // The list is cleared before copying, so running the fetch again replaces the
                    // entries instead of adding duplicates.
                    mFirmwareFilesInfoList.Clear();

                    foreach (FirmwareFileInfo firmwareFileInfo in firmwareFilesInfoList)
                    {
                        mFirmwareFilesInfoList.Add(firmwareFileInfo);
                    }
                });

                return true;
            }

            return false;
        }

        private void doUploadFirmwareFilesListComplete(Context context, bool result, object userParameter = null)
        {
            if (result == true)
            {
                if (mListAdapter != null)
                    mListAdapter.NotifyDataSetChanged();
            }

            // Runs whatever the result, so when there is no receiver the empty text still replaces
            // the list.
            UpdateEmptyViewText();
        }

        class FirmwareFileAdapter : AdvanceListViewAdapter
        {
            UpdateFirmware mParent;
            int mItemLayoutResource;
            public FirmwareFileAdapter(UpdateFirmware parent, Context context, ListView listView, ArrayList properties, int itemLayoutResource) : base(parent, context, listView, properties, itemLayoutResource, Resource.Color.colorSelection)
            {
                mParent = parent;
                mItemLayoutResource = itemLayoutResource;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                // The base adapter supplies the row view, and this override only fills in the
                // firmware-specific fields.
                View view = base.GetView(position, convertView, parent);

                if (view != null)
                {
                    FirmwareFileInfo firmwareFileInfo = GetItem(position) as FirmwareFileInfo;

                    if (firmwareFileInfo != null)
                    {
                        ImageView imageView = view.FindViewById<ImageView>(Resource.Id.image);
                        imageView.SetImageResource(Resource.Drawable.firmware);

                        TextView textViewFileName = view.FindViewById<TextView>(Resource.Id.firmware_file_name);
                        // The name and extension go in separate fields: "fw.zip" shows "fw" and
                        // "zip", with the dot removed from the extension.
                        textViewFileName.Text = Path.GetFileNameWithoutExtension(firmwareFileInfo.fileName);

                        TextView textViewExtension = view.FindViewById<TextView>(Resource.Id.firmware_file_extension);
                        textViewExtension.Text = Path.GetExtension(firmwareFileInfo.fileName).Replace(".", "");

                        TextView textViewFileSize = view.FindViewById<TextView>(Resource.Id.firmware_file_size);
                        // The raw byte count is formatted for display by the GNSSUtils helper.
                        textViewFileSize.Text = Utils.GNSSUtils.BytesToString(firmwareFileInfo.fileSize);

                        TextView textViewDataTime = view.FindViewById<TextView>(Resource.Id.firmware_file_date_time);
                        textViewDataTime.Text = firmwareFileInfo.dateTime.ToString();
                    }
                }

                return view;
            }
        }
    }
}
