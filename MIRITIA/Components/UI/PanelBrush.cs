using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace MIRITIA.Components.UI
{
    /// <summary>
    /// Drawing layer over the sketch photo. Pen strokes go straight onto the sketch bitmap; arrows
    /// and the text block (a text with the three coordinate names) stay in their own layer, where
    /// an arrow can still be moved, until DrawArrowsAndTextsOnPermanentCanvas burns them in.
    /// Drawing by touch only happens while AllowDraw is set.
    /// </summary>
    public class PanelBrush : View
    {
        [Flags]
        public enum DrawingMod
        {
            None = 0,
            Arrow = 1,
            Text = 2,
            Pen = 4
        }

        private class ArrowItem
        {
            public float X, Y;
            public bool Selected;
        }

        private Bitmap m_Sketch;
        private Canvas m_SketchCanvas;
        private readonly List<ArrowItem> m_Arrows = new List<ArrowItem>();
        private string m_Text;
        private string[] m_CoordNames = new string[3];
        private float m_TextX, m_TextY;
        private bool m_HasText;
        private bool m_HasSketchContent;
        private Path m_Stroke;
        private float m_LastX, m_LastY;
        private readonly Paint m_Paint;

        /// <summary>Set whenever the drawing changes; the owner clears it after loading a photo.</summary>
        public bool m_IsModified;

        public PanelBrush(Context context) : base(context)
        {
            m_Paint = new Paint(PaintFlags.AntiAlias) { Color = Color.Red, StrokeWidth = 4 };
            m_Paint.SetStyle(Paint.Style.Stroke);
            Modality = DrawingMod.Arrow | DrawingMod.Text;
        }

        public PanelBrush(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public DrawingMod Modality { get; set; }

        public bool AllowDraw { get; set; }

        /// <summary>The permanent drawing, as large as the panel (null while the panel has no size).</summary>
        public Bitmap Sketch { get { return m_Sketch; } }

        public bool IsModified { get { return m_IsModified; } }

        /// <summary>Nothing drawn: no stroke or burnt-in item on the sketch, no arrow, no text.</summary>
        public bool IsEmpty { get { return !m_HasSketchContent && m_Arrows.Count == 0 && !m_HasText; } }

        /// <summary>Holds nothing since the last Clear.</summary>
        public bool IsClear { get { return IsEmpty; } }

        public void Resize(int width, int height)
        {
            m_Sketch = (width > 0 && height > 0) ? Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888) : null;
            m_SketchCanvas = m_Sketch != null ? new Canvas(m_Sketch) : null;
            m_HasSketchContent = false;
            Invalidate();
        }

        public void Clear()
        {
            if (!IsEmpty)
                m_IsModified = true;
            m_Arrows.Clear();
            m_Text = null;
            m_HasText = false;
            m_HasSketchContent = false;
            if (m_Sketch != null)
                Resize(m_Sketch.Width, m_Sketch.Height);
            Invalidate();
        }

        /// <summary>
        /// Adds an arrow in the middle of the panel, selected so that a drag moves it. Only while
        /// AllowDraw is set and arrows are allowed.
        /// </summary>
        public void DrawArrow()
        {
            if (!AllowDraw || (Modality & DrawingMod.Arrow) == 0)
                return;
            UnselectListArrow();
            m_Arrows.Add(new ArrowItem { X = Width / 2f, Y = Height / 2f, Selected = true });
            m_IsModified = true;
            Invalidate();
        }

        /// <summary>
        /// Places the text block: the text followed by the coordinate names. A null text keeps the
        /// text placed before and only takes the new names.
        /// </summary>
        public void DrawText(string text, string x, string y, string z)
        {
            m_CoordNames = new string[] { x, y, z };
            if (text != null)
                m_Text = text;
            if (!AllowDraw || (Modality & DrawingMod.Text) == 0 || string.IsNullOrEmpty(m_Text))
                return;
            if (!m_HasText)
            {
                m_TextX = Width / 4f;
                m_TextY = Height / 4f;
            }
            m_HasText = true;
            m_IsModified = true;
            Invalidate();
        }

        public void UnselectListArrow()
        {
            foreach (ArrowItem a in m_Arrows)
                a.Selected = false;
        }

        /// <summary>Burns the arrows and the text block into the sketch; they can no longer be moved.</summary>
        public void DrawArrowsAndTextsOnPermanentCanvas()
        {
            if (m_SketchCanvas != null)
                DrawLayer(m_SketchCanvas);
            if (m_Arrows.Count > 0 || m_HasText)
                m_HasSketchContent = true;
            m_Arrows.Clear();
            m_HasText = false;
            Invalidate();
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            if (m_Sketch != null)
                canvas.DrawBitmap(m_Sketch, 0, 0, null);
            DrawLayer(canvas);
        }

        private void DrawLayer(Canvas canvas)
        {
            foreach (ArrowItem a in m_Arrows)
            {
                canvas.DrawLine(a.X, a.Y + 40, a.X, a.Y, m_Paint);
                canvas.DrawLine(a.X - 12, a.Y + 12, a.X, a.Y, m_Paint);
                canvas.DrawLine(a.X + 12, a.Y + 12, a.X, a.Y, m_Paint);
            }
            if (m_HasText)
            {
                float line = m_Paint.TextSize > 0 ? m_Paint.TextSize : 14;
                canvas.DrawText(m_Text, m_TextX, m_TextY, m_Paint);
                for (int i = 0; i < m_CoordNames.Length; i++)
                    if (!string.IsNullOrEmpty(m_CoordNames[i]))
                        canvas.DrawText(m_CoordNames[i], m_TextX, m_TextY + line * (i + 1), m_Paint);
            }
        }

        /// <summary>
        /// In pen mode a drag draws a stroke on the sketch; otherwise a drag moves the selected
        /// arrow, and a touch selects the nearest arrow.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            float x = e.GetX();
            float y = e.GetY();
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    if (Modality == DrawingMod.Pen)
                    {
                        m_Stroke = new Path();
                        m_Stroke.MoveTo(x, y);
                    }
                    else
                        SelectArrowAt(x, y);
                    break;
                case MotionEventActions.Move:
                    if (Modality == DrawingMod.Pen && m_Stroke != null)
                    {
                        m_Stroke.LineTo(x, y);
                        if (m_SketchCanvas != null)
                            m_SketchCanvas.DrawLine(m_LastX, m_LastY, x, y, m_Paint);
                        m_HasSketchContent = true;
                        m_IsModified = true;
                    }
                    else
                    {
                        foreach (ArrowItem a in m_Arrows)
                            if (a.Selected)
                            {
                                a.X += x - m_LastX;
                                a.Y += y - m_LastY;
                                m_IsModified = true;
                            }
                    }
                    break;
                case MotionEventActions.Up:
                    m_Stroke = null;
                    break;
            }
            m_LastX = x;
            m_LastY = y;
            Invalidate();
            return true;
        }

        private void SelectArrowAt(float x, float y)
        {
            ArrowItem nearest = null;
            float best = float.MaxValue;
            foreach (ArrowItem a in m_Arrows)
            {
                float d = (a.X - x) * (a.X - x) + (a.Y - y) * (a.Y - y);
                if (d < best)
                {
                    best = d;
                    nearest = a;
                }
            }
            UnselectListArrow();
            if (nearest != null)
                nearest.Selected = true;
        }
    }

    /// <summary>
    /// The photo preview of the sketch panel: an image view.
    /// </summary>
    public class ImageViewExtended : Android.Widget.ImageView
    {
        public ImageViewExtended(Context context) : base(context)
        {
        }

        public ImageViewExtended(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ImageViewExtended(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
