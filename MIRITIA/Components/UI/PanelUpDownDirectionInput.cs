/*
 * Pairs a DistanceEdit with an UpDowntDirectionButton in the panel root. InitControl builds the
 * editor through SetEditInput. It then reads the button's width and weight from the PanelInput
 * styleable attributes and sizes the button from those and the panel's layout type. Last, it
 * appends the button to m_panel_root. EditComponent and UpDownButton expose the two views.
 */
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Content.Res;
using MIRITIA.CoreAndroid;
using MIRITIAComponents;

namespace MIRITIA.Components.UI
{
    /// <summary>PanelUpDownDirectionInput</summary>
    public class PanelUpDownDirectionInput : PanelInput
    {
        /// <summary>
        /// Created together with the editor in InitControl, so it stays null if an editor already
        /// existed when InitControl ran.
        /// </summary>
        UpDowntDirectionButton btnUpDown;

        #region "PanelUpDownDirectionInput"

        public PanelUpDownDirectionInput(Android.Content.Context context)
          : base(context, 1)
        {
        }

        public PanelUpDownDirectionInput(Android.Content.Context context, IAttributeSet attrs)
          : base(context, attrs) { }

        #endregion
        protected override void InitControl(Android.Content.Context context, IAttributeSet attrs)
        {
            base.InitControl(context, attrs);
            if (m_EditInput == null)
            {
                m_EditInput = new DistanceEdit(context);
                m_EditInput.Tag = "tag";

                SetEditInput(context);

                float btnWeight = 0;
                string btnWidth = "";
                int width = 0;
                // Without attributes the button keeps weight 0 and an empty width, which gives
                // wrap-content sizing in horizontal layout.
                if (attrs != null)
                {
                    //Atributos input
                    TypedArray a = context.ObtainStyledAttributes(attrs, Resource.Styleable.PanelInput);

                    btnWidth = a.GetString(Resource.Styleable.PanelInput_buttondirectionwidth);
                    btnWeight = a.GetFloat(Resource.Styleable.PanelInput_buttondirectionweight, 0);

                    // The TypedArray is recycled once both values are read, as Android requires.
                    a.Recycle();
                }

                btnUpDown = new UpDowntDirectionButton(context);

                // GetString returns null for an absent attribute, and IsNullOrEmpty treats that
                // like an empty string, leaving width at 0.
                if (!string.IsNullOrEmpty(btnWidth))
                {
                    width = DimensionConverter.StringToDimensionPixelSize(btnWidth, Resources.DisplayMetrics);
                }

                LinearLayout.LayoutParams layoutparams;
                
                // In horizontal layout with a weight, the button gets the attribute width (0 if
                // none) plus the weight below. In horizontal layout without a weight, it wraps its
                // content. In vertical layout it spans the full width.
                if (m_layouttype == PanelInputLayout.Horizontal)
                {
                    if (btnWeight != 0)
                    {
                        layoutparams = new LinearLayout.LayoutParams(width, ViewGroup.LayoutParams.WrapContent);
                    }
                    else
                    {
                        layoutparams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                    }
                }
                else//vertical
                {
                    layoutparams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                }

                // The weight is applied only when the editor has one too. For example,
                // m_EditWeight 2 with btnWeight 0.5 gives the button weight 0.5. m_EditWeight 0
                // leaves it at 0.
                if (m_EditWeight != 0 && btnWeight != 0)
                {
                    layoutparams.Weight = btnWeight;
                }

                // An 8 dp left margin keeps the button apart from the view before it in the root.
                layoutparams.SetMargins(DimensionConverter.DPToPixel(context, 8), 0, 0, 0);
                btnUpDown.LayoutParameters = layoutparams;

                m_panel_root.AddView(btnUpDown);
                
            }
        }

        public DistanceEdit EditComponent
        {
            get { return (DistanceEdit)m_EditInput; }
        }

     
        public UpDowntDirectionButton UpDownButton
        {
            get
            {
                return btnUpDown;
            }
        }
    }
}
