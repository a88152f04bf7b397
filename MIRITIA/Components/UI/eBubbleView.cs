/*
 * Draws a circular level display: a fixed disc with two reference rings and, when data is present,
 * a smaller bubble offset from the centre by a two-component value. Update caps the offset by
 * m_dMax, stores it and invalidates the view only when an input changed. OnDraw then maps the
 * stored offset onto the disc. Tolerance sets both the on-target limit and m_dMax, which is 2.5
 * times larger and is the offset that brings the bubble to the disc's edge. The bubble colour
 * comes either from an interference flag or from a tolerance test.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Util;
using Android.Graphics;
using MIRITIA.CoreAndroid;

namespace MIRITIA.Components.UI
{
	public class eBubbleView : View
	{
		public const int DEFAULT_SIZE = 125;
		
		private Context m_context;
		private Paint paintRed;
		private Paint paintGreen;
		private Paint paintBorder;
		private Paint paintWhite;
		private Paint paintFill;
		private Paint paintFillGray;
	
		private bool m_bDisposed;
		
		private bool m_bData;
		private float m_dX;
		private float m_dY;
		private float m_dDir;
		/// <summary>
		/// These defaults follow the rule in Tolerance: 0.02 times 2.5 gives 0.05.
		/// </summary>
		private float m_dMax = 0.05f;
		private float m_dTolerance = 0.02f;
		private bool m_bDisplayNorth;
		private bool m_bInTolerance;
		private bool m_bInterference;
		
		float[] smooth = new float[3];
		float[] orientation = new float[3];
		float[] mAccel = new float[3];
		float[] mGeomagnetic = new float[3];
		float[] rotationMatrix = new float[9];
		
		public eBubbleView(Context context) : base(context)
		{
			Initialize(context);
		}
		
		public eBubbleView (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			Initialize(context);
		}

		public eBubbleView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
			Initialize(context);
		}

		public float Tolerance
		{ 
			set 
			{ 
				m_dTolerance = value;
				m_dMax = value * 2.5F;
			} 
		}
		
		/// <summary>
		/// Sets m_bInTolerance to the value, which makes OnDraw choose the colour from the
		/// interference flag, and sets m_bDisplayNorth to false.
		/// </summary>
		public bool DisplayNorth
		{ 
			set { m_bDisplayNorth = false; m_bInTolerance = value; } 
		}
		
		void Initialize(Context context)
		{
			m_bDisposed = false;
			
			m_context = context;
	
			paintBorder = new Paint();
			paintBorder.AntiAlias = true;
			if (MIRITIA.CoreAndroid.Device.IsTablet(m_context))
			{
				paintBorder.StrokeWidth = 4;      // border size
			}
			else
			{
				paintBorder.StrokeWidth = 2;      // border size
			}
			paintBorder.SetStyle(Paint.Style.Stroke);
			paintBorder.Color = new Color(50, 50, 50);  // border color

			paintFill = new Paint();
			paintFill.AntiAlias = true;
			paintFill.SetStyle(Paint.Style.Fill);
			paintFill.Color = Color.LightBlue;  // fill color
			paintFill.Alpha = 120;

			paintFillGray = new Paint();
			paintFillGray.AntiAlias = true;
			paintFillGray.SetStyle(Paint.Style.Fill);
			paintFillGray.Color = new Color(50, 50, 50);  // fill color

			paintWhite = new Paint();
			paintWhite.SetStyle(Paint.Style.Fill);
			paintWhite.Color = Color.White;  // fill color
			paintWhite.FakeBoldText = true;
			paintWhite.TextAlign = Paint.Align.Center;
			
			paintRed = new Paint();
			paintRed.AntiAlias = true;
			paintRed.SetStyle(Paint.Style.Fill);
			paintRed.Color = Color.Red;
			
			paintGreen = new Paint();
			paintGreen.AntiAlias = true;
			paintGreen.SetStyle(Paint.Style.Fill);
			paintGreen.Color = Color.DarkBlue;
		}
		
		/// <summary>
		/// The m_bDisposed flag stops the paints from being disposed twice; base.Dispose runs on
		/// every call.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!m_bDisposed)
			{
				if (disposing)
				{
					paintRed.Dispose();
					paintBorder.Dispose();
					paintFill.Dispose();
					paintGreen.Dispose();
					paintFillGray.Dispose();
					paintWhite.Dispose();
				}
				
				// Indicate that the instance has been disposed.
				paintRed = null;
				paintBorder = null;
				paintFill = null;
				paintGreen = null;
				paintFillGray = null;
				paintWhite = null;
				m_bDisposed = true;
			}

			base.Dispose(disposing);
		}
		
#region Eventi	

		/// <summary>
		/// Short form for callers without direction or interference data; these default to 0 and
		/// false.
		/// </summary>
		public void Update(bool bData, float dX, float dY)
		{
			Update(bData, dX, dY, 0, false);
		}
		public void Update(bool bData, float dX, float dY, float dDir, bool bInterference)
		{
			// When nothing has changed, all work is skipped, including the redraw.
			if (m_bData != bData || m_dX != dX || m_dY != dY)
			{
				double dYcomp, dZcomp, dHcomp, dDcomp, dModule;
				// Only dYcomp and dZcomp multiplied by dModule are stored, and dModule is first
				// capped at m_dMax. This bounds the scale the bubble offset can reach.
				Maths.Versore(0, 0, dX, dY, out dYcomp, out dZcomp, out dHcomp, out dDcomp, out dModule);
				if (dModule > m_dMax)
					dModule = m_dMax;
					
				m_bData = bData;
				m_dX = (float)(dYcomp * dModule);
				m_dY = (float)(dZcomp * dModule);
				m_dDir = dDir;
				m_bInterference = bInterference;
				this.Invalidate();
			}
		}

		protected override void OnDraw (Canvas canvas)
		{
			base.OnDraw(canvas);
			
			canvas.DrawColor(Color.Transparent);
			
			var wi = this.MeasuredWidth;
			var he = this.MeasuredHeight;

			float x = wi / 2;
			float y = he / 2;
			// Radius of the outer ring: half the smaller side, reduced by 4 dp.
			float smallest = System.Math.Min(x, y) - DimensionConverter.DPToPixel(m_context, 4);

			canvas.DrawCircle(x, y, smallest, paintFill);
			
			if (m_bData)
			{
				// An offset of m_dMax moves the bubble two thirds of the radius outward, and the
				// bubble's radius is one third, so it just touches the outer ring. Example: with
				// smallest 60, m_dX 0.05 and m_dMax 0.05, cx = x + 40 and the bubble spans x+20 to
				// x+60. Y is negated because canvas y grows downward.
				var cx = (smallest-smallest/3) * m_dX / m_dMax + x;
				var cy = (smallest-smallest/3) * -m_dY / m_dMax + y;
				// With m_bInTolerance set, the colour depends only on interference: red with it,
				// paintGreen (dark blue) without. Otherwise the bubble is dark blue when both
				// components are within tolerance and red when either is outside.
				if (m_bInTolerance)
				{
					if (m_bInterference)
						canvas.DrawCircle(cx, cy, smallest / 3, paintRed);
					else
						canvas.DrawCircle(cx, cy, smallest / 3, paintGreen);
				}
				else if (System.Math.Abs(m_dX) <= m_dTolerance && System.Math.Abs(m_dY) <= m_dTolerance)
				{
					canvas.DrawCircle(cx, cy, smallest / 3, paintGreen);
				}
				else
				{
					canvas.DrawCircle(cx, cy, smallest / 3, paintRed);
				}
			}
			// The rings are drawn after the bubble so they stay on top of it.
			canvas.DrawCircle(x, y, smallest, paintBorder);
			canvas.DrawCircle(x, y, smallest / 2, paintBorder);
			
			if (m_bData && m_bDisplayNorth)
			{
				paintWhite.TextSize = smallest/6;
				// m_dDir is read in radians from the +x axis, and canvas y grows downward, so a
				// positive angle turns clockwise on screen.
				var xdir = (float)(x+smallest*System.Math.Cos(m_dDir));
				var ydir = (float)(y+smallest*System.Math.Sin(m_dDir));
				canvas.DrawCircle(xdir, ydir, smallest / 8, paintFillGray);
				// DrawText puts the baseline at y, so moving it down by smallest/14 brings the N
				// close to the marker's centre.
				ydir = ydir + smallest / 14;
				canvas.DrawText("N", xdir, ydir, paintWhite);
			}
		}

#endregion
	}		
}
