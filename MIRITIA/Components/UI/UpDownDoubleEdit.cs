/*
 * Adds down and up arrow icons to a numeric edit field and steps its Value by m_StepIncrease when
 * one is tapped. InitControl chooses the icons from StyleManager.Application_Style and registers
 * the view as its own touch listener. OnTouch checks presses and releases against the icon widths,
 * and other touches go to the base text handling. No events are raised, so the only effect of a
 * tap is the change to Value.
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
    /// Extension of DoubleEdit with embedded Up and Down buttons 
    /// </summary>
    public class UpDownDoubleEdit : DoubleEdit, View.IOnTouchListener
    {
        /// <summary>
        /// In this file they are read only for their IntrinsicWidth and null state when OnTouch
        /// measures the tap zones.
        /// </summary>
        protected Drawable m_drawableLeft;
        protected Drawable m_drawableRight;

        public UpDownDoubleEdit(Context context)
            : base(context)
        {
        }

        public UpDownDoubleEdit(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        /// <summary>
        /// asLGS, asLITE, and the _b icons for every other style; down goes in the left slot and up
        /// in the right.
        /// </summary>
        protected override void InitControl()
        {
            base.InitControl();

            Gravity = Android.Views.GravityFlags.Center | Android.Views.GravityFlags.Right;
            SetOnTouchListener(this);

            if (StyleManager.Application_Style == ApplicationStyle.asLGS)
            {
                m_drawableLeft = Resources.GetDrawable(Resource.Drawable.ic_edit_down);
                m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_edit_up);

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

        public bool OnTouch(View v, MotionEvent e)
        {
            if ((e.Action == MotionEventActions.Down) || (e.Action == MotionEventActions.Up))
            {
                Drawable[] currDrawables = GetCompoundDrawables();
                int positionX = (int)e.GetX();
                int positionY = (int)e.GetY();

                // Left zone is x 0 to icon width plus 5, within 5 pixels beyond the vertical
                // padding. Example: a 48-pixel icon gives x 0..53.
                if ((m_drawableLeft != null) && (currDrawables[0] != null) &&
                    (positionX >= 0) && (positionX <= m_drawableLeft.IntrinsicWidth + 5) &&
                    (positionY >= PaddingTop - 5) && (positionY <= (Height - (PaddingBottom) + 5)))
                {
                    // Value changes only on release, so one tap steps once; the press is just
                    // cancelled.
                    if (e.Action != MotionEventActions.Down)
                        if (e.Action == MotionEventActions.Up)
                        {
                            Value = Value - m_StepIncrease;
                        }
                    // Returning false lets Android pass this now-cancelled event to the view's own
                    // touch handling, so the tap is not taken as a text press.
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
                            Value = Value + m_StepIncrease;
                        }
                    e.Action = MotionEventActions.Cancel;
					return false;
                }
            }
            else
            {

                // Other actions reapply the plain icons for the current style.
                if (StyleManager.Application_Style == ApplicationStyle.asLGS)
                    this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down, 0, Resource.Drawable.ic_edit_up, 0);
                else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
                    this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down_l, 0, Resource.Drawable.ic_edit_up_l, 0);
                else
                    this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down_b, 0, Resource.Drawable.ic_edit_up_b, 0);
            }

            // Reached by presses and releases outside both zones and by all other actions.
            return base.OnTouchEvent(e);
        }
    }
}
