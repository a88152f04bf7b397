/*
 * Builds and shows modal Android dialogs: information, warning, error, text and password prompts,
 * and list choices. Results go back to the caller through the delegates declared at the bottom.
 * Most public methods first call Common.SetStrings. They then fill a support-library
 * AlertDialog.Builder with a title, a message or an inflated custom view, and buttons labelled
 * from Common.strList, and make it non-cancelable. When the context is an Activity, the dialog is
 * created and shown on the UI thread. After Show, SetDivider and SetDialogButtonStyle adjust the
 * list and button views. A tap comes back as a DialogButton flag value, together with whatever the
 * caller supplied: a messageID, a parameter object, the typed text or a list index.
 */
using System;
using Android.Widget;
using Android.Content;
using Android.App;
using Android.Support.V7.App;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Text;
using Android.Support.V7.View;
using Android.Views;
using Android.Net;
using System.IO;
using Java.IO;
using MIRITIA.Core;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace MIRITIA.Components.UI
{
    /////
    /// 消息管理
    /// 
    /// <created>
    /// 2015.01.
    /// </created>
    /////
    public class Messages
    {
		#region 自定义对话框设置方法
		/// <summary>
		/// 设置对话框按钮的样式
		/// </summary>
		/// <param name="dialog"></param>
		/// <remarks></remarks>
		public static void SetDialogButtonStyle(AlertDialog dialog)
		{
			//特殊处理：有些机型（如：三星Note3）的系统未按默认的按钮顺序显示对话框按钮，必须通过API来设置
			Button positive = dialog.GetButton((int)DialogButtonType.Positive);
			// Callers run this only after dialog.Show(), when the dialog has built its three
			// button views. Each button is then checked for visibility to decide how the bar is
			// laid out.
			Button netural = dialog.GetButton((int)DialogButtonType.Neutral);
			Button negtive = dialog.GetButton((int)DialogButtonType.Negative);
			// True only when the neutral button is the sole visible one. That is the case for the
			// plain OK and error dialogs in this class, which add nothing but SetNeutralButton.
			bool iIsCenteredButton = netural.Visibility == ViewStates.Visible && positive.Visibility == ViewStates.Gone && negtive.Visibility == ViewStates.Gone;
			// Number of visible buttons, from 0 to 3. Example: a Yes/No dialog shows positive and
			// negative, so iCount is 2. A Yes/No/Cancel dialog shows all three, so iCount is 3.
			int iCount = 0;

			if (positive.Visibility == ViewStates.Visible)
			{
				iCount++;
			}
			if (netural.Visibility == ViewStates.Visible)
			{
				iCount++;
			}
			if (negtive.Visibility == ViewStates.Visible)
			{
				iCount++;
			}

			// The neutral button's layout parameters are cast to LinearLayout.LayoutParams. This
			// relies on the button bar handing out that type; any other type throws
			// InvalidCastException here.
			if (netural != null && netural.LayoutParameters != null)
			{
				LinearLayout.LayoutParams layoutParameters = (LinearLayout.LayoutParams)netural.LayoutParameters;
				// With a lone neutral button, the button is stretched to the full bar width and
				// its gravity is set to right and vertically centred. Example: MessageError adds
				// only a neutral OK, so iIsCenteredButton is true, iCount is 1 and this branch
				// runs.
				if (iIsCenteredButton)
				{
					layoutParameters.Width = LinearLayout.LayoutParams.MatchParent;
					layoutParameters.Gravity = GravityFlags.Right | GravityFlags.CenterVertical;
				}
				else if (iCount > 1)
				{
					// When the neutral button shares the bar with others, its label turns black.
					// The positive button's colour is never touched here, so it keeps the theme's
					// colour.
					netural.SetTextColor(Color.Black);
				}
				// Margins are raw pixels in the order left, top, right, bottom, and they apply in
				// both branches. The parameters are assigned back afterwards so the changed values
				// are applied to the button.
				layoutParameters.SetMargins(8, 8, 8, 0);
				netural.LayoutParameters = layoutParameters;
			}

			if (negtive != null)
			{
				// The negative label turns black only when it shares the bar, e.g. Yes/No (iCount
				// 2) or OK/Cancel. A negative button shown alone (iCount 1) keeps its theme
				// colour.
				if (iCount > 1)
				{
					negtive.SetTextColor(Color.Black);
				}
			}
		}

		/// <summary>
		/// Only dialogs built with list items, such as the one in MessagePrompt_List, have a
		/// ListView. For message-only dialogs it is null and this method changes nothing. Padding
		/// is in pixels, and the divider becomes a 1-pixel light-grey line between rows.
		/// </summary>
		public static void SetDivider(AlertDialog dialog)
		{
			if (dialog.ListView != null)
			{
				dialog.ListView.SetPadding(24, 8, 24, 8);
				dialog.ListView.Divider = new ColorDrawable(Color.LightGray);
				dialog.ListView.DividerHeight = 1;
			}
		}
		#endregion

		#region 信息
		/// <summary>
		/// 信息对话框，对话框有一个']确定'按钮
		/// </summary>
		/// <param name="context">当前活动窗口</param>
		/// <param name="title">标题</param>
		/// <param name="message">文本内容</param>
		/// <remarks></remarks>
		public static void MessageInformationOK(Context context, string title, string message)
		{
            //初始化公共字符串
            MIRITIA.Core.Common.SetStrings();

			//设置构建信息
			AlertDialog.Builder msgBuilder = new AlertDialog.Builder(context);
			// Not cancelable, so the back key and taps outside the dialog do not close it. The
			// only way out is the button, which keeps a button result as the single way the dialog
			// ends.
			msgBuilder.SetCancelable(false);
			msgBuilder.SetTitle(title);
			msgBuilder.SetMessage(message);


            // strList[0] is the label this class puts on every OK button. The empty handler means
            // a tap simply closes the dialog and nothing is reported to the caller.
            msgBuilder.SetNeutralButton(Common.strList[0], delegate
            {
                //none
            });


			// If the context is not an Activity, nothing is shown and no error is raised.
			// RunOnUiThread lets callers on background threads use this method, because creating
			// and showing happen on the Activity's UI thread.
			if (context is Activity)
			{
				(context as Activity).RunOnUiThread(()=>
				{
					AlertDialog dialog = msgBuilder.Create();
					dialog.Show();
                    context.Resources.GetIdentifier("alertTitle", "id", "android");
                    // The built-in message TextView is looked up after Show, once the dialog has
                    // its views, and is given the NormalFont text appearance from StyleManager.
                    dialog.FindViewById<TextView>(Android.Resource.Id.Message).SetTextAppearance(context, StyleManager.NormalFont);
                    // The divider and button styling run last, after Show and the font change,
                    // because both look up views that only the shown dialog provides.
                    SetDivider(dialog);
                    SetDialogButtonStyle(dialog);
                });
			}
		}

        /// <summary>
        /// Same single-button dialog as above, with two additions. The tap is reported to proc as
        /// DialogButton.Ok with the caller's messageID, and the message can optionally be rendered
        /// as HTML.
        /// </summary>
        public static void MessageInformationOK(Context context, String title, String message, MessageButtonClick proc, int messageID = -1, bool UseHTML = false)
        {
            //初始化公共字符串
            MIRITIA.Core.Common.SetStrings();

            //设置构建信息
            AlertDialog.Builder msgBuilder = new AlertDialog.Builder(context);
            msgBuilder.SetCancelable(false);

            // HTML path: the message is parsed into styled text and placed in the inflated
            // customAlert layout instead of going through SetMessage. As a result the built-in
            // message view carries no text in this mode.
            if (UseHTML)
            {
                View layout = LayoutInflater.From(context).Inflate(MIRITIAComponents.Resource.Layout.customAlert, null);
                // Html.FromHtml turns markup into text spans; for example, "<b>Note</b> saved"
                // shows "Note" in bold. The result is wrapped in a SpannedString before being
                // handed to the TextView.
                SpannedString spannedMess = new SpannedString(Android.Text.Html.FromHtml(message));
                TextView tv = (TextView)layout.FindViewById(MIRITIAComponents.Resource.Id.message);
                // LinkMovementMethod makes link spans in the text respond to taps. Without it,
                // anchors in the HTML would show as styled text but not react.
                tv.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
                tv.SetText(spannedMess, TextView.BufferType.Normal);
                tv.SetTextAppearance(context, StyleManager.NormalFont);

                msgBuilder.SetTitle(title);
                msgBuilder.SetView(layout);
            }
            else
            {
                msgBuilder.SetTitle(title);
                msgBuilder.SetMessage(message);
            }

            // A null proc is allowed: the button then just closes the dialog. Otherwise proc gets
            // DialogButton.Ok and the messageID passed in, which defaults to -1.
            msgBuilder.SetNeutralButton(Common.strList[0], delegate
            {
                if (proc != null)
                {
                    proc(context, DialogButton.Ok, messageID);
                }
            });

            if (context is Activity)
            {
                (context as Activity).RunOnUiThread(() =>
                {
                    AlertDialog dialog = msgBuilder.Create();
                    dialog.Show();
                    context.Resources.GetIdentifier("alertTitle", "id", "android");
                    // In HTML mode the text lives in the custom layout and was already styled
                    // there, so the built-in message view is skipped.
                    if (!UseHTML)
                    {
                        dialog.FindViewById<TextView>(Android.Resource.Id.Message).SetTextAppearance(context, StyleManager.NormalFont);
                    }
                    SetDivider(dialog);
                    SetDialogButtonStyle(dialog);
                });
            }
        }

		/// <summary>
		/// 信息对话框，对话框有一个']确定'和按钮和一个']取消'按钮
		/// </summary>
		/// <param name="context">当前活动窗口</param>
		/// <param name="title">标题</param>
		/// <param name="message">文本内容</param>
		/// <param name="messageID">待扩展的参数，现为按钮提示时的messageID标识</param>//
		/// <param name="proc">选择事件处理</param>
		/// <remarks></remarks>
        public static void MessageInformationOkCancel(Context context, String title, String message, MessageButtonClick proc, int messageID = -1)
        {
            //初始化公共字符串
            MIRITIA.Core.Common.SetStrings();

            //设置构建信息
            AlertDialog.Builder msgBuilder = new AlertDialog.Builder(context);
            msgBuilder.SetCancelable(false);
            msgBuilder.SetTitle(title);
            msgBuilder.SetMessage(message);

            // OK sits on the positive button and reports Ok. Cancel, labelled strList[3], sits on
            // the negative button and reports Cancel. Both pass back the same messageID, so proc
            // tells them apart by the button value alone.
            msgBuilder.SetPositiveButton(Common.strList[0], (IntentSender, e) =>
            {
                if (proc != null)
                {
                    proc(context, DialogButton.Ok, messageID);
                }
            });

            msgBuilder.SetNegativeButton(Common.strList[3], (IntentSender, e) =>
            {
                if (proc != null)
                {
                    proc(context, DialogButton.Cancel, messageID);
                }

            });

            if (context is Activity)
            {
                (context as Activity).RunOnUiThread(() =>
                {
                    AlertDialog dialog = msgBuilder.Create();
                    dialog.Show();
                    context.Resources.GetIdentifier("alertTitle", "id", "android");
                    dialog.FindViewById<TextView>(Android.Resource.Id.Message).SetTextAppearance(context, StyleManager.NormalFont);
                    SetDivider(dialog);
                    SetDialogButtonStyle(dialog);
                });
            }
        }

		/// <summary>
		/// 信息对话框，对话框有']是'和']否'按钮
		/// </summary>
		/// <param name="context">当前活动窗口</param>
		/// <param name="title">标题</param>
		/// <param name="message">文本内容</param>
		/// <param name="messageID">待扩展的参数，现为按钮提示时的messageID标识</param>
		/// <param name="proc">选择事件处理</param>
		/// <remarks></remarks>
        public static void MessageInformationYesNo(Context context, string title, string message, MessageButtonClick proc, int messageID = -1, bool UseHTML = false)
        {
            //初始化公共字符串
            MIRITIA.Core.Common.SetStrings();

            // Yes/No labels come from strList[1] and strList[2]. The empty string passed as
            // CancelButtonText makes DoMessageInformationYesNo leave out the third, neutral
            // button.
            DoMessageInformationYesNo(context, title, message, Common.strList[1], Common.strList[2], "", proc, messageID, UseHTML);
        }

		/// <summary>
		/// 信息对话框，对话框有']是'和']否'按钮
		/// </summary>
		/// <param name="context">当前活动窗口</param>
		/// <param name="title">标题</param>
		/// <param name="message">文本内容</param>
		/// <param name="proc">选择事件处理带参数的方法， 再接受，便于通用</param>
		/// <param name="messageID">待扩展的参数，现为按钮提示时的messageID标识</param>
        /// <param name="param">参数</param>
        /// <param name="messageID"></param>
        /// <param name="UseHTML"></param>
		/// <remarks></remarks>
        public static void MessageInformationYesNo(Context context, string title, string message, MessageWithParaProc proc, Object param, int messageID = -1, bool UseHTML = false)
        {
            //初始化公共字符串
            MIRITIA.Core.Common.SetStrings();

            // Same Yes/No dialog, but proc also receives param. The helper captures the object and
            // hands it back unchanged with the pressed button.
            DoMessageInformationYesNoParameter(context, title, message, Common.strList[1], Common.strList[2], proc, param, messageID, UseHTML);
        }

        /// <summary>
        /// 信息对话框，对话框有']是'和']否'按钮
        /// </summary>
        /// <param name="context">当前活动窗口</param>
        /// <param name="title">标题</param>
        /// <param name="message">文本内容</param>
        /// <param name="proc">选择事件处理带参数的方法， 再接受，便于通用</param>
        /// <param name="messageID">待扩展的参数，现为按钮提示时的messageID标识</param>
        /// <param name="param">参数</param>
        /// <param name="messageID"></param>
        /// <param name="UseHTML"></param>
        /// <remarks></remarks>
        public static void MessageInformationYesNo(Context context, string title, string message, MessageWithMultiParaProc proc, Object[] param, int messageID = -1, bool UseHTML = false)
        {
            //初始化公共字符串
            MIRITIA.Core.Common.SetStrings();

            // Array form of the previous overload: the whole object[] is captured and passed back
            // to proc as one argument, exactly as given, including null.
            DoMessageInformationYesNoMultiParameter(context, title, message, Common.strList[1], Common.strList[2], proc, param, messageID, UseHTML);
        }

        /// <summary>
        /// 信息对话框，对话框有']是'和']否'按钮
        /// </summary>
        /// <param name="context">当前活动窗口</param>
        /// <param name="title">标题</param>
        /// <param name="message">文本内容</param>
        /// <param name="YesButtonText">Button Yes</param>
        /// <param name="NoButtonText">Button No</param>
        /// <param name="proc">选择事件处理</param>
        /// <param name="messageID">待扩展的参数，现为按钮提示时的messageID标识</param>
        public static void MessageInformationYesNo(Context context, string title, string message, string YesButtonText, string NoButtonText, MessageButtonClick proc, int messageID = -1, bool UseHTML = false)
        {
            //初始化公共字符串
            MIRITIA.Core.Common.SetStrings();

            // Caller-chosen labels replace the shared Yes and No strings. The empty cancel text
            // still keeps the dialog at two buttons.
            DoMessageInformationYesNo(context, title, message, YesButtonText, NoButtonText, "", proc, messageID, UseHTML);
        }

		/// <summary>
		/// 信息对话框，对话框有']是'、']否'和']取消'按钮
		/// </summary>
		/// <param name="context">当前活动窗口</param>
		/// <param name="title">标题</param>
		/// <param name="message">文本内容</param>
        /// <param name="messageID">待扩展的参数，现为按钮提示时的messageID标识</param>
		/// <param name="proc">选择事件处理</param>
		/// <remarks></remarks>
        public static void MessageInformationYesNoCancel(Context context, String title, String message, MessageButtonClick proc, int messageID = -1, bool UseHTML = false)
        {
            //初始化公共字符串
            MIRITIA.Core.Common.SetStrings();

            // Passing strList[3] as the cancel label makes the helper add a neutral Cancel button
            // next to Yes and No, so SetDialogButtonStyle later counts three visible buttons.
            DoMessageInformationYesNo(context, title, message, Common.strList[1], Common.strList[2], Common.strList[3], proc, messageID, UseHTML);
		}

		/// <summary>
		/// 信息对话框，对话框有']是'、']否'和']取消'按钮
		/// </summary>
		/// <param name="context">当前活动窗口</param>
		/// <param name="title">标题</param>
		/// <param name="message">文本内容</param>
		/// <param name="YesButtonText">Button Yes</param>
		/// <param name="NoButtonText">Button No</param>
		/// <param name="CancelButtonText">Button Cancel</param>
        /// <param name="messageID">待扩展的参数，现为按钮提示时的messageID标识</param>
		/// <param name="proc">选择事件处理</param>
		/// <remarks></remarks>
        public static void MessageInformationYesNoCancel(Context context, String title, String message, String YesButtonText, String NoButtonText, String CancelButtonText, MessageButtonClick proc, int messageID = -1, bool UseHTML = false)
		{
            //初始化公共字符串
            MIRITIA.Core.Common.SetStrings();

			// Fully custom labels for all three buttons. Passing an empty CancelButtonText here
			// gives a two-button Yes/No dialog instead.
			DoMessageInformationYesNo(context, title, message, YesButtonText, NoButtonText, CancelButtonText, proc, messageID, UseHTML);
		}

		/// <summary>
		/// 信息对话框，对话框有']是'和']否'按钮，可选']取消'按钮
		/// </summary>
		/// <param name="context">当前活动窗口</param>
		/// <param name="title">标题</param>
		/// <param name="message">文本内容</param>
		/// <param name="messageID">待扩展的参数，现为按钮提示时的messageID标识</param>
		/// <param name="YesButtonText">Button Yes</param>
		/// <param name="NoButtonText">Button No</param>
		/// <param name="CancelButtonText">Button Cancel</param>
		/// <param name="proc">选择事件处理</param>
		/// <remarks></remarks>
        private static void DoMessageInformationYesNo(Context context, string title, string message, string YesButtonText, string NoButtonText,
            string CancelButtonText, MessageButtonClick proc, int messageID = -1, bool UseHTML = false)
        {
            // Any exception raised while building the dialog or posting it is caught and
            // discarded. In that case the caller gets no dialog, no callback and no error.
            try
            {
                AlertDialog.Builder msgBuilder = new AlertDialog.Builder(context);
                msgBuilder.SetCancelable(false);

                if (UseHTML)
                {

                    View layout = LayoutInflater.From(context).Inflate(MIRITIAComponents.Resource.Layout.customAlert, null);
                    SpannedString spannedMess = new SpannedString(Android.Text.Html.FromHtml(message));
                    TextView tv = (TextView)layout.FindViewById(MIRITIAComponents.Resource.Id.message);
                    tv.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
                    tv.SetText(spannedMess, TextView.BufferType.Normal);
                    tv.SetTextAppearance(context, StyleManager.NormalFont);

                    msgBuilder.SetTitle(title);
                    msgBuilder.SetView(layout);
                }
                else
                {
                    msgBuilder.SetTitle(title);
                    msgBuilder.SetMessage(message);
                }

                // Button mapping: Yes goes on the positive button, No on the negative, and the
                // optional Cancel on the neutral one. Each reports its own DialogButton value and
                // the messageID to proc.
                msgBuilder.SetPositiveButton(YesButtonText, (IntentSender, e) =>
                {
                    if (proc != null)
                    {
                        proc(context, DialogButton.Yes, messageID);
                    }
                });


                msgBuilder.SetNegativeButton(NoButtonText, (IntentSender, e) =>
                {
                    if (proc != null)
                    {
                        proc(context, DialogButton.No, messageID);
                    }

                });
                // A CancelButtonText of length 0 means no third button. Example:
                // MessageInformationYesNo passes "", so only Yes and No appear;
                // MessageInformationYesNoCancel passes strList[3], so Cancel is added. A null text
                // throws on Length and ends in the empty catch below.
                if (CancelButtonText.Length > 0)
                {
                    msgBuilder.SetNeutralButton(CancelButtonText, (IntentSender, e) =>
                    {
                        if (proc != null)
                        {
                            proc(context, DialogButton.Cancel, messageID);
                        }
                    });
                }


                if (context is Activity)
                {
                    (context as Activity).RunOnUiThread(() =>
                    {
                        AlertDialog dialog = msgBuilder.Create();
                        dialog.Show();
                        context.Resources.GetIdentifier("alertTitle", "id", "android");
                        // Same rule as in the plain OK dialog: only the non-HTML message view is
                        // restyled, because HTML text sits in the inflated layout.
                        if (!UseHTML)
                        {
                            dialog.FindViewById<TextView>(Android.Resource.Id.Message).SetTextAppearance(context, StyleManager.NormalFont);
                        }

                        SetDivider(dialog);
                        SetDialogButtonStyle(dialog);
                    });
                }
            }
            catch
            {
            }
		}

		/// <summary>
		/// 信息对话框，对话框有']是'和']否'按钮
		/// </summary>
		/// <param name="context">当前活动窗口</param>
		/// <param name="title">标题</param>
		/// <param name="message">文本内容</param>
		/// <param name="messageID">待扩展的参数</param>
		/// <param name="YesNoProc">选择事件处理方法带一个参数，便于通用</param>
		/// <param name="YesButtonText">Button Yes</param>
		/// <param name="NoButtonText">Button No</param>
		/// <remarks></remarks>
        private static void DoMessageInformationYesNoParameter(Context context, string title, string message, string YesButtonText, string NoButtonText,
            MessageWithParaProc proc, Object param, int messageID = -1, bool UseHTML = false)
        {
            // Exceptions from building the dialog or posting it to the UI thread are discarded, as
            // in DoMessageInformationYesNo.
            try
            {
                AlertDialog.Builder msgBuilder = new AlertDialog.Builder(context);
                // MessageInformationHead sets the title, the message (or the HTML layout) and
                // non-cancelable mode; MessageInformationEnd creates and shows the dialog. Buttons
                // have to be added between these two calls, because the builder is turned into a
                // dialog inside MessageInformationEnd.
                MessageInformationHead(msgBuilder, context, title, message, UseHTML);
                msgBuilder.SetPositiveButton(YesButtonText, (IntentSender, e) =>
                {
                    if (proc != null)
                    {
                        // param is captured when the dialog is built and returned unchanged at
                        // click time, together with Yes or No and the messageID.
                        proc(context, DialogButton.Yes, param, messageID);
                    }
                });

                msgBuilder.SetNegativeButton(NoButtonText, (IntentSender, e) =>
                    {
                        if (proc != null)
                        {
                            proc(context, DialogButton.No, param, messageID);
                        }

                    });
                MessageInformationEnd(msgBuilder, context, UseHTML);
            }
            catch
            { }
        }

        /// <summary>
        /// 信息对话框，对话框有']是'和']否'按钮
        /// </summary>
        /// <param name="context">当前活动窗口</param>
        /// <param name="title">标题</param>
        /// <param name="message">文本内容</param>
        /// <param name="messageID">待扩展的参数</param>
        /// <param name="YesNoProc">选择事件处理方法带一个参数，便于通用</param>
        /// <param name="YesButtonText">Button Yes</param>
        /// <param name="NoButtonText">Button No</param>
        /// <remarks></remarks>
        private static void DoMessageInformationYesNoMultiParameter(Context context, string title, string message, string YesButtonText, string NoButtonText, 
            MessageWithMultiParaProc proc, Object[] param, int messageID = -1, bool UseHTML = false)
        {
            try
            {
                AlertDialog.Builder msgBuilder = new AlertDialog.Builder(context);
                // Same head, buttons and end sequence as the single-parameter variant. The only
                // difference is that the captured value is an object array.
                MessageInformationHead(msgBuilder, context, title, message, UseHTML);
                msgBuilder.SetPositiveButton(YesButtonText, (IntentSender, e) =>
                {
                    if (proc != null)
                    {
                        // The same array reference captured above is passed back, so proc sees any
                        // change made to its elements after the dialog was opened.
                        proc(context, DialogButton.Yes, param, messageID);
                    }
                });

                msgBuilder.SetNegativeButton(NoButtonText, (IntentSender, e) =>
                {
                    if (proc != null)
                    {
                        proc(context, DialogButton.No, param, messageID);
                    }

                });
                MessageInformationEnd(msgBuilder, context, UseHTML);
            }
            catch
            { }
        }

        /// <summary>
        /// Fills the upper part of the dialog for the two parameter variants: HTML goes into the
        /// inflated customAlert layout, plain text into SetMessage, and the title is set in both
        /// cases. It neither creates nor shows the dialog.
        /// </summary>
        private static void MessageInformationHead(AlertDialog.Builder msgBuilder, Context context, string title, string message, bool UseHTML)
        {
            if (UseHTML)
            {
                View layout = LayoutInflater.From(context).Inflate(MIRITIAComponents.Resource.Layout.customAlert, null);
                SpannedString spannedMess = new SpannedString(Android.Text.Html.FromHtml(message));
                TextView tv = (TextView)layout.FindViewById(MIRITIAComponents.Resource.Id.message);
                tv.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
                tv.SetText(spannedMess, TextView.BufferType.Normal);
                tv.SetTextAppearance(context, StyleManager.NormalFont);

                msgBuilder.SetTitle(title);
                msgBuilder.SetView(layout);
            }
            else
            {
                msgBuilder.SetTitle(title);
                msgBuilder.SetMessage(message);
            }

            // Non-cancelable, so the dialog can close only through one of the buttons added after
            // this call.
            msgBuilder.SetCancelable(false);
        }


        /// <summary>
        /// Creates and shows the configured builder on the UI thread, then applies the message
        /// font, divider and button styling. With a non-Activity context it does nothing and the
        /// builder is simply dropped.
        /// </summary>
        private static void MessageInformationEnd(AlertDialog.Builder msgBuilder, Context context, bool UseHTML)
        {
            if (context is Activity)
            {
                (context as Activity).RunOnUiThread(() =>
                {
                    AlertDialog dialog = msgBuilder.Create();
                    dialog.Show();
                    context.Resources.GetIdentifier("alertTitle", "id", "android");
                    if (!UseHTML)
                    {
                        dialog.FindViewById<TextView>(Android.Resource.Id.Message).SetTextAppearance(context, StyleManager.NormalFont);
                    }
                    SetDivider(dialog);
                    SetDialogButtonStyle(dialog);
                });
            }
        }

		/// <summary>
		/// 信息对话框：对话框有']是'和']否'按钮及一个复选框
		/// </summary>
		/// <param name="context">当前活动窗口</param>
		/// <param name="title">标题</param>
		/// <param name="message">文本内容</param>
		/// <param name="checkBoxText">复选框文本</param>
		/// <param name="proc">选择事件处理方法</param>
		/// <remarks></remarks>
        public static void MessageInformationYesNo(Context context, string title, string message, string checkBoxText, MessageAskAgainProc proc)
        {
            try
            {
                //初始化公共字符串
                MIRITIA.Core.Common.SetStrings();

                //设置构建信息
                AlertDialog.Builder msgBuilder = new AlertDialog.Builder(context);

                // The DialogWithCheck layout becomes the custom view while the message still goes
                // through SetMessage, so the dialog shows both the text and the checkbox.
                View view = LayoutInflater.From(context).Inflate(MIRITIAComponents.Resource.Layout.DialogWithCheck, null);
                CheckBox chDontShowAgain = view.FindViewById<CheckBox>(MIRITIAComponents.Resource.Id.checkBox);
                // The checkbox uses the smaller NormalFontSmall appearance, and its caption is the
                // checkBoxText passed in by the caller.
                chDontShowAgain.SetTextAppearance(context, StyleManager.NormalFontSmall);
                chDontShowAgain.Text = checkBoxText;


                msgBuilder.SetView(view);
                msgBuilder.SetCancelable(false);

                msgBuilder.SetTitle(title);
                msgBuilder.SetMessage(message);

                msgBuilder.SetPositiveButton(Common.strList[1], (IntentSender, e) =>
                    {
                        if (proc != null)
                        {
                            // The checkbox's Checked value is read at the moment of the tap, not
                            // when the dialog is built. proc therefore receives the state the user
                            // left it in, for both Yes and No.
                            proc(context, DialogButton.Yes, chDontShowAgain.Checked);
                        }
                    });

                msgBuilder.SetNegativeButton(Common.strList[2], (IntentSender, e) =>
                    {
                        if (proc != null)
                        {
                            proc(context, DialogButton.No, chDontShowAgain.Checked);
                        }

                    });

                if (context is Activity)
                {
                    (context as Activity).RunOnUiThread(() =>
                    {
                        AlertDialog dialog = msgBuilder.Create();
                        dialog.Show();
                        context.Resources.GetIdentifier("alertTitle", "id", "android");
                        dialog.FindViewById<TextView>(Android.Resource.Id.Message).SetTextAppearance(context, StyleManager.NormalFont);
                        SetDivider(dialog);
                        SetDialogButtonStyle(dialog);
                    });
                }
            }
            catch
            { }
        }

		/// <summary>
		/// 信息对话框：对话框有一个']确定'按钮
		/// </summary>
		/// <param name="context">当前活动窗口</param>
		/// <param name="title">标题</param>
		/// <param name="message">文本内容</param>
		/// <param name="sImagePath">图片地址</param>
		/// <param name="proc">选择事件处理</param>
		/// <remarks></remarks>
        public static void MessageInformationOK(Context context, string title, string message, string sImagePath, MessageButtonClick proc, int messageID=-1)
        {
			// A resource id of -1 makes the shared helper skip SetImageResource and try the file
			// path instead.
			MessageInformationOK(context, title, message, -1, sImagePath, proc, messageID);
		}

		/// <summary>
		/// 信息对话框，对话框有一个']确定'按钮
		/// </summary>
		/// <param name="context">当前活动窗口</param>
		/// <param name="title">标题</param>
		/// <param name="message">文本内容</param>
		/// <param name="iImage">图片资源ID</param>
		/// <param name="proc">选择事件处理</param>
		/// <remarks></remarks>	
        public static void MessageInformationOK(Context context, string title, string message, int iImage, MessageButtonClick proc, int messageID = -1)
        {
			// An empty path is passed, so only the resource id can supply an image. If iImage is
			// negative as well, File.Exists("") is false and the image view is hidden.
			MessageInformationOK(context, title, message, iImage, "", proc, messageID);
		}
        /// <summary>
        /// Shared body of the two portrait image overloads: a title, the plain message, one
        /// positive OK button and the ImageDialog layout holding the picture. It is also the
        /// fallback used by the landscape helper.
        /// </summary>
        private static void MessageInformationOK(Context context, string title, string message, int iImage, string sImagePath, MessageButtonClick proc, int messageID = -1)
        {
            //初始化公共字符串
            MIRITIA.Core.Common.SetStrings();

            try
            {
                AlertDialog.Builder msgBuilder = new AlertDialog.Builder(context);
                msgBuilder.SetTitle(title);
                msgBuilder.SetMessage(message);
                msgBuilder.SetCancelable(false);

                // OK is a positive button here, unlike the plain OK dialogs, which use the neutral
                // one. SetDialogButtonStyle therefore finds one visible button with
                // iIsCenteredButton false and leaves the colours alone.
                msgBuilder.SetPositiveButton(Common.strList[0], (IntentSender, e) =>
                {
                    if (proc != null)
                    {
                        proc(context, DialogButton.Ok, messageID);
                    }
                });

                View view = LayoutInflater.From(context).Inflate(MIRITIAComponents.Resource.Layout.ImageDialog, null);
                ImageView ivImg = (ImageView)view.FindViewById(MIRITIAComponents.Resource.Id.imgMessage);
                // Image choice: a resource id when iImage >= 0; otherwise an existing file loaded
                // through a file URI; otherwise the ImageView is hidden. Example: iImage -1 with a
                // path to a missing file gives Gone, leaving only the title, message and OK.
                if (iImage >= 0)
                {
                    ivImg.SetImageResource(iImage);
                }
                else if(System.IO.File.Exists(sImagePath))
                {
                    Java.IO.File bitmapFile = new Java.IO.File(sImagePath);
                    ivImg.SetImageURI(Android.Net.Uri.FromFile(bitmapFile));
                }
                else
                {
                    ivImg.Visibility = ViewStates.Gone;
                }
                // The custom image view is set after SetMessage, so the dialog shows the message
                // text and the image together.
                msgBuilder.SetView(view);

                if (context is Activity)
                {
                    (context as Activity).RunOnUiThread(() =>
                        {
                            AlertDialog dialog = msgBuilder.Create();
                            dialog.Show();
                            dialog.FindViewById<TextView>(Android.Resource.Id.Message)
                                .SetTextAppearance(context, StyleManager.NormalFont);
                            SetDivider(dialog);
                            SetDialogButtonStyle(dialog);
                        });
                }
            }
            catch { }
		}

		/// <summary>
		/// 信息对话框：对话框有一个']确定'按钮
		/// </summary>
		/// <param name="context">当前活动窗口</param>
		/// <param name="title">标题</param>
		/// <param name="message">文本内容</param>
		/// <param name="sImagePath">图片地址</param>
		/// <param name="proc">选择事件处理</param>
        /// <param name="bLandScape">是否是横屏</param>
		/// <remarks></remarks>
        public static void MessageInformationOK(Context context, string title, string message, string sImagePath, MessageButtonClick proc, bool bLandScape, int messageID = -1)
		{
			MessageInformationOK(context, title, message, -1, sImagePath, proc, bLandScape, messageID);
		}
		/// <summary>
		/// 信息对话框，对话框有一个']确定'按钮
		/// </summary>
		/// <param name="context">当前活动窗口</param>
		/// <param name="title">标题</param>
		/// <param name="message">文本内容</param>
		/// <param name="iImage">图片资源ID</param>
		/// <param name="proc">选择事件处理</param>
        /// <param name="bLandScape">是否是横屏</param>
		/// <remarks></remarks>	
        public static void MessageInformationOK(Context context, string title, String message, int iImage, MessageButtonClick proc, bool bLandScape, int messageID = -1)
        {
			MessageInformationOK(context, title, message, iImage, "", proc, bLandScape, messageID);
		}
		private static void MessageInformationOK(Context context, string title, String message, int iImage, string sImagePath, MessageButtonClick proc, bool bLandScape, int messageID = -1)
		{
			// Only the landscape case builds its own dialog. Otherwise the call goes to the
			// portrait helper with the same arguments, which calls SetStrings itself.
			if (bLandScape)
			{
				//初始化公共字符串
				MIRITIA.Core.Common.SetStrings();

				try
				{
					AlertDialog.Builder msgBuilder = new AlertDialog.Builder(context);
					msgBuilder.SetTitle(title);
					msgBuilder.SetCancelable(false);

					msgBuilder.SetPositiveButton(Common.strList[0], (IntentSender, e) =>
					{
						if (proc != null)
						{
							proc(context, DialogButton.Ok, messageID);
						}
					});

					// The message is written into ImageDialog_Linear's own textMessage view with
					// the smaller font instead of SetMessage, so text and image share one inflated
					// layout.
					View view = LayoutInflater.From(context).Inflate(MIRITIAComponents.Resource.Layout.ImageDialog_Linear, null);
					TextView tvMessage = (TextView)view.FindViewById(MIRITIAComponents.Resource.Id.textMessage);
					tvMessage.Text = message;
					tvMessage.SetTextAppearance(context, StyleManager.NormalFontSmall);
					ImageView ivImg = (ImageView)view.FindViewById(MIRITIAComponents.Resource.Id.imgMessage);
                    // There is no else branch here: when neither a resource nor an existing file
                    // is given, the ImageView keeps its layout default instead of being hidden.
                    if (iImage >= 0)
                    {
                        ivImg.SetImageResource(iImage);
                    }
                    else if (System.IO.File.Exists(sImagePath))
                    {
                        Java.IO.File bitmapFile = new Java.IO.File(sImagePath);
                        ivImg.SetImageURI(Android.Net.Uri.FromFile(bitmapFile));
                    }
					msgBuilder.SetView(view);

					if (context is Activity)
					{
						(context as Activity).RunOnUiThread(() =>
							{
								AlertDialog dialog = msgBuilder.Create();
								dialog.Show();
								// The window is sized to 70% of the screen in each direction, and
								// the int cast drops the fraction. Example: 1920×1080 pixels gives
								// 1920 − 576 = 1344 wide and 1080 − 324 = 756 high. SetLayout
								// comes after Show so it replaces the size the window took when
								// shown.
								int width = (int)(context.Resources.DisplayMetrics.WidthPixels - context.Resources.DisplayMetrics.WidthPixels * 0.3);
								int height = (int)(context.Resources.DisplayMetrics.HeightPixels - context.Resources.DisplayMetrics.HeightPixels * 0.3);
								dialog.Window.SetLayout(width, height);
								// The null-conditional call skips styling when no built-in message
								// view is found, since this dialog's text was placed in the
								// inflated layout.
								dialog.FindViewById<TextView>(Android.Resource.Id.Message)
									?.SetTextAppearance(context, StyleManager.NormalFont);
								SetDivider(dialog);
								SetDialogButtonStyle(dialog);
							});
					}
				}
				catch { }
			}
			else
			{
				MessageInformationOK(context, title, message, iImage, sImagePath, proc, messageID);
			}
		}

		/// <summary>
		/// 信息对话框，对话框有']是'和']否'按钮及图片
		/// </summary>
		/// <param name="context">当前活动窗口</param>
		/// <param name="title">标题</param>
		/// <param name="message">文本内容</param>
		/// <param name="image">图片资源编号</param>
		/// <remarks></remarks>
        public static void MessageInformationYesNo(Context context, string title, string message, int image, MessageButtonClick proc, int messageID = -1)
        {
            //初始化公共字符串
            MIRITIA.Core.Common.SetStrings();

            try
            {
                AlertDialog.Builder msgBuilder = new AlertDialog.Builder(context);
                msgBuilder.SetTitle(title);
                msgBuilder.SetMessage(message);
                msgBuilder.SetCancelable(false);

                // Yes is the positive button and No the negative, and both report to proc with the
                // messageID.
                msgBuilder.SetPositiveButton(Common.strList[1], (IntentSender, e) =>
                {
                    if (proc != null)
                    {
                        proc(context, DialogButton.Yes, messageID);
                    }

                });

                msgBuilder.SetNegativeButton(Common.strList[2], (IntentSender, e) =>
                {
                    if (proc != null)
                    {
                        proc(context, DialogButton.No, messageID);
                    }

                });

                View view = LayoutInflater.From(context).Inflate(MIRITIAComponents.Resource.Layout.ImageDialog, null);
                ImageView ivImg = (ImageView)view.FindViewById(MIRITIAComponents.Resource.Id.imgMessage);
                // The picture here can only come from a resource id; there is no file-path or
                // hidden-image fallback in this variant.
                ivImg.SetImageResource(image);

                msgBuilder.SetView(view);

                if (context is Activity)
                {
                    (context as Activity).RunOnUiThread(() =>
                        {
                            AlertDialog dialog = msgBuilder.Create();
                            // Unlike the other message dialogs, this one does not restyle the
                            // built-in message font after Show.
                            dialog.Show();
                            SetDivider(dialog);
                            SetDialogButtonStyle(dialog);
                        });
                }
            }
            catch
            {
            }
		}
		#endregion

		#region 警告
		/// <summary>
		/// 警告对话框
		/// </summary>
		/// <param name="context">当前活动窗口</param>
		/// <param name="title">标题</param>
		/// <param name="message">文本内容</param>
		/// <returns>对话框</returns>
		/// <remarks></remarks>
		public static Android.App.AlertDialog.Builder MessageWarning(Context context, String title, String message)
		{
            //初始化公共字符串
            MIRITIA.Core.Common.SetStrings();

			Android.App.AlertDialog.Builder msgBuilder;
			// Uses the framework Android.App.AlertDialog.Builder, not the support-library one used
			// elsewhere in this class. The context is wrapped in a ContextThemeWrapper with
			// Dialog_Style so the builder picks up that theme.
			Android.Views.ContextThemeWrapper themedcontext = new Android.Views.ContextThemeWrapper(context, StyleManager.Dialog_Style);

			msgBuilder = new Android.App.AlertDialog.Builder(themedcontext);
			msgBuilder.SetIcon(Android.Resource.Drawable.IcDialogAlert);
			msgBuilder.SetTitle(title);
			msgBuilder.SetMessage(message);
			// Nothing is shown here: the caller gets the builder back to add buttons and show it.
			// SetCancelable is never called, so the framework default applies.
			return msgBuilder;
		}

		/// <summary>
		/// 警告对话框，有一个']确定'按钮
		/// </summary>
		/// <param name="context">当前活动窗口</param>
		/// <param name="title">标题</param>
		/// <param name="message">文本内容</param>
		/// <remarks></remarks>
        public static void MessageWarningOK(Context context, String title, String message)
        {
            // The dialog is built through MessageBase from the context, title and message. Buttons
            // are added to its msgBuilder, and msgBase.Show() displays the result.
            MessageBase msgBase = new MessageBase(context, title, message);

            msgBase.msgBuilder.SetNeutralButton(Common.strList[0], delegate
            {
                //none
            });

            msgBase.Show();
        }

		/// <summary>
		/// 警告对话框，有一个']确定'按钮
		/// </summary>
		/// <param name="context">当前活动窗口</param>
		/// <param name="title">标题</param>
		/// <param name="message">文本内容</param>
		/// <remarks></remarks>
        public static void MessageWarningOK(Context context, String title, String message, MessageButtonClick proc, int messageID = -1)
        {
            MessageBase msgBase = new MessageBase(context, title, message);

            // The neutral OK reports DialogButton.Ok with the messageID; a null proc only closes
            // the dialog.
            msgBase.msgBuilder.SetNeutralButton(Common.strList[0], delegate
            {
                if (proc != null)
                {
                    proc(context, DialogButton.Ok, messageID);
                }
            });

            msgBase.Show();
        }

		/// <summary>
		/// 警告对话框，有一个']确定'按钮
		/// </summary>
		/// <param name="context">当前活动窗口</param>
		/// <param name="title">标题</param>
		/// <param name="message">文本内容</param>
		/// <remarks></remarks>
        public static void MessageWarningOK(Context context, String title, String message, MessageWithParaProc proc, object param, int messageID = -1)
        {
            MessageBase msgBase = new MessageBase(context, title, message);

            // Same single OK button, with param captured and passed back unchanged to proc.
            msgBase.msgBuilder.SetNeutralButton(Common.strList[0], delegate
            {
                if (proc != null)
                {
                    proc(context, DialogButton.Ok, param, messageID);
                }
            });

            msgBase.Show();
        }
		
        /// <summary>
		/// 警告对话框，对话框有']是'和']否'按钮
		/// </summary>
		/// <param name="context">当前活动窗口</param>
		/// <param name="title">标题</param>
		/// <param name="message">文本内容</param>
		/// <param name="messageID">待扩展的参数</param>
		/// <param name="proc">选择事件处理</param>
		/// <remarks></remarks>
        public static void MessageWarningYesNo(Context context, String title, String message, MessageButtonClick proc, int messageID = -1)
        {
            MessageBase msgBase = new MessageBase(context, title, message);


            // Positive is Yes and negative is No, matching the information Yes/No dialogs, so one
            // handler can serve both kinds.
            msgBase.msgBuilder.SetPositiveButton(Common.strList[1], delegate
            {
                if (proc != null)
                {
                    proc(context, DialogButton.Yes, messageID);
                }
            });
            msgBase.msgBuilder.SetNegativeButton(Common.strList[2], (s, e) =>
            {
                if (proc != null)
                {
                    proc(context, DialogButton.No, messageID);
                }
            });

            msgBase.Show();
        }

		/// <summary>
		/// 警告对话框，对话框有']是'和']否'按钮
		/// </summary>
		/// <param name="context">当前活动窗口</param>
		/// <param name="title">标题</param>
		/// <param name="message">文本内容</param>
		/// <param name="param">参数</param>
		/// <param name="proc">选择事件处理</param>
		/// <remarks></remarks>
        public static void MessageWarningYesNo(Context context, string title, string message, MessageWithParaProc proc, object param, int messageID = -1)
        {
            MessageBase msgBase = new MessageBase(context, title, message);

            // param is captured once and returned with both Yes and No.
            msgBase.msgBuilder.SetPositiveButton(Common.strList[1], delegate
            {
                if (proc != null)
                {
                    proc(context, DialogButton.Yes, param, messageID);
                }
            });

            msgBase.msgBuilder.SetNegativeButton(Common.strList[2], (s, e) =>
            {
                if (proc != null)
                {
                    proc(context, DialogButton.No, param, messageID);
                }
            });
            msgBase.Show();
        }
		#endregion

		#region 错误
        /// <summary>
        /// Builds but does not show the error dialog: a fixed title, the caller's message, and one
        /// neutral OK with no callback. The lone neutral button later gets the full-width layout in
        /// SetDialogButtonStyle.
        /// </summary>
        private static AlertDialog CreateMessageError(Context context, string message, int style)
        {
            //初始化公共字符串
            MIRITIA.Core.Common.SetStrings();

            //创建对话框构建器
            AlertDialog.Builder builder = new AlertDialog.Builder(context);

            //设置其他对话框参数
            builder.SetCancelable(false);
            // The title always comes from strList[4], so error callers provide only the message
            // text.
            builder.SetTitle(Common.strList[4]);
            builder.SetMessage(message);

            //设置处理方法
            builder.SetNeutralButton(Common.strList[0], delegate
            {
                //none
            });
            
            return builder.Create();
        }

		/// <summary>
		/// 错误对话框
		/// </summary>
		/// <remarks></remarks>
        public static void MessageError(Context context, string message)
        {
            // The builder is created inside the UI-thread lambda, so the whole dialog is made on
            // the UI thread. A non-Activity context shows nothing.
            try
            {
                if (context is Activity)
                {
                    (context as Activity).RunOnUiThread(() =>
                    {
                        AlertDialog dialog = CreateMessageError(context, message, StyleManager.Dialog_Style);
                        dialog.Show();
                        context.Resources.GetIdentifier("alertTitle", "id", "android");
                        dialog.FindViewById<TextView>(Android.Resource.Id.Message).SetTextAppearance(context, StyleManager.NormalFont);
                        SetDivider(dialog);
                        SetDialogButtonStyle(dialog);
                    });
                }
            }
            catch { }
        }
		#endregion

		#region 填写对话框
		/// <summary>
		/// 输入框
		/// </summary>
		/// <param name="context">当前活动窗口</param>
		/// <param name="title">标题</param>
		/// <param name="editCaption">编辑框标题</param>
		/// <returns>输入框</returns>
		/// <remarks></remarks>
        private static AlertDialog CreateMessagePrompt_Text(Context context, string title, string editCaption, string defaultValue, int style, MessagePromptTextProc proc)
        {
            //初始化公共字符串
            MIRITIA.Core.Common.SetStrings();

            //创建对话框构建器
            AlertDialog.Builder builder = new AlertDialog.Builder(context);
            //设置其他对话框参数
            builder.SetCancelable(false);
            // Non-cancelable with a custom view that holds a caption TextView and an EditText from
            // the message_prompt_text layout.
            builder.SetTitle(title);

            //创建编辑框
            View kChildView = LayoutInflater.From(context).Inflate(MIRITIAComponents.Resource.Layout.message_prompt_text, null);
            //将编辑框设置为对话框子视图
            builder.SetView(kChildView);
            //获取编辑框提示文本
            TextView editText = (kChildView.FindViewById<TextView>(MIRITIAComponents.Resource.Id.message_prompt_caption));
            editText.Text = editCaption;
            editText.SetTextAppearance(context, StyleManager.NormalFont);
            //获取编辑框
            EditText editinput = (kChildView.FindViewById<EditText>(MIRITIAComponents.Resource.Id.message_prompt_editinput));
            // defaultValue pre-fills the field, and SelectAll highlights it so the first keystroke
            // replaces it. The shorter MessagePrompt_Text overload passes "", which leaves the
            // field empty.
            editinput.Text = defaultValue;
            editinput.SelectAll();

            //设置处理方法
            builder.SetPositiveButton(Common.strList[0], delegate(object sender, DialogClickEventArgs e)
            {
                if (proc != null)
                {
                    // Both buttons hand proc the current text, so Cancel also sees what was typed.
                    // Callers tell the two apart only by the DialogButton value.
                    proc(context, DialogButton.Ok, editinput.Text);
                }
            });
            // Cancel uses the strList[3] label on the negative button, matching the OK/Cancel
            // information dialog.
            builder.SetNegativeButton(Common.strList[3], delegate(object sender, DialogClickEventArgs e)
            {
                if (proc != null)
                {
                    proc(context, DialogButton.Cancel, editinput.Text);
                }
            });

            return builder.Create();
        }

		/// <summary>
		/// 输入文本框
		/// </summary>
		/// <param name="context">当前活动窗口</param>
		/// <param name="title">标题</param>
		/// <param name="editCaption">编辑框标题</param>
		/// <param name="proc">用户事件处理</param>
		/// <remarks></remarks>
        public static void MessagePrompt_Text(Context context, string title, string editCaption, MessagePromptTextProc proc)
        {
            //初始化多语言
            MIRITIA.Core.Common.SetStrings();

            if (context is Activity)
            {
                (context as Activity).RunOnUiThread(() =>
                {
                    AlertDialog dialog = CreateMessagePrompt_Text(context, title, editCaption, "", StyleManager.Dialog_Style, proc);

                    // The soft-input mode is set before Show so the keyboard opens together with
                    // the dialog rather than waiting for a tap on the field.
                    dialog.Window.SetSoftInputMode(SoftInput.StateVisible);
                    dialog.Show();
                    context.Resources.GetIdentifier("alertTitle", "id", "android");
                    SetDivider(dialog);
                    SetDialogButtonStyle(dialog);
                });
            }
        }


        /// <summary>
        /// Same prompt as the overload above, but with the field pre-filled and selected from
        /// defaultValue.
        /// </summary>
        public static void MessagePrompt_Text(Context context, string title, string editCaption, string defaultValue, MessagePromptTextProc proc)
        {
            //初始化多语言
            MIRITIA.Core.Common.SetStrings();

            if (context is Activity)
            {
                (context as Activity).RunOnUiThread(() =>
                {
                    AlertDialog dialog = CreateMessagePrompt_Text(context, title, editCaption, defaultValue, StyleManager.Dialog_Style, proc);

                    dialog.Window.SetSoftInputMode(SoftInput.StateVisible);
                    dialog.Show();
                    context.Resources.GetIdentifier("alertTitle", "id", "android");
                    SetDivider(dialog);
                    SetDialogButtonStyle(dialog);
                });
            }
        }


        private static AlertDialog CreateMessagePrompt_Password(Context context, string title, string editCaption, int style, MessagePromptTextProc proc)
        {
            //初始化公共字符串
            MIRITIA.Core.Common.SetStrings();

            //创建对话框构建器
            AlertDialog.Builder builder = new AlertDialog.Builder(context);
            //设置其他对话框参数
            builder.SetCancelable(false);
            builder.SetTitle(title);

            //创建编辑框
            View kChildView = LayoutInflater.From(context).Inflate(MIRITIAComponents.Resource.Layout.message_prompt_text, null);
            //将编辑框设置为对话框子视图
            builder.SetView(kChildView);
            //获取编辑框提示文本
            TextView editText = (kChildView.FindViewById<TextView>(MIRITIAComponents.Resource.Id.message_prompt_caption));
            editText.Text = editCaption;
            editText.SetTextAppearance(context, StyleManager.NormalFont);
            //获取编辑框
            EditText editinput = (kChildView.FindViewById<EditText>(MIRITIAComponents.Resource.Id.message_prompt_editinput));
            // The transformation masks the typed characters on screen. The InputType marks the
            // field as a text password so the keyboard treats it as one. There is no default value
            // in this prompt.
            editinput.TransformationMethod = Android.Text.Method.PasswordTransformationMethod.Instance;
            editinput.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword;

            //设置处理方法
            builder.SetPositiveButton(Common.strList[0], delegate(object sender, DialogClickEventArgs e)
            {
                if (proc != null)
                {
                    // proc receives the unmasked text that was typed; the masking affects only
                    // what is displayed.
                    proc(context, DialogButton.Ok, editinput.Text);
                }
            });
            builder.SetNegativeButton(Common.strList[3], delegate(object sender, DialogClickEventArgs e)
            {
                if (proc != null)
                {
                    proc(context, DialogButton.Cancel, editinput.Text);
                }
            });

            return builder.Create();
        }


		/// <summary>
		/// 输入密码框
		/// </summary>
		/// <param name="context">当前活动窗口</param>
		/// <param name="title">标题</param>
		/// <param name="editCaption">编辑框标题</param>
		/// <param name="proc">用户事件处理</param>
		/// <remarks></remarks>
		public static void MessagePrompt_Password(Context context, string title, string editCaption, MessagePromptTextProc proc)
        {
            //初始化多语言
            MIRITIA.Core.Common.SetStrings();

            if (context is Activity)
            {
                (context as Activity).RunOnUiThread(() =>
                    {
                        AlertDialog dialog = CreateMessagePrompt_Password(context, title, editCaption, StyleManager.Dialog_Style, proc);

                        // As with the text prompt, the keyboard is requested before Show so it is
                        // visible when the dialog opens.
                        dialog.Window.SetSoftInputMode(SoftInput.StateVisible);
                        dialog.Show();
                        context.Resources.GetIdentifier("alertTitle", "id", "android");
                        SetDivider(dialog);
                        SetDialogButtonStyle(dialog);
                    });
            }
        }
		#endregion

		#region 列表
		#region 列表方法定义
		/// <summary>
		/// 单选列表框
		/// </summary>
		/// <param name="context">当前活动窗口</param>
		/// <param name="title">标题</param>
		/// <param name="values">单选列表项文本</param>
		/// <param name="itemIndex">初始选择索引</param>
		/// <param name="proc">用户事件处理</param>
		/// <remarks></remarks>
		public static void MessageSingleChoiceList(Context context, DialogButton buttons, string title, string[] values, int itemIndex, MessagePromptListProc proc)
        {
            // singleChoice is true here: tapping a row closes the dialog and reports Ok with that
            // row at once, whatever buttons were requested.
            MessagePrompt_List(context, buttons, title, values, itemIndex, StyleManager.Dialog_Style, true, false, proc);
        }

        public static void MessageSingleChoiceList(Context context, DialogButton buttons, string title, string[] values, int itemIndex, bool checkAlignLeft, MessagePromptListProc proc)
        {
            // checkAlignLeft chooses the simple_list_item_single_choice_sx row layout instead of
            // the regular one; the behaviour is otherwise the same as the overload above.
            MessagePrompt_List(context, buttons, title, values, itemIndex, StyleManager.Dialog_Style, true, checkAlignLeft, proc);
        }

        public static void MessagePrompt_List(Context context, DialogButton buttons, string title, string[] values, int itemIndex, MessagePromptListProc proc)
        {
            // singleChoice is false here: a tap only records the row, and the result comes from
            // the buttons. The exception is buttons None, where a tap still closes the dialog.
            MessagePrompt_List(context, buttons, title, values, itemIndex, StyleManager.Dialog_Style, false, false, proc);
        }

        /// <summary>
        /// Unlike the other dialog methods, this one creates and shows the dialog directly on the
        /// calling thread, with no Activity check. Callers therefore need to be on the UI thread.
        /// </summary>
        private static void MessagePrompt_List(Context context, DialogButton buttons, string title, string[] values, int itemIndex, int style, bool singleChoice, bool checkAlignLeft, MessagePromptListProc proc)
        {
            //初始化公共字符串
            MIRITIA.Core.Common.SetStrings();

            AlertDialog.Builder builder = new AlertDialog.Builder(context);

            //设置其他对话框参数
            builder.SetCancelable(false);
            builder.SetTitle(title);

            // iSelectedIndex starts at itemIndex and is captured by the click lambdas below. The
            // positive button thus reports the last tapped row, or the initial index if no row was
            // tapped.
            int iSelectedIndex = itemIndex;

            ArrayAdapter<string> adapter;
            if (checkAlignLeft)
            {
                adapter = new ArrayAdapter<string>(context, MIRITIAComponents.Resource.Layout.simple_list_item_single_choice_sx, values);
            }
            else
            {
                adapter = new ArrayAdapter<string>(context, MIRITIAComponents.Resource.Layout.simple_list_item_single_choice, values);
            }

            //设置处理方法
            builder.SetSingleChoiceItems(adapter, itemIndex, delegate(object sender, DialogClickEventArgs e)
            {
                // e.Which is the position of the tapped row, counted from 0 in the values array.
                iSelectedIndex = e.Which;
                // The dialog closes on tap when no buttons were requested or in single-choice
                // mode. Example: buttons None and singleChoice false; tapping row 2 dismisses the
                // dialog and calls proc(Ok, 2).
                if ((buttons == DialogButton.None) || singleChoice)
                {
                    (sender as IDialogInterface).Dismiss();
                    if (proc != null)
                    {
                        proc(DialogButton.Ok, iSelectedIndex);
                    }
                }
            });

            //单选列表框为所有的列表项都设置相同的proc
            string sPosition = "";
            string sNegative = "";

            // Labels: Ok wins over Yes, and Cancel wins over No, when both flags are set. Example:
            // Ok|Cancel (1|8 = 9) gives strList[0] and strList[3]; Yes|No (2|4 = 6) gives
            // strList[1] and strList[2].
            if ((buttons & DialogButton.Ok) == DialogButton.Ok)
            {
                sPosition = Common.strList[0];
            }
            else if ((buttons & DialogButton.Yes) == DialogButton.Yes)
            {
                sPosition = Common.strList[1];
            }

            if ((buttons & DialogButton.Cancel) == DialogButton.Cancel)
            {
                sNegative = Common.strList[3];
            }
            else if ((buttons & DialogButton.No) == DialogButton.No)
            {
                sNegative = Common.strList[2];
            }

            // The positive button reports DialogButton.Ok even when it is labelled Yes, so callers
            // never receive Yes from this dialog.
            if (((buttons & DialogButton.Ok) == DialogButton.Ok) || ((buttons & DialogButton.Yes) == DialogButton.Yes))
            {
                builder.SetPositiveButton(sPosition, delegate(object sender, DialogClickEventArgs e)
                {
                    if (proc != null)
                    {
                        proc(DialogButton.Ok, iSelectedIndex);
                    }
                });
            }
            // The negative button is added when Cancel or No is set. It always reports Cancel,
            // even with a No label.
            if ((buttons & DialogButton.Cancel) == DialogButton.Cancel ||
                (buttons & DialogButton.No) == DialogButton.No)
            {
                builder.SetNegativeButton(sNegative, delegate(object sender, DialogClickEventArgs e)
                {
                    if (proc != null)
                    {
                        // Cancel passes back the original itemIndex, not the last tapped row, so
                        // the caller receives the same index it started with.
                        proc(DialogButton.Cancel, itemIndex);
                    }
                });
            }

            // After Show, SetDivider finds the list here and applies its padding and divider,
            // which it does not do for message dialogs.
            AlertDialog dialog = builder.Create();
            dialog.Show();
            SetDivider(dialog);
            SetDialogButtonStyle(dialog);
        }
        #endregion


        #endregion

        /// <summary>
        /// Values are powers of two so they can be combined; e.g. Yes|No = 6 asks
        /// MessagePrompt_List for both buttons. Positive, POS, btYes and yesButton all have the
        /// value 2, so they compare equal to Yes.
        /// </summary>
        [Flags]
        public enum DialogButton
        {
            None = 0,
            Ok = 1,
            Yes = 2,
            No = 4,
            Cancel = 8,
            Overwrite = 16,
            Rename = 32,
            Positive = Yes, POS = Yes, btYes = Yes, yesButton = Yes
        }

        /// <summary>
        /// messageID is the value the caller gave the dialog method, handed back unchanged so one
        /// handler can serve several dialogs. It is -1 when none was given.
        /// </summary>
        public delegate void MessageButtonClick(Context context, Messages.DialogButton button, int messageID = -1);
        public delegate void MessageWithParaProc(Context context, Messages.DialogButton button, object param, int messageID = -1);
        public delegate void MessageWithMultiParaProc(Context context, Messages.DialogButton button, object[] param, int messageID = -1);
        /// <summary>
        /// editValue is the EditText content at the moment the button is tapped, for OK and Cancel
        /// alike.
        /// </summary>
        public delegate void MessagePromptTextProc(Context context, Messages.DialogButton button, string editValue);
        /// <summary>
        /// Carries no context. selectedItemIndex is the tapped or initial row for Ok, and the
        /// initial itemIndex for Cancel.
        /// </summary>
        public delegate void MessagePromptListProc(Messages.DialogButton button, int selectedItemIndex);
        /// <summary>
        /// askAgain receives the checkbox's Checked state at the time of the Yes or No tap.
        /// </summary>
        public delegate void MessageAskAgainProc(Context context, Messages.DialogButton button, bool askAgain);
    }
}
