/*
 * A Button that can centre its compound icon and text together. The drawable overload of
 * SetCompoundDrawablesWithIntrinsicBounds records which side holds the icon and its size. On each
 * layout, OnLayout measures the text and adds the icon size and icon padding. When AutoCenter is
 * on, it then sets the padding and compound drawable padding so the group sits in the middle. The
 * icon padding comes from the iconPadding styled attribute or from setIconPadding.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using MIRITIAComponents;

namespace MIRITIA.Components.UI
{
    public class IconButton : Button
    {
        /// <summary>
        /// Intrinsic width of the last left or right icon; drawableHeight holds the height of a top
        /// icon. Both stay 0 until an icon is set.
        /// </summary>
        protected int drawableWidth = 0;
        protected int drawableHeight = 0;
        DrawablePositions drawablePosition;

        private Context m_context;
        protected int iconPadding = 0;

        // set padding fro AutoCenter
        public bool AutoCenter = false;
        /// <summary>
        /// OnLayout reuses this rectangle to receive the text bounds; every constructor creates it.
        /// </summary>
        Rect bounds = null;


        public IconButton(Context context) : base(context)
        {
            this.m_context = context;
            bounds = new Rect();
        }

        /// <summary>
        /// JNI constructor: m_context and bounds are set here, as OnLayout needs both.
        /// </summary>
        public IconButton(System.IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
            this.m_context = this.Context;
            bounds = new Rect();
        }

        public IconButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.m_context = context;
            bounds = new Rect();
            // m_context is assigned first because applyAttributes reads the styled attributes
            // through it.
            this.applyAttributes(attrs);
        }

        public IconButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            this.m_context = context;
            bounds = new Rect();
            this.applyAttributes(attrs);
        }

        protected void applyAttributes(IAttributeSet attrs)
        {
            if (this.bounds == null)
            {
                this.bounds = new Rect();
            }

            TypedArray att = m_context.ObtainStyledAttributes(attrs, Resource.Styleable.IconButton);

            int padding = att.GetDimensionPixelSize(Resource.Styleable.IconButton_iconPadding, 0);
            this.setIconPadding(padding, false);

            // Returns the typed array to the framework; it must not be read after this.
            att.Recycle();
        }

        /// <summary>
        /// Set padding om the drawable relative to the text in the button.
        /// </summary>
        /// <param name="padding">Padding in pixels.</param>
        public void setIconPadding(int padding, bool requestLayout = true)
        {
            this.iconPadding = padding;
            // A layout pass is requested so that OnLayout recomputes the centring with the new
            // padding.
            this.RequestLayout();
        }

        private enum DrawablePositions
        {
            NONE = 0,
            LEFT = 1,
            RIGHT = 2,
            TOP = 3
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {

            base.OnLayout(changed, left, top, right, bottom);

            // Calculate the total width of the drawable and the text
            int textWidth = 0;
            int textHeight = 0;

            Paint textPaint = this.Paint;
            // Appending an empty string turns a null Text into an empty one.
            string text = this.Text + "";

            if (text.Length > 0)
            {
                textPaint.GetTextBounds(text, 0, text.Length, this.bounds);
                textWidth = this.bounds.Width();
                textHeight = this.bounds.Height();
            }

            int totalHorizontalWidth = drawableWidth + this.iconPadding + textWidth;
            int totalVerticalHeight = drawableHeight + this.iconPadding + textHeight;

            // In landscape, text wider than the button is counted as one line per space-separated
            // word, so three words triple the text height.
            if (MIRITIA.CoreAndroid.Device.IsLandscape(m_context) && textWidth > this.Width)
            {
                // break string
                int textLines = text.Split(' ').Length;
                totalVerticalHeight = drawableHeight + this.iconPadding + (textHeight * textLines);
            }

            // These offsets centre the group. For example, width 300 with a 48 px icon, padding 8
            // and 100 px of text gives a total of 156 and a left offset of 150 - 78 = 72.
            int paddingleft = (int)(((double)this.Width / 2) - ((double)totalHorizontalWidth / 2));
            int paddingTop = (int)(((double)this.Height / 2) - ((double)totalVerticalHeight / 2));


            if (AutoCenter)
            {
                if (this.drawablePosition == DrawablePositions.TOP)
                {
                    // The compound padding becomes the negative offset plus the icon padding; with
                    // the numbers above, a left icon gets -72 + 8 = -64.
                    this.CompoundDrawablePadding = -paddingTop + this.iconPadding;
                }
                else
                {
                    this.CompoundDrawablePadding = -paddingleft + this.iconPadding;
                }

            }

            if (!AutoCenter)
            {
                return;
            }

            // Padding goes on the icon's side: a left icon pads left, a right icon pads right and
            // a top icon pads top. With no icon, all padding is reset to 0.
            switch (this.drawablePosition)
            {
                case DrawablePositions.LEFT:
                    if (AutoCenter)
                    {
                        this.SetPadding(paddingleft, 0, 0, 0);
                    }
                    break;


                case DrawablePositions.RIGHT:
                    // Padding is set here only when AutoCenter is on.
                    this.SetPadding(0, 0, paddingleft, 0);
                    break;


                case DrawablePositions.TOP:
                    this.SetPadding(0, paddingTop, 0, 0);
                    break;


                default:
                    this.SetPadding(0, 0, 0, 0);
                    break;
            }
        }

        public override void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom)
        {
            base.SetCompoundDrawablesWithIntrinsicBounds(left, top, right, bottom);

            // Only one position is recorded, checked left first, then right, then top; a
            // bottom-only icon counts as NONE.
            if (left != null)
            {
                this.drawableWidth = left.IntrinsicWidth;
                this.drawablePosition = DrawablePositions.LEFT;
            }
            else if (right != null)
            {
                this.drawableWidth = right.IntrinsicWidth;
                this.drawablePosition = DrawablePositions.RIGHT;
            }
            else if (top != null)
            {
                this.drawableHeight = top.IntrinsicHeight;
                this.drawablePosition = DrawablePositions.TOP;
            }
            else
            {
                this.drawablePosition = DrawablePositions.NONE;
            }

            this.RequestLayout();
        }
    }
}
