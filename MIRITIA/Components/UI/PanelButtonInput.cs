/*
 * Puts a styled Button inside its own LinearLayout wrapper in the panel root, without going
 * through SetEditInput. InitControl sizes the wrapper from the panel's width string, weight and
 * layout type. It then sizes the button to the app bar height and adds it to the wrapper. The
 * Button property returns the button, and SetButtonBackgroundColor paints the wrapper.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Content.Res;
using Android.Graphics.Drawables;
using MIRITIA.CoreAndroid;
using MIRITIAComponents;

namespace MIRITIA.Components.UI
{
    /// <summary>PanelButtonInput</summary>
    public class PanelButtonInput : PanelInput
    {
        /// <summary>
        /// Wrapper around the button; SetButtonBackgroundColor changes this view's background, not
        /// the button's own.
        /// </summary>
        private LinearLayout m_BtnBackground;

        #region "PanelButtonInput"

        public PanelButtonInput(Android.Content.Context context)
          : base(context, 1)
        {
        }

        public PanelButtonInput(Android.Content.Context context, IAttributeSet attrs)
          : base(context, attrs)
        { }

        #endregion
        protected override void InitControl(Android.Content.Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);

            m_BtnBackground = new LinearLayout(context);

            int width = 0;
            // An empty width string leaves width at 0, so in horizontal layout the wrapper's width
            // then comes only from m_EditWeight.
            if (m_EditWidth != "")
            {
                width = DimensionConverter.StringToDimensionPixelSize(m_EditWidth, Resources.DisplayMetrics);
            }

            LinearLayout.LayoutParams layoutparams;
            if (m_layouttype == PanelInputLayout.Horizontal)
            {
                layoutparams = new LinearLayout.LayoutParams(width, ViewGroup.LayoutParams.WrapContent);
            }
            else
            {
                layoutparams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            }

            // A weight of 0 counts as unset, and the LayoutParams default weight of 0 is kept.
            if (m_EditWeight != 0)
            {
                layoutparams.Weight = m_EditWeight;
            }

            m_BtnBackground.LayoutParameters = layoutparams;
            m_panel_root.AddView(m_BtnBackground);

            // The button is created with the bottombar_ButtonStyle theme attribute as its default
            // style. It is then stretched across the wrapper at the height of the appbar_height
            // dimension.
            m_EditInput = new Button(context, null, Resource.Attribute.bottombar_ButtonStyle);
            m_EditInput.Tag = "tag";

            ((Button)m_EditInput).Gravity = GravityFlags.Center;
            
            layoutparams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, context.Resources.GetDimensionPixelSize(Resource.Dimension.appbar_height));
            m_EditInput.LayoutParameters = layoutparams;


            m_BtnBackground.AddView(m_EditInput);
        }

        public Button Button
        {
            get { return (Button)m_EditInput; }
        }

        public void SetButtonBackgroundColor(Drawable background)
        {
            m_BtnBackground.SetBackgroundDrawable(background);
        }
    }

}
