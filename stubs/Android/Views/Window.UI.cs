// Graphics part of the Android.Views.Window stand-in: the window's background drawable.
using Android.Graphics.Drawables;

namespace Android.Views
{
	public partial class Window
	{
		public Drawable BackgroundDrawable { get; private set; }
		public void SetBackgroundDrawable(Drawable drawable) { BackgroundDrawable = drawable; }
	}
}
