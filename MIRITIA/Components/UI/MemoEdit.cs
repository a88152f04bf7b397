/*
 * Provides a text edit that is multi-line, three lines tall and aligned to the top left. It
 * overrides the TextEdit init hook, which every base constructor calls, and reapplies its line
 * settings after the dialog keyboard is shown.
 */
namespace MIRITIA.Components.UI
{
    using Android.Content;
    using Android.Util;
    using Android.Text;
    using Android.Views;

    /// <summary>
    /// Class that represents a Non-resizable Memo control.
    /// </summary>
    public class MemoEdit : TextEdit
    {
        #region Constructors/Inits
        public MemoEdit(Context context) :
            base(context)
        {
        }

        public MemoEdit(Context context, IAttributeSet attrs) :
            base(context, attrs)
        {
        }

        public MemoEdit(Context context, IAttributeSet attrs, int defStyle) :
            base(context, attrs, defStyle)
        {
        }

        protected override void InitControl()
        {
            // The base runs first, and its gravity and input type are then overwritten here.
            base.InitControl();
            Gravity = GravityFlags.Top | GravityFlags.Left;
            InputType = InputTypes.ClassText | InputTypes.TextFlagMultiLine;
            this.SetLines(3);
            this.SetSingleLine(false);
        }
        #endregion

        /// <summary>
        /// Called after the keyboard is shown
        /// </summary>
        public override void AfterShowKeyboard()
        {
            // TextEdit's dialog keyboard path sets InputType to Null before this is called, so the
            // multi-line, three-line layout is applied again here.
            base.AfterShowKeyboard();
            this.SetLines(3);
            this.SetSingleLine(false);
        }
    }
}
