/*
 * Provides specialised Android edit fields built on the app's TextEdit, IntegerEdit, DoubleEdit,
 * DistanceEdit and AzimuthEdit bases, each configuring itself in an InitControl override that runs
 * after the base one. LatLongEdit parses and formats latitude/longitude angles through
 * StringConverter. PFTextEdit guides typing of a fixed-pattern 15-character code with a nested
 * text watcher, and remembers two fields of it in statics shared by every instance. The
 * *EditButton classes and UpDownIntegerEdit draw style-dependent compound drawables at the field
 * edges and hit-test touches against them, raising OnEditButtonClick or stepping the value instead
 * of passing the tap to the text field.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Widget;
using Android.Graphics;

using MIRITIA.Core;
using MIRITIAComponents;



namespace MIRITIA.Components.UI
{
	#region classi speciali per gestire campi edit
	/// <summary>
	/// Angle edit field for a geographic coordinate. It reuses the AzimuthEdit parsing state but
	/// formats every accepted value with StringConverter.LatLongToString.
	/// </summary>
	public class LatLongEdit : AzimuthEdit
	{
		/// <summary>
		/// Single flag behind both LatitudeInput and LongitudeInput. It is passed to
		/// LatLongToString on every reformat and is true by default.
		/// </summary>
		private bool m_bLatitude;

		public LatLongEdit(Context context) : base(context)
		{
		}

		public LatLongEdit(Context context, IAttributeSet attrs) : base(context, attrs) 
		{
		}

		public LatLongEdit(Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
		}

		#region Inizializje control
		/// <summary>
		/// Overrides the base defaults after base.InitControl has run, so these values win. It
		/// selects degrees-minutes-seconds input with 4 decimal digits.
		/// </summary>
		protected override void InitControl()
		{
			base.InitControl();

			m_ADir = AngleDirection.adEast;
			m_AType = AngleType.atGradesMinutiSeconds;
			DecDigits = 4;
			m_bDeltaAngle = true;
			
			m_bLatitude = true;
		}


		/// <summary>
		/// Changing this flag does not reformat the current Text. The new mode shows only on the
		/// next Value set or successful CalcValue.
		/// </summary>
		public bool LatitudeInput
		{
			get { return m_bLatitude; }
			set { m_bLatitude = value; }
		}

		/// <summary>
		/// Inverse view of the same flag: setting LongitudeInput to true makes LatitudeInput false.
		/// </summary>
		public bool LongitudeInput
		{
			get { return !m_bLatitude; }
			set { m_bLatitude = !value; }
		}

		/// <summary>
		/// Setting stores the number unchanged and clears m_bSimpleValue. It then rewrites Text as
		/// a formatted coordinate, so a later CalcValue reparses the formatted form rather than the
		/// raw input.
		/// </summary>
		public override double Value
		{
			get { return m_Value; }
			set 
			{ 
				m_Value = value;  
				m_bSimpleValue = false;
				this.Text = StringConverter.LatLongToString(m_Value, m_AType, m_DecDigits, m_bLatitude, true);
			}
		}

		/// <summary>
		/// Parses Text into m_Value. It returns false and leaves both m_Value and Text untouched
		/// when StringToAngle reports an error. On success it normalises Text to the formatted
		/// coordinate.
		/// </summary>
		protected override bool CalcValue()
		{
			String sTemp = this.Text.Trim();
			double angle = 0.0;
			bool bError = false;
			int iSign = 1;

			// Raw DMS entry is first passed through Maths.FormatInputAngle. In this branch no
			// hemisphere letter is stripped, so the sign stays +1.
			if ((m_AType == AngleType.atGradesMinutiSeconds) && m_bSimpleValue)
			{
				sTemp = Maths.FormatInputAngle(sTemp, AzimuthMode.amNONE);
			}
			else
			{
				if (sTemp.Length > 0)
				{
					// Only an upper-case N, S, W or E in the first position is recognised,
					// whatever LatitudeInput says. For example, "S 45 30" becomes "45 30" with
					// iSign -1, while a trailing or lower-case letter is left in the string for
					// StringToAngle.
					if (sTemp[0]=='N' || sTemp[0]=='S' ||
						sTemp[0]=='W' || sTemp[0]=='E')
					{
						if (sTemp[0]=='S' || sTemp[0]=='W')
							iSign = -1;
						sTemp = sTemp.Substring(1);
						sTemp = sTemp.Trim();
					}
				}
			}

			// The hemisphere sign is applied after parsing, so StringToAngle only ever sees the
			// unsigned remainder of a lettered input.
			angle = StringConverter.StringToAngle(sTemp, m_AType, m_ADir, m_bDeltaAngle, out bError) * iSign;

			// Clearing m_bSimpleValue here means the next CalcValue takes the hemisphere-letter
			// branch on the text just written.
			if (!bError)
			{
				m_Value = angle;
				m_bSimpleValue = false;
				this.Text = StringConverter.LatLongToString(angle, m_AType, m_DecDigits, m_bLatitude, true);
				return true;
			}
			else
				return false;
		}
		#endregion

	}

	/// <summary>
	/// Single-line field for a code laid out as "PF", 2 digits, '/', 3 digits, a letter or '0',
	/// '/', a letter or '0', 3 digits, and a letter or '0'. That makes indexes 0 to 14, for example
	/// "PF12/345A/B678C".
	/// </summary>
	public class PFTextEdit : TextEdit
	{
		/// <summary>
		/// Maximum index of the code; the field length is set to one more, 15 characters.
		/// </summary>
		public const short PF_MAXLENGHT = 14;
        /// <summary>
        /// Characters 5 to 8 and 10 to 13 of the last well-formed code, captured when a PFTextEdit
        /// loses focus. Being static, they are shared by every instance and are auto-filled into
        /// the next code typed in any of them.
        /// </summary>
        public static string LastFoglio = "";
        public static string LastComune = "";

        #region Validate Watcher

        /// <summary>
        /// Validates each insertion by its position in the text and auto-completes separators and
        /// remembered parts by appending to the control.
        /// </summary>
        private class ValidateTextWatcher : Java.Lang.Object, Android.Text.ITextWatcher
        {
            private EditText m_control;
            /// <summary>
            /// Snapshot restored when an insertion is rejected. The constructor overwrites the "PF"
            /// initial value with the control's text at attach time.
            /// </summary>
            private string previousText = "PF";

            public ValidateTextWatcher(EditText control)
            {
                this.m_control = control;
                this.previousText = m_control.Text;
            }
            public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
            {
                Boolean isValid = true;

                // Only pure insertions are checked. Deletions and replacements (before > 0) pass
                // through untouched, as does the clear-and-restore below, whose clear has before >
                // 0.
                if (before <= 0)
                {
                    // Only the character at start is tested. A multi-character paste is accepted
                    // or rejected on its first character alone.
                    if (start == 2 || start == 3 ||
                        start == 5 || start == 6 || start == 7 ||
                        start == 11 || start == 12 || start == 13)
                    {
                        isValid = (s.CharAt(start) >= '0' && s.CharAt(start) <= '9');
                    }
                    else if (start == 8 || start == 10 || start == 14)
                    {
                        // Letter positions accept A to Z in either case or the digit '0'.
                        // Upper-casing comes from the input type set in InitControl.
                        isValid = ((s.CharAt(start) >= 'A' && s.CharAt(start) <= 'Z') ||
                            (s.CharAt(start) >= 'a' && s.CharAt(start) <= 'z') || (s.CharAt(start) == '0'));
                    }

                    // Rejection rebuilds the text from previousText, which BeforeTextChanged took
                    // before this insertion, so the offending character disappears.
                    if (!isValid)
                    {
                        (m_control as TextView).Text = "";
                        (m_control as TextView).Append(previousText);
                    }
                    else
                    {
                        // The character just typed at index 3 or 8 completes a group, so the
                        // separator is appended.
                        if ((start + count == 4) || (start + count == 9))
                        {
                            (m_control as TextView).Append("/");
                        }

                        // Append raises this watcher again with start at the old length. The slash
                        // added at index 4 therefore lands here and appends LastFoglio plus '/'.
                        // That append in turn ends at index 10, reaching the LastComune branch, so
                        // one keystroke can fill the code up to index 13.
                        if ((start + count == 5) && (LastFoglio.Length > 0))
                            (m_control as TextView).Append(LastFoglio + "/");

                        // Reached either by the chained append above or by the slash typed after
                        // index 8 when LastFoglio was empty.
                        if ((start + count == 10) && (LastComune.Length > 0))
                            (m_control as TextView).Append(LastComune);
                    }
                }
            }

            /// <summary>
            /// Skips snapshots for changes starting at 0. This way clearing the text while
            /// restoring, or the initial "PF" fill, does not overwrite the snapshot being restored.
            /// </summary>
            public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
            {
                if (start != 0)
                {
                    previousText = m_control.Text;
                }
            }

            public void AfterTextChanged(IEditable s)
            {
            }
        }
        #endregion

        #region Constructor
        public PFTextEdit(Context context)
            : base(context)
        {
        }

        public PFTextEdit(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public PFTextEdit(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        /// <summary>
        /// Combines character-class text input with capitalisation flags so letters arrive
        /// upper-case. It attaches the validating watcher last, after length and line settings.
        /// </summary>
        protected override void InitControl()
        {
            base.InitControl();

            this.InputType = InputTypes.ClassText | InputTypes.TextFlagCapCharacters | InputTypes.TextFlagCapWords;
            // SetLenght receives 15, one more than PF_MAXLENGHT, matching indexes 0 to 14 checked
            // by the watcher.
            this.SetLenght(PF_MAXLENGHT + 1);

            this.SetMaxLines(1);
            
            // aggiungo event handler per controllare input inserito
            this.AddTextChangedListener(new ValidateTextWatcher(this));
        }
        #endregion

		#region OnFocusChanged
		/// <summary>
		/// On focus gain the base runs first and an empty field is seeded with "PF". Since that
		/// append starts at 0, the watcher neither validates nor snapshots it.
		/// </summary>
		protected override void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Android.Graphics.Rect previouslyFocusedRect)
		{
			if (gainFocus)
			{
				base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
				if (this.Text.Length <= 0)
					this.Append("PF");
			}
			else
			{
				// A code is remembered only if it has slashes at indexes 4 and 9. For
				// "PF12/345A/B678C", LastFoglio becomes "345A" and LastComune "B678". LastComune
				// is updated only when at least 14 characters are present.
				if ((this.Text.Length >= 10) && (this.Text[4]=='/') && (this.Text[9]=='/'))
				{
					LastFoglio = this.Text.Substring(5, 4);
					
					if (this.Text.Length >= 14)
	                    LastComune = this.Text.Substring(10, 4);
				}

				// The base handler runs after the statics are captured, on the focus-loss path
				// only.
				base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
			}

		}
		#endregion
	}


	/// <summary>
	/// Single-line, right-aligned field using the phone input class, with SetLenght given 25.
	/// </summary>
	public class PhoneEdit : TextEdit
	{
		#region Constructor
		public PhoneEdit(Context context)
			: base(context)
		{
		}

		public PhoneEdit(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public PhoneEdit(Context context, IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle)
		{
		}

		protected override void InitControl()
		{
			base.InitControl();

			this.SetMaxLines(1);
			this.InputType = InputTypes.ClassPhone;
			this.Gravity = GravityFlags.Right | GravityFlags.CenterVertical;
			this.SetLenght(25);
		}
		#endregion

	}


	/// <summary>
	/// Single-line, right-aligned numeric field whose key listener restricts input to digits and
	/// dots; it has no per-octet validation.
	/// </summary>
	public class IPEdit : TextEdit
	{
		#region Constructor
		public IPEdit(Context context)
			: base(context)
		{
		}

		public IPEdit(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public IPEdit(Context context, IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle)
		{
		}

		protected override void InitControl()
		{
			base.InitControl();

			this.SetMaxLines(1);
			// Numeric keyboard; the key listener accepts digits and any number of dots.
			this.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
			this.KeyListener = DigitsKeyListener.GetInstance("0123456789.");
			this.Gravity = GravityFlags.Right | GravityFlags.CenterVertical;
			this.SetLenght(25);
		}
		#endregion

	}

		
	/// <summary>
	/// Text field with a tappable image at the right edge. When the field is read-only and enabled,
	/// a tap anywhere raises OnEditButtonClick; otherwise only taps on the image do.
	/// </summary>
	public class TextEditButton : TextEdit, View.IOnClickListener, View.IOnTouchListener
	{
		#region event
		public event System.EventHandler OnEditButtonClick;
		#endregion

		#region vars
		/// <summary>
		/// Drawable used only for its IntrinsicWidth in the touch hit test. Nulling it disables the
		/// image hit area.
		/// </summary>
		protected Drawable m_drawableRight;
		/// <summary>
		/// Resource id reapplied on every touch so the compound drawable is redrawn. It is 0 after
		/// ClearButtonDrawable.
		/// </summary>
		private int m_iDrawableRight;
		private bool m_bUseLargeButton;
		#endregion
		
		#region contructor
		public TextEditButton(Context context) : base(context) { }

		public TextEditButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
		#endregion
		
		/// <summary>
		/// Registers itself as both click and touch listener, then picks the image for the current
		/// StyleManager style. The small variant is set for DARK, the _l variant for LITE and the
		/// _b variant for any other style.
		/// </summary>
		protected override void InitControl() {
			base.InitControl();

			m_bUseLargeButton = false;

			// set custom left/right button
			this.SetOnClickListener(this);
			this.SetOnTouchListener(this);

			if (StyleManager.Application_Style == ApplicationStyle.asDARK)
			{
				m_iDrawableRight = Resource.Drawable.ic_editbutton;
				m_drawableRight = this.Resources.GetDrawable(Resource.Drawable.ic_editbutton);
				this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton, 0);
			}
			else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
			{
				m_iDrawableRight = Resource.Drawable.ic_editbutton_l;
				m_drawableRight = this.Resources.GetDrawable(Resource.Drawable.ic_editbutton_l);
				this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton_l, 0);
			}
			else
			{
				m_iDrawableRight = Resource.Drawable.ic_editbutton_b;
				m_drawableRight = this.Resources.GetDrawable(Resource.Drawable.ic_editbutton_b);
				this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton_b, 0);
			}
		}

		#region Properties
		/// <summary>
		/// Swaps between the large and normal image of the current style. It does nothing when the
		/// value is unchanged, so the image is not reloaded needlessly.
		/// </summary>
		public bool UseLargeButton
		{
			get { return m_bUseLargeButton; }
			set 
			{ 
				if (m_bUseLargeButton != value)
				{
					m_bUseLargeButton = value; 
					if (m_bUseLargeButton)
					{
						if (StyleManager.Application_Style == ApplicationStyle.asDARK)
							m_iDrawableRight = Resource.Drawable.ic_editbutton_large;
						else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
							m_iDrawableRight = Resource.Drawable.ic_editbutton_large_l;
						else
							m_iDrawableRight = Resource.Drawable.ic_editbutton_large_b;
						m_drawableRight = this.Resources.GetDrawable(m_iDrawableRight);
						this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, m_iDrawableRight, 0);
					}
					else
					{
						if (StyleManager.Application_Style == ApplicationStyle.asDARK)
							m_iDrawableRight = Resource.Drawable.ic_editbutton;
						else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
							m_iDrawableRight = Resource.Drawable.ic_editbutton_l;
						else
							m_iDrawableRight = Resource.Drawable.ic_editbutton_b;
						m_drawableRight = this.Resources.GetDrawable(m_iDrawableRight);
						this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, m_iDrawableRight, 0);
					}
				}
			}
		}
		#endregion

		#region as View.IOnClickListener
		/// <summary>
		/// A read-only, enabled field behaves as a whole-field button. Otherwise the click goes to
		/// the TextEdit base handling.
		/// </summary>
		public void OnClick(View v)
		{
			if (this.m_IsReadOnly && this.Enabled)
			{
				if (OnEditButtonClick != null)
					OnEditButtonClick(this, EventArgs.Empty);
			}
			else
			{
				base.OnClick(v);
			}
		}
		#endregion
	
		#region ClearButtonDrawable
		/// <summary>
		/// Nulling the drawable makes the hit test below always fail. The image stays visible until
		/// a touch other than Down or Up reapplies resource id 0, which removes it.
		/// </summary>
		public void ClearButtonDrawable()
		{
			this.m_drawableRight = null;
			this.m_iDrawableRight = 0;
		}
		#endregion

		#region as View.IOnTouchListener
		/// <summary>
		/// Handles both press and release on the image, firing the event on release.
		/// </summary>
		public bool OnTouch(View v, MotionEvent e)
		{
            if ((e.Action == MotionEventActions.Down) || (e.Action == MotionEventActions.Up))
            {
                int x = (int)e.GetX();
                int y = (int)e.GetY();
                // The hit area runs from the image's intrinsic width plus 5 pixels left of the
                // right edge up to the edge, and from 5 pixels above the top padding to 5 below
                // the bottom padding. For example, with Width 300 and a 48-pixel image, x must be
                // 247 to 300.
                if (m_drawableRight != null && x >= (this.Width - m_drawableRight.IntrinsicWidth - 5) &&
                    x <= this.Width && y >= this.PaddingTop - 5 && y <= this.Height - this.PaddingBottom + 5)
                {
                    if (e.Action == MotionEventActions.Down)
                    {
                        this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, m_iDrawableRight, 0);
                    }
                    else if (e.Action == MotionEventActions.Up)
                    {
                        // world button pressed
                        this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, m_iDrawableRight, 0);

                        if (OnEditButtonClick != null)
                            OnEditButtonClick(this, EventArgs.Empty);
                    }
                    // Turning the event into a Cancel and returning false lets Android pass it on
                    // to the view's own touch handling as a cancelled gesture, not a tap that
                    // would move the cursor.
                    e.Action = MotionEventActions.Cancel;
                    return false;
                }
            }
            else
            {
                // Move and other actions reapply the stored image, restoring it after any state
                // change during the press.
                this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, m_iDrawableRight, 0);
            }

            return base.OnTouchEvent(e);
        }
		#endregion
	}


	/// <summary>
	/// Integer field with the same right-edge button. The touch handler fires on press (Down)
	/// rather than on release, and it has no large variant.
	/// </summary>
	public class IntegerEditButton : IntegerEdit, View.IOnClickListener, View.IOnTouchListener
	{
		#region event
		public event System.EventHandler OnEditButtonClick;
		#endregion

		#region vars
		protected Drawable m_drawableRight;
		#endregion
		
		#region contructor
		public IntegerEditButton(Context context) : base(context) { }

		public IntegerEditButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
		#endregion

		protected override void InitControl() {
			base.InitControl();
			
			// set custom left/right button
			this.SetOnClickListener(this);
			this.SetOnTouchListener(this);

			if (StyleManager.Application_Style == ApplicationStyle.asDARK)
			{
				m_drawableRight = this.Resources.GetDrawable(Resource.Drawable.ic_editbutton);
				this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton, 0);
			}
			else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
			{
				m_drawableRight = this.Resources.GetDrawable(Resource.Drawable.ic_editbutton_l);
				this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton_l, 0);
			}
			else
			{
				m_drawableRight = this.Resources.GetDrawable(Resource.Drawable.ic_editbutton_b);
				this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton_b, 0);
			}
		}

		#region as View.IOnClickListener
		public void OnClick(View v)
		{
			if (this.m_IsReadOnly && this.Enabled)
			{
				if (OnEditButtonClick != null)
					OnEditButtonClick(this, EventArgs.Empty);
			}
			else
			{
				base.OnClick(v);
			}
		}
		#endregion
	
		#region ClearButtonDrawable
		public void ClearButtonDrawable()
		{
			this.m_drawableRight = null;
		}
		#endregion

		#region as View.IOnTouchListener
		/// <summary>
		/// Only Down is hit-tested, so the event fires as soon as the finger lands on the image;
		/// every other action goes straight to the base touch handling.
		/// </summary>
		public bool OnTouch(View v, MotionEvent e)
		{
			if (e.Action == MotionEventActions.Down)
			{
				int x = (int)e.GetX();
				int y = (int)e.GetY();
				if (m_drawableRight != null && x >= (this.Width - m_drawableRight.IntrinsicWidth - 5) &&
					x <= this.Width && y >= this.PaddingTop - 5 && y <= this.Height - this.PaddingBottom + 5)
				{
					// world button pressed
					if (OnEditButtonClick != null)
						OnEditButtonClick(this, EventArgs.Empty);
					e.Action = MotionEventActions.Cancel;
					return false;
				}
			}

			return base.OnTouchEvent(e);
		}
		#endregion
	}


	/// <summary>
	/// Double field with the same press-triggered right-edge button as IntegerEditButton.
	/// </summary>
	public class DoubleEditButton : DoubleEdit, View.IOnClickListener, View.IOnTouchListener
	{
		#region event
		public event System.EventHandler OnEditButtonClick;
		#endregion

		#region vars
		protected Drawable m_drawableRight;
		#endregion
		
		#region contructor
		public DoubleEditButton(Context context) : base(context) { }

		public DoubleEditButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
		#endregion

		protected override void InitControl() {
			base.InitControl();
			
			// set custom left/right button
			this.SetOnClickListener(this);
			this.SetOnTouchListener(this);

			if (StyleManager.Application_Style == ApplicationStyle.asDARK)
			{
				m_drawableRight = this.Resources.GetDrawable(Resource.Drawable.ic_editbutton);
				this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton, 0);
			}
			else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
			{
				m_drawableRight = this.Resources.GetDrawable(Resource.Drawable.ic_editbutton_l);
				this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton_l, 0);
			}
			else
			{
				m_drawableRight = this.Resources.GetDrawable(Resource.Drawable.ic_editbutton_b);
				this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton_b, 0);
			}
		}

		#region as View.IOnClickListener
		public void OnClick(View v)
		{
			if (this.m_IsReadOnly && this.Enabled)
			{
				if (OnEditButtonClick != null)
					OnEditButtonClick(this, EventArgs.Empty);
			}
			else
			{
				base.OnClick(v);
			}
		}
		#endregion
	
		#region ClearButtonDrawable
		/// <summary>
		/// Disables the image hit area only; the image stays drawn.
		/// </summary>
		public void ClearButtonDrawable()
		{
			this.m_drawableRight = null;
		}
		#endregion

		#region as View.IOnTouchListener
		public bool OnTouch(View v, MotionEvent e)
		{
			if (e.Action == MotionEventActions.Down )
			{
				int x = (int)e.GetX();
				int y = (int)e.GetY();
				if (m_drawableRight != null && x >= (this.Width - m_drawableRight.IntrinsicWidth - 5) &&
					x <= this.Width && y >= this.PaddingTop - 5 && y <= this.Height - this.PaddingBottom + 5)
				{
					// world button pressed
					if (OnEditButtonClick != null)
						OnEditButtonClick(this, EventArgs.Empty);
					e.Action = MotionEventActions.Cancel;
					return false;
				}
			}

			return base.OnTouchEvent(e);
		}
		#endregion
	}


    /// <summary>
    /// Distance field whose right-edge button can be hidden or swapped. It listens only to touches,
    /// so there is no read-only whole-field click.
    /// </summary>
    public class DistanceEditButton : DistanceEdit, View.IOnTouchListener
    {
        #region event
        public event System.EventHandler OnEditButtonClick;
        #endregion

        #region vars
        protected Drawable m_drawableRight;
		/// <summary>
		/// Gates the touch hit test. Hiding the image through ButtonVisible leaves m_drawableRight
		/// set, so this flag is what stops hidden taps.
		/// </summary>
		private bool m_bRightButtonVisible;
        #endregion

        #region contructor
        public DistanceEditButton(Context context)
            : base(context)
        {
        }

        public DistanceEditButton(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
        #endregion

        protected override void InitControl()
        {
            base.InitControl();
            
            // set custom right button
            this.SetOnTouchListener(this);

			if (StyleManager.Application_Style == ApplicationStyle.asDARK)
			{
				m_drawableRight = this.Resources.GetDrawable(Resource.Drawable.ic_editbutton);
				this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton, 0);
			}
			else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
			{
				m_drawableRight = this.Resources.GetDrawable(Resource.Drawable.ic_editbutton_l);
				this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton_l, 0);
			}
			else
			{
				m_drawableRight = this.Resources.GetDrawable(Resource.Drawable.ic_editbutton_b);
				this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton_b, 0);
			}
			m_bRightButtonVisible = true;
        }

		///<summary>SetButtonAsInfiniteButton.</summary>
		///<returns>Ritorna sempre true.</returns>
		public bool SetButtonAsInfiniteButton()
		{
			// Only the DARK style gets the infinite image; LITE and other styles keep the normal
			// edit-button image. Always makes the button visible and returns true.
			if (StyleManager.Application_Style == ApplicationStyle.asDARK)
			{
				m_drawableRight = this.Resources.GetDrawable(Resource.Drawable.ic_infinitebutton);
				this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_infinitebutton, 0);
			}
			else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
			{
				m_drawableRight = this.Resources.GetDrawable(Resource.Drawable.ic_editbutton_l);
				this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton_l, 0);
			}
			else
			{
				m_drawableRight = this.Resources.GetDrawable(Resource.Drawable.ic_editbutton_b);
				this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton_b, 0);
			}
			m_bRightButtonVisible = true;
			return true;
		}

		///<summary>ButtonVisible.</summary>
		///<returns>Ritorna il corrente valore ritenuto.</returns>
		public bool ButtonVisible
		{
			get { return m_bRightButtonVisible; }
			// Showing the button always reapplies the normal edit-button image of the style,
			// replacing any image set by SetButtonAsInfiniteButton. Hiding it clears all compound
			// drawables.
			set
			{
				m_bRightButtonVisible = value;
				if (m_bRightButtonVisible)
				{
					if (StyleManager.Application_Style == ApplicationStyle.asDARK)
						this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton, 0);
					else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
						this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton_l, 0);
					else
						this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton_b, 0);
				}
				else
				{
					this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, 0, 0);
				}
			}
		}

		#region ClearButtonDrawable
		/// <summary>
		/// Disables the hit area without changing the drawn image or ButtonVisible.
		/// </summary>
		public void ClearButtonDrawable()
        {
            this.m_drawableRight = null;
        }
        #endregion

        #region as View.IOnTouchListener
        public bool OnTouch(View v, MotionEvent e)
        {
			// Fires on press, and only while the button is visible and m_drawableRight is set.
			if (m_bRightButtonVisible && e.Action == MotionEventActions.Down)
            {
                int x = (int)e.GetX();
                int y = (int)e.GetY();
                if (m_drawableRight != null && x >= (this.Width - m_drawableRight.IntrinsicWidth - 5) &&
                    x <= this.Width && y >= this.PaddingTop - 5 && y <= this.Height - this.PaddingBottom + 5)
                {
                    // world button pressed
                    if (OnEditButtonClick != null)
                        OnEditButtonClick(this, EventArgs.Empty);
                    e.Action = MotionEventActions.Cancel;
                    return false;
                }
            }
            return base.OnTouchEvent(e);
        }
        #endregion
    }


	/// <summary>
	/// Azimuth field with a hideable, press-triggered right-edge button, built like
	/// DistanceEditButton without the infinite variant.
	/// </summary>
	public class AzimuthEditButton : AzimuthEdit, View.IOnTouchListener
	{
		#region event
		public event System.EventHandler OnEditButtonClick;
		#endregion

		#region vars
		protected Drawable m_drawableRight;
		private bool m_bRightButtonVisible;
		#endregion
		
		#region contructor
		public AzimuthEditButton(Context context) : base(context) { }

		public AzimuthEditButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
		#endregion

		protected override void InitControl() {
			base.InitControl();
			
			// set custom right button
			this.SetOnTouchListener(this);

			if (StyleManager.Application_Style == ApplicationStyle.asDARK)
			{
				m_drawableRight = this.Resources.GetDrawable(Resource.Drawable.ic_editbutton);
				this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton, 0);
			}
			else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
			{
				m_drawableRight = this.Resources.GetDrawable(Resource.Drawable.ic_editbutton_l);
				this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton_l, 0);
			}
			else
			{
				m_drawableRight = this.Resources.GetDrawable(Resource.Drawable.ic_editbutton_b);
				this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton_b, 0);
			}
			m_bRightButtonVisible = true;
		}

		///<summary>ButtonVisible.</summary>
		///<returns>Ritorna il corrente valore ritenuto.</returns>
		public bool ButtonVisible
		{
			get { return m_bRightButtonVisible; }
			set
			{
				m_bRightButtonVisible = value;
				if (m_bRightButtonVisible)
				{
					if (StyleManager.Application_Style == ApplicationStyle.asDARK)
						this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton, 0);
					else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
						this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton_l, 0);
					else
						this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton_b, 0);
				}
				else
				{
					this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, 0, 0);
				}
			}
		}

		#region ClearButtonDrawable
		public void ClearButtonDrawable()
		{
			this.m_drawableRight = null;
		}
		#endregion

		#region as View.IOnTouchListener
		/// <summary>
		/// Same gating as DistanceEditButton: visible flag, press action and the right-edge hit
		/// area.
		/// </summary>
		public bool OnTouch(View v, MotionEvent e)
		{
			if (m_bRightButtonVisible && e.Action == MotionEventActions.Down )
			{
				int x = (int)e.GetX();
				int y = (int)e.GetY();
				if (m_drawableRight != null && x >= (this.Width - m_drawableRight.IntrinsicWidth - 5) &&
					x <= this.Width && y >= this.PaddingTop - 5 && y <= this.Height - this.PaddingBottom + 5)
				{
					// world button pressed
					if (OnEditButtonClick != null)
						OnEditButtonClick(this, EventArgs.Empty);
					e.Action = MotionEventActions.Cancel;
					return false;
				}
			}
			return base.OnTouchEvent(e);
		}
		#endregion
	}


	/// <summary>
	/// Right-aligned integer field with a down image on the left and an up image on the right that
	/// step Value by m_StepIncrease.
	/// </summary>
	public class UpDownIntegerEdit : IntegerEdit, View.IOnTouchListener
	{
		#region vars
		protected Drawable m_drawableLeft;
		protected Drawable m_drawableRight;
		#endregion
		
		#region contructor
		public UpDownIntegerEdit(Context context) : base(context) { }

		public UpDownIntegerEdit(Context context, IAttributeSet attrs) : base(context, attrs) { }
		#endregion

		#region InitControl
		protected override void InitControl() {
			base.InitControl();

			this.Gravity = GravityFlags.Right | GravityFlags.CenterVertical;
			
			// set custom up/dwown button
			this.SetOnTouchListener(this);

			// Both drawables are kept for their widths in the hit test, and the matching resource
			// ids are installed as left and right compound drawables.
			if (StyleManager.Application_Style == ApplicationStyle.asDARK)
			{
				m_drawableLeft = this.Resources.GetDrawable(Resource.Drawable.ic_edit_down);
				m_drawableRight = this.Resources.GetDrawable(Resource.Drawable.ic_edit_up);
				this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down, 0, Resource.Drawable.ic_edit_up, 0);
			}
			else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
			{
				m_drawableLeft = this.Resources.GetDrawable(Resource.Drawable.ic_edit_down_l);
				m_drawableRight = this.Resources.GetDrawable(Resource.Drawable.ic_edit_up_l);
				this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down_l, 0, Resource.Drawable.ic_edit_up_l, 0);
			}
			else
			{
				m_drawableLeft = this.Resources.GetDrawable(Resource.Drawable.ic_edit_down_b);
				m_drawableRight = this.Resources.GetDrawable(Resource.Drawable.ic_edit_up_b);
				this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down_b, 0, Resource.Drawable.ic_edit_up_b, 0);
			}
		}
		#endregion

		#region as View.IOnTouchListener
		/// <summary>
		/// Press and release over either image are both swallowed as Cancel, but the value only
		/// changes on release. Other actions reinstall both images for the current style.
		/// </summary>
		public bool OnTouch(View v, MotionEvent e)
		{
            if ((e.Action == MotionEventActions.Down) || (e.Action == MotionEventActions.Up))
            {
    			// Index 0 is the left compound drawable. The down image is only hit-tested while
    			// one is actually installed.
    			Drawable[] rdw = this.GetCompoundDrawables();

			    int x = (int)e.GetX();
			    int y = (int)e.GetY();
                // The left hit area runs from x 0 to the image width plus 5 pixels, with the same
                // vertical slack as the right one.
                if (m_drawableLeft != null && rdw[0] != null && x >= 0 &&
                    x <= m_drawableLeft.IntrinsicWidth + 5 && y >= this.PaddingTop - 5 && y <= this.Height - this.PaddingBottom + 5)
                {
                    // down button pressed
                    if (e.Action != MotionEventActions.Down)
                    {
                        // Example: Value 10 and m_StepIncrease 2 give 8 after a tap on the left
                        // image. A tap on the right image would give 12.
                        if (e.Action == MotionEventActions.Up)
                            this.Value -= m_StepIncrease;
                    }
                    e.Action = MotionEventActions.Cancel;
                    return false;
                }
                else if (m_drawableRight != null && x >= (this.Width - m_drawableRight.IntrinsicWidth - 5) &&
                    x <= this.Width && y >= this.PaddingTop - 5 && y <= this.Height - this.PaddingBottom + 5)
                {
                    // up button pressed
                    if (e.Action != MotionEventActions.Down)
                    {
                        if (e.Action == MotionEventActions.Up)
                            this.Value += m_StepIncrease;
                    }
                    e.Action = MotionEventActions.Cancel;
                    return false;
                }
            }
            else
            {
                // Reached on Move, Cancel and other actions, including the Cancel substituted
                // above when it comes back through base handling.
                if (StyleManager.Application_Style == ApplicationStyle.asDARK)
                    this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down, 0, Resource.Drawable.ic_edit_up, 0);
			    else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
                    this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down_l, 0, Resource.Drawable.ic_edit_up_l, 0);
			    else
                    this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down_b, 0, Resource.Drawable.ic_edit_up_b, 0);
			}

            return base.OnTouchEvent(e);
		}
		#endregion
	}
	#endregion

}
