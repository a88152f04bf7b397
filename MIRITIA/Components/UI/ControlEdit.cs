/*
 * Numeric text-entry controls built on TextEdit: an integer field, a double field, distance, area
 * and station fields derived from the double one, and angle and azimuth fields. Each control keeps
 * a committed number in m_Value and shows it formatted in Text. The Value getter reparses the live
 * text while the control has focus and returns m_Value otherwise. The Value setter clamps the
 * number where bounds are switched on and rewrites Text. When focus leaves, CalcValue parses,
 * stores and reformats the text, and if it returns false the control requests focus back. Hardware
 * key presses are filtered down to signs, digits (plus the decimal separator for the fractional
 * types), Del and Home.
 */
using Android.Content;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using System;

using MIRITIA.Core;
using MIRITIA.Topo;
using MIRITIA.Topo.TPS;

namespace MIRITIA.Components.UI
{
    // *************************************************
    // IntegerEdit
    // *************************************************

    public class IntegerEdit : TextEdit
    {
        /// <summary>
        /// Committed value. While the field is focused the text may differ from it until CalcValue
        /// runs on focus loss.
        /// </summary>
        protected    int         m_Value;
        /// <summary>
        /// Lower bound, enforced only when m_CheckMin is true; InitControl resets it to 0.
        /// </summary>
        protected    int         m_MinValue;
        /// <summary>
        /// Upper bound, enforced only when m_CheckMax is true. Because it resets to 0, turning on
        /// CheckMaxValue without setting MaxValue clamps every positive entry to 0.
        /// </summary>
        protected    int         m_MaxValue;
        protected    bool        m_CheckMin;
        protected    bool        m_CheckMax;
        /// <summary>
        /// Step size exposed through StepIncrease; nothing else in this class reads it.
        /// </summary>
        protected    int         m_StepIncrease = 1;


        // The system calls this to get us to inflate our UI
        public IntegerEdit(Context context) : base(context) { }
        public IntegerEdit(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public IntegerEdit(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }


        /// <summary>
        /// Resets bounds and value, then makes the field single-line, right-aligned and
        /// signed-numeric. base.InitControl runs first, so these assignments come after whatever it
        /// sets.
        /// </summary>
        protected override void InitControl()
        {
            base.InitControl();

            m_MinValue      = 0;
            m_MaxValue      = 0;
            m_CheckMin      = false;
            m_CheckMax      = false;
            m_Value         = 0;

            this.SetMaxLines(1);
            this.Gravity     = GravityFlags.Right | GravityFlags.CenterVertical;
            // No decimal flag is set, so the soft keyboard offers only signed whole numbers.
            this.InputType   = InputTypes.ClassNumber | InputTypes.NumberFlagSigned;

            SetLenght(25);
        }


        /// <summary>
        /// While focused, returns the live text parsed and clamped but not stored, so callers see
        /// what is being typed; otherwise returns m_Value.
        /// </summary>
        public virtual int Value
        {
            get
            {
                if (IsFocused)
                    return CalcValueBase();
                return m_Value;
            }
            set
            {
                // Min is tested before max. With both checks on, MinValue 0 and MaxValue 10: 15
                // stores 10, -3 stores 0 and 7 stays 7. Text is then rewritten from the clamped
                // number, so the display matches m_Value.
                if ((m_CheckMin) && (value < m_MinValue))
                    m_Value = m_MinValue;
                else if ((m_CheckMax) && (value > m_MaxValue))
                    m_Value = m_MaxValue;
                else
                    m_Value = value;
                this.Text = m_Value.ToString();
            }
        }


        public bool   CheckMinValue
        {
            get { return m_CheckMin; }
            set { m_CheckMin = value; }
        }
        public bool CheckMaxValue
        {
            get { return m_CheckMax; }
            set { m_CheckMax = value; }
        }

        public int MinValue
        {
            get { return m_MinValue; }
            set
            {
                m_MinValue = value;
            }
        }

        public int MaxValue
        {
            get { return m_MaxValue; }
            set
            {
                m_MaxValue = value;
            }
        }

        public int StepIncrease
        {
            get { return m_StepIncrease; }
            set { m_StepIncrease = value; }
        }

        /// <summary>
        /// Characters that OnKeyDown lets through to the base handler.
        /// </summary>
        private static string IntegerChars = "+-0123456789";

        /// <summary>
        /// A key reaches the base handler only if its Unicode character is in IntegerChars or it is
        /// Del or Home. Any other key returns false as unhandled and inserts nothing. Keys with no
        /// character, such as the arrow keys, give 0 and are dropped too.
        /// </summary>
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if ((IntegerChars.IndexOf((char)e.UnicodeChar) >= 0) || (keyCode == Keycode.Del) || (keyCode == Keycode.Home))
                return base.OnKeyDown(keyCode, e);
            return false; 
        }

        /// <summary>
        /// On focus loss the text is committed through CalcValue before the base sees the loss. If
        /// CalcValue returns false or throws, focus is requested back, keeping the user in the
        /// field. Gaining focus goes straight to the base.
        /// </summary>
        protected override void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Android.Graphics.Rect previouslyFocusedRect)
        {
            if (!gainFocus)
            {
                try
                {
                    if (CalcValue())
                        base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
                    else
                    {
                        this.RequestFocus();
                    }
                }
                catch
                {
                    this.RequestFocus();
                }
            }
            else
                base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
        }

        /// <summary>
        /// Parses Text with StringToInt and applies the same min-then-max clamp as the Value
        /// setter, without touching m_Value.
        /// </summary>
        private int CalcValueBase()
        {
            int iValue = StringConverter.StringToInt(this.Text);

            if ((m_CheckMin) && (iValue < m_MinValue))
                iValue = m_MinValue;
            else if ((m_CheckMax) && (iValue > m_MaxValue))
                iValue = m_MaxValue;
            return iValue;
        }

        /// <summary>
        /// Commits through the Value setter, which clamps again and rewrites Text from the number.
        /// It always returns true, so here focus is held back only if parsing throws.
        /// </summary>
        protected virtual bool CalcValue()
        {
            Value = CalcValueBase();
            return true;
        } 
    }

    // *************************************************
    // DoubleEdit
    // *************************************************

    public class DoubleEdit : TextEdit
    {
        /// <summary>
        /// Committed value, displayed with m_DecDigits decimals.
        /// </summary>
        protected double    m_Value;
        protected int       m_DecDigits;
        /// <summary>
        /// Fixed-point format string built from m_DecDigits: 3 gives "F3", so 2.5 is shown with
        /// three decimals.
        /// </summary>
        private string      m_DecDigitsStr;
        /// <summary>
        /// The bounds below behave as in IntegerEdit: each applies only when its m_Check flag is
        /// set, and min is tested first.
        /// </summary>
        protected double    m_MinValue;
        protected double    m_MaxValue;
        protected bool      m_CheckMin;
        protected bool      m_CheckMax;
        
        /// <summary>
        /// Changing it through StepIncrease raises OnChangeStepValue.
        /// </summary>
        protected double    m_StepIncrease = 1;

        // The system calls this to get us to inflate our UI
        public DoubleEdit(Context context) : base(context) { }
        public DoubleEdit(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public DoubleEdit(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }


        /// <summary>
        /// Same setup as IntegerEdit, plus three decimals and a number keyboard that allows a
        /// decimal point.
        /// </summary>
        protected override void InitControl()
        {
            base.InitControl();

            m_MinValue = 0;
            m_MaxValue = 0;
            m_CheckMin = false;
            m_CheckMax = false;
            m_Value = 0;
            m_DecDigits = 3;
            // Must be rebuilt whenever m_DecDigits changes; the DecDigits setter does so.
            m_DecDigitsStr = "F" + m_DecDigits.ToString();

            this.SetMaxLines(1);
            this.Gravity     = GravityFlags.Right | GravityFlags.CenterVertical;
            this.InputType   = InputTypes.ClassNumber | InputTypes.NumberFlagSigned | InputTypes.NumberFlagDecimal;

            SetLenght(25);
        }

        /// <summary>
        /// Virtual so the distance, area and station subclasses can reformat with their own
        /// converters instead of the "F" format.
        /// </summary>
        public virtual int DecDigits
        {
            get { return m_DecDigits; }
            set
            {
                m_DecDigits = value;
                m_DecDigitsStr = "F" + m_DecDigits.ToString();
                // Reformats the committed value, not the live text, so any uncommitted typing is
                // replaced.
                Text = m_Value.ToString(m_DecDigitsStr, StringConverter.nfs.nfi);
            }
        }

        /// <summary>
        /// While focused, returns the parsed and clamped live text without storing it; otherwise
        /// m_Value.
        /// </summary>
        public virtual double Value
        {
            get
            {
                if (IsFocused)
                    return CalcValueBase();
                return m_Value;
            }
            set
            {
                if ((m_CheckMin) && (value < m_MinValue))
                    m_Value = m_MinValue;
                else if ((m_CheckMax) && (value > m_MaxValue))
                    m_Value = m_MaxValue;
                else
                    m_Value = value;
                // Formats with StringConverter's number format info rather than the current
                // culture, so the separator is the one StringConverter defines.
                base.Text = m_Value.ToString(m_DecDigitsStr, StringConverter.nfs.nfi);
            }
        }


        public bool CheckMinValue
        {
            get { return m_CheckMin; }
            set { m_CheckMin = value; }
        }
        public bool CheckMaxValue
        {
            get { return m_CheckMax; }
            set { m_CheckMax = value; }
        }

        public double MinValue
        {
            get { return m_MinValue; }
            set
            {
                m_MinValue = value;
            }
        }

        public double MaxValue
        {
            get { return m_MaxValue; }
            set
            {
                m_MaxValue = value;
            }
        }

        /// <summary>
        /// OnChangeStepValue fires only when the step actually changes, so assigning the same value
        /// twice raises it once.
        /// </summary>
        public double StepIncrease
        {
            get { return m_StepIncrease; }
            set
            {
                if (m_StepIncrease != value)
                {
                    m_StepIncrease = value;
                    if (OnChangeStepValue != null)
                        OnChangeStepValue();
                }
            }
        }

        /// <summary>
        /// A static initializer runs once per type, so the decimal separator is captured as
        /// StringConverter reports it at that moment.
        /// </summary>
        private static string IntegerChars = "+-0123456789" + StringConverter.DecimalSeparator;

        public delegate void EventHandler_ChangeStepValue();

        /// <summary>
        /// Raised with no arguments after StepIncrease changes; handlers read the new step from the
        /// property.
        /// </summary>
        public event EventHandler_ChangeStepValue OnChangeStepValue;

        /// <summary>
        /// Same filter as IntegerEdit, with the decimal separator also accepted.
        /// </summary>
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if ((IntegerChars.IndexOf((char)e.UnicodeChar) >= 0) || (keyCode == Keycode.Del) || (keyCode == Keycode.Home))
                return base.OnKeyDown(keyCode, e);
            return false;
        }

        /// <summary>
        /// Same commit-on-leave logic as IntegerEdit: a false result or an exception from CalcValue
        /// requests focus back.
        /// </summary>
        protected override void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Android.Graphics.Rect previouslyFocusedRect)
        {
            if (!gainFocus)
            {
                try
                {
                    if (CalcValue())
                        base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
                    else
                    {
                        this.RequestFocus();
                    }
                }
                catch
                {
                    this.RequestFocus();
                }
            }
            else
                base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
        }

        /// <summary>
        /// Parses with StringToDouble and clamps without storing.
        /// </summary>
        private double CalcValueBase()
        {
            double dValue = StringConverter.StringToDouble(this.Text);

            if ((m_CheckMin) && (dValue < m_MinValue))
                dValue = m_MinValue;
            else if ((m_CheckMax) && (dValue > m_MaxValue))
                dValue = m_MaxValue;
            return dValue;
        }

        /// <summary>
        /// Always returns true here. The distance, area and station subclasses override it with
        /// parsing that can report invalid input.
        /// </summary>
        protected virtual bool CalcValue()
        {
            Value = CalcValueBase();
            return true;
        }    
    }


    // *************************************************
    // DistanceEdit
    // *************************************************

    public class DistanceEdit : DoubleEdit
    {
        /// <summary>
        /// Unit used both to format and to parse the text.
        /// </summary>
        private DistanceUnits m_DType;
        /// <summary>
        /// When true, blank text on focus loss is left as it is; InitControl sets it to false in
        /// this class.
        /// </summary>
        private bool          m_bAcceptBlankField;
        /// <summary>
        /// Offset added to m_Value for display and subtracted after parsing. With Delta 50 and
        /// m_Value 100 the field shows 150; typing 200 stores 150. The Delta setter keeps it
        /// non-null.
        /// </summary>
        private DeltaCoords m_deltaCoords;

        // The system calls this to get us to inflate our UI
        public DistanceEdit(Context context) : base(context) { }
        public DistanceEdit(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public DistanceEdit(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }


        /// <summary>
        /// Re-sets value and decimals after the base setup, uses meters by default, selects all
        /// text on focus and starts with a fresh DeltaCoords so Delta is never null.
        /// </summary>
        protected override void InitControl()
        {
            base.InitControl();
            m_Value            = 0;
            m_DecDigits        = 3;
            m_DType            = DistanceUnits.Meters;
            m_bAcceptBlankField = false;
            this.SetSelectAllOnFocus(true);
            m_deltaCoords = new DeltaCoords();

        }


        /// <summary>
        /// Changing the unit reformats the committed value plus offset in the new unit; uncommitted
        /// typing is discarded.
        /// </summary>
        public DistanceUnits DistanceType
        {
            get { return m_DType; }
            set
            {
                m_DType = value;
                this.Text = StringConverter.DistanceToString(m_Value + m_deltaCoords.Delta, m_DType, m_DecDigits, true);
            }
        }

        public bool AcceptBlankField
        {
            get { return m_bAcceptBlankField; }
            set { m_bAcceptBlankField = value; }
        }
        /// <summary>
        /// True when the text is empty or only whitespace.
        /// </summary>
        public bool IsBlankField
        {
            get { return Text.Trim().Length == 0; }
        }

        /// <summary>
        /// While focused, the getter uses this class's CalcValueBase, which gives 0 for unparsable
        /// text instead of reporting failure.
        /// </summary>
        public override double Value
        {
            get
            {
                if (IsFocused)
                    return CalcValueBase();
                return m_Value;
            }
            set
            {
                // Clamping applies to the stored value, before the offset is added. With the min
                // check on, MinValue 0 and Delta 50, setting -10 stores 0 and displays 50.
                if ((m_CheckMin) && (value < m_MinValue))
                    m_Value = m_MinValue;
                else if ((m_CheckMax) && (value > m_MaxValue))
                    m_Value = m_MaxValue;
                else
                    m_Value = value;

                // Distance shown relative to the reference point
                base.Text = StringConverter.DistanceToString(m_Value + m_deltaCoords.Delta, m_DType, m_DecDigits, true);
            }
        }

        public override int DecDigits
        {
            get { return m_DecDigits; }
            set
            {
                m_DecDigits = value;
                // Formatting here goes through DistanceToString, so DoubleEdit's "F" format string
                // plays no part in this class's display.
                base.Text = StringConverter.DistanceToString(m_Value + m_deltaCoords.Delta, m_DType, m_DecDigits, true);
            }
        }

        /// <summary>
        /// A null assignment is replaced by a new DeltaCoords. Text is not refreshed here, so a new
        /// offset appears only after the next Value, DecDigits or DistanceType assignment or a
        /// commit.
        /// </summary>
        public DeltaCoords Delta
        {
            get { return m_deltaCoords; }
            set
            {
                if (value == null)
                    m_deltaCoords = new DeltaCoords();
                else
                    m_deltaCoords = value;
            }
        }

        /// <summary>
        /// Separate from DoubleEdit's private CalcValueBase and used only by this class's Value
        /// getter. Invalid text yields 0.
        /// </summary>
        private double CalcValueBase()
        {
            bool bInvalid;

            double dValue = StringConverter.StringToDistance(Text.Trim(), m_DType, out bInvalid);
            if (!bInvalid)
            {
                // Distance relative to the reference point
                dValue -= m_deltaCoords.Delta;

                // Clamped after the offset is removed, matching the Value setter.
                if ((m_CheckMin) && (dValue < m_MinValue))
                    dValue = m_MinValue;
                else if ((m_CheckMax) && (dValue > m_MaxValue))
                    dValue = m_MaxValue;
                return dValue;
            }
            return 0;
        }


        /// <summary>
        /// Parses in the current unit, removes the offset, clamps and stores m_Value directly,
        /// bypassing the Value setter, then rewrites Text with the offset added back. Example:
        /// Delta 10 and max check on with MaxValue 100; entering 150 gives 140, clamped to 100, and
        /// the field shows 110. Returns false for unparsable text.
        /// </summary>
        protected override bool CalcValue()
        {
            bool bInvalid;

            double dValue = StringConverter.StringToDistance(Text.Trim(), m_DType, out bInvalid);
            if (!bInvalid)
            {
                dValue -= m_deltaCoords.Delta;

                if ((m_CheckMin) && (dValue < m_MinValue))
                    dValue = m_MinValue;
                else if ((m_CheckMax) && (dValue > m_MaxValue))
                    dValue = m_MaxValue;

                m_Value = dValue;

                Text = StringConverter.DistanceToString(dValue + m_deltaCoords.Delta, m_DType, m_DecDigits, true);
                return true;
            }
            return false;
        }

        // Automatically called when the object is destroyed
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// On gaining focus the current text is committed and reformatted first, and all of it is
        /// selected only if it parsed.
        /// </summary>
        protected override void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Android.Graphics.Rect previouslyFocusedRect)
        {
            if (gainFocus)
            {
                base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
                if (CalcValue())
                    SelectAll();
            }
            else
            {
                try
                {
                    // Blank text is accepted: m_Value keeps its earlier value, and the base
                    // handler is not called on this path.
                    if (m_bAcceptBlankField && Text.Trim().Length == 0)
                    {
                        // Nothing to do
                    }
                    else
                    {
                        // Non-blank text must parse, otherwise focus is requested back.
                        if (CalcValue())
                            base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
                        else
                            RequestFocus();
                    }
                }
                catch (Exception ex)
                {
                    // An exception here is only logged; unlike DoubleEdit, focus is not requested
                    // back.
                    Android.Util.Log.Debug("TextEdit", "ERROR: " + ex.Message);
                }
            }
        }
        /// <summary>
        /// For fractional units the system keyboard is replaced by the fractional keyboard
        /// activity; other units use the base behaviour.
        /// </summary>
        protected override bool DoShowDlgKeyboard(bool startKeyboardActivity)
        {
            if (StringConverter.IsUnitFractional(this.DistanceType))
            {
                // Saves the current input type into m_inputType before setting it to Null, so no
                // soft keyboard opens for this field while the activity is used.
                m_inputType = InputType;
                InputType = global::Android.Text.InputTypes.Null;
                var imm = (global::Android.Views.InputMethods.InputMethodManager)Context.GetSystemService(Context.InputMethodService);
                // ImplicitOnly hides the soft keyboard only if it was not opened explicitly.
                imm.HideSoftInputFromWindow(this.WindowToken, global::Android.Views.InputMethods.HideSoftInputFlags.ImplicitOnly);

                // The target control is registered through a static setter before the activity
                // starts, so the activity can reach this field.
                BaseDlgKeyboardFractionalActivity.SetDlgKeyboard(Caption, this);
                DoOnBeforeShowKeyboard(this, EventArgs.Empty);

                Intent intent = new Intent(Context, typeof(BaseDlgKeyboardFractionalActivity));
                Context.StartActivity(intent);
                // Returns true to report that this override showed a keyboard.
                return true;
            }
            else
                return base.DoShowDlgKeyboard(startKeyboardActivity);
        }
    }


    // *************************************************
    // AreaEdit
    // *************************************************

    public class AreaEdit : DoubleEdit
    {
        /// <summary>
        /// Distance unit handed to every area parse and format call.
        /// </summary>
        private DistanceUnits m_DType;
        /// <summary>
        /// InitControl sets it to true here, unlike DistanceEdit.
        /// </summary>
        private bool          m_bAcceptBlankField;

        // The system calls this to get us to inflate our UI
        public AreaEdit(Context context) : base(context) { }
        public AreaEdit(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AreaEdit(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }


        protected override void InitControl()
        {
            base.InitControl();
            m_Value            = 0;
            m_DecDigits = 3;
            m_DType            = DistanceUnits.Meters;
            m_bAcceptBlankField = true;
            this.SetSelectAllOnFocus(true);
        }
                
        /// <summary>
        /// Setting the unit reformats the committed value in the new unit.
        /// </summary>
        public DistanceUnits DistanceType
        {
            get { return m_DType; }
            set
            {
                m_DType = value;
                // AreaUnits.SqMeters is passed as a fixed argument on every format call in this
                // class.
                this.Text = StringConverter.AreaToString(m_Value, m_DType, m_DecDigits, true, AreaUnits.SqMeters);
            }
        }

        /// <summary>
        /// Changes the unit without reformatting Text. The old text stays and is parsed in the new
        /// unit at the next focus change.
        /// </summary>
        public void SetDistanceUnit(DistanceUnits dType)
        {
            m_DType = dType;
        }

        public bool AcceptBlankField
        {
            get { return m_bAcceptBlankField; }
            set { m_bAcceptBlankField = value; }
        }
        public bool IsBlankField
        {
            get { return Text.Trim().Length == 0; }
        }

        /// <summary>
        /// While focused returns the live parse, or 0 if it is invalid.
        /// </summary>
        public override double Value
        {
            get
            {
                if (IsFocused)
                    return CalcValueBase();
                return m_Value;
            }
            set
            {
                if ((m_CheckMin) && (value < m_MinValue))
                    m_Value = m_MinValue;
                else if ((m_CheckMax) && (value > m_MaxValue))
                    m_Value = m_MaxValue;
                else
                    m_Value = value;
                this.Text = StringConverter.AreaToString(m_Value, m_DType, m_DecDigits, true, AreaUnits.SqMeters);
            }
        }

        public override int DecDigits
        {
            get { return m_DecDigits; }
            set
            {
                m_DecDigits = value;
                this.Text = StringConverter.AreaToString(m_Value, m_DType, m_DecDigits, true, AreaUnits.SqMeters);
            }
        }

        /// <summary>
        /// Same as DistanceEdit's version but without an offset; invalid text yields 0.
        /// </summary>
        private double CalcValueBase()
        {
            bool bInvalid;

            double dValue = StringConverter.StringToArea(Text.Trim(), m_DType, out bInvalid);
            if (!bInvalid)
            {
                if ((m_CheckMin) && (dValue < m_MinValue))
                    dValue = m_MinValue;
                else if ((m_CheckMax) && (dValue > m_MaxValue))
                    dValue = m_MaxValue;
                return dValue;
            }
            return 0;
        }

        /// <summary>
        /// Parses and clamps, stores m_Value directly, then rewrites Text in canonical form;
        /// returns false on invalid text.
        /// </summary>
        protected override bool CalcValue()
        {
            bool bInvalid;

            double dValue = StringConverter.StringToArea(Text.Trim(), m_DType, out bInvalid);
            if (!bInvalid)
            {
                if ((m_CheckMin) && (dValue < m_MinValue))
                    dValue = m_MinValue;
                else if ((m_CheckMax) && (dValue > m_MaxValue))
                    dValue = m_MaxValue;


                m_Value = dValue;
                Text = StringConverter.AreaToString(dValue, m_DType, m_DecDigits, true, AreaUnits.SqMeters);
                
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same focus handling as DistanceEdit, except that an exception on leaving requests focus
        /// back instead of only being logged.
        /// </summary>
        protected override void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Android.Graphics.Rect previouslyFocusedRect)
        {
            if (gainFocus)
            {
                base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
                if (CalcValue())
                    SelectAll();
            }
            else
            {
                try
                {
                    if ((m_bAcceptBlankField) && (Text.Trim().Length == 0))
                    {
                        // Nothing to do
                    }
                    else
                    {
                        if (CalcValue())
                            base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
                        else
                            RequestFocus();
                    }
                }
                catch
                {
                    RequestFocus();
                }
            }
        }
    }


    // *************************************************
    // StationEdit
    // *************************************************

    public class StationEdit : DoubleEdit
    {
        /// <summary>
        /// Station format shared by StationToString and StringToStation; InitControl sets it to
        /// Format_0xxx_xxx.
        /// </summary>
        private StationType   m_StatType;
        private DistanceUnits m_DistanceUnits;
        private bool          m_bAcceptBlankField;

        // The system calls this to get us to inflate our UI
        public StationEdit(Context context) : base(context) { }
        public StationEdit(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public StationEdit(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }


        protected override void InitControl()
        {
            base.InitControl();

            m_Value = 0;
            m_DecDigits = 3;
            m_DistanceUnits = DistanceUnits.Meters;
            m_StatType = StationType.Format_0xxx_xxx;
            m_bAcceptBlankField = true;
            this.SetSelectAllOnFocus(true);
        }


        /// <summary>
        /// Reformats the committed value in the new unit, discarding uncommitted typing.
        /// </summary>
        public DistanceUnits DistanceType
        {
            get { return m_DistanceUnits; }
            set
            {
                m_DistanceUnits = value;
                this.Text = TopoConverter.StationToString(m_Value, m_DistanceUnits, m_StatType, m_DecDigits, true);
            }
        }
        /// <summary>
        /// Reformats the committed value in the new station format, discarding uncommitted typing.
        /// </summary>
        public StationType StationType
        {
            get { return m_StatType; }
            set
            {
                m_StatType = value;
                this.Text = TopoConverter.StationToString(m_Value, m_DistanceUnits, m_StatType, m_DecDigits, true);
            }
        }

        public bool AcceptBlankField
        {
            get { return m_bAcceptBlankField; }
            set { m_bAcceptBlankField = value; }
        }
        public bool IsBlankField
        {
            get { return Text.Trim().Length == 0; }
        }

        /// <summary>
        /// While focused returns the live parse, or 0 if invalid; otherwise m_Value.
        /// </summary>
        public override double Value
        {
            get
            {
                if (IsFocused)
                    return CalcValueBase();
                return m_Value;
            }
            set
            {
                if ((m_CheckMin) && (value < m_MinValue))
                    m_Value = m_MinValue;
                else if ((m_CheckMax) && (value > m_MaxValue))
                    m_Value = m_MaxValue;
                else
                    m_Value = value;
                this.Text = TopoConverter.StationToString(m_Value, m_DistanceUnits, m_StatType, m_DecDigits, true);
            }
        }

        public override int DecDigits
        {
            get { return m_DecDigits; }
            set
            {
                m_DecDigits = value;
                this.Text = TopoConverter.StationToString(m_Value, m_DistanceUnits, m_StatType, m_DecDigits, true);
            }
        }

        /// <summary>
        /// Parses through TopoConverter with the current unit and station format, then clamps;
        /// invalid text yields 0.
        /// </summary>
        private double CalcValueBase()
        {
            bool bInvalid;

            double dValue = TopoConverter.StringToStation(Text.Trim(), m_DistanceUnits, m_StatType, out bInvalid);
            if (!bInvalid)
            {
                if ((m_CheckMin) && (dValue < m_MinValue))
                    dValue = m_MinValue;
                else if ((m_CheckMax) && (dValue > m_MaxValue))
                    dValue = m_MaxValue;
                return dValue;
            }
            return 0;
        }
        /// <summary>
        /// Parses and clamps, stores m_Value directly, rewrites Text; returns false on invalid text
        /// so focus is kept.
        /// </summary>
        protected override bool CalcValue()
        {
            bool bInvalid;

            double dValue = TopoConverter.StringToStation(Text.Trim(), m_DistanceUnits, m_StatType, out bInvalid);
            if (!bInvalid)
            {
                if ((m_CheckMin) && (dValue < m_MinValue))
                    dValue = m_MinValue;
                else if ((m_CheckMax) && (dValue > m_MaxValue))
                    dValue = m_MaxValue;

                m_Value = dValue;
                Text = TopoConverter.StationToString(dValue, m_DistanceUnits, m_StatType, m_DecDigits, true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same focus handling as AreaEdit: blank text is accepted when allowed, and a false result
        /// or an exception on leaving requests focus back.
        /// </summary>
        protected override void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Android.Graphics.Rect previouslyFocusedRect)
        {
            if (gainFocus)
            {
                base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
                if (CalcValue())
                    SelectAll();
            }
            else
            {
                try
                {
                    if ((m_bAcceptBlankField) && (Text.Trim().Length == 0))
                    {
                        // Nothing to do
                    }
                    else
                    {
                        if (CalcValue())
                            base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
                        else
                            RequestFocus();
                    }
                }
                catch
                {
                    RequestFocus();
                }
            }
        }
    }

    // *************************************************
    // AngleEdit
    // *************************************************

    public class AngleEdit : TextEdit
    {
        /// <summary>
        /// Committed angle. This class has no min or max clamp.
        /// </summary>
        protected double m_Value;
        protected int m_DecDigits;
        protected AngleDirection m_ADir;
        protected AngleType m_AType;

        // The system calls this to get us to inflate our UI
        public AngleEdit(Context context) : base(context) { }
        public AngleEdit(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AngleEdit(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }


        protected override void InitControl()
        {
            base.InitControl();

            m_Value         = 0;
            // Defaults: four decimals, counter-clockwise direction and Deg360 type.
            m_DecDigits     = 4;
            m_ADir          = AngleDirection.CCW;
            m_AType         = AngleType.Deg360;

            this.Gravity     = GravityFlags.Right | GravityFlags.CenterVertical;
            this.InputType   = InputTypes.ClassNumber | InputTypes.NumberFlagSigned | InputTypes.NumberFlagDecimal;
            
            SetLenght(25);
        }

        /// <summary>
        /// Stores the type only. Text keeps its old format until the next Value or DecDigits
        /// assignment or a commit.
        /// </summary>
        public AngleType AngleType
        {
            get { return m_AType; }
            set { m_AType = value; }
        }

        public AngleDirection AngleDirection
        {
            get { return m_ADir; }
            set { m_ADir = value; }
        }

        /// <summary>
        /// Not virtual, unlike the other Value properties here. The setter stores the value
        /// unclamped and reformats it.
        /// </summary>
        public double Value
        {
            get
            {
                if (IsFocused)
                    return CalcValueBase();
                return m_Value;
            }
            set
            {
                m_Value = value;
                this.Text = StringConverter.AngleToString(m_Value, m_AType, m_ADir, m_DecDigits, true, true);
            }
        }
        public int DecDigits
        {
            get { return m_DecDigits; }
            set
            {
                m_DecDigits = value;
                this.Text = StringConverter.AngleToString(m_Value, m_AType, m_ADir, m_DecDigits, true, true);
            }
        }

        private static string IntegerChars = "+-0123456789" + StringConverter.DecimalSeparator;
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if ((IntegerChars.IndexOf((char)e.UnicodeChar) >= 0) || (keyCode == Keycode.Del) || (keyCode == Keycode.Home))
                return base.OnKeyDown(keyCode, e);
            return false;
        }

        /// <summary>
        /// For Decsecs the trimmed text first goes through Maths.FormatInputAngle with
        /// NorthZeroClockwise. StringToAngle's result is returned whatever its invalid flag says.
        /// </summary>
        private double CalcValueBase()
        {
            string sValue = Text.Trim();
            if (m_AType == AngleType.Decsecs)
                sValue = Maths.FormatInputAngle(sValue, AzimuthMode.NorthZeroClockwise);

            bool bInvalid;
            return StringConverter.StringToAngle(sValue, m_AType, m_ADir, true, out bInvalid);
        }

        /// <summary>
        /// Same normalisation as CalcValueBase. It stores and reformats only when the parse is
        /// valid; not virtual.
        /// </summary>
        protected bool CalcValue()
        {
            string sValue = Text.Trim();
            if (m_AType == AngleType.Decsecs)
                sValue = Maths.FormatInputAngle(sValue, AzimuthMode.NorthZeroClockwise);

            bool bInvalid;
            double dValue = StringConverter.StringToAngle(sValue, m_AType, m_ADir, true, out bInvalid);
            if (!bInvalid)
            {
                m_Value = dValue;
                Text = StringConverter.AngleToString(dValue, m_AType, m_ADir, m_DecDigits, true, true);
                return true;
            }
            return false;
        }
        /// <summary>
        /// On leaving, a failed or throwing commit requests focus back. On gaining focus with
        /// Decsecs, the committed value is rewritten as DegMinSecs with the last flag false; the
        /// parse path then passes that text through FormatInputAngle.
        /// </summary>
        protected override void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Android.Graphics.Rect previouslyFocusedRect)
        {
            if (!gainFocus)
            {
                try
                {
                    if (CalcValue())
                        base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
                    else
                    {
                        this.RequestFocus();
                    }
                }
                catch
                {
                    this.RequestFocus();
                }
            }
            else
            {
                base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
                if (m_AType == AngleType.Decsecs)
                    Text = StringConverter.AngleToString(m_Value, AngleType.DegMinSecs, m_ADir, m_DecDigits, true, false);
            }
        }
    }

    // *************************************************
    // AzimuthEdit
    // *************************************************

    public class AzimuthEdit : TextEdit
    {
        protected double m_Value;
        protected int m_DecDigits;
        protected AngleDirection m_ADir;
        protected AngleType m_AType;
        /// <summary>
        /// Azimuth convention passed to formatting and, in the simple-entry case, to
        /// FormatInputAngle; defaults to NorthXEastY.
        /// </summary>
        protected AzimuthMode m_AzimuthMode;
        /// <summary>
        /// True only while Text holds the DegMinSecs form written on focus gain for Decsecs, and it
        /// makes parsing run FormatInputAngle first. Each full rewrite of Text by Value, DecDigits
        /// or CalcValue clears it.
        /// </summary>
        protected bool m_bSimpleValue;
        /// <summary>
        /// Passed to every parse and format call. It starts false and nothing in this class changes
        /// it.
        /// </summary>
        protected bool m_bDeltaAngle;

        // The system calls this to get us to inflate our UI
        public AzimuthEdit(Context context) : base(context) { }
        public AzimuthEdit(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AzimuthEdit(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }


        protected override void InitControl()
        {
            base.InitControl();

            m_Value = 0;
            m_DecDigits = 4;
            m_ADir = AngleDirection.CCW;
            m_AType = AngleType.Deg360;
            m_AzimuthMode = AzimuthMode.NorthXEastY;
            m_bSimpleValue = false;

            this.Gravity = GravityFlags.Right | GravityFlags.CenterVertical;
            this.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagSigned | InputTypes.NumberFlagDecimal;

            SetLenght(25);
            this.SetSelectAllOnFocus(true);

            m_bDeltaAngle = false;

        }


        /// <summary>
        /// Stores the type without reformatting Text.
        /// </summary>
        public AngleType AngleType
        {
            get
            {
                return m_AType;
            }

            set
            {
                m_AType = value;
            }
        }
        public AzimuthMode AzimuthMode
        {
            get { return m_AzimuthMode; }
            set { m_AzimuthMode = value; }
        }
        public AngleDirection AngleDirection
        {
            get { return m_ADir; }
            set { m_ADir = value; }
        }

        /// <summary>
        /// Re-entrancy guard for OnFocusChanged. It is set for the length of one call, and any
        /// nested call that arrives meanwhile is ignored.
        /// </summary>
        private bool bFocus;

        /// <summary>
        /// In both directions, a CW angle goes through Utility.RadToTopoRad, and every result is
        /// normalised by AdjustAngle as AzimBearing. While focused, the getter normalises the live
        /// parse instead of m_Value.
        /// </summary>
        public virtual double Value
        {
            get
            {
                double dVal;
                if (IsFocused)
                    dVal = CalcValueBase();
                else
                    dVal = m_Value;
                if (m_ADir == AngleDirection.CW)
                    return Utility.AdjustAngle(Utility.RadToTopoRad(dVal), AngleType.AzimBearing);
                else
                    return Utility.AdjustAngle(dVal, AngleType.AzimBearing);
            }
            set
            {
                if (m_ADir == AngleDirection.CW)
                    m_Value = Utility.AdjustAngle(Utility.RadToTopoRad(value), AngleType.AzimBearing);
                else
                    m_Value = Utility.AdjustAngle(value, AngleType.AzimBearing);

                // The full format is about to be written, so the simple-entry flag is cleared
                // first.
                m_bSimpleValue = false;
                Text = StringConverter.AngleToString(m_Value, m_AType, m_ADir, m_AzimuthMode, m_DecDigits, m_bDeltaAngle, true);
            }
        }

        public int DecDigits
        {
            get { return m_DecDigits; }
            set
            {
                m_DecDigits = value;
                m_bSimpleValue = false;
                Text = StringConverter.AngleToString(m_Value, m_AType, m_ADir, m_AzimuthMode, m_DecDigits, m_bDeltaAngle, true);
            }
        }
        private static string IntegerChars = "+-0123456789" + StringConverter.DecimalSeparator;
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if ((IntegerChars.IndexOf((char)e.UnicodeChar) >= 0) || (keyCode == Keycode.Del) || (keyCode == Keycode.Home))
                return base.OnKeyDown(keyCode, e);
            return false;
        }
        /// <summary>
        /// Protected, so subclasses can read the live parse. bError is ignored, and the parsed
        /// value is returned as is.
        /// </summary>
        protected double CalcValueBase()
        {
            string sValue = Text.Trim();
            if ((m_AType == AngleType.Decsecs) && m_bSimpleValue)
                sValue = Maths.FormatInputAngle(sValue, m_AzimuthMode);

            bool bError;
            return StringConverter.StringToAngle(sValue, m_AType, m_ADir, m_bDeltaAngle, out bError);
        }
        /// <summary>
        /// Stores the parsed value without the CW conversion and normalisation that the Value
        /// setter applies, then rewrites Text in the full format. Returns false on a parse error.
        /// </summary>
        protected virtual bool CalcValue()
        {
            string sValue = Text.Trim();
            if ((m_AType == AngleType.Decsecs) && m_bSimpleValue)
                sValue = Maths.FormatInputAngle(sValue, m_AzimuthMode);

            bool bError;
            double dValue = StringConverter.StringToAngle(sValue, m_AType, m_ADir, m_bDeltaAngle, out bError);
            if (!bError)
            {
                m_Value = dValue;
                m_bSimpleValue = false;
                this.Text = StringConverter.AngleToString(dValue, m_AType, m_ADir, m_AzimuthMode, m_DecDigits, m_bDeltaAngle, true);
                return true;
            }
            return false;
        }
        /// <summary>
        /// On gaining focus: base first, then the current text is committed. If that succeeds with
        /// Decsecs, Text switches to the simple DegMinSecs form and the flag is set; then all text
        /// is selected. On leaving, a failed commit requests focus back and exceptions are only
        /// logged.
        /// </summary>
        protected override void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Android.Graphics.Rect previouslyFocusedRect)
        {
            if (!bFocus)
            {
                bFocus = true;
                if (gainFocus)
                {
                    base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
                    if (CalcValue())
                    {
                        if (m_AType == AngleType.Decsecs)
                        {
                            m_bSimpleValue = true;
                            Text = StringConverter.AngleToString(m_Value, AngleType.DegMinSecs, m_ADir, m_AzimuthMode, m_DecDigits, m_bDeltaAngle, false);
                        }
                        SelectAll();
                    }
                }
                else
                {
                    try
                    {
                        if (CalcValue())
                            base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
                        else
                            RequestFocus();
                    }
                    catch (Exception ex)
                    {
                        Android.Util.Log.Debug("TextEdit", "ERROR: " + ex.Message);
                    }
                }
                // Released at the end. Any focus change that arrived during this call was dropped,
                // not queued.
                bFocus = false;
            }
        }
    }
}
