// Stand-in for Android.Content dialog interfaces and click arguments.
using System;
using Android.Runtime;

namespace Android.Content
{
    public partial interface IDialogInterface : IJavaObject
    {
        void Cancel();
        void Dismiss();
    }
    public partial interface IDialogInterfaceOnClickListener : IJavaObject { void OnClick(IDialogInterface dialog, int which); }
    public partial interface IDialogInterfaceOnDismissListener : IJavaObject { void OnDismiss(IDialogInterface dialog); }
    public partial interface IDialogInterfaceOnCancelListener : IJavaObject { void OnCancel(IDialogInterface dialog); }
    public partial interface IDialogInterfaceOnShowListener : IJavaObject { void OnShow(IDialogInterface dialog); }
    public partial interface IDialogInterfaceOnKeyListener : IJavaObject { bool OnKey(IDialogInterface dialog, [GeneratedEnum] Android.Views.Keycode keyCode, Android.Views.KeyEvent e); }

    public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

    public partial class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public DialogClickEventArgs(DialogButtonType which) { Which = (int)which; }
        public int Which { get; private set; }
    }

    public partial class DialogMultiChoiceClickEventArgs : EventArgs
    {
        public DialogMultiChoiceClickEventArgs(int which, bool isChecked) { Which = which; IsChecked = isChecked; }
        public int Which { get; private set; }
        public bool IsChecked { get; private set; }
    }
}
