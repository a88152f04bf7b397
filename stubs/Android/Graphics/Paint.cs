// Stand-in for Android.Graphics.Paint and its enums: holds the drawing settings, draws nothing.
namespace Android.Graphics
{
	[System.Flags]
	public enum PaintFlags { AntiAlias = 1, FilterBitmap = 2, Dither = 4 }

	public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

	public partial class Typeface : Java.Lang.Object
	{
		public TypefaceStyle Style { get; private set; }
		public static Typeface Default = new Typeface();
		public static Typeface Create(Typeface family, TypefaceStyle style) { return new Typeface { Style = style }; }
		public static Typeface Create(string familyName, TypefaceStyle style) { return new Typeface { Style = style }; }
	}

	public partial class PorterDuff : Java.Lang.Object
	{
		public enum Mode { Clear, Src, Dst, SrcOver, DstOver, SrcIn, DstIn, SrcOut, DstOut, SrcAtop, DstAtop, Xor, Multiply, Screen }
	}


	public partial class Paint : Java.Lang.Object
	{
		public enum Style { Fill, Stroke, FillAndStroke }
		public enum Align { Left, Center, Right }
		public enum Cap { Butt, Round, Square }
		public enum Join { Miter, Round, Bevel }

		private Style m_style;

		public Paint() { }
		public Paint(PaintFlags flags) { AntiAlias = (flags & PaintFlags.AntiAlias) != 0; }

		public Color Color { get; set; }
		public int Alpha { get { return Color.A; } set { Color c = Color; c.A = (byte)value; Color = c; } }
		public bool AntiAlias { get; set; }
		public bool Dither { get; set; }
		public bool FakeBoldText { get; set; }
		public float StrokeWidth { get; set; }
		public Cap StrokeCap { get; set; }
		public Join StrokeJoin { get; set; }
		public Align TextAlign { get; set; }
		public float TextSize { get; set; }
		public Typeface Typeface { get; private set; }

		public void SetStyle(Style style) { m_style = style; }
		public Typeface SetTypeface(Typeface typeface) { Typeface = typeface; return typeface; }
		public void SetShadowLayer(float radius, float dx, float dy, Color shadowColor) { }

		/// <summary>No font here: a character is taken as 0.6 of the text size wide.</summary>
		public float MeasureText(string text) { return text == null ? 0 : text.Length * TextSize * 0.6f; }

		public void GetTextBounds(string text, int start, int end, Rect bounds)
		{
			bounds.Set(0, (int)-TextSize, (int)MeasureText(text.Substring(start, end - start)), 0);
		}
	}
}
