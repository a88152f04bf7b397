/*
 * Wraps a LatLongEdit in the shared PanelInput layout. InitControl runs the base setup, creates
 * the editor once and passes it to SetEditInput, and EditComponent returns it typed.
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
    /// <summary>PanelLatLongInput</summary>
    public class PanelLatLongInput : PanelInput
	{
        #region "PanelLatLongInput"

        public PanelLatLongInput(Android.Content.Context context)
          : base(context, 1)
        {
        }

        public PanelLatLongInput(Android.Content.Context context, IAttributeSet attrs)
          : base(context, attrs) { }

        #endregion

        protected override void InitControl(Android.Content.Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);

            // Creation is skipped when an editor is already set, so a repeated InitControl call
            // keeps it.
            if (m_EditInput == null)
            {
                m_EditInput = new LatLongEdit(context);
                m_EditInput.Tag = "tag";
                SetEditInput(context);
            }
		}

		/// <summary>
		/// Returns null while m_EditInput is unset.
		/// </summary>
		public LatLongEdit EditComponent
		{
            get { return (LatLongEdit)m_EditInput; }
		}
	}

}
