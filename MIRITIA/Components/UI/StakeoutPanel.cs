namespace MIRITIA.Components.UI {
	using System;
	using MIRITIA;
	using MIRITIA.Core;
	using MIRITIA.CoreAndroid;
	using MIRITIAComponents;
	using Android.Util;
	using Android.Content;
	using Android.Views;
	using Android.Widget;
	using Android.Graphics;

	/// <summary>
	/// Stakeout panel
	/// </summary>
	public class StakeoutPanel : RelativeLayout {


		/// <summary>
		/// Status: blank
		/// </summary>
		private const int STATUS_NONE = 0;


		/// <summary>
		/// Status: bull eye (object is in the limit)
		/// </summary>
		private const int STATUS_BELOWLIMIT = 1;


		/// <summary>
		/// Status: no bull eye (object is out of the limit)
		/// </summary>
		private const int STATUS_OVERLIMIT = 2;


		/// <summary>
		/// Status: compass
		/// </summary>
		private const int STATUS_COMPASS = 3;


		/// <summary>
		/// Currpos dimension
		/// </summary>
		private const int CURRPOS_SIZE = 20;


		/// <summary>
		/// North sign
		/// </summary>
		private string NORTH = "N";


		/// <summary>
		/// Panel image
		/// </summary>
		private ImageView m_image;


		/// <summary>
		/// Canvas
		/// </summary>
		private StakeCanvas m_viewCanvas;


		/// <summary>
		/// Left label
		/// </summary>
		private TextView m_labelLeft;


		/// <summary>
		/// Right label
		/// </summary>
		private TextView m_labelRight;


		/// <summary>
		/// Character indicating the viewer status
		/// </summary>
		private int m_iStatus;


		/// <summary>
		/// Calculated direction to target
		/// </summary>
		private XDouble m_dTargetDir;


		/// <summary>
		/// Calculated direction to reference
		/// </summary>
		private XDouble m_dReferenceDir;


		/// <summary>
		/// Distance
		/// </summary>
		private XDouble m_dDistance;


		/// <summary>
		/// External limit
		/// </summary>
		private double m_dExternalLimit;


		/// <summary>
		/// Internal limit
		/// </summary>
		private double m_dInternalLimit;


		/// <summary>
		/// Tolerance
		/// </summary>
		private double m_dTolerance;


		/// <summary>
		/// Scale factor
		/// </summary>
		/// <remarks>
		/// Trasforms the distance (meters) in pixels
		/// </remarks>
		private double m_dScaleFactor;


		/// <summary>
		/// Update tolerance
		/// </summary>
		/// <remarks>
		/// Min. angular value for a redraw of compass
		/// </remarks>
		private double m_dUpdateTolerance;


		/// <summary>
		/// Reference sun image
		/// </summary>
		private Bitmap m_imgRef;


		/// <summary>
		/// Reference sun image red
		/// </summary>
		private Bitmap m_imgRefRed;


		/// <summary>
		/// Reference sun opposite image (only for compass forward/back)
		/// </summary>
		private Bitmap m_imgRefOpposite;


		/// <summary>
		/// X center
		/// </summary>
		private int m_iCenterX;


		/// <summary>
		/// Y center
		/// </summary>
		private int m_iCenterY;


		/// <summary>
		/// Radius
		/// </summary>
		private int m_iRadius;


		/// <summary>
		/// Compass points
		/// </summary>
		private float[] vCompassPoints;


		/// <summary>
		/// True if angular values or distance are in tolerance
		/// </summary>
		private bool m_bOnPosition;


		/// <summary>
		/// True if a current position is sent for the bull eye
		/// </summary>
		private bool m_bPosAvail;


		/// <summary>
		/// Current X position for the bull eye (pixels)
		/// </summary>
		private int m_iCurrPosX;


		/// <summary>
		/// Current Y position for the bull eye (pixels)
		/// </summary>
		private int m_iCurrPosY;


		/// <summary>
		/// True if reference conditions are OK
		/// </summary>
		private bool m_bConditionsOK;


		/// <summary>
		/// Reference point name
		/// </summary>
		/// <remarks>
		/// This string cannot be null
		/// </remarks>
		private string m_sRefPoint;


		/// <summary>
		/// How to draw the reference direction
		/// </summary>
		/// <remarks>
		/// This information is needed only for the compass
		/// </remarks>
		private StakeoutReference m_skReference;


		/// <summary>
		/// Type of graph (compass, distance, angle, reference point diameter)
		/// </summary>
		private StakeoutPanelMode m_bStakeMode;


		/// <summary>
		/// North rect bounds
		/// </summary>
		private Rect m_rNorthBounds;


		/// <summary>
		/// Reference point rect bounds
		/// </summary>
		private Rect m_rRefPointBounds;


		/// <summary>
		/// Background rect bounds
		/// </summary>
		private Rect m_rBackgroundBounds;


		/// <summary>
		/// Paint: text blue
		/// </summary>
		private Paint m_textBlue;


		/// <summary>
		/// Paint: text red
		/// </summary>
		private Paint m_textRed;


		/// <summary>
		/// Paint: text background
		/// </summary>
		private Paint m_textBackground;


		/// <summary>
		/// Paint: fill blue
		/// </summary>
		private Paint m_paintFillBlue;


		/// <summary>
		/// Paint: fill dark blue
		/// </summary>
		private Paint m_paintFillBlueDark;

		
		/// <summary>
		/// Paint: fill red
		/// </summary>
		private Paint m_paintFillRed;


		/// <summary>
		/// Paint: fill dark red
		/// </summary>
		private Paint m_paintFillRedDark;


		/// <summary>
		/// Paint: fill white
		/// </summary>
		private Paint m_paintFillWhite;


		/// <summary>
		/// Paint: fill green
		/// </summary>
		private Paint m_paintFillGreen;


		/// <summary>
		/// Paint: stroke gray
		/// </summary>
		private Paint m_paintStrokeGray;


		/// <summary>
		/// Paint: stroke light gray
		/// </summary>
		private Paint m_paintStrokeLightGray;


		/// <summary>
		/// Paint: stroke white
		/// </summary>
		private Paint m_paintStrokeWhite;


		/// <summary>
		/// Paint: stroke blue
		/// </summary>
		private Paint m_paintStrokeBlue;


		/// <summary>
		/// Paint: stroke black
		/// </summary>
		private Paint m_penDrawing;


		/// <summary>
		/// Gray background
		/// </summary>
		private Paint m_paintBackgroundGray;


		/// <summary>
		/// Background text
		/// </summary>
		private string m_sBackgroundText;


		/// <summary>
		/// Background text is updated
		/// </summary>
		private bool m_bBackTextUpdated;


		/// <summary>
		/// True if object is disposed
		/// </summary>
		private bool m_bDisposed;


		/// <summary>
		/// Previous image width
		/// </summary>
		private int m_iSaveWidth;


		/// <summary>
		/// Previous image height 
		/// </summary>
		private int m_iSaveHeight;

		
		/// <summary>
		/// Current position X,Y dimension
		/// </summary>
		private int m_iCurrPosSize;


		/// <summary>
		/// DP adjusting
		/// </summary>
		private int m_iMulti;


		/// <summary>
		/// Counter precedent positions
		/// </summary>
		private int m_iCountPosPrec;


		/// <summary>
		/// Vector precedent positions
		/// </summary>
		private Point[] m_vPosPrec;


		/// <summary>
		/// Relative local X position relative to the center
		/// </summary>
		private double m_dPosX;


		/// <summary>
		/// Relative local Y position relative to the center
		/// </summary>
		private double m_dPosY;


		/// <summary>
		/// Compass
		/// </summary>
		private int m_iDimCompass;


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="context">Context</param>
		public StakeoutPanel(Context context): base(context) {
			Initialize(context, null);
		}


		/// <summary>
		/// Constructor with AttributeSet
		/// </summary>
		/// <param name="context">Context</param>
		/// <param name="attrs">Attribute set</param>
		public StakeoutPanel(Context context, IAttributeSet attrs): base(context, attrs) {
			Initialize(context, attrs);
		}		


		/// <summary>
		/// Constructor with AttributeSet and Style definition
		/// </summary>
		/// <param name="context">Context</param>
		/// <param name="attrs">Attribute set</param>
		/// <param name="defStyle">Style definition</param>
        public StakeoutPanel(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle) {
			Initialize(context, attrs);
		}

	
		/// <summary>
		/// Initialization
		/// </summary>
		/// <param name="context">Context</param>
		/// <param name="attrs">Attribute set</param>
		private void Initialize(Context context, IAttributeSet attrs) {

			float fTextSize = DimensionConverter.StringToDimensionPixelSize("12sp", Resources.DisplayMetrics);

			m_bDisposed = false;
			m_iSaveWidth = 0;
			m_iSaveHeight = 0;
			m_iDimCompass = DimensionConverter.DPToPixel(context, 16);
			// Tablets get a fixed factor of 2; high resolution screens use the display density
			// truncated to an integer. Stroke widths and offsets scale by this factor.
			if (global::MIRITIA.CoreAndroid.Device.IsTablet(context)) m_iMulti = 2;
			else if (CoreAndroid.Device.IsHighResolution(Resources.DisplayMetrics)) m_iMulti = (int)Resources.DisplayMetrics.Density;
			else m_iMulti = 1;

			LayoutInflater inflater = LayoutInflater.From(context);
			inflater.Inflate(Resource.Layout.StkPanel, this);
			if (attrs != null) {
				// With no attributes the default 12sp size in pixels is applied to the labels
				// and paints.
				Android.Content.Res.TypedArray obtainStyledAttributes = context.ObtainStyledAttributes(attrs, Resource.Styleable.StakeoutPanel);
				fTextSize = obtainStyledAttributes.GetDimension(
					Resource.Styleable.StakeoutPanel_labelsize, DimensionConverter.StringToDimensionPixelSize("12sp", Resources.DisplayMetrics)); //labelsize
				obtainStyledAttributes.Recycle();
			}

			m_image = base.FindViewById<ImageView>(Resource.Id.imgBG);
			m_image.Visibility = ViewStates.Invisible;

			m_labelLeft = base.FindViewById<TextView>(Resource.Id.lblValueLeft);
			m_labelLeft.Text = "--";
			m_labelLeft.SetTextSize(ComplexUnitType.Px, fTextSize);
			m_labelRight = base.FindViewById<TextView>(Resource.Id.lblValueRight);
			m_labelRight.Text = "--";
			m_labelRight.SetTextSize(ComplexUnitType.Px, fTextSize);

			m_viewCanvas = new StakeCanvas(context);
			// The overlay canvas draws the arrow and the marker, while OnDraw paints the static
			// background beneath it.
			m_viewCanvas.OnViewerDraw += OnCanvasDraw;
			this.AddView(m_viewCanvas);
			
			m_iStatus = STATUS_NONE;
			m_dTargetDir.Value = 0;
			m_dTargetDir.IsValue = false;
			m_dReferenceDir.Value = 0;
			m_dReferenceDir.IsValue = false;
			m_dDistance.Value = 0;
			m_dDistance.IsValue = false;
			m_dTolerance = 0.05;
			m_bConditionsOK = true;
			m_dExternalLimit = 1.0;
			m_dScaleFactor = 1.0;
			m_sRefPoint = ""; 
			m_bStakeMode = StakeoutPanelMode.Point;
			vCompassPoints = new float[8];
			m_rNorthBounds = null;
			m_rRefPointBounds = null;
			m_rBackgroundBounds = new Rect();
			// The compass is redrawn only when the target or reference direction changes by 5
			// degrees or more.
			m_dUpdateTolerance = 5 * Math.PI / 180;
			m_bOnPosition = false;
			m_bPosAvail = false;
			m_sBackgroundText = "";
			m_bBackTextUpdated = false;

			m_textBlue = new Paint();
			m_textBlue.SetStyle(Paint.Style.FillAndStroke);
			m_textBlue.TextSize = fTextSize;
			m_textBlue.FakeBoldText = true;
			m_textBlue.Color = Color.DarkBlue;

			m_textRed = new Paint();
			m_textRed.SetStyle(Paint.Style.FillAndStroke);
			m_textRed.TextSize = fTextSize;
			m_textRed.FakeBoldText = true;
			m_textRed.Color = Color.Red;

			m_textBackground = new Paint();
			m_textBackground.SetStyle(Paint.Style.FillAndStroke);
			m_textBackground.TextSize = fTextSize;
			m_textBackground.FakeBoldText = true;
			m_textBackground.Color = Color.Gray;

			m_paintFillBlue = new Paint();
			m_paintFillBlue.SetStyle(Paint.Style.Fill);
			m_paintFillBlue.Color = Color.Argb(220, 0, 0, 255);
			m_paintFillBlue.AntiAlias = true;
			m_paintFillBlue.SetShadowLayer(2, 2, 2, Color.Gray);

			m_paintFillBlueDark = new Paint();
			m_paintFillBlueDark.SetStyle(Paint.Style.Fill);
			m_paintFillBlueDark.Color = Color.Argb(220, 0, 0, 174);
			m_paintFillBlueDark.AntiAlias = true;
			m_paintFillBlueDark.SetShadowLayer(2, 2, 2, Color.Gray);

			m_paintFillRed = new Paint();
			m_paintFillRed.SetStyle(Paint.Style.Fill);
			m_paintFillRed.Color = Color.Argb(220, 255, 0, 0);
			m_paintFillRed.AntiAlias = true;
			m_paintFillRed.SetShadowLayer(2, 2, 2, Color.Gray);

			m_paintFillRedDark = new Paint();
			m_paintFillRedDark.SetStyle(Paint.Style.Fill);
			m_paintFillRedDark.Color = Color.Argb(220, 150, 0, 0);
			m_paintFillRedDark.AntiAlias = true;
			m_paintFillRedDark.SetShadowLayer(2, 2, 2, Color.Gray);

			m_paintFillWhite = new Paint();
			m_paintFillWhite.SetStyle(Paint.Style.Fill);
			m_paintFillWhite.Color = Color.Rgb(255, 255, 255);
			m_paintFillWhite.AntiAlias = true;

			m_paintFillGreen = new Paint();
			m_paintFillGreen.SetStyle(Paint.Style.Fill);
			m_paintFillGreen.Color = Color.Rgb(0, 162, 0);
			m_paintFillGreen.AntiAlias = true;

			m_paintStrokeGray = new Paint();
			m_paintStrokeGray.SetStyle(Paint.Style.Stroke);
			m_paintStrokeGray.StrokeWidth = 2 * m_iMulti;
			m_paintStrokeGray.Color = Color.Rgb(64, 64, 64);
			m_paintStrokeGray.AntiAlias = true;

			m_paintStrokeLightGray = new Paint();
			m_paintStrokeLightGray.SetStyle(Paint.Style.Stroke);
			m_paintStrokeLightGray.StrokeWidth = 2;
			m_paintStrokeLightGray.Color = Color.Rgb(127, 127, 127);
			m_paintStrokeLightGray.AntiAlias = true;

			m_paintStrokeWhite = new Paint();
			m_paintStrokeWhite.SetStyle(Paint.Style.Stroke);
			m_paintStrokeWhite.StrokeWidth = 3 * m_iMulti;
			m_paintStrokeWhite.Color = Color.Rgb(255, 255, 255);
			m_paintStrokeWhite.AntiAlias = true;

			m_paintStrokeBlue = new Paint();
			m_paintStrokeBlue.SetStyle(Paint.Style.Stroke);
			m_paintStrokeBlue.StrokeWidth = 2 * m_iMulti;
			m_paintStrokeBlue.Color = Color.Argb(220, 0, 0, 192);
			m_paintStrokeBlue.AntiAlias = true;

			m_penDrawing = new Paint();
			m_penDrawing.SetStyle(Paint.Style.Stroke);
			m_penDrawing.Color = Color.Black;
			m_penDrawing.Alpha = 255;
			m_penDrawing.AntiAlias = true;
			
			m_paintBackgroundGray = new Paint();
			m_paintBackgroundGray.SetStyle(Paint.Style.Fill);
			m_paintBackgroundGray.Color = Color.Rgb(192, 192, 192);
			m_paintBackgroundGray.AntiAlias = true;

			m_dInternalLimit = 0.3;
			m_iCountPosPrec = 0;
			m_vPosPrec = new Point[CURRPOS_SIZE];
			for (int iI = 0; iI < CURRPOS_SIZE; iI++) m_vPosPrec[iI] = new Point();

			// RelativeLayout skips OnDraw by default, and this enables it.
			this.SetWillNotDraw(false);
		}


		/// <summary>
		/// Dispose all attributes
		/// </summary>
		/// <param name="disposing">True to dispose</param>
		protected override void Dispose(bool disposing) {

			// The flag guards against disposing the same objects twice when Dispose runs more than
			// once.
			if (!m_bDisposed) {

				if (disposing) {

					m_image.Dispose();
					m_viewCanvas.Dispose();
					m_labelLeft.Dispose();
					m_labelRight.Dispose();
					m_paintBackgroundGray.Dispose();
					m_penDrawing.Dispose();
					m_textBlue.Dispose();
					m_textRed.Dispose();
					m_textBackground.Dispose();
					m_paintFillBlue.Dispose();
					m_paintFillBlueDark.Dispose();
					m_paintFillRed.Dispose();
					m_paintFillRedDark.Dispose();
					m_paintFillWhite.Dispose();
					m_paintStrokeGray.Dispose();
					m_paintFillGreen.Dispose();
					m_paintStrokeLightGray.Dispose();
					m_paintStrokeWhite.Dispose();
				}

				m_image = null;
				m_viewCanvas = null;
				m_labelLeft = null;
				m_labelRight = null;
				m_penDrawing = null;
				m_textBlue = null;
				m_textRed = null;
				m_paintFillBlue = null;
				m_paintFillBlueDark = null;
				m_paintFillRed = null;
				m_paintFillRedDark = null;
				m_paintFillWhite = null;
				m_paintStrokeGray = null;
				m_paintFillGreen = null;
				m_paintStrokeLightGray = null;
				m_paintStrokeWhite = null;
				m_paintBackgroundGray = null;
			
				m_bDisposed = true;
			}

			base.Dispose(disposing);
		}		


		/// <summary>
		/// On draw
		/// </summary>
		/// <param name="canvas">Canvas</param>
		protected override void OnDraw(Canvas canvas) {
			
			base.OnDraw(canvas);

			RecalcParameters();

			canvas.DrawRect(0, 0, Width, Height, m_paintBackgroundGray);
			canvas.DrawCircle(m_iCenterX, m_iCenterY, m_iRadius, m_paintFillWhite);

			if (m_iStatus == STATUS_BELOWLIMIT || m_iStatus == STATUS_OVERLIMIT) {

				if (m_bOnPosition) {
					
					canvas.DrawCircle(m_iCenterX, m_iCenterY, m_iRadius - 5*m_iMulti, m_paintFillGreen);
					canvas.DrawCircle(m_iCenterX, m_iCenterY, (float)(m_iCurrPosSize*1.1 + m_iMulti), m_paintFillWhite);
					canvas.DrawLine(m_iCenterX - m_iRadius, m_iCenterY, m_iCenterX + m_iRadius, m_iCenterY, m_paintStrokeWhite);
					// In back modes the vertical line spans the full diameter. Otherwise it stops
					// below the "N" label, which is why m_rNorthBounds must already be measured
					// before this branch is drawn.
					if (m_skReference == StakeoutReference.NorthBack || m_skReference == StakeoutReference.SunBack || m_skReference == StakeoutReference.TPSBack) canvas.DrawLine(m_iCenterX, m_iCenterY - m_iRadius, m_iCenterX, m_iCenterY + m_iRadius, m_paintStrokeWhite);
					else canvas.DrawLine(m_iCenterX, m_iCenterY - m_iRadius + m_rNorthBounds.Height(), m_iCenterX, m_iCenterY + m_iRadius, m_paintStrokeWhite);
				}

				if (m_sBackgroundText.Length > 0) {

					if (m_bOnPosition && m_iStatus == STATUS_BELOWLIMIT) {
						m_textBackground.Color = Color.Gray;
						canvas.DrawText(m_sBackgroundText, m_iCenterX - m_rBackgroundBounds.Width()/2, m_iCenterY + m_rBackgroundBounds.Height()/2, m_textBackground);
					} else {
						m_textBackground.Color = Color.DarkGray;
						canvas.DrawText(m_sBackgroundText, m_iCenterX - m_rBackgroundBounds.Width()/2, m_iCenterY + m_rBackgroundBounds.Height()/2, m_textBackground);
					}
				}

				canvas.DrawLine(m_iCenterX - m_iRadius, m_iCenterY, m_iCenterX + m_iRadius, m_iCenterY, m_paintStrokeLightGray);
				if (m_bStakeMode == StakeoutPanelMode.Object) {

					canvas.DrawLine(m_iCenterX, m_iCenterY - m_iRadius, m_iCenterX, m_iCenterY + m_iRadius, m_paintStrokeBlue);
					canvas.DrawLine(m_iCenterX - m_rNorthBounds.Height(), m_iCenterY - m_iRadius + m_rNorthBounds.Height(), m_iCenterX, m_iCenterY - m_iRadius, m_paintStrokeBlue);
					canvas.DrawLine(m_iCenterX + m_rNorthBounds.Height(), m_iCenterY - m_iRadius + m_rNorthBounds.Height(), m_iCenterX, m_iCenterY - m_iRadius, m_paintStrokeBlue);

				} else {

					if (m_skReference == StakeoutReference.NorthBack || m_skReference == StakeoutReference.SunBack || m_skReference == StakeoutReference.TPSBack) canvas.DrawLine(m_iCenterX, m_iCenterY - m_iRadius, m_iCenterX, m_iCenterY + m_iRadius, m_paintStrokeLightGray);
					else canvas.DrawLine(m_iCenterX, m_iCenterY - m_iRadius + m_rNorthBounds.Height(), m_iCenterX, m_iCenterY + m_iRadius, m_paintStrokeLightGray);
				}
				canvas.DrawCircle(m_iCenterX, m_iCenterY, (float)(m_iCurrPosSize*1.1), m_paintStrokeLightGray);

				if (m_bStakeMode == StakeoutPanelMode.Point) {
				
					if (m_skReference == StakeoutReference.None) {
						canvas.DrawText(NORTH, m_iCenterX - m_rNorthBounds.Width()/2, m_iCenterY - m_iRadius + m_rNorthBounds.Height(), m_textBlue);

					} else if (m_skReference == StakeoutReference.Point && m_sRefPoint.Length > 0 && m_rRefPointBounds.Width() > 0) {
						canvas.DrawText(m_sRefPoint, m_iCenterX - m_rRefPointBounds.Width()/2, m_iCenterY - m_iRadius + m_rRefPointBounds.Height(), m_textBlue);
					
					} else if (m_skReference == StakeoutReference.NorthBack) {
						canvas.DrawText(NORTH, m_iCenterX - m_rNorthBounds.Width()/2, m_iCenterY + m_iRadius + m_rNorthBounds.Height(), m_textBlue);

					} else if (m_skReference == StakeoutReference.Sun || m_skReference == StakeoutReference.SunBack || 
						m_skReference == StakeoutReference.TPS || m_skReference == StakeoutReference.TPSBack) {
						if (m_imgRef != null && m_imgRefRed != null) {
							int iX, iY;
							if (m_skReference == StakeoutReference.Sun || m_skReference == StakeoutReference.TPS) {
								iX = m_iCenterX - m_imgRef.Width/2; iY = m_iCenterY - m_iRadius;
							} else {
								iX = m_iCenterX - m_imgRef.Width/2; iY = m_iCenterY + m_iRadius - m_imgRef.Height;
							}
							if (m_bConditionsOK) canvas.DrawBitmap(m_imgRef, iX, iY, m_penDrawing);
							else canvas.DrawBitmap(m_imgRefRed, iX, iY, m_penDrawing);
						}
					}
				}

			} 
			
			canvas.DrawCircle(m_iCenterX, m_iCenterY, m_iRadius, m_paintStrokeGray);
		}

		
		/// <summary>
		/// Measuring & recalc parameters
		/// </summary>
		/// <param name="widthMeasureSpec">Width</param>
		/// <param name="heightMeasureSpec">Height</param>
		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) {
			
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
			
			RecalcParameters();
		}


		/// <summary>
		/// Recalc parameters
		/// </summary>
		private void RecalcParameters() {

			// The geometry is recomputed only when the image size changes. The "N" bounds are
			// measured once, and the background text size follows the radius.
			if (m_image.Width != m_iSaveWidth || m_image.Height != m_iSaveHeight) {

				m_iCenterX = m_image.Left + m_image.Width/2;
				m_iCenterY = m_image.Top + m_image.Height/2;
				// Subtracting 5*m_iMulti keeps the circle and its outline stroke inside the view.
				m_iRadius = System.Math.Min(m_iCenterX, m_iCenterY) - 5*m_iMulti;

				// Recalling SetStatus refreshes the scale factor and marker size for the new
				// radius.
				SetStatus(m_iStatus);

				m_iSaveWidth = m_image.Width;
				m_iSaveHeight = m_image.Height;
				m_iCurrPosX = (int)(m_iCenterX + m_dPosX*m_dScaleFactor);
				m_iCurrPosY = (int)(m_iCenterY - m_dPosY*m_dScaleFactor);
				if (m_rNorthBounds == null) {
					m_rNorthBounds = new Rect();
					m_textBlue.GetTextBounds(NORTH, 0, NORTH.Length, m_rNorthBounds);
				}
				m_textBackground.TextSize = m_iRadius*1.0f;
			}
		}


		/// <summary>
		/// On canvas draw
		/// </summary>
		/// <param name="canvas">Canvas</param>
		private void OnCanvasDraw(Canvas canvas) {

			RecalcParameters();
			CalcRefPointBounds();

			if (m_dDistance.IsValue) {
				
				// Beyond the external limit the compass is drawn; otherwise the bull's eye is
				// drawn. With no distance set, a valid target direction alone still shows the
				// compass.
				if (Math.Abs(m_dDistance.Value) > m_dExternalLimit) DrawCompass(canvas);
				else DrawBullEye(canvas);

			} else if (m_dTargetDir.IsValue) {

				DrawCompass(canvas);
			}

			// This is cleared after each canvas draw, so a background text change forces only one
			// extra full redraw.
			m_bBackTextUpdated = false;
		}


		/// <summary>
		/// Draw compass
		/// </summary>
		/// <param name="canvas">Canvas</param>
		private void DrawCompass(Canvas canvas) {

			double dCurrRefRed;
			double dCurrTargetRed;

			// Angles are turned into screen angles measured counterclockwise from the positive X
			// axis. A direction of 0 becomes PI/2, which points straight up.
			dCurrRefRed = Math.PI/2 - m_dReferenceDir.Value;
			dCurrTargetRed = Math.PI/2 - m_dTargetDir.Value;
			// In back modes the whole figure is rotated by half a turn, so the reference is drawn
			// at the bottom.
			if (m_skReference == StakeoutReference.NorthBack || m_skReference == StakeoutReference.SunBack || m_skReference == StakeoutReference.TPSBack) {
				dCurrRefRed += Math.PI;
				dCurrTargetRed += Math.PI;
			}

			if (m_bStakeMode == StakeoutPanelMode.Angle) {
				DrawVerticalArrow(canvas, 2, false);
			
			} else if (m_bStakeMode == StakeoutPanelMode.ESounderRoute) {
				canvas.DrawLine(m_iCenterX, m_iCenterY - m_iRadius, m_iCenterX, m_iCenterY + m_iRadius, m_paintStrokeLightGray);
			}

			if (m_dTargetDir.IsValue) {

				// The arrow tip lies 5*m_iMulti inside the rim. The tail point sits opposite at a
				// third of the radius, and the two side points spread at plus and minus 135
				// degrees from it.
				vCompassPoints[0] = (float)(m_iCenterX + Math.Cos(dCurrTargetRed)*(m_iRadius - 5*m_iMulti));
				vCompassPoints[1] = (float)(m_iCenterY - Math.Sin(dCurrTargetRed)*(m_iRadius - 5*m_iMulti));
				double dCenterX1 = m_iCenterX - Math.Cos(dCurrTargetRed)*(m_iRadius/3);
				double dCenterY1 = m_iCenterY + Math.Sin(dCurrTargetRed)*(m_iRadius/3);
				vCompassPoints[2] = (float)(dCenterX1 + Math.Cos(dCurrTargetRed + Math.PI/4*3)*(m_iDimCompass*m_iMulti));
				vCompassPoints[3] = (float)(dCenterY1 - Math.Sin(dCurrTargetRed + Math.PI/4*3)*(m_iDimCompass*m_iMulti));
				vCompassPoints[4] = (float)(dCenterX1);
				vCompassPoints[5] = (float)(dCenterY1);
				vCompassPoints[6] = (float)(dCenterX1 + Math.Cos(dCurrTargetRed + Math.PI/4*5)*(m_iDimCompass*m_iMulti));
				vCompassPoints[7] = (float)(dCenterY1 - Math.Sin(dCurrTargetRed + Math.PI/4*5)*(m_iDimCompass*m_iMulti));

				// The arrow is drawn as two triangles that share the tip and the tail point, one
				// dark and one light, which gives it a shaded look.
				Path p = new Path();
				p.MoveTo(vCompassPoints[0], vCompassPoints[1]);
				p.LineTo(vCompassPoints[2], vCompassPoints[3]);
				p.LineTo(vCompassPoints[4], vCompassPoints[5]);
				p.Close();
				if (m_bConditionsOK) canvas.DrawPath(p, m_paintFillBlueDark);
				else canvas.DrawPath(p, m_paintFillRedDark);
				p = new Path();
				p.MoveTo(vCompassPoints[4], vCompassPoints[5]);
				p.LineTo(vCompassPoints[6], vCompassPoints[7]);
				p.LineTo(vCompassPoints[0], vCompassPoints[1]);
				p.Close();
				if (m_bConditionsOK) canvas.DrawPath(p, m_paintFillBlue);
				else canvas.DrawPath(p, m_paintFillRed);
			}
			
			if (m_dReferenceDir.IsValue) {
				if (m_skReference == StakeoutReference.None || m_skReference == StakeoutReference.NorthBack) {

					// The half diagonal of the "N" bounds keeps the label inside the rim at any
					// angle. Reference point names use this same inset, taken from the "N" bounds.
					double dDiag = Math.Sqrt(m_rNorthBounds.Height()*m_rNorthBounds.Height() + m_rNorthBounds.Width()*m_rNorthBounds.Width())/2;

					float fCenterX1 = (float)(m_iCenterX + Math.Cos(dCurrRefRed)*(m_iRadius - dDiag - 0));
					float fCenterY1 = (float)(m_iCenterY - Math.Sin(dCurrRefRed)*(m_iRadius - dDiag - 0));
					fCenterX1 -= (float)(m_rNorthBounds.Width()/2);
					fCenterY1 += (float)(m_rNorthBounds.Height()/2);

					if (m_bConditionsOK) canvas.DrawText(NORTH, fCenterX1, fCenterY1, m_textBlue);
					else canvas.DrawText(NORTH, fCenterX1, fCenterY1, m_textRed);

				} else if (m_skReference == StakeoutReference.Point && m_sRefPoint.Length > 0 && m_rRefPointBounds.Width() > 0) {

					double dDiag = Math.Sqrt(m_rNorthBounds.Height()*m_rNorthBounds.Height() + m_rNorthBounds.Width()*m_rNorthBounds.Width())/2;

					float fCenterX1 = (float)(m_iCenterX + Math.Cos(dCurrRefRed)*(m_iRadius - dDiag - 0));
					float fCenterY1 = (float)(m_iCenterY - Math.Sin(dCurrRefRed)*(m_iRadius - dDiag - 0));
					fCenterX1 -= (float)(m_rRefPointBounds.Width()/2);
					fCenterY1 += (float)(m_rRefPointBounds.Height()/2);

					if (m_bConditionsOK) canvas.DrawText(m_sRefPoint, fCenterX1, fCenterY1, m_textBlue);
					else canvas.DrawText(m_sRefPoint, fCenterX1, fCenterY1, m_textRed);

				} else if (m_skReference == StakeoutReference.Sun || m_skReference == StakeoutReference.SunBack || 
					m_skReference == StakeoutReference.TPS || m_skReference == StakeoutReference.TPSBack) {

					if (m_imgRef != null && m_imgRefRed != null) {

						int iX = (int)(m_iCenterX + Math.Cos(dCurrRefRed)*(m_iRadius - m_imgRef.Width/2));
						int iY = (int)(m_iCenterY - Math.Sin(dCurrRefRed)*(m_iRadius - m_imgRef.Width/2));
						iX -= m_imgRef.Width/2; iY -= m_imgRef.Height/2;
						if (m_bConditionsOK) canvas.DrawBitmap(m_imgRef, iX, iY, m_penDrawing);
						else canvas.DrawBitmap(m_imgRefRed, iX, iY, m_penDrawing);
					}

					if (m_imgRefOpposite != null) {

						int iX = (int)(m_iCenterX + Math.Cos(dCurrRefRed + Math.PI)*(m_iRadius - m_imgRefOpposite.Width/2));
						int iY = (int)(m_iCenterY - Math.Sin(dCurrRefRed + Math.PI)*(m_iRadius - m_imgRefOpposite.Width/2));
						iX -= m_imgRefOpposite.Width/2; iY -= m_imgRefOpposite.Height/2;
						canvas.DrawBitmap(m_imgRefOpposite, iX, iY, m_penDrawing);
					}
				}
			}
		}


		/// <summary>
		/// Draw bull eye
		/// </summary>
		/// <param name="canvas">Canvas</param>
		private void DrawBullEye(Canvas canvas) {

			// Every canvas draw pushes the current point into the trail, even when no new position
			// has arrived. Index 0 is the newest point and is skipped when drawing, because the
			// current marker covers it.
			AddPosPrec(m_iCurrPosX, m_iCurrPosY);
			int iMezzo = 2*m_iMulti;
			for (int iI = 1; iI < m_iCountPosPrec; iI++) canvas.DrawRect(m_vPosPrec[iI].X - iMezzo, m_vPosPrec[iI].Y - iMezzo, m_vPosPrec[iI].X + iMezzo, m_vPosPrec[iI].Y + iMezzo, m_paintFillBlue);
			int iCurrPosSize;
			// The marker is drawn larger inside the internal limit. Example: a radius of 150 gives
			// 25 px outside it and 50 px inside it.
			if (Math.Abs(m_dDistance.Value) > m_dInternalLimit) iCurrPosSize = m_iRadius/6;
			else iCurrPosSize = m_iRadius/3;
			// The marker is drawn only once for each new position, because the flag is cleared
			// here and is set again only by SetPosition.
			if (m_bPosAvail) {
				m_bPosAvail = false;
				if (m_bConditionsOK) canvas.DrawCircle(m_iCurrPosX, m_iCurrPosY, iCurrPosSize, m_paintFillBlue);
				else canvas.DrawCircle(m_iCurrPosX, m_iCurrPosY, iCurrPosSize, m_paintFillRed);
			}
		}


		/// <summary>
		/// Add precedent position
		/// </summary>
		/// <param name="iX">Position X</param>
		/// <param name="iY">Position Y</param>
		private void AddPosPrec(int iX, int iY) {

			// This shifts the trail by one place and drops the oldest entry, so at most
			// CURRPOS_SIZE (20) points are kept.
			for (int iI = m_vPosPrec.Length - 1; iI > 0; iI--) {
				m_vPosPrec[iI].X = m_vPosPrec[iI - 1].X;
				m_vPosPrec[iI].Y = m_vPosPrec[iI - 1].Y;
			}
			if (m_iCountPosPrec < m_vPosPrec.Length) m_iCountPosPrec++;
			m_vPosPrec[0].X = m_iCurrPosX;
			m_vPosPrec[0].Y = m_iCurrPosY;			
		}
			

		/// <summary>
		/// Draw vertical arrow
		/// </summary>
		/// <param name="canvas">Canvas</param>
		/// <param name="iAddWidth">Add width to decorator rect</param>
		/// <param name="bArrow">True to draw an arrow</param>
		private void DrawVerticalArrow(Canvas canvas, int iAddWidth, bool bArrow) {
		}


        /// <summary>
        /// Style of the label
        /// </summary>
        /// <param name="context">Context</param>
        /// <param name="iStyle">Style</param>
		public void SetLabelStyle(Context context, int iStyle) {

			m_labelLeft.SetTextAppearance(context, iStyle);
			m_labelRight.SetTextAppearance(context, iStyle);
		}


		/// <summary>
		/// Reset the display
		/// </summary>
		public void ResetAll() {
		
			m_bBackTextUpdated = false;
			m_labelLeft.Text = "";
			m_labelRight.Text = "";
			m_dDistance.Reset();
			m_dTargetDir.Reset();

			m_iStatus = STATUS_NONE;
			m_viewCanvas.Invalidate();
			m_iCountPosPrec = 0;
			m_iCurrPosX = m_iCurrPosY = 0;
		}


		/// <summary>
		/// Set direction
		/// </summary>
		/// <param name="dValue">Angular value (in radians)</param>
		/// <param name="sValue">Printed value</param>
		/// <param name="sDeviation">Devirtion (in distance)</param>
		public void SetDirection(double dValue, string sValue, string sDeviation) {
            bool bDraw = false;

			m_dDistance.Reset();
			
			m_dReferenceDir.IsValue = true;
			m_dReferenceDir.Value = 0.0;

            if (m_bStakeMode == StakeoutPanelMode.ESounderRoute) {
                // In this mode the angle is stored as given, without adjustment or the PI/2
                // conversion, and a redraw is always requested.
                m_dTargetDir.Value = dValue;
                m_dTargetDir.IsValue = true;
                bDraw = true;
            } else {
                dValue = MIRITIA.Core.Utility.AdjustAngle(dValue, MIRITIA.Core.AngleType.Rad);
                // The angle is adjusted before comparing, so that inputs differing by a full turn
                // count as the same direction.
                if (m_dTargetDir.IsValue == false ||
                (Math.Abs(Math.PI / 2 - m_dTargetDir.Value - dValue) >= 1.0 / 3600)) {
                    // Redraw only when the change reaches 1/3600 rad; smaller changes just update
                    // the labels.
                    m_dTargetDir.Value = Math.PI / 2 - dValue;
                    m_dTargetDir.IsValue = true;
                    bDraw = true;
                }
            }

			m_labelLeft.Text = sValue;
			m_labelRight.Text = sDeviation;

            // The full panel is redrawn only when coming from another status; later calls repaint
            // only the overlay canvas.
            if (m_iStatus != STATUS_COMPASS) Invalidate();
            if (m_iStatus != STATUS_COMPASS || bDraw) {
                m_iStatus = STATUS_COMPASS;
                m_viewCanvas.Invalidate();
            }
		}


		/// <summary>
		/// Set direction (ex. ESounder)
		/// </summary>
		/// <param name="dValue">Angular value (in radians)</param>
		/// <param name="dCurrRefDir">Reference in radians</param>
		/// <param name="sValue">Printed value</param>
		/// <param name="sDeviation">Devirtion (in meters)</param>
        /// <param name="bOKConditions">True if conditions are OK</param>
        public void SetDirection(double dValue, double dCurrRefDir, string sValue, string sDeviation, bool bOKConditions) {
            bool bDraw = false;

			m_dDistance.Reset();
			
			m_dReferenceDir.IsValue = true;
			m_dReferenceDir.Value = dCurrRefDir;

            if (m_bStakeMode == StakeoutPanelMode.ESounderRoute) {
                m_bConditionsOK = bOKConditions;
                m_dTargetDir.Value = dValue;
                m_dTargetDir.IsValue = true;
                bDraw = true;
            } else {
                dValue = MIRITIA.Core.Utility.AdjustAngle(dValue, MIRITIA.Core.AngleType.Rad);
                if (m_dTargetDir.IsValue == false ||
                (Math.Abs(Math.PI / 2 - m_dTargetDir.Value - dValue) >= 1.0 / 3600)) {
                    m_dTargetDir.Value = Math.PI / 2 - dValue;
                    m_dTargetDir.IsValue = true;
                    bDraw = true;
                }
            }

			m_labelLeft.Text = sValue;
			m_labelRight.Text = sDeviation;

            if (m_iStatus != STATUS_COMPASS) Invalidate();
            if (m_iStatus != STATUS_COMPASS || bDraw) {
                m_iStatus = STATUS_COMPASS;
                m_viewCanvas.Invalidate();
            }
		}


		/// <summary>
		/// Set position
		/// </summary>
		/// <param name="dTargetDirection">Target direction (rad)</param>
		/// <param name="dCurrRefDir">Reference direction (rad)</param>
		/// <param name="dDist">Distance</param>
		/// <param name="dXPos">Relative point X</param>
		/// <param name="dYPos">Relative point Y</param>
		/// <param name="sDistance">Distance to target (printable string)</param>
		/// <param name="sValueRight">Angular value (printable string)</param>
		/// <param name="bOKConditions">True if conditions are OK</param>
        public void SetPosition(double dTargetDirection, double dCurrRefDir, double dDist, double dXPos, double dYPos,
                    string sDistance, string sValueRight, bool bOKConditions) {

			bool bDraw;

			m_labelLeft.Text = sDistance;
			m_labelRight.Text = sValueRight;
			m_dPosX = dXPos;
			m_dPosY = dYPos;

			// Beyond the external limit the compass arrow is shown. Directions are stored
			// unconverted here and redrawn only when they change by at least m_dUpdateTolerance (5
			// degrees).
			if (Math.Abs(dDist) > m_dExternalLimit) {

				bDraw = false;
				dTargetDirection = MIRITIA.Core.Utility.AdjustAngle(dTargetDirection, MIRITIA.Core.AngleType.Rad);
				m_dDistance.IsValue = true;
				m_dDistance.Value = dDist;
				m_bOnPosition = false;
				if (m_dTargetDir.IsValue == false ||
				(Math.Abs(m_dTargetDir.Value - dTargetDirection) >= m_dUpdateTolerance)) {

					m_dTargetDir.Value = dTargetDirection;
					m_dTargetDir.IsValue = true;
					bDraw = true;
				}
				dCurrRefDir = MIRITIA.Core.Utility.AdjustAngle(dCurrRefDir, MIRITIA.Core.AngleType.Rad);
				if (m_dReferenceDir.IsValue == false ||
				(Math.Abs(m_dReferenceDir.Value - dCurrRefDir) >= m_dUpdateTolerance)) {

					m_dReferenceDir.Value = dCurrRefDir;
					m_dReferenceDir.IsValue = true;
					bDraw = true;
				} 
				// Entering compass status redraws the panel and the canvas; afterwards the next
				// test redraws the canvas only when bDraw is set or the conditions flag has changed.
				if (m_iStatus != STATUS_COMPASS) {
					m_iStatus = STATUS_COMPASS;
					Invalidate();
					m_viewCanvas.Invalidate();
				}
				// m_bConditionsOK still holds the previous value at this point and is updated only
				// at the end of the method, so this comparison detects a change in colour.
				if (m_iStatus != STATUS_COMPASS || bDraw || m_bConditionsOK != bOKConditions) {
					m_iStatus = STATUS_COMPASS;
					m_viewCanvas.Invalidate();
				}

			} else {

				m_dDistance.IsValue = true;
				m_dDistance.Value = dDist;
				if (Math.Abs(m_dDistance.Value) > m_dInternalLimit) {

					m_bOnPosition = false;
					bool bNewStatus = false;
					if (m_iStatus != STATUS_OVERLIMIT) {
						bNewStatus = true;
						SetStatus(STATUS_OVERLIMIT);
						Invalidate();
					}
					// Screen Y grows downward, so a positive local Y is subtracted from the
					// center.
					int iCurrPosX = (int)(m_iCenterX + dXPos*m_dScaleFactor);
					int iCurrPosY = (int)(m_iCenterY - dYPos*m_dScaleFactor);
					if (bNewStatus || m_bConditionsOK != bOKConditions || m_bBackTextUpdated) {
						SetStatus(STATUS_OVERLIMIT);
						m_bPosAvail = true;
						m_iCurrPosX = iCurrPosX; m_iCurrPosY = iCurrPosY;
						if (m_bBackTextUpdated) Invalidate();
						m_viewCanvas.Invalidate();
						
					} else if (iCurrPosX != m_iCurrPosX || iCurrPosY != m_iCurrPosY) {
						m_bPosAvail = true;
						m_iCurrPosX = iCurrPosX; m_iCurrPosY = iCurrPosY;
						m_viewCanvas.Invalidate();
					}
					
				} else {
					bool bResetPrecedent = false;
					bool bOnPositionPrec = m_bOnPosition;
					// The green "on position" fill applies once the distance is within the
					// tolerance, 0.05 by default.
					m_bOnPosition = Math.Abs(dDist) <= m_dTolerance;
					// Entering this status, or crossing the tolerance in either direction,
					// triggers a full panel redraw so the background and cross lines are redrawn.
					if (m_iStatus != STATUS_BELOWLIMIT || m_bOnPosition != bOnPositionPrec) {
						bResetPrecedent = true;
						SetStatus(STATUS_BELOWLIMIT);
						Invalidate();
					}
					int iCurrPosX = (int)(m_iCenterX + dXPos*m_dScaleFactor);
					int iCurrPosY = (int)(m_iCenterY - dYPos*m_dScaleFactor);
					if (bResetPrecedent || m_bConditionsOK != bOKConditions || m_bOnPosition != bOnPositionPrec || m_bBackTextUpdated) {
						SetStatus(STATUS_BELOWLIMIT);
						m_bPosAvail = true;
						m_iCurrPosX = iCurrPosX; m_iCurrPosY = iCurrPosY;
						if (m_bBackTextUpdated) Invalidate();
						m_viewCanvas.Invalidate();
						
					} else if (iCurrPosX != m_iCurrPosX || iCurrPosY != m_iCurrPosY) {
						m_bPosAvail = true;
						m_iCurrPosX = iCurrPosX; m_iCurrPosY = iCurrPosY;
						m_viewCanvas.Invalidate();
					}
				}
			}

			// This is updated last, so the comparisons above still see the previous conditions
			// flag.
			m_bConditionsOK = bOKConditions;
		}


		/// <summary>
		/// Background text
		/// </summary>
		public string BackgroundText {
			set {
				if (value != m_sBackgroundText) {
					m_sBackgroundText = value;
					m_bBackTextUpdated = true;
					// Bounds are measured with the current background text size, which
					// RecalcParameters sets to the radius.
					m_textBackground.GetTextBounds(m_sBackgroundText, 0, m_sBackgroundText.Length, m_rBackgroundBounds);
				}
			}
		}	


		/// <summary>
		/// Stakeout mode
		/// </summary>
		public StakeoutPanelMode StakeoutMode { 
			set { 
				m_bStakeMode = value;
				// The arrow size is halved on every assignment of this mode, so setting it twice
				// halves the size twice.
				if (m_bStakeMode == StakeoutPanelMode.ESounderRoute) m_iDimCompass /= 2;
			}
		}


		/// <summary>
		/// Reference direction
		/// </summary>
        public StakeoutReference ReferenceDirection {
			set { m_skReference = value; }
		}


		/// <summary>
		/// Reference sun image
		/// </summary>
		public int ReferenceImage {
			set { m_imgRef = BitmapFactory.DecodeResource(Resources, value); }
		}

		
		/// <summary>
		/// Reference sun image red
		/// </summary>
		public int ReferenceRedImage {
			set { m_imgRefRed = BitmapFactory.DecodeResource(Resources, value); }
		}

		/// <summary>
		/// Reference sun opposite image (only for compass forward/back)
		/// </summary>
		public int ReferenceOppositeImage {
			set { m_imgRefOpposite = BitmapFactory.DecodeResource(Resources, value); }			
		}


		/// <summary>
		/// Tolerance
		/// </summary>
		public double Tolerance {
			set {
				if (value != m_dTolerance) {
					m_dTolerance = value;
					// Recalling SetStatus recomputes the scale and marker size from the current
					// status.
					SetStatus(m_iStatus);
				}
			}
		}
		

		/// <summary>
		/// External limit value
		/// </summary>
		public double ExternalLimit {
			get { return m_dExternalLimit; }
			set {

				m_dExternalLimit = value;
				// Outside ESounderRoute the external limit is kept at or above the internal limit
				// (0.3), which keeps the overlimit scale no larger than the belowlimit scale.
				if (m_bStakeMode != StakeoutPanelMode.ESounderRoute && m_dExternalLimit <= m_dInternalLimit) m_dExternalLimit = m_dInternalLimit;
				SetStatus(m_iStatus);
			}
		}


		/// <summary>
		/// Reference Point name
		/// </summary>
        public string ReferencePoint {
			set {
				m_sRefPoint = value;
				// The bounds are dropped so they are measured again for the new name; an empty
				// name leaves them null.
				if (m_rRefPointBounds != null) {
					m_rRefPointBounds.Dispose();
					m_rRefPointBounds = null;
				}
				CalcRefPointBounds();
			}
		}

		
		/// <summary>
		/// Label left
		/// </summary>
		public TextView LabelLeft { get { return m_labelLeft; } }
		
		
		/// <summary>
		/// Label right
		/// </summary>
		public TextView LabelRight { get { return m_labelRight; } }

		
		/// <summary>
		/// Set status
		/// </summary>
		/// <param name="iStatus">Status</param>
		private void SetStatus(int iStatus) {

			// Any status change clears the trail of previous positions, because those pixels were
			// computed with the old scale factor.
			if (m_iStatus != iStatus) m_iCountPosPrec = 0;
			m_iStatus = iStatus;
			// Scale maps meters to pixels so the outer limit lands on the rim. Example: radius 150
			// px and external limit 1.0 m give 150 px per meter; below the limit the internal
			// limit 0.3 m gives 500 px per meter, so the same offset is drawn larger.
			if (m_iStatus == STATUS_OVERLIMIT) m_dScaleFactor = m_iRadius/m_dExternalLimit;
			else if (m_iStatus == STATUS_BELOWLIMIT) m_dScaleFactor = m_iRadius/m_dInternalLimit;
			if (m_iStatus == STATUS_BELOWLIMIT) m_iCurrPosSize = m_iRadius/3;
			else m_iCurrPosSize = m_iRadius/6;
		}
		

		/// <summary>
		/// Calculate reference point bounds
		/// </summary>
		private void CalcRefPointBounds() {
		
			// Bounds are measured once for each name. While the name is empty they stay null, and
			// the draw code checks the name length before using them.
			if (m_rRefPointBounds == null && m_sRefPoint.Length > 0) {
				m_rRefPointBounds = new Rect();
				m_textBlue.GetTextBounds(m_sRefPoint, 0, m_sRefPoint.Length, m_rRefPointBounds);
			}	
		}
	}

}
