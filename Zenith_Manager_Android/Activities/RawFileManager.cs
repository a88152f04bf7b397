/*
 * Lists the log files stored on the GPS receiver from MainActivity.AppActivity.ZenithReceiver and
 * lets the user delete them, download checked ones into the raw data folder, or download them into
 * a zip and pass it to a send chooser. The source combo switches between internal and external
 * receiver storage. PopulateList then reloads myRawDataFileList on a background task before the
 * adapter is refreshed. The options menu puts the adapter into a multi or select state, and its
 * OnStateChange event shows one of three hidden bottom-bar buttons whose confirmation dialogs
 * start the delete or extract work. myCurMenuSelection records which menu entry started the select
 * state, and myDeleteItemIndex carries the row whose delete button was pressed over to the dialog
 * answer.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Content;
using Android.Widget;
using Android.Media;
using Android.Util;
using Android.OS;
using Android.Graphics;
using MIRITIA;
using MIRITIA.Core;
using MIRITIA.CoreAndroid;
using MIRITIA.Topo.GPS;
using MIRITIA.Components.UI;
using MIRITIA.Language;
using ZXing.Mobile;
using Zenith_Manager_Android.Activities;
using Zenith_Manager_Android.GPS;
using Zenith_Manager_Android.Utils;
using MIRITIA.Instruments.GPS;

namespace Zenith_Manager_Android.Activities
{
    /// <summary>
    /// Activity hosting the file list; it receives bottom-bar clicks through ToolBar.IOnBarListener
    /// after registering itself in OnCreate.
    /// </summary>
    [Activity (Label = "RawFileManager") ]			
    public class RawFileManager : BaseActivity, ToolBar.IOnBarListener
	{
        /// <summary>
        /// Storage the listed files come from. It becomes the bool external flag passed to
        /// GetLogFilesList, DeleteLogFile and DownloadLogFile, which is true only for External.
        /// </summary>
        private enum LogStorage : int
        {
            Internal = 0,
            External = 1
        }

        /// <summary>
        /// These values are passed as the ids of the normal-state menu entries: sort 0, multi
        /// delete 1, select 2. MyMenuListItemClick receives them as plain ints and compares them
        /// with the MENU_ constants below.
        /// </summary>
        private const short SELECTION_MODE_RECEIVER = 0;
        private const short SELECTION_MODE_BLUETOOTH = 1;
        private const short SELECTION_MODE_LOCAL = 2;

        /// <summary>
        /// Ids compared in MyMenuListItemClick. In the select-state menu, MENU_SORT (0) is the id
        /// of the select-all entry and MENU_SELECT_ALL (1) is the id of the clear-selection entry.
        /// In the normal state, 0, 1 and 2 start multi delete, select for download and select for
        /// extract.
        /// </summary>
        private const int MENU_SORT = 0;
        private const int MENU_SELECT_ALL = 1;
        private const int MENU_DELETE_MULTI = 2;
        private const int	MENU_DELETE_SINGLE	= 3;
        private const int	MENU_EXTRACT = 4;

        /// <summary>
        /// LogFileData items shared with myRawDataAdapter, which is built over this same instance.
        /// It is only cleared and refilled in place; the field is assigned once, in OnCreate.
        /// </summary>
        ArrayList										myRawDataFileList;
        RawFileAdapter                                  myRawDataAdapter;
        TextView										myHintTextView;
        ListView										myRawDataListView;
        GPSReceiver                                     myGPSReceiver;
        /// <summary>
        /// Adapter position of the row whose delete button was pressed, or -1 when there is none.
        /// It is set in MyRawDataAdapter_OnDeleteButtonClick and read when the confirmation dialog
        /// is answered.
        /// </summary>
        int                                             myDeleteItemIndex;
        /// <summary>
        /// Id of the last normal-state menu entry chosen. It is -1 after OnCreate and after Back
        /// leaves a selection state. MyRawDataAdapter_OnStateChange uses it to choose between
        /// action buttons 3 and 4.
        /// </summary>
        int                                             myCurMenuSelection;
        /// <summary>
        /// Entries of the source combo: index 0 is the receiver entry and index 1 the local entry.
        /// MyFileDataSourceCombo_ItemSelected maps them to Internal and External.
        /// </summary>
        ArrayList                                       myFileSourceList;
        PanelComboInput                                 myFileDataSourceCombo;
        LogStorage                                      myLogStorage;
         
		/// <summary>
		/// Name of the zip that MyExtractFiles writes. MyExtractDialogButtonClick combines the same
		/// name with the same folder to find the zip to attach.
		/// </summary>
		const string RAW_DATA_FILE_NAME	= "Raw data files.zip";
 
        /// <summary>
        /// The flags are OR-ed as ints and cast back, so the app bar gets both the menu option and
        /// the logo option.
        /// </summary>
        public RawFileManager() : base((AppBarOptions)((int)AppBarOptions.aoMenu | (int)AppBarOptions.aoLogo))
        {
        }

        protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
               
            // PopulateList only queries the receiver when this reference is not null, and reports
            // false otherwise.
            myGPSReceiver = MainActivity.AppActivity.ZenithReceiver;

            SetContentView(Resource.Layout.RawFiles);

            AppBar.Title = Strings.RawFileManager;
            AppBar.SetAppIcon(0, false);

            // OnBarItemClicked handles positions 0 to 4, and MyRawDataAdapter_OnStateChange shows
            // or hides indices 2, 3 and 4. Both rely on these buttons keeping the same order, so
            // reordering the AddButton calls changes which handler each button reaches.
            BottomBar.AddButton(BottomBarButton.bbBack);
            BottomBar.AddButton(BottomBarButton.bbOptions);
            BottomBar.AddButton(BottomBarButton.bbExtract, Strings.ActionDescExtract);
            BottomBar.AddButton(BottomBarButton.bbDelete, Strings.ActionDescDelete);
            BottomBar.AddButton(BottomBarButton.bbOk, Strings.ActionDescOk);
            BottomBar.AddButton(BottomBarButton.bbCancel, Strings.ActionDescCancel);
            BottomBar.RegisterBarListener(this);
            // The three action buttons start hidden. Only MyRawDataAdapter_OnStateChange shows
            // them, once the adapter leaves its normal state.
            BottomBar.SetButtonVisibility(2, ViewStates.Gone);
            BottomBar.SetButtonVisibility(3, ViewStates.Gone);
            BottomBar.SetButtonVisibility(4, ViewStates.Gone);

            // Start state: no row pending deletion, no menu entry chosen, files read from internal
            // storage.
            myRawDataFileList = new ArrayList();
            myDeleteItemIndex = -1;
            myCurMenuSelection = -1;
            myLogStorage = LogStorage.Internal;

            myFileSourceList = new ArrayList();
            myFileSourceList.Add(Strings.DataFileSourceReceiver);
            myFileSourceList.Add(Strings.DataFileSourceLocal);

            myHintTextView = (TextView)FindViewById(Resource.Id.textViewHint);
            myHintTextView.Text = Strings.KFMHint;

            myFileDataSourceCombo = (PanelComboInput)FindViewById(Resource.Id.panelComboInputFileSource);
            myFileDataSourceCombo.Caption = Strings.DataFileSource;
            // The spinner is filled between BeginUpdate and EndUpdate with item 0 preselected. The
            // ItemSelected handler is attached only afterwards.
            myFileDataSourceCombo.ComboComponent.BeginUpdate();
            myFileDataSourceCombo.ComboComponent.SetSpinner(myFileDataSourceCombo.Caption, myFileSourceList, 0);
            myFileDataSourceCombo.ComboComponent.EndUpdate();
            myFileDataSourceCombo.ComboComponent.ItemSelected += MyFileDataSourceCombo_ItemSelected;

            myRawDataListView = (ListView)FindViewById(Resource.Id.listViewFiles);

            // The adapter wraps myRawDataFileList itself rather than a copy of it. Swipe delete
            // starts on; the select menu entries turn it off, and Back turns it on again.
            myRawDataAdapter = new RawFileAdapter(this, this, myRawDataListView, myRawDataFileList, Resource.Layout.listview_item);
            myRawDataAdapter.DeleteWithSwipe = true;
            myRawDataAdapter.MultiDelete = true;
            myRawDataAdapter.OnDeleteButtonClick += MyRawDataAdapter_OnDeleteButtonClick;
            myRawDataAdapter.OnStateChange += MyRawDataAdapter_OnStateChange;
            myRawDataListView.Adapter = myRawDataAdapter;

            // Called last so the adapter, list view and hint view all exist before the task's
            // completion callback uses them.
            PopulateList();
        }

        /// <summary>
        /// Any position other than 0 selects External, so the receiver entry maps to Internal and
        /// the local entry maps to External. The list is then reloaded from the chosen storage.
        /// </summary>
        private void MyFileDataSourceCombo_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (e.Position == 0)
            {
                myLogStorage = LogStorage.Internal;
            }
            else
            {
                myLogStorage = LogStorage.External;
            }

            PopulateList();
        }

        /// <summary>
        /// Called after every change to the list. With an empty adapter the hint replaces the list
        /// view; otherwise the list is shown. The options button then follows through SortBar.
        /// </summary>
        private void DataChanged()
        {
            if (myRawDataAdapter.Count > 0)
            {
                myHintTextView.Visibility = ViewStates.Gone;
                myRawDataListView.Visibility = ViewStates.Visible;
            }
            else
            {
                myHintTextView.Visibility = ViewStates.Visible;
                myRawDataListView.Visibility = ViewStates.Gone;
            }

            SortBar();
        }

        /// <summary>
        /// With no files the options button is made Invisible rather than Gone, so it keeps its
        /// slot in the bar.
        /// </summary>
        private void SortBar()
        {
            if (myRawDataAdapter.Count > 0)
            {
                BottomBar.SetButtonVisibility(1, ViewStates.Visible);
            }
            else
            {
                BottomBar.SetButtonVisibility(1, ViewStates.Invisible);
            }
        }

        /// <summary>
        /// Runs the receiver query on a WaitingDialogTask worker while a waiting dialog is shown.
        /// The worker fills a local list, then posts the copy into myRawDataFileList to the UI
        /// thread, so the list the adapter reads is changed only there. When there is no receiver
        /// the worker returns false: the completion skips NotifyDataSetChanged but still calls
        /// DataChanged, which shows the hint if the list is empty.
        /// </summary>
        private void PopulateList()
        {
            WaitingDialogTask task = new WaitingDialogTask
                (
                    this, 
                    AppBar.Title, 
                    Strings.WaitDialogMsgSearchingFiles, 
                    delegate(WaitingDialogTaskUpdateMessage msgUpdateProc, object prms, Java.Lang.String[] data)
                    {
                        if (myGPSReceiver != null)
                        {
                            ArrayList list = new ArrayList();
                            myGPSReceiver.GetLogFilesList(list, myLogStorage == LogStorage.External);

                            RunOnUiThread(() =>
                                {
                                    // Clearing first makes a source switch replace the old entries
                                    // instead of appending to them.
                                    myRawDataFileList.Clear();
                                    foreach (LogFileData fileData in list)
                                    {
                                        int index = myRawDataFileList.Add(fileData);
                                    }
                                }
                            );
                            return true;
                        }
                        return false;
                    },
                    delegate (Context cntxt, bool res, object prms)
                    {
                        if (res && (myRawDataAdapter != null))
                        {
                            myRawDataAdapter.NotifyDataSetChanged();
                        }
                        DataChanged();
                    }
                );
            // The worker delegate does not read its data argument, so an empty string is passed.
            task.Execute("");

        }

        /// <summary>
        /// Only clicks from BottomBar are handled; positions follow the AddButton order set in
        /// OnCreate.
        /// </summary>
        public void OnBarItemClicked(ToolBar sender, int position)
        {
            if (sender == BottomBar)
            {
                switch (position)
                {
                    // In a multi or select state, Back resets myCurMenuSelection, turns swipe
                    // delete back on and clears the selection, and the activity stays open. Only
                    // in the normal state does it set Canceled and finish.
                    case 0:
                        // close
                        if ((myRawDataAdapter.State == AdvanceListViewAdapter.AdapterState.abOptionMulti) || (myRawDataAdapter.State == AdvanceListViewAdapter.AdapterState.abOptionSelect))
                        {
                            myCurMenuSelection = -1;
                            myRawDataAdapter.DeleteWithSwipe = true;
                            myRawDataAdapter.ClearSelection();
                        }
                        else
                        {
                            SetResult(Result.Canceled);
                            Finish();
                        }
                        break;
                    // The menu depends on the adapter state. In multi or select state it offers
                    // select all and clear selection, with ids 0 and 1. Otherwise it offers sort,
                    // multi delete and select, with ids 0, 1 and 2. Both menus send the chosen id
                    // to MyMenuListItemClick.
                    case 1:
                        // Options
                        if ((myRawDataAdapter.State == AdvanceListViewAdapter.AdapterState.abOptionMulti) || (myRawDataAdapter.State == AdvanceListViewAdapter.AdapterState.abOptionSelect))
                        {
                            List<QuickAction> items = new List<QuickAction>();
                            items.Add(new QuickAction(Resources.GetDrawable(Resource.Drawable.ic_action_select_all_light), Strings.MenuSelectAll, MENU_SORT));
                            items.Add(new QuickAction(Resources.GetDrawable(Resource.Drawable.ic_action_remove_light), Strings.MenuClearSelection, MENU_SELECT_ALL));
                            Dialogs.DialogMenuList(this, Strings.ActionDescExtract, items, false, true, Resources.GetDimensionPixelSize(Resource.Dimension.qlmenu_width), MyMenuListItemClick);
                        }
                        else
                        {
                            List<QuickAction> items = new List<QuickAction>();
                            items.Add(new QuickAction(Resources.GetDrawable(Resource.Drawable.ic_command_sort), Strings.MenuSort, SELECTION_MODE_RECEIVER));
                            items.Add(new QuickAction(Resources.GetDrawable(Resource.Drawable.ic_command_multi_delete), Strings.MenuDeleteMulti, SELECTION_MODE_BLUETOOTH));
                            items.Add(new QuickAction(Resources.GetDrawable(Resource.Drawable.ic_command_unselect), Strings.MenuSelect, SELECTION_MODE_LOCAL));
                            Dialogs.DialogMenuList(this, Strings.ActionDescExtract, items, false, true, Resources.GetDimensionPixelSize(Resource.Dimension.qlmenu_width), MyMenuListItemClick);
                        }
                        break;
                    // Positions 2, 3 and 4 ask for confirmation only when at least one item is
                    // checked; with an empty selection nothing happens. The answers go to the
                    // multi delete, download and extract-and-send handlers.
                    case 2:
                        if (myRawDataAdapter.CheckedItems.Count > 0)
                        {
                            Messages.MessageWarningYesNo(this, AppBar.Title, Strings.DeleteMultiFilesQuestion, MyMultiDeleteDialogButtonClick);
                        }
                        break;
                    case 3:
                        if (myRawDataAdapter.CheckedItems.Count > 0)
                        {
                            Messages.MessageWarningYesNo(this, AppBar.Title, Strings.DeleteSingleFilesQuestion, MyDownloadDialogButtonClick);
                        }
                        break;
                    case 4:
                        if (myRawDataAdapter.CheckedItems.Count > 0)
                        {
                            Messages.MessageWarningYesNo(this, AppBar.Title, Strings.DeleteSingleFilesQuestion, MyExtractDialogButtonClick);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Only forwards to the base class; no request codes are handled here.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
 			base.OnActivityResult(requestCode, resultCode, data);
        }
            
        /// <summary>
        /// Reads the id according to the adapter state. Example: in the normal state, choosing id 1
        /// stores myCurMenuSelection = 1, turns off swipe delete and enters select mode. When the
        /// adapter then reports abOptionSelect, OnStateChange shows button 3, which leads to the
        /// download confirmation. Id 0 enters multi delete mode and leaves swipe delete as it was.
        /// </summary>
        private void MyMenuListItemClick(int index)
        {
            if ((myRawDataAdapter.State == AdvanceListViewAdapter.AdapterState.abOptionMulti) || (myRawDataAdapter.State == AdvanceListViewAdapter.AdapterState.abOptionSelect))
            {
                switch (index)
                {
                    case MENU_SORT:
                        myRawDataAdapter.SelectAll();
                        break;
                    case MENU_SELECT_ALL:
                        myRawDataAdapter.DeselectAll();
                        break;
                }
            }
            else
            {
                myCurMenuSelection = index;
                if (index == MENU_SORT)
                {
                    myRawDataAdapter.SetMultiDeleteMode();
                }
                else if (index == MENU_SELECT_ALL)
                {
                    myRawDataAdapter.DeleteWithSwipe = false;
                    myRawDataAdapter.SetMultiSelectMode();
                }
                else if (index == MENU_DELETE_MULTI)
                {
                    myRawDataAdapter.DeleteWithSwipe = false;
                    myRawDataAdapter.SetMultiSelectMode();
                }
            }
        }

        /// <summary>
        /// Deletes each checked file on the receiver, walking CheckedItems from last to first, and
        /// removes the same LogFileData object from the backing list by reference. Afterwards the
        /// selection is cleared, the list scrolls to the top and DataChanged updates the hint and
        /// buttons.
        /// </summary>
        private void MyMultiDeleteDialogButtonClick(Context context, Messages.DialogButton btn, int popup_data=-1)
        {
            if (btn == Messages.DialogButton.btYes)
            {
                int fileCount = myRawDataAdapter.CheckedItems.Count;
                for (int i = fileCount - 1; i >= 0; i--)
                {
                    LogFileData fileData = myRawDataAdapter.CheckedItems[i] as LogFileData;
                    bool res = myGPSReceiver.DeleteLogFile(fileData.FileName, myLogStorage == LogStorage.External);
                    myRawDataFileList.Remove(fileData);
                }

                myRawDataAdapter.ClearSelection();
                ListViewUtils.EnsureVisible(myRawDataListView, 0);
                DataChanged();
            }
        }

        /// <summary>
        /// Asks only when the index lies inside the list. The index itself travels in
        /// myDeleteItemIndex, not through the dialog.
        /// </summary>
        private void PerformSingleFileDelete(int itemIndex)
        {
            if ((itemIndex >= 0) && (itemIndex < myRawDataFileList.Count))
            {
                Messages.MessageWarningYesNo(this, AppBar.Title, Strings.DeleteSingleFileQuestion, MySingleDeleteDialogButtonClick);
            }
        }

        /// <summary>
        /// The index is checked again against the current list before it is used. After RemoveAt,
        /// EnsureVisible at the same index scrolls to the row that moved into the freed slot:
        /// deleting index 3 of 5 rows keeps the former index 4 in view. A No answer only clears the
        /// selection and leaves myDeleteItemIndex as it was.
        /// </summary>
        private void MySingleDeleteDialogButtonClick(Context context, Messages.DialogButton btn, int popup_data=-1)
        {
            if (btn == Messages.DialogButton.btYes)
            {
                if (myDeleteItemIndex >= 0)
                {
                    if (myDeleteItemIndex < myRawDataFileList.Count)
                    {
                        LogFileData fileData = (LogFileData)myRawDataFileList[myDeleteItemIndex];
                        bool res = myGPSReceiver.DeleteLogFile(fileData.FileName, myLogStorage == LogStorage.External);
                        myRawDataFileList.RemoveAt(myDeleteItemIndex);

                        myRawDataAdapter.NotifyDataSetChanged();
                        ListViewUtils.EnsureVisible(myRawDataListView, myDeleteItemIndex);
                        myDeleteItemIndex = -1;
                        DataChanged();
                    }
                }
            }
            else
            {
                myRawDataAdapter.ClearSelection();
            }
        }

        /// <summary>
        /// Downloads the checked files into the raw data folder without zipping, on a
        /// ProgressDialogTask worker; any exception from MyExtractFiles becomes false. The
        /// completion clears the selection, scrolls to the top, refreshes the views and posts the
        /// saved message to the UI thread.
        /// </summary>
        private void MyDownloadDialogButtonClick(Context context, Messages.DialogButton btn, int popup_data = -1)
        {
            if (btn == Messages.DialogButton.btYes)
            {
                ProgressDialogTask task = new ProgressDialogTask
                   (
                       this,
                       AppBar.Title,
                       Strings.WaitDialogMsgExractingFiles,
                       delegate (Context cntxt, ProgressDialogTaskUpdateProgressProc updateProgressProc, Java.Lang.String[] data)
                       {
                           try
                           {
                               return MyExtractFiles(updateProgressProc, false);
                           }
                           catch
                           {
                               return false;
                           }
                       },
                       delegate (Context cntxt, bool res)
                       {
                           myRawDataAdapter.ClearSelection();
                           ListViewUtils.EnsureVisible(myRawDataListView, 0);
                           DataChanged();
                           RunOnUiThread(() =>
                               {
                                   Messages.MessageWarningOK(this, MainActivity.APPLICATION_NAME, Strings.RawFilesSavedTitle + Common.CRCR + Strings.RawFilesSavedMsg, null, -1);
                               }
                           );
                       },
                       false,
                       null
                   );
                task.Execute("");
            }
        }

        /// <summary>
        /// Creates the raw data folder when it is missing, then downloads every checked file into
        /// it while receiver polling is paused. Polling is restarted with prStandard only if it was
        /// running before. With no checked items the loop is skipped, so no division by zero
        /// occurs, and the result is true when not zipping. When zipping, the result becomes
        /// ZipFile's outcome for the collected paths. Any exception yields false.
        /// </summary>
        private bool MyExtractFiles(ProgressDialogTaskUpdateProgressProc updateProgressProc, bool zipFiles)
        {
            bool result = false;
            try
            {
                string rawDataPath = GNSSUtils.GetRawDataPath();
                if (!Directory.Exists(rawDataPath))
                {
                    Directory.CreateDirectory(rawDataPath);
                }

                int fileCount = myRawDataAdapter.CheckedItems.Count;
                int processedCount = 0;
                ArrayList extractedFiles = new ArrayList();

                // The polling state is captured before stopping so it is restored only when it was
                // active.
                bool pollingActive = myGPSReceiver.PollingActive;
                if (pollingActive)
                {
                    myGPSReceiver.StopPolling();
                }

                for (int i = 0; i < fileCount; i++)
                {
                    processedCount++;
                    LogFileData fileData = myRawDataAdapter.CheckedItems[i] as LogFileData;
                    bool res = myGPSReceiver.DownloadLogFile(fileData.FileName, rawDataPath, myLogStorage == LogStorage.External);
                    extractedFiles.Add(rawDataPath + fileData.FileName);
                    // 100d makes the division floating point, and the cast truncates. With 3 files
                    // the steps are 33, 66 (from 66.67) and 100.
                    updateProgressProc((int)(100d * processedCount / fileCount));
                }

                if (pollingActive)
                {
                    myGPSReceiver.StartPolling(GPSPollingRequest.prStandard);
                }

                result = true;
                if (zipFiles)
                {
                    // Uses the same folder and RAW_DATA_FILE_NAME that the completion in
                    // MyExtractDialogButtonClick uses to find the zip.
                    string storagePath = GNSSUtils.GetRawDataPath();
                    string zipFilePath = System.IO.Path.Combine(storagePath, RAW_DATA_FILE_NAME);
                    result = FileUtils.ZipFile(extractedFiles, zipFilePath);
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Runs MyExtractFiles with zipping on a ProgressDialogTask. On success it offers the zip
        /// through a send chooser typed application/zip; on failure it shows the extract error
        /// message.
        /// </summary>
        private void MyExtractDialogButtonClick(Context context, Messages.DialogButton btn, int popup_data= -1)
        {
            if (btn == Messages.DialogButton.btYes)
            {
                ProgressDialogTask task = new ProgressDialogTask
                   (
                       this,
                       AppBar.Title,
                       Strings.WaitDialogMsgSearchingFiles,
                       delegate (Context cntxt, ProgressDialogTaskUpdateProgressProc updateProgressProc, Java.Lang.String[] data)
                       {
                           try
                           {
                               return MyExtractFiles(updateProgressProc, true);
                           }
                           catch
                           {
                               return false;
                           }
                       },
                       delegate (Context cntxt, bool res)
                       {
                           myRawDataAdapter.ClearSelection();
                           ListViewUtils.EnsureVisible(myRawDataListView, 0);
                           DataChanged();
                           if (res)
                           {
                               // The zip is looked up where MyExtractFiles writes it. The
                               // attachment is added only if a file exists at this path; otherwise
                               // the chooser still opens with a subject and no stream.
                               string storagePath = GNSSUtils.GetRawDataPath();
                               string filePath = System.IO.Path.Combine(storagePath, RAW_DATA_FILE_NAME);

                               Intent emailIntent = new Intent(Intent.ActionSend);
                               emailIntent.SetType("application/zip");
                               emailIntent.PutExtra(Android.Content.Intent.ExtraSubject, "Zenith30 Raw Data files");
                               if (File.Exists(filePath))
                               {
                                   // Every occurrence of the string returned by
                                   // GetExternalPath(true) is removed, so GetFileUri receives the
                                   // path relative to that root. For example, if the root is
                                   // "/ext", then "/ext/raw/x.zip" becomes "/raw/x.zip".
                                   string relativePath = filePath.Replace(FileUtils.GetExternalPath(true), "");
                                   emailIntent.PutExtra(Intent.ExtraStream, FileUtils.GetFileUri(cntxt, relativePath));
                               }
                               // The chooser is started from the task's context cntxt, after the
                               // stream extra has been added if the zip exists.
                               cntxt.StartActivity(Intent.CreateChooser(emailIntent, "Send mail..."));
                           }
                           else
                           {
                               Messages.MessageWarningOK(this, AppBar.Title, Strings.ExtractErrorTitle + Common.CR + Strings.ExtractErrorMsg);
                           }
                       },
                       false,
                       null
                   );
                task.Execute("");
            }
        }

        /// <summary>
        /// The delete button sits directly inside the row view, so its parent is passed to
        /// GetPositionForView to get the row's adapter position.
        /// </summary>
        private void MyRawDataAdapter_OnDeleteButtonClick(object sender, EventArgs e)
        {
            View v = ((View)((Button)sender).Parent) as View;

            myDeleteItemIndex = myRawDataListView.GetPositionForView(v);
            PerformSingleFileDelete(myDeleteItemIndex);

        }

        /// <summary>
        /// In the normal state the spacer returns and all three action buttons are hidden. In multi
        /// state the spacer goes and button 2 appears. In select state, button 3 or 4 appears for
        /// myCurMenuSelection 1 or 2; any other value leaves the bar unchanged.
        /// </summary>
        private void MyRawDataAdapter_OnStateChange(AdvanceListViewAdapter.AdapterState newState)
        {
            if (newState == AdvanceListViewAdapter.AdapterState.abNormal)
            {
                BottomBar.SetSpaceVisibility(ViewStates.Visible);
                BottomBar.SetButtonVisibility(2, ViewStates.Gone);
                BottomBar.SetButtonVisibility(3, ViewStates.Gone);
                BottomBar.SetButtonVisibility(4, ViewStates.Gone);
            }
            else if (newState == AdvanceListViewAdapter.AdapterState.abOptionMulti)
            {
                BottomBar.SetSpaceVisibility(ViewStates.Gone);
                BottomBar.SetButtonVisibility(2, ViewStates.Visible);
            }
            else if (newState == AdvanceListViewAdapter.AdapterState.abOptionSelect)
            {
                if (myCurMenuSelection == MENU_SELECT_ALL)
                {
                    BottomBar.SetSpaceVisibility(ViewStates.Gone);
                    BottomBar.SetButtonVisibility(3, ViewStates.Visible);
                }
                else if (myCurMenuSelection == MENU_DELETE_MULTI)
                {
                    BottomBar.SetSpaceVisibility(ViewStates.Gone);
                    BottomBar.SetButtonVisibility(4, ViewStates.Visible);
                }
            }
        }

        /// <summary>
        /// Row adapter over the shared ArrayList. The base AdvanceListViewAdapter handles states,
        /// selection and row creation with the list_item_selected colour; this subclass fills in
        /// the row fields.
        /// </summary>
        private class RawFileAdapter : AdvanceListViewAdapter
        {
            private RawFileManager myOwner;
            private int myResource;

            public RawFileAdapter(RawFileManager owner, Context context, ListView parentListView, ArrayList items, int resource) : base(owner, context, parentListView, items, resource, Resource.Color.list_item_selected)
            {
                myOwner = owner;
                myResource = resource;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                // The base class supplies the row view, and its fields are filled only when that
                // view is not null.
                View view = base.GetView(position, convertView, parent);

                if (view != null)
                {
                    LogFileData fileData = this.GetItem(position) as LogFileData;

                    ImageView imgView = view.FindViewById<ImageView>(Resource.Id.imageViewListRowIcon);
                    imgView.SetImageResource(Resource.Drawable.ic_receiver_small);

                    TextView textView = view.FindViewById<TextView>(Resource.Id.textViewListRowTitle);
                    // GetExtension returns the extension with its leading dot, which is stripped
                    // for the format column: "track.bin" shows title "track" and format "bin".
                    textView.Text = System.IO.Path.GetFileNameWithoutExtension(fileData.FileName);

                    textView = view.FindViewById<TextView>(Resource.Id.textViewListRowFormat);
                    textView.Text = System.IO.Path.GetExtension(fileData.FileName).Replace(".", "");
                    
                    textView = view.FindViewById<TextView>(Resource.Id.textViewListRowSubTitle);
                    textView.Text = fileData.FileSize;

                    textView = view.FindViewById<TextView>(Resource.Id.textViewListRowDate);
                    textView.Text = fileData.FileDateTime;

                    CheckBox cb = view.FindViewById<CheckBox>(Resource.Id.checkBoxListRowSelect);
                    // The checkbox is set Visible only in select state. In other states its
                    // visibility stays as the base adapter left it.
                    if (this.State == AdvanceListViewAdapter.AdapterState.abOptionSelect)
                    {
                        cb.Visibility = ViewStates.Visible;
                    }
                }
                return view;
            }
        }
    
    }
}
