/*
 * Wraps an AzimuthEdit in the shared PanelInput layout. InitControl runs the base setup, creates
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
    /// <summary>PanelAzimuthInput</summary>
    public class PanelAzimuthInput : PanelInput
	{
        #region "PanelAzimuthInput"

        public PanelAzimuthInput(Android.Content.Context context)
          : base(context, 1)
        {
        }

        public PanelAzimuthInput(Android.Content.Context context, IAttributeSet attrs)
          : base(context, attrs) { }

        #endregion

        protected override void InitControl(Android.Content.Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);
            // The editor is built only when none is set yet, so a repeated InitControl call keeps
            // the existing one.
            if (m_EditInput == null)
            {
                m_EditInput = new AzimuthEdit(context);
                m_EditInput.Tag = "tag";
                SetEditInput(context);
            }
		}

		/// <summary>
		/// Returns null while m_EditInput is unset, and the cast throws if it holds anything other
		/// than an AzimuthEdit.
		/// </summary>
		public AzimuthEdit EditComponent
		{
            get { return (AzimuthEdit)m_EditInput; }
		}
	}

}
