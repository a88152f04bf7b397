// Graphics part of the Android.Views.View stand-in: background, drawing hooks and the focus hook
// with its rectangle; nothing is rendered.
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Views
{
	public partial class View
	{
		private Drawable m_background;

		public Drawable Background
		{
			get { return m_background; }
			set { m_background = value; }
		}

		public void SetBackgroundColor(Color color) { m_background = new ColorDrawable(color); }
		public void SetBackgroundDrawable(Drawable d) { m_background = d; }
		public void SetBackgroundResource(int resid) { m_background = resid == 0 ? null : new Drawable { ResourceId = resid }; }

		public virtual void Draw(Canvas canvas) { OnDraw(canvas); }
		protected virtual void OnDraw(Canvas canvas) { }

		partial void OnFocusChangedPartial(bool gainFocus, FocusSearchDirection direction) { OnFocusChanged(gainFocus, direction, null); }
		protected virtual void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Rect previouslyFocusedRect) { }

	}
}
