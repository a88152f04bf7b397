/*
 * Wraps an UpDownIntegerEdit in the shared PanelInput layout. InitControl runs the base setup,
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
    /// <summary>PanelUpDownIntegerInput</summary>
    public class PanelUpDownIntegerInput : PanelInput
	{
        #region "PanelUpDownIntegerInput"

        public PanelUpDownIntegerInput(Android.Content.Context context)
          : base(context, 1)
        {
        }

        public PanelUpDownIntegerInput(Android.Content.Context context, IAttributeSet attrs)
          : base(context, attrs) { }

        #endregion

        protected override void InitControl(Android.Content.Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);

            // There is no null check, so each InitControl call assigns a new editor instead of
            // keeping an existing one.
            m_EditInput = new UpDownIntegerEdit(context);
            m_EditInput.Tag = "tag";
            SetEditInput(context);

		}

		public UpDownIntegerEdit EditComponent
		{
            get { return (UpDownIntegerEdit)m_EditInput; }
		}

	}
}
