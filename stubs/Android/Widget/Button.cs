// Stand-in for Android.Widget buttons (Button, CompoundButton, CheckBox, RadioButton,
// RadioGroup, ImageView, ImageButton): keep their state; a click (PerformClick, as the host taps)
// toggles a compound button and raises CheckedChange.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public partial class Button : TextView
	{
		public Button(Context context) : base(context) { Clickable = true; }
		public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = ClickableAttr(attrs); }
		public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Clickable = ClickableAttr(attrs); }
		public Button(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr) { Clickable = ClickableAttr(attrs); }
		protected Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		/// <summary>A button is clickable unless its layout XML says otherwise.</summary>
		internal static bool ClickableAttr(IAttributeSet attrs)
		{
			return attrs == null || attrs.GetAttributeBooleanValue(AndroidNs, "clickable", true);
		}
	}

	public abstract partial class CompoundButton : Button
	{
		public partial class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
			public bool IsChecked { get; private set; }
		}

		private bool m_checked;

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		protected CompoundButton(Context context) : base(context) { }
		protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			if (attrs != null && attrs.GetAttributeValue(AndroidNs, "checked") == "true")
				m_checked = true;
		}
		protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
		protected CompoundButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public virtual bool Checked
		{
			get { return m_checked; }
			set
			{
				if (m_checked == value)
					return;
				m_checked = value;
				if (CheckedChange != null)
					CheckedChange(this, new CheckedChangeEventArgs(value));
			}
		}

		public virtual void Toggle() { Checked = !Checked; }

		public override bool PerformClick()
		{
			Toggle();
			return base.PerformClick();
		}
	}

	public partial class CheckBox : CompoundButton
	{
		public CheckBox(Context context) : base(context) { }
		public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public CheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected CheckBox(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public partial class RadioButton : CompoundButton
	{
		public RadioButton(Context context) : base(context) { }
		public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public RadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected RadioButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		/// <summary>A radio button is only checked by a tap, never unchecked.</summary>
		public override void Toggle()
		{
			if (!Checked)
				Checked = true;
		}

		public override bool Checked
		{
			get { return base.Checked; }
			set
			{
				base.Checked = value;
				RadioGroup group = Parent as RadioGroup;
				if (value && group != null)
					group.OnChildChecked(this);
			}
		}
	}

	/// <summary>Keeps one of its radio buttons checked.</summary>
	public partial class RadioGroup : LinearLayout
	{
		public RadioGroup(Context context) : base(context) { Orientation = Orientation.Vertical; }
		public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected RadioGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		internal void OnChildChecked(RadioButton button)
		{
			for (int i = 0; i < ChildCount; i++)
			{
				RadioButton other = GetChildAt(i) as RadioButton;
				if (other != null && other != button)
					other.Checked = false;
			}
		}
	}

	public partial class ImageView : View
	{
		public enum ScaleType { Center, CenterCrop, CenterInside, FitCenter, FitEnd, FitStart, FitXY, Matrix }

		public ImageView(Context context) : base(context) { }
		public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		/// <summary>The picture shown: a blank drawable that remembers its resource id.</summary>
		public Drawable Drawable { get; private set; }
		public Android.Net.Uri ImageUri { get; private set; }

		public void SetImageResource(int resId) { Drawable = resId == 0 ? null : new Drawable { ResourceId = resId }; }
		public virtual void SetImageDrawable(Drawable drawable) { Drawable = drawable; }
		public void SetImageBitmap(Bitmap bm) { Drawable = bm == null ? null : new BitmapDrawable(bm); }
		public void SetImageURI(Android.Net.Uri uri) { ImageUri = uri; Drawable = uri == null ? null : new Drawable(); }
		public ScaleType ImageScaleType { get; private set; }
		public void SetScaleType(ScaleType scaleType) { ImageScaleType = scaleType; }
		public void SetColorFilter(Color color) { }
	}

	public partial class ImageButton : ImageView
	{
		public ImageButton(Context context) : base(context) { Clickable = true; Focusable = true; }
		public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = Button.ClickableAttr(attrs); Focusable = true; }
		public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Clickable = Button.ClickableAttr(attrs); Focusable = true; }
		protected ImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}
}

namespace Android.Widget
{
	public partial class CheckedTextView : TextView
	{
		public CheckedTextView(Android.Content.Context context) : base(context) { }
		public CheckedTextView(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
		protected CheckedTextView(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public bool Checked { get; set; }
		public void Toggle() { Checked = !Checked; }
	}
}
