// Stand-in for Android.Graphics.Color: a packed ARGB colour value, no renderer behind it.
using System;
using System.Globalization;

namespace Android.Graphics
{
	public partial struct Color
	{
		private int m_argb;

		public Color(int argb) { m_argb = argb; }
		public Color(uint argb) { m_argb = unchecked((int)argb); }
		public Color(int r, int g, int b) : this(255, r, g, b) { }
		public Color(int a, int r, int g, int b) { m_argb = ((a & 0xFF) << 24) | ((r & 0xFF) << 16) | ((g & 0xFF) << 8) | (b & 0xFF); }

		public byte A { get { return (byte)((m_argb >> 24) & 0xFF); } set { m_argb = (m_argb & 0x00FFFFFF) | (value << 24); } }
		public byte R { get { return (byte)((m_argb >> 16) & 0xFF); } set { m_argb = (int)(m_argb & 0xFF00FFFF) | (value << 16); } }
		public byte G { get { return (byte)((m_argb >> 8) & 0xFF); } set { m_argb = (int)(m_argb & 0xFFFF00FF) | (value << 8); } }
		public byte B { get { return (byte)(m_argb & 0xFF); } set { m_argb = (int)(m_argb & 0xFFFFFF00) | value; } }

		public int ToArgb() { return m_argb; }

		public static Color Argb(int a, int r, int g, int b) { return new Color(a, r, g, b); }
		public static Color Rgb(int r, int g, int b) { return new Color(r, g, b); }

		/// <summary>Reads "#RRGGBB" or "#AARRGGBB"; anything else is refused as on a device.</summary>
		public static Color ParseColor(string colorString)
		{
			if (colorString == null || !colorString.StartsWith("#") || (colorString.Length != 7 && colorString.Length != 9))
				throw new ArgumentException("Unknown color");
			uint v = uint.Parse(colorString.Substring(1), NumberStyles.HexNumber);
			if (colorString.Length == 7)
				v |= 0xFF000000;
			return new Color(v);
		}

		public static implicit operator int(Color c) { return c.m_argb; }
		public static bool operator ==(Color a, Color b) { return a.m_argb == b.m_argb; }
		public static bool operator !=(Color a, Color b) { return a.m_argb != b.m_argb; }
		public override bool Equals(object obj) { return obj is Color && ((Color)obj).m_argb == m_argb; }
		public override int GetHashCode() { return m_argb; }
		public override string ToString() { return "#" + m_argb.ToString("X8"); }

		public static Color Transparent { get { return new Color(0); } }
		public static Color Black { get { return new Color(0xFF000000); } }
		public static Color White { get { return new Color(0xFFFFFFFF); } }
		public static Color Red { get { return new Color(0xFFFF0000); } }
		public static Color Green { get { return new Color(0xFF008000); } }
		public static Color Blue { get { return new Color(0xFF0000FF); } }
		public static Color Gray { get { return new Color(0xFF808080); } }
		public static Color DarkGray { get { return new Color(0xFFA9A9A9); } }
		public static Color LightGray { get { return new Color(0xFFD3D3D3); } }
		public static Color DarkBlue { get { return new Color(0xFF00008B); } }
		public static Color LightBlue { get { return new Color(0xFFADD8E6); } }
		public static Color Navy { get { return new Color(0xFF000080); } }
	}
}
