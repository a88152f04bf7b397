// Stand-in for the Java chart library that the 002 GraphView binding wraps (com.jalrevex.graphview
// GraphView and BarGraphView, not in the tree): plain views holding a viewport; nothing is drawn.
// Compiled into the app assembly (Zenith.csproj), since it names the binding's types.
using System;
using Android.Content;
using Android.Runtime;
using Android.Widget;

namespace Com.Jalrevex.Graphview
{
	[Register("com/jalrevex/graphview/GraphView", DoNotGenerateAcw = true)]
	public abstract partial class GraphView : LinearLayout
	{
		private double m_viewportStart;
		private double m_viewportSize;

		/// <summary>As the library builds it: a label area (child 0) and the graph area (child 1).</summary>
		protected GraphView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			AddView(new Android.Views.View((Context)null));
			AddView(new RelativeLayout((Context)null));
		}

		public bool DisableTouch { get; set; }

		/// <summary>The X range shown; with no series data here it is the viewport the caller set.</summary>
		public double GetMinX(bool ignoreViewport) { return m_viewportStart; }
		public double GetMaxX(bool ignoreViewport) { return m_viewportStart + m_viewportSize; }

		public void SetViewPort(double start, double size)
		{
			m_viewportStart = start;
			m_viewportSize = size;
		}

		public void RedrawAll() { Invalidate(); }

		public abstract void DrawSeries(Android.Graphics.Canvas canvas, IGraphViewDataInterface[] values, float graphwidth, float graphheight, float border, double minX, double minY, double diffX, double diffY, float horstart, GraphViewSeries.GraphViewSeriesStyle style);
	}

	[Register("com/jalrevex/graphview/BarGraphView", DoNotGenerateAcw = true)]
	public partial class BarGraphView : GraphView
	{
		public BarGraphView(Context context, string title) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer) { }

		public override void DrawSeries(Android.Graphics.Canvas canvas, IGraphViewDataInterface[] values, float graphwidth, float graphheight, float border, double minX, double minY, double diffX, double diffY, float horstart, GraphViewSeries.GraphViewSeriesStyle style) { }
	}
}
