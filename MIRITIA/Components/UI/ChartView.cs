/*
 * Wraps a line or bar graph in a layout that adds zoom-in and zoom-out buttons, inflated from a
 * toolbar layout and placed inside the graph's second child view. The first zoom click records the
 * graph's current X span as the reference width, and each click then shrinks or grows the viewport
 * by 15% of that width, keeping its left edge. Clear drops the reference so the next zoom records
 * a new one. While RealTimeChart is set, the zoom handlers do nothing and touch on the graph stays
 * off.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.Jalrevex.Graphview;
using MIRITIA.CoreAndroid;
using MIRITIAComponents;

namespace MIRITIA.Components.UI
{
    public class ChartView : RelativeLayout
    {
        GraphView m_GraphView;
        IconButton btnZoomIn;
        IconButton btnZoomOut;
        /// <summary>
        /// Reference X span used for zoom steps; zero means it has not been recorded yet.
        /// </summary>
        double m_ViewPortSizeFit=0;
        bool m_RealTimeChart = false;

        public ChartView(Context context, ChartType type)
    : base(context)
        {
            Initialize(context, type, false, false);
        }



        public ChartView(Context context, ChartType type, bool largeButton, bool showHorizontalValue)
           : base(context)
        {
            Initialize(context, type, largeButton, showHorizontalValue);
        }

        public ChartView(Context context, ChartType type, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize(context, type, false, false);
        }

        public ChartView(Context context, ChartType type, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize(context, type, false, false);
        }

        void Initialize(Context context, ChartType type, bool largeButton, bool showHorizontalValue)
        {
            // Only ChartType.Line gives a line graph; every other value falls back to a bar graph.
            switch (type)
            {
                case ChartType.Line:
                    m_GraphView = new LineGraphView(context, "");
                    break;

                default:
                    m_GraphView = new BarGraphView(context, "");
                    break;

            }

            var zoomButtons = new LinearLayout(context);
            // Inflating with attachToRoot true makes the toolbar's views children of zoomButtons,
            // so the two FindViewById calls below search inside it.
            LayoutInflater.From(context).Inflate(Resource.Layout.ChartToolbar, zoomButtons, true);

            btnZoomIn = zoomButtons.FindViewById<IconButton>(Resource.Id.btnProfileZoomIn);
            btnZoomOut = zoomButtons.FindViewById<IconButton>(Resource.Id.btnProfileZoomOut);

            btnZoomIn.SetCompoundDrawablesWithIntrinsicBounds(0, Resource.Drawable.btnZoomPlus, 0, 0);
            btnZoomOut.SetCompoundDrawablesWithIntrinsicBounds(0, Resource.Drawable.btnZoomMinus, 0, 0);

            if (largeButton)
            {
                // The 48 dp size is converted to pixels for the current screen density.
                int buttonSize = DimensionConverter.DPToPixel(context, 48);

                btnZoomIn.LayoutParameters = new RelativeLayout.LayoutParams(buttonSize, buttonSize);
                ((RelativeLayout.LayoutParams)btnZoomIn.LayoutParameters).AddRule(LayoutRules.AlignParentTop);

                btnZoomOut.LayoutParameters = new RelativeLayout.LayoutParams(buttonSize, buttonSize);
                ((RelativeLayout.LayoutParams)btnZoomOut.LayoutParameters).AddRule(LayoutRules.AlignParentBottom);
            }

            // The check matters when largeButton is false, because the buttons then keep whatever
            // layout parameters the inflated layout gave them.
            if (showHorizontalValue && btnZoomOut.LayoutParameters != null)
                ((RelativeLayout.LayoutParams)btnZoomOut.LayoutParameters).BottomMargin = 22;

            // The graph is added at index 0 of this layout after the toolbar has been placed
            // inside it.
            btnZoomIn.Click += btnZoomInClick;
            btnZoomOut.Click += btnZoomOutClick;

            ((RelativeLayout)m_GraphView.GetChildAt(1)).AddView(zoomButtons, 1);

            SetPadding(4, 4, 4, 4);
            AddView(m_GraphView, 0);
        }

        public void SetButtonStyle(int style)
        {
            btnZoomIn.SetBackgroundResource(style);
            btnZoomOut.SetBackgroundResource(style);
        }

        /// <summary>
        /// Records the span only once, so every zoom step stays the same size until Clear resets
        /// it.
        /// </summary>
        private void SetViewPortSizeFit()
        {
            if (m_ViewPortSizeFit == 0)
            {
                m_ViewPortSizeFit = m_GraphView.GetMaxX(false) - m_GraphView.GetMinX(false);
            }
        }

        private double GetViewPortSize()
        {
            return m_GraphView.GetMaxX(false) - m_GraphView.GetMinX(false);
        }

        void btnZoomInClick(object sender, EventArgs e)
        {

            if (!m_RealTimeChart)
            {
                SetViewPortSizeFit();

                // With a reference width of 100 and a current span of 100, the new span is 85,
                // then 70 on the next click. When the result truncates to 0 or less, for example
                // 10 - 15 = -5, the viewport is left unchanged.
                var viewportSize = GetViewPortSize() - (m_ViewPortSizeFit * 0.15);

                if ((int)viewportSize > 0)
                {
                    var minX = m_GraphView.GetMinX(false);

                    m_GraphView.SetViewPort(minX, viewportSize);

                    m_GraphView.RedrawAll();
                }

                // Touch is turned off only while the viewport is wider than the reference width.
                m_GraphView.DisableTouch = (viewportSize > m_ViewPortSizeFit) ? true : false;
            }
        }

        void btnZoomOutClick(object sender, EventArgs e)
        {
            if (!m_RealTimeChart)
            {
                SetViewPortSizeFit();

                // With a reference width of 100, one zoom-out click from 100 gives 115, which is
                // wider than the reference, so touch is disabled.
                var viewportSize = GetViewPortSize() + (m_ViewPortSizeFit * 0.15);

                if ((int)viewportSize > 0)
                {

                    var minX = m_GraphView.GetMinX(false);

                    m_GraphView.SetViewPort(minX, viewportSize);

                    m_GraphView.RedrawAll();
                }

                m_GraphView.DisableTouch = (viewportSize > m_ViewPortSizeFit) ? true : false;
            }
        }

        /// <summary>
        /// After this call, the next zoom click records the span of whatever data the graph holds
        /// at that moment.
        /// </summary>
        public void Clear()
        {
            m_ViewPortSizeFit = 0;
        }

        public void ShowZoomButton()
        {
            btnZoomIn.Visibility = ViewStates.Visible;
            btnZoomOut.Visibility = ViewStates.Visible;
        }

        public void HideZoomButton()
        {
            btnZoomIn.Visibility = ViewStates.Gone;
            btnZoomOut.Visibility = ViewStates.Gone;
        }

        public GraphView GraphView { get { return m_GraphView; } }

        public bool RealTimeChart
        {
            get
            {
                return m_RealTimeChart;
            }
            // Turning real-time mode on disables both touch and clicks on the graph. Turning it
            // off enables both again, even if an earlier zoom-out had disabled touch.
            set
            {
                m_RealTimeChart = value;

                if (m_RealTimeChart)
                {
                    m_GraphView.DisableTouch = true;
                    m_GraphView.Clickable = false;
                }
                else
                {
                    m_GraphView.Clickable = true;
                    m_GraphView.DisableTouch = false;
                }
            }
        }
        
        

    }
}
