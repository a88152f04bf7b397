// Stand-in for Android.Graphics Canvas, Bitmap, BitmapFactory, Matrix and Camera: sizes and
// transforms are kept, nothing is rendered (no renderer here; a compressed bitmap is an empty file).
using System;
using System.IO;

namespace Android.Graphics
{
	public partial class Canvas : Java.Lang.Object
	{
		private Bitmap m_bitmap;

		public Canvas() { }
		public Canvas(Bitmap bitmap) { m_bitmap = bitmap; }

		public int Width { get { return m_bitmap != null ? m_bitmap.Width : 0; } }
		public int Height { get { return m_bitmap != null ? m_bitmap.Height : 0; } }

		public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) { }
		public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint) { }
		public void DrawBitmap(Bitmap bitmap, Matrix matrix, Paint paint) { }
		public void DrawCircle(float cx, float cy, float radius, Paint paint) { }
		public void DrawColor(Color color) { }
		public void DrawColor(Color color, PorterDuff.Mode mode) { }
		public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) { }
		public void DrawPath(Path path, Paint paint) { }
		public void DrawRect(float left, float top, float right, float bottom, Paint paint) { }
		public void DrawRect(Rect r, Paint paint) { }
		public void DrawRect(RectF r, Paint paint) { }
		public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint) { }
		public void DrawText(string text, float x, float y, Paint paint) { }
		public int Save() { return 0; }
		public void Restore() { }
		public void Rotate(float degrees) { }
		public void Rotate(float degrees, float px, float py) { }
		public void Translate(float dx, float dy) { }
		public void Scale(float sx, float sy) { }
		public void Concat(Matrix matrix) { }
	}

	public partial class Bitmap : Java.Lang.Object
	{
		public enum Config { Alpha8, Rgb565, Argb4444, Argb8888 }
		public enum CompressFormat { Jpeg, Png, Webp }

		public int Width { get; private set; }
		public int Height { get; private set; }
		public bool IsRecycled { get; private set; }

		public static Bitmap CreateBitmap(int width, int height, Config config) { return new Bitmap { Width = width, Height = height }; }
		public static Bitmap CreateBitmap(Bitmap source) { return new Bitmap { Width = source.Width, Height = source.Height }; }
		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
		{
			return new Bitmap { Width = width, Height = height };
		}

		public void Recycle() { IsRecycled = true; }

		/// <summary>No encoder here: nothing is written to the stream.</summary>
		public bool Compress(CompressFormat format, int quality, Stream stream) { return true; }
	}

	public partial class BitmapFactory : Java.Lang.Object
	{
		public partial class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds { get; set; }
			public int InSampleSize { get; set; }
			public bool InPurgeable { get; set; }
			public int OutWidth { get; set; }
			public int OutHeight { get; set; }
		}

		/// <summary>No decoder: a file that exists gives a blank 1x1 bitmap, a missing one null.</summary>
		public static Bitmap DecodeFile(string pathName, Options opts = null)
		{
			if (!File.Exists(pathName))
				return null;
			if (opts != null) { opts.OutWidth = 1; opts.OutHeight = 1; if (opts.InJustDecodeBounds) return null; }
			return Bitmap.CreateBitmap(1, 1, Bitmap.Config.Argb8888);
		}

		public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) { return Bitmap.CreateBitmap(1, 1, Bitmap.Config.Argb8888); }
	}

	public partial class Matrix : Java.Lang.Object
	{
		public bool PostRotate(float degrees) { return true; }
		public bool PostRotate(float degrees, float px, float py) { return true; }
		public bool PreRotate(float degrees) { return true; }
		public bool PostScale(float sx, float sy) { return true; }
		public bool PostTranslate(float dx, float dy) { return true; }
		public bool PreTranslate(float dx, float dy) { return true; }
		public void Reset() { }
	}

	public partial class Camera : Java.Lang.Object
	{
		public void Save() { }
		public void Restore() { }
		public void Translate(float x, float y, float z) { }
		public void RotateY(float deg) { }
		public void GetMatrix(Matrix matrix) { }
	}
}
