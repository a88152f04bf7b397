/*
 * Turns a Combo into a text field whose right-hand compound icon works as a drop-down button, an
 * action button, or both side by side, depending on ComboInputMode. SetComboInputVisibility picks
 * the icon for the mode and the application style and keeps it in m_drawableRight, which OnTouch
 * then uses to measure the tap zone. InitControl registers the control as its own touch listener,
 * so touches pass through OnTouch before the view's default handling. OnTouch turns a tap on the
 * icon into either base.OnClick, which opens the combo, or the OnActionButtonClick event. The
 * OnClick override lets a plain click open the combo only in Combo mode.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using MIRITIA;
using MIRITIAComponents;
using System;

namespace MIRITIA.Components.UI
{
    public class ComboInput : Combo, View.IOnTouchListener
    {
        /// <summary>
        /// Current mode. The constructors start it at Both but assign the field directly, so these
        /// constructors apply no icon; that waits until the ComboInputMode setter or
        /// SetComboInputVisibility runs.
        /// </summary>
        ComboInputMode m_eMode;
        /// <summary>
        /// Raised from OnTouch when the action part of the icon is released, always with
        /// EventArgs.Empty.
        /// </summary>
        public event EventHandler OnActionButtonClick;

        public ComboInput(Context context) :
            base(context)
        {
            m_eMode = ComboInputMode.Both;
        }
		public ComboInput(Context context, IAttributeSet attrs) :
            base(context, attrs)
        {
            m_eMode = ComboInputMode.Both;
        }

		protected override void InitControl ()
		{
			// Drops any handlers attached earlier, so subscribers have to attach after
			// initialisation.
			OnActionButtonClick = null;

			// Sends touches on this view to OnTouch, which decides whether the icon or the text
			// area was hit.
			SetOnTouchListener (this);

			base.InitControl ();
		}

        public ComboInputMode ComboInputMode
        {
            get
            {
                return m_eMode;
            }
            set
            {
                m_eMode = value;
                // Applies the new icon at once, so that m_drawableRight, which OnTouch uses for
                // hit testing, matches the mode.
                SetComboInputVisibility();
            }
        }

        /// <summary>
        /// For each mode, asGIS uses the plain drawable, asLITE the "_l" variant and any other
        /// style the "_b" variant. The drawable is both shown and stored in m_drawableRight, so its
        /// IntrinsicWidth sizes the tap zone in OnTouch. A mode outside the three cases changes
        /// nothing.
        /// </summary>
        public void SetComboInputVisibility()
        {
            switch (m_eMode)
            {
                case ComboInputMode.Action:
                    if (StyleManager.Application_Style == ApplicationStyle.asGIS)
                    {
                        m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_editbutton);
                        SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton, 0);
                    }
                    else
                        if (StyleManager.Application_Style == ApplicationStyle.asLITE)
                        {
                            m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_editbutton_l);
                            SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton_l, 0);
                        }
                        else
                        {
                                m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_editbutton_b);
                            SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton_b, 0);
                        }
                    break;
                case ComboInputMode.Combo:
                    if (StyleManager.Application_Style == ApplicationStyle.asGIS)
                    {
                        m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_edit_down);
                        SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_edit_down, 0);
                    }
                    else
                        if (StyleManager.Application_Style == ApplicationStyle.asLITE)
                        {
                            m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_edit_down_l);
                            SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_edit_down_l, 0);
                        }
                        else
                        {
                            m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_edit_down_b);
                            SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_edit_down_b, 0);
                        }
                    break;
                case ComboInputMode.Both:
                    if (StyleManager.Application_Style == ApplicationStyle.asGIS)
                    {
                        m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_edit_down_action);
                        SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_edit_down_action, 0);
                    }
                    else
                        if (StyleManager.Application_Style == ApplicationStyle.asLITE)
                        {
                            m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_edit_down_action_l);
                            SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_edit_down_action_l, 0);
                        }
                        else
                        {
                            m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_edit_down_action_b);
                            SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_edit_down_action_b, 0);
                        }
                    break;
            }
        }

        /// <summary>
        /// A plain click opens the combo only in Combo mode. In Action and Both modes this override
        /// ignores it, so in Both mode the combo opens only through the left half of the icon in
        /// OnTouch.
        /// </summary>
        public override void OnClick(View v)
        {
			if (m_eMode == ComboInputMode.Combo)
                base.OnClick(v);
        }

        #region View.IOnTouchListener implementation

        public bool OnTouch (View v, MotionEvent e)
		{
            // Only press and release are hit-tested; every other action goes to the else branch.
            if (e.Action == MotionEventActions.Down || e.Action == MotionEventActions.Up)
            {
                // The drawables this returns are not used; the hit test relies on m_drawableRight
                // instead.
                GetCompoundDrawables ();
                int x = (int)e.GetX ();
				int y = (int)e.GetY ();

                // check if x point is related to the right icon
                if (m_drawableRight != null)
                {
                    // Horizontally, the icon zone starts the icon's intrinsic width plus 5 pixels
                    // left of the right edge and runs to the edge itself. Vertically, it runs from
                    // 5 pixels above the top padding to 5 pixels below the bottom padding.
                    // Example: Width 400 and IntrinsicWidth 48 give x from 347 to 400.
                    if (x >= (Width - m_drawableRight.IntrinsicWidth - 5) && x <= Width && y >= PaddingTop - 5 && y <= (Height - PaddingBottom + 5))
                    {
                        // A Down inside the zone is only swallowed; the button acts on Up.
                        if (e.Action == MotionEventActions.Up)
                        {
                            if (m_eMode == ComboInputMode.Both)
                            {
                                // In Both mode the zone is split at half the icon width. With the
                                // numbers above, 400 - 48/2 = 376, so x from 347 to 376 opens the
                                // combo and x from 377 to 400 raises the action event.
                                if (x >= (Width - m_drawableRight.IntrinsicWidth - 5) && x <= Width - m_drawableRight.IntrinsicWidth / 2 && y >= PaddingTop - 5 && y <= (Height - PaddingBottom + 5))
                                    base.OnClick(v);
                                else
                                {
                                    if (OnActionButtonClick != null)
                                        OnActionButtonClick(this, EventArgs.Empty);
                                }
                            }
                            else
                                if (m_eMode == ComboInputMode.Combo)
                            {
                                base.OnClick(v);
                            }
                            else
                                if (m_eMode == ComboInputMode.Action)
                            {
                                if (OnActionButtonClick != null)
                                    OnActionButtonClick(this, EventArgs.Empty);
                            }
                        }
                        // The event is rewritten as a cancel and the listener returns false.
                        // Android still runs the view's own touch handling after a listener
                        // returns false, but it now sees a cancel instead of the tap, so no extra
                        // click reaches OnClick.
                        e.Action = MotionEventActions.Cancel;
                        return false;
                    }
                    // A tap outside the icon reaches OnClick through the click that
                    // base.OnTouchEvent performs.
                }
            }
            else
            {
                // For any other action, such as a move or cancel, the Both or Combo icon is put
                // back for the current style. m_drawableRight is left unchanged, and Action mode
                // is not handled here.
                if (m_eMode == ComboInputMode.Both)
                    if (StyleManager.Application_Style == ApplicationStyle.asGIS)
                        SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_edit_down_action, 0);
                    else
                if ( StyleManager.Application_Style == ApplicationStyle.asLITE)
                        SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_edit_down_action_l, 0);
                            else
                        SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_edit_down_action_b, 0);
                else
                    if (m_eMode == ComboInputMode.Combo)
                     if (StyleManager.Application_Style == ApplicationStyle.asGIS)
                        SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_edit_down, 0);
                    else
                        if ( StyleManager.Application_Style == ApplicationStyle.asLITE)
                            SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_edit_down_l, 0);
                                else
                                    SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_edit_down_b, 0);
            }
            // Taps outside the icon and all non-press actions go to the view's normal handling,
            // and its result becomes the listener's result.
            return base.OnTouchEvent(e);           
		}
			
		#endregion
    }
}
