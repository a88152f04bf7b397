// Stand-in for Android.App Dialog/AlertDialog: a window over the current activity that the host
// sees (Host.Dialogs) and presses (Press, PressItem, Back).
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public partial class Dialog : Java.Lang.Object, IDialogInterface, Window.ICallback, KeyEvent.ICallback
    {
        readonly Context context;
        Window window;
        bool created;
        bool showing;
        bool cancelable = true;
        IDialogInterfaceOnDismissListener dismissListener;
        IDialogInterfaceOnCancelListener cancelListener;
        IDialogInterfaceOnShowListener showListener;
        IDialogInterfaceOnKeyListener keyListener;
        string title;

        public Dialog(Context context) { this.context = context; }
        public Dialog(Context context, int themeResId) : this(context) { }
        protected Dialog(Context context, bool cancelable, IDialogInterfaceOnCancelListener cancelListener) : this(context) { this.cancelable = cancelable; this.cancelListener = cancelListener; }
        protected Dialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { context = Application.Context; }

        public Context Context { get { return context; } }
        public Window Window { get { return window ?? (window = new Window(context)); } }
        public bool IsShowing { get { return showing; } }
        public bool Cancelable { get { return cancelable; } }
        public View CurrentFocus { get { return Window.CurrentFocus; } }
        public LayoutInflater LayoutInflater { get { return LayoutInflater.From(context); } }
        /// <summary>The title the dialog shows (for the host).</summary>
        public virtual string TitleText { get { return title; } }

        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;
        public event EventHandler ShowEvent;
        public event EventHandler<DialogKeyEventArgs> KeyPress;

        public virtual void SetTitle(int titleId) { title = context.GetString(titleId); }
        public virtual void SetTitle(Java.Lang.ICharSequence t) { title = t == null ? null : t.ToString(); }
        public void SetTitle(string t) { SetTitle(t == null ? (Java.Lang.ICharSequence)null : new Java.Lang.String(t)); }
        public void SetCancelable(bool flag) { cancelable = flag; }
        public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) { dismissListener = listener; }
        public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) { cancelListener = listener; }
        public void SetOnKeyListener(IDialogInterfaceOnKeyListener listener) { keyListener = listener; }
        public void SetContentView(int layoutResID) { Window.SetContentView(layoutResID); }
        public void SetContentView(View view) { Window.SetContentView(view); }
        public void SetContentView(View view, ViewGroup.LayoutParams @params) { view.LayoutParameters = @params; Window.SetContentView(view); }
        public void AddContentView(View view, ViewGroup.LayoutParams @params) { view.LayoutParameters = @params; Window.AddContentView(view); }
        public View FindViewById(int id) { EnsureCreated(); return Window.FindViewById(id); }
        public T FindViewById<T>(int id) where T : View { return FindViewById(id) as T; }
        public bool RequestWindowFeature(int featureId) { return true; }
        public bool RequestWindowFeature(WindowFeatures featureId) { return true; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnStop() { }
        public virtual void OnBackPressed() { if (cancelable) Cancel(); }
        public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e) { if (keyCode == Keycode.Back) { OnBackPressed(); return true; } return false; }
        public virtual bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e) { return false; }
        public virtual void OnAttachedToWindow() { }
        public virtual void OnDetachedFromWindow() { }
        public virtual void OnWindowFocusChanged(bool hasFocus) { }
        public virtual bool OnTouchEvent(MotionEvent e) { return false; }

        /// <summary>A key from the host: the key listener, KeyPress handlers, then OnKeyDown/OnKeyUp.</summary>
        public bool DispatchKeyEvent(KeyEvent e)
        {
            if (keyListener != null && keyListener.OnKey(this, e.KeyCode, e)) return true;
            var k = KeyPress;
            if (k != null) { var a = new DialogKeyEventArgs(true, e.KeyCode, e); k(this, a); if (a.Handled) return true; }
            return e.Action == KeyEventActions.Down ? OnKeyDown(e.KeyCode, e) : OnKeyUp(e.KeyCode, e);
        }

        void EnsureCreated()
        {
            if (created) return;
            created = true;
            OnCreate(null);
        }

        /// <summary>Shows the dialog (on the main looper, as a device needs): the host sees it in Host.Dialogs.</summary>
        public virtual void Show()
        {
            if (showing) return;
            EnsureCreated();
            showing = true;
            OnStart();
            Host.ShowWindow(this);
            if (Window.Attach()) OnAttachedToWindow();
            if (showListener != null) showListener.OnShow(this);
            var s = ShowEvent;
            if (s != null) s(this, EventArgs.Empty);
        }


        public virtual void Dismiss()
        {
            if (!showing) return;
            showing = false;
            Host.CloseWindow(this);
            Window.Detach();
            OnDetachedFromWindow();
            OnStop();
            if (dismissListener != null) Host.Post(() => dismissListener.OnDismiss(this));
            var d = DismissEvent;
            if (d != null) Host.Post(() => d(this, EventArgs.Empty));
        }

        /// <summary>Cancels: the cancel listener and handlers run from the looper, before the dismissal's.</summary>
        public virtual void Cancel()
        {
            if (cancelListener != null) Host.Post(() => cancelListener.OnCancel(this));
            var c = CancelEvent;
            if (c != null) Host.Post(() => c(this, EventArgs.Empty));
            Dismiss();
        }
    }

    public partial class DialogKeyEventArgs : EventArgs
    {
        public DialogKeyEventArgs(bool handled, Keycode keyCode, KeyEvent e) { Handled = handled; KeyCode = keyCode; Event = e; }
        public bool Handled { get; set; }
        public Keycode KeyCode { get; private set; }
        public KeyEvent Event { get; private set; }
    }

    /// <summary>A dialog with a title, a message or a view or a list of items, and up to three buttons.
    /// Its views are built when it is first shown: the message has id Android.Resource.Id.Message, the
    /// buttons ids Button1 (positive), Button2 (negative), Button3 (neutral).</summary>
    public partial class AlertDialog : Dialog
    {
        internal string message;
        internal View customView;
        internal int customLayout;
        internal string[] items;
        internal int checkedItem = -1;
        internal bool[] checkedItems;
        internal ItemsKind itemsKind;
        internal EventHandler<DialogClickEventArgs> itemClick;
        internal EventHandler<DialogMultiChoiceClickEventArgs> multiClick;
        internal object adapter;
        internal string alertTitle;
        internal int iconId;
        readonly Dictionary<int, string> buttonText = new Dictionary<int, string>();
        readonly Dictionary<int, EventHandler<DialogClickEventArgs>> buttonClick = new Dictionary<int, EventHandler<DialogClickEventArgs>>();
        readonly Dictionary<int, View> buttonViews = new Dictionary<int, View>();
        View messageView;

        internal enum ItemsKind { None, Plain, Single, Multi }

        protected internal AlertDialog(Context context) : base(context) { }
        protected internal AlertDialog(Context context, int themeResId) : base(context) { }
        protected AlertDialog(Context context, bool cancelable, IDialogInterfaceOnCancelListener cancelListener) : base(context, cancelable, cancelListener) { }
        protected AlertDialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override string TitleText { get { return alertTitle ?? base.TitleText; } }
        /// <summary>The message text (for the host).</summary>
        public string MessageText { get { return message; } }
        /// <summary>The list items (for the host); null when the dialog has no list.</summary>
        public IList<string> ItemTexts { get { return items; } }
        /// <summary>The checked item of a single-choice list (-1 for none).</summary>
        public int CheckedItem { get { return checkedItem; } }
        /// <summary>The text of the button (DialogButtonType value), or null if it has none.</summary>
        public string ButtonText(int which) { string t; return buttonText.TryGetValue(which, out t) ? t : null; }

        public override void SetTitle(Java.Lang.ICharSequence t) { alertTitle = t == null ? null : t.ToString(); base.SetTitle(t); }
        public void SetMessage(string msg) { message = msg; SetViewText(messageView, msg); }
        public void SetMessage(Java.Lang.ICharSequence msg) { SetMessage(msg == null ? null : msg.ToString()); }
        public void SetView(View view) { customView = view; }
        public void SetIcon(int resId) { iconId = resId; }
        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) { buttonText[whichButton] = text; buttonClick[whichButton] = handler; }
        public void SetButton(DialogButtonType whichButton, string text, EventHandler<DialogClickEventArgs> handler) { SetButton((int)whichButton, text, handler); }
        public void SetButton(int whichButton, Java.Lang.ICharSequence text, IDialogInterfaceOnClickListener listener) { SetButton(whichButton, text == null ? null : text.ToString(), listener == null ? null : (EventHandler<DialogClickEventArgs>)((s, e) => listener.OnClick(this, e.Which))); }
        internal void SetButtonFrom(int which, string text, EventHandler<DialogClickEventArgs> handler) { SetButton(which, text, handler); }

        /// <summary>The view of that button (null before the dialog is first shown).</summary>
        public View GetButtonView(int whichButton) { View v; return buttonViews.TryGetValue(whichButton, out v) ? v : null; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (Window.ContentView != null) return;
            ViewGroup root = (ViewGroup)MakeWidget("LinearLayout") ?? new ViewGroup(Context);
            SetProperty(root, "Orientation", 1);
            if (alertTitle != null) { View t = MakeWidget("TextView"); if (t != null) { SetViewText(t, alertTitle); root.AddView(t); } }
            messageView = MakeWidget("TextView") ?? new View(Context);
            messageView.Id = Android.Resource.Id.Message;
            SetViewText(messageView, message);
            if (message == null) messageView.Visibility = ViewStates.Gone;
            root.AddView(messageView);
            if (customLayout != 0 && customView == null) customView = LayoutInflater.From(Context).Inflate(customLayout, null);
            if (customView != null) { if (customView.ParentGroup != null) customView.ParentGroup.RemoveView(customView); root.AddView(customView); }
            foreach (var b in new[] { (DialogButtonType.Positive, Android.Resource.Id.Button1), (DialogButtonType.Negative, Android.Resource.Id.Button2), (DialogButtonType.Neutral, Android.Resource.Id.Button3) })
            {
                int which = (int)b.Item1;
                View bv = MakeWidget("Button") ?? new View(Context);
                bv.Id = b.Item2;
                string text = ButtonText(which);
                SetViewText(bv, text);
                bv.Visibility = text == null ? ViewStates.Gone : ViewStates.Visible;
                bv.Click += (s, e) => Press(which);
                buttonViews[which] = bv;
                root.AddView(bv);
            }
            SetContentView(root);
        }

        View MakeWidget(string name)
        {
            Type t = LayoutInflater.FindViewType(name);
            if (t == null) return null;
            ConstructorInfo c = t.GetConstructor(new[] { typeof(Context) });
            return c == null ? null : (View)c.Invoke(new object[] { Context });
        }

        static void SetProperty(object target, string name, object value)
        {
            PropertyInfo p = target.GetType().GetProperty(name);
            if (p != null && p.CanWrite)
                p.SetValue(target, p.PropertyType.IsEnum ? Enum.ToObject(p.PropertyType, value) : value);
        }

        static void SetViewText(View v, string text)
        {
            if (v == null) return;
            PropertyInfo p = v.GetType().GetProperty("Text", typeof(string));
            if (p != null && p.CanWrite) p.SetValue(v, text ?? "");
        }

        /// <summary>The host presses a button (DialogButtonType value): its handler runs, then the dialog closes.</summary>
        public virtual void Press(int which)
        {
            EventHandler<DialogClickEventArgs> h;
            buttonClick.TryGetValue(which, out h);
            // as on a device: the button's handler runs from the looper, then the dialog is dismissed
            if (h != null) Host.Post(() => h(this, new DialogClickEventArgs(which)));
            Host.Post(Dismiss);
        }
        public void Press(DialogButtonType which) { Press((int)which); }

        /// <summary>The host taps list item i: a plain list closes, a single-choice list checks it, a
        /// multi-choice list toggles it.</summary>
        public virtual void PressItem(int index)
        {
            switch (itemsKind)
            {
                case ItemsKind.Single: checkedItem = index; break;
                case ItemsKind.Multi:
                    checkedItems[index] = !checkedItems[index];
                    if (multiClick != null) multiClick(this, new DialogMultiChoiceClickEventArgs(index, checkedItems[index]));
                    return;
            }
            if (itemClick != null) itemClick(this, new DialogClickEventArgs(index));
            if (itemsKind == ItemsKind.Plain) Dismiss();
        }

        public partial class Builder : Java.Lang.Object
        {
            readonly Context context;
            string title, message;
            int icon;
            View view;
            int viewLayout;
            bool cancelable = true;
            string[] items;
            int checkedItem = -1;
            bool[] checkedItems;
            ItemsKind kind;
            object adapter;
            EventHandler<DialogClickEventArgs> itemClick;
            EventHandler<DialogMultiChoiceClickEventArgs> multiClick;
            readonly List<(int, string, EventHandler<DialogClickEventArgs>)> buttons = new List<(int, string, EventHandler<DialogClickEventArgs>)>();
            IDialogInterfaceOnDismissListener onDismiss;
            IDialogInterfaceOnCancelListener onCancel;

            public Builder(Context context) { this.context = context; }
            public Builder(Context context, int themeResId) { this.context = context; }
            public Context Context { get { return context; } }

            public Builder SetTitle(string t) { title = t; return this; }
            public Builder SetTitle(int t) { title = context.GetString(t); return this; }
            public Builder SetTitle(Java.Lang.ICharSequence t) { title = t == null ? null : t.ToString(); return this; }
            public Builder SetMessage(string m) { message = m; return this; }
            public Builder SetMessage(int m) { message = context.GetString(m); return this; }
            public Builder SetMessage(Java.Lang.ICharSequence m) { message = m == null ? null : m.ToString(); return this; }
            public Builder SetIcon(int iconId) { icon = iconId; return this; }
            public Builder SetView(View v) { view = v; return this; }
            public Builder SetView(int layoutResId) { viewLayout = layoutResId; return this; }
            public Builder SetCancelable(bool c) { cancelable = c; return this; }

            Builder Button(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler) { buttons.Add(((int)which, text, handler)); return this; }
            EventHandler<DialogClickEventArgs> Wrap(IDialogInterfaceOnClickListener l) { return l == null ? null : (EventHandler<DialogClickEventArgs>)((s, e) => l.OnClick((IDialogInterface)s, e.Which)); }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(DialogButtonType.Positive, text, handler); }
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) { return Button(DialogButtonType.Positive, context.GetString(textId), handler); }
            public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) { return Button(DialogButtonType.Positive, text, Wrap(listener)); }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(DialogButtonType.Negative, text, handler); }
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) { return Button(DialogButtonType.Negative, context.GetString(textId), handler); }
            public Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) { return Button(DialogButtonType.Negative, text, Wrap(listener)); }
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(DialogButtonType.Neutral, text, handler); }
            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) { return Button(DialogButtonType.Neutral, context.GetString(textId), handler); }
            public Builder SetNeutralButton(string text, IDialogInterfaceOnClickListener listener) { return Button(DialogButtonType.Neutral, text, Wrap(listener)); }

            public Builder SetItems(string[] list, EventHandler<DialogClickEventArgs> handler) { items = list; kind = ItemsKind.Plain; itemClick = handler; return this; }
            public Builder SetItems(int itemsId, EventHandler<DialogClickEventArgs> handler) { return SetItems(context.Resources.GetStringArray(itemsId), handler); }
            public Builder SetSingleChoiceItems(string[] list, int selected, EventHandler<DialogClickEventArgs> handler) { items = list; checkedItem = selected; kind = ItemsKind.Single; itemClick = handler; return this; }
            public Builder SetSingleChoiceItems(int itemsId, int selected, EventHandler<DialogClickEventArgs> handler) { return SetSingleChoiceItems(context.Resources.GetStringArray(itemsId), selected, handler); }
            /// <summary>Items from an adapter (the Widget part gives the typed overloads); texts are the items' ToString().</summary>
            public Builder SetItemsFrom(object listAdapter, string[] texts, int selected, bool single, EventHandler<DialogClickEventArgs> handler)
            {
                adapter = listAdapter; items = texts; checkedItem = selected; kind = single ? ItemsKind.Single : ItemsKind.Plain; itemClick = handler; return this;
            }

            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener l) { onDismiss = l; return this; }
            public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener l) { onCancel = l; return this; }

            public virtual AlertDialog Create() { return Fill(new AlertDialog(context)); }

            /// <summary>Gives the built dialog what was set on the builder (also for the support library's builder).</summary>
            public T Fill<T>(T d) where T : AlertDialog
            {
                d.alertTitle = title;
                if (title != null) d.SetTitle((Java.Lang.ICharSequence)new Java.Lang.String(title));
                d.message = message;
                d.iconId = icon;
                d.customView = view;
                d.customLayout = viewLayout;
                d.SetCancelable(cancelable);
                d.items = items; d.checkedItem = checkedItem; d.checkedItems = checkedItems; d.itemsKind = kind;
                d.itemClick = itemClick; d.multiClick = multiClick; d.adapter = adapter;
                foreach (var b in buttons) d.SetButtonFrom(b.Item1, b.Item2, b.Item3);
                if (onDismiss != null) d.SetOnDismissListener(onDismiss);
                if (onCancel != null) d.SetOnCancelListener(onCancel);
                return d;
            }

            public virtual AlertDialog Show() { AlertDialog d = Create(); d.Show(); return d; }
        }
    }

    /// <summary>A broadcast to send later (for a permission answer): the intent and the context it was made in.</summary>
    public sealed partial class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Context context, Intent intent) { Context = context; Intent = intent; }
        public Context Context { get; private set; }
        public Intent Intent { get; private set; }
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, int flags) { return new PendingIntent(context, intent); }

        /// <summary>Sends the broadcast, with the extras of fillIn added.</summary>
        public void Send(Context context, int code, Intent fillIn)
        {
            var i = new Intent(Intent);
            if (fillIn != null) i.PutExtras(fillIn);
            Host.SendBroadcast(context ?? Context, i);
        }
    }
}

namespace Android.Views
{
    public partial class KeyEvent
    {
        public partial interface ICallback : IJavaObject { }
    }
}
