/*
 * Runs a full-screen input dialog that edits the value of another edit box on the form. A caller
 * passes the prompt and the owner edit to SetDlgKeyboard, which stores them in static fields;
 * OnCreate and OnPostCreate read those fields when the activity starts. CreateEditInput builds a
 * new edit of the matching class, copies the owner's limits, units, filters and text into it, and
 * sets up a bottom bar with Back, keypad-toggle, Undo and OK buttons. CloseOK writes the result
 * back to the owner as text or as Value, depending on type, while Back discards it. Both paths
 * hide the soft keyboard and finish the activity.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using MIRITIA.Core;
using MIRITIA.Topo.TPS;
using MIRITIAComponents;
using OnBarListener = MIRITIA.Components.UI.ToolBar.IOnBarListener;
using OnBackButtonListener = MIRITIA.Components.UI.TextEdit.IOnBackButtonListener;
using Debug = System.Diagnostics.Debug;


namespace MIRITIA.Components.UI
{
    [Activity(Label = "")]
    public class BaseDlgKeyboardActivity : BaseActivity, OnBarListener, OnBackButtonListener, TextView.IOnEditorActionListener
    {
        /// <summary>
        /// The edit whose value this dialog edits. It is static so it carries over from
        /// SetDlgKeyboard into the new activity, and every Undo and write-back reads it. Nothing
        /// here clears it, so it keeps pointing to the last owner passed in.
        /// </summary>
        private static  EditText m_EditOwner = null;
        /// <summary>
        /// Title for the app bar, set by SetDlgKeyboard before the activity starts. It stays empty
        /// until a first call.
        /// </summary>
        private static string    m_Prompt = "";

        /// <summary>
        /// True from OnCreate until OnDestroy. It is public and static, so code without an instance
        /// can tell whether a dialog is alive.
        /// </summary>
        public static bool Active = false;


        /// <summary>
        /// Runs before OnPostCreate, so the layout, title and app bar visibility are in place when
        /// CreateEditInput checks AppBar.Visibility to decide whether to show its own title label.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Active = true;

            SetContentView(Resource.Layout.dlgKeyboard);

            // Reads whatever SetDlgKeyboard stored last. With no earlier call the title is empty.
            AppBar.Title = m_Prompt;

            AppBar.SetAppIconVisibility(false);
            // On an Allegro controller in landscape the app bar is removed from the layout, and
            // CreateEditInput then shows the prompt in lbTitleInput instead.
            if ((MIRITIA.CoreAndroid.Device.ControllerModel == MIRITIA.CoreAndroid.ControllerModel.Allegro) && (MIRITIA.CoreAndroid.Device.IsLandscape(this) == true))
            {
                AppBar.Visibility = ViewStates.Gone;
            }

            LockOrientation();
        }


        protected override void OnResume()
        {
            base.OnResume();

            // AdjustResize shrinks the window above the soft keyboard instead of letting the
            // keyboard cover it, so the edit panel and bottom bar stay visible. It is applied
            // again on every resume.
            Window.SetSoftInputMode(SoftInput.AdjustResize);
        }


        // Handlers for the buttons
        private const short BTN_BACK = 0;
        /// <summary>
        /// These values are BottomBar positions and match the order in which CreateEditInput adds
        /// buttons: Back, keypad toggle, Undo, OK. Each owner branch adds a keypad button at
        /// position 1, even a hidden one, so Undo and OK stay at 2 and 3.
        /// </summary>
        private const short BTN_KEYPAD = 1;
        private const short BTN_UNDO = 2;
        private const short BTN_OK = 3;


        /// <summary>
        /// The edit shown in this dialog. Its class mirrors the owner's, and it stays null when the
        /// owner type has no match in CreateEditInput.
        /// </summary>
        private EditText m_KeyEditInput;
       
        // Handle the Bar's buttons
        public void OnBarItemClicked(ToolBar sender, int position)
        {
            // Only clicks from the bottom bar are handled; other bars are ignored.
            if (sender == BottomBar)
            {
                switch (position)
                {
                    case BTN_BACK: // Back
                        // Cancels without touching the owner's text: it hides the keyboard,
                        // reports Canceled, finishes, then lets the owner run AfterShowKeyboard.
                        // OnBackButton does the same.
                        HideKeyboard();

                        // Set the Result 
                        SetResult(Result.Canceled);
                        // Finish only schedules the close, so the code after it still runs in this
                        // call.
                        Finish();

                        // Mostrar el teclado por si estuviera apagado 
                        if (m_EditOwner != null)
                            ((TextEdit)m_EditOwner).AfterShowKeyboard();
                        break;

                    case BTN_KEYPAD: // Cambiar Teclado alfanumerico / numerico
                        // The icon always shows the mode you would switch to: in text mode the
                        // button shows ic_keynum. Assigning InputType replaces all earlier flags,
                        // including any multiline flag set during creation.
                        m_bKeyAlpha = !m_bKeyAlpha;
                        if(m_bKeyAlpha == true) { 
                            BottomBar.SetIconButton(BTN_KEYPAD, Resource.Drawable.ic_keynum);
                            m_KeyEditInput.InputType = InputTypes.ClassText | InputTypes.TextFlagCapSentences;
                        }
                        else {
                            BottomBar.SetIconButton(BTN_KEYPAD, Resource.Drawable.ic_keyalpha);
                            m_KeyEditInput.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagSigned | InputTypes.NumberFlagDecimal;
                        }
                        break;

                    case BTN_UNDO: // Deshacer cambios en el edit
                        // Discards typed changes by reloading the owner's current text. The owner
                        // is written only on OK, so it still holds the value the dialog opened
                        // with.
                        m_KeyEditInput.Text = "";
                        m_KeyEditInput.Append(m_EditOwner.Text);
                        break;

                    case BTN_OK: // OK
                        // Same close path as the editor's Done or Enter action in OnEditorAction.
                        CloseOK();
                        break;
                }
            }
        }



        // Button back pressed
        public bool OnBackButton()
        {
            // Reached through the back-button listener that CreateEditInput registers on the key
            // edit. It returns true after cancelling and closing.
            HideKeyboard();

            // Set the Result 
            SetResult(Result.Canceled);
            Finish();

            // Mostrar el teclado por si estuviera apagado 
            if (m_EditOwner != null)
                ((TextEdit)m_EditOwner).AfterShowKeyboard();

            return true;
        }

        // Action Down pressed
        public bool OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e)
        {
            // Actions for the different keyboards
            if ((actionId == ImeAction.Done) ||  // Motorola
                (e != null && e.KeyCode == Keycode.Enter) ||  // HTC (66) & Trimble Nomad II  (23) & Trimble TDC600 (23)                    
                (e != null && (int)e.KeyCode == 160))         // Trimble TDC100/TSC300 (160=Power), TSC2 (160=Right) Uber NumberPad (160=App)                
            {
                // Closes exactly like the OK button. Soft-keyboard actions arrive with a null
                // KeyEvent, which is why the key checks test e first.
                CloseOK();
                return true;
            }

            // Any other action or key is left to the default editor handling.
            return false;
        }

        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            // CreateEditInput runs here, after OnCreate has set the layout and decided app bar
            // visibility, both of which it depends on.
            CreateEditInput();
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Only the flag is reset. The static owner and prompt stay set until the next
            // SetDlgKeyboard call.
            Active = false;
        }



        #region Métodos Trimble

        // Called by the EditBox who requires the input values editing
        public static void SetDlgKeyboard(string prompt, EditText edit)
        {
            // Must be called before the activity starts, because the next instance picks up these
            // values. Calling it while a dialog is open changes the owner that instance uses for
            // Undo and OK.
            m_Prompt = prompt;
            m_EditOwner = edit;
        }


        /// <summary>
        /// True for the text keyboard, false for the numeric one. CreateEditInput sets it from the
        /// owner and BTN_KEYPAD flips it.
        /// </summary>
        private bool m_bKeyAlpha = true; // Modo alfanumérico / numérico


        // Create the form based on m_Values
        private void CreateEditInput()
        {
            // Back is always added first, at position 0.
            BottomBar.AddButton(BottomBarButton.Back, 1); // BTN_BACK

            // Config the buttons depending on the edit box owner
            if (m_EditOwner.GetType() == typeof(TextEdit) ||
                m_EditOwner.GetType() == typeof(EditText) ||
                m_EditOwner.GetType() == typeof(TextEditButton) ||
                m_EditOwner.GetType() == typeof(MemoEdit) ||
                m_EditOwner.GetType() == typeof(PasswordEdit) ||
                m_EditOwner.GetType() == typeof(PFTextEdit) ||
                m_EditOwner.GetType() == typeof(EmailEdit))     // Only alphanumerical edits
            {
                // The checks compare exact types, so subclasses of the listed classes fall through
                // to the else branch. A numeric owner starts in numeric mode and shows ic_keyalpha
                // as the way back to text.
                m_bKeyAlpha = !((TextEdit)m_EditOwner).NumericInput;

                // BTN_KEYPAD
                if (((TextEdit)m_EditOwner).NumericInput)
                {                
                    BottomBar.AddButtonWithImage(Resource.Drawable.ic_keyalpha, "", ViewStates.Visible, 1); // keyalpha 
                }
                else
                {
                    BottomBar.AddButtonWithImage(Resource.Drawable.ic_keynum, "", ViewStates.Visible, 1); // keynum 
                }

                BottomBar.AddButton(BottomBarButton.Undo, 1); // BTN_UNDO
                BottomBar.AddButton(BottomBarButton.OK_Circle, 2); // BTN_OK
            }
            else
            {
                // This check uses is, so subclasses of DistanceEdit qualify too. Owners with
                // degree or gon units open in numeric mode with the toggle shown.
                if (m_EditOwner is DistanceEdit &&
                    (((DistanceEdit)m_EditOwner).DistanceType == DistanceUnits.Degree || ((DistanceEdit)m_EditOwner).DistanceType == DistanceUnits.Gon))
                {
                    m_bKeyAlpha = false;
                    BottomBar.AddButtonWithImage(Resource.Drawable.ic_keyalpha, "", ViewStates.Visible, 1); // keyalpha 
                }
                else if (m_EditOwner is SlopeEdit || m_EditOwner is UpDownSlopeEdit|| m_EditOwner is AzimuthEdit)
                {
                    // Slope, up-down slope and azimuth owners also start numeric, with the text
                    // toggle available.
                    m_bKeyAlpha = false;
                    BottomBar.AddButtonWithImage(Resource.Drawable.ic_keyalpha, "", ViewStates.Visible, 1); // keyalpha 
                }
                else
                {
                    // Every other owner keeps text mode. The toggle is still added, but Gone, so
                    // the Undo and OK positions do not shift.
                    BottomBar.AddButtonWithImage(Resource.Drawable.ic_keynum, "", ViewStates.Gone, 1); // keynum 
                }

                BottomBar.AddButton(BottomBarButton.Undo, 1); // BTN_UNDO                
                BottomBar.AddButton(BottomBarButton.OK, 1); // BTN_OK
            }

            // Registered once all buttons exist, so the click positions map onto the BTN_ values.
            BottomBar.RegisterBarListener(this);

            if (m_EditOwner != null)
            {
                // panelEdit receives the key edit and the units button; the up and down buttons
                // come from the layout.
                LinearLayout editPanel = FindViewById<LinearLayout>(Resource.Id.panelEdit);
                ImageButton btnUpButton = FindViewById<ImageButton>(Resource.Id.btnUp);
                ImageButton btnDownButton = FindViewById<ImageButton>(Resource.Id.btnDown);

                // Muestro el titulo de la edit box si el appbar esta oculto
                if (AppBar.Visibility == ViewStates.Gone)
                {
                    TextView lbTitle = FindViewById<TextView>(Resource.Id.lbTitleInput);
                    lbTitle.Visibility = ViewStates.Visible;
                    // Copies AppBar.Title, which holds m_Prompt, so the prompt stays visible while
                    // the app bar is hidden.
                    lbTitle.Text = AppBar.Title;
                    lbTitle.SetTextAppearance(this, StyleManager.BoldFont);
                }


                // A zero width plus a weight lets LinearLayout share out spare width by weight.
                // Here the units button gets weight 1 against the key edit's 3.
                LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent);
                layoutParams.Weight = 1f;
                layoutParams.SetMargins(12, 0, 0, 0);
                // Created for every owner. Set_btnDistanceUnits decides at the end whether it is
                // visible.
                btnDistanceUnits = new IconButton(this, null, Resource.Attribute.bottombar_ButtonStyle);
                btnDistanceUnits.SetBackgroundColor(Resources.GetColor(Resource.Color.back_color_darkgray));
                btnDistanceUnits.SetPadding(4, 4, 4, 4);
                btnDistanceUnits.Gravity = GravityFlags.Center;
                btnDistanceUnits.LayoutParameters = layoutParams;
                btnDistanceUnits.Click += new EventHandler(btnDistanceUnits_Click);
                editPanel.AddView(btnDistanceUnits);

                // The handlers are always attached; visibility alone decides whether the user can
                // reach them.
                btnUpButton.Click += new EventHandler(ButtonUpClick);
                btnDownButton.Click += new EventHandler(ButtonDownClick);

                // Each owner class, including its Button and UpDown variants, maps to one plain
                // key edit class. Later checks against base classes such as DistanceEdit therefore
                // cover every variant. An unmatched owner leaves m_KeyEditInput null, and no edit
                // is added.
                if (m_EditOwner.GetType() == typeof(TextEdit) ||
                    m_EditOwner.GetType() == typeof(EditText) ||
                    m_EditOwner.GetType() == typeof(TextEditButton))
                {
                    m_KeyEditInput = new TextEdit(this);
                }
                else if (m_EditOwner.GetType() == typeof(MemoEdit))
                {
                    m_KeyEditInput = new MemoEdit(this);
                }
                else if(m_EditOwner.GetType() == typeof(IntegerEdit) ||
                        m_EditOwner.GetType() == typeof(UpDownIntegerEdit) ||
                        m_EditOwner.GetType() == typeof(IntegerEditButton)) 
                {
                    m_KeyEditInput = new IntegerEdit(this);
                }
                else if (m_EditOwner.GetType() == typeof(DoubleEdit)   ||
                         m_EditOwner.GetType() == typeof(UpDownDoubleEdit) ||
                         m_EditOwner.GetType() == typeof(DoubleEditButton))
                {
                    m_KeyEditInput = new DoubleEdit(this);
                }
                else if (m_EditOwner.GetType() == typeof(DistanceEdit))
                {
                    m_KeyEditInput = new DistanceEdit(this);
                }
                else if (m_EditOwner.GetType() == typeof(AreaEdit))
                {
                    m_KeyEditInput = new AreaEdit(this);
                }
                else if (m_EditOwner.GetType() == typeof(AzimuthEdit))
                {
                    m_KeyEditInput = new AzimuthEdit(this);
                }
                else if (m_EditOwner.GetType() == typeof(AngleEdit))
                {
                    m_KeyEditInput = new AngleEdit(this);
                }
                else if (m_EditOwner.GetType() == typeof(LatLongEdit))
                {
                    m_KeyEditInput = new LatLongEdit(this);
                }
                else if (m_EditOwner.GetType() == typeof(PhoneEdit))
                {
                    m_KeyEditInput = new PhoneEdit(this);
                }
                else if (m_EditOwner.GetType() == typeof(PFTextEdit))
                {
                    m_KeyEditInput = new PFTextEdit(this);
                }
                else if (m_EditOwner.GetType() == typeof(AzimuthEditButton))
                {
                    m_KeyEditInput = new AzimuthEdit(this);
                }
                else if (m_EditOwner.GetType() == typeof(DistanceEditButton))
                {
                    m_KeyEditInput = new DistanceEdit(this);
                }
                else if (m_EditOwner.GetType() == typeof(UpDownAzimuthEdit))
                {
                    m_KeyEditInput = new AzimuthEdit(this);
                }
                else if (m_EditOwner.GetType() == typeof(UpDownDistanceEdit))
                {
                    m_KeyEditInput = new DistanceEdit(this);
                }
                else if (m_EditOwner.GetType() == typeof(PasswordEdit))
                {
                    m_KeyEditInput = new PasswordEdit(this);
                }
                else if (m_EditOwner.GetType() == typeof(EmailEdit))
                {
                    m_KeyEditInput = new EmailEdit(this);
                }
                else if (m_EditOwner.GetType() == typeof(SlopeEdit) || m_EditOwner.GetType() == typeof(UpDownSlopeEdit))
                {
                    m_KeyEditInput = new SlopeEdit(this);
                    ((SlopeEdit)m_KeyEditInput).NumericInput = true; // Para que no acepte signos de ® [ ]
                    m_KeyEditInput.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagSigned | InputTypes.NumberFlagDecimal;
                }
                else if (m_EditOwner.GetType() == typeof(StationEdit) || m_EditOwner.GetType() == typeof(UpDownStationEdit))
                {
                    // Station owners get a plain TextEdit. CloseOK parses its text into a station
                    // value instead of copying the text back.
                    m_KeyEditInput = new TextEdit(this);
                }

                if (m_KeyEditInput != null)
                {
                    // Numeric owners show the stepper buttons and pass their range and check flags
                    // on, so the key edit enforces the same limits while typing and stepping.
                    if (m_EditOwner.GetType() == typeof(IntegerEdit) ||
                        m_EditOwner.GetType() == typeof(DoubleEdit) ||
                        m_EditOwner.GetType() == typeof(UpDownIntegerEdit) ||
                        m_EditOwner.GetType() == typeof(UpDownDoubleEdit) ||
                        m_EditOwner.GetType() == typeof(DistanceEdit) ||
                        m_EditOwner.GetType() == typeof(DistanceEditButton) ||
                        m_EditOwner.GetType() == typeof(AreaEdit) ||
                        m_EditOwner.GetType() == typeof(UpDownDistanceEdit) ||
                        m_EditOwner.GetType() == typeof(IntegerEditButton) ||
                        m_EditOwner.GetType() == typeof(DoubleEditButton))
                    {
                        btnUpButton.Visibility = ViewStates.Visible;
                        btnDownButton.Visibility = ViewStates.Visible;

                        if (m_EditOwner.GetType() == typeof(IntegerEdit) ||
                            m_EditOwner.GetType() == typeof(UpDownIntegerEdit) ||
                            m_EditOwner.GetType() == typeof(IntegerEditButton))
                        {
                            ((IntegerEdit)m_KeyEditInput).MinValue = ((IntegerEdit)m_EditOwner).MinValue;
                            ((IntegerEdit)m_KeyEditInput).MaxValue = ((IntegerEdit)m_EditOwner).MaxValue;
                            ((IntegerEdit)m_KeyEditInput).CheckMinValue = ((IntegerEdit)m_EditOwner).CheckMinValue;
                            ((IntegerEdit)m_KeyEditInput).CheckMaxValue = ((IntegerEdit)m_EditOwner).CheckMaxValue;
                        }
                        else
                        {
                            ((DoubleEdit)m_KeyEditInput).MinValue = ((DoubleEdit)m_EditOwner).MinValue;
                            ((DoubleEdit)m_KeyEditInput).MaxValue = ((DoubleEdit)m_EditOwner).MaxValue;
                            ((DoubleEdit)m_KeyEditInput).CheckMinValue = ((DoubleEdit)m_EditOwner).CheckMinValue;
                            ((DoubleEdit)m_KeyEditInput).CheckMaxValue = ((DoubleEdit)m_EditOwner).CheckMaxValue;
                            ((DoubleEdit)m_KeyEditInput).DecDigits = ((DoubleEdit)m_EditOwner).DecDigits;

                            // Distance variants also copy their unit, which Set_btnDistanceUnits
                            // and the stepper conversion both read, together with Delta and the
                            // blank-field permission.
                            if (m_EditOwner.GetType() == typeof(DistanceEdit) ||
                                m_EditOwner.GetType() == typeof(DistanceEditButton) ||
                                m_EditOwner.GetType() == typeof(UpDownDistanceEdit))
                            {
                                ((DistanceEdit)m_KeyEditInput).DistanceType = ((DistanceEdit)m_EditOwner).DistanceType;
                                ((DistanceEdit)m_KeyEditInput).Delta = ((DistanceEdit)m_EditOwner).Delta;
                                ((DistanceEdit)m_KeyEditInput).AcceptBlankField = ((DistanceEdit)m_EditOwner).AcceptBlankField;
                            }
                            else if(m_EditOwner.GetType() == typeof(AreaEdit))
                            {
                                ((AreaEdit)m_KeyEditInput).AcceptBlankField = ((AreaEdit)m_EditOwner).AcceptBlankField;
                            }
                        }
                    }
                    else if ( m_EditOwner.GetType() == typeof(AzimuthEdit) || m_EditOwner.GetType() == typeof(AzimuthEditButton) || m_EditOwner.GetType() == typeof(UpDownAzimuthEdit))
                    {
                        ((AzimuthEdit)m_KeyEditInput).AngleDirection = ((AzimuthEdit)m_EditOwner).AngleDirection;
                        ((AzimuthEdit)m_KeyEditInput).AngleType = ((AzimuthEdit)m_EditOwner).AngleType;
                        ((AzimuthEdit)m_KeyEditInput).DecDigits = ((AzimuthEdit)m_EditOwner).DecDigits;
                        ((AzimuthEdit)m_KeyEditInput).AzimuthMode = ((AzimuthEdit)m_EditOwner).AzimuthMode;
                    }
                    else if (m_EditOwner.GetType() == typeof(AngleEdit))
                    {
                        ((AngleEdit)m_KeyEditInput).AngleDirection = ((AngleEdit)m_EditOwner).AngleDirection;
                        ((AngleEdit)m_KeyEditInput).AngleType = ((AngleEdit)m_EditOwner).AngleType;
                        ((AngleEdit)m_KeyEditInput).DecDigits = ((AngleEdit)m_EditOwner).DecDigits;
                    }
                    else if (m_EditOwner.GetType() == typeof(SlopeEdit) || m_EditOwner.GetType() == typeof(UpDownSlopeEdit))
                    {
                        // Slope edits get steppers plus the owner's slope type, format, range and
                        // check flags.
                        btnUpButton.Visibility = ViewStates.Visible;
                        btnDownButton.Visibility = ViewStates.Visible;

                        ((SlopeEdit)m_KeyEditInput).SlopeType = ((SlopeEdit)m_EditOwner).SlopeType;
                        ((SlopeEdit)m_KeyEditInput).AngleType = ((SlopeEdit)m_EditOwner).AngleType;
                        ((SlopeEdit)m_KeyEditInput).DecDigits = ((SlopeEdit)m_EditOwner).DecDigits;
                        ((SlopeEdit)m_KeyEditInput).MinValue = ((SlopeEdit)m_EditOwner).MinValue; 
                        ((SlopeEdit)m_KeyEditInput).MaxValue = ((SlopeEdit)m_EditOwner).MaxValue;
                        ((SlopeEdit)m_KeyEditInput).CheckMinValue = ((SlopeEdit)m_EditOwner).CheckMinValue; 
                        ((SlopeEdit)m_KeyEditInput).CheckMaxValue = ((SlopeEdit)m_EditOwner).CheckMaxValue;
                    }
                    else if ((m_EditOwner.GetType() == typeof(StationEdit)) || (m_EditOwner.GetType() == typeof(UpDownStationEdit)))
                    {
                        // Nada que Inicializar de momento el StationEdit
                    }
                    else if (m_EditOwner.GetType() == typeof(LatLongEdit))
                    {
                        ((LatLongEdit)m_KeyEditInput).AngleType = ((LatLongEdit)m_EditOwner).AngleType;
                        ((LatLongEdit)m_KeyEditInput).DecDigits = ((LatLongEdit)m_EditOwner).DecDigits;
                        ((LatLongEdit)m_KeyEditInput).LatitudeInput = ((LatLongEdit)m_EditOwner).LatitudeInput;
                    }
                    else
                    {
                        // Owners not covered above, such as text, phone, email or password, hide
                        // the steppers. Azimuth, angle, lat-long and station owners leave them as
                        // the layout defines.
                        btnUpButton.Visibility = ViewStates.Gone;
                        btnDownButton.Visibility = ViewStates.Gone;
                    }

                    ((TextEdit)m_KeyEditInput).ShowDlgKeyboard = false;

                    ((TextEdit)m_KeyEditInput).RegisterBackButtonListener(this);
                    // Done or Enter reaches OnEditorAction and back reaches OnBackButton, so both
                    // close through this dialog's paths.
                    m_KeyEditInput.SetOnEditorActionListener(this);

                    LinearLayout.LayoutParams layoutEdit = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent);
                    layoutEdit.Weight = 3f;
                    // Weight 3 against the units button's 1 gives the edit three times its share
                    // of the spare width.
                    m_KeyEditInput.LayoutParameters = layoutEdit;

                    m_KeyEditInput.Tag = "tag"; // Indica que es el del teclado

                    // Filters are installed before Text is assigned below, so TextView applies
                    // them to the copied owner text as well.
                    SetInputFilter();

                    if (((TextEdit)m_EditOwner).UpperCase)
                    {
                        ((TextEdit)m_KeyEditInput).SetUpperCaseEdit();
                    }


                    // Si la máscara del edit de salida lo permite se pone a multiline
                    if ((m_KeyEditInput.InputType & InputTypes.TextFlagMultiLine) == InputTypes.TextFlagMultiLine)
                    {
                        // Multiline is enabled only when the current input type carries the
                        // multiline flag.
                        m_KeyEditInput.SetSingleLine(false);
                    }
                    else
                    {
                        m_KeyEditInput.SetSingleLine(true);
                    }

                    // Si el EditOwner es numérico se pasa al EditKey también numérico
                    if (((TextEdit)m_EditOwner).NumericInput)
                    {
                        // Runs after the single-line choice and overrides any input type set
                        // earlier, for example the text class chosen for a TextEdit.
                        m_KeyEditInput.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagSigned | InputTypes.NumberFlagDecimal;
                    }

                    // Si es un password el edit pasa a modo con asteriscos
                    if (m_KeyEditInput.GetType() == typeof(PasswordEdit))
                    {
                        // Masks the characters so a password does not show in clear while it is
                        // edited.
                        m_KeyEditInput.TransformationMethod = Android.Text.Method.PasswordTransformationMethod.Instance;
                    }


                    // The text is copied after format, range and filter settings so the key edit
                    // reads it with the owner's configuration.
                    m_KeyEditInput.Text = m_EditOwner.Text;

                    // Besides the text, these two types also receive the owner's Value.
                    if (m_EditOwner.GetType() == typeof(LatLongEdit))
                    {
                        ((LatLongEdit)m_KeyEditInput).Value = ((LatLongEdit)m_EditOwner).Value;
                    }
                    else if (m_EditOwner.GetType() == typeof(AngleEdit))
                    {
                        ((AngleEdit)m_KeyEditInput).Value = ((AngleEdit)m_EditOwner).Value;
                    }

                    // Add a new key edit
                    editPanel.AddView(m_KeyEditInput, 0);

                    // Selecting everything means the first keystroke replaces the old value.
                    // PFTextEdit handles its own selection.
                    if(m_EditOwner.GetType() != typeof(PFTextEdit)) // PFTextEdit tiene su propio select all
                        m_KeyEditInput.SelectAll();

                    // Gives the new edit focus so typing goes straight into it.
                    m_KeyEditInput.RequestFocus();
                }
            }
            else
            {
                BottomBar.AddButton(BottomBarButton.Back, 1); // BTN_BACK
                BottomBar.AddButton(BottomBarButton.Undo, 1); // BTN_UNDO
                BottomBar.AddButton(BottomBarButton.OK, 1); // BTN_OK
                BottomBar.RegisterBarListener(this);
            }

            // Runs after the key edit has been created and decides whether the units button is
            // shown.
            Set_btnDistanceUnits();
        }


        /// <summary>
        /// Static, so the last unit picked with the units button carries over to later dialogs.
        /// Until a first click it holds the enum's default value.
        /// </summary>
        private static DistanceUnits m_LastDistanceUnits;
        /// <summary>
        /// Index 0 to 3 into the click handler's cycle: centimeter, international foot,
        /// international inch, yard.
        /// </summary>
        private int m_RotateUnit;
        /// <summary>
        /// Units button, visible only for distance key edits.
        /// </summary>
        private IconButton btnDistanceUnits;


        private void Set_btnDistanceUnits()
        {
            // An exact DistanceEdit check is enough, because every distance owner variant maps to
            // this class.
            if (m_KeyEditInput.GetType() == typeof(DistanceEdit))
            {
                btnDistanceUnits.Visibility = ViewStates.Visible;
                btnDistanceUnits.Text = StringConverter.DistanceUnitToString(((DistanceEdit)m_KeyEditInput).DistanceType);

                // The index comes from the enum's integer value of the last chosen unit. If the
                // edit already uses that unit, the next click moves one past it; otherwise the
                // next click re-applies it. Values above 3 are wrapped in the click handler.
                if ( ((DistanceEdit)m_KeyEditInput).DistanceType == m_LastDistanceUnits)
                {
                    m_RotateUnit = (int)m_LastDistanceUnits + 1;
                }
                else
                {
                    m_RotateUnit = (int)m_LastDistanceUnits;
                }
               
            }
            else
            {
                btnDistanceUnits.Visibility = ViewStates.Gone;
            }
        }


        // Rotar unidades de distancia `cm, feet, inc, m, yard
        private void btnDistanceUnits_Click(object sender, System.EventArgs e)
        {
            string sUnits = "";

            // Guards against an index from Set_btnDistanceUnits that is beyond the four cases.
            if (m_RotateUnit > 3)
            {
                m_RotateUnit = 0;
            }

            // Example: with index 1 a click applies International_Feet, stores it as the last unit
            // and leaves the index at 2, so the next click gives inches.
            switch (m_RotateUnit)
            {
                case 0:
                    sUnits = StringConverter.DistanceUnitToString(DistanceUnits.Centimeter);
                    m_LastDistanceUnits = DistanceUnits.Centimeter;
                    break;
                case 1:
                    sUnits = StringConverter.DistanceUnitToString(DistanceUnits.International_Feet);
                    m_LastDistanceUnits = DistanceUnits.International_Feet;
                    break;
                case 2:
                    sUnits = StringConverter.DistanceUnitToString(DistanceUnits.International_Inch);
                    m_LastDistanceUnits = DistanceUnits.International_Inch;
                    break;
                case 3:
                    sUnits = StringConverter.DistanceUnitToString(DistanceUnits.Yard);
                    m_LastDistanceUnits = DistanceUnits.Yard;
                    break;
            }

            // Only the label and the text suffix change here. The edit's DistanceType property is
            // not assigned.
            btnDistanceUnits.Text = sUnits;

            // Known unit suffixes are stripped before the new one is appended, e.g. "12.5ft"
            // becomes "12.5" plus the new suffix. "cm" is removed before "m", so both go.
            sUnits = m_KeyEditInput.Text;
            sUnits = sUnits.Replace("cm", "");
            sUnits = sUnits.Replace("m", "");
            sUnits = sUnits.Replace("if", "");
            sUnits = sUnits.Replace("ft", "");
            sUnits = sUnits.Replace("in", "");
            sUnits = sUnits.Replace("yd", "");
            sUnits += StringConverter.DistanceUnitToString(m_LastDistanceUnits);
            m_KeyEditInput.Text = sUnits;
            m_KeyEditInput.SelectAll();

            // After yard (3) the index becomes 4 and wraps to 0, so the next click starts again at
            // centimeter.
            m_RotateUnit += 1;
            if (m_RotateUnit > 3)
            {
                m_RotateUnit = 0;
            }

        }




        /// <summary>
        /// Set the input filter
        /// </summary>
        private void SetInputFilter()
        {
            // Set Input filter from editor
            try
            {
                // Set input filter
                IInputFilter[] filters = m_EditOwner.GetFilters();
                // A null or empty array leaves the key edit's own filters in place. Otherwise both
                // edits share the same filter objects.
                if (filters != null && filters.Length > 0)
                {
                    // Any exception while reading or setting filters is swallowed, and the key
                    // edit stays as it was.
                    m_KeyEditInput.SetFilters(filters);
                }
            }
            catch { }
        }




        private void CloseOK()
        {
            m_KeyEditInput.ClearFocus();


            // Edit types with text
            if ((m_KeyEditInput.GetType() == typeof(TextEdit) && !(m_EditOwner is StationEdit)) ||
                m_KeyEditInput.GetType() == typeof(EditText) ||
                m_KeyEditInput.GetType() == typeof(TextEditButton) ||
                m_KeyEditInput.GetType() == typeof(PhoneEdit) ||
                m_KeyEditInput.GetType() == typeof(PFTextEdit) ||
                m_KeyEditInput.GetType() == typeof(PasswordEdit) ||
                m_KeyEditInput.GetType() == typeof(EmailEdit) ||
                m_KeyEditInput.GetType() == typeof(MemoEdit))
            {
                // Text-type key edits copy their text back, uppercased when the owner requires it.
                // A TextEdit created for a StationEdit owner is excluded here and handled by the
                // station branch at the end.
                if (((TextEdit)m_EditOwner).UpperCase)
                {
                    m_EditOwner.Text = m_KeyEditInput.Text.ToUpper();
                }
                else
                {
                    m_EditOwner.Text = m_KeyEditInput.Text;
                }
            }
            else if (m_KeyEditInput.GetType() == typeof(IntegerEdit) ||
                        m_KeyEditInput.GetType() == typeof(UpDownIntegerEdit) ||
                        m_KeyEditInput.GetType() == typeof(IntegerEditButton))
            {
                ((IntegerEdit)m_EditOwner).Value = ((IntegerEdit)m_KeyEditInput).Value;
                
            }
            else if (m_KeyEditInput.GetType() == typeof(DoubleEdit) ||
                        m_KeyEditInput.GetType() == typeof(DistanceEdit) ||
                        m_KeyEditInput.GetType() == typeof(AreaEdit) ||
                        m_KeyEditInput.GetType() == typeof(UpDownDoubleEdit) ||
                        m_KeyEditInput.GetType() == typeof(UpDownDistanceEdit) ||
                        m_KeyEditInput.GetType() == typeof(DoubleEditButton))
            {
                // Distance and area values go back through Value. Other double types copy Value
                // directly.
                if (m_KeyEditInput.GetType() == typeof(DistanceEdit) ||
                    m_KeyEditInput.GetType() == typeof(DistanceEditButton) ||
                    m_KeyEditInput.GetType() == typeof(UpDownDistanceEdit))
                {
                    // When a blank is allowed and the field was left blank, Value is still copied,
                    // then the owner's Text is cleared so it shows empty instead of a formatted
                    // number.
                    if (((DistanceEdit)m_KeyEditInput).AcceptBlankField && ((DistanceEdit)m_KeyEditInput).IsBlankField)
                    {
                        ((DoubleEdit)m_EditOwner).Value = ((DoubleEdit)m_KeyEditInput).Value;
                        ((DoubleEdit)m_EditOwner).Text = "";
                    }
                    else { ((DoubleEdit)m_EditOwner).Value = ((DoubleEdit)m_KeyEditInput).Value; }
                }
                else if (m_KeyEditInput.GetType() == typeof(AreaEdit))
                {
                    // Area edits follow the same blank-field rule as distance edits.
                    if (((AreaEdit)m_KeyEditInput).AcceptBlankField && ((AreaEdit)m_KeyEditInput).IsBlankField)
                    {
                        ((DoubleEdit)m_EditOwner).Value = ((DoubleEdit)m_KeyEditInput).Value;
                        ((DoubleEdit)m_EditOwner).Text = "";
                    }
                    else { ((DoubleEdit)m_EditOwner).Value = ((DoubleEdit)m_KeyEditInput).Value; }
                }
                else
                {
                    ((DoubleEdit)m_EditOwner).Value = ((DoubleEdit)m_KeyEditInput).Value;
                    
                }

            } 
            else if (m_KeyEditInput.GetType() == typeof(LatLongEdit)) 
            {
                ((LatLongEdit)m_EditOwner).Value = ((LatLongEdit)m_KeyEditInput).Value;
            }
            else if (m_KeyEditInput.GetType() == typeof(AngleEdit))
            {
                ((AngleEdit)m_EditOwner).Value = ((AngleEdit)m_KeyEditInput).Value;
            }
            else if (m_KeyEditInput.GetType() == typeof(AzimuthEdit) ||
                        m_KeyEditInput.GetType() == typeof(AzimuthEditButton) ||
                        m_KeyEditInput.GetType() == typeof(UpDownAzimuthEdit))
            {
                ((AzimuthEdit)m_EditOwner).Value = ((AzimuthEdit)m_KeyEditInput).Value;
            }
            else if (m_KeyEditInput.GetType() == typeof(SlopeEdit))
            {
                ((SlopeEdit)m_EditOwner).Value = ((SlopeEdit)m_KeyEditInput).Value;
            }
            // Station edits
            else if (m_EditOwner is StationEdit)
            {
                // The station text is parsed with the owner's distance and station types, and the
                // result is stored as the owner's Value.
                bool blOverflow = false;
                ((StationEdit)m_EditOwner).Value = TopoConverter.StringToStation(m_KeyEditInput.Text, ((StationEdit)m_EditOwner).DistanceType, ((StationEdit)m_EditOwner).StationType, out blOverflow);
            }


            // Same closing sequence as Back, except the result is Ok.
            HideKeyboard();

            // Set the Result OK
            SetResult(Result.Ok);
            // Finish only schedules the close, so the owner's AfterShowKeyboard below still runs
            // in this call.
            Finish();

            // Mostrar el teclado por si estuviera apagado 
            if (m_EditOwner != null)
                ((TextEdit)m_EditOwner).AfterShowKeyboard();
        }


        /// <summary>
        /// Toggles the soft input through InputMethodManager and is called on every close path. It
        /// toggles rather than hides, so the result depends on whether the keyboard is showing.
        /// </summary>
        private void HideKeyboard()
        {
            ((InputMethodManager)GetSystemService(Context.InputMethodService)).ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
        }


        /// <summary>
        /// Steps the value up by the edit's own StepIncrease, chosen by exact key edit type. Text,
        /// angle and lat-long edits are left unchanged.
        /// </summary>
        private void ButtonUpClick(object sender, System.EventArgs e)
        {
            if (m_KeyEditInput.GetType() == typeof(IntegerEdit) ||
                m_KeyEditInput.GetType() == typeof(UpDownIntegerEdit) ||
                m_KeyEditInput.GetType() == typeof(IntegerEditButton)) {
                ((IntegerEdit)m_KeyEditInput).Value += ((IntegerEdit)m_KeyEditInput).StepIncrease;
            }
            else if (m_KeyEditInput.GetType() == typeof(DistanceEdit) ||
                        m_KeyEditInput.GetType() == typeof(DistanceEditButton) ||
                        m_KeyEditInput.GetType() == typeof(UpDownDistanceEdit))
            {
                // The step is passed through DistanceToMeter with the edit's unit before it is
                // added. With StepIncrease 1 and a feet unit, Value grows by DistanceToMeter(1,
                // feet), not by 1.
                double dvalue = StringConverter.DistanceToMeter(((DoubleEdit)m_KeyEditInput).StepIncrease, ((DistanceEdit)m_KeyEditInput).DistanceType);
                ((DoubleEdit)m_KeyEditInput).Value += dvalue;
            }
            else if (m_KeyEditInput.GetType() == typeof(DoubleEdit) ||
                        m_KeyEditInput.GetType() == typeof(AreaEdit) ||
                        m_KeyEditInput.GetType() == typeof(UpDownDoubleEdit) ||
                        m_KeyEditInput.GetType() == typeof(DoubleEditButton) ||
                        m_KeyEditInput.GetType() == typeof(AzimuthEditButton) ||
                        m_KeyEditInput.GetType() == typeof(UpDownAzimuthEdit))
            {
                ((DoubleEdit)m_KeyEditInput).Value += ((DoubleEdit)m_KeyEditInput).StepIncrease;
            }
            else if (m_KeyEditInput.GetType() == typeof(SlopeEdit) ||
                        m_KeyEditInput.GetType() == typeof(UpDownSlopeEdit))
            {
                ((SlopeEdit)m_KeyEditInput).Value += ((SlopeEdit)m_KeyEditInput).StepIncrease;
            }
        }


        /// <summary>
        /// Mirror of ButtonUpClick: it subtracts the same per-type amounts.
        /// </summary>
        private void ButtonDownClick(object sender, System.EventArgs e)
        {
            if (m_KeyEditInput.GetType() == typeof(IntegerEdit) ||
                m_KeyEditInput.GetType() == typeof(UpDownIntegerEdit) ||
                m_KeyEditInput.GetType() == typeof(IntegerEditButton))
            {
                ((IntegerEdit)m_KeyEditInput).Value -= ((IntegerEdit)m_KeyEditInput).StepIncrease;
            }
            else if (m_KeyEditInput.GetType() == typeof(DistanceEdit) ||
                        m_KeyEditInput.GetType() == typeof(DistanceEditButton) ||
                        m_KeyEditInput.GetType() == typeof(UpDownDistanceEdit)) 
            {
                // The same unit conversion as the up step, so stepping up and then down returns to
                // the starting Value.
                double dvalue = StringConverter.DistanceToMeter(((DoubleEdit)m_KeyEditInput).StepIncrease, ((DistanceEdit)m_KeyEditInput).DistanceType);
                ((DoubleEdit)m_KeyEditInput).Value -= dvalue;
            }
            else if (m_KeyEditInput.GetType() == typeof(DoubleEdit) ||
                        m_KeyEditInput.GetType() == typeof(AreaEdit) ||
                        m_KeyEditInput.GetType() == typeof(UpDownDoubleEdit) ||
                        m_KeyEditInput.GetType() == typeof(DoubleEditButton) ||
                        m_KeyEditInput.GetType() == typeof(AzimuthEditButton) ||
                        m_KeyEditInput.GetType() == typeof(UpDownAzimuthEdit))
            {
                ((DoubleEdit)m_KeyEditInput).Value -= ((DoubleEdit)m_KeyEditInput).StepIncrease;
            }
            else if (m_KeyEditInput.GetType() == typeof(SlopeEdit) ||
                        m_KeyEditInput.GetType() == typeof(UpDownSlopeEdit))
            {
                ((SlopeEdit)m_KeyEditInput).Value -= ((SlopeEdit)m_KeyEditInput).StepIncrease;
            }
        }

        #endregion


    }


}
