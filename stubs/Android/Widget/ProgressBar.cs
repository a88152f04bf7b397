// Stand-in for Android.Widget ProgressBar and SeekBar: they keep their progress; the host moves a seek bar.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public partial class ProgressBar : View
	{
		private int m_progress;

		public ProgressBar(Context context) : base(context) { }
		public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected ProgressBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public bool Indeterminate { get; set; }
		public Drawable IndeterminateDrawable { get; set; } = new Drawable();
		public int Max { get; set; } = 100;

		public virtual int Progress
		{
			get { return m_progress; }
			set { m_progress = Math.Max(0, Math.Min(Max, value)); OnProgressSet(); }
		}

		internal virtual void OnProgressSet() { }
	}

	public partial class SeekBar : ProgressBar
	{
		public partial class ProgressChangedEventArgs : EventArgs
		{
			public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser) { SeekBar = seekBar; Progress = progress; FromUser = fromUser; }
			public SeekBar SeekBar { get; private set; }
			public int Progress { get; private set; }
			public bool FromUser { get; private set; }
		}

		public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

		public SeekBar(Context context) : base(context) { }
		public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected SeekBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		internal override void OnProgressSet()
		{
			if (ProgressChanged != null)
				ProgressChanged(this, new ProgressChangedEventArgs(this, Progress, false));
		}
	}
}
