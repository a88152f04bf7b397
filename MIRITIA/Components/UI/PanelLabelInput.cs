/*
 * Panel with only the base caption and no editor of its own; when the caption is centered,
 * InitControl pulls the content up with a negative top padding.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace MIRITIA.Components.UI
{
    /// <summary>PanelLabelInput</summary>
    public class PanelLabelInput : PanelInput
    {
        #region "PanelLabelInput"

        public PanelLabelInput(Android.Content.Context context)
          : base(context, 1)
        {
        }

        public PanelLabelInput(Android.Content.Context context, IAttributeSet attrs)
          : base(context, attrs) { }

        #endregion

        protected override void InitControl(Android.Content.Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);


            // SetPadding takes pixels, so the shift is 8 pixels at any screen density.
            if (m_CaptionCentered)
            {
                SetPadding(0, -8, 0, 0);
            }
        }
    }

}
