// Stand-in for Android.Widget.PopupWindow and Toast: a popup shown is a window over the current
// activity that the host can see and press; a toast shown records its text with the host.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;

namespace Android.Widget
{
	public partial class PopupWindow : Java.Lang.Object
	{
		public partial interface IOnDismissListener : IJavaObject
		{
			void OnDismiss();
		}

		private IOnDismissListener m_dismissListener;

		public event EventHandler DismissEvent;

		public PopupWindow() { }
		public PopupWindow(Context context) { Context = context; }
		public PopupWindow(Context context, Android.Util.IAttributeSet attrs) { Context = context; }
		public PopupWindow(View contentView) { ContentView = contentView; }
		public PopupWindow(View contentView, int width, int height) : this(contentView, width, height, false) { }
		public PopupWindow(View contentView, int width, int height, bool focusable)
		{
			ContentView = contentView; Width = width; Height = height; Focusable = focusable;
			Context = contentView != null ? contentView.Context : null;
		}
		protected PopupWindow(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Context Context { get; private set; }
		public View ContentView { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }
		public bool Focusable { get; set; }
		public bool Touchable { get; set; } = true;
		public bool OutsideTouchable { get; set; }
		public int AnimationStyle { get; set; }
		public Drawable Background { get; private set; }
		public bool IsShowing { get; private set; }

		public void SetBackgroundDrawable(Drawable background) { Background = background; }
		public void SetOnDismissListener(IOnDismissListener listener) { m_dismissListener = listener; }

		public virtual void ShowAtLocation(View parent, GravityFlags gravity, int x, int y) { Open(); }
		public void ShowAsDropDown(View anchor) { Open(); }
		public void ShowAsDropDown(View anchor, int xoff, int yoff) { Open(); }
		public void Update() { }

		private void Open()
		{
			if (IsShowing)
				return;
			IsShowing = true;
			global::Android.App.Host.ShowWindow(this, ContentView, Dismiss);
		}

		public virtual void Dismiss()
		{
			if (!IsShowing)
				return;
			IsShowing = false;
			global::Android.App.Host.CloseWindow(this);
			if (DismissEvent != null)
				DismissEvent(this, EventArgs.Empty);
			if (m_dismissListener != null)
				m_dismissListener.OnDismiss();
		}
	}

	public enum ToastLength { Short = 0, Long = 1 }

	public partial class Toast : Java.Lang.Object
	{
		private string m_text;

		public Toast(Context context) { Context = context; }

		public Context Context { get; private set; }
		public ToastLength Duration { get; set; }

		/// <summary>The toast's view: a layout holding the message text view (Android.Resource.Id.Message).</summary>
		public View View { get; set; }

		public static Toast MakeText(Context context, string text, ToastLength duration)
		{
			Toast t = new Toast(context) { m_text = text ?? "", Duration = duration };
			LinearLayout layout = new LinearLayout(context);
			TextView message = new TextView(context) { Id = Android.Resource.Id.Message, Text = t.m_text };
			layout.AddView(message);
			t.View = layout;
			return t;
		}

		public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration)
		{
			return MakeText(context, text == null ? "" : text.ToString(), duration);
		}

		public static Toast MakeText(Context context, int resId, ToastLength duration)
		{
			return MakeText(context, context.Resources.GetString(resId), duration);
		}

		public void SetText(string text) { m_text = text; }
		public void SetGravity(GravityFlags gravity, int xOffset, int yOffset) { }

		public void Show() { global::Android.App.Host.RecordToast(m_text); }
		public void Cancel() { }
	}
}
