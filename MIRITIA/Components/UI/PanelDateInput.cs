/*
 * Wraps a DateEdit in the shared PanelInput layout. InitControl runs the base setup, creates the
 * editor once and passes it to SetEditInput, and EditComponent returns it typed.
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
    /// <summary>PanelDateInput</summary>
    public class PanelDateInput : PanelInput
    {
        #region "PanelDateInput"

        public PanelDateInput(Android.Content.Context context)
          : base(context, 1)
        {
        }

        public PanelDateInput(Android.Content.Context context, IAttributeSet attrs)
          : base(context, attrs) { }

        #endregion

        protected override void InitControl(Android.Content.Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);
            // The editor is built only when none exists, so calling InitControl again does not
            // replace it.
            if (m_EditInput == null)
            {
                m_EditInput = new DateEdit(context);
                m_EditInput.Tag = "tag";
                SetEditInput(context);
            }
		}

		/// <summary>
		/// Returns null while m_EditInput is unset.
		/// </summary>
		public DateEdit EditComponent
		{
            get { return (DateEdit)m_EditInput; }
		}
	}

}
