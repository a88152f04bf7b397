/*
 * Builds a labelled input row as an abstract LinearLayout: it inflates either a horizontal or a
 * vertical layout holding a caption label, a caption button and a panel row, and appends a
 * separator line below them. Settings come from XML attributes when present, otherwise from
 * constructor arguments and field defaults. A subclass creates its input view, stores it in
 * m_EditInput and calls SetEditInput, which styles and sizes the view, copies the caption into it
 * and adds it to the panel row. The caption shows either as a label or as a button, and
 * CaptionType and Caption_Visibility both settle which one is shown through DoSetCaption.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Views.InputMethods;
using MIRITIAComponents;

namespace MIRITIA.Components.UI
{
    public abstract class PanelInput : LinearLayout
    {
        /// <summary>
        /// Event launch when the caption button is clicked.
        /// </summary>
        public event EventHandler_CaptionButtonClick OnCaptionButtonClick;

        private Context m_context;
        private TextView m_lbCaption;
        private LinearLayout m_root;
        protected LinearLayout m_panel_root;
        protected LinearLayout m_panel_main;

        /// <summary>
        /// Visibility applied to whichever caption form is active (label or button), not to both.
        /// </summary>
        private ViewStates m_bCaption;

        private PanelInputCaptionType m_PanelInputCaptionMode;

        private LinearLayout m_lytBtnCaption;
        private Button m_btnCaption;

        protected PanelInputLayout m_layouttype;

        /// <summary>
        /// Exposes the horizontal layout value as a constant for callers that want it under this
        /// name.
        /// </summary>
        public static class InputLayoutType { public const PanelInputLayout itHorizontal = PanelInputLayout.horizontal; }

        private bool m_ShowCaption = true;
        private string m_Caption = "";
        /// <summary>
        /// Dimension string that SetEditInputBase turns into pixels. With the default weight of 1,
        /// a zero width lets the weight alone decide how much of the row the input takes.
        /// </summary>
        protected string m_EditWidth = "0dp";
        protected float m_EditWeight = 1.0f;
        private bool m_ShowSeparator;
        protected bool m_CaptionCentered;

        protected View m_EditInput;        
        protected Separator m_Separator;
        private int m_SeparatorMarginTop;
        private Color m_Sep_color = Color.Gray;
        private Separator.SeparatorOriantation m_Sep_orientation;        
        private int m_Sep_size = 1;
        protected int m_EditStyle;
        protected int m_CaptionStyle;
        

        /// <summary>
        /// Code-built panel that leaves m_layouttype at its default value and uses the given weight
        /// for the input.
        /// </summary>
        public PanelInput(Context context, float editWeight = 1.0f) : base(context) {
            m_EditWeight = editWeight;
            InitControl(context, null);
        }

        /// <summary>
        /// Code-built panel that chooses the row layout; the input weight keeps its field default
        /// of 1.
        /// </summary>
        public PanelInput(Context context, PanelInputLayout layout) : base(context) {
            m_layouttype = layout;
            InitControl(context, null);
        }

        /// <summary>
        /// Used when the panel is inflated from XML, so the styled attributes override the field
        /// defaults.
        /// </summary>
        public PanelInput(Context context, IAttributeSet attrs) : base(context, attrs) {
            InitControl(context, attrs);
        }

        protected virtual void InitControl(Context context, IAttributeSet attrs)
        {
            m_context = context;
            // Resource default for the separator margin, also used below as the fallback when the
            // XML attribute is absent.
            float sepmarg = this.Resources.GetDimension(Resource.Dimension.default_separator_margintop);
            m_SeparatorMarginTop = (int)sepmarg;

            if (attrs != null) {
                Android.Content.Res.TypedArray styledValues = context.ObtainStyledAttributes(attrs, Resource.Styleable.PanelInput);
                m_ShowCaption = styledValues.GetBoolean(Resource.Styleable.PanelInput_showcaption, true);
                m_EditWidth = styledValues.GetString(Resource.Styleable.PanelInput_editwidth);
                // From XML the weight defaults to 0, so unless editweight is set, SetEditInputBase
                // applies no weight. The code constructors instead keep 1.0.
                m_EditWeight = styledValues.GetFloat(Resource.Styleable.PanelInput_editweight, 0.0f);
                m_layouttype = (PanelInputLayout)styledValues.GetInt(Resource.Styleable.PanelInput_layouttype, 0);
                m_Caption = styledValues.GetString(Resource.Styleable.PanelInput_caption);
                m_CaptionStyle = styledValues.GetResourceId(Resource.Styleable.PanelInput_captionstyle, 0);
                m_CaptionCentered = styledValues.GetBoolean(Resource.Styleable.PanelInput_captioncentered, false);
                m_EditStyle = styledValues.GetResourceId(Resource.Styleable.PanelInput_editstyle, 0);
                m_ShowSeparator = styledValues.GetBoolean(Resource.Styleable.PanelInput_separator, true);
                m_SeparatorMarginTop = (int)styledValues.GetDimension(Resource.Styleable.PanelInput_separatormargintop, sepmarg);
                m_Sep_orientation = (Separator.SeparatorOriantation)styledValues.GetInt(Resource.Styleable.PanelInput_separatortype, 0);
                // From XML the separator color defaults to white, while code-built panels keep the
                // gray field default.
                m_Sep_color = styledValues.GetColor(Resource.Styleable.PanelInput_separatorcolor, (int)Color.White);
                m_Sep_size = styledValues.GetInt(Resource.Styleable.PanelInput_separatorsize, 1);
                // The TypedArray has to be recycled once every value has been read, so all reads
                // stay above this call.
                styledValues.Recycle();
            }

            switch (m_layouttype) {
                case PanelInputLayout.horizontal:
                    // Inflating with attachToRoot true makes the layout's children children of
                    // this panel, which is why the FindViewById calls below find them.
                    Android.Views.LayoutInflater.From(context).Inflate(Resource.Layout.PanelInput, this, true);
                    break;
                case PanelInputLayout.vertical:
                    // A vertical row gives the input the full width (match parent in
                    // SetEditInputBase), so width and weight are cleared.
                    m_EditWidth = "";
                    m_EditWeight = 0.0f;
                    Android.Views.LayoutInflater.From(context).Inflate(Resource.Layout.PanelInput_vertical, this, true);
                    break;
            }

            // 0 is ViewStates.Visible. DoSetCaption is not called here, so the label visibility
            // set from m_ShowCaption below stays until CaptionType or Caption_Visibility changes.
            m_bCaption = 0;
            m_PanelInputCaptionMode = PanelInputCaptionType.Text;            

            m_lbCaption = FindViewById<TextView>(Resource.Id.lbCaption);
            m_root = FindViewById<LinearLayout>(Resource.Id.root);
            m_panel_root = FindViewById<LinearLayout>(Resource.Id.panel_row);           
            m_panel_main = FindViewById<LinearLayout>(Resource.Id.main_row);

            m_lytBtnCaption = FindViewById<LinearLayout>(Resource.Id.lytBtnCaption);
            m_btnCaption = FindViewById<Button>(Resource.Id.btnCaption);
            m_btnCaption.Clickable = true;
            m_btnCaption.Click += btnCaption_Click;
            // Label and button get the same text, so switching the caption mode keeps the shown
            // text.
            m_lbCaption.Text = m_Caption;
            m_btnCaption.Text = m_Caption;

            // m_CaptionStyle is 0 unless the captionstyle attribute or SetCaptionTextAppearance
            // supplied one.
            m_lbCaption.SetTextAppearance(context, m_CaptionStyle);

            if (m_ShowCaption) {
                m_lbCaption.Visibility = Android.Views.ViewStates.Visible;
            } else {
                m_lbCaption.Visibility = Android.Views.ViewStates.Gone;
            }
            if (m_CaptionCentered) {
                m_lbCaption.Gravity = Android.Views.GravityFlags.Center;
            } else {
                m_lbCaption.Gravity = Android.Views.GravityFlags.CenterVertical;
            }
            // Lets long captions wrap onto several lines.
            m_lbCaption.SetSingleLine(false);

            // Built after inflation so it can be appended to m_root behind the inflated children.
            // For code-built panels m_ShowSeparator is false, so the separator starts hidden.
            m_Separator = new Separator(context, m_Sep_orientation, m_Sep_size, m_Sep_color, m_SeparatorMarginTop);
            if (m_ShowSeparator) {
                m_Separator.Visibility = Android.Views.ViewStates.Visible;
            } else {
                m_Separator.Visibility = Android.Views.ViewStates.Gone;
            }

            if (m_Separator != null) {
                m_root.AddView(m_Separator);
            }
        }

        /// <summary>
        /// Raises the caption-button event with no arguments, and only when a handler is attached.
        /// </summary>
        private void btnCaption_Click(object sender, EventArgs e) {
            if (OnCaptionButtonClick!=null) { 
                OnCaptionButtonClick();
            }        
        }

        /// <summary>
        /// Runs after XML inflation of this panel has finished and forces the visible separator to
        /// measure and draw again.
        /// </summary>
        protected override void OnFinishInflate()
        {                     
            base.OnFinishInflate();

            if (m_ShowSeparator && m_Separator!=null) {
                m_Separator.RequestLayout();
                m_Separator.Invalidate();
            }
        }

        /// <summary>
        /// Subclasses call this after assigning m_EditInput. The input is cast to EditText to apply
        /// m_EditStyle, so it must be an EditText or a subclass of it. Nothing happens if the input
        /// or the panel row is missing.
        /// </summary>
        protected virtual void SetEditInput(Context context)
        {
            if (m_EditInput != null && m_panel_root != null) {
                ((EditText)m_EditInput).SetTextAppearance(context, m_EditStyle);
                SetEditInputBase();
            }
        }

        /// <summary>
        /// Builds the input's layout params, pushes the caption into it and appends it to the panel
        /// row. Because AddView rejects a view that already has a parent, this runs once per input.
        /// </summary>
        internal virtual void SetEditInputBase() {
            int editwidth = 0;
            if (m_EditWidth != "") {
                editwidth = MIRITIA.CoreAndroid.DimensionConverter.StringToDimensionPixelSize(m_EditWidth, this.Resources.DisplayMetrics);
            }

            LinearLayout.LayoutParams lyparams;
            // Exact type match, not a subclass test. A SwitchButton gets wrap-content width and
            // height (-2) and no weight, whatever the attributes said.
            if (m_EditInput.GetType() == typeof(MIRITIA.Components.UI.SwitchButton)) {
                m_EditWeight = 0.0f;
                lyparams = new LinearLayout.LayoutParams(-2, -2);
            } else if (m_layouttype == PanelInputLayout.horizontal) {
                // Example: horizontal with "0dp" and weight 1 gives width 0 and weight 1, so the
                // input fills whatever the caption leaves in the row.
                lyparams = new LinearLayout.LayoutParams(editwidth, -2);
            } else {
                lyparams = new LinearLayout.LayoutParams(-1, -2);
            }
            // Zero means no weight is set, so the width from the params alone sizes the input.
            if (m_EditWeight != 0.0f) {
                lyparams.Weight = m_EditWeight;
            }
            SetEditCaption();

            m_EditInput.LayoutParameters = lyparams;
            m_panel_root.AddView(m_EditInput);
        }

        internal void SetEditCaption() {
            if (m_EditInput != null) {
                // Exact type comparisons: only these listed input classes receive the caption, and
                // a subclass of one of them does not.
                if (m_EditInput.GetType() == typeof(MIRITIA.Components.UI.TextEdit) ||
                    m_EditInput.GetType() == typeof(MIRITIA.Components.UI.IntegerEditButton) ||
                    m_EditInput.GetType() == typeof(MIRITIA.Components.UI.DoubleEditButton) ||
                    m_EditInput.GetType() == typeof(MIRITIA.Components.UI.IntegerEdit) ||
                    m_EditInput.GetType() == typeof(MIRITIA.Components.UI.TextEditButton) ||
                    m_EditInput.GetType() == typeof(MIRITIA.Components.UI.DoubleEdit) ||
                    m_EditInput.GetType() == typeof(MIRITIA.Components.UI.DistanceEdit) ||
                    m_EditInput.GetType() == typeof(MIRITIA.Components.UI.DistanceEditButton) ||
                    m_EditInput.GetType() == typeof(MIRITIA.Components.UI.AngleEdit) ||
                    m_EditInput.GetType() == typeof(MIRITIA.Components.UI.AzimuthEdit) ||
                    m_EditInput.GetType() == typeof(MIRITIA.Components.UI.UpDownDoubleEdit) ||
                    m_EditInput.GetType() == typeof(MIRITIA.Components.UI.UpDownIntegerEdit) ||
                    m_EditInput.GetType() == typeof(MIRITIA.Components.UI.UpDownDistanceEdit) ||
                    m_EditInput.GetType() == typeof(MIRITIA.Components.UI.StationEdit) ||
                    m_EditInput.GetType() == typeof(MIRITIA.Components.UI.AreaEdit) ||
                    m_EditInput.GetType() == typeof(MIRITIA.Components.UI.PhoneEdit) ||
                    m_EditInput.GetType() == typeof(MIRITIA.Components.UI.PasswordEdit) ||
                    m_EditInput.GetType() == typeof(MIRITIA.Components.UI.EmailEdit) ||
                    m_EditInput.GetType() == typeof(MIRITIA.Components.UI.MemoEdit) ||
                    m_EditInput.GetType() == typeof(MIRITIA.Components.UI.LatLongEdit) ||
                    m_EditInput.GetType() == typeof(MIRITIA.Components.UI.PFTextEdit) ||
                    m_EditInput.GetType() == typeof(MIRITIA.Components.UI.SlopeEdit) ||
                    m_EditInput.GetType() == typeof(MIRITIA.Components.UI.UpDownSlopeEdit))
                {
                    ((TextEdit)m_EditInput).Caption = m_lbCaption.Text;
                }
            }
        }

        /// <summary>
        /// Fixes the input width to the drawable's intrinsic width and drops the weight so the
        /// width is not stretched. It relies on the LinearLayout params set in SetEditInputBase. A
        /// drawable with no intrinsic size reports -1, which LayoutParams reads as match parent.
        /// </summary>
        public void SetEditWidthFromDrawable(Android.Graphics.Drawables.Drawable resource)
        {
            if (m_EditInput != null) {
                LinearLayout.LayoutParams lyparams = (LinearLayout.LayoutParams)m_EditInput.LayoutParameters;
                lyparams.Width = resource.IntrinsicWidth;
                lyparams.Weight = 0.0f;
                m_EditInput.LayoutParameters = lyparams;
                m_EditInput.RequestLayout();
                m_EditInput.Invalidate();
            }
        }

        /// <summary>
        /// Centers the caption and shifts the panel content up with a negative top padding of 8
        /// pixels.
        /// </summary>
        public void SetCenteredCaption() {
            m_CaptionCentered = true;
            m_lbCaption.Gravity = Android.Views.GravityFlags.Center;
            this.SetPadding(0, -8, 0, 0);
        }

        public void SetCaptionTextAppearance(Context context, int style)
        {
            m_CaptionStyle = style;
            m_lbCaption.SetTextAppearance(context, style);
        }

        public void SetCaptionGravity(GravityFlags gravity) {
            m_lbCaption.Gravity = gravity;
        }

        /// <summary>
        /// Passes the state to the input and the caption button. Disabling greys the label.
        /// Enabling reapplies m_CaptionStyle, which brings back the style's text color over the
        /// gray.
        /// </summary>
        public override bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                if (m_EditInput != null) {
                    m_EditInput.Enabled=value;
                }
                base.Enabled = value;
                m_btnCaption.Enabled = value;
                if (!base.Enabled) {
                    m_lbCaption.SetTextColor(Color.Gray);                   
                } else {
                    m_lbCaption.SetTextAppearance(base.Context, m_CaptionStyle);
                }
            }
        }

        public LinearLayout PanelView
        {
            get { return this.m_panel_root; }
        }

        /// <summary>
        /// The caption is redrawn only when the mode really changes.
        /// </summary>
        public virtual PanelInputCaptionType CaptionType {
            set {
                if (m_PanelInputCaptionMode != value) {
                    m_PanelInputCaptionMode = value;
                    DoSetCaption();
                }
            }
            get { return m_PanelInputCaptionMode; }
        }

        /// <summary>
        /// Setting the text also updates the caption button and, for the matching input types, the
        /// input's own caption, so all three stay in step.
        /// </summary>
        public string Caption
        {
            get { return m_lbCaption.Text; }
            set { m_lbCaption.Text = value;
                m_btnCaption.Text = m_lbCaption.Text;
                SetEditCaption();
            }
        }

        public View SeparatorLine
        {
            get { return m_Separator; }
        }

        /// <summary>
        /// The value is stored and reapplied on every set, even when it is unchanged.
        /// </summary>
        public ViewStates Caption_Visibility {
            get { return m_bCaption; }
            set {
                m_bCaption = value;
                DoSetCaption();                
            }
        }

        /// <summary>
        /// Example: in Button mode with Visible, the label is Gone and the button layout is
        /// Visible. In Text mode with Gone, both caption forms are hidden.
        /// </summary>
        private void DoSetCaption()
        {
            if (m_PanelInputCaptionMode == PanelInputCaptionType.Button) {
                m_lbCaption.Visibility = Android.Views.ViewStates.Gone;
                m_lytBtnCaption.Visibility = m_bCaption;
            } else {
                m_lytBtnCaption.Visibility = Android.Views.ViewStates.Gone;
                m_lbCaption.Visibility = m_bCaption;
                m_lbCaption.RequestLayout();
                m_lbCaption.Invalidate();
            }
        }

        /// <summary>
        /// Requires m_EditInput to be assigned. Unlike Separator_Visibility, there is no null
        /// check.
        /// </summary>
        public ViewStates EditInput_Visibility
        {
            get { return m_EditInput.Visibility; }
            set {
                m_EditInput.Visibility = value;
                m_EditInput.RequestLayout();
                m_EditInput.Invalidate();
            }
        }

        public ViewStates Separator_Visibility
        {
            // Reports Invisible when there is no separator, and a set is then ignored.
            get { if (m_Separator != null) { return m_Separator.Visibility; } else {return ViewStates.Invisible;} }
            set { if (m_Separator != null) { m_Separator.Visibility = value; 
                    m_Separator.RequestLayout();
                    m_Separator.Invalidate();
                } }
        }

        public Color SeparatorColor
        {
            get { return m_Sep_color; }
            // The color is stored and painted onto the separator straight away as its background.
            set { m_Sep_color = value;
                  m_Separator.SetBackgroundColor(m_Sep_color); }
        }

        public int SeparatorSize
        {
            // Delegates to the separator's own Size.
            get { return m_Separator.Size; }
            set { m_Separator.Size = value; }
        }

        public bool CaptionSingleLine {
            // This checks the label's multi-line input flag, so the result is true when the flag
            // is clear.
            get { return (m_lbCaption.InputType & Android.Text.InputTypes.TextFlagMultiLine) != Android.Text.InputTypes.TextFlagMultiLine; }
            // Passing false lets the label wrap, matching the setting made in InitControl.
            set {
                m_lbCaption.SetSingleLine(value);
            }
        }

        public void SetButtonCaptionBackgroundColor(Color color) {
            // Colors the layout around the caption button, not the button itself.
            m_lytBtnCaption.SetBackgroundColor(color);
        }

        public void SetButtonCaptionStyle(Context context, int style, int textStyle) {
            // style is a background drawable resource and textStyle a text appearance, both
            // applied to the caption button.
            m_btnCaption.SetBackgroundResource(style);
            m_btnCaption.SetTextAppearance(context, textStyle);
        }

        public void SetButtonCaptionIcon(int icon) {
            // Puts the icon on the right of the button text at its intrinsic size. The zeros leave
            // the other sides without a drawable.
            m_btnCaption.SetCompoundDrawablesWithIntrinsicBounds(0, 0, icon, 0);
        }

        /// <summary>
        /// margin is in dp and becomes the right margin of the caption-button layout, converted to
        /// pixels. Nothing changes if the layout has no params yet.
        /// </summary>
        public void SetButtonSpaceBetweenInput(int margin=10) {
            if (m_lytBtnCaption.LayoutParameters != null) {
                ((LinearLayout.LayoutParams)m_lytBtnCaption.LayoutParameters).SetMargins(0, 0, MIRITIA.CoreAndroid.DimensionConverter.DPToPixel(m_context, margin), 0);
            }
        }

    }
}
