// Stand-in for Android.Graphics Rect (edges in Rect.cs), RectF, Point and Path: plain geometry values (a path draws nothing, so keeps no points).
namespace Android.Graphics
{
	public partial class Rect : Java.Lang.Object
	{
		public Rect() { }
		public Rect(int left, int top, int right, int bottom) { Set(left, top, right, bottom); }
		public Rect(Rect r) { Set(r.Left, r.Top, r.Right, r.Bottom); }

		public void Set(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
		public int Width() { return Right - Left; }
		public int Height() { return Bottom - Top; }
		public int CenterX() { return (Left + Right) / 2; }
		public int CenterY() { return (Top + Bottom) / 2; }
		public bool Contains(int x, int y) { return x >= Left && x < Right && y >= Top && y < Bottom; }
	}

	public partial class RectF : Java.Lang.Object
	{
		public float Left, Top, Right, Bottom;

		public RectF() { }
		public RectF(float left, float top, float right, float bottom) { Set(left, top, right, bottom); }

		public void Set(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
		public float Width() { return Right - Left; }
		public float Height() { return Bottom - Top; }
		public float CenterX() { return (Left + Right) / 2; }
		public float CenterY() { return (Top + Bottom) / 2; }
	}

	public partial class Point : Java.Lang.Object
	{
		public int X, Y;
		public Point() { }
		public Point(int x, int y) { X = x; Y = y; }
		public void Set(int x, int y) { X = x; Y = y; }
	}

	public partial class Path : Java.Lang.Object
	{
		public void MoveTo(float x, float y) { }
		public void LineTo(float x, float y) { }
		public void Close() { }
	}
}
