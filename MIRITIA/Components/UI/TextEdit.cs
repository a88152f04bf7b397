/*
 * Provides an EditText that by default sends clicks and focus to a dialog keyboard, either a
 * handler on OnShowCustomKeyboard or the BaseDlgKeyboardActivity, instead of the system soft
 * keyboard. Each time the dialog keyboard is used, DoShowDlgKeyboard saves the current input type
 * in m_inputType, sets InputType to Null and hides the soft input. Read-only, enabled, uppercase
 * and length settings change focusability, clickability and input filters. Two hooks let callers
 * act before base handling: a back-key listener checked before the IME, and a KeyDown event
 * checked before EditText's own key handling.
 */
namespace MIRITIA.Components.UI
{
    using System;
    using Android.Content;
    using Android.Views.InputMethods;
    using Android.Util;
    using Android.Text;
    using Android.Views;
    using Android.Widget;
    using Android.Graphics;
    using MIRITIA.CoreAndroid;
    using Android.OS;

    /// <summary>
    /// The control is its own click listener, registered in InitControl.
    /// </summary>
    public class TextEdit : EditText, View.IOnClickListener
    {
        #region Delegates and Events

        public event EventHandler OnBeforeShowKeyboard;
        public event EventHandler OnAfterShowKeyboard;
        public event ShowCustomKeyboard_EventHandler OnShowCustomKeyboard;
        /// <summary>
        /// Hides EditText's KeyDown event. A handler that returns true stops the base key handling
        /// in OnKeyDown.
        /// </summary>
        public new event KeyDown_EventHandler KeyDown;

        #endregion

        #region Attributes and Properties

        #region IOnBackButtonListener Interface

        //Listener for custom back button action
        public interface IOnBackButtonListener
        {
            bool OnBackButton();
        }

        #endregion

        /// <summary>
        /// Copied into each control's m_DlgKeyboardOnFocus by InitControl, so a change affects only
        /// controls created afterwards.
        /// </summary>
        public static bool ImmediateKeyboard;
        protected bool m_IsReadOnly;
        /// <summary>
        /// True by default, so clicks and focus go to the dialog keyboard unless ShowDlgKeyboard is
        /// turned off.
        /// </summary>
        private bool m_DlgKeyboard = true;
        private bool m_DlgKeyboardOnFocus;
        private string m_Caption = "";
        private bool m_UpperCase;
        private bool m_NumericInput;
        private bool m_bUseHardwareKeyboardIfIsPresent;
        private IOnBackButtonListener m_BackButtonListener;

        /// <summary>
        /// Holds the last input type that was not Null, saved before DoShowDlgKeyboard blanks
        /// InputType.
        /// </summary>
        protected InputTypes m_inputType;

        /// <summary>
        /// Sets/Gets if dialog keyboard is shown
        /// </summary>
        public bool ShowDlgKeyboard
        {
            set { m_DlgKeyboard = value; }
            get { return m_DlgKeyboard; }
        }

        /// <summary>
        /// Sets/Gets if dialog keyboard is shown when focus is set
        /// </summary>
        public bool ShowDlgKeyboardOnFocus
        {
            set { m_DlgKeyboardOnFocus = value; }
            get { return m_DlgKeyboardOnFocus; }
        }

        /// <summary>
        /// Sets/Gets dialog keyboard caption
        /// </summary>
        public string Caption
        {
            set { m_Caption = value; }
            get { return m_Caption; }
        }

        /// <summary>
        /// Sets/Gets if component is read/write only
        /// </summary>
        public bool ReadOnly
        {
            // Besides storing the flag, this changes Focusable and Clickable through SetReadOnly.
            set
            {
                m_IsReadOnly = value;
                SetReadOnly(m_IsReadOnly);
            }
            get
            {
                return m_IsReadOnly;
            }
        }

        /// <summary>
        /// Is only uppercase letters allowed in component?
        /// </summary>
        public bool UpperCase
        {
            // Has no setter. It becomes true only through SetUpperCaseEdit.
            get
            {
                return m_UpperCase;
            }
        }

        /// <summary>
        /// Is only number input allowed in component?
        /// </summary>
        public bool NumericInput
        {
            set
            {
                m_NumericInput = value;
            }
            get
            {
                return m_NumericInput;
            }
        }

        /// <summary>
        /// Is hardware keyboard allowed in component?
        /// </summary>
        public bool UseHardwareKeyboardIfIsPresent
        {
            set
            {
                m_bUseHardwareKeyboardIfIsPresent = value;
            }
            get
            {
                return m_bUseHardwareKeyboardIfIsPresent;
            }
        }

        #endregion

        #region Constructors/Inits
        public TextEdit(Context context) : base(context)
        {
            InitControl();
        }

        public TextEdit(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            InitControl();
        }

        public TextEdit(Context context, IAttributeSet attrs, int defStyle) :
            base(context, attrs, defStyle)
        {
            InitControl();
        }

        /// <summary>
        /// Every constructor calls this virtual method, so an override runs before the subclass's
        /// own constructor body.
        /// </summary>
        protected virtual void InitControl()
        {
            m_DlgKeyboardOnFocus = ImmediateKeyboard;
            Gravity = GravityFlags.CenterVertical;
            SetOnClickListener(this);
            SetIncludeFontPadding(false);
            FocusableInTouchMode = true;
            InputType = InputTypes.ClassText | InputTypes.TextFlagCapSentences;
            m_inputType = InputType;
            ClearFocus();

            // Clears any handlers on the events, leaving each new control with no subscribers.
            OnBeforeShowKeyboard = null;
            OnAfterShowKeyboard = null;
            OnShowCustomKeyboard = null;
            KeyDown = null;
        }
        #endregion

        protected void DoOnBeforeShowKeyboard(Object sender, EventArgs e)
        {
            if (OnBeforeShowKeyboard != null)
            {
                OnBeforeShowKeyboard(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// On gaining focus with the dialog keyboard on, an editable, enabled control tries the
        /// dialog keyboard. Base focus handling runs only if that attempt returns false, or if
        /// focus arrives from the left or right. A read-only or disabled control skips base
        /// handling on gain entirely.
        /// </summary>
        protected override void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Rect previouslyFocusedRect)
        {
            if (gainFocus)
            {
                if (!m_DlgKeyboard)
                {
                    base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
                }
                else
                {
                    if (!m_IsReadOnly && Enabled)
                    {
                        if (direction != FocusSearchDirection.Left &&
                            direction != FocusSearchDirection.Right)
                        {
                            // Passing false still blanks the input type and hides the soft input,
                            // but starts no keyboard, and the result is still true.
                            if (!DoShowDlgKeyboard(m_DlgKeyboardOnFocus))
                            {
                                base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
                            }
                        }
                        else
                        {
                            base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
                        }
                    }
                }
            }

            else
            {
                base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
            }
        }

        /// <summary>
        /// Calls custom BackButton method if back button is pressed
        /// </summary>
        /// <param name="keyCode">Key pressed code</param>
        /// <param name="e">Key event</param>
        public override bool OnKeyPreIme(Keycode keyCode, KeyEvent e)
        {
            // Only key-up is checked, so one press calls the listener once. If the listener
            // returns true, base is skipped and true is returned: the key is handled.
            if (e.Action == KeyEventActions.Up)
            {
                if (keyCode == Keycode.Back &&
                    m_BackButtonListener != null)
                {
                    if (m_BackButtonListener.OnBackButton())
                    {
                        return true;
                    }
                }
            }

            return base.OnKeyPreIme(keyCode, e);
        }

        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (KeyDown != null)
            {
                // The handler sees the key first. Only a false result falls through to EditText.
                bool bRet = KeyDown(keyCode, e);
                if (!bRet)
                {
                    bRet = base.OnKeyDown(keyCode, e);
                }
                return bRet;
            }
            else
            {
                return base.OnKeyDown(keyCode, e);
            }
        }

        #region Events

        /// <summary>
        /// Set OnClick event
        /// </summary>
        /// <param name="v">View sending event</param>
        public virtual void OnClick(View v)
        {
            // A click always asks for the keyboard to open, whatever the focus-time setting is.
            if (m_DlgKeyboard && !m_IsReadOnly)
            {
                DoShowDlgKeyboard(true);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Focus set from code clears the focus-time flag for the duration of the call and then
        /// restores it. OnFocusChanged then sets up the dialog keyboard without opening it.
        /// </summary>
        public new void RequestFocus()
        {
            try
            {
                bool bSave = m_DlgKeyboardOnFocus;
                m_DlgKeyboardOnFocus = false;
                base.RequestFocus();
                m_DlgKeyboardOnFocus = bSave;
            }
            catch { }
        }

        /// <summary>
        /// Shows custom dialog keyboard
        /// </summary>
        /// <param name="startKeyboardActivity">show keyboard?</param>
        /// <returns>success?</returns>
        protected virtual bool DoShowDlgKeyboard(bool startKeyboardActivity)
        {
            // The method returns false only when the hardware keyboard option is on and the device
            // is an MC65 or MC40. In that case the normal EditText input stays in use.
            if (!m_bUseHardwareKeyboardIfIsPresent ||
                (Device.ControllerModel != ControllerModel.ControllerModelMC65 &&
                  Device.ControllerModel != ControllerModel.ControllerModelMC40))
            {
                // The type is saved only when it is not already Null, so a second call does not
                // overwrite the saved type with Null.
                if (InputType != InputTypes.Null) m_inputType = InputType;
                InputType = InputTypes.Null;
                InputMethodManager imm = (InputMethodManager)Context.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(WindowToken, HideSoftInputFlags.ImplicitOnly);
                // A registered custom keyboard handler takes priority over the built-in activity.
                // It receives the caption and the OnBeforeShowKeyboard handlers.
                if ((OnShowCustomKeyboard != null) &
                    (startKeyboardActivity))
                {
                    OnShowCustomKeyboard(this, m_Caption, OnBeforeShowKeyboard);
                }
                else if ((startKeyboardActivity))
                {
                    // While a keyboard activity is already active, no second one is started and
                    // OnBeforeShowKeyboard is not raised.
                    if (!BaseDlgKeyboardActivity.Active)
                    {
                        BaseDlgKeyboardActivity.SetDlgKeyboard(m_Caption, this);
                        if (OnBeforeShowKeyboard != null)
                        {
                            OnBeforeShowKeyboard(this, EventArgs.Empty);
                        }
                        Intent intent = new Intent(Context,
                                                               typeof(BaseDlgKeyboardActivity));
                        Context.StartActivity(intent);
                    }
                }

                // The result is true whether or not a keyboard was actually opened, so callers
                // skip base focus handling.
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Raises OnAfterShowKeyboard, and subclasses such as MemoEdit extend this to restore their
        /// layout.
        /// </summary>
        public virtual void AfterShowKeyboard()
        {
            if (OnAfterShowKeyboard != null)
            {
                OnAfterShowKeyboard(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Registers the back button listener
        /// </summary>
        /// <param name="listener">back button listener</param>
        public void RegisterBackButtonListener(IOnBackButtonListener listener)
        {
            m_BackButtonListener = listener;
        }

        /// <summary>
        /// Unregisters the back button listener
        /// </summary>
        public void UnRegisterBackButtonListener()
        {
            m_BackButtonListener = null;
        }

        #endregion

        public void SetUpperCaseEdit()
        {
            m_UpperCase = true;
            InputType = InputTypes.Null;
            InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextFlagCapCharacters;
            // SetFilters replaces the whole filter array, so this drops any length filter from
            // SetLenght, and a later SetLenght drops this one.
            SetFilters(new IInputFilter[] { new InputFilterAllCaps() });
            // Text that is already in the field is converted to uppercase too, not only new input.
            Text = Text.ToUpper();
        }

        public void SetEnabled(bool value)
        {
            Enabled = value;
            Clickable = value;

            if (!Enabled)
            {
                // A disabled control gives up focus at once.
                ClearFocus();
            }
        }

        private void SetReadOnly(bool value)
        {
            Focusable = !value;
            // Clickability also depends on Enabled at the moment of the call, so a control made
            // editable while disabled stays unclickable.
            Clickable = !value && Enabled;
        }

        public void SetLenght(int value)
        {
            try
            {
                if (typeof(InputFilterLengthFilter) != null)
                {
                    // This replaces all existing filters, including the uppercase filter. Any
                    // failure is only written to the debug log.
                    SetFilters(new IInputFilter[] { new InputFilterLengthFilter(value) });
                }
            }
            catch (Exception exc)
            {
                Log.Debug("SetLenght", "ERROR: " + exc.Message);
            }
        }
    }
}
