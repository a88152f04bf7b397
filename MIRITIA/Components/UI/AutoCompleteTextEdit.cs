using System;
using Android.Content;
using Android.Views.InputMethods;
using Android.Text;
using Android.Views;
using Android.Util;
using Android.Widget;


namespace MIRITIA.Components.UI
{

	/// <summary>
	/// An extention to native AutoCompleteTextView (EditText)
	/// </summary>
	public class AutoCompleteTextEdit : AutoCompleteTextView
	{
		/// <summary>
		/// An Interface containing all the available events of OnBackButtonListener
		/// </summary>
		public interface IOnBackButtonListener
		{
			/// <summary>
			/// Occurs when the Back button is pressed
			/// </summary>
			/// <returns></returns>
			bool OnBackButton();
		}

		private bool m_UpperCase;
		private InputTypes m_inputType;
		/// <summary>
		/// Only one listener is held; registering another replaces it.
		/// </summary>
		private IOnBackButtonListener m_BackButtonListener;

		/// <summary>
		/// Initializes a new instance of AutoCompleteTextEdit 
		/// </summary>
		/// <param name="context">The Android Context</param>
		public AutoCompleteTextEdit(Context context)
			: base(context)
		{
			InitControl();

		}

		/// <summary>
		/// Initializes a new instance of AutoCompleteTextEdit
		/// </summary>
		/// <param name="context">The Android Context</param>
		/// <param name="attrs">The Android AttributeSet</param>
		public AutoCompleteTextEdit(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{

			InitControl();
		}

		/// <summary>
		/// Initializes a new instance of AutoCompleteTextEdit
		/// </summary>
		/// <param name="context">The Android Context</param>
		/// <param name="attrs">The Android AttributeSet</param>
		/// <param name="defStyle">Style attribute</param>
		public AutoCompleteTextEdit(Context context, IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle)
		{
			InitControl();
		}

		/// <summary>
		/// Shared by every constructor. m_inputType keeps the initial sentence-capitalised text
		/// type.
		/// </summary>
		private void InitControl()
		{
			this.Gravity = GravityFlags.CenterVertical;
			this.SetIncludeFontPadding(false);
			FocusableInTouchMode = true;

			InputType = InputTypes.TextFlagCapSentences | InputTypes.ClassText;
			m_inputType = InputType;
			ClearFocus();
		}

		/// <summary>
		/// Register an OnBackButtonListener for the Back key.
		/// </summary>
		/// <param name="listener"></param>
		public void RegisterBackButtonListener(IOnBackButtonListener listener)
		{
			// The listener is consulted only when Back is released. If it returns true,
			// OnKeyPreIme reports the key as handled; the press and all other keys get the
			// default handling.
			m_BackButtonListener = listener;
		}

		/// <summary>
		/// Removes the OnBackButtonListener.
		/// </summary>
		public void UnRegisterBackButtonListener()
		{
			m_BackButtonListener = null;
		}

		/// <summary>
		/// Since KeyPreIme is overriden, this method is called 
		/// every time and key is pressed.
		/// </summary>
		/// <param name="keyCode"> KeyEvent.Keycode</param>
		/// <param name="e">The KeyEvent Object</param>
		/// <returns></returns>
		public override bool OnKeyPreIme(Keycode keyCode, KeyEvent e)
		{
			// return true when listener handles back button
			if (e.Action == KeyEventActions.Up && keyCode == Keycode.Back && m_BackButtonListener != null && m_BackButtonListener.OnBackButton())
				return true;

			// otherwise use the default handling
			return base.OnKeyPreIme(keyCode, e);
		}
		/// <summary>
		/// Every text entered is converted to UpperCase
		/// </summary>
		public void SetUpperCaseEdit()
		{
			// Nothing in this class sets this back to false, so UpperCase stays true once this
			// method runs.
			m_UpperCase = true;
			InputType = 0;
			InputType = InputTypes.TextFlagCapCharacters | InputTypes.ClassText;
			// SetFilters replaces every filter already set, so an earlier filter such as a length
			// limit is dropped.
			SetFilters(new IInputFilter[] { new Android.Text.InputFilterAllCaps() });
			// ToUpper follows the current culture's casing rules.
			this.Text = this.Text.ToUpper();
		}

		public bool UpperCase
		{
			get
			{
				return m_UpperCase;
			}
		}

	}
}
