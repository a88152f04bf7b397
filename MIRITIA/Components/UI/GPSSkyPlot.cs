/*

MIRITIA.Components.UI.GPSSkyPlot class.

This class is developed for present the GPS/GNSS constelattion trough
an android view component, with satellite position by using this colors:

 - Gray: No data is present or receiver don't use it.
 - Black: GPS Satellite.
 - Red: GLONASS Satellite.
 - Navy: SBAS Satellite.
 - Green: BeiDou Satellite.
 - Blue: Galileo Satellite.

*/


using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Graphics;
using Android.Util;

using Android.Content.Res;

using MIRITIA.CoreAndroid;

using MIRITIA.Instruments;
using MIRITIA.Instruments.GPS;
using Zenith_Manager_Android.GPS;


namespace MIRITIA.Components.UI
{
	/// <summary>
	/// GPS/GNSS skyplot.
	/// </summary>
	public class GPSSkyPlot : View, View.IOnTouchListener
	{
		/// <summary>
		/// Constants for satellite radius on small and big devices.
		/// </summary>
		const short RADIUS_SAT_SMALL = 14;
		const short RADIUS_SAT_BIG = 20;
		
		/// <summary>
		/// Listener to handle events.
		/// </summary>
		private ISkyPlotListener m_SkyPlotListener; 
		
		/// <summary>
		/// Count of satellite used of GPS type.
		/// </summary>
		int iCountGPS;
		
		/// <summary>
		/// Count of satellite used of Glonass type.
		/// </summary>		
		int iCountGLS;
		
		/// <summary>
		/// Count of satellite used of SBAS type.
		/// </summary>		
		int iCountSBAS;
		
		/// <summary>
		/// Count of satellite used of BeiDou type.
		/// </summary>		
		int iCountBDU;
		
		/// <summary>
		/// Count of satellite used of Galileo type.
		/// </summary>		
		int iCountGAL;
		
		/// <summary>
		/// Count ofsatellite not used.
		/// </summary>		
		int iCountNOT;
		
		/// <summary>
		/// Paint of each type ofsatellite and extra element.
		/// </summary>		
		Paint paintBlack;
		Paint paintGray;
		Paint paintGPS;
		Paint paintGLN;
		Paint paintSBAS;
		Paint paintBDU;
		Paint paintGAL;
		Paint paintNoFixed;
		Paint paintText;
		Paint paintText_Gray;
		Paint paintText_Red;
		
		/// <summary>
		/// All satellites
		/// </summary>
		Satellites m_satellites;

        /// <summary>
        /// Is graphic is painting.
        /// </summary>
		bool mPainting = false;
		
		/// <summary>
		/// Array with display position for each SV.
		/// Note: initialized with 301 just to make sure item 300 is included.
		/// </summary>
				Point[] vPositions = new Point[301];
				
		/// <summary>
		/// Display satellite text size.
		/// </summary>
		float dimTextCoord;
		float dimTextSat;
		
		/// <summary>
		/// Display multiplication factor for each satellite radius.
		/// </summary>
		float iRSat; 
		
		/// <summary>
		/// Control disposing of object.
		/// </summary>
		bool m_bDisposed;
		
		/// <summary>
		/// Elevation mask.
		/// </summary>
		private double m_dElevationMask;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="MIRITIA.Components.UI.GPSSkyPlot"/> class.
		/// </summary>
		/// <param name='context'>
		/// Context.
		/// </param>
		public GPSSkyPlot (Context context) : base  (context)
		{
			Initialize (context, null);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MIRITIA.Components.UI.GPSSkyPlot"/> class.
		/// </summary>
		/// <param name='context'>
		/// Context.
		/// </param>
		/// <param name='attrs'>
		/// Attributes.
		/// </param>
		public GPSSkyPlot (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			Initialize (context, attrs);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MIRITIA.Components.UI.GPSSkyPlot"/> class.
		/// </summary>
		/// <param name='context'>
		/// Context.
		/// </param>
		/// <param name='attrs'>
		/// Attributes.
		/// </param>
		/// <param name='defStyle'>
		/// Def style.
		/// </param>
		public GPSSkyPlot (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
			Initialize (context, attrs);
		}
		
		/// <summary>
		/// Initializes the specified context and attributes.
		/// </summary>
		/// <param name='context'>
		/// Context.
		/// </param>
		/// <param name='attrs'>
		/// Attributes.
		/// </param>
		void Initialize (Context context, IAttributeSet attrs)
		{
			m_bDisposed = false;
			
			// Without attributes, dimTextSat and dimTextCoord keep these default sizes.
			dimTextSat = DimensionConverter.StringToDimensionPixelSize ((string)("14sp"), Resources.DisplayMetrics);
			dimTextCoord = DimensionConverter.StringToDimensionPixelSize ((string)("18sp"), Resources.DisplayMetrics);
			if (attrs != null) 
	    	{
				TypedArray a = context.ObtainStyledAttributes (attrs, MIRITIA.Instruments.Resource.Styleable.SkyPlot);
	      		// The values given as defaults are used when the layout does not set the
	      		// attribute.
	      		dimTextSat = a.GetDimension (MIRITIA.Instruments.Resource.Styleable.SkyPlot_satelliteTextSize, DimensionConverter.StringToDimensionPixelSize ((string)("14sp"), Resources.DisplayMetrics));
				dimTextCoord = a.GetDimension (MIRITIA.Instruments.Resource.Styleable.SkyPlot_coordinateTextSize, DimensionConverter.StringToDimensionPixelSize ((string)("18sp"), Resources.DisplayMetrics));
	        	a.Recycle ();
	    	}

			m_dElevationMask = 0;
			
			m_SkyPlotListener = null;
			mPainting = false;
			
			// Black paint.
			paintBlack = new Paint ();
			paintBlack.AntiAlias = true;
			paintBlack.Color = Color.Black;
			paintBlack.SetStyle (Paint.Style.Stroke);
			paintBlack.StrokeWidth = 2;			
			
			// Gray paint.
			paintGray = new Paint ();
			paintGray.AntiAlias = true;
			paintGray.Color = Color.Gray;
			paintGray.SetStyle (Paint.Style.Stroke);
			paintGray.StrokeWidth = 1;		
			
			// GPS paint.
			paintGPS = new Paint ();
			paintGPS.AntiAlias = true;
			paintGPS.Color = Color.Black;
			paintGPS.SetStyle (Paint.Style.Fill);
			paintGPS.StrokeWidth = 1;			
			
			// GLONASS paint.
			paintGLN = new Paint ();
			paintGLN.AntiAlias = true;
			paintGLN.Color = Color.Red;
			paintGLN.SetStyle (Paint.Style.Fill);
			paintGLN.StrokeWidth = 1;
			
			// SBAS paint.
			paintSBAS = new Paint ();
			paintSBAS.AntiAlias = true;
			paintSBAS.Color = Color.Navy;
			paintSBAS.SetStyle (Paint.Style.Fill);
			paintSBAS.StrokeWidth = 1;
			
			// BeiDou paint.
			paintBDU = new Paint ();
			paintBDU.AntiAlias = true;
			paintBDU.Color = Color.Argb (255, 0, 128, 0);
			paintBDU.SetStyle (Paint.Style.Fill);
			paintBDU.StrokeWidth = 1;	
			
			// Galileo paint.
			paintGAL = new Paint ();
			paintGAL.AntiAlias = true;
			paintGAL.Color = Color.Argb (255, 0, 0, 192);
			paintGAL.SetStyle (Paint.Style.Fill);
			paintGAL.StrokeWidth = 1;						
			
			// Not fixed paint.
			paintNoFixed = new Paint ();
			paintNoFixed.AntiAlias = true;
			paintNoFixed.Color = Color.Gray;
			paintNoFixed.SetStyle (Paint.Style.Fill);
			paintNoFixed.StrokeWidth = 1;				
			
			// Text of each satellite paint.
			paintText = new Paint ();
			paintText.AntiAlias = true;
			paintText.Color = Color.White;
			paintText.SetStyle (Paint.Style.FillAndStroke);
			paintText.FakeBoldText = true;
			paintText.TextAlign = Paint.Align.Center;
			paintText.TextSize = dimTextSat;		
			
			// Text of each coordinate paint.
			paintText_Gray = new Paint ();
			paintText_Gray.AntiAlias = true;
			paintText_Gray.Color = Color.Gray;
			paintText_Gray.SetStyle (Paint.Style.FillAndStroke);
			paintText_Gray.FakeBoldText = true;
			paintText_Gray.TextAlign = Paint.Align.Center;
			paintText_Gray.TextSize = dimTextCoord;					
			
			// Text of elevation mask paint.
			paintText_Red = new Paint ();
			paintText_Red.AntiAlias = true;
			paintText_Red.Color = Color.Red;
			paintText_Red.SetStyle (Paint.Style.Stroke);
			paintText_Red.FakeBoldText = true;
			paintText_Red.TextAlign = Paint.Align.Center;
			paintText_Red.TextSize = dimTextCoord;					
			
			// Different satellite radius on a tablet or not.
			if (MIRITIA.CoreAndroid.Device.IsTablet (context)) {
				iRSat = RADIUS_SAT_BIG * Resources.DisplayMetrics.Density;	
			}
			else {
				iRSat = RADIUS_SAT_SMALL * Resources.DisplayMetrics.Density;	
			}

			// Init.
			for (int i = 1; i <= 300; i++) {
				vPositions[i] = new Point (-1, -1);
			}

			SetOnTouchListener (this);
		}
		
		~GPSSkyPlot ()
		{
			Dispose (false);
		}
		
		protected override void Dispose(bool disposing)
		{
			// Paints are released only on an explicit Dispose. When the finalizer runs, only the
			// flag is set.
			if (!m_bDisposed) {
				if (disposing) {
					if (paintGPS != null) {
						paintGPS.Dispose ();
						paintGPS = null;
					}
					
					if (paintGLN != null) {	
						paintGLN.Dispose ();
						paintGLN = null;
					}
					
					if (paintSBAS != null) {	
						paintSBAS.Dispose ();
						paintSBAS = null;
					}
					
					if (paintBlack != null) {	
						paintBlack.Dispose ();
						paintBlack = null;
					}
					
					if (paintGray != null) {	
						paintGray.Dispose ();
						paintGray = null;
					}
					
					if (paintBDU != null) {	
						paintBDU.Dispose ();
						paintBDU = null;
					}
					
					if (paintGAL != null) {	
						paintGAL.Dispose ();
						paintGAL = null;
					}
					
					if (paintNoFixed != null) {	
						paintNoFixed.Dispose ();
						paintNoFixed = null;
					}
					
					if (paintText != null) {	
						paintText.Dispose ();
						paintText = null;
					}
					
					if (paintText_Gray != null) {	
						paintText_Gray.Dispose ();
						paintText_Gray = null;
					}
					
					if (paintText_Red != null) {	
						paintText_Red.Dispose ();
						paintText_Red = null;
					}
				}
				
				m_bDisposed = true;
				base.Dispose (disposing);
			}
		}		
		
		/// <summary>
		/// Registers the sky plot listener.
		/// </summary>
		/// <param name='listener'>
		/// Listener.
		/// </param>
		public void RegisterSkyPlotListener (ISkyPlotListener listener)
		{
			m_SkyPlotListener = listener;
		}
		
		/// <summary>
		/// Removes the sky plot listener.
		/// </summary>
		public void RemoveSkyPlotListener ()
		{
			m_SkyPlotListener = null;
		}
		
		/// <summary>
		/// Processes information about the satellites
		/// </summary>
		/// <param name='satellites'>
		/// Satellites object.
		/// </param>
		public void UpdateSatellite (Satellites satellites)
		{
			m_satellites = satellites;
		}
		
		
		public int GPSCount {
			get { 
				return iCountGPS;
			}
		}
		
		public int GlonassCount {
			get {
				return iCountGLS;
			}
		}
		
		public int SBASCount {
			get { 
				return iCountSBAS;
			}
		}		
		
		public int BeiDouCount {
			get {
				return iCountBDU;
			}
		}		
		
		public int GalileoCount {
			get {
				return iCountGAL;
			}
		}				
		
		public int GPSNotUsedCount {
			get {
				return iCountNOT;
			}
		}		

		protected override void OnDraw (Canvas canvas) 
		{
			base.OnDraw (canvas);
			
			// This flag stops OnDraw from running again while a draw is already in progress. It is
			// cleared only at the end of the method, so an exception during drawing would leave it
			// set and block every later draw.
			if (!mPainting) {
				mPainting = true;
				
				// Transparent.
				canvas.DrawColor (Color.Transparent);
				
				string strSv;
				
				// Recover text size.
				Rect rb = new Rect();
				
				// Margin.
				int iMargin = DimensionConverter.DPToPixel (Context, 48);
				if (Device.IsLandscape (Context)) {
					iMargin = DimensionConverter.DPToPixel (Context, 8);
				}
				
				// canvas height and width.
				int iWidth = MeasuredWidth;
				int iHeigh = MeasuredHeight - iMargin;
				
				// Setup radius.
				int iRadio = (iHeigh - iMargin) / 2;	
				
				// Limit with canvas height.
				if (iHeigh > iWidth) {
					iRadio = (iWidth - iMargin) / 2;
				}
				
				// Center of circle.
				int centerX = MeasuredWidth / 2;
				// The centre is moved up by half the margin so the plot sits above the bottom
				// margin.
				int centerY = MeasuredHeight / 2 - iMargin / 2;
				
				// setup change from dp to pixel	
				int iUnitMargin = (int)(24 * Resources.DisplayMetrics.Density);
				
				// Brush for inner circle.
				Paint paintDefault = new Paint ();
				paintDefault.AntiAlias = true;
				paintDefault.SetStyle (Paint.Style.Fill);
				paintDefault.Color = Color.White;
				
				// First level.
				canvas.DrawCircle (centerX, centerY, iRadio, paintDefault);
				canvas.DrawCircle (centerX, centerY, iRadio, paintBlack);
				canvas.DrawCircle (centerX, centerY, iRadio / 2, paintGray);
				
				double azimut;
				double altitud;
				Satellite satellite;
				Paint brush;
				
				// A mask of zero or below draws no ring and no label.
				if (m_dElevationMask > 0) {
					// The mask ring uses the same linear scale as satellite positions: a 15° mask
					// with iRadio = 180 gives a ring of radius 180 - 15*180/90 = 150.
					int iRadioElevationMask = (int)(iRadio - m_dElevationMask * iRadio / 90);
					canvas.DrawCircle (centerX, centerY, iRadioElevationMask, paintText_Red);
					
					strSv = m_dElevationMask.ToString() + "°";
					paintText.GetTextBounds (strSv, 0, 1, rb);
					
					canvas.DrawText (strSv, centerX - iRadioElevationMask, centerY - rb.Height(), paintText_Red);
				}
				
				// Cross lines.
				canvas.DrawLine (centerX - iRadio + iUnitMargin, centerY, centerX + iRadio - iUnitMargin, centerY, paintGray);
				canvas.DrawLine (centerX, centerY - iRadio + iUnitMargin, centerX, centerY + iRadio - iUnitMargin, paintGray);
				
				// Cardinal points.
				paintText.GetTextBounds ("W", 0, 1, rb);
				canvas.DrawText ("E", centerX + iRadio - rb.Width (), centerY - 0, paintText_Gray);
				canvas.DrawText ("N", centerX, centerY - iRadio + rb.Height () + 4, paintText_Gray);
				canvas.DrawText ("W", centerX - iRadio + rb.Width (), centerY - 0, paintText_Gray);
				canvas.DrawText ("S", centerX, centerY + iRadio - 4, paintText_Gray);
				
				
				// Init.
				iCountGPS = 0;
				iCountGLS = 0;
				iCountSBAS = 0;
				iCountBDU = 0;
				iCountGAL = 0;
				iCountNOT = 0;
				
				if (m_satellites != null) {
					for (int i = 1; i <= 300; i++) {
						satellite = m_satellites.SatelliteList[i];
						
						// Only satellites that are both present and tracked get a screen position;
						// every other index is reset to (-1,-1) below, which is what OnTouch uses
						// to skip them.
						if ((satellite != null) && (satellite.Tracked)) {
							// Azimuth is turned into a screen angle measured from the +X axis, so
							// azimuth 0 points up (north) and a growing azimuth turns clockwise
							// through east. Both values are taken to be in radians.
							azimut = Math.PI / 2 - satellite.Azimut;
							// Distance from centre grows as elevation drops: 90° (PI/2) gives 0,
							// the zenith at the centre, and 0° gives iRadio, the horizon on the
							// outer ring. With iRadio = 200, an elevation of PI/4 gives 100.
							altitud = (1 - (satellite.Elevation / (Math.PI / 2))) * iRadio;
							
							vPositions[i].X = (int) (centerX + Math.Cos (azimut) * altitud);
							// Screen Y grows downward, so the sine term is subtracted to keep
							// north at the top.
							vPositions[i].Y = (int) (centerY - Math.Sin (azimut) * altitud);
							
							strSv = satellite.SVNumber.ToString ();
							brush = paintNoFixed; 
							
							// Fixed.
							if (satellite.Fixed) {			
								// Check paint color by type and counter.
								if (satellite.Type == SatelliteType.stGLONASS) {
									iCountGLS++;
									brush = paintGLN;	
								} else if (satellite.Type == SatelliteType.stGPS) {								
									iCountGPS++;
									brush = paintGPS;											
								} else if (satellite.Type == SatelliteType.stSBAS) {
									iCountSBAS++;
									brush = paintSBAS;											
								} else if (satellite.Type == SatelliteType.stBEIDOU) {
									iCountBDU++;
									brush = paintBDU;											
								} else if (satellite.Type == SatelliteType.stGALILEO) {
									iCountGAL++;
									brush = paintGAL;											
								}					
					
								// Draw each satellite and sv number.
								canvas.DrawCircle (vPositions[i].X, vPositions[i].Y, iRSat, brush);
								
								// GetTextBounds fills rb; the text baseline is shifted by rb.Top
								// and half the height so the number is centred on the circle
								// vertically.
								rb = new Rect ();
							  	paintText.GetTextBounds (strSv, 0, strSv.Length, rb);
								canvas.DrawText (strSv, vPositions[i].X, vPositions[i].Y - rb.Top - rb.Height() / 2, paintText);
							}
							else {
								iCountNOT++;
								canvas.DrawCircle (vPositions[i].X, vPositions[i].Y, iRSat, paintNoFixed);

								rb = new Rect ();
						  		paintText.GetTextBounds (strSv, 0, strSv.Length, rb);
								canvas.DrawText (strSv, vPositions[i].X, vPositions[i].Y - rb.Top - rb.Height() / 2, paintText);
							}
						} else {
							vPositions[i].X = -1;
							vPositions[i].Y = -1;
						}
					}	
				}
				
				mPainting = false;
			}
		}
		
		/// <summary>
		/// Called when a touch event is dispatched to a view. This allows listeners to get a chance to respond before the target view.
		/// </summary>
		/// <param name='v'>
		/// The view the touch event has been dispatched to.
		/// </param>
		/// <param name='e'>
		/// The MotionEvent object containing full information about the event.
		/// </param>
		public bool OnTouch (View v, MotionEvent e)
		{
			// Only a finger lift counts as a tap. Returning true for every action keeps this view
			// receiving the whole gesture, so that the Up event arrives.
			if (e.ActionMasked == MotionEventActions.Up) {
				
				if (m_SkyPlotListener != null) {
					
					int iSVindex = -1;
					Point pPosition;
					
					// The scan runs from the highest index down and stops at the first hit, so
					// where circles overlap the higher index wins. Higher indices are also drawn
					// later in OnDraw and sit on top.
					for (int i = 300; i >= 1; i--) {
						pPosition = vPositions[i];
						// The hit test is a square box of side 2*iRSat around the centre, not the
						// drawn circle, so taps just outside the circle near a corner still match.
						if ((pPosition.X >= 0) && (pPosition.Y >= 0) && 
							 (e.GetX () >= pPosition.X - iRSat) && (e.GetX () <= pPosition.X + iRSat) && 
							 (e.GetY () >= pPosition.Y - iRSat) && (e.GetY () <= pPosition.Y + iRSat)) {
							iSVindex = i;
							break;
						}
					}
					
					// When no listener is registered, the tap is still consumed but no hit test is
					// done.
					if (iSVindex >= 1) {
						// The satellite is read from the current list at tap time, so it may
						// differ from the one drawn if UpdateSatellite replaced the list after the
						// last draw.
						Satellite satellite = m_satellites.SatelliteList[iSVindex];
						m_SkyPlotListener.OnSatClick(satellite);
					}
				}
				
				return true;
			}

			return true;
		}
		
		/// <summary>
		/// Setting this value has no visible effect until the view is redrawn.
		/// </summary>
		public double ElevationMask {
			set { m_dElevationMask = value; }
		}		
	}
}
