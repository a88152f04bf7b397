// Stand-in for Android.Graphics.Drawables: blank placeholder drawables (no images here).
namespace Android.Graphics.Drawables
{
	public partial class Drawable : Java.Lang.Object
	{
		/// <summary>The resource id it was loaded from, 0 if made in code.</summary>
		public int ResourceId { get; set; }
		public virtual int IntrinsicWidth { get { return 0; } }
		public virtual int IntrinsicHeight { get { return 0; } }
		public Rect Bounds { get; set; } = new Rect();
		public int Alpha { get; set; } = 255;

		public void SetColorFilter(Color color, PorterDuff.Mode mode) { }
		public virtual void Draw(Canvas canvas) { }
	}

	public partial class ColorDrawable : Drawable
	{
		public Color Color { get; set; }
		public ColorDrawable() { }
		public ColorDrawable(Color color) { Color = color; }
	}

	public partial class BitmapDrawable : Drawable
	{
		public Bitmap Bitmap { get; private set; }
		public BitmapDrawable() { }
		public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }
		public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap) { Bitmap = bitmap; }
		public override int IntrinsicWidth { get { return Bitmap != null ? Bitmap.Width : 0; } }
		public override int IntrinsicHeight { get { return Bitmap != null ? Bitmap.Height : 0; } }
	}

}
