/*
 * Builds and shows an AlertDialog that holds either a horizontal progress bar with a percentage
 * label or a circular spinner with an optional message or icon. The constructor inflates one of
 * two layouts, styles it and configures an AlertDialog.Builder. SetButton adds to that builder, so
 * it must run before Show, which creates the dialog from the builder. After that, Progress,
 * Indeterminate and SetMessage change the live views, and Dismiss closes the dialog. When the
 * dialog is built as cancelable, each dismissal of the shown dialog raises OnCancel.
 */
namespace MIRITIA.Components.UI
{
    using System;
    using Android.Content;
    using Android.Graphics;
    using Android.Graphics.Drawables;
    using Android.OS;
    using Android.Runtime;
    using Android.Support.V7.App;
    using Android.Views;
    using Android.Widget;

    /// <summary>
    /// Implements the dismiss listener so that a cancelable dialog can turn a dismissal into the
    /// OnCancel event.
    /// </summary>
    public class AdvProgressDialog : Java.Lang.Object, Android.Content.IDialogInterfaceOnDismissListener
    {
        Android.Content.Context m_context;
        /// <summary>
        /// Filled by the constructor and SetButton. Show creates the dialog from it, so later
        /// builder changes reach an already shown dialog only through SetMessage, which also
        /// updates the dialog.
        /// </summary>
        private AlertDialog.Builder builder;
        /// <summary>
        /// Stays null until Show runs, which is why Dismiss and SetMessage check it.
        /// </summary>
        private AlertDialog dialog;
        /// <summary>
        /// Assigned only in circular mode with an empty message, the one case where Show calls
        /// RequestLayout on it.
        /// </summary>
        LinearLayout root;
        public ProgressBar progress;
        /// <summary>
        /// In the horizontal layout this label shows the percentage written by Progress. In the
        /// circular layout it shows the message.
        /// </summary>
        private TextView m_label;
        private TextView m_labelMinMax;
        /// <summary>
        /// Only decides whether Show attaches the dismiss listener. The builder itself is always
        /// set non-cancelable.
        /// </summary>
        private bool m_bCancelable;
        private bool m_bHorizontal;

        /// <summary>
        /// Cancel event
        /// </summary>
        public event EventHandler_Cancel OnCancel;

        /// <summary>
        /// AdvProgressDialog class constructor.
        /// </summary>
        /// <param name="context">Context</param>
        /// <param name="title">dialog title</param>
        /// <param name="message">dialog text</param>
        /// <param name="horizontal">Horizontal bar.</param>
        /// <param name="cursorColor">Cursor color if horizontal parameter is false.</param>
        /// <param name="cancelable">Dialog cancelable.</param>
        /// <param name="icon">Icon.</param>
        public AdvProgressDialog(Context context, string title, string message, bool horizontal = true,
                                    int cursorColor = -1, bool cancelable = false, int icon = -1)
        {
            // title and message must not be null, because their Length is read below.
            m_context = context;
            m_bCancelable = cancelable;
            m_bHorizontal = horizontal;

            LayoutInflater inflater;
            View v;
            inflater = LayoutInflater.From(context);
            // The horizontal flag picks the layout here and, further down, decides which views are
            // wired and where the message is shown.
            if (horizontal)
            {
                v = inflater.Inflate(MIRITIAComponents.Resource.Layout.ProgressDialog, null);
            }
            else
            {
                v = inflater.Inflate(MIRITIAComponents.Resource.Layout.ProgressDialogCircular, null);
            }

            progress = (ProgressBar)v.FindViewById(MIRITIAComponents.Resource.Id.progress);
            if (horizontal)
            {
                m_label = (TextView)v.FindViewById(MIRITIAComponents.Resource.Id.pb_label);
                m_labelMinMax = (TextView)v.FindViewById(MIRITIAComponents.Resource.Id.pb_minMax);
            }
            else
            {
                // -1 stands for the dark gray default. Any other value is passed to Color as a
                // packed ARGB int and tints the spinner.
                if (cursorColor != -1)
                {
                    progress.IndeterminateDrawable.SetColorFilter(new Android.Graphics.Color(cursorColor), PorterDuff.Mode.SrcIn);
                }
                else
                {
                    progress.IndeterminateDrawable.SetColorFilter(Android.Graphics.Color.DarkGray, PorterDuff.Mode.SrcIn);
                }

                m_label = (TextView)v.FindViewById(MIRITIAComponents.Resource.Id.pb_label);

                // A real icon id hides the spinner and shows the image in its place.
                if (icon != -1)
                {
                    progress.Visibility = ViewStates.Gone;
                    ImageView imageView = (ImageView) v.FindViewById(MIRITIAComponents.Resource.Id.imgIco);
                    imageView.Visibility = ViewStates.Visible;
                    imageView.SetImageResource(icon);
                }

                if (message.Length > 0)
                {
                    m_label.Text = message;
                    m_label.SetTextAppearance(m_context, StyleManager.NormalFont);
                }
                else
                {
                    // With no message, the label is hidden and the spinner becomes a centered 100
                    // dp square with an 8 dp top margin. Show detects this case and shrinks the
                    // window to a transparent 180 dp box.
                    m_label.Visibility = ViewStates.Gone;
                    root = (LinearLayout)v.FindViewById(MIRITIAComponents.Resource.Id.root);
                    // -1 is MatchParent for both width and height.
                    LinearLayout.LayoutParams viewGroup = new LinearLayout.LayoutParams(-1, -1);
                    viewGroup.Gravity = GravityFlags.Center;
                    root.LayoutParameters = viewGroup;
                    root.SetGravity(GravityFlags.Center);
                    progress.LayoutParameters = new LinearLayout.LayoutParams(MIRITIA.CoreAndroid.DimensionConverter.DPToPixel(m_context, 100),
                        MIRITIA.CoreAndroid.DimensionConverter.DPToPixel(m_context, 100));
                    ((LinearLayout.LayoutParams) progress.LayoutParameters).TopMargin = MIRITIA.CoreAndroid.DimensionConverter.DPToPixel(m_context, 8);
                    ((LinearLayout.LayoutParams)progress.LayoutParameters).Gravity = GravityFlags.Center;
                }
            }

            builder = new AlertDialog.Builder(context);
            // An empty title leaves the dialog without a title bar.
            if (title.Length > 0)
            {
                builder.SetTitle(title);
            }

            // In horizontal mode the message uses the builder's own message area, not a layout
            // label.
            if (horizontal == true)
            {
                builder.SetMessage(message);
            }

            builder.SetCancelable(false);
            builder.SetView(v);
        }

        public AdvProgressDialog(IntPtr handle, JniHandleOwnership transfer)
        {
        }

        /// <summary>
        /// Only DialogButtonType.Positive is handled, and every other type is ignored. The call has
        /// an effect only before Show, since it writes to the builder.
        /// </summary>
        public void SetButton(DialogButtonType type, String text, EventHandler<DialogClickEventArgs> click)
        {
            switch (type)
            {
                case DialogButtonType.Positive:
                    builder.SetPositiveButton(text, click);
                    break;
            }
        }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        public void Show()
        {
            // A new dialog is created from the builder on each call.
            dialog = builder.Create();

            if (m_bCancelable)
            {
                dialog.SetOnDismissListener(this);
            }

            dialog.Show();

            // A hidden label marks the compact spinner case set up in the constructor. That case
            // is also the only one where root is non-null.
            if ((m_label != null) &&
                (m_label.Visibility == ViewStates.Gone))
            {
                dialog.Window.SetLayout(MIRITIA.CoreAndroid.DimensionConverter.DPToPixel(m_context, 180),
                    MIRITIA.CoreAndroid.DimensionConverter.DPToPixel(m_context, 180));
                // The decor view and the window background are both made transparent, so only the
                // spinner shows over a 30% dim.
                dialog.Window.DecorView.SetBackgroundColor(Android.Graphics.Color.Transparent);
                dialog.Window.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));
                dialog.Window.SetDimAmount(0.3f);
                root.RequestLayout();
                progress.RequestLayout();
            }
            else
            {
                // The message view is looked up after Show, because the AlertDialog builds its
                // content views when it is shown.
                TextView msgView = dialog.FindViewById<TextView>(Android.Resource.Id.Message);
                if (msgView != null)
                {
                    msgView.SetTextAppearance(m_context, StyleManager.NormalFont);
                }
                Messages.SetDialogButtonStyle(dialog);
            }
        }

        /// <summary>
        /// IDialogInterfaceOnDismissListener support
        /// </summary>
        /// <param name="dialog">dialog used</param>
        public void OnDismiss(IDialogInterface dialog)
        {
            // Runs on any dismissal, including one caused by calling Dismiss, not only on a user
            // cancel.
            if (OnCancel != null)
            {
                OnCancel();
            }
        }

        /// <summary>
        /// Dismisses the dialog.
        /// </summary>
        public void Dismiss()
        {
            if (dialog != null)
            {
                dialog.Dismiss();
            }
        }

        /// <summary>
        /// Changes the message text in the dialog.
        /// </summary>
        /// <param name="message">New message.</param>
        public void SetMessage(String message)
        {
            // Horizontal mode updates the builder for a later Show and, if the dialog is already
            // shown, updates it too. Circular mode writes to the label.
            if (m_bHorizontal)
            {
                builder.SetMessage(message);
                if (dialog != null)
                {
                    dialog.SetMessage(message);
                }
            }
            else if (m_label != null)
            {
                m_label.Text = message;
            }
            else
            {
                dialog.SetMessage(message);
            }
        }

        /// <summary>
        /// Sets the progress in the dialog.
        /// </summary>
        public int Progress
        {
            get
            {
                return progress.Progress;
            }
            set
            {
                // Values above 100 are ignored, so neither the bar nor the label changes. For
                // example, 42 sets the bar to 42 and the label to "42%", while 150 does nothing.
                if (value <= 100)
                {
                    progress.Progress = value;
                    if (m_label != null)
                    {
                        m_label.Text = value + "%";
                    }
                }
            }
        }

        /// <summary>
        /// Is the dialog indeterminate?
        /// </summary>
        public bool Indeterminate
        {
            get
            {
                return progress.Indeterminate;
            }
            set
            {
                // Passed straight to the ProgressBar. Callers set it right after construction.
                progress.Indeterminate = value;
            }
        }
    }
}
