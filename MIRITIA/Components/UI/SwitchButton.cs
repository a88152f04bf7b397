/*
 * Implements a two-state image toggle on top of ImageView. SwitchButtonBase reads the initial
 * state and the on/off drawables from the SwitchButton styleable attributes. It tracks touches to
 * tell a tap from a horizontal drag and flips Checked on release; setting Checked swaps the
 * drawable and raises OnChangedValue. SwitchButton calls InitControl from each constructor and
 * fills in default drawables chosen from UseRoundImage and the application style. It then assigns
 * Checked once so the shown image matches the initial state.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Support.V4.View;
using Android.Graphics;
using Android.Content.Res;
using MIRITIAComponents;


namespace MIRITIA.Components.UI
{
    /// <summary>
    /// The view acts as its own click and touch listener. InitControl registers both, so it must
    /// run before the view reacts to input.
    /// </summary>
    public class SwitchButtonBase : ImageView, View.IOnClickListener, View.IOnTouchListener
    {   
        protected bool m_Checked;
        protected Drawable m_ImageOn;     
        protected Drawable m_ImageOff;      

        public interface ISwitchButton
        {
            void OnChangedValue(bool value);
        }
        /// <summary>
        /// Raised with null event args on every assignment to Checked, including assignments that
        /// keep the same value.
        /// </summary>
        public event EventHandler OnChangedValue;

        public SwitchButtonBase(Context context) : base(context){}
        public SwitchButtonBase(Context context, IAttributeSet attrs) :base(context, attrs){}

		protected virtual void InitControl(Context context, IAttributeSet attrs)
		{
            if (attrs != null)
			{
				// When no attributes are given, the fields keep their defaults: unchecked, with
				// both drawables null.
				TypedArray a = context.ObtainStyledAttributes(attrs, Resource.Styleable.SwitchButton);

                m_Checked = a.GetBoolean(Resource.Styleable.SwitchButton_switchchecked, false);
                m_ImageOn = a.GetDrawable(Resource.Styleable.SwitchButton_switchimageOn);
                m_ImageOff = a.GetDrawable(Resource.Styleable.SwitchButton_switchimageOff);
			}
           
            var config = ViewConfiguration.Get(context);
            // Scaled paging touch slop, in pixels: the horizontal distance a finger must move
            // before the gesture counts as a drag.
            mTouchSlop = ViewConfigurationCompat.GetScaledPagingTouchSlop(config);

            this.SetOnClickListener(this);
            this.SetOnTouchListener(this);
		}

		/// <summary>
		/// The values -1 and INVALID_POINTER mean no pointer is being tracked; Down sets both.
		/// </summary>
		float mLastMotionX = -1;
		int mActivePointerId = INVALID_POINTER;

		int mTouchSlop;
		const int INVALID_POINTER = -1;
		bool mIsDragging;

        /// <summary>
        /// Returns true for every event, which consumes it. The view's own touch handling, which
        /// performs clicks, is then skipped, so the toggle comes from the Up case rather than
        /// OnClick.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
		{			
			int action = (int)MotionEventCompat.GetActionMasked(e);
			switch (action)
			{
				case (int)MotionEventActions.Down:
					{
						mActivePointerId = MotionEventCompat.GetPointerId(e, 0);
						mLastMotionX = e.GetX();
						break;
					}
				case (int)MotionEventActions.Move:
					{
						// A drag starts once the horizontal distance from the last recorded x
						// exceeds the slop. Until then mLastMotionX stays at the Down position, so
						// small moves add up. Example: with slop 16 and Down at 100, a Move to 110
						// gives 10 and no drag. A Move to 120 gives 20, so the drag starts and
						// mLastMotionX becomes 120.
						int pointerIndex = MotionEventCompat.FindPointerIndex(e, mActivePointerId);
						float x = MotionEventCompat.GetX(e, pointerIndex);
						float xDiff = x - mLastMotionX;
						if (!mIsDragging)
						{
							if (Math.Abs(xDiff) > mTouchSlop)
							{
								mIsDragging = true;
							}
						}
						if (mIsDragging)
						{
							mLastMotionX = x;					
						}
						break;						
					}
				// Cancel clears the drag state without changing Checked.
				case (int)MotionEventActions.Cancel:
					mIsDragging = false;
					mActivePointerId = INVALID_POINTER;
					break;
				case (int)MotionEventActions.Up:
                    
					if (mIsDragging)
					{
                        // Release flips the state once, whether or not the gesture
                        // became a drag.
                        Checked = !Checked;
					}
					else{
                        // A tap returns here without the reset below: mIsDragging is already
                        // false, and the next Down replaces the pointer id.
                        Checked = !Checked;
                        return true;
					}
										
					mIsDragging = false;
					mActivePointerId = INVALID_POINTER;

					break;
				// The new finger becomes the tracked pointer, and its x becomes the reference so
				// the measured distance does not jump.
				case (int)MotionEventCompat.ActionPointerDown:
					{
						int index = MotionEventCompat.GetActionIndex(e);
						float x = MotionEventCompat.GetX(e, index);
						mLastMotionX = x;
						mActivePointerId = MotionEventCompat.GetPointerId(e, index);
						break;
					}
				case (int)MotionEventActions.PointerUp:
					{
						int pointerIndex = MotionEventCompat.GetActionIndex(e);
						int pointerId = MotionEventCompat.GetPointerId(e, pointerIndex);
						// If the lifted finger was the tracked one, tracking moves to another
						// finger: index 1 when index 0 lifted, index 0 otherwise. The reference x
						// is then re-read from the tracked pointer's current index.
						if (pointerId == mActivePointerId) 
						{							
							int newIndex = pointerIndex == 0 ? 1 : 0;
							mActivePointerId = MotionEventCompat.GetPointerId(e, newIndex);
						}
						mLastMotionX = MotionEventCompat.GetX(e, MotionEventCompat.FindPointerIndex(e, mActivePointerId));
						break;
					}
			}
			return true;
		}

        /// <summary>
        /// Toggle entry point for clicks, including PerformClick calls.
        /// </summary>
        public void OnClick(View v)
        {
            Checked = !Checked;
        }

        public bool Checked
        {
            get
            {
                return m_Checked;
            }
            set
            {
                m_Checked = value;

                // Both branches request layout because the on and off drawables may differ in
                // size.
                if (m_Checked)
                {
                    this.SetImageDrawable(m_ImageOn);
                    this.RequestLayout();
                }
                else
                {
                    this.SetImageDrawable(m_ImageOff);
                    this.RequestLayout();
                }

				if (OnChangedValue != null){
					OnChangedValue(this, null);
				}
            }
        }
    }
		
	public class SwitchButton : SwitchButtonBase
	{                                              
        /// <summary>
        /// Static, so one value is shared by every SwitchButton; it is read only in InitControl, so
        /// a change affects only switches created afterwards.
        /// </summary>
        public static bool UseRoundImage = true;

		public SwitchButton(Context context) : base(context)
		{
            InitControl(context, null);
		}
		public SwitchButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			InitControl (context, attrs);
		}

		protected override void InitControl(Context context, IAttributeSet attrs)
		{
			// The base call loads the attributes first, so the defaults below apply only to
			// drawables the XML did not set.
			base.InitControl (context, attrs);

            // Determina alcuni parametri di Default

            if (UseRoundImage == true)
            {
                // On    
                if (m_ImageOn == null)
                {
                    // In both branches the on image depends on the application style, and round
                    // and plain differ only for the default style. The off image depends only on
                    // UseRoundImage.
                    if (StyleManager.Application_Style == ApplicationStyle.asConstruction)
						m_ImageOn = Resources.GetDrawable(Resource.Drawable.ic_on_b);
                    else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
						m_ImageOn = Resources.GetDrawable(Resource.Drawable.ic_on_l);
                    else
						m_ImageOn = Resources.GetDrawable(Resource.Drawable.ic_on_round);
                }

                // Off      
                if (m_ImageOff == null)
                {
					m_ImageOff = Resources.GetDrawable(Resource.Drawable.ic_off_round);
                }
            }
            else
            {
                // On    
                if (m_ImageOn == null)
                {
                    if (StyleManager.Application_Style == ApplicationStyle.asConstruction)
						m_ImageOn = Resources.GetDrawable(Resource.Drawable.ic_on_b);
                    else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
						m_ImageOn = Resources.GetDrawable(Resource.Drawable.ic_on_l);
                    else
						m_ImageOn = Resources.GetDrawable(Resource.Drawable.ic_on);
                }

                // Off      
                if (m_ImageOff == null)
                {
					m_ImageOff = Resources.GetDrawable(Resource.Drawable.ic_off);
                }
            }                     
                     
            // FitEnd scales the drawable to fit the view while keeping its aspect ratio and aligns
            // it to the right and bottom.
            SetScaleType(ScaleType.FitEnd);
            // Reassigning the loaded value runs the setter, which shows the matching drawable; the
            // base only stored the value.
            Checked = m_Checked;
		}

		public Drawable Switch_ImageON
		{
			get
			{
				return m_ImageOn;
			}
		}     

		public Drawable Switch_ImageOFF
		{
			get
			{
				return m_ImageOff;
			}
		}     
	}
}
