/*
 * Plain coloured line view. OnMeasure forces its thickness, while its length and margins come from
 * the LinearLayout parameters that InitControl assigns. A horizontal separator fills the parent's
 * width and is m_size pixels tall; a vertical one fills the parent's height and is m_size pixels
 * wide. Settings come either from constructor arguments or, when inflated from XML, from the
 * Separator styleable.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using MIRITIAComponents;

namespace MIRITIA.Components.UI
{
    public class Separator : View
    {
        /// <summary>
        /// orizontal is 0 and vertical is 1, which matches the integer read from the type
        /// attribute.
        /// </summary>
        public enum SeparatorOriantation
        {
            orizontal,
            vertical
        };
        private SeparatorOriantation m_orientation;

        /// <summary>
        /// Thickness of the line in pixels, 1 unless given.
        /// </summary>
        private int m_size = 1;
        private Color m_color = Color.White;
        /// <summary>
        /// Margins are set only by the code constructors; the XML constructors leave them at 0.
        /// </summary>
        private int m_margin_top;
        private int m_margin_bottom;
        private int m_margin_left;
        private int m_margin_right;

        public Separator(Context context) :
            base(context)
        {
            InitControl(context, null);
        }
        /// <summary>
        /// The same margin goes into all four fields, but a horizontal separator applies only the
        /// top and bottom ones.
        /// </summary>
        public Separator(Context context, SeparatorOriantation orientation, int size, Color color, int margin) : base(context)
        {
            m_size = size;
            m_color = color;
            m_orientation = orientation;
            m_margin_top = margin;
            m_margin_bottom = margin;
            m_margin_left = margin;
            m_margin_right = margin;
            InitControl(context, null);

        }
        /// <summary>
        /// Left and right margins are fixed at 0 here.
        /// </summary>
        public Separator(Context context, SeparatorOriantation orientation, int size, Color color, int margintop, int marginbottom) : base(context)
        {
            m_size = size;
            m_color = color;
            m_orientation = orientation;
            m_margin_top = margintop;
            m_margin_bottom = marginbottom;
            m_margin_left = 0;
            m_margin_right = 0;
            InitControl(context, null);

        }
        public Separator(Context context, IAttributeSet attrs) :
            base(context, attrs)
        {
            InitControl(context, attrs);
        }
        public Separator(Context context, IAttributeSet attrs, int defStyle) :
            base(context, attrs, defStyle)
        {
            InitControl(context, attrs);
        }

        private void InitControl(Context context, IAttributeSet attrs)
        {
            if (attrs != null)
            {
                global::Android.Content.Res.TypedArray a =
                    context.ObtainStyledAttributes(attrs, Resource.Styleable.Separator);
                // Missing attributes give a horizontal, white, 1-pixel line.
                m_orientation = (SeparatorOriantation)a.GetInt(Resource.Styleable.Separator_type, 0);
                m_color = a.GetColor(Resource.Styleable.Separator_color, (int)Color.White);
                m_size = a.GetInt(Resource.Styleable.Separator_size, 1);
                a.Recycle();
            }

            LinearLayout.LayoutParams p;
            // A horizontal line takes only the top and bottom margins; a vertical line takes all
            // four.
            if (m_orientation == SeparatorOriantation.orizontal)
            {
                p = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.FillParent, LinearLayout.LayoutParams.WrapContent);
                p.SetMargins(0, m_margin_top, 0, m_margin_bottom);
            }
            else
            {
                p = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.FillParent);
                p.SetMargins(m_margin_left, m_margin_top, m_margin_right, m_margin_bottom);
            }
            this.LayoutParameters = p;
            this.SetBackgroundColor(m_color);
        }

        public int Size
        {
            get
            {
                return m_size;
            }
            // RequestLayout makes OnMeasure run again with the new thickness.
            set
            {
                m_size = value;
                    this.RequestLayout();
            }
        }

        /// <summary>
        /// Only the cross axis is forced, and the other axis keeps the parent's spec. Example: a
        /// horizontal line of size 2 in a parent that gives it exactly 300 pixels of width measures
        /// 300 by 2.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            if (m_orientation == SeparatorOriantation.orizontal)
                base.OnMeasure(widthMeasureSpec, MeasureSpec.MakeMeasureSpec(m_size, MeasureSpecMode.Exactly));
            else
                base.OnMeasure(MeasureSpec.MakeMeasureSpec(m_size, MeasureSpecMode.Exactly), heightMeasureSpec);
        }
    }
}
