/*
 * Two-state button on SwitchButtonBase, where checked means "up" and unchecked means "down".
 * InitControl supplies style-specific up and down images when none exist yet, then reapplies the
 * stored state so the image matches. The properties expose both images and the state under
 * direction names.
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
    public class UpDowntDirectionButton : SwitchButtonBase
    {
        public UpDowntDirectionButton(Context context) :
            base(context)
        {
            InitControl(context, null);
        }
        public UpDowntDirectionButton(Context context, IAttributeSet attrs) :
            base(context, attrs)
        {
            InitControl(context, attrs);
        }
        protected override void InitControl(Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);

            // Images already set by base initialisation are kept. asConstruction uses the "_b"
            // drawable, asLITE the "_l" one and any other style the plain one. In ComboInput, by
            // contrast, the plain icon is used only for asGIS.
            if (m_ImageOn == null)
            {
                if (StyleManager.Application_Style == ApplicationStyle.asConstruction)
                    m_ImageOn = Resources.GetDrawable(Resource.Drawable.ic_updir_b);
                else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
                    m_ImageOn = Resources.GetDrawable(Resource.Drawable.ic_updir_l);
                else
                    m_ImageOn = Resources.GetDrawable(Resource.Drawable.ic_updir);
            }
            if (m_ImageOff == null)
            {
                if (StyleManager.Application_Style == ApplicationStyle.asConstruction)
                    m_ImageOff = Resources.GetDrawable(Resource.Drawable.ic_downdir_b);
                else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
                    m_ImageOff = Resources.GetDrawable(Resource.Drawable.ic_downdir_l);
                else
                    m_ImageOff = Resources.GetDrawable(Resource.Drawable.ic_downdir);
            }

            // Writing the stored value back through Checked redraws the button with the images
            // chosen above.
            Checked = m_Checked;
        }

        public Drawable Switch_ImageUp
        {
            get
            {
                return m_ImageOn;
            }
        }

        public Drawable Switch_ImageDown
        {
            get
            {
                return m_ImageOff;
            }
        }

        /// <summary>
        /// Up is the checked state, and the setter assigns only when the value differs.
        /// </summary>
        public bool UpDirection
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
        /// Down is the inverse of Checked. Setting DownDirection to true while Checked is true
        /// assigns Checked false, and setting the value DownDirection already has changes nothing.
        /// </summary>
        public bool DownDirection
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
