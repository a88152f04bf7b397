/*
 * Runs a dialog-style activity that lets the user edit a distance or area value through an
 * on-screen key grid instead of the system soft keyboard. The caller first stores a prompt and the
 * owning edit control with the static SetDlgKeyboard, then starts the activity. OnCreate builds
 * the bars and the 4×5 key grid, and OnPostCreate builds a working copy of the owner's edit
 * control and fills it with the owner's text. Keys, the up/down buttons and the units button
 * change only that copy; OK writes its Value back to the owner, while Back leaves the owner as it
 * was. Each closing path finishes the activity and then calls AfterShowKeyboard on the owner. The
 * prompt, owner, last chosen unit and Active flag are static, so they are shared across instances.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using MIRITIA.Core;
using MIRITIA.CoreAndroid;
using MIRITIA.Components.UI;
using MIRITIAComponents;

namespace MIRITIA.Components.UI
{
	[Activity(Label = "")]                
	public class BaseDlgKeyboardFractionalActivity : BaseActivity, ToolBar.IOnBarListener, TextEdit.IOnBackButtonListener, TextView.IOnEditorActionListener, View.IOnLongClickListener
	{
		/// <summary>
		/// Positions of the bottom-bar buttons, matching the order OnCreate adds them;
		/// OnBarItemClicked switches on these values.
		/// </summary>
		const short BTN_BACK = 0;
		const short BTN_KEYPAD = 1;
		const short BTN_UNDO = 2;
		const short BTN_OK = 3;

		TextEdit m_KeyEditInput;
		LinearLayout lytKeyboard;

		IconButton btnDistanceUnits;
		/// <summary>
		/// Static, so the unit picked with the units button carries over to the next time the
		/// dialog opens; Set_btnDistanceUnits derives the starting rotation from it.
		/// </summary>
		static Core.DistanceUnits m_LastDistanceUnits;
		/// <summary>
		/// Switch index for the next units click: 0 Meters, 1 IntFeet, 2 Feet, 3 Inches;
		/// btnDistanceUnits_Click keeps it within 0..3.
		/// </summary>
		int m_RotateUnit;

		LinearLayout lytKeyboard_Row1;
		LinearLayout lytKeyboard_Row2;
		LinearLayout lytKeyboard_Row3;
		LinearLayout lytKeyboard_Row4;

		IconButton[] buttonKeys;

		/// <summary>
		/// Set by SetDlgKeyboard before the activity starts and never cleared, so a later start
		/// without a new call reuses this control.
		/// </summary>
		static EditText m_EditOwner = null;
		static string m_Prompt = "";

		/// <summary>
		/// Key codes for the 4×5 grid, read row by row into buttonKeys at index r*5+c. 35 marks the
		/// backspace key and -1 an empty cell with no handler; every other value is the character
		/// the key types.
		/// </summary>
		short[] keys = new short[]{				
			(short)'7', (short)'8', (short)'9', (short)'\'',	35,
			(short)'4', (short)'5', (short)'6', (short)' ', 	-1,
			(short)'1', (short)'2', (short)'3', (short)'/', 	-1,
			(short)'0', (short)'.', (short)'-', (short)'"', 	-1 };

		/// <summary>
		/// True from OnCreate until OnDestroy.
		/// </summary>
		public static bool Active = false;

		protected override void OnCreate (Android.OS.Bundle bundle)
		{
			base.OnCreate (bundle);
			Active = true;

			SetContentView (Resource.Layout.dlgFractionalKeyboard);
			this.AppBar.Title = m_Prompt;
			this.AppBar.SetAppIconVisibility (false);

			// CreateEditInput checks for this Gone state and then shows the prompt in its own
			// label instead.
			if (Device.ControllerModel == ControllerModel.NetPad && Device.IsLandscape (this)) 
			{
				//Hide title
				this.AppBar.Visibility = ViewStates.Gone;
			}
	
			lytKeyboard = FindViewById<LinearLayout> (Resource.Id.keyboard);
			lytKeyboard_Row1 = FindViewById<LinearLayout> (Resource.Id.keyboard_row1);
			lytKeyboard_Row2 = FindViewById<LinearLayout> (Resource.Id.keyboard_row2);
			lytKeyboard_Row3 = FindViewById<LinearLayout> (Resource.Id.keyboard_row3);
			lytKeyboard_Row4 = FindViewById<LinearLayout> (Resource.Id.keyboard_row4);

            // The adding order fixes the positions BTN_BACK to BTN_OK; the keypad image button is
            // added invisible but still takes position 1, so OK stays at 3.
            this.BottomBar.AddButton(BottomBarButton.Back, 1);
            this.BottomBar.AddButtonWithImage(Resource.Drawable.ic_keynum, "", Android.Views.ViewStates.Invisible, 1);
            this.BottomBar.AddButton(BottomBarButton.Undo, 1);
            this.BottomBar.AddButton(BottomBarButton.OK_Circle, 1);
            
			this.BottomBar.RegisterBarListener (this);
			// The key grid needs the row layouts found above; the edit copy is built later, in
			// OnPostCreate.
			CreateCustomKeyboard ();
			LockOrientation ();
		}

		protected override void OnResume ()
		{
			base.OnResume ();
			// Hiding the system keyboard and dropping focus keeps the IME from coming up over the
			// key grid when the activity returns.
			HideDefaultKeyboard ();
			if(m_KeyEditInput != null)
				m_KeyEditInput.ClearFocus();
		}

		protected override void OnPause ()
		{
			base.OnPause ();
			HideDefaultKeyboard ();
			if (m_KeyEditInput != null)
				m_KeyEditInput.ClearFocus();
		}

		public override void OnAttachedToWindow ()
		{
			base.OnAttachedToWindow ();
			HideDefaultKeyboard ();
			// StateHidden asks the window not to show the soft keyboard when it gains focus.
			Window.SetSoftInputMode (SoftInput.StateHidden);
		}

		public void OnBarItemClicked(ToolBar sender, int position)
		{
			if (sender == BottomBar) 
			{
				switch(position)
				{
				// Cancel: the owner's value is not written; it is only told through
				// AfterShowKeyboard, which requires the owner to be a TextEdit.
				case BTN_BACK:
					SetResult (Result.Canceled);
					this.Finish ();
					if (m_EditOwner != null)
						((TextEdit)m_EditOwner).AfterShowKeyboard();
					break;
				// Undo restores the owner's current text; appending after clearing leaves the
				// cursor at the end.
				case BTN_UNDO:
					m_KeyEditInput.Text = "";
					m_KeyEditInput.Append(m_EditOwner.Text);
					break;
				case BTN_OK:
					CloseOK();
					break;
				}
			}
		}

		/// <summary>
		/// Called by the edit copy, registered in CreateEditInput, on the back button; closes the
		/// same way as the Back bar button and returns true to mark the event handled.
		/// </summary>
		public bool OnBackButton()
		{
			SetResult (Result.Canceled);
			this.Finish ();
			if(m_EditOwner != null)
				((TextEdit)m_EditOwner).AfterShowKeyboard();
			return true;
		}

		public bool OnEditorAction (TextView v, [GeneratedEnum] Android.Views.InputMethods.ImeAction actionId, KeyEvent e)
		{
			// The Done action, Enter, or key code 160 confirms like the OK button; any other
			// action returns false so default handling goes on.
			if (actionId == Android.Views.InputMethods.ImeAction.Done || (e != null && (e.KeyCode == Keycode.Enter || ((short)e.KeyCode) == 160))) {
				CloseOK();
				return true;
			}
			return false;
		}

		protected override void OnPostCreate (Bundle savedInstanceState)
		{
			base.OnPostCreate (savedInstanceState);
			// The copy is built here, after OnCreate has set up the app bar, so CreateEditInput
			// can read its visibility and title.
			CreateEditInput ();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			HideDefaultKeyboard();
			Active = false;
		}

		/// <summary>
		/// Builds the working copy of the owner inside panelEdit: a units button, then the copy
		/// inserted at index 0 so it sits left of the button, with weights 3 to 1. Nothing is built
		/// when no owner was set, and the copy stays null for owner types other than DistanceEdit,
		/// DistanceEditButton and AreaEdit.
		/// </summary>
		void CreateEditInput()
		{
			if (m_EditOwner != null) 
			{
				LinearLayout panel = FindViewById<LinearLayout> (Resource.Id.panelEdit);
				ImageButton btnUp = FindViewById<ImageButton> (Resource.Id.btnUp);
				ImageButton btnDown = FindViewById<ImageButton> (Resource.Id.btnDown);

				if (this.AppBar.Visibility == ViewStates.Gone) 
				{
					//Show Title
					TextView lbTitleInput = FindViewById<TextView> (Resource.Id.lbTitleInput);
					lbTitleInput.Visibility = ViewStates.Visible;
					lbTitleInput.Text = this.AppBar.Title;
					lbTitleInput.SetTextAppearance (this, StyleManager.BoldFont);
				}

				LinearLayout.LayoutParams paramsBtn = new LinearLayout.LayoutParams (0, ViewGroup.LayoutParams.MatchParent);
				paramsBtn.Weight = 1f;
				paramsBtn.SetMargins (12, 0, 0, 0);
				btnDistanceUnits = new IconButton (this, null, Resource.Attribute.bottombar_ButtonStyle);
				btnDistanceUnits.SetBackgroundColor (Resources.GetColor (Resource.Color.back_color_darkgray));
				btnDistanceUnits.SetPadding(4,4,4,4);
				btnDistanceUnits.Gravity = GravityFlags.Center;
				btnDistanceUnits.LayoutParameters = paramsBtn;
				btnDistanceUnits.Click += btnDistanceUnits_Click;
				panel.AddView(btnDistanceUnits);

				btnUp.Click += ButtonUpClick;
				btnDown.Click += ButtonDownClick;

				// DistanceEditButton owners get a plain DistanceEdit copy, so later checks for
				// DistanceEdit on the copy also cover them.
				if (m_EditOwner.GetType () == typeof(DistanceEdit)) {
					m_KeyEditInput = new DistanceEdit (this);
				} else if (m_EditOwner.GetType () == typeof(AreaEdit)) {
					m_KeyEditInput = new AreaEdit (this);
				} else if (m_EditOwner.GetType () == typeof(DistanceEditButton)) { //NEX the same as distance edit
					m_KeyEditInput = new DistanceEdit (this);
				}

				if (m_KeyEditInput != null) {
					
					// Copies limits and decimal digits so the copy checks the same range as the
					// owner. These casts require the owner to derive from DoubleEdit, and distance
					// owners from DistanceEdit, or they throw InvalidCastException.
					if (m_EditOwner.GetType () == typeof(DistanceEdit) ||
						m_EditOwner.GetType () == typeof(DistanceEditButton) || //NEX needed
						m_EditOwner.GetType () == typeof(AreaEdit) ||
						m_EditOwner.GetType () == typeof(UpDownDistanceEdit)) {
						btnUp.Visibility = ViewStates.Visible;
						btnDown.Visibility = ViewStates.Visible;

						((DoubleEdit)m_KeyEditInput).MinValue = ((DoubleEdit)m_EditOwner).MinValue;
						((DoubleEdit)m_KeyEditInput).MaxValue = ((DoubleEdit)m_EditOwner).MaxValue;
						((DoubleEdit)m_KeyEditInput).CheckMinValue = ((DoubleEdit)m_EditOwner).CheckMinValue;
						((DoubleEdit)m_KeyEditInput).CheckMaxValue = ((DoubleEdit)m_EditOwner).CheckMaxValue;
						((DoubleEdit)m_KeyEditInput).DecDigits = ((DoubleEdit)m_EditOwner).DecDigits;
						if (m_EditOwner.GetType () == typeof(DistanceEdit) || m_EditOwner.GetType () == typeof(DistanceEditButton) || m_EditOwner.GetType () == typeof(UpDownDistanceEdit)) {
							((DistanceEdit)m_KeyEditInput).DistanceType = ((DistanceEdit)m_EditOwner).DistanceType;
							((DistanceEdit)m_KeyEditInput).Delta = ((DistanceEdit)m_EditOwner).Delta;
							((DistanceEdit)m_KeyEditInput).AcceptBlankField = ((DistanceEdit)m_EditOwner).AcceptBlankField;
						}
						else if (m_EditOwner.GetType() == typeof(AreaEdit))
						{
							((AreaEdit)m_KeyEditInput).AcceptBlankField = ((AreaEdit)m_EditOwner).AcceptBlankField;
						}
					} else {
						btnUp.Visibility = ViewStates.Gone;
						btnDown.Visibility = ViewStates.Gone;
					}
					m_KeyEditInput.ShowDlgKeyboard = false;

					m_KeyEditInput.RegisterBackButtonListener(this);
					m_KeyEditInput.SetOnEditorActionListener (this);

					LinearLayout.LayoutParams paramsEdit = new LinearLayout.LayoutParams (0, ViewGroup.LayoutParams.WrapContent);
					paramsEdit.Weight = 3f;
					m_KeyEditInput.LayoutParameters = paramsEdit;
					m_KeyEditInput.Tag = "tag";
					m_KeyEditInput.InputType = Android.Text.InputTypes.ClassText|Android.Text.InputTypes.TextFlagCapSentences;
					m_KeyEditInput.ClearFocus();
					// Filters go on before the owner's text is assigned, so that text passes
					// through the same filters.
					SetInputFilter();
					m_KeyEditInput.SetSingleLine (true);
					panel.AddView (m_KeyEditInput, 0);

					SetKeyboradMode();

					// Assigned after filters and layout; the FocusChange and Click handlers added
					// next only hide the system keyboard.
					m_KeyEditInput.Text = m_EditOwner.Text; //set value
					
					m_KeyEditInput.FocusChange += m_KeyEditInput_FocusChange;
					m_KeyEditInput.Click += m_KeyEditInput_Click;
				}
			}
			// Only reached with a copy, since Set_btnDistanceUnits reads its type and uses the
			// units button made alongside it.
			if (m_KeyEditInput != null)
				Set_btnDistanceUnits ();
		}

		/// <summary>
		/// Shows the units button only for a DistanceEdit copy and picks the index the first click
		/// will use. If (int)m_LastDistanceUnits is 1 and the copy already uses that unit,
		/// m_RotateUnit becomes 2 and the first click picks Feet; if the copy uses another unit it
		/// stays 1 and the first click picks IntFeet.
		/// </summary>
		void Set_btnDistanceUnits()
		{
			if (m_KeyEditInput.GetType () == typeof(DistanceEdit)) 
			{
				btnDistanceUnits.Visibility = ViewStates.Visible;
				btnDistanceUnits.Text = Core.StringConverter.DistanceUnitToString(((DistanceEdit)m_KeyEditInput).DistanceType);
				if (((DistanceEdit)m_KeyEditInput).DistanceType == m_LastDistanceUnits)
				{
					m_RotateUnit = ((int)m_LastDistanceUnits) + 1;
				} 
				else
				{
					m_RotateUnit = ((int)m_LastDistanceUnits);
				}
			} 
			else 
			{
				btnDistanceUnits.Visibility = ViewStates.Gone;
			}
		}

		void btnDistanceUnits_Click(object sender, EventArgs e)
		{
			string txtUnits = "";
			// Wraps an index above 3 back to Meters, such as the 4 that Set_btnDistanceUnits
			// yields when (int)m_LastDistanceUnits is 3 and already in use.
			if (m_RotateUnit > 3)
				m_RotateUnit = 0;
			switch(m_RotateUnit)
			{
				case 0:
				txtUnits = Core.StringConverter.DistanceUnitToString(Core.DistanceUnits.Meters);
				m_LastDistanceUnits = Core.DistanceUnits.Meters;
				break;
				case 1:
				txtUnits = Core.StringConverter.DistanceUnitToString(Core.DistanceUnits.IntFeet);
				m_LastDistanceUnits = Core.DistanceUnits.IntFeet;
				break;
				case 2:
				txtUnits = Core.StringConverter.DistanceUnitToString(Core.DistanceUnits.Feet);
				m_LastDistanceUnits = Core.DistanceUnits.Feet;
				break;
				case 3:
				txtUnits = Core.StringConverter.DistanceUnitToString(Core.DistanceUnits.Inches);
				m_LastDistanceUnits = Core.DistanceUnits.Inches;
				break;
			}

			btnDistanceUnits.Text = txtUnits;

			// Strips every occurrence of m, if, ft and in from the text and appends the new unit's
			// string, so 12ft becomes 12 followed by the new unit text. Selecting everything makes
			// the next key replace the whole value.
			txtUnits = m_KeyEditInput.Text;
			txtUnits = txtUnits.Replace("m", "");
			txtUnits = txtUnits.Replace("if", "");
			txtUnits = txtUnits.Replace("ft", "");
			txtUnits = txtUnits.Replace("in", "");
			txtUnits = txtUnits + Core.StringConverter.DistanceUnitToString (m_LastDistanceUnits);
			m_KeyEditInput.Text = txtUnits;
			m_KeyEditInput.SelectAll ();

			// Advances for the following click; after Inches (3) it wraps to Meters (0).
			m_RotateUnit++;
			if (m_RotateUnit > 3)
				m_RotateUnit = 0;
		}

		/// <summary>
		/// Fills the four row layouts with five IconButtons each from keys, storing each code in
		/// the button's Tag for btnKey_Click and OnLongClick. One shared LayoutParams object with
		/// weight 1 is given to every button.
		/// </summary>
		void CreateCustomKeyboard()
		{
			LinearLayout.LayoutParams paramsKeys = new LinearLayout.LayoutParams (ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.FillParent);
			paramsKeys.Weight = 1f;

			buttonKeys = new IconButton[20];
			LinearLayout currLayout;
			for (int r = 0; r < 4; r++) {
				//create rows
				if (r == 0)
					currLayout = lytKeyboard_Row1;
				else if (r == 1)
					currLayout = lytKeyboard_Row2;
				else if (r == 2)
					currLayout = lytKeyboard_Row3;
				else if (r == 3)
					currLayout = lytKeyboard_Row4;
				else currLayout = null;

				if (currLayout != null) {
					for (int c = 0; c < 5; c++) {
						buttonKeys [r * 5 + c] = new IconButton (this);
						buttonKeys [r * 5 + c].Tag = (int)keys [r * 5 + c];
						if (StyleManager.ButtonStyle > 0) {
							paramsKeys.SetMargins (4, 4, 4, 4);
						}
						buttonKeys [r * 5 + c].LayoutParameters = paramsKeys;
						// Empty cells (-1) get no click handler and are made unclickable below.
						if (keys [r * 5 + c] != -1)
							buttonKeys [r * 5 + c].Click += btnKey_Click;
						if (keys [r * 5 + c] == 35) { //backspace
							buttonKeys [r * 5 + c].SetCompoundDrawablesWithIntrinsicBounds (null, null, Resources.GetDrawable (Resource.Drawable.ic_key_backspace), null);
							buttonKeys [r * 5 + c].Text = "";
							// Only backspace gets a long-click listener; OnLongClick clears the
							// whole text.
							buttonKeys [r * 5 + c].SetOnLongClickListener (this);
						} else if (keys [r * 5 + c] == 32) { //space
							buttonKeys [r * 5 + c].SetCompoundDrawablesWithIntrinsicBounds (null, null, Resources.GetDrawable (Resource.Drawable.ic_key_space), null);
							buttonKeys [r * 5 + c].Text = "";
						} else if (keys [r * 5 + c] == -1) {
							buttonKeys [r * 5 + c].SetCompoundDrawablesWithIntrinsicBounds (null, null, null, null);
							buttonKeys [r * 5 + c].Text = "";
							buttonKeys [r * 5 + c].Clickable = false;
						} else 
							buttonKeys [r * 5 + c].Text = ((char)keys [r * 5 + c]).ToString ();

						if (StyleManager.ButtonStyle > 0) {
							buttonKeys [r * 5 + c].SetBackgroundResource (StyleManager.ButtonStyle);
							buttonKeys [r * 5 + c].SetPadding (8, 8, 8, 8);
						} else 
							buttonKeys [r * 5 + c].SetBackgroundResource (Android.Resource.Drawable.ButtonDefault); 
					
						currLayout.AddView (buttonKeys [r * 5 + c]);
					}

					// Backspace is cell 4 and space is cell 8; each is set to the width measured
					// for the first key.
					if (currLayout == lytKeyboard_Row1) {
						//backspace = 2 cells
						int buttonWidth = buttonKeys [0].MeasuredWidth;
						buttonKeys [4].SetWidth (buttonWidth);
					}
					if (currLayout == lytKeyboard_Row4) {
						//space 2 cells
						int buttonWidth = buttonKeys [0].MeasuredWidth;
						buttonKeys [8].SetWidth (buttonWidth);
					}
				}
			}
		}

		/// <summary>
		/// Types the tapped key into the copy. Backspace sends a Del key-down event, so the edit's
		/// own key handling deletes at the cursor.
		/// </summary>
		void btnKey_Click(object sender, EventArgs e)
		{
			int keyTag = (int)( (Android.Widget.Button)sender).Tag;
			if (keyTag == 35) {
				m_KeyEditInput.DispatchKeyEvent (new KeyEvent (KeyEventActions.Down, Keycode.Del));
				return;
			}
			if (keyTag != -1) {
				// A selection starting at 0 replaces everything, so "12" fully selected with key
				// '5' gives "5". Otherwise, including a bare cursor at 0, the key is appended:
				// "12" with the cursor at 0 and key '5' gives "125".
				int cursorPos = m_KeyEditInput.SelectionStart;
				// With the cursor strictly inside the text, the character is inserted and the
				// cursor is put just after it. For example, "12" with the cursor at 1 and key '5'
				// gives "152" with the cursor at 2.
				if (m_KeyEditInput.SelectionStart > 0 && m_KeyEditInput.SelectionStart < m_KeyEditInput.Text.Length) {
					m_KeyEditInput.Text = m_KeyEditInput.Text.Insert (m_KeyEditInput.SelectionStart, ((char)keyTag).ToString ());
					// Assigning Text loses the cursor position, so it is put back one past where
					// it was.
					m_KeyEditInput.SetSelection(cursorPos + 1);
				} else if (cursorPos == 0 && m_KeyEditInput.SelectionEnd > 0) { //first selected
					//change value
					m_KeyEditInput.Text = "";
					m_KeyEditInput.Append (((char)keyTag).ToString ());
				} else
					m_KeyEditInput.Append (((char)keyTag).ToString ());
			}
		}

		/// <summary>
		/// Called once the copy exists and is in the panel, so HideDefaultKeyboard has a control to
		/// act on.
		/// </summary>
		void SetKeyboradMode()
		{
			HideDefaultKeyboard ();
			//show keyboard layout
			LinearLayout.LayoutParams paramsKeyboard = (LinearLayout.LayoutParams)lytKeyboard.LayoutParameters;
			paramsKeyboard.Height = ViewGroup.LayoutParams.WrapContent;
			lytKeyboard.LayoutParameters = paramsKeyboard;
		}

		void ShowDefaultKeyboard()
		{
			((InputMethodManager) GetSystemService (InputMethodService)).ToggleSoftInputFromWindow(m_KeyEditInput.WindowToken, ShowSoftInputFlags.None, HideSoftInputFlags.ImplicitOnly);
			Window.SetSoftInputMode (SoftInput.AdjustResize);
		}

		/// <summary>
		/// Does nothing until CreateEditInput has made the copy, whose window token it uses.
		/// </summary>
		void HideDefaultKeyboard()
		{
			if (m_KeyEditInput != null)
				((InputMethodManager)GetSystemService (InputMethodService)).HideSoftInputFromWindow (m_KeyEditInput.WindowToken, HideSoftInputFlags.None);
		}

		/// <summary>
		/// Must be called before the activity starts: OnCreate reads the prompt and OnPostCreate
		/// the owner. The owner must be a TextEdit, because each closing path casts it to one.
		/// </summary>
		public static void SetDlgKeyboard(String prompt, EditText edit)
		{
			m_Prompt = prompt;
			m_EditOwner = edit;
		}

		void m_KeyEditInput_Click(object sender, EventArgs e)
		{
			HideDefaultKeyboard ();
		}

		void m_KeyEditInput_FocusChange (object sender, View.FocusChangeEventArgs e)
		{
			HideDefaultKeyboard ();
		}

		public bool OnTouch(View v, MotionEvent e)
		{
			return true;
		}

		/// <summary>
		/// Clears the text on a long press of backspace; returning true consumes the event so the
		/// tap handler does not also delete a character.
		/// </summary>
		public bool OnLongClick(View v)
		{
			if (v.GetType () == typeof(IconButton)) {
				int id = (int)v.Tag;
				if (id == 35) {
					m_KeyEditInput.Text = "";
					return true;
				} 
			} 
			return false;
		}

		/// <summary>
		/// Gives the copy the owner's input filters; if reading or setting them throws, the copy
		/// keeps its own filters.
		/// </summary>
		private void SetInputFilter()
		{
			try
			{
				Android.Text.IInputFilter[] filts = m_EditOwner.GetFilters ();
				if (filts != null && filts.Length > 0)
					m_KeyEditInput.SetFilters (filts);
			}
			catch
			{

			}
		}

		/// <summary>
		/// Writes the copy's Value back to the owner, then closes with Result.Ok. The copy must
		/// exist, since its focus is cleared first.
		/// </summary>
		void CloseOK()
		{
			m_KeyEditInput.ClearFocus ();
			// Other copy types skip the write-back but still close with Ok.
			if (m_KeyEditInput.GetType()==typeof(DistanceEdit) || m_KeyEditInput.GetType()==typeof(UpDownDistanceEdit) || m_KeyEditInput.GetType()==typeof(AreaEdit)) 
			{
				if (m_KeyEditInput.GetType()==typeof(DistanceEdit)||
					m_KeyEditInput.GetType()==typeof(DistanceEditButton)||
					m_KeyEditInput.GetType()==typeof(UpDownDistanceEdit)) 
				{
					// An accepted blank field still passes Value, but the owner's text is blanked
					// last so it shows empty.
					if (((DistanceEdit)m_KeyEditInput).AcceptBlankField && ((DistanceEdit)m_KeyEditInput).IsBlankField) 
					{
						((DoubleEdit)m_EditOwner).Value = ((DoubleEdit)m_KeyEditInput).Value;
						((DoubleEdit)m_EditOwner).Text="";
					} 
					else
						((DoubleEdit)m_EditOwner).Value = ((DoubleEdit)m_KeyEditInput).Value;
				
				} 
				else if (m_KeyEditInput.GetType()==typeof(AreaEdit))
				{
					if (((AreaEdit)m_KeyEditInput).AcceptBlankField && ((AreaEdit)m_KeyEditInput).IsBlankField) 
					{
						((DoubleEdit)m_EditOwner).Value = ((DoubleEdit)m_KeyEditInput).Value;
						((DoubleEdit)m_EditOwner).Text="";
					} 
					else
						((DoubleEdit)m_EditOwner).Value = ((DoubleEdit)m_KeyEditInput).Value;
				}
			}
			SetResult (Result.Ok);
			this.Finish ();
			if(m_EditOwner != null)
				((TextEdit)m_EditOwner).AfterShowKeyboard();
		}

		/// <summary>
		/// Steps Value up by StepIncrease, so 2.5 with a step of 0.5 becomes 3.0; ButtonDownClick
		/// does the same downwards.
		/// </summary>
		void ButtonUpClick(object sender, EventArgs e)
		{
			if (m_KeyEditInput.GetType () == typeof(DistanceEdit)
				||m_KeyEditInput.GetType () == typeof(DistanceEditButton) //NEX needed
				||m_KeyEditInput.GetType () == typeof(UpDownDistanceEdit)
			    || m_KeyEditInput.GetType () == typeof(DoubleEditButton) 
			    || m_KeyEditInput.GetType () == typeof(AreaEdit)) {
				((DoubleEdit)m_KeyEditInput).Value =((DoubleEdit)m_KeyEditInput).Value+((DoubleEdit)m_KeyEditInput).StepIncrease;
			}
		}
		void ButtonDownClick(object sender, EventArgs e)
		{
			if (m_KeyEditInput.GetType () == typeof(DistanceEdit) 
				||m_KeyEditInput.GetType () == typeof(DistanceEditButton) //NEX needed
				||m_KeyEditInput.GetType () == typeof(UpDownDistanceEdit)
			    || m_KeyEditInput.GetType () == typeof(DoubleEditButton) 
			    || m_KeyEditInput.GetType () == typeof(AreaEdit)) {
				((DoubleEdit)m_KeyEditInput).Value =((DoubleEdit)m_KeyEditInput).Value-((DoubleEdit)m_KeyEditInput).StepIncrease;
			}
		}
	}
}
