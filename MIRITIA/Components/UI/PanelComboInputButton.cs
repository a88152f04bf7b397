/*
 * Combines a Combo editor with optional icon buttons in the panel's main row. InitControl creates
 * the Combo and hands it to the overridden SetEditInput, which applies m_EditStyle as text
 * appearance. SetEditInput then calls SetEditInputBase, which sizes the Combo and adds it to
 * m_panel_main. AddExternalButton appends an IconButton after it in the same row and keeps it for
 * SetBtnVisibility.
 */
using System;
using Android.App;
using Android.OS;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using MIRITIA.CoreAndroid;
using Android.Content.Res;

namespace MIRITIA.Components.UI
{
    /// <summary>PanelComboInputButton</summary>
    public class PanelComboInputButton : PanelInput
    {
        /// <summary>
        /// Holds the button from the latest AddExternalButton call and is null until then, so
        /// SetBtnVisibility needs that call first.
        /// </summary>
        IconButton m_btn;

        #region "PanelComboInputButton"

        public PanelComboInputButton(Android.Content.Context context)
          : base(context, 1)
        {
        }

        public PanelComboInputButton(Android.Content.Context context, PanelInputLayout layout)
          : base(context, layout)
        {
        }

        public PanelComboInputButton(Android.Content.Context context, IAttributeSet attrs)
          : base(context, attrs)
        {
        }

        #endregion

        protected override void InitControl(Android.Content.Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);
            
            // There is no null check here, so each InitControl call assigns a new Combo.
            m_EditInput = new Combo (context);
            m_EditInput.Tag = "tag";

            SetEditInput(context);
        }

        public Combo ComboComponent
        {
            get { return (Combo)m_EditInput; }
        }

        protected override void SetEditInput(Android.Content.Context context)
        {
            // Does nothing until the editor and both panels exist; the EditText cast requires the
            // Combo to be an EditText.
            if (m_EditInput != null && m_panel_root != null && m_panel_main != null)
            {
                ((EditText)m_EditInput).SetTextAppearance(context, m_EditStyle);
                SetEditInputBase();
            }
        }

        internal override void SetEditInputBase()
        {
            int width = 0;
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
                // Width 0 together with weight 1 below lets the weighting size the Combo, so it
                // takes the room left beside any external buttons.
                layoutparams = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent);
            }

            // Weight 1 is set in both layouts, so in horizontal layout a width string sets the
            // base width before weighting.
            layoutparams.Weight = 1;
            SetEditCaption();
            m_EditInput.LayoutParameters = layoutparams;
           
            m_panel_main.AddView(m_EditInput);

        }

        /// <summary>
        /// The button is ButtonSize pixels high and 100 pixels wider than that, so a ButtonSize of
        /// 96 gives 196 by 96. A 4 dp left margin separates it from the view before it. iResID is
        /// drawn above the text, style is a background resource and textStyle a text appearance.
        /// </summary>
        public IconButton AddExternalButton(Context context, int iResID, EventHandler btnClickEvent, int style, int textStyle)
        {
            int margins = DimensionConverter.DPToPixel(context, 4);
            int iTamaInTablet = ButtonSize(context);

            m_btn = new IconButton(context);

            LinearLayout.LayoutParams layoutparams = new LinearLayout.LayoutParams(iTamaInTablet + 100, iTamaInTablet);

            layoutparams.SetMargins(margins, 0, 0, 0);

            m_btn.LayoutParameters = layoutparams;

            m_btn.SetCompoundDrawablesWithIntrinsicBounds(0, iResID, 0, 0);
            m_btn.SetBackgroundResource(style);
            
            m_btn.SetTextAppearance(context, textStyle);
            m_btn.Click += btnClickEvent;
            m_panel_main.AddView(m_btn);
            return m_btn;
        }

        /// <summary>
        /// Returns 56 dp only on a high-resolution tablet and 48 dp in every other case, converted
        /// to pixels.
        /// </summary>
        int ButtonSize(Context context)
        {
            int tama = DimensionConverter.DPToPixel(context, 48);

            if (Device.IsHighResolution(this.Resources.DisplayMetrics) == true)
            {
                if (Device.IsTablet(context))
                {
                    tama = DimensionConverter.DPToPixel(context, 56);
                }
                else
                {
                    tama = DimensionConverter.DPToPixel(context, 48);
                }
            }
            else
            {
                tama = DimensionConverter.DPToPixel(context, 48);
            }

            return tama;
        }

        public void SetBtnVisibility(ViewStates vs)
        {
            m_btn.Visibility = vs;
        }

    }

}
