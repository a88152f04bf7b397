/*
 * Runs a dialog-style screen where a code is typed for an owner edit field and can be picked from
 * a list of matching codes. SetDlgKeyboard must be called first, because it stores the prompt, the
 * owner TextEdit and the code list in static fields that OnCreate and the handlers read. Input
 * switches between the system soft keyboard and a built-in 4x4 key grid. Each change of text
 * filters the code list into a popup, and choosing an item fills the edit. OK, Done or Enter
 * copies the text back to the owner and Back cancels; both finish the activity and call the
 * owner's AfterShowKeyboard.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Method;
using Android.Views.InputMethods;

using Java.IO;

using MIRITIAComponents;

using Color = Android.Graphics.Color;

namespace MIRITIA.Components.UI
{
    /// <summary>
    /// The static Active flag is true from OnCreate until OnDestroy, so other code can tell whether
    /// this dialog is open.
    /// </summary>
    [Activity(Label = "")]
    public class BaseDlgSurvCodeKeyboardActivity : BaseActivity, ToolBar.IOnBarListener, TextEdit.IOnBackButtonListener, TextView.IOnEditorActionListener, View.IOnLongClickListener, PopupWindows.IActionItemClickListener
    {
        // fields
        private string[] result = null;

        /// <summary>
        /// m_EditOwner must already be set to a TextEdit, since it is cast and dereferenced here
        /// without a null check.
        /// </summary>
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            Active = true;
            SetContentView(Resource.Layout.dlgSurvCodeKeyboard);
            AppBar.Title = m_Prompt;
            AppBar.SetAppIconVisibility(false);

            // On a PowerPad controller in landscape the app bar is hidden.
            if (MIRITIA.CoreAndroid.Device.ControllerModel == MIRITIA.CoreAndroid.ControllerModel.PowerPad && MIRITIA.CoreAndroid.Device.IsLandscape(this))
                AppBar.Visibility = ViewStates.Gone;

            lytKeyboard = FindViewById<LinearLayout>(Resource.Id.keyboard);
            lytKeyboard_Row1 = FindViewById<LinearLayout>(Resource.Id.keyboard_row1);
            lytKeyboard_Row2 = FindViewById<LinearLayout>(Resource.Id.keyboard_row2);
            lytKeyboard_Row3 = FindViewById<LinearLayout>(Resource.Id.keyboard_row3);
            lytKeyboard_Row4 = FindViewById<LinearLayout>(Resource.Id.keyboard_row4);

            m_KeyEditInput = FindViewById<TextEdit>(Resource.Id.edtText);
            m_KeyEditInput.FocusableInTouchMode = true;
            m_KeyEditInput.ShowDlgKeyboard = false;
            m_KeyEditInput.ClearFocus();
            m_KeyEditInput.RegisterBackButtonListener(this);
            m_KeyEditInput.SetOnEditorActionListener(this);

            // The order of these AddButton calls gives positions 0 to 3, which must match
            // BTN_BACK, BTN_KEYPAD, BTN_UNDO and BTN_OK in OnBarItemClicked. The keypad icon shows
            // the mode the button switches to.
            BottomBar.AddButton(BottomBarButton.Back, 1);
            if (((TextEdit)m_EditOwner).NumericInput)
                BottomBar.AddButtonWithImage(Resource.Drawable.ic_keyalpha, "", ViewStates.Visible, 1);
            else
                BottomBar.AddButtonWithImage(Resource.Drawable.ic_keynum, "", ViewStates.Visible, 1);
            BottomBar.AddButton(BottomBarButton.Undo, 1);
            BottomBar.AddButton(BottomBarButton.OK_Circle, 2);
            BottomBar.RegisterBarListener(this);

            CreateCustomKeyboard();

            // When the owner is upper case, the inner edit is too, and CloseOK later upper-cases
            // the result from this flag.
            if (((TextEdit)m_EditOwner).UpperCase)
                m_KeyEditInput.SetUpperCaseEdit();

            m_KeyEditInput.Text = ((TextEdit)m_EditOwner).Text;
            // Selecting all lets the first custom key press replace the whole text (see
            // btnKey_Click).
            m_KeyEditInput.SelectAll();

            popupCode = new PopupMenu(this, PopupWindows.HORIZONTAL, false);
            popupCode.SetOnActionItemClickListener(this);
            popupCode.SetAnimStyle(0);

            // m_KeyMode is still at its default (alpha) here, so the system keyboard is shown and
            // the custom grid is collapsed.
            SetKeyboradMode();

            // These handlers are attached after the text is set, so loading the owner's text does
            // not open the code popup.
            m_KeyEditInput.FocusChange += m_KeyEditInput_FocusChange;
            m_KeyEditInput.Click += m_KeyEditInput_Click;
            m_KeyEditInput.AfterTextChanged += m_KeyEditInput_AfterTextChanged;
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnPause()
        {
            base.OnPause();

            HideDefaultKeyboard();

            // In custom mode focus is dropped so the system keyboard does not reappear on return.
            if (m_KeyMode == KeyboardMode.custom_numeric)
                m_KeyEditInput.ClearFocus();
        }

        public override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // Numeric owners start on the custom grid by simulating a keypad-button press from
            // alpha, which switches to custom_numeric.
            if (((TextEdit)m_EditOwner).NumericInput)
            {
                OnBarItemClicked(BottomBar, BTN_KEYPAD);
                HideDefaultKeyboard();
                Window.SetSoftInputMode(SoftInput.StateHidden);
            }
        }

        // events
        public void OnBarItemClicked(ToolBar sender, int position)
        {
            if (sender == BottomBar)
            {
                switch (position)
                {
                    // Back cancels without writing anything to the owner.
                    case BTN_BACK:
                        SetResult(Result.Canceled);
                        Finish();

                        if (m_EditOwner != null) ((TextEdit)m_EditOwner).AfterShowKeyboard();
                        break;
                    // Toggles only between alpha and custom_numeric; a numeric mode is left
                    // unchanged.
                    case BTN_KEYPAD:
                        if (m_KeyMode == KeyboardMode.alpha)
                            m_KeyMode = KeyboardMode.custom_numeric;
                        else if (m_KeyMode == KeyboardMode.custom_numeric)
                            m_KeyMode = KeyboardMode.alpha;

                        if (m_KeyMode == KeyboardMode.alpha)
                        {
                            SetKeyboradMode();
                            BottomBar.SetIconButton(BTN_KEYPAD, Resource.Drawable.ic_keynum);
                            InputTypes textype = InputTypes.ClassText | InputTypes.TextFlagCapSentences;
                            if (m_KeyEditInput.InputType != textype) m_KeyEditInput.InputType = textype;
                        }
                        else if (m_KeyMode == KeyboardMode.custom_numeric)
                        {
                            SetKeyboradMode();
                            BottomBar.SetIconButton(BTN_KEYPAD, Resource.Drawable.ic_keyalpha);
                            InputTypes fortype = InputTypes.ClassText | InputTypes.TextFlagCapSentences;
                            if (m_KeyEditInput.InputType != fortype) m_KeyEditInput.InputType = fortype;
                        }
                        break;
                    case BTN_UNDO:
                        // Restores the owner's original text; Append after clearing leaves the
                        // caret at the end.
                        m_KeyEditInput.Text = "";
                        m_KeyEditInput.Append(((TextEdit)m_EditOwner).Text);
                        break;
                    case BTN_OK:
                        CloseOK();
                        break;
                }
            }
        }

        /// <summary>
        /// Called by the inner TextEdit on the hardware back key; it behaves like the bar's Back
        /// button.
        /// </summary>
        public bool OnBackButton()
        {
            SetResult(Result.Canceled);
            Finish();

            if (m_EditOwner != null) ((TextEdit)m_EditOwner).AfterShowKeyboard();

            return true;
        }

        public bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e)
        {
            // Done from the soft keyboard, or an Enter or NumpadEnter key event, accepts the text;
            // other actions return false so default handling continues.
            if (actionId == ImeAction.Done || (e != null && (e.KeyCode == Keycode.Enter || e.KeyCode == Keycode.NumpadEnter))
                )
            {
                CloseOK();
                return true;
            }
            else
                return false;
        }

        protected override void OnPostCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            HideDefaultKeyboard();

            Active = false;
        }

        /// <summary>
        /// Builds the 4x4 custom grid. keys is laid out row by row, so row j, column i uses index
        /// j*4+i; for example, row 1, column 3 is index 7. Apart from the three named constants,
        /// each value is a character code shown as the key label by casting it to char.
        /// </summary>
        private void CreateCustomKeyboard()
        {
            short[] keys = new short[] { 55, 56, 57, KEY_CLEAR, 52, 53, 54, 45,
                                         49, 50, 51, 47, KEY_SPACE, 48, 46, KEY_COMMA };

            LinearLayout.LayoutParams linWeightParm = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.MatchParent);
            linWeightParm.Weight = 1.0f;

            buttonKeys = new IconButton[16];
            LinearLayout viewRow = null;
            for (int j = 0; j < 4; j++)
            {
                if (j == 0) viewRow = lytKeyboard_Row1;
                else if (j == 1) viewRow = lytKeyboard_Row2;
                else if (j == 2) viewRow = lytKeyboard_Row3;
                else if (j == 3) viewRow = lytKeyboard_Row4;
                else viewRow = null;

                if (viewRow != null)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        buttonKeys[j * 4 + i] = new IconButton(this);
                        // The key code is kept in Tag and read back by btnKey_Click and
                        // OnLongClick.
                        buttonKeys[j * 4 + i].Tag = (int)keys[j * 4 + i];

                        if (StyleManager.ButtonStyle > 0)
                            linWeightParm.SetMargins(4, 4, 4, 4);

                        buttonKeys[j * 4 + i].LayoutParameters = linWeightParm;
                        buttonKeys[j * 4 + i].Click += btnKey_Click;

                        if (keys[j * 4 + i] == KEY_CLEAR)
                        {
                            buttonKeys[j * 4 + i].SetCompoundDrawablesWithIntrinsicBounds(Resources.GetDrawable(Resource.Drawable.ic_key_backspace), null, null, null);
                            buttonKeys[j * 4 + i].Text = "";
                            // Only the clear key gets a long-click listener, which empties the
                            // whole field.
                            buttonKeys[j * 4 + i].SetOnLongClickListener(this);
                        }
                        else if (keys[j * 4 + i] == KEY_SPACE)
                        {
                            buttonKeys[j * 4 + i].SetCompoundDrawablesWithIntrinsicBounds(null, null, Resources.GetDrawable(Resource.Drawable.ic_key_space), null);
                            buttonKeys[j * 4 + i].Text = "";
                        }
                        else
                            buttonKeys[j * 4 + i].Text = ((char)keys[j * 4 + i]).ToString();

                        if (StyleManager.ButtonStyle > 0)
                        {
                            buttonKeys[j * 4 + i].SetBackgroundResource(StyleManager.ButtonStyle);
                            buttonKeys[j * 4 + i].SetPadding(8, 8, 8, 8);
                        }
                        else
                            buttonKeys[j * 4 + i].SetBackgroundResource(Android.Resource.Drawable.BtnDefault);

                        viewRow.AddView(buttonKeys[j * 4 + i]);
                    }

                    // Indexes 3 and 12 are the icon-only clear and space keys; they take the
                    // measured width of button 0.
                    if (viewRow == lytKeyboard_Row1)
                    {
                        int btnWidth = buttonKeys[0].MeasuredWidth;
                        buttonKeys[3].SetWidth(btnWidth);
                    }
                    if (viewRow == lytKeyboard_Row4)
                    {
                        int btnWidth = buttonKeys[0].MeasuredWidth;
                        buttonKeys[12].SetWidth(btnWidth);
                    }
                }
            }
        }

        private void btnKey_Click(object sender, EventArgs e)
        {
            var button = (Button)sender;
            int key = (int)button.Tag;
            // The clear key sends a Del key event, so it deletes as a backspace would at the
            // caret.
            if (key == KEY_CLEAR)
                m_KeyEditInput.DispatchKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.Del));
            else
            {
                int nSel = m_KeyEditInput.SelectionStart;
                // With the caret inside the text, the char is inserted there and the caret is put
                // just after the new char, so further keys follow it in order.
                if (m_KeyEditInput.SelectionStart > 0 && m_KeyEditInput.SelectionStart < m_KeyEditInput.Text.Length)
                {
                    m_KeyEditInput.Text = m_KeyEditInput.Text.Insert(m_KeyEditInput.SelectionStart, ((char)key).ToString());
                    m_KeyEditInput.SetSelection(nSel + 1);
                }
                else
                {
                    // A selection that starts at 0 (such as the select-all from OnCreate) is
                    // replaced by the new char. For example, "123" fully selected becomes just the
                    // pressed char. A bare caret at 0 with no selection falls through and the char
                    // is appended at the end.
                    if (nSel == 0 && m_KeyEditInput.SelectionEnd > 0)
                        m_KeyEditInput.Text = "";
                    m_KeyEditInput.Append(((char)key).ToString());
                }
            }
        }

        /// <summary>
        /// In alpha or numeric mode the system keyboard is used and the custom grid is shrunk to 1
        /// pixel high. In custom_numeric mode the system keyboard is hidden and the grid takes its
        /// content height.
        /// </summary>
        private void SetKeyboradMode()
        {
            LinearLayout.LayoutParams linWeight;
            if (m_KeyMode == KeyboardMode.alpha || m_KeyMode == KeyboardMode.numeric)
            {
                ShowDefaultKeyboard();

                linWeight = (LinearLayout.LayoutParams)lytKeyboard.LayoutParameters;
                linWeight.Height = 1;
                lytKeyboard.LayoutParameters = linWeight;

                m_KeyEditInput.RequestFocus();
            }
            else
            {
                HideDefaultKeyboard();

                linWeight = (LinearLayout.LayoutParams)lytKeyboard.LayoutParameters;
                linWeight.Height = LinearLayout.LayoutParams.WrapContent;
                lytKeyboard.LayoutParameters = linWeight;
            }
        }

        private void ShowDefaultKeyboard()
        {
            InputMethodManager imm = (InputMethodManager)GetSystemService(Android.Content.Context.InputMethodService);
            // ToggleSoftInputFromWindow toggles, so it would hide a keyboard that is already
            // showing. AdjustResize makes the window shrink to fit the keyboard.
            imm.ToggleSoftInputFromWindow(m_KeyEditInput.WindowToken, 0, HideSoftInputFlags.ImplicitOnly);
            Window.SetSoftInputMode(SoftInput.AdjustResize);
        }

        private void HideDefaultKeyboard()
        {
            InputMethodManager imm = (InputMethodManager)GetSystemService(Android.Content.Context.InputMethodService);
            imm.HideSoftInputFromWindow(m_KeyEditInput.WindowToken, HideSoftInputFlags.None);
        }

        // methods
        public static void SetDlgKeyboard(string prompt, Android.Widget.EditText edit, string[] codes)
        {
            m_Prompt = prompt;
            m_EditOwner = edit;
            m_codes = codes;
        }

        private void m_KeyEditInput_AfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            // Any open popup is closed before re-filtering. Matching is a case-sensitive substring
            // test, for example, text "B1" matches "AB12" and "B1". At most 30 matches are listed,
            // and item ids equal their index in result.
            popupCode.Dismiss();
            if (m_KeyEditInput.Text.Length > 0)
            {
                result = Array.FindAll(m_codes, s => s.Contains(m_KeyEditInput.Text));
                if (result.Length > 0)
                {
                    popupCode.Clear();
                    int max = Math.Min(result.Length, 30);
                    for (int i = 0; i < max; i++)
                        popupCode.AddPopupItem(new PopupItem(i, result[i]));
                    popupCode.Show(m_KeyEditInput);
                }
            }
            else
                result = new string[0];
        }

        /// <summary>
        /// Tapping or focusing the edit can bring up the system keyboard, so it is hidden again
        /// while the custom grid is in use.
        /// </summary>
        private void m_KeyEditInput_Click(object sender, EventArgs e)
        {
            if (m_KeyMode == KeyboardMode.custom_numeric)
                HideDefaultKeyboard();
        }

        private void m_KeyEditInput_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (m_KeyMode == KeyboardMode.custom_numeric)
                HideDefaultKeyboard();
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            return true;
        }

        #region View.IOnLongClickListener

        public bool OnLongClick(View v)
        {
            // Only IconButtons carrying the clear key code consume the long click.
            if (v.GetType() == typeof(IconButton))
            {
                if ((int)v.Tag == KEY_CLEAR)
                {
                    m_KeyEditInput.Text = "";
                    return true;
                }
                else
                    return false;
            }
            else
                return false;
        }

        #endregion

        #region PopupWindows.IActionItemClickListener

        public void OnPopUpMenuItemClick(PopupWindows source, int pos, int actionId)
        {
            if (result.Length > 0)
            {
                // The handler is detached while the chosen code is written, so setting the text
                // does not re-filter and reopen the popup.
                m_KeyEditInput.AfterTextChanged -= m_KeyEditInput_AfterTextChanged;
                m_KeyEditInput.Text = result[pos];
                m_KeyEditInput.SetSelection(m_KeyEditInput.Text.Length);
                m_KeyEditInput.AfterTextChanged += m_KeyEditInput_AfterTextChanged;
            }
        }

        public void OnPopupDismiss()
        {

        }

        #endregion



        /// <summary>
        /// Copies the owner's input filters onto the inner edit when there are any; any exception
        /// is swallowed and the edit stays unfiltered.
        /// </summary>
        private void SetInputFilter()
        {
            try
            {
                IInputFilter[] filters = ((TextEdit)m_EditOwner).GetFilters();
                if (filters != null && filters.Length > 0)
                    m_KeyEditInput.SetFilters(filters);
            }
            catch { }
        }

        /// <summary>
        /// The text is written to the owner before Finish, and AfterShowKeyboard is called last.
        /// </summary>
        private void CloseOK()
        {
            m_KeyEditInput.ClearFocus();
            if (m_KeyEditInput.UpperCase)
                ((TextEdit)m_EditOwner).Text = m_KeyEditInput.Text.ToUpper();
            else
                ((TextEdit)m_EditOwner).Text = m_KeyEditInput.Text;

            SetResult(Result.Ok);
            Finish();
            if (m_EditOwner != null) ((TextEdit)m_EditOwner).AfterShowKeyboard();
        }

        // enums
        private enum KeyboardMode { alpha = 0, numeric = 1, custom_numeric = 2 }

        // data
        private TextEdit m_KeyEditInput;

        private LinearLayout lytKeyboard;
        private LinearLayout lytKeyboard_Row1;
        private LinearLayout lytKeyboard_Row2;
        private LinearLayout lytKeyboard_Row3;
        private LinearLayout lytKeyboard_Row4;

        private IconButton[] buttonKeys;
        private static string[] m_codes;

        /// <summary>
        /// Positions of the bottom bar buttons, in the order they are added in OnCreate.
        /// </summary>
        private const short BTN_BACK = 0;
        private const short BTN_KEYPAD = 1;
        private const short BTN_UNDO = 2;
        private const short BTN_OK = 3;

        /// <summary>
        /// Tag values for the clear, space and comma keys in the custom grid.
        /// </summary>
        private const short KEY_CLEAR = 35;
        private const short KEY_SPACE = 32;
        private const short KEY_COMMA = 44;

        /// <summary>
        /// Starts at alpha, the enum's zero value.
        /// </summary>
        private KeyboardMode m_KeyMode;

        private PopupMenu popupCode;

        // static
        private static Android.Widget.EditText m_EditOwner = null;
        private static string m_Prompt = "";
        public static bool Active = false;
    }
}
