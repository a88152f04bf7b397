// Stand-in for Android.App.DatePickerDialog (and the Android.Widget.DatePicker it holds): the host
// sets the date (month counted from 0) and presses the positive button, which reports it to the listener.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.App
{
	public partial class DatePickerDialog : AlertDialog
	{
		public partial interface IOnDateSetListener : IJavaObject
		{
			void OnDateSet(Android.Widget.DatePicker view, int year, int month, int dayOfMonth);
		}

		private readonly Android.Widget.DatePicker m_picker;

		public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context)
		{
			m_picker = new Android.Widget.DatePicker(context) { Year = year, Month = month, DayOfMonth = dayOfMonth };
			SetView(m_picker);
			SetButton((int)DialogButtonType.Positive, "OK", (s, e) => { if (listener != null) listener.OnDateSet(m_picker, m_picker.Year, m_picker.Month, m_picker.DayOfMonth); });
			SetButton((int)DialogButtonType.Negative, "Cancel", (s, e) => Cancel());
		}

		public Android.Widget.DatePicker DatePicker { get { return m_picker; } }
	}
}

namespace Android.Widget
{
	public partial class DatePicker : Android.Views.ViewGroup
	{
		public DatePicker(Context context) : base(context) { }
		public DatePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public int Year { get; set; }
		public int Month { get; set; }
		public int DayOfMonth { get; set; }
	}
}
