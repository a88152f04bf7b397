namespace MIRITIA.Components.UI
{
    using System;
    using Android.App;
    using Android.OS;
    using Android.Content;
    using System.Threading.Tasks;
    using MIRITIA.CoreAndroid;
    using Android.Graphics;
    using Android.Graphics.Drawables;

    /// <summary>
    /// Thread to process tasks in progress dialog
    /// </summary>
    public class ProgressDialogTask : AsyncTask<Java.Lang.String, int, bool>
    {
        /// <summary>
        /// Shows a horizontal AdvProgressDialog on the UI thread, runs m_proc on an AsyncTask
        /// worker thread, then dismisses the dialog and calls m_procComplete with the result.
        /// </summary>
        Context m_context;
        private AdvProgressDialog dlgProgress;
        private ProgressDialogTaskMainProc m_proc;
        private ProgressDialogTaskCompleteProc m_procComplete;
        private ProgressDialogTaskCancelProc m_procCancel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressDialogTask" /> class.
        /// </summary>
        /// <param name="context">Context</param>
        /// <param name="sTitle">String task title</param>
        /// <param name="sMessage">String task message</param>
        /// <param name="proc">Method to call</param>
        /// <param name="procComplete">Method to call when task completed</param>
        /// <param name="cancelable">Optional parameter for specifying if dialog can be canceled</param>
        /// <param name="procCancel">Optional parameter for specifying the method to call if dialog is canceled</param>
        public ProgressDialogTask(Context context, String sTitle, String sMessage, ProgressDialogTaskMainProc proc,
            ProgressDialogTaskCompleteProc procComplete, bool cancelable = false,
            ProgressDialogTaskCancelProc procCancel = null)
        {
            m_context = context;
            m_proc = proc;
            m_procComplete = procComplete;
            m_procCancel = procCancel;
            // The dialog is built as non-cancelable, so its OnCancel never fires. Cancelling is
            // possible only through the optional button.
            dlgProgress = new AdvProgressDialog(context, sTitle, sMessage);
            dlgProgress.Indeterminate = false;
            if (cancelable)
            {
                // The click only invokes procCancel; the task is not cancelled here. m_proc has to
                // stop by itself, and OnPostExecute still runs when it returns.
                dlgProgress.SetButton(DialogButtonType.Positive, "Cancel", CancelClicked);
            }
        }

        /// <summary>
        /// User has canceled task
        /// </summary>
        /// <param name="sender">Button that sent event</param>
        /// <param name="e">Event args</param>
        private void CancelClicked(Object sender, DialogClickEventArgs e)
        {
            if (m_procCancel != null)
                m_procCancel();
        }

        /// <summary>
        /// Called before task init
        /// </summary>
        protected override void OnPreExecute()
        {
            dlgProgress.Show();
        }

        /// <summary>
        /// Called on execute task in background
        /// </summary>
        /// <param name="params">Parameters received from task call</param>
        /// <returns>Task return object</returns>
        protected override bool RunInBackground(params Java.Lang.String[] @params)
        {
            // Looper.Prepare throws if the thread already has a Looper, and AsyncTask reuses pool
            // threads, hence the check. m_proc may then create Handlers on this thread.
            if (Looper.MyLooper() == null)
                Looper.Prepare();
            // m_proc reports progress through UpdateProgressBar, and its bool return becomes the
            // result passed to OnPostExecute.
            return m_proc(m_context, UpdateProgressBar, @params);
        }

        /// <summary>
        /// Sets task progress
        /// </summary>
        /// <param name="iProgress">New progress value</param>
        private void UpdateProgressBar(int iProgress)
        {
            ((Activity)m_context).RunOnUiThread(() =>
            {
                // Marshalled to the UI thread through the Activity, so m_context must be an
                // Activity or the cast throws. Safe to call from m_proc on the worker thread.
                dlgProgress.Progress = iProgress;
            });
        }

        /// <summary>
        /// Updates progress dynamically
        /// </summary>
        /// <param name="values">Progrees Value</param>
        protected override void OnProgressUpdate(params int[] values)
        {
            // Reached only through PublishProgress. Only the first value is used, and an empty
            // array throws.
            dlgProgress.Progress = values[0];
        }

        /// <summary>
        /// Called when task has finished
        /// </summary>
        /// <param name="result">Object return from task methods</param>
        protected override void OnPostExecute(bool result)
        {
            try
            {
                // Dismissal happens before the completion callback runs. Exceptions from either
                // are written to the log and swallowed; LogManager.Active is forced on so the
                // entry is always written.
                dlgProgress.Dismiss();
                if (m_procComplete != null)
                {
                    m_procComplete(m_context, result);
                }
            }
            catch (Exception exc)
            {
                LogManager.Active = true;
                LogManager.WriteLogFile(exc.Message);
            }
        }
    }

    /// <summary>
    /// Thread to process tasks in spinning dialog
    /// </summary>
    public class WaitingDialogTask : AsyncTask<Java.Lang.String, int, bool>, Android.Content.IDialogInterfaceOnCancelListener
    {
        /// <summary>
        /// Spinner variant: the background method reports text messages instead of percentages, and
        /// ExtendedParameter is handed to both the background method and the completion callback.
        /// </summary>
        private Context m_context;
        private AdvProgressDialog dlgProgress;
        private WaitingDialogTaskMainProc m_proc;
        private WaitingDialogTaskCompleteProc m_procComplete;
        private WaitingDialogTaskCanceled m_procCanceled;
        private int m_ButtonBackground;

        /// <summary>
        /// The same reference reaches m_proc and m_procComplete, so changes made during the run are
        /// visible on completion.
        /// </summary>
        public object ExtendedParameter;

        /// <summary>
        /// Initializes a new instance of the <see cref="WaitingDialogTask" /> class.
        /// </summary>
        /// <param name="context">Application Context</param>
        /// <param name="sTitle">dialog title</param>
        /// <param name="sMessage">dialog text</param>
        /// <param name="proc">method to excute</param>
        /// <param name="procComplete">method to excute when task completed</param>
        public WaitingDialogTask(Context context, String sTitle, String sMessage, WaitingDialogTaskMainProc proc,
            WaitingDialogTaskCompleteProc procComplete)
        {
            Init(context, sTitle, sMessage, false, proc, procComplete, null, null);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WaitingDialogTask" /> class.
        /// </summary>
        /// <param name="context">Application Context</param>
        /// <param name="sTitle">dialog title</param>
        /// <param name="sMessage">dialog text</param>
        /// <param name="icon">icon resource ID</param>
        /// <param name="proc">method to excute</param>
        /// <param name="procComplete">method to excute when task completed</param>
        public WaitingDialogTask(Context context, String sTitle, String sMessage, int icon, WaitingDialogTaskMainProc proc,
            WaitingDialogTaskCompleteProc procComplete, bool showIcon)
        {
            // This overload is told apart from the cursorColor one only by its trailing bool.
            Init(context, sTitle, sMessage, false, proc, procComplete, null, null, cursorColor: -1, icon: icon);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WaitingDialogTask" /> class.
        /// </summary>
        /// <param name="context">Application Context</param>
        /// <param name="sTitle">dialog title</param>
        /// <param name="sMessage">dialog text</param>
        /// <param name="proc">method to excute</param>
        /// <param name="procComplete">method to excute when task completed</param>
        /// <param name="extendedParameter">extended parameter</param>
        public WaitingDialogTask(Context context, String sTitle, String sMessage, int cursorColor, WaitingDialogTaskMainProc proc,
            WaitingDialogTaskCompleteProc procComplete, object extendedParameter = null)
        {
            Init(context, sTitle, sMessage, false, proc, procComplete, null, extendedParameter, cursorColor);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WaitingDialogTask" /> class. 
        /// </summary>
        /// <param name="context">Application Context</param>
        /// <param name="sTitle">dialog title</param>
        /// <param name="sMessage">dialog text</param>
        /// <param name="cursorColor">cursor color</param>
        /// <param name="Cancelable">Cancelable Dialog</param>
        /// <param name="proc">method to excute</param>
        /// <param name="procComplete">method to excute when task completed</param>
        /// <param name="procCanceled">method to excute when task canceled</param>
        /// <param name="extendedParameter">extended parameter</param>
        public WaitingDialogTask(Context context, String sTitle, String sMessage, int cursorColor, bool Cancelable, WaitingDialogTaskMainProc proc,
            WaitingDialogTaskCompleteProc procComplete, WaitingDialogTaskCanceled procCanceled, object extendedParameter = null)
        {
            Init(context, sTitle, sMessage, Cancelable, proc, procComplete, procCanceled, extendedParameter, cursorColor);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WaitingDialogTask" /> class.
        /// </summary>
        /// <param name="context">Application Context</param>
        /// <param name="sTitle">dialog title</param>
        /// <param name="sMessage">dialog text</param>
        /// <param name="proc">method to excute</param>
        /// <param name="procComplete">method to excute when task completed</param>
        /// <param name="extendedParameter">extended parameter</param>
        public WaitingDialogTask(Context context, String sTitle, String sMessage, WaitingDialogTaskMainProc proc,
            WaitingDialogTaskCompleteProc procComplete, object extendedParameter = null)
        {
            Init(context, sTitle, sMessage, false, proc, procComplete, null, extendedParameter);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WaitingDialogTask" /> class.
        /// </summary>
        /// <param name="context">Application Context</param>
        /// <param name="sTitle">dialog title</param>
        /// <param name="sMessage">dialog text</param>
        /// <param name="Cancelable">Cancelable Dialog</param>
        /// <param name="proc">method to excute</param>
        /// <param name="procComplete">method to excute when task completed</param>
        /// <param name="procCanceled">method to excute when task canceled</param>
        public WaitingDialogTask(Context context, String sTitle, String sMessage, bool Cancelable, WaitingDialogTaskMainProc proc,
            WaitingDialogTaskCompleteProc procComplete, WaitingDialogTaskCanceled procCanceled)
        {
            Init(context, sTitle, sMessage, Cancelable, proc, procComplete, procCanceled, null);
        }

        /// <summary>
        /// Class init
        /// </summary>
        /// <param name="context">Application Context</param>
        /// <param name="sTitle">dialog title</param>
        /// <param name="sMessage">dialog text</param>
        /// <param name="Cancelable">Cancelable Dialog</param>
        /// <param name="proc">method to excute</param>
        /// <param name="procComplete">method to excute when task completed</param>
        /// <param name="procCanceled">method to excute when task canceled</param>
        /// <param name="extendedParameter">extended parameter</param>
        /// <param name="cursorColor">cursor color</param>
        private void Init(Context context, String sTitle, String sMessage, bool Cancelable, WaitingDialogTaskMainProc proc,
            WaitingDialogTaskCompleteProc procComplete, WaitingDialogTaskCanceled procCanceled, object extendedParameter = null,
            int cursorColor = -1, int icon = -1)
        {
            m_context = context;
            ExtendedParameter = extendedParameter;
            m_proc = proc;
            m_procComplete = procComplete;
            m_procCanceled = procCanceled;
            m_ButtonBackground = Android.Resource.Drawable.ButtonDefault;

            dlgProgress = new AdvProgressDialog(context, sTitle, sMessage, horizontal: false,
                cursorColor: cursorColor, cancelable: Cancelable, icon: icon);
            dlgProgress.Indeterminate = true;
            if (Cancelable)
            {
                // strList must be filled before index 5 is read for the cancel button label.
                Components.SetStrings();
                dlgProgress.SetButton(DialogButtonType.Positive, Components.strList[5], CancelButtonClick);
            }
        }

        /// <summary>
        /// Sets cancel button background
        /// </summary>
        /// <param name="background">Background ID</param>
        public void SetButtonBackground(int background)
        {
            m_ButtonBackground = background;
        }

        /// <summary>
        /// Called before task init
        /// </summary>
        protected override void OnPreExecute()
        {
            // Any exception from Show is swallowed, so the background work still starts without a
            // visible dialog.
            try
            {
                dlgProgress.Show();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Called on execute task in background
        /// </summary>
        /// <param name="params">Parameters received from task call</param>
        /// <returns> Task return object</returns>
        protected override bool RunInBackground(params Java.Lang.String[] @params)
        {
            if (Looper.MyLooper() == null)
            {
                Looper.Prepare();
            }
            bool bRet = false;
            // With no m_proc the result is false, and completion is still called with false.
            if (m_proc != null)
            {
                bRet = m_proc(UpdateMessage, ExtendedParameter, @params);
            }
            return bRet;
        }

        /// <summary>
        /// Sets message in dialog
        /// </summary>
        /// <param name="sMessage">Message</param>
        private void UpdateMessage(string sMessage)
        {
            ((Activity)m_context).RunOnUiThread(() =>
            {
                // Marshalled to the UI thread through the Activity; m_context must be an Activity.
                dlgProgress.SetMessage(sMessage);
            });
        }

        /// <summary>
        /// Dialog cancel function
        /// </summary>
        /// <param name="dialog">dialog sending event</param>
        public void OnCancel(IDialogInterface dialog)
        {
            // After Cancel, AsyncTask calls OnCancelled instead of OnPostExecute, so
            // m_procComplete is not called. True also interrupts the worker thread.
            Cancel(true);
            if (m_procCanceled != null)
            {
                m_procCanceled();
            }
        }

        /// <summary>
        /// Event for Cancel Button Pressed
        /// </summary>
        private void CancelButtonClick(Object sender, DialogClickEventArgs e)
        {
            // The AlertDialog closes itself on a button click. This stops the task the same way as
            // OnCancel does.
            Cancel(true);
            if (m_procCanceled != null)
            {
                m_procCanceled();
            }
        }

        /// <summary>
        /// Called when task has finished
        /// </summary>
        /// <param name="result">Object return from task methods</param>
        protected override void OnPostExecute(bool result)
        {
            try
            {
                dlgProgress.Dismiss();
                if (m_procComplete != null)
                {
                    m_procComplete(m_context, result, ExtendedParameter);
                }
            }
            catch (Exception exc)
            {
                LogManager.Active = true;
                LogManager.WriteLogFile(exc.Message);
            }
        }
    }

    /// <summary>
    /// Class to control delta coords to calculate max coord of view
    /// </summary>
    public class DeltaCoords
    {
        /// <summary>
        /// Mutable double holder starting at 0. Because it is a class, one instance can be shared
        /// and updated by reference.
        /// </summary>
        private Double m_dDelta;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeltaCoords" /> class.
        /// </summary>
        public DeltaCoords()
        {
            m_dDelta = 0;
        }

        /// <summary>
        /// Sets/Gets Delta
        /// </summary>
        /// <value>delta value</value>
        public Double Delta
        {
            set { m_dDelta = value; }
            get { return m_dDelta; }
        }
    }
}
