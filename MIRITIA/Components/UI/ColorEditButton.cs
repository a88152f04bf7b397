/*
 * Provides a read-only text field whose right-hand icon and taps both raise OnEditButtonClick, and
 * which shows an indexed color as its background. InitControl makes the field read-only, registers
 * the control as its own click and touch listener, and picks the icon by application style.
 * OnTouch hit-tests touches against that icon's area, and OnClick handles taps elsewhere. The
 * Color property stores a short index and paints the background through CADColor2ARGB, which looks
 * the index up in the CADColors table.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Text;
using Android.Views;
using Android.Util;
using Android.App;
using Android.Graphics;
using Android.Content.PM;
using MIRITIAComponents;


namespace MIRITIA.Components.UI
{
	public class ColorEditButton : TextEdit, View.IOnTouchListener, View.IOnClickListener
	{
		#region Private Members

		/// <summary>
		/// Holds a table index, not a color value; CADColor2ARGB turns it into the ARGB value that
		/// is painted.
		/// </summary>
		private short m_colorValue;
		private List<int> colors;
		#endregion Private Members

		#region Protected Members

		protected Android.Graphics.Drawables.Drawable m_drawableRight;

		#endregion Protected Members

		#region Events

		/// <summary>
		/// Raised from OnClick for read-only taps and from OnTouch when a touch is released on the
		/// icon.
		/// </summary>
		public event System.EventHandler OnEditButtonClick;

		#endregion Events

		#region CAD Colors Array

		/// <summary>
		/// Holds packed RGB values with no alpha byte; CADColor2ARGB reads entries by index and
		/// adds full opacity.
		/// </summary>
		private int[] CADColors = new int[]{
			0xFF0000,0xFFFF00,0x00FF00,0x00FFFF,0x0000FF,0xFF00FF,0x000000,0x414141,0x808080,
			0xFF0000,0xFFAAAA,0xBD0000,0xBD7E7E,0x810000,0x815656,0x680000,0x684545,0x4F0000,0x4F3535,
			0xFF3F00,0xFFBFAA,0xBD2E00,0xBD8D7E,0x811F00,0x816056,0x681900,0x684E45,0x4F1300,0x4F3B35,
			0xFF7F00,0xFFD4AA,0xBD5E00,0xBD9D7E,0x814000,0x816B56,0x683400,0x685645,0x4F2700,0x4F4235,
			0xFFBF00,0xFFEAAA,0xBD8D00,0xBDAD7E,0x816000,0x817656,0x684E00,0x685F45,0x4F3B00,0x4F4935,
			0xFFFF00,0xFFFFAA,0xBDBD00,0xBDBD7E,0x818100,0x818156,0x686800,0x686845,0x4F4F00,0x4F4F35,
			0xBFFF00,0xEAFFAA,0x8DBD00,0xADBD7E,0x608100,0x768156,0x4E6800,0x5F6845,0x3B4F00,0x494F35,
			0x7FFF00,0xD4FFAA,0x5EBD00,0x9DBD7E,0x408100,0x6B8156,0x346800,0x566845,0x274F00,0x424F35,
			0x3FFF00,0xBFFFAA,0x2EBD00,0x8DBD7E,0x1F8100,0x608156,0x196800,0x4E6845,0x134F00,0x3B4F35,
			0x00FF00,0xAAFFAA,0x00BD00,0x7EBD7E,0x008100,0x568156,0x006800,0x456845,0x004F00,0x354F35,
			0x00FF3F,0xAAFFBF,0x00BD2E,0x7EBD8D,0x00811F,0x568160,0x006819,0x45684E,0x004F13,0x354F3B,
			0x00FF7F,0xAAFFD4,0x00BD5E,0x7EBD9D,0x008140,0x56816B,0x006834,0x456856,0x004F27,0x354F42,
			0x00FFBF,0xAAFFEA,0x00BD8D,0x7EBDAD,0x008160,0x568176,0x00684E,0x45685F,0x004F3B,0x354F49,
			0x00FFFF,0xAAFFFF,0x00BDBD,0x7EBDBD,0x008181,0x568181,0x006868,0x456868,0x004F4F,0x354F4F,
			0x00BFFF,0xAAEAFF,0x008DBD,0x7EADBD,0x006081,0x567681,0x004E68,0x455F68,0x003B4F,0x35494F,
			0x007FFF,0xAAD4FF,0x005EBD,0x7E9DBD,0x004081,0x566B81,0x003468,0x455668,0x00274F,0x35424F,
			0x003FFF,0xAABFFF,0x002EBD,0x7E8DBD,0x001F81,0x566081,0x001968,0x454E68,0x00134F,0x353B4F,
			0x0000FF,0xAAAAFF,0x0000BD,0x7E7EBD,0x000081,0x565681,0x000068,0x454568,0x00004F,0x35354F,
			0x3F00FF,0xBFAAFF,0x2E00BD,0x8D7EBD,0x1F0081,0x605681,0x190068,0x4E4568,0x13004F,0x3B354F,
			0x7F00FF,0xD4AAFF,0x5E00BD,0x9D7EBD,0x400081,0x6B5681,0x340068,0x564568,0x27004F,0x42354F,
			0xBF00FF,0xEAAAFF,0x8D00BD,0xAD7EBD,0x600081,0x765681,0x4E0068,0x5F4568,0x3B004F,0x49354F,
			0xFF00FF,0xFFAAFF,0xBD00BD,0xBD7EBD,0x810081,0x815681,0x680068,0x684568,0x4F004F,0x4F354F,
			0xFF00BF,0xFFAAEA,0xBD008D,0xBD7EAD,0x810060,0x815676,0x68004E,0x68455F,0x4F003B,0x4F3549,
			0xFF007F,0xFFAAD4,0xBD005E,0xBD7E9D,0x810040,0x81566B,0x680034,0x684556,0x4F0027,0x4F3542,
			0xFF003F,0xFFAABF,0xBD002E,0xBD7E8D,0x81001F,0x815660,0x680019,0x68454E,0x4F0013,0x4F353B,
			0x333333,0x505050,0x696969,0x828282,0xBEBEBE,0x000000,0xFFFFFF
		};
		#endregion CAD Colors Array

		#region Constructors
		public ColorEditButton(Context context)
			: base(context)
		{

		}
		public ColorEditButton(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}
		#endregion Constructors

		#region Overrided Methods

		/**
		 * Initialize all the Control's properties
		 */
		protected override void InitControl()
		{
			base.InitControl();

			// Only the stored index is reset here; the background keeps its current color until
			// the Color setter runs.
			m_colorValue = 0x0;

			ReadOnly = true;
			this.SetOnClickListener(this);
			this.SetOnTouchListener(this);

			if (StyleManager.Application_Style == ApplicationStyle.asPARADO)
			{
				// The drawable is kept so that OnTouch can read its IntrinsicWidth for the hit
				// test; any style other than PARADO or LITE uses the _b icon.
				m_drawableRight = this.Resources.GetDrawable(Resource.Drawable.ic_editbutton);
				this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton, 0);
			}
			else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
			{
				m_drawableRight = this.Resources.GetDrawable(Resource.Drawable.ic_editbutton_l);
				this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton_l, 0);
			}
			else
			{
				m_drawableRight = this.Resources.GetDrawable(Resource.Drawable.ic_editbutton_b);
				this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton_b, 0);
			}

			// Each entry is the opaque ARGB value of the table index passed in, in the order
			// added; an index outside the table would add red instead.
			colors = new List<int>();

			colors.Add(CADColor2ARGB(0));
			colors.Add(CADColor2ARGB(13));
			colors.Add(CADColor2ARGB(1));
			colors.Add(CADColor2ARGB(51));
			colors.Add(CADColor2ARGB(2));
			colors.Add(CADColor2ARGB(93));
			colors.Add(CADColor2ARGB(3));
			colors.Add(CADColor2ARGB(133));
			colors.Add(CADColor2ARGB(4));
			colors.Add(CADColor2ARGB(171));
			colors.Add(CADColor2ARGB(5));
			colors.Add(CADColor2ARGB(213));
			colors.Add(CADColor2ARGB(6));
			colors.Add(CADColor2ARGB(7));
			colors.Add(CADColor2ARGB(8));
			colors.Add(CADColor2ARGB(255));
		}

		public void OnClick(View v)
		{
			// InitControl sets ReadOnly, so a tap on an enabled control raises OnEditButtonClick
			// in place of the base click handling; a disabled control goes to base.OnClick.
			if (m_IsReadOnly && this.Enabled)
			{
				if (OnEditButtonClick != null)
					OnEditButtonClick(this, EventArgs.Empty);
			}
			else
				base.OnClick(v);
		}
		public bool OnTouch(View v, MotionEvent e)
		{
			if (e.Action == MotionEventActions.Up || e.Action == MotionEventActions.Down)
			{
				int x = (int)e.GetX();
				int y = (int)e.GetY();

				// The icon hit area runs in x from Width minus the icon width minus 5 up to Width,
				// and in y over the vertical padding band widened by 5 on each side. For example,
				// a Width of 300 and a 48-px icon accept x from 247 to 300.
				if ((m_drawableRight != null) &&
					x >= (this.Width - m_drawableRight.IntrinsicWidth - 5) && x <= this.Width
					&& y >= (this.PaddingTop - 5) && y <= (this.Height - this.PaddingBottom + 5))
				{
					if (e.Action == MotionEventActions.Down)
					{
						if (StyleManager.Application_Style == ApplicationStyle.asPARADO)
							this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton, 0);
						else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
							this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton_l, 0);
						else
							this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton_b, 0);
					}
					else if (e.Action == MotionEventActions.Up)
					{
						if (StyleManager.Application_Style == ApplicationStyle.asPARADO)
							this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton, 0);
						else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
							this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton_l, 0);
						else
							this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton_b, 0);

						// Only a release inside the icon raises the event, so a press that is
						// released outside the icon falls through to the base handling and does
						// not fire it.
						if (OnEditButtonClick != null)
							OnEditButtonClick(this, EventArgs.Empty);
					}
					// Rewriting the action to Cancel and returning false makes the view's own
					// touch handling see a cancelled gesture, so a press on the icon is not also
					// taken as a click.
					e.Action = MotionEventActions.Cancel;
					return false;
				}
			}
			else
				if (StyleManager.Application_Style == ApplicationStyle.asPARADO)
					this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton, 0);
				else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
					this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton_l, 0);
				else
					this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_editbutton_b, 0);

			// Touches outside the icon, and all actions other than Down and Up, go to the normal
			// text-view handling, and its result is returned.
			return base.OnTouchEvent(e);
		}
		#endregion Overrided Methods

		#region CAD Colors 
		private int ColorToCADColor(int iColor)
		{
			// Setting alpha to 0 gives the same 0xRRGGBB form that the CADColors entries use.
			Android.Graphics.Color color = new Android.Graphics.Color(iColor);
			color.A = 0;
			return color.ToArgb();
		}

		private int CADColor2ARGB(int iColor)
		{
			// Indices out of range, including negative values from the short Color property, fall
			// back to opaque red instead of throwing.
			if (iColor >= 0 && iColor < CADColors.Length)
			{
				Android.Graphics.Color color = new Android.Graphics.Color(CADColors[iColor]);
				color.A = 255;
				return color.ToArgb();
			}
			else
			{
				return Android.Graphics.Color.Red.ToArgb();
			}
		}
		#endregion CAD Colors 

		#region Properties

		public short Color
		{
			get
			{
				return m_colorValue;
			}
			set
			{
				m_colorValue = value;
				// Any short is accepted; an index at or past the end of the table paints red,
				// while the stored index stays as given.
				this.SetBackgroundColor(new Android.Graphics.Color(CADColor2ARGB(m_colorValue)));
			}
		}

		#endregion Properties
	}
}
