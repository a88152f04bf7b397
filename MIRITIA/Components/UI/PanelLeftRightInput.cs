/*
 * Uses a LeftRightDirectionButton itself as the panel's input view. InitControl creates it once
 * and places it with SetEditInputBase rather than SetEditInput, and LeftRightButton returns it
 * typed.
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
    /// <summary>PanelLeftRightInput</summary>
    public class PanelLeftRightInput : PanelInput
    {
        #region "PanelLeftRightInput"

        public PanelLeftRightInput(Android.Content.Context context)
          : base(context, 1)
        {
        }

        public PanelLeftRightInput(Android.Content.Context context, IAttributeSet attrs)
          : base(context, attrs) { }

        #endregion
        protected override void InitControl(Android.Content.Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);
			// Creation is skipped when an input view already exists, so a repeated call keeps the
			// current button.
			if(m_EditInput == null) { 
    			m_EditInput = new LeftRightDirectionButton(context);
    			m_EditInput.Tag = "tag";
    			SetEditInputBase();
			}

		}

		public LeftRightDirectionButton LeftRightButton 
		{
			get { return (LeftRightDirectionButton)m_EditInput; }
		}
	}
	
}
