/*
 * Toolbar that inflates the titlebar layout into itself and shows a caption in its lbTitle text
 * view. InitControl runs the base initialisation before inflating. Title reads or writes the
 * caption; it returns an empty string and ignores writes when the view was not found.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;
using Android.Views;
using Android.Content.Res;
using System.Runtime.CompilerServices;
using MIRITIAComponents;

namespace MIRITIA.Components.UI
{
    public class TitleBar : ToolBar
    {
        private TextView m_Title;

        public TitleBar(Context context) :
            base(context)
        {
            InitControl(context);
        }

        public TitleBar(Context context, IAttributeSet attrs) :
            base(context, attrs)
        {
            InitControl(context);
        }

        public override void InitControl(Context context)
        {
            base.InitControl(context);

            LayoutInflater.From(context).Inflate(Resource.Layout.titlebar, this);

            m_Title = FindViewById<TextView>(Resource.Id.lbTitle);
        }

		public string Title 
		{
			get 
			{
                if (m_Title != null)
        			return m_Title.Text;
                return "";
			}
			set 
			{
                if (m_Title != null)
        			m_Title.Text = value;
			}
		}

        /// <summary>
        /// Makes the caption fill its parent in both directions with vertically centred text, using
        /// LinearLayout parameters. It needs m_Title to have been found by InitControl.
        /// </summary>
        public void UpdateLayout()
        {
            LinearLayout.LayoutParams p = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.FillParent, LinearLayout.LayoutParams.FillParent);
            m_Title.LayoutParameters = p;
            m_Title.Gravity = GravityFlags.CenterVertical;
        }

     }
}
