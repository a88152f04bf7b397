/*
 * Wraps an UpDownSlopeEdit in the shared PanelInput layout. InitControl runs the base setup,
 * creates the editor and passes it to SetEditInput, and EditComponent returns it typed.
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
    /// <summary>PanelUpDownSlopeInput</summary>
    public class PanelUpDownSlopeInput : PanelInput
    {
        #region "PanelUpDownSlopeInput"

        public PanelUpDownSlopeInput(Android.Content.Context context)
          : base(context, 1)
        {
        }

        public PanelUpDownSlopeInput(Android.Content.Context context, IAttributeSet attrs)
          : base(context, attrs) { }

        #endregion

        protected override void InitControl(Android.Content.Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);

            // There is no null check, so each InitControl call assigns a new editor instead of
            // keeping an existing one.
            m_EditInput = new UpDownSlopeEdit(context);
            m_EditInput.Tag = "tag";
            SetEditInput(context);

		}

		public UpDownSlopeEdit EditComponent
		{
            get { return (UpDownSlopeEdit)m_EditInput; }
		}

	}
}
