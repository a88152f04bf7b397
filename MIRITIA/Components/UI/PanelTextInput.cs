/*
 * Builds a family of input panels, each a PanelInput subclass that differs mainly in which editor
 * control it creates. Every subclass overrides InitControl the same way: run the base
 * initialisation, put a new editor of its own type into the shared m_EditInput field, give that
 * editor the same Tag literal, then call SetEditInput. Because SetEditInput comes last,
 * m_EditInput already holds the tagged editor when it runs. A typed EditComponent or
 * ComboComponent property casts the shared field back to the concrete editor type for callers.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using MIRITIA.Components;
using MIRITIA.Components.UI;

namespace MIRITIA.Components.UI
{
    /// <summary>
    /// Panel holding a TextEdit. It can be built with an edit weight, with a PanelInputLayout, or
    /// from XML attributes.
    /// </summary>
    public class PanelTextInput : PanelInput
    {
        /// <summary>
        /// The weight defaults to 1.0, the same value most other panels here pass to the base
        /// constructor.
        /// </summary>
        public PanelTextInput(Context context, float editWeight = 1.0f) : base(context, editWeight)
        {

        }

        /// <summary>
        /// Lets the caller choose the panel arrangement through a PanelInputLayout instead of a
        /// weight.
        /// </summary>
        public PanelTextInput(Context context, PanelInputLayout layout) : base(context, layout)
        {
            
        }

        /// <summary>
        /// Used when Android inflates the panel from an XML layout; the attribute set is forwarded
        /// unchanged.
        /// </summary>
        public PanelTextInput(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        /// <summary>
        /// A TextEdit is created only while m_EditInput is still null. If an editor is already
        /// present, it is kept and SetEditInput is not called again for it.
        /// </summary>
        protected override void InitControl(Context context, IAttributeSet attrs)
        {
            // Base initialisation runs before the null check, so whatever the base leaves in
            // m_EditInput decides whether a new editor is made.
            base.InitControl(context, attrs);
            if (m_EditInput == null)
            {
                m_EditInput = new TextEdit(context);
                m_EditInput.Tag = "tag";

                // Called only after m_EditInput holds the tagged editor.
                SetEditInput(context);
            }
        }

        /// <summary>
        /// Plain cast of the shared field. It yields null while no editor is set and throws
        /// InvalidCastException if m_EditInput holds something other than a TextEdit.
        /// </summary>
        public TextEdit EditComponent
        {
            get => (TextEdit)m_EditInput;
        }
    }

    /// <summary>
    /// Panel holding a multi-line MemoEdit. Apart from the XML constructor, it has only the context
    /// constructor, which fixes the weight at 1.0.
    /// </summary>
    public class PanelMemoInput : PanelInput
    {
        public PanelMemoInput(Context context) : base(context, 1.0f)
        {
        }

        public PanelMemoInput(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        /// <summary>
        /// Uses the same null guard as PanelTextInput, so an existing editor survives a repeated
        /// call.
        /// </summary>
        protected override void InitControl(Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);
            if (m_EditInput == null)
            {
                m_EditInput = new MemoEdit(context);
                m_EditInput.Tag = "tag";

                SetEditInput(context);
            }
        }

        /// <summary>
        /// Same null and cast behaviour as the other EditComponent getters, typed as MemoEdit.
        /// </summary>
        public MemoEdit EditComponent
        {
            get => (MemoEdit)m_EditInput;
        }
    }
    /// <summary>
    /// Panel holding a PhoneEdit, created under the same null guard as the text and memo panels.
    /// </summary>
    public class PanelPhoneInput : PanelInput
    {
        public PanelPhoneInput(Context context) : base(context, 1.0f)
        {
        }

        public PanelPhoneInput(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        protected override void InitControl(Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);
            if (m_EditInput == null)
            {
                m_EditInput = new PhoneEdit(context);
                m_EditInput.Tag = "tag";

                SetEditInput(context);
            }
        }

        /// <summary>
        /// Throws InvalidCastException if the field was replaced by a non-PhoneEdit control.
        /// </summary>
        public PhoneEdit EditComponent
        {
            get => (PhoneEdit)m_EditInput;
        }
    }

    /// <summary>
    /// Panel holding an IPEdit. It is the last panel in this group whose InitControl checks for an
    /// existing editor.
    /// </summary>
    public class PanelIPInput : PanelInput
    {
        public PanelIPInput(Context context) : base(context, 1.0f)
        {
        }

        public PanelIPInput(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        /// <summary>
        /// Creates the IPEdit only when none exists yet, then hands it to SetEditInput.
        /// </summary>
        protected override void InitControl(Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);
            if (m_EditInput == null)
            {
                m_EditInput = new IPEdit(context);
                m_EditInput.Tag = "tag";

                SetEditInput(context);
            }
        }

        public IPEdit EditComponent
        {
            get => (IPEdit)m_EditInput;
        }
    }
    /// <summary>
    /// Panel holding an IntegerEdit. From here on, InitControl has no null check.
    /// </summary>
    public class PanelIntegerInput : PanelInput
    {
        public PanelIntegerInput(Context context) : base(context, 1.0f)
        {
        }

        public PanelIntegerInput(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        /// <summary>
        /// Each call replaces m_EditInput with a fresh IntegerEdit, even if an editor was already
        /// assigned, and calls SetEditInput again.
        /// </summary>
        protected override void InitControl(Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);
            m_EditInput = new IntegerEdit(context);
            m_EditInput.Tag = "tag";

            SetEditInput(context);
        }

        public IntegerEdit EditComponent
        {
            get => (IntegerEdit)m_EditInput;
        }
    }
    /// <summary>
    /// Panel holding an IntegerEditButton, an integer editor built as a button-style control.
    /// </summary>
    public class PanelIntegerButtonInput : PanelInput
    {
        public PanelIntegerButtonInput(Context context) : base(context, 1.0f)
        {
        }

        public PanelIntegerButtonInput(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        /// <summary>
        /// Like PanelIntegerInput, this always creates a new editor, but it also adjusts text
        /// alignment before registering it.
        /// </summary>
        protected override void InitControl(Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);
            m_EditInput = new IntegerEditButton(context);
            m_EditInput.Tag = "tag";
            ((TextView)m_EditInput).Gravity = GravityFlags.CenterVertical | GravityFlags.Left;
            
            // The gravity set just above centres the text vertically and aligns it left, and it is
            // applied before SetEditInput runs. The cast throws unless the editor is a TextView.
            SetEditInput(context);
        }

        public IntegerEditButton EditComponent
        {
            get => (IntegerEditButton)m_EditInput;
        }
    }

    /// <summary>
    /// Panel holding a DoubleEdit for decimal numbers. It unconditionally replaces any earlier
    /// editor.
    /// </summary>
    public class PanelDoubleInput : PanelInput
    {
        public PanelDoubleInput(Context context) : base(context, 1.0f)
        {
        }

        public PanelDoubleInput(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        protected override void InitControl(Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);
            m_EditInput = new DoubleEdit(context);
            m_EditInput.Tag = "tag";

            SetEditInput(context);
        }

        public DoubleEdit EditComponent
        {
            get => (DoubleEdit)m_EditInput;
        }
    }
    /// <summary>
    /// Button-style counterpart of PanelDoubleInput.
    /// </summary>
    public class PanelDoubleButtonInput : PanelInput
    {
        public PanelDoubleButtonInput(Context context) : base(context, 1.0f)
        {
        }

        public PanelDoubleButtonInput(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        protected override void InitControl(Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);
            m_EditInput = new DoubleEditButton(context);
            m_EditInput.Tag = "tag";
            ((TextView)m_EditInput).Gravity = GravityFlags.CenterVertical | GravityFlags.Left;

            // Reached after the same TextView cast and vertical-centre, left alignment used by
            // PanelIntegerButtonInput.
            SetEditInput(context);
        }

        public DoubleEditButton EditComponent
        {
            get => (DoubleEditButton)m_EditInput;
        }
    }
    /// <summary>
    /// Panel holding a DistanceEdit. It is the only panel here that stores its weight argument
    /// itself.
    /// </summary>
    public class PanelDistanceInput : PanelInput
    {
        /// <summary>
        /// The base constructor always receives 1.0. The caller's editWeight is written to
        /// m_EditWeight only after the base constructor returns, so code run inside the base
        /// constructor sees the 1.0 path, not the argument. For example, passing 0.5 still runs the
        /// base constructor with 1.0, then sets the field to 0.5.
        /// </summary>
        public PanelDistanceInput(Context context, float editWeight = 1.0f) : base(context, 1.0f)
        {
            m_EditWeight = editWeight;
        }

        public PanelDistanceInput(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        protected override void InitControl(Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);
            // Always a new DistanceEdit, regardless of any editor already present.
            m_EditInput = new DistanceEdit(context);
            m_EditInput.Tag = "tag";

            SetEditInput(context);
        }

        public DistanceEdit EditComponent
        {
            get => (DistanceEdit)m_EditInput;
        }
    }
    /// <summary>
    /// Button-style distance panel. Unlike PanelDistanceInput, it has no weight parameter.
    /// </summary>
    public class PanelDistanceButtonInput : PanelInput
    {
        public PanelDistanceButtonInput(Context context) : base(context, 1.0f)
        {
        }

        public PanelDistanceButtonInput(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        protected override void InitControl(Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);
            m_EditInput = new DistanceEditButton(context);
            m_EditInput.Tag = "tag";

            SetEditInput(context);
        }

        public DistanceEditButton EditComponent
        {
            get => (DistanceEditButton)m_EditInput;
        }
    }
    /// <summary>
    /// Panel holding an AzimuthEditButton, following the unconditional create-tag-register
    /// sequence.
    /// </summary>
    public class PanelAzimuthButtonInput : PanelInput
    {
        public PanelAzimuthButtonInput(Context context) : base(context, 1.0f)
        {
        }

        public PanelAzimuthButtonInput(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        protected override void InitControl(Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);
            m_EditInput = new AzimuthEditButton(context);
            m_EditInput.Tag = "tag";

            SetEditInput(context);
        }

        public AzimuthEditButton EditComponent
        {
            get => (AzimuthEditButton)m_EditInput;
        }
    }
    /// <summary>
    /// Panel holding an UpDownDistanceEdit.
    /// </summary>
    public class PanelUpDownDistanceInput : PanelInput
    {
        public PanelUpDownDistanceInput(Context context) : base(context, 1.0f)
        {
        }

        public PanelUpDownDistanceInput(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        protected override void InitControl(Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);
            m_EditInput = new UpDownDistanceEdit(context);
            m_EditInput.Tag = "tag";

            SetEditInput(context);
        }

        public UpDownDistanceEdit EditComponent
        {
            get => (UpDownDistanceEdit)m_EditInput;
        }
    }

    /// <summary>
    /// Panel holding a StationEdit, with the same two constructors as the numeric panels.
    /// </summary>
    public class PanelStationInput : PanelInput
    {
        public PanelStationInput(Context context) : base(context, 1.0f)
        {
        }

        public PanelStationInput(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        protected override void InitControl(Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);
            m_EditInput = new StationEdit(context);
            m_EditInput.Tag = "tag";

            SetEditInput(context);
        }

        public StationEdit EditComponent
        {
            get => (StationEdit)m_EditInput;
        }
    }
    /// <summary>
    /// Up-down variant of PanelStationInput, holding an UpDownStationEdit.
    /// </summary>
    public class PanelUpDownStationInput : PanelInput
    {
        public PanelUpDownStationInput(Context context) : base(context, 1.0f)
        {
        }

        public PanelUpDownStationInput(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        protected override void InitControl(Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);
            m_EditInput = new UpDownStationEdit(context);
            m_EditInput.Tag = "tag";

            SetEditInput(context);
        }

        public UpDownStationEdit EditComponent
        {
            get => (UpDownStationEdit)m_EditInput;
        }
    }
    /// <summary>
    /// Panel holding an UpDownAzimuthEdit.
    /// </summary>
    public class PanelUpDownAzimuthInput : PanelInput
    {
        public PanelUpDownAzimuthInput(Context context) : base(context, 1.0f)
        {
        }

        public PanelUpDownAzimuthInput(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        protected override void InitControl(Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);
            m_EditInput = new UpDownAzimuthEdit(context);
            m_EditInput.Tag = "tag";

            SetEditInput(context);
        }

        public UpDownAzimuthEdit EditComponent
        {
            get => (UpDownAzimuthEdit)m_EditInput;
        }
    }
    /// <summary>
    /// Panel holding an AreaEdit.
    /// </summary>
    public class PanelAreaInput : PanelInput
    {
        public PanelAreaInput(Context context) : base(context, 1.0f)
        {
        }

        public PanelAreaInput(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        protected override void InitControl(Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);
            m_EditInput = new AreaEdit(context);
            m_EditInput.Tag = "tag";

            SetEditInput(context);
        }

        public AreaEdit EditComponent
        {
            get => (AreaEdit)m_EditInput;
        }
    }

    /// <summary>
    /// Despite its Edit suffix, this is a panel like the others. It wraps an AngleEdit and exposes
    /// it through EditComponent.
    /// </summary>
    public class PanelAngleEdit : PanelInput
    {
        public PanelAngleEdit(Context context) : base(context, 1.0f)
        {
        }

        public PanelAngleEdit(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        protected override void InitControl(Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);
            m_EditInput = new AngleEdit(context);
            m_EditInput.Tag = "tag";

            SetEditInput(context);
        }

        public AngleEdit EditComponent
        {
            get => (AngleEdit)m_EditInput;
        }
    }
    /// <summary>
    /// Panel holding a TextEditButton. Like PanelTextInput, it also accepts a PanelInputLayout, but
    /// its InitControl always creates a new editor.
    /// </summary>
    public class PanelTextButtonInput : PanelInput
    {
        public PanelTextButtonInput(Context context) : base(context, 1.0f)
        {
        }

        public PanelTextButtonInput(Context context, PanelInputLayout layout) : base(context, layout)
        {

        }

        public PanelTextButtonInput(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        protected override void InitControl(Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);
            m_EditInput = new TextEditButton(context);
            m_EditInput.Tag = "tag";

            SetEditInput(context);
        }

        public TextEditButton EditComponent
        {
            get => (TextEditButton)m_EditInput;
        }
    }
    /// <summary>
    /// Panel holding a Combo selector. Its typed accessor is named ComboComponent rather than
    /// EditComponent.
    /// </summary>
    public class PanelComboInput : PanelInput
    {
        public PanelComboInput(Context context) : base(context, 1.0f)
        {
        }

        public PanelComboInput(Context context, PanelInputLayout layout) : base(context, layout)
        {

        }

        public PanelComboInput(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        protected override void InitControl(Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);
            m_EditInput = new Combo(context);
            m_EditInput.Tag = "tag";

            SetEditInput(context);
        }

        /// <summary>
        /// Casts the shared field to Combo, and throws InvalidCastException if another control type
        /// is stored there.
        /// </summary>
        public Combo ComboComponent
        {
            get => (Combo)m_EditInput;
        }
    }
    /// <summary>
    /// Panel holding a ComboInput, with the same three constructors as PanelComboInput.
    /// </summary>
    public class PanelComboInputActionButton : PanelInput
    {
        public PanelComboInputActionButton(Context context) : base(context, 1.0f)
        {
        }

        public PanelComboInputActionButton(Context context, PanelInputLayout layout) : base(context, layout)
        {

        }

        public PanelComboInputActionButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        /// <summary>
        /// Always replaces m_EditInput with a new ComboInput before SetEditInput runs.
        /// </summary>
        protected override void InitControl(Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);
            m_EditInput = new ComboInput(context);
            m_EditInput.Tag = "tag";

            SetEditInput(context);
        }

        /// <summary>
        /// Typed as ComboInput, not Combo, so code written for PanelComboInput.ComboComponent must
        /// change its expected type here.
        /// </summary>
        public ComboInput ComboComponent
        {
            get => (ComboInput)m_EditInput;
        }
    }
}
