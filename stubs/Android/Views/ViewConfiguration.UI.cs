// Stand-in for Android.Views.ViewConfiguration: the touch distances of a phone screen (no real screen here).
using Android.Content;

namespace Android.Views
{
	public partial class ViewConfiguration : Java.Lang.Object
	{
		public static ViewConfiguration Get(Context context) { return new ViewConfiguration(); }

		public int ScaledPagingTouchSlop { get { return 16; } }
	}
}
