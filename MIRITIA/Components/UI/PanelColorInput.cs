/*
 * Builds a labelled-input panel whose editor is a plain Button inside a gray-bordered
 * LinearLayout, used as a color swatch. InitControl overrides the PanelInput setup: it sizes the
 * border panel from the base's width, weight and layout-type settings, then appends it to the
 * base's root panel. The Color property stores an int and paints the button background from it.
 * ButtonColor exposes the button so callers can attach handlers, and Color2ARGB turns an index
 * into the CADColors table into an opaque color.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

using MIRITIA.CoreAndroid;
using MIRITIAComponents;

namespace MIRITIA.Components.UI
{
	public class PanelColorInput : PanelInput
	{     
        private LinearLayout pnlButton;
        private Button m_Button;
        private int m_color;

        /// <summary>
        /// Packed integers looked up by position in Color2ARGB. Every entry is at most 16777215, so
        /// its top byte, which the Color constructor reads as alpha, is zero.
        /// </summary>
        private int[] CADColors = new int[] {16711680, 16776960, 65280, 65535, 255, 16711935, 0, 4276545, 8421504, 16711680, 16755370, 
        12386304, 12418686, 8454144, 8476246, 6815744, 6833477, 5177344, 5190965, 16727808, 16760746, 12398080, 12422526, 8462080, 
        8478806, 6822144, 6835781, 5182208, 5192501, 16744192, 16766122, 12410368, 12426622, 8470528, 8481622, 6829056, 6837829, 
        5187328, 5194293, 16760576, 16771754, 12422400, 12430718, 8478720, 8484438, 6835712, 6840133, 5192448, 5196085, 16776960, 
        16777130, 12434688, 12434814, 8487168, 8487254, 6842368, 6842437, 5197568, 5197621, 12582656, 15400874, 9288960, 11386238, 
        6324480, 7766358, 5138432, 6252613, 3886848, 4804405, 8388352, 13959082, 6208768, 10337662, 4227328, 7045462, 3434496, 
        5662789, 2576128, 4345653, 4194048, 12582826, 3063040, 9289086, 2064640, 6324566, 1665024, 5138501, 1265408, 3886901, 65280, 
        11206570, 48384, 8306046, 33024, 5669206, 26624, 4548677, 20224, 3493685, 65343, 11206591, 48430, 8306061, 33055, 5669216, 
        26649, 4548686, 20243, 3493691, 65407, 11206612, 48478, 8306077, 33088, 5669227, 26676, 4548694, 20263, 3493698, 65471, 
        11206634, 48525, 8306093, 33120, 5669238, 26702, 4548703, 20283, 3493705, 65535, 11206655, 48573, 8306109, 33153, 5669249, 
        26728, 4548712, 20303, 3493711, 49151, 11201279, 36285, 8302013, 24705, 5666433, 20072, 4546408, 15183, 3492175, 32767, 
        11195647, 24253, 8297917, 16513, 5663617, 13416, 4544104, 10063, 3490383, 16383, 11190271, 11965, 8293821, 8065, 5660801, 
        6504, 4542056, 4943, 3488591, 255, 11184895, 189, 8289981, 129, 5658241, 104, 4539752, 79, 3487055, 4129023, 12561151, 
        3014845, 9273021, 2031745, 6313601, 1638504, 5129576, 1245263, 3880271, 8323327, 13937407, 6160573, 10321597, 4194433, 
        7034497, 3407976, 5653864, 2555983, 4339023, 12517631, 15379199, 9240765, 11370173, 6291585, 7755393, 5111912, 6243688, 
        3866703, 4797775, 16711935, 16755455, 12386493, 12418749, 8454273, 8476289, 6815848, 6833512, 5177423, 5190991, 16711871, 
        16755434, 12386445, 12418733, 8454240, 8476278, 6815822, 6833503, 5177403, 5190985, 16711807, 16755412, 12386398, 12418717, 
        8454208, 8476267, 6815796, 6833494, 5177383, 5190978, 16711743, 16755391, 12386350, 12418701, 8454175, 8476256, 6815769, 
        6833486, 5177363, 5190971, 3355443, 5263440, 6908265, 8553090, 12500670, 0, 16777215};

		/// <summary>
		/// This constructor is for creating the panel in code: it passes 1.0f where the XML
		/// constructor passes the attribute set.
		/// </summary>
		public PanelColorInput(Context context) : base(context, 1.0f)
		{			
		}

		public PanelColorInput(Context context, IAttributeSet attrs) : base(context, attrs)
		{			
		}

		// Funzioni relative alla gestione interna
        protected override void InitControl(Context context, IAttributeSet attrs)
        {
			// Runs the base setup before this code reads m_EditWidth, m_EditWeight, m_layouttype
			// and m_panel_root.
			base.InitControl (context, attrs);

            // The color starts at 0 without going through the setter, so the button keeps its
            // default background until Color is assigned.
            m_color = 0;
			pnlButton = new LinearLayout(context);
            m_Button = new Button(context);

            // An empty m_EditWidth leaves the width at 0 pixels; otherwise the string is converted
            // using the display metrics.
            int iWidthInPixel = 0;
            if (m_EditWidth != "")
            {
                iWidthInPixel = DimensionConverter.StringToDimensionPixelSize(m_EditWidth, Resources.DisplayMetrics);
            }

            LinearLayout.LayoutParams pnl_Param;
            // In a horizontal layout the swatch takes the configured width, which is 0 when none
            // was given, so only a nonzero weight gives it room. In a vertical layout it spans the
            // full row. Both use the panelcolor_height dimension as height.
            if (this.m_layouttype == PanelInput.InputLayoutType.itHorizontal)
            {
                pnl_Param = new LinearLayout.LayoutParams(iWidthInPixel, Resources.GetDimensionPixelSize(Resource.Dimension.panelcolor_height));
            }
            else
            {
                pnl_Param = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, Resources.GetDimensionPixelSize(Resource.Dimension.panelcolor_height));             
            }

            // A weight of 0 leaves the default weight of the new LayoutParams in place.
            if (m_EditWeight != 0)
            {
                pnl_Param.Weight = m_EditWeight;
            }

            // Crea la gerarchia
			pnlButton.SetBackgroundColor(Android.Graphics.Color.Gray);
			// The 2-pixel padding lets the gray background show around the button as a border,
			// because the button fills the rest of the panel.
			pnlButton.SetPadding(2, 2, 2, 2);
            pnlButton.LayoutParameters = pnl_Param;

			// A new params object is created, so pnlButton keeps the one assigned above; this one
			// makes the button fill the whole padded area.
			pnl_Param = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
            pnlButton.AddView(m_Button);
            m_Button.LayoutParameters = pnl_Param;

            // The swatch is added after whatever the base has already put into m_panel_root.
            m_panel_root.AddView(pnlButton);           
        }

        /// <summary>
        /// iColor is an index into CADColors and must be within its bounds. The table entries have
        /// a zero alpha byte, so A is set to 255 to make the color opaque. Example: index 0 yields
        /// the entry 16711680 with alpha 255.
        /// </summary>
        private Android.Graphics.Color Color2ARGB(int iColor)
        {
            Android.Graphics.Color c = new Android.Graphics.Color(this.CADColors[iColor]);
            c.A = 255;
            return c;
        }

        public Button ButtonColor
        {
            get
            {
                return m_Button;
            }
        }

		/// <summary>
		/// Get returns the stored int unchanged. Set passes the int straight to the Color
		/// constructor, so its top byte becomes the alpha of the button background; the value does
		/// not go through Color2ARGB or the table.
		/// </summary>
		public int Color
		{
			get
			{
				return m_color;
			}
			set
			{
				// Determina il colore
                m_color = value;
				this.m_Button.SetBackgroundColor(new Android.Graphics.Color(m_color));
			}
		}
	}
}
