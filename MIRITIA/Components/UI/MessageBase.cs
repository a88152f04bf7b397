/*
 * Builds a non-cancelable alert dialog from a title and message, then displays it on the owning
 * activity's UI thread. The constructor prepares the builder, and Show creates the dialog from it
 * each time it is called. After the dialog appears, Show restyles the message text and the
 * buttons.
 */
using Android.App;
using Android.Content;
using Android.Support.V7.App;
using Android.Widget;

namespace MIRITIA.Components.UI
{
   internal class MessageBase
    {
        protected Android.Content.Context m_context = null;
        protected string m_Title = "";
        protected string m_Message = "";
    
        internal Android.Support.V7.App.AlertDialog.Builder msgBuilder;
        internal Android.Support.V7.App.AlertDialog dialog;

        public MessageBase( Context context
                          , string title
                          , string message)
        {
            Core.Common.SetStrings();

            m_context = context;
            m_Title =  title;
            m_Message = message;            
            dialog = null;

            msgBuilder = new Android.Support.V7.App.AlertDialog.Builder(context);
            // The user cannot dismiss the dialog with the back key or an outside touch.
            msgBuilder.SetCancelable(false);
            msgBuilder.SetTitle(title);
            msgBuilder.SetMessage(message);
        }

        public void Show()
        {
            // When the context is not an Activity, there is no RunOnUiThread to call, so nothing
            // is shown.
            if (msgBuilder != null && m_context is Activity)
            {              
                ((Activity)m_context).RunOnUiThread(() =>
                {
                    dialog = msgBuilder.Create();
                    // The dialog must be shown first, because its message view does not exist
                    // before then.
                    dialog.Show(); 
                    int messageTitleid = m_context.Resources.GetIdentifier("alertTitle", "id", "android");
                    // With an empty message there is no message text to restyle, so this step is
                    // skipped.
                    if (m_Message.Length > 0)
                    {
                        TextView messageText = (TextView)dialog.FindViewById(Android.Resource.Id.Message);
                        messageText.SetTextAppearance(m_context, StyleManager.NormalFont);
                    }

                    MIRITIA.Components.UI.Messages.SetDialogButtonStyle(dialog);
                });
            }
        }
    }
}
