/*
 * A tap-only drop-down built on a text field: clicking opens a single-choice list dialog over
 * stored strings, and a confirmed pick writes the chosen string into the text and raises
 * ItemSelected. Callers load the caption, values and starting index through SetSpinner, select in
 * code with SetSelection, and may wrap bulk changes in BeginUpdate/EndUpdate so the index and text
 * still change but no event fires. InitControl turns off the soft keyboard, cursor and focus, so
 * clicks are the only way in.
 */
namespace MIRITIA.Components.UI
{
	using System;
	using System.Linq;
	using Android.Content;
	using Android.Util;
	using Android.Text;
	using Android.Views;
	using Android.Graphics;
	using Android.Graphics.Drawables;
	using Android.Widget;

	public class Combo : TextEdit, Android.Views.View.IOnClickListener
	{
		public event EventHandler<Android.Widget.AdapterView.ItemSelectedEventArgs> ItemSelected;
		protected Drawable  m_drawableRight;
		public int PrevSelectedItemPosition;
		public int SelectedItemPosition;
		string m_Caption;
		string[] m_Values;
		int m_DialogStyle;
		bool m_Lock;

		public Combo (Android.Content.Context context):
			base(context)
		{
		}

		public Combo(Android.Content.Context context, Android.Util.IAttributeSet attrs):
			base (context, attrs)
		{
		}	
		
		protected override void InitControl ()
		{
			base.InitControl();
			m_Lock = false;
			ShowDlgKeyboard=false;
			InputType = InputTypes.Null;
			m_drawableRight = Resources.GetDrawable(MIRITIAComponents.Resource.Drawable.ic_next_b);
			
			// The right-hand arrow icon follows the application style, with a third icon for any
			// style other than classic or lite.
			if (StyleManager.Application_Style == ApplicationStyle.asCLASSIC)
				SetCompoundDrawablesWithIntrinsicBounds(0, 0, MIRITIAComponents.Resource.Drawable.ic_combo, 0);
			else
			if (StyleManager.Application_Style == ApplicationStyle.asLITE)
				SetCompoundDrawablesWithIntrinsicBounds(0, 0, MIRITIAComponents.Resource.Drawable.ic_combo_l, 0);
			else
				SetCompoundDrawablesWithIntrinsicBounds(0, 0, MIRITIAComponents.Resource.Drawable.ic_combo_b, 0);

			SetOnClickListener(this);
			SetCursorVisible (false);
			SetSingleLine (true);
			Ellipsize = TextUtils.TruncateAt.End;
			Focusable=false;
			Clickable = true;
			m_Caption = "";
			m_Values = new string[0];
			m_DialogStyle = StyleManager.Dialog_Style;
		}

		public void SetDialogStyle(int style)
		{
			m_DialogStyle = style;
		}

		protected override void OnFocusChanged (bool gainFocus, FocusSearchDirection direction, Rect previouslyFocusedRect)
		{
		}

		#region implemented abstract members of TextEdit
		public override void OnClick (Android.Views.View v)
		{
			// The dialog opens with the current SelectedItemPosition preselected.
			if  (!ReadOnly && this.Enabled)
				Messages.MessageSingleChoiceList(Context, Messages.DialogButton.Cancel, m_Caption, m_Values, SelectedItemPosition, DialogMenuListItemClick);
		}
		#endregion
		void DialogMenuListItemClick (Messages.DialogButton button, int selectedItemIndex)
		{
			// Cancel leaves the text, positions and event untouched.
			if (button != Messages.DialogButton.Cancel) {
				SetSelectedItem (selectedItemIndex);
				SelectedItemPosition = selectedItemIndex;
			}
		}
		public void SetSpinner (string caption, string[] values, int itemindex)
		{
			DoSetSpinner (caption, values, itemindex);
		}
		
		public void SetSpinner (string caption, System.Collections.ArrayList values, int itemindex)
		{
			// Each element is cast to string, so a non-string entry throws InvalidCastException
			// before anything is stored.
			string[] vals = new string[values.Count];
			
			for (int i = 0; i < values.Count; i++)
				vals [i] = (string)values [i];
			DoSetSpinner (caption, vals, itemindex);
		}
		
		void DoSetSpinner (string caption, string[] values, int itemindex)
		{
			m_Caption = caption;
			m_Values = values;
			SelectedItemPosition = itemindex;

			// An out-of-range index is recorded as the previous position and blanks the text; for
			// example -1 leaves Prev at -1, Selected at 0 and the text empty.
			if ((itemindex < 0) || (itemindex > m_Values.Count ())) {
				PrevSelectedItemPosition = SelectedItemPosition;
				SelectedItemPosition = 0;
				Text = "";
			}
			else
				SetSelectedItem (SelectedItemPosition);
		}
		
		public void SetSelection (int index)
		{
			SetSelectedItem (index);
		}
		
		void SetSelectedItem (int  index)
		{
			// Only a valid index moves the positions; any other index blanks the text and keeps
			// both positions.
			if ((index >= 0) && (index < m_Values.Count ())) {
				PrevSelectedItemPosition = SelectedItemPosition;
				SelectedItemPosition = index;
				Text = m_Values [index];
				if ((ItemSelected != null) && !m_Lock) {
					// The event carries no parent or view, only the new position and this
					// control's Id.
					AdapterView.ItemSelectedEventArgs eventArguments = new AdapterView.ItemSelectedEventArgs (null, null, SelectedItemPosition, (long)Id);
					ItemSelected(this, eventArguments);
				}
			} else
				Text = "";
		}

		new 
		public void BeginUpdate()
		{
			// Only the event is suppressed; selection and text still update while locked.
			m_Lock = true;
		}

		new
		public void EndUpdate()
		{
			m_Lock = false;
		}

		public string[] Items { get { return m_Values; } }
	}
}
