// Stand-in for Android.Widget.TextView and EditText: keeps the text, runs the input filters, tells
// its watchers and AfterTextChanged when the text changes, and its editor-action listener on enter.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Java.Lang;

namespace Android.Widget
{
	public partial class TextView : View
	{
		public enum BufferType { Normal, Spannable, Editable }

		public partial interface IOnEditorActionListener : IJavaObject
		{
			bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e);
		}

		private string m_text = "";
		private readonly List<ITextWatcher> m_watchers = new List<ITextWatcher>();
		private IInputFilter[] m_filters = new IInputFilter[0];
		private IOnEditorActionListener m_editorActionListener;
		private readonly Drawable[] m_compoundDrawables = new Drawable[4];

		public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

		public TextView(Context context) : base(context) { InitAttrs(null); }
		public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { InitAttrs(attrs); }
		public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { InitAttrs(attrs); }
		public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr) { InitAttrs(attrs); }
		protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		private void InitAttrs(IAttributeSet attrs)
		{
			if (attrs == null)
				return;
			string text = AttrText(attrs, "text");
			if (text != null)
				m_text = text;
			Hint = AttrText(attrs, "hint");
		}

		/// <summary>A text attribute: the literal, or the string resource it names.</summary>
		private string AttrText(IAttributeSet attrs, string name)
		{
			string v = attrs.GetAttributeValue(AndroidNs, name);
			if (v == null || !v.StartsWith("@"))
				return v;
			int id = attrs.GetAttributeResourceValue(AndroidNs, name, 0);
			return id == 0 ? v : Resources.GetString(id);
		}

		internal const string AndroidNs = "http://schemas.android.com/apk/res/android";

		public virtual string Text
		{
			get { return m_text; }
			set { Replace(0, m_text.Length, value ?? ""); }
		}

		public void SetText(string text) { Text = text; }
		public void SetText(ICharSequence text, BufferType type) { Text = text == null ? "" : text.ToString(); }
		public void SetText(string text, BufferType type) { Text = text; }
		public void SetText(int resId) { Text = Resources.GetString(resId); }

		public void Append(string text) { Replace(m_text.Length, m_text.Length, text ?? ""); }

		/// <summary>Puts <paramref name="text"/> in place of the characters start..end, through the
		/// filters, telling the watchers as a device does.</summary>
		private void Replace(int start, int end, string text)
		{
			string old = m_text;
			foreach (IInputFilter f in m_filters)
			{
				ICharSequence r = f.FilterFormatted(new Java.Lang.String(text), 0, text.Length, new SpannedString(old), start, end);
				if (r != null)
					text = r.ToString();
			}
			ICharSequence oldSeq = new Java.Lang.String(old);
			foreach (ITextWatcher w in m_watchers.ToArray())
				w.BeforeTextChanged(oldSeq, start, end - start, text.Length);
			m_text = old.Substring(0, start) + text + old.Substring(end);
			SelectionStart = SelectionEnd = start + text.Length;
			ICharSequence newSeq = new Java.Lang.String(m_text);
			foreach (ITextWatcher w in m_watchers.ToArray())
				w.OnTextChanged(newSeq, start, end - start, text.Length);
			Editable ed = new Editable(m_text);
			foreach (ITextWatcher w in m_watchers.ToArray())
				w.AfterTextChanged(ed);
			if (AfterTextChanged != null)
				AfterTextChanged(this, new AfterTextChangedEventArgs(ed));
		}

		public void AddTextChangedListener(ITextWatcher watcher) { m_watchers.Add(watcher); }

		public IInputFilter[] GetFilters() { return m_filters; }
		public void SetFilters(IInputFilter[] filters) { m_filters = filters ?? new IInputFilter[0]; }

		public void SetOnEditorActionListener(IOnEditorActionListener l) { m_editorActionListener = l; }

		/// <summary>The host pressing the keyboard's action key (enter).</summary>
		public virtual void OnEditorAction(ImeAction actionCode)
		{
			if (m_editorActionListener != null)
				m_editorActionListener.OnEditorAction(this, actionCode, null);
		}

		public string Hint { get; set; }
		public int SelectionStart { get; private set; }
		public int SelectionEnd { get; private set; }
		public GravityFlags Gravity { get; set; }
		public InputTypes InputType { get; set; } = InputTypes.ClassText;
		public float TextSize { get; set; } = 14f;
		/// <summary>TextSize holds scaled points; a size in pixels is turned into them.</summary>
		public void SetTextSize(ComplexUnitType unit, float size) { TextSize = unit == ComplexUnitType.Px ? size / Resources.DisplayMetrics.ScaledDensity : size; }
		public Typeface Typeface { get; set; }
		public IMovementMethod MovementMethod { get; set; }
		public IKeyListener KeyListener { get; set; }
		public ITransformationMethod TransformationMethod { get; set; }
		public TextUtils.TruncateAt Ellipsize { get; set; }
		public int CompoundDrawablePadding { get; set; }
		public ICharSequence ErrorFormatted { get; set; }
		public string Error { get { return ErrorFormatted == null ? null : ErrorFormatted.ToString(); } set { ErrorFormatted = value == null ? null : new Java.Lang.String(value); } }
		public int TextAppearance { get; private set; }
		public Color CurrentTextColor { get; private set; }
		public bool SingleLine { get; private set; }
		public int MaxLines { get; private set; } = int.MaxValue;
		public Paint Paint { get; } = new Paint();
		public PaintFlags PaintFlags { get; set; }
		public bool FocusableInTouchMode { get; set; }

		public void SetTextAppearance(Context context, int resId) { TextAppearance = resId; }
		public void SetTextAppearance(int resId) { TextAppearance = resId; }
		public void SetTextColor(Color color) { CurrentTextColor = color; }
		public void SetTypeface(Typeface tf, TypefaceStyle style) { Typeface = Typeface.Create(tf, style); }
		public void SetTypeface(Typeface tf) { Typeface = tf; }
		public void SetSingleLine() { SingleLine = true; }
		public void SetSingleLine(bool singleLine) { SingleLine = singleLine; }
		public void SetLines(int lines) { MaxLines = lines; }
		public void SetMaxLines(int maxLines) { MaxLines = maxLines; }
		public void SetIncludeFontPadding(bool includepad) { }
		public void SetCursorVisible(bool visible) { }
		public void SetSelectAllOnFocus(bool selectAllOnFocus) { }
		public void SetWidth(int pixels) { }
		public void SetHeight(int pixels) { }
		public void SetShadowLayer(float radius, float dx, float dy, Color color) { }
		public void SelectAll() { SelectionStart = 0; SelectionEnd = m_text.Length; }
		public void SetSelection(int index) { SelectionStart = SelectionEnd = index; }
		public void SetSelection(int start, int stop) { SelectionStart = start; SelectionEnd = stop; }

		public virtual void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom)
		{
			SetCompoundDrawablesWithIntrinsicBounds(Blank(left), Blank(top), Blank(right), Blank(bottom));
		}

		public virtual void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom)
		{
			m_compoundDrawables[0] = left; m_compoundDrawables[1] = top; m_compoundDrawables[2] = right; m_compoundDrawables[3] = bottom;
		}

		public Drawable[] GetCompoundDrawables() { return (Drawable[])m_compoundDrawables.Clone(); }

		private static Drawable Blank(int resId) { return resId == 0 ? null : new Drawable { ResourceId = resId }; }
	}

	public partial class EditText : TextView
	{
		public EditText(Context context) : base(context) { Focusable = true; }
		public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = true; }
		public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Focusable = true; }
		protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public partial class AutoCompleteTextView : EditText
	{
		public AutoCompleteTextView(Context context) : base(context) { }
		public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public AutoCompleteTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected AutoCompleteTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public IListAdapter Adapter { get; set; }
		public void SetAdapter(IListAdapter adapter) { Adapter = adapter; }
	}
}
