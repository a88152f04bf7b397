/*
 * Shows a signed stakeout value as a direction icon with a text label, plus an optional state
 * indicator beside them. SetMode stores three drawable IDs for negative, positive and near-zero
 * values, and ElevationFromSurface can overwrite them. SetValue then picks one of the three by the
 * value's sign and keeps the value and text, so a click can redraw them. Clicking switches between
 * a tolerance-band test and a plain sign test, and that switch is a static field shared by every
 * instance. SetTexts shows a title and hides the icon, and the next SetValue clears the title and
 * shows the icon again.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using MIRITIA.CoreAndroid;
namespace MIRITIA.Components.UI
{
	public class StakeoutArrow : RelativeLayout
	{		
		/// <summary>
		/// The four child views come from the inflated layout and are set to null once the view is
		/// disposed.
		/// </summary>
		public ImageView m_image;
		public ImageView m_imgState;
		public TextView m_label;
		public TextView m_labelTitle;
		
		private bool m_bDisposed;
		
		/// <summary>
		/// Drawable IDs for negative, positive and near-zero values, set by SetMode or
		/// ElevationFromSurface; an ID of 0 leaves the image empty.
		/// </summary>
		private int m_iIDNegative;
		private int m_iIDPositive;
		private int m_iIDZero;
		
		/// <summary>
		/// Half-width of the band around zero that counts as on target. It stays 0 until Tolerance
		/// is set.
		/// </summary>
		private double m_dTolerance;
		/// <summary>
		/// Last value and text given to SetValue, kept so OnClick can evaluate them again after
		/// switching the test.
		/// </summary>
		private double m_dCurrValue;
		/// <summary>
		/// The icon now shown, compared in SetValue so the image is reloaded only when the choice
		/// changes.
		/// </summary>
		private int m_iCurrID;
		private string m_sCurrValue;
		/// <summary>
		/// Static, so every StakeoutArrow shares it: each construction resets it to true, and a
		/// click on any instance flips it for all of them. True makes SetValue use the tolerance
		/// band, false the plain sign.
		/// </summary>
		static bool m_bShowOnPos;
		
		/// <summary>
		/// Number of states SetStateValue(int) handles: 2 or 3, otherwise 1, which makes that
		/// method do nothing.
		/// </summary>
		private int m_iRadioOptionsCount;		
		
		/// <summary>
		/// The three constructors cover creation from code and inflation from XML, with or without
		/// a default style, and all of them end in Initialize.
		/// </summary>
		public StakeoutArrow(Context context) : base(context)
		{
			Initialize(context, null);
		}
		
		public StakeoutArrow (Context context, IAttributeSet attrs) : base (context, attrs) 
		{
			Initialize(context, attrs);
		}

		public StakeoutArrow (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
			Initialize(context, attrs);
		}

		/// <summary>
		/// Inflates the layout into this view first, because the child lookups below and the
		/// closing Reset need those children to exist.
		/// </summary>
		void Initialize (Context context, IAttributeSet attrs) 
		{
			m_bDisposed = false;
			m_bShowOnPos = true;
			
			LayoutInflater.From(context).Inflate(MIRITIAComponents.Resource.Layout.StkArrow, this);
			
			float iTextSize = DimensionConverter.StringToDimensionPixelSize("14sp", this.Resources.DisplayMetrics);
			if (attrs != null) 
			{
				TypedArray attrArray = context.ObtainStyledAttributes(attrs, MIRITIAComponents.Resource.Styleable.StakeoutArrow);  
				// Both label sizes read this one attribute; with no attributes the size is 14sp.
				iTextSize = attrArray.GetDimension(MIRITIAComponents.Resource.Styleable.StakeoutArrow_labelsize, DimensionConverter.StringToDimensionPixelSize("14sp", this.Resources.DisplayMetrics));
				float iTextSizeTitle = attrArray.GetDimension(MIRITIAComponents.Resource.Styleable.StakeoutArrow_labelsize, DimensionConverter.StringToDimensionPixelSize("32sp", this.Resources.DisplayMetrics));
				// Recycle hands the typed array back once the dimensions have been read.
				attrArray.Recycle();
			}

			m_image = this.FindViewById<ImageView>(MIRITIAComponents.Resource.Id.imgValue);
			m_imgState = this.FindViewById<ImageView>(MIRITIAComponents.Resource.Id.imgState);
			m_label = this.FindViewById<TextView>(MIRITIAComponents.Resource.Id.lblValue);
			// Both sizes are applied in pixels because GetDimension and StringToDimensionPixelSize
			// already return pixel values.
			m_label.SetTextSize(ComplexUnitType.Px, iTextSize);
			m_labelTitle = this.FindViewById<TextView>(MIRITIAComponents.Resource.Id.lblTitle);
			m_labelTitle.SetTextSize(ComplexUnitType.Px, iTextSize);
			
			m_imgState.SetBackgroundColor(Color.Transparent);
			// A click toggles the shared display test; Reset then blanks both images and both
			// labels.
			Click += OnClick;
			Reset();
		}
		
		/// <summary>
		/// The m_bDisposed flag makes a second call skip disposing the children; base.Dispose runs
		/// on every call.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!m_bDisposed)
			{
				if (disposing)
				{
					m_image.Dispose();
					m_imgState.Dispose();
					m_label.Dispose();
					m_labelTitle.Dispose();
				}
				
				// Indicate that the instance has been disposed.
				m_image = null;
				m_imgState = null;
				m_label = null;
				m_labelTitle = null;
				m_bDisposed = true;
			}

			base.Dispose(disposing);
		}
		
#region Eventi
		
		/// <summary>
		/// Only stores the three drawable IDs; the icon changes on the next SetValue. The two
		/// station modes use one icon for every sign, so only the label tells those values apart. A
		/// mode not listed here sets all three IDs to 0, which leaves the image empty.
		/// </summary>
		public void SetMode(StakeoutArrowMode mode)
		{
			if (mode == StakeoutArrowMode.ForwardBackward)
			{
				m_iIDNegative = MIRITIAComponents.Resource.Drawable.ic_stakeBack; 
				m_iIDPositive = MIRITIAComponents.Resource.Drawable.ic_stakeForward;
				m_iIDZero = MIRITIAComponents.Resource.Drawable.ic_stakeOnBF;
			}
			else if (mode == StakeoutArrowMode.LeftRight)
			{
				m_iIDNegative = MIRITIAComponents.Resource.Drawable.ic_stakeLeft;
				m_iIDPositive = MIRITIAComponents.Resource.Drawable.ic_stakeRight;
				m_iIDZero = MIRITIAComponents.Resource.Drawable.ic_stakeOnLR;
			}	
			else if (mode == StakeoutArrowMode.UpDown)
			{
				m_iIDNegative = MIRITIAComponents.Resource.Drawable.ic_stakeDown;
				m_iIDPositive = MIRITIAComponents.Resource.Drawable.ic_stakeUp;
				m_iIDZero = MIRITIAComponents.Resource.Drawable.ic_stakeOnZ;
			}	
			else if (mode == StakeoutArrowMode.RefLineStationFromStart)
			{
				m_iIDNegative = MIRITIAComponents.Resource.Drawable.ic_refline_fromstart;
				m_iIDPositive = MIRITIAComponents.Resource.Drawable.ic_refline_fromstart;
				m_iIDZero = MIRITIAComponents.Resource.Drawable.ic_refline_fromstart;
			}
			else if (mode == StakeoutArrowMode.RefLineStationFromEnd)
			{
				m_iIDNegative = MIRITIAComponents.Resource.Drawable.ic_refline_fromend;
				m_iIDPositive = MIRITIAComponents.Resource.Drawable.ic_refline_fromend;
				m_iIDZero = MIRITIAComponents.Resource.Drawable.ic_refline_fromend;
			}
			else if (mode == StakeoutArrowMode.RefLineOffset)
			{
				m_iIDNegative = MIRITIAComponents.Resource.Drawable.ic_refline_left;
				m_iIDPositive = MIRITIAComponents.Resource.Drawable.ic_refline_right;
				m_iIDZero = MIRITIAComponents.Resource.Drawable.ic_refline_on;
			}
			else if (mode == StakeoutArrowMode.RefLineElevation)
			{
				m_iIDNegative = MIRITIAComponents.Resource.Drawable.ic_reflineelev_down;
				m_iIDPositive = MIRITIAComponents.Resource.Drawable.ic_reflineelev_up;
				m_iIDZero = MIRITIAComponents.Resource.Drawable.ic_reflineelev_on;
			}
			
			else if (mode == StakeoutArrowMode.RightGo)
			{
				m_iIDNegative = MIRITIAComponents.Resource.Drawable.ic_StkSlpRightGoRight;
				m_iIDPositive = MIRITIAComponents.Resource.Drawable.ic_StkSlpRightGoLeft;
				m_iIDZero     = MIRITIAComponents.Resource.Drawable.ic_StkSlpRightOk;
			}	
			else if (mode == StakeoutArrowMode.LeftGo)
			{
				m_iIDNegative = MIRITIAComponents.Resource.Drawable.ic_StkSlpLeftGoLeft; 
				m_iIDPositive = MIRITIAComponents.Resource.Drawable.ic_StkSlpLeftGoRight;
				m_iIDZero = MIRITIAComponents.Resource.Drawable.ic_StkSlpLeftOk;
			}	
			else if (mode == StakeoutArrowMode.TopLeft)
			{
				m_iIDNegative = MIRITIAComponents.Resource.Drawable.ic_StkSlpLeftDownGoUp;
				m_iIDPositive = MIRITIAComponents.Resource.Drawable.ic_StkSlpLeftDownGoUp;
				m_iIDZero     = MIRITIAComponents.Resource.Drawable.ic_StkSlpLeftOk;
			}	
			else if (mode == StakeoutArrowMode.TopRight)
			{
				m_iIDNegative = MIRITIAComponents.Resource.Drawable.ic_StkSlpRightDownGoUp; 
				m_iIDPositive = MIRITIAComponents.Resource.Drawable.ic_StkSlpRightDownGoUp;
				m_iIDZero = MIRITIAComponents.Resource.Drawable.ic_StkSlpRightOk;
			}	
			else if (mode == StakeoutArrowMode.DownLeft)
			{
				m_iIDNegative = MIRITIAComponents.Resource.Drawable.ic_StkSlpLeftUpGoDown;
				m_iIDPositive = MIRITIAComponents.Resource.Drawable.ic_StkSlpLeftUpGoDown;
				m_iIDZero     = MIRITIAComponents.Resource.Drawable.ic_StkSlpLeftOk;
			}	
			else if (mode == StakeoutArrowMode.DownRight)
			{
				m_iIDNegative = MIRITIAComponents.Resource.Drawable.ic_StkSlpRightUpGoDown;
				m_iIDPositive = MIRITIAComponents.Resource.Drawable.ic_StkSlpRightUpGoDown;
				m_iIDZero = MIRITIAComponents.Resource.Drawable.ic_StkSlpRightOk;
			}

			else if (mode == StakeoutArrowMode.SlopePerpRightFill)
			{
				m_iIDNegative = MIRITIAComponents.Resource.Drawable.ic_StkSlpRightPerpFillDown; 
				m_iIDPositive = MIRITIAComponents.Resource.Drawable.ic_StkSlpRightPerpFillUp;
				m_iIDZero = MIRITIAComponents.Resource.Drawable.ic_StkSlpRightOk;
			}	
			else if (mode == StakeoutArrowMode.SlopePerpRightCut)
			{
				m_iIDNegative = MIRITIAComponents.Resource.Drawable.ic_StkSlpRightPerpCutDown; 
				m_iIDPositive = MIRITIAComponents.Resource.Drawable.ic_StkSlpRightPerpCutUp;
				m_iIDZero = MIRITIAComponents.Resource.Drawable.ic_StkSlpRightOk;
			}	
			else if (mode == StakeoutArrowMode.SlopePerpLeftFill)
			{
				m_iIDNegative = MIRITIAComponents.Resource.Drawable.ic_StkSlpLeftPerpFillDown; 
				m_iIDPositive = MIRITIAComponents.Resource.Drawable.ic_StkSlpLeftPerpFillUp;
				m_iIDZero = MIRITIAComponents.Resource.Drawable.ic_StkSlpRightOk;
			}	
			else if (mode == StakeoutArrowMode.SlopePerpLeftCut)
			{
				m_iIDNegative = MIRITIAComponents.Resource.Drawable.ic_StkSlpLeftPerpCutDown; 
				m_iIDPositive = MIRITIAComponents.Resource.Drawable.ic_StkSlpLeftPerpCutUp;
				m_iIDZero = MIRITIAComponents.Resource.Drawable.ic_StkSlpRightOk;
			} 
			else if (mode == StakeoutArrowMode.ObjectOffset)
			{
				m_iIDNegative = MIRITIAComponents.Resource.Drawable.ic_objectoffset_right; 
				m_iIDPositive = MIRITIAComponents.Resource.Drawable.ic_objectoffset_left;
				m_iIDZero = MIRITIAComponents.Resource.Drawable.ic_refline_on;
			}
			else if (mode == StakeoutArrowMode.UpDownBIM)
			{
				m_iIDNegative = MIRITIAComponents.Resource.Drawable.ic_stakeDown; 
				m_iIDPositive = MIRITIAComponents.Resource.Drawable.ic_stakeUp;
				m_iIDZero = MIRITIAComponents.Resource.Drawable.ic_stakeOnZ;
			}
			else
			{
				m_iIDNegative = 0; 
				m_iIDPositive = 0;
				m_iIDZero = 0;
			}
		}
		
		/// <summary>
		/// Read only while the shared flag is true; with the default of 0, both tests in SetValue
		/// pick the same icon.
		/// </summary>
		public double Tolerance
		{
			set { m_dTolerance = value; }
		}
		
		/// <summary>
		/// Returns to the blank state: no icons, empty labels and a single radio option. m_iCurrID
		/// goes to 0 to match the empty image, so the next SetValue with a non-zero ID loads it.
		/// </summary>
		public void Reset()
		{
			m_iCurrID = 0;
			m_sCurrValue = "";
			m_label.Text = m_sCurrValue;
			m_labelTitle.Text = "";
			m_image.SetImageResource(0);
			m_imgState.SetImageResource(0);
			m_iRadioOptionsCount = 1;
		}

		/// <summary>
		/// Accepts only 2 or 3; any other count, including 0 or a negative number, falls back to 1.
		/// </summary>
		public void SetRadioOptions (int iOptions)
		{
			if (iOptions >= 2 && iOptions <= 3)
			{
				m_iRadioOptionsCount = iOptions;
			}
			else
			{
				m_iRadioOptionsCount = 1;
			}
		}
		/// <summary>
		/// Picks a background for state 1 up to the option count from the image set that matches
		/// the count. A state outside that range, or a count of 1, leaves the background unchanged.
		/// </summary>
		public void SetStateValue(int iState)
		{
			switch (m_iRadioOptionsCount) {
			case 2:
				if (iState == 1) {
					m_imgState.SetBackgroundResource (MIRITIAComponents.Resource.Drawable.radiobutton1_2);
				} else if (iState == 2) {
					m_imgState.SetBackgroundResource (MIRITIAComponents.Resource.Drawable.radiobutton2_2);
				}
				break;
			case 3:
				if (iState == 1) {
					m_imgState.SetBackgroundResource (MIRITIAComponents.Resource.Drawable.radiobutton1);
				} else if (iState == 2) {
					m_imgState.SetBackgroundResource (MIRITIAComponents.Resource.Drawable.radiobutton2);
				} else if (iState == 3) {
					m_imgState.SetBackgroundResource (MIRITIAComponents.Resource.Drawable.radiobutton3);
				}
				break;
			}
		}
		
		/// <summary>
		/// Each check that matches sets the background in turn, so the last match wins. A value
		/// that matches none of them leaves the background unchanged.
		/// </summary>
		public void SetStateValue(StakeoutSlope state)
		{
			if ((int)state == 0)
				m_imgState.SetBackgroundResource(MIRITIAComponents.Resource.Drawable.radiobutton1);
			if (state == StakeoutSlope.Vertical)
				m_imgState.SetBackgroundResource(MIRITIAComponents.Resource.Drawable.radiobutton2);
			if (state == StakeoutSlope.Horizontal)
				m_imgState.SetBackgroundResource(MIRITIAComponents.Resource.Drawable.radiobutton3);
			if (state == StakeoutSlope.Perpendicular)
				m_imgState.SetBackgroundResource(MIRITIAComponents.Resource.Drawable.radiobutton4);

		}

		/// <summary>
		/// Chooses the icon by sign. Example with a tolerance of 0.02: 0.01 shows the zero icon in
		/// band mode but the positive icon in sign mode, while -0.03 shows the negative icon in
		/// both. Exactly 0 gives the zero icon in both modes.
		/// </summary>
		public void SetValue(double dValue, string sValue)
		{
			int iID;
			m_dCurrValue = dValue;
			if (m_bShowOnPos) {
				if (dValue < -m_dTolerance) {
					iID = m_iIDNegative;
				} else if (dValue > m_dTolerance) {
					iID = m_iIDPositive;
				} else {
					iID = m_iIDZero;
				}
			} else {
				if (dValue < 0) {
					iID = m_iIDNegative;
				} else if (dValue > 0) {
					iID = m_iIDPositive;
				} else {
					iID = m_iIDZero;
				}
			}
			// The image is reloaded only when the chosen ID differs from the one shown; the label
			// below follows the same rule for its text.
			if (iID != m_iCurrID)
			{
				m_iCurrID = iID;
				m_image.SetImageResource(m_iCurrID);
			}
			
			if (sValue != m_sCurrValue)
			{
				m_sCurrValue = sValue;
				m_label.Text = m_sCurrValue;
			}
			// Clearing the title and making both images visible undoes an earlier SetTexts.
			m_labelTitle.Text = "";
			m_image.Visibility = ViewStates.Visible;
			m_imgState.Visibility = ViewStates.Visible;
		}
		
		public void SetTitleLabelStyle(Context context, int iStyle)
		{
			m_labelTitle.SetTextAppearance(context, iStyle);
		}

		public void SetLabelStyle(Context context, int iStyle)
		{
			m_label.SetTextAppearance(context, iStyle);
		}

		/// <summary>
		/// Calls SetValue again with the stored value and text so this view's icon follows the new
		/// test at once. Other instances keep their icon until their own next SetValue.
		/// </summary>
		public void OnClick (object sender, EventArgs args)
		{
			m_bShowOnPos = !m_bShowOnPos;			
			
			SetValue(m_dCurrValue, m_sCurrValue);
		}
		
		/// <summary>
		/// Text-only display: the title is shown and the icon is hidden until the next SetValue.
		/// </summary>
		public void SetTexts(string sTitle, string sValue)
		{
			m_labelTitle.Text = sTitle;
			m_label.Text = sValue;
			m_labelTitle.Visibility = ViewStates.Visible;
			m_image.Visibility = ViewStates.Invisible;
		}
		/// <summary>
		/// Overwrites the IDs set by SetMode, so whichever of the two is called last decides the
		/// icons. False gives the same icons as UpDown mode.
		/// </summary>
		public bool ElevationFromSurface
		{
			set 
			{ 
				if (value)
				{
					m_iIDNegative = MIRITIAComponents.Resource.Drawable.ic_stakeDownRefSurface;
					m_iIDPositive = MIRITIAComponents.Resource.Drawable.ic_stakeUpRefSurface;
					m_iIDZero = MIRITIAComponents.Resource.Drawable.ic_stakeOnZRefSurface;
				}
				else
				{
					m_iIDNegative = MIRITIAComponents.Resource.Drawable.ic_stakeDown;
					m_iIDPositive = MIRITIAComponents.Resource.Drawable.ic_stakeUp;
					m_iIDZero = MIRITIAComponents.Resource.Drawable.ic_stakeOnZ;

				}
			}
		}


		#endregion
	}		
}
