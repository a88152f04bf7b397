// Stand-in for Android.Support.V7.App.AlertDialog: the platform stand-in's alert dialog (a window
// over the current activity the host can read and press), under the support library's name.
using Android.Content;

namespace Android.Support.V7.App
{
	public partial class AlertDialog : Android.App.AlertDialog
	{
		protected internal AlertDialog(Context context) : base(context) { }

		public new partial class Builder : Android.App.AlertDialog.Builder
		{
			public Builder(Context context) : base(context) { }
			public Builder(Context context, int themeResId) : base(context, themeResId) { }

			public new AlertDialog Create() { return Fill(new AlertDialog(Context)); }
			public new AlertDialog Show() { AlertDialog d = Create(); d.Show(); return d; }
		}
	}
}
