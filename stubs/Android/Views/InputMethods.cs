// Stand-in for Android.Views.InputMethods: no soft keyboard here; it records whether it was asked to show.
using System;

namespace Android.Views.InputMethods
{
	public enum ImeAction { Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6, Previous = 7 }

	[Flags]
	public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

	[Flags]
	public enum ShowFlags { Implicit = 1, Forced = 2 }

	[Flags]
	public enum ShowSoftInputFlags { None = 0, Implicit = 1, Forced = 2 }

	public partial class InputMethodManager : Java.Lang.Object
	{
		public bool SoftInputShown { get; private set; }

		public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) { SoftInputShown = false; return true; }
		public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) { SoftInputShown = !SoftInputShown; }
		public void ToggleSoftInputFromWindow(Android.OS.IBinder windowToken, ShowSoftInputFlags showFlags, HideSoftInputFlags hideFlags) { SoftInputShown = !SoftInputShown; }
	}
}
