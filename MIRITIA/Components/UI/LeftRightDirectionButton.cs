/*
 * Two-state button built on SwitchButtonBase, where the checked state means "right" and unchecked
 * means "left". InitControl supplies on and off images for the current application style when none
 * are set yet, then reapplies the stored state so the shown image matches it. The properties
 * expose those images and the state under direction names.
 */
using Android.App;
using Android.Runtime;
using Android.OS;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Util;
using Java.Lang;
using MIRITIA;
using MIRITIA.Components;
using MIRITIAComponents;

namespace MIRITIA.Components.UI
{
    public class LeftRightDirectionButton : SwitchButtonBase
    {
        public LeftRightDirectionButton(Context context) :
            base(context)
        {
            InitControl(context, null);
        }
        public LeftRightDirectionButton(Context context, IAttributeSet attrs) :
            base(context, attrs)
        {
            InitControl(context, attrs);
        }
        protected override void InitControl(Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);

            // Images already present after base initialisation are kept, and only missing ones get
            // a default. asConstruction takes the "_b" drawable, asLITE the "_l" one and any other
            // style the plain one.
            if (m_ImageOn == null)
            {
                if (StyleManager.Application_Style == ApplicationStyle.asConstruction)
                    m_ImageOn = Resources.GetDrawable(Resource.Drawable.ic_rightdir_b);
                else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
                    m_ImageOn = Resources.GetDrawable(Resource.Drawable.ic_rightdir_l);
                else
                    m_ImageOn = Resources.GetDrawable(Resource.Drawable.ic_rightdir);
            }
            if (m_ImageOff == null)
            {
                if (StyleManager.Application_Style == ApplicationStyle.asConstruction)
                    m_ImageOff = Resources.GetDrawable(Resource.Drawable.ic_leftdir_b);
                else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
                    m_ImageOff = Resources.GetDrawable(Resource.Drawable.ic_leftdir_l);
                else
                    m_ImageOff = Resources.GetDrawable(Resource.Drawable.ic_leftdir);
            }

            // Writing the stored value back through Checked refreshes the display with the images
            // just chosen.
            Checked = m_Checked;
        }

        public Drawable Switch_ImageRight
        {
            get
            {
                return m_ImageOn;
            }
        }

        public Drawable Switch_ImageLeft
        {
            get
            {
                return m_ImageOff;
            }
        }

        /// <summary>
        /// Right is the checked state. The setter writes only on a change, so setting the current
        /// value triggers nothing.
        /// </summary>
        public bool RightDirection
        {
            get
            {
                return Checked;
            }
            set
            {
                if (Checked != value)
                    Checked = value;
            }
        }

        /// <summary>
        /// Left is the inverse of Checked. Setting LeftDirection to true while Checked is true
        /// assigns Checked false, and setting the value LeftDirection already has changes nothing.
        /// </summary>
        public bool LeftDirection
        {
            get
            {
                return !Checked;
            }
            set
            {
                if (Checked == value)
                    Checked = !value;
            }
        }
    }
}
