/*
 * Uses a SwitchButton as the panel's input view. InitControl creates it and places it with
 * SetEditInputBase, and SwitchComponent returns it typed.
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
    /// <summary>PanelSwitchInput</summary>
    public class PanelSwitchInput : PanelInput
    {
        #region "PanelSwitchInput"

        public PanelSwitchInput(Android.Content.Context context)
          : base(context, 1)
        {
        }

        public PanelSwitchInput(Android.Content.Context context, IAttributeSet attrs)
          : base(context, attrs) { }

        #endregion

        protected override void InitControl(Android.Content.Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);

            // There is no null check, so every InitControl call assigns a new SwitchButton, unlike
            // the panels that keep an existing editor.
            m_EditInput =  new SwitchButton(context);
            m_EditInput.Tag = "tag";

            SetEditInputBase();
        }

        public SwitchButton SwitchComponent
        {
            get { return (SwitchButton)m_EditInput; }
        }
    }

}
