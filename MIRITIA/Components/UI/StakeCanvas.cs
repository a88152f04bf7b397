/*
 * A view that draws nothing of its own: after the base drawing, each OnDraw hands its canvas to
 * the OnViewerDraw handlers, if any are attached.
 */
using Android.Content;
using Android.Views;
using Android.Util;
using Android.Graphics;

namespace MIRITIA.Components.UI
{
	public class StakeCanvas : View
	{
		public event EventViewerDraw OnViewerDraw;
		#region Constructor
		public StakeCanvas(Context context)
			: base(context)
		{		
		}
		#endregion
		
		#region Eventi
		protected override void OnDraw(Canvas canvas)
		{
			base.OnDraw(canvas);
			
			if (this.OnViewerDraw != null)
			{
				this.OnViewerDraw(canvas);
			}			
		}

		#endregion
	}		
}
