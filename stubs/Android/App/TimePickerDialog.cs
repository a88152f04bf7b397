// Stand-in for Android.App.TimePickerDialog (and the Android.Widget.TimePicker it holds): the host
// sets the time and presses the positive button, which reports it to the listener.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.App
{
    public partial class TimePickerDialog : AlertDialog
    {
        public partial interface IOnTimeSetListener : IJavaObject
        {
            void OnTimeSet(Android.Widget.TimePicker view, int hourOfDay, int minute);
        }

        readonly IOnTimeSetListener listener;
        readonly Android.Widget.TimePicker picker;

        public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            this.listener = listener;
            picker = new Android.Widget.TimePicker(context) { Hour = hourOfDay, Minute = minute, Is24HourView = is24HourView };
            SetView(picker);
            SetButton((int)DialogButtonType.Positive, "OK", (s, e) => { if (listener != null) listener.OnTimeSet(picker, picker.Hour, picker.Minute); });
            SetButton((int)DialogButtonType.Negative, "Cancel", (s, e) => Cancel());
        }

        public Android.Widget.TimePicker TimePicker { get { return picker; } }
    }
}

namespace Android.Widget
{
    public partial class TimePicker : Android.Views.ViewGroup
    {
        public TimePicker(Context context) : base(context) { }
        public TimePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int Hour { get; set; }
        public int Minute { get; set; }
        public bool Is24HourView { get; set; }
    }
}
