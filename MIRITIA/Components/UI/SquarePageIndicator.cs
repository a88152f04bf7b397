/*
 * Draws a page indicator for a ViewPager: one rounded square per adapter page, centers five square
 * sizes apart, plus a filled rectangle over the current page. SetViewPager binds the pager and
 * makes this view its page change listener. OnPageScrolled and OnPageSelected update the page and
 * pixel offset, so OnDraw slides the fill between squares, or jumps it to whole pages when snap is
 * on, and each callback is passed on to an optional listener. Touches on the indicator fake-drag
 * the pager and taps in the outer thirds step one page; the current page survives instance-state
 * saving through SavedState.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using MIRITIAComponents;

namespace MIRITIA.Components.UI
{
	/// <summary>
	/// Draws a square for each page. The current page is filled
	/// in, and if the user swipes between pages, the fill color will reflect this
	///  / movement.
	/// </summary>
	public class SquarePageIndicator : View, PageIndicator, ViewPager.IOnPageChangeListener
	{
		/// <summary>
		/// The only values setOrientation accepts; in vertical mode OnDraw and OnMeasure swap the
		/// axes.
		/// </summary>
		private const int HORIZONTAL = 0;
		private const int VERTICAL = 1;

		private float mSquareSize;
		private Paint mPaintPageFill;
		private Paint mPaintStroke;
		private Paint mPaintFill;

		private ViewPager mViewPager;
		private ViewPager.IOnPageChangeListener mListener;

		private int mCurrentPage;
		/// <summary>
		/// The page the fill shows when snap is on; it changes only in OnPageSelected and on state
		/// restore, so the fill jumps instead of following the scroll.
		/// </summary>
		private int mSnapPage;
		/// <summary>
		/// Pixel distance scrolled past mCurrentPage, from OnPageScrolled; mPageSize is the pager's
		/// width or height along the orientation and turns this offset into a page fraction.
		/// </summary>
		private int mCurrentOffset;
		private int mScrollState;
		private int mPageSize;
		private int mOrientation;
		private bool mCentered;
		private bool mSnap;

		private bool m_ScrollAnimation = false;

		public SquarePageIndicator(Context context) : this(context, null) { }

		public SquarePageIndicator(Context context, IAttributeSet attrs)
			: this(context, attrs, Resource.Attribute.vpiSquarePageIndicatorStyle)
		{
		}

		private float mLastMotionX = -1;
		private int mActivePointerId = INVALID_POINTER;
		private const int INVALID_POINTER = -1;
		/// <summary>
		/// Scaled paging touch slop; a drag starts only after the finger moves farther than this
		/// along x.
		/// </summary>
		private int mTouchSlop;
		private bool mIsDragging;

		/// <summary>
		/// Each styled attribute falls back to a resource default when the style leaves it out; the
		/// TypedArray is recycled after the last read.
		/// </summary>
		public SquarePageIndicator(Context context, IAttributeSet attrs, Int32 defStyle) : base(context, attrs, defStyle)
		{
			//Load defaults from resources
			Resources res = Resources;
			Int32 defaultPageColor = (Int32)res.GetColor(Resource.Color.default_square_indicator_page_color);
			Int32 defaultFillColor = (Int32)res.GetColor(Resource.Color.default_square_indicator_fill_color);
			Int32 defaultOrientation = res.GetInteger(Resource.Integer.default_square_indicator_orientation);
			Int32 defaultStrokeColor = (Int32)res.GetColor(Resource.Color.default_square_indicator_stroke_color);
			float defaultStrokeWidth = res.GetDimension(Resource.Dimension.default_square_indicator_stroke_width);
			float defaultSquareSize = res.GetDimension(Resource.Dimension.default_square_indicator_size);
			Boolean defaultCentered = res.GetBoolean(Resource.Boolean.default_square_indicator_centered);
			bool defaultSnap = res.GetBoolean(Resource.Boolean.default_square_indicator_snap);

			//Retrieve styles attributes
			TypedArray a = context.ObtainStyledAttributes(attrs, Resource.Styleable.SquarePageIndicator, defStyle, Resource.Style.Widget_SquarePageIndicator);

			mCentered = a.GetBoolean(Resource.Styleable.SquarePageIndicator_centered, defaultCentered);
			mOrientation = a.GetInt(Resource.Styleable.SquarePageIndicator_orientation, defaultOrientation);

			mPaintPageFill = new Paint(PaintFlags.AntiAlias);
			mPaintPageFill.SetStyle(Paint.Style.Fill);
			mPaintPageFill.Color = a.GetColor(Resource.Styleable.SquarePageIndicator_pageColor, defaultPageColor);

			mPaintStroke = new Paint(PaintFlags.AntiAlias);
			mPaintStroke.SetStyle(Paint.Style.Stroke);
			mPaintStroke.Color = a.GetColor(Resource.Styleable.SquarePageIndicator_strokeColor, defaultStrokeColor);
			mPaintStroke.StrokeWidth = a.GetDimension(Resource.Styleable.SquarePageIndicator_strokeWidth, defaultStrokeWidth);

			mPaintFill = new Paint(PaintFlags.AntiAlias);
			mPaintFill.SetStyle(Paint.Style.Fill);
			mPaintFill.Color = a.GetColor(Resource.Styleable.SquarePageIndicator_fillColor, defaultFillColor);

			mSquareSize = a.GetDimension(Resource.Styleable.SquarePageIndicator_squaresize, defaultSquareSize);
			mSnap = a.GetBoolean(Resource.Styleable.SquarePageIndicator_snap, defaultSnap);

			a.Recycle();

			m_ScrollAnimation = false;

			ViewConfiguration configuration = ViewConfiguration.Get(context);
			mTouchSlop = ViewConfigurationCompat.GetScaledPagingTouchSlop(configuration);
		}

		/// <summary>
		/// The setter goes through SetCurrentItem, so it also moves the pager and throws if no
		/// pager is bound.
		/// </summary>
		public int CurrentPage
		{
			get
			{
				return mCurrentPage;
			}
			set
			{
				SetCurrentItem(value);
			}
		}

		public void SetCentered(bool centered)
		{
			mCentered = centered;
			Invalidate();
		}

		public bool IsCentered()
		{
			return mCentered;
		}

		public void SetPageColor(Color pageColor)
		{
			mPaintPageFill.Color = pageColor;
			Invalidate();
		}

		public int GetPageColor()
		{

			return (Int32)mPaintPageFill.Color;
		}

		public void SetFillColor(Color fillColor)
		{
			mPaintFill.Color = fillColor;
			Invalidate();
		}

		public int GetFillColor()
		{

			return (Int32)mPaintFill.Color;
		}

		/// <summary>
		/// Any value other than HORIZONTAL or VERTICAL throws. The page size is re-read along the
		/// new axis and a layout is requested because the measured long and short sides swap.
		/// </summary>
		public void setOrientation(int orientation)
		{
			switch (orientation)
			{
				case HORIZONTAL:
				case VERTICAL:
					mOrientation = orientation;
					UpdatePageSize();
					RequestLayout();
					break;

				default:
					throw new Java.Lang.IllegalArgumentException("Orientation must be either HORIZONTAL or VERTICAL.");
			}
		}

		public int GetOrientation()
		{
			return mOrientation;
		}

		public void SetStrokeColor(Color strokeColor)
		{
			mPaintStroke.Color = strokeColor;
			Invalidate();
		}

		public int GetStrokeColor()
		{

			return (Int32)mPaintStroke.Color;
		}

		public void SetStrokeWidth(float strokeWidth)
		{
			mPaintStroke.StrokeWidth = strokeWidth;
			Invalidate();
		}

		public float GetStrokeWidth()
		{

			return mPaintStroke.StrokeWidth;
		}

		public void SetSquareSize(float size)
		{
			mSquareSize = size;
			Invalidate();
		}

		public float GetSquareSize()
		{

			return mSquareSize;
		}

		public void SetSnap(bool snap)
		{
			mSnap = snap;
			Invalidate();
		}

		public bool IsSnap()
		{

			return mSnap;
		}

		/// <summary>
		/// Passed as the smooth-scroll argument when SetCurrentItem moves the pager; false by
		/// default, so page changes made in code jump.
		/// </summary>
		public bool ScrollAnimationOnTabChanged
		{
			get
			{
				return m_ScrollAnimation;
			}
			set
			{
				m_ScrollAnimation = value;
			}
		}

		protected override void OnDraw(Canvas canvas)
		{
			base.OnDraw(canvas);

			if (mViewPager == null)
			{
				return;
			}

			int count = mViewPager.Adapter.Count;

			if (count == 0)
			{
				return;
			}

			// If the page count has dropped below the current page, the pager is moved to the last
			// page and drawing waits for the invalidate SetCurrentItem issues.
			if (mCurrentPage >= count)
			{
				SetCurrentItem(count - 1);
				return;
			}

			int pageWidth, paddingLeft, paddingRight, paddingTop;

			// In vertical mode the height plays the part of the width and the paddings rotate, so
			// the arithmetic below runs along y.
			if (mOrientation == HORIZONTAL)
			{ // used in horizontal mode:
				pageWidth = Width;
				paddingLeft = PaddingLeft;
				paddingRight = PaddingRight;
				paddingTop = PaddingTop;
			}
			else
			{
				pageWidth = Height; // used in vertical mode:
				paddingLeft = PaddingTop;
				paddingRight = PaddingBottom;
				paddingTop = PaddingLeft;
			}

			// The first center sits one square size inside the padding, and each next one five
			// square sizes further on.
			float squareSizeAndGap = mSquareSize * 5;
			float squareDiameter = mSquareSize;

			float marginTop = paddingTop + mSquareSize;
			float marginLeft = paddingLeft + mSquareSize;

			if (mCentered)
			{
				// Centering shifts the first center by half the free space. Example: width 300, no
				// padding, square size 4, three pages: spacing 20, marginLeft = 4 + 150 - 30 =
				// 124, so centers at 124, 144 and 164.
				marginLeft += ((pageWidth - paddingLeft - paddingRight) / 2f) - ((count * squareSizeAndGap) / 2f);
			}

			float left, top;
			float squareHalateStrokeWidth = squareDiameter;

			// Half the stroke width comes off the half-side, so squares shrink as the stroke
			// grows; with size 4 and stroke 2 each square reaches 3 pixels from its center with
			// corner radius 0.75.
			if (mPaintStroke.StrokeWidth > 0)
				squareHalateStrokeWidth -= mPaintStroke.StrokeWidth / 2;

			// Draw square for each page
			for (int iLoop = 0; iLoop < count; iLoop++)
			{
				float x = marginLeft + (iLoop * squareSizeAndGap);

				if (mOrientation == HORIZONTAL)
				{
					left = x;
					top = marginTop;
				}
				else
				{
					left = marginTop; // used in vertical mode
					top = x;
				}
				// Page squares are not drawn at all when the page color is fully transparent.
				if (mPaintPageFill.Alpha > 0)
				{
					var rectf = new RectF(left - squareHalateStrokeWidth, top - squareHalateStrokeWidth, left + squareHalateStrokeWidth, top + squareHalateStrokeWidth);
					canvas.DrawRoundRect(rectf, (squareHalateStrokeWidth / 4), (squareHalateStrokeWidth / 4), mPaintPageFill);
				}
			}

			//Draw the filled in square
			float fillX = (mSnap ? mSnapPage : mCurrentPage) * squareSizeAndGap;

			// Without snap the fill moves by the fraction of a page scrolled. Example: page 1,
			// offset 540 of a 1080-pixel page, spacing 20: fillX = 20 + 0.5 * 20 = 30, halfway
			// between the second and third centers. A zero page size, before the pager is laid
			// out, skips the fraction.
			if (!mSnap && mPageSize != 0)
				fillX += ((float)mCurrentOffset / (float)mPageSize) * squareSizeAndGap;

			float fillLeft, fillTop;

			if (mOrientation == HORIZONTAL) { // used in horizontal mode:
				fillLeft = marginLeft + fillX;
				fillTop = marginTop;
			}
			else
			{ // used in vertical mode
				fillLeft = marginTop;
				fillTop = marginLeft + fillX;
			}

			//Creata a rect with the square dimensions and padding.
			var fillRectf = new RectF(fillLeft - (mSquareSize + 4), fillTop - (mSquareSize + 2), fillLeft + (mSquareSize + 4), fillTop + (mSquareSize + 2));
			// The fill reaches four pixels beyond the square size on either side horizontally and
			// two vertically from its center, with a fixed corner radius of 2.
			canvas.DrawRoundRect(fillRectf, 2, 2, mPaintFill);
		}

		public override bool OnTouchEvent(MotionEvent ev)
		{
			// Base handling wins; otherwise, once a pager with pages is bound, the indicator
			// consumes every gesture.
			if (base.OnTouchEvent(ev))
				return true;

			if ((mViewPager == null) || (mViewPager.Adapter.Count == 0))
				return false;

			MotionEventActions action = ev.Action & MotionEventActions.Mask;

			switch (action)
			{
				case MotionEventActions.Down:
					mActivePointerId = ev.GetPointerId(0);
					mLastMotionX = ev.GetX();

					break;

				case MotionEventActions.Move:

					// mLastMotionX is not advanced before a drag starts, so deltaX measures from
					// the down point until it passes the slop; after that each move fake-drags the
					// pager by the step and moves the anchor.
					int activePointerIndex = ev.FindPointerIndex(mActivePointerId);
					float x = ev.GetX(activePointerIndex);
					float deltaX = x - mLastMotionX;

					if (!mIsDragging)
						if (Math.Abs(deltaX) > mTouchSlop)
							mIsDragging = true;


					if (mIsDragging)
					{
						if (!mViewPager.IsFakeDragging)
							mViewPager.BeginFakeDrag();

						mLastMotionX = x;
						mViewPager.FakeDragBy(deltaX);
					}

					break;

				case MotionEventActions.Up:
				case MotionEventActions.Cancel:
					// A release without a drag is a tap: x below a third of the width goes back a
					// page and above two thirds goes forward, unless already on the first or last
					// page. Example: width 300 gives thresholds 100 and 200.
					if (!mIsDragging)
					{
						int count = mViewPager.Adapter.Count;
						int width = Width;
						float halfWidth = width / 2f;
						float sixthWidth = width / 6f;

						if ((mCurrentPage > 0) && (ev.GetX() < halfWidth - sixthWidth))
						{
							mViewPager.CurrentItem = mCurrentPage - 1;
							return true;
						}
						else if ((mCurrentPage < count - 1) && (ev.GetX() > halfWidth + sixthWidth))
						{
							mViewPager.CurrentItem = mCurrentPage + 1;
							return true;
						}
					}

					// Ends any fake drag begun in Move so the pager settles on a page.
					mIsDragging = false;
					mActivePointerId = INVALID_POINTER;
					if (mViewPager.IsFakeDragging)
						mViewPager.EndFakeDrag();

					break;

				// A new finger takes over as the active pointer and becomes the drag anchor.
				case MotionEventActions.PointerDown:
					int index = ev.ActionIndex;
					float x2 = ev.GetX(index);
					mLastMotionX = x2;
					mActivePointerId = ev.GetPointerId(index);
					break;

				case MotionEventActions.PointerUp:
					int pointerIndex = ev.ActionIndex;
					int pointerId = ev.GetPointerId(pointerIndex);
					if (pointerId == mActivePointerId)
					{
						// When the active finger lifts, tracking moves to the other of the first
						// two pointers, and the anchor is re-read from whichever pointer is now
						// active.
						int newPointerIndex = pointerIndex == 0 ? 1 : 0;
						mActivePointerId = ev.GetPointerId(newPointerIndex);
					}
					mLastMotionX = ev.GetX(ev.FindPointerIndex(mActivePointerId));
					break;
			}

			return true;
		}

		/// <summary>
		/// Throws without an adapter, since drawing, measuring and touch handling read its page
		/// count. The pager's page change listener is replaced by this view; other code registers
		/// through SetOnPageChangeListener to keep getting callbacks.
		/// </summary>
		public void SetViewPager(ViewPager view)
		{
			if (view.Adapter == null)
				throw new Java.Lang.IllegalStateException("ViewPager does not have adapter instance.");

			mViewPager = view;
			mViewPager.SetOnPageChangeListener(this);
			UpdatePageSize();
			Invalidate();
		}

		/// <summary>
		/// The pager may still measure 0 before its first layout; OnPageScrolled calls this again
		/// so the size is current while scrolling.
		/// </summary>
		private void UpdatePageSize()
		{
			if (mViewPager != null)
				mPageSize = (mOrientation == HORIZONTAL) ? mViewPager.Width : mViewPager.Height;
		}

		public void SetViewPager(ViewPager view, int initialPosition)
		{
			SetViewPager(view);
			SetCurrentItem(initialPosition);
		}

		/// <summary>
		/// Moves the pager first, then records the page and redraws; throws until SetViewPager has
		/// been called.
		/// </summary>
		public void SetCurrentItem(int item)
		{
			if (mViewPager == null)
				throw new Java.Lang.IllegalStateException("ViewPager has not been bound.");

			mViewPager.SetCurrentItem(item, m_ScrollAnimation);
			mCurrentPage = item;
			Invalidate();
		}

		public void NotifyDataSetChanged()
		{
			Invalidate();
		}

		public void OnPageScrollStateChanged(int state)
		{
			mScrollState = state;

			if (mListener != null)
				mListener.OnPageScrollStateChanged(state);
		}

		/// <summary>
		/// The position and pixel offset feed OnDraw, which slides the fill from this page toward
		/// the next.
		/// </summary>
		public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
		{
			mCurrentPage = position;
			mCurrentOffset = positionOffsetPixels;

			UpdatePageSize();
			Invalidate();

			if (mListener != null)
				mListener.OnPageScrolled(position, positionOffset, positionOffsetPixels);
		}

		/// <summary>
		/// Without snap the page is taken here only when the pager is idle, since during a scroll
		/// OnPageScrolled already tracks it; with snap mSnapPage is set so the fill jumps.
		/// </summary>
		public void OnPageSelected(int position)
		{
			if (mSnap || mScrollState == ViewPager.ScrollStateIdle)
			{
				mCurrentPage = position;
				mSnapPage = position;
				Invalidate();
			}

			if (mListener != null)
				mListener.OnPageSelected(position);
		}

		public void SetOnPageChangeListener(ViewPager.IOnPageChangeListener listener)
		{
			mListener = listener;
		}

		/// <summary>
		/// The long side along the orientation fits all squares and the short side one square.
		/// </summary>
		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			if (mOrientation == HORIZONTAL)
			{
				SetMeasuredDimension(MeasureLong(widthMeasureSpec), MeasureShort(heightMeasureSpec));
			}
			else
			{
				SetMeasuredDimension(MeasureShort(widthMeasureSpec), MeasureLong(heightMeasureSpec));
			}
		}

		/// <summary>
		/// Example: square size 4, three pages, no padding: 2 * 4 + 2 * 5 * 4 + 1 = 49 pixels. An
		/// exact spec, or no bound pager, uses the spec size; AtMost caps the result.
		/// </summary>
		private int MeasureLong(int measureSpec)
		{
			int result = 0;
			MeasureSpecMode specMode = MeasureSpec.GetMode(measureSpec);
			int specSize = MeasureSpec.GetSize(measureSpec);

			if ((specMode == MeasureSpecMode.Exactly) || (mViewPager == null))
			{
				//We were told how big to be
				result = specSize;
			}
			else
			{
				//Calculate the width according the views count
				int count = mViewPager.Adapter.Count;
				//Caculates the widht including the padding
				result = (int)(PaddingLeft + PaddingRight + (2 * mSquareSize) + ((count - 1) * 5 * mSquareSize) + 1);

				//Respect AT_MOST value if that was what is called for by measureSpec
				if (specMode == MeasureSpecMode.AtMost)
				{
					result = Math.Min(result, specSize);
				}

			}

			return result; ;
		}

		/// <summary>
		/// Example: square size 4 and no padding give 9 pixels.
		/// </summary>
		private int MeasureShort(int measureSpec)
		{
			int result = 0;
			MeasureSpecMode specMode = MeasureSpec.GetMode(measureSpec);
			int specSize = MeasureSpec.GetSize(measureSpec);

			if (specMode == MeasureSpecMode.Exactly)
			{
				//We were told how big to be
				result = specSize;
			}
			else
			{
				result = (int)((2 * mSquareSize) + PaddingTop + PaddingBottom + 1);

				//Respect AT_MOST value if that was what is called for by measureSpec
				if (specMode == MeasureSpecMode.AtMost)
				{
					result = Math.Min(result, specSize);
				}
			}

			return result;
		}

		/// <summary>
		/// State this view did not write fails the cast and goes to the base view unchanged;
		/// otherwise both the current and snap page are restored before relayout.
		/// </summary>
		protected override void OnRestoreInstanceState(IParcelable state)
		{
			try
			{
				SavedState savedState = (SavedState)state;

				base.OnRestoreInstanceState(savedState.SuperState);
				mCurrentPage = savedState.CurrentPage;
				mSnapPage = savedState.CurrentPage;

			}
			catch
			{
				// Didn't save state for us in onSaveInstanceState
				base.OnRestoreInstanceState(state);
			}

			RequestLayout();
		}

		protected override IParcelable OnSaveInstanceState()
		{
			return new SavedState(base.OnSaveInstanceState()) { CurrentPage = mCurrentPage };
		}

		/// <summary>
		/// WriteToParcel writes the base state then CurrentPage, and the parcel constructor reads
		/// them back in the same order, so the two must change together.
		/// </summary>
		public class SavedState : BaseSavedState
		{
			public int CurrentPage { get; set; }

			public SavedState(IParcelable superState) : base(superState) { }
			
			private SavedState(Parcel parcel) : base(parcel) { CurrentPage = parcel.ReadInt(); }
			
			public override void WriteToParcel(Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags)
			{
				base.WriteToParcel(dest, flags);
				dest.WriteInt(CurrentPage);
			}

			/// <summary>
			/// Android finds a Parcelable's creator through a static field named CREATOR;
			/// ExportField publishes this method's result under that name.
			/// </summary>
			[Java.Interop.ExportField("CREATOR")]
			static SavedStateCreator InitializeCreator()
			{
				return new SavedStateCreator();
			}

			//Standard creator object using an instance of expected class name SavedState
			class SavedStateCreator: Java.Lang.Object, IParcelableCreator
			{

				#region IParcelableCreator implementation

				public Java.Lang.Object CreateFromParcel(Parcel source)
				{
					return new SavedState(source);
				}

				/// <summary>
				/// The array is created with the SavedState element type rather than the base
				/// object type.
				/// </summary>
				public Java.Lang.Object[] NewArray(int size)
				{
					Java.Lang.Object[] result = new SavedState[size];
					return result;
				}

				#endregion

			}

		}

	}
}
