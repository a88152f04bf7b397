// Graphics part of the Resources and TypedArray stand-ins: colours as Color, drawables as blank
// placeholders that remember their resource id.
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Content.Res
{
	public partial class Resources
	{
		public Color GetColor(int id) { return new Color(GetColorValue(id)); }
		public Color GetColor(int id, Theme theme) { return GetColor(id); }
		public Drawable GetDrawable(int id) { return new Drawable { ResourceId = id }; }
		public Drawable GetDrawable(int id, Theme theme) { return GetDrawable(id); }
	}

	public partial class TypedArray
	{
		public Color GetColor(int index, int defValue) { return new Color(GetColorValue(index, defValue)); }
		public Color GetColor(int index, Color defValue) { return new Color(GetColorValue(index, defValue.ToArgb())); }

		public Drawable GetDrawable(int index)
		{
			int id = GetResourceId(index, 0);
			return id == 0 ? null : new Drawable { ResourceId = id };
		}
	}
}
