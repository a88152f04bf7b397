/*
 * Adds down and up arrow icons to the station field and steps its Value by m_StepIncrease when one
 * is released on, using the icon set chosen by StyleManager.Application_Style. InitControl
 * registers the view as its own touch listener. OnTouch checks presses and releases against the
 * icon widths, steps Value and raises OnDownButtonClick or OnUpButtonClick. With AllowActionButton
 * set, the outer half of the right icon raises OnActionButtonClick without stepping. Touches
 * outside the icons go to the base text handling.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Graphics.Drawables;
using Android.Widget;
using MIRITIAComponents;

namespace MIRITIA.Components.UI
{
    /// <summary>
    /// Specific EditText for Unit.Station with embedded Up and Down buttons 
    /// </summary>
    public class UpDownStationEdit : StationEdit, View.IOnTouchListener
    {
        /// <summary>
        /// Loaded apart from the displayed icons and read in this file only for their
        /// IntrinsicWidth and null state in OnTouch. Each must match the icon in its slot, or the
        /// tap zones will be the wrong width.
        /// </summary>
        protected Drawable m_drawableLeft;
        protected Drawable m_drawableRight;

        /// <summary>
        /// Raised after a release in the up zone has added m_StepIncrease to Value.
        /// </summary>
        public event EventHandler OnUpButtonClick;
        public event EventHandler OnDownButtonClick;
        /// <summary>
        /// Raised only when AllowActionButton is true and the release is in the outer half of the
        /// right icon; Value is not changed.
        /// </summary>
        public event EventHandler OnActionButtonClick;

        private bool m_bActionButton;

        public UpDownStationEdit(Context context)
            : base(context)
        {
        }

        public UpDownStationEdit(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        /// <summary>
        /// Clears the action flag and every event subscriber before the base setup runs, then
        /// applies the layout, the listener and the plain icons.
        /// </summary>
        protected override void InitControl()
        {
            m_bActionButton = false;
            OnUpButtonClick = null;
            OnDownButtonClick = null;
            OnActionButtonClick = null;

            base.InitControl();

            // Center sets both axes and Right overrides the horizontal one, giving right-aligned,
            // vertically centred text.
            Gravity = Android.Views.GravityFlags.Center | Android.Views.GravityFlags.Right;
            SetOnTouchListener(this);

            // asLGS, asLITE, and the _b icons for every other style. This choice is repeated in
            // AllowActionButton and OnTouch, and the copies must be kept matching.
            if (StyleManager.Application_Style == ApplicationStyle.asLGS)
            {
                m_drawableLeft = Resources.GetDrawable(Resource.Drawable.ic_edit_down);
                m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_edit_up);

                // Down icon on the left, up icon on the right; the zeros leave the top and bottom
                // slots empty.
                this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down, 0, Resource.Drawable.ic_edit_up, 0);
            }
            else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
            {
                m_drawableLeft = Resources.GetDrawable(Resource.Drawable.ic_edit_down_l);
                m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_edit_up_l);

                this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down_l, 0, Resource.Drawable.ic_edit_up_l, 0);


            }
            else
            {
                m_drawableLeft = Resources.GetDrawable(Resource.Drawable.ic_edit_down_b);
                m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_edit_up_b);

                this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down_b, 0, Resource.Drawable.ic_edit_up_b, 0);


            }
            
        }

        /// <summary>
        /// Switching swaps only the right icon, between the plain and action variants. It also
        /// reloads m_drawableRight so OnTouch measures the right zone with the new icon's width.
        /// </summary>
        public bool AllowActionButton
        {
            get
            {
                return m_bActionButton;
            }
            set
            {
                m_bActionButton = value;
                if (m_bActionButton)
                {
                    if (StyleManager.Application_Style == ApplicationStyle.asLGS)
                    {
                        m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_edit_up_action);

                        this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down, 0, Resource.Drawable.ic_edit_up_action, 0);
                    }
                    else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
                    {
                        m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_edit_up_action_l);

                        this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down_l, 0, Resource.Drawable.ic_edit_up_action_l, 0);


                    }
                    else
                    {
                        m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_edit_up_action_b);

                        this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down_b, 0, Resource.Drawable.ic_edit_up_action_b, 0);


                    }
                }
                else
                {
                    if (StyleManager.Application_Style == ApplicationStyle.asLGS)
                    {
                        m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_edit_up);

                        this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down, 0, Resource.Drawable.ic_edit_up, 0);
                    }
                    else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
                    {
                        m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_edit_up_l);

                        this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down_l, 0, Resource.Drawable.ic_edit_up_l, 0);


                    }
                    else
                    {
                        m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_edit_up_b);

                        this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down_b, 0, Resource.Drawable.ic_edit_up_b, 0);


                    }
                    
                }
            }
        }

        /// <summary>
        /// Returns false after a press or release on either icon; otherwise it returns the result
        /// of base.OnTouchEvent.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            // Move, cancel and other actions skip the icon check and take the else branch.
            if ((e.Action == MotionEventActions.Down) || (e.Action == MotionEventActions.Up))
            {
                Drawable[] currDrawables = GetCompoundDrawables();
                int positionX = (int)e.GetX();
                int positionY = (int)e.GetY();

                // Left zone is x 0 to icon width plus 5, and y from PaddingTop minus 5 to Height
                // minus PaddingBottom plus 5; it also needs a drawable in the left slot. Example:
                // a 48-pixel icon, PaddingTop 10, Height 80 and PaddingBottom 10 give x 0..53 and
                // y 5..75.
                if ((m_drawableLeft != null) && (currDrawables[0] != null) &&
                    (positionX >= 0) && (positionX <= m_drawableLeft.IntrinsicWidth + 5) &&
                    (positionY >= PaddingTop - 5) && (positionY <= (Height - (PaddingBottom) + 5)))
                {
                    // Only a release steps Value, so one tap acts once; a press is just cancelled.
                    if (e.Action != MotionEventActions.Down)
                        if (e.Action == MotionEventActions.Up)
                        {
                            Value = Value - m_StepIncrease;
                            
                            if (OnDownButtonClick != null)
                            {
                                OnDownButtonClick(this, EventArgs.Empty);
                            }
                        }
                    // Since false is returned, Android passes this same event to the view's own
                    // touch handling, where it reads as a cancel rather than a press in the text.
                    e.Action = MotionEventActions.Cancel;
                    return false;
                }
                else if ((m_drawableRight != null) && (positionX >= (Width - (m_drawableRight.IntrinsicWidth) - 5)) &&
                    (positionX <= Width) &&
                    (positionY >= PaddingTop - 5) && (positionY <= (Height - (PaddingBottom) + 5)))
                {
                    // Right zone is from Width minus icon width minus 5 out to Width. Example:
                    // Width 300 with a 48-pixel icon gives x 247..300.
                    if (e.Action != MotionEventActions.Down)
                        if (e.Action == MotionEventActions.Up)
                        {
                            if (AllowActionButton)
                            {
                                // Inner half steps up: with Width 300 and icon width 48 (48 / 2 =
                                // 24), x 247..276 adds the step and x 277..300 raises the action
                                // event.
                                if ((positionX >= (Width - (m_drawableRight.IntrinsicWidth) - 5)) &&
                                    (positionX <= (Width - (m_drawableRight.IntrinsicWidth / 2))) &&
                                    (positionY >= PaddingTop - 5) && (positionY <= (Height - (PaddingBottom) + 5)))
                                {
                                    Value = Value + m_StepIncrease;
                                    if (OnUpButtonClick != null)
                                    {
                                        OnUpButtonClick(this, EventArgs.Empty);
                                    }
                                }
                                else
                                {
                                    if (OnActionButtonClick != null)
                                    {
                                        OnActionButtonClick(this, EventArgs.Empty);
                                    }
                                }
                            }
                            else
                            {
                                Value = Value + m_StepIncrease;
                                if (OnUpButtonClick != null)
                                {
                                    OnUpButtonClick(this, EventArgs.Empty);
                                }
                            }
                        }
                    e.Action = MotionEventActions.Cancel;
                    return false;
                }
            }
            else
            {
                // Each non-press, non-release event reapplies the icons for the current style and
                // flag; m_drawableRight is not reloaded here.
                if (AllowActionButton)
                {
                    if (StyleManager.Application_Style == ApplicationStyle.asLGS)
                        this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down, 0, Resource.Drawable.ic_edit_up_action, 0);
                    else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
                        this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down_l, 0, Resource.Drawable.ic_edit_up_action_l, 0);
                    else
                        this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down_b, 0, Resource.Drawable.ic_edit_up_action_b, 0);

                }
                else
                {
                    if (StyleManager.Application_Style == ApplicationStyle.asLGS)
                        this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down, 0, Resource.Drawable.ic_edit_up, 0);
                    else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
                        this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down_l, 0, Resource.Drawable.ic_edit_up_l, 0);
                    else
                        this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down_b, 0, Resource.Drawable.ic_edit_up_b, 0);
                    
                }
            }

            // Reached by presses and releases outside both zones and by all other actions.
            return base.OnTouchEvent(e);
        }
    }
}
