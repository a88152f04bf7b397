/*
 * Text-field controls for picking a date or a time through the platform picker dialogs, and for
 * typing passwords and email addresses. DateEdit and TimeEdit block typing and make themselves
 * clickable. A click opens a DatePickerDialog or TimePickerDialog seeded from the stored value,
 * and the dialog calls back into the same object. That callback stores the chosen value and
 * rewrites the text in the short culture format, as the Date and Time setters also do, so the
 * stored value and the shown text stay in step. PasswordEdit and EmailEdit only set keyboard input
 * type and layout in InitControl.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Views.InputMethods;
using Android.Runtime;
using MIRITIA.Core;
using Android.App;
using MIRITIAComponents;

namespace MIRITIA.Components.UI
{
	/// <summary>
	/// Read-only date field: the user cannot type into it, and the date changes only through the
	/// picker dialog opened by OnClick or through the Date property.
	/// </summary>
	public class DateEdit : TextEdit, View.IOnClickListener, DatePickerDialog.IOnDateSetListener
	{
		#region Fields

        protected Drawable m_drawableRight;
        public int SelectedItemPosition;
        private int m_DialogStyle = 0;
        private DateTime m_Date = DateTime.Now;
        private Android.App.Dialog m_DatePickDialog;
		#endregion Fields

		#region Constructors

		public DateEdit(Context context) : base(context)
		{
		}

		public DateEdit(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

        #endregion Constructors

        #region Overrides

        protected override void InitControl() 
        {
			base.InitControl() ; 

            // Typing is turned off: the input type is null and the field is made non-focusable
            // below, so taps reach OnClick instead of opening a keyboard.
            ShowDlgKeyboard = false;

            InputType = InputTypes.Null;

			// Picks the icon set for the application style; any style other than desktop or lite
			// falls through to the last branch.
			if (StyleManager.Application_Style == ApplicationStyle.asDESKTOP) {
				m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_editbutton);
				this.SetCompoundDrawablesWithIntrinsicBounds(0,0,Resource.Drawable.ic_combo,0);
			}
			else if (StyleManager.Application_Style == ApplicationStyle.asLITE) {
				m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_editbutton_l);
				this.SetCompoundDrawablesWithIntrinsicBounds(0,0,Resource.Drawable.ic_combo_l,0);
			}
			else {
				m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_editbutton_b);
				this.SetCompoundDrawablesWithIntrinsicBounds(0,0,Resource.Drawable.ic_combo_b,0);
			}

			// The control is its own click listener, so OnClick runs on every tap while the field
			// is clickable.
			this.SetOnClickListener(this);
            this.SetCursorVisible(false);
            this.SetSingleLine(true);
            
            this.Ellipsize = TextUtils.TruncateAt.End;

            base.Focusable = false;
            this.Clickable = true;
            
            // Starts from the current date and shows it at once, so the field is never empty after
            // initialisation.
            m_Date = DateTime.Now;
            base.Text = m_Date.ToShortDateString();
            m_DialogStyle = StyleManager.DialogPickDate_Style;
        }

        public void SetDialogStyle(int style )
        {
          m_DialogStyle = style;
        }

        /// <summary>
        /// The empty body means the base focus handling is not run for this field.
        /// </summary>
        protected override void OnFocusChanged (bool gainFocus, 
                                             FocusSearchDirection direction,
                                             Rect previouslyFocusedRect )
        {
        }
        #endregion

        #region Public members
        /// <summary>
        /// Does nothing when the field is read-only or disabled; otherwise it builds a new dialog
        /// on each click, and the control is passed in as the listener for OnDateSet.
        /// </summary>
        public void OnClick ( View v )
        {
          if (ReadOnly) return ;
          if (!Enabled) return ;

          // DatePickerDialog months run from 0 to 11, so the .NET month is lowered by one; for
          // example March (3) is passed as 2.
          m_DatePickDialog = 
            new DatePickerDialog (Context , 
                                  this, 
                                  m_Date.Year, m_Date.Month-1, m_Date.Day); 

          m_DatePickDialog.Show();
        }

        /// <summary>
        /// Called by the dialog when the user confirms; the month comes back zero-based, so 2
        /// becomes March again before the date is stored and shown.
        /// </summary>
        public void OnDateSet (DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
          m_Date = new DateTime (year, monthOfYear + 1, dayOfMonth) ;
          base . Text = m_Date.ToShortDateString();
        }

        #endregion

        #region Propiedades
        /// <summary>
        /// Setting the date also rewrites the text, so code that assigns Date sees the same value
        /// in the field.
        /// </summary>
        public DateTime Date
        {
            get { return m_Date ; }
            
            set
            {
              m_Date = value ;
              base.Text = m_Date.ToShortDateString();

            }
        }

        #endregion

    } // Class DateEdit

    /// <summary>
    /// Read-only time field that works like DateEdit, but opens a 24-hour TimePickerDialog and
    /// shows the short time format.
    /// </summary>
    public class TimeEdit : TextEdit, View.IOnClickListener, TimePickerDialog.IOnTimeSetListener
    {
		#region Fields

        protected Drawable m_drawableRight;
        public int SelectedItemPosition;
        private int m_DialogStyle = 0;
        /// <summary>
        /// Only the hour and minute of this value feed the dialog; the date part is whatever it was
        /// last set to.
        /// </summary>
        private DateTime m_Time = DateTime.Now ;
        private Android.App.Dialog m_TimePickDialog;

		#endregion Fields

		#region Constructors

		public TimeEdit(Context context) : base(context)
		{
		}

		public TimeEdit(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		#endregion Constructors

		#region Overrides


		protected override void InitControl() 
		{
			base.InitControl() ; 

			ShowDlgKeyboard = false;
	
			InputType = InputTypes.Null;
	
			if (StyleManager.Application_Style == ApplicationStyle.asDESKTOP) {
				m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_editbutton);
				this.SetCompoundDrawablesWithIntrinsicBounds(0,0,Resource.Drawable.ic_combo,0);
			}
			else if (StyleManager.Application_Style == ApplicationStyle.asLITE) {
				m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_editbutton_l);
				this.SetCompoundDrawablesWithIntrinsicBounds(0,0,Resource.Drawable.ic_combo_l,0);
			}
			else {
				m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_editbutton_b);
				this.SetCompoundDrawablesWithIntrinsicBounds(0,0,Resource.Drawable.ic_combo_b,0);
			}
	
			this.SetOnClickListener(this);
			this.SetCursorVisible(false);
			this.SetSingleLine(true);
			
			this.Ellipsize = TextUtils.TruncateAt.End;
	
			base.Focusable = false;
			this.Clickable = true;
			
			// Starts from the current time, so the field shows a time as soon as it is
			// initialised.
			m_Time = DateTime.Now;
			base.Text = m_Time.ToShortTimeString();
			m_DialogStyle = StyleManager.DialogPickDate_Style;
		}

        public void SetDialogStyle(int style )
        {
          m_DialogStyle = style;
        }

        protected override void OnFocusChanged (bool gainFocus, 
                                             FocusSearchDirection direction,
                                             Rect previouslyFocusedRect )
        {
        }
        #endregion

        #region Public members
        /// <summary>
        /// Skipped when read-only or disabled; otherwise it opens a new picker seeded with the
        /// stored hour and minute.
        /// </summary>
        public void OnClick ( View v )
        {
          if (ReadOnly) return ;
          if (!Enabled) return ;
          m_TimePickDialog = 
            new TimePickerDialog (Context , 
                                  this, 
                                  m_Time.Hour, m_Time.Minute, true); // true: IS24HourView

          m_TimePickDialog.Show();
        }

        #endregion

        #region Override TimePickerDialog.IOnTimeSetListener method
        
		public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {
          // The date part is taken from today, not from the previous value, so a time picked here
          // always carries the current date with seconds at zero.
          m_Time = new DateTime (DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 
                                 hourOfDay, minute, 0) ;
          base . Text = m_Time.ToShortTimeString();
        }
		
        #endregion

        #region Propiedades
        /// <summary>
        /// Assigning Time keeps any date part given, while a time picked in the dialog replaces it
        /// with today's date.
        /// </summary>
        public DateTime Time
        {
            get { return m_Time ; }
            
            set
            {
              m_Time = value ;
              base.Text = m_Time.ToShortTimeString();

            }
        }

        #endregion

    } // Class TimeEdit

    /// <summary>
    /// Single-line text field whose input is masked as a password.
    /// </summary>
    public class PasswordEdit : TextEdit 
    {
        #region Constructors
        public PasswordEdit(Context context) : base(context)
        {
        }

        public PasswordEdit(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public PasswordEdit(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        #endregion

        #region Overrides
        protected override void InitControl() 
        {
			base.InitControl() ; 
            SetMaxLines(1);
            this.Gravity = GravityFlags.CenterVertical | GravityFlags.Left;
            // The password variation keeps the keyboard from learning or suggesting the text, and
            // masking also comes from the transformation method below.
            this.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
            
            
            // Shows each typed character as a mask while Text still holds the real characters.
            TransformationMethod = PasswordTransformationMethod.Instance;
        }
        #endregion
    }

    /// <summary>
    /// Single-line text field that asks the keyboard for an email-address layout.
    /// </summary>
    public class EmailEdit : TextEdit
    {
        #region Constructors
        public EmailEdit(Context context) : base(context)
        {
        }

        public EmailEdit(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public EmailEdit(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        #endregion


        #region Overrides
        protected override void InitControl() 
        {
			base.InitControl() ; 
            SetMaxLines(1);
            this.Gravity = GravityFlags.CenterVertical | GravityFlags.Left;
            this.InputType = InputTypes.ClassText | InputTypes.TextVariationEmailAddress;

        }
        #endregion
    }
}
