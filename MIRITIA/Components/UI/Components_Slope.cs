/*
 * Numeric field for slopes whose text is written and read through StringConverter, using the
 * chosen slope type, angle type and decimal digits. A variant adds tap zones that step the value
 * and an optional action button. The stored value m_Value is clamped to the optional minimum and
 * maximum whenever it is set or parsed, and every change to value, digits or types rewrites the
 * text. While the field has focus its text is the live source and Value parses it. Losing focus
 * commits the parsed value, and text that cannot be parsed keeps focus on the field unless blank
 * text is allowed. UpDownSlopeEdit reads touches on its left and right drawables and steps the
 * value by m_StepIncrease through the Value setter.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using MIRITIA.Core;
using MIRITIAComponents;

namespace MIRITIA.Components.UI
{
    public class SlopeEdit : DoubleEdit
    {
        #region Numeric functions
       
        /// <summary>
        /// While focused, the getter parses the current text without storing it; otherwise it
        /// returns the last committed value.
        /// </summary>
        public override double Value 
        {
          get 
          { 
            return (IsFocused ? CalcValueBase() : m_Value); 
          }
          set 
          { 
            // Minimum is checked before maximum; for example with minimum 0, maximum 45 and value
            // 50, the first test fails and m_Value becomes 45.
            if (m_CheckMin && value < m_MinValue) m_Value = m_MinValue ;
            else if (m_CheckMax && value > m_MaxValue) m_Value = m_MaxValue ;
            else m_Value = value ; 
            // Reformats the text from the clamped value, so what is shown can differ from what was
            // assigned.
            base.Text = StringConverter.SlopeToString(m_Value, m_SlopeType, m_AngleType, m_DecDigits, true); 
        } }
          
        public override int DecDigits
        {
          get { return m_DecDigits; }
          // Changing the digit count reformats the shown text at once; it does not change m_Value.
          set { m_DecDigits = value; base.Text = StringConverter.SlopeToString(m_Value, m_SlopeType, m_AngleType, m_DecDigits, true); }
        }

        /// <summary>
        /// Used by the Value getter while the field has focus. Unparseable text yields 0.0, which
        /// is returned without clamping, and neither m_Value nor the text is touched.
        /// </summary>
        private double CalcValueBase()
        {  
          double v; bool err;
          v = StringConverter.StringToSlope (this.Text.Trim(), m_SlopeType, m_AngleType, out err); 
          if (err) return 0.0;
          else
          {
            if (m_CheckMin && v < m_MinValue) v = m_MinValue ;
            else if (m_CheckMax && v > m_MaxValue) v = m_MaxValue ;
            return (v);  
          }
        }
        /// <summary>
        /// Commits the text: on success it clamps, stores the result in m_Value and rewrites the
        /// text in canonical form, then returns true. On a parse error it returns false and leaves
        /// m_Value and the text as they were.
        /// </summary>
        protected override bool CalcValue()
        {
          double v; bool err;
          v = StringConverter.StringToSlope (this.Text.Trim(), m_SlopeType, m_AngleType, out err); 
          if (err) return false;
          else
          {
            if (m_CheckMin && v < m_MinValue) v = m_MinValue ;
            else if (m_CheckMax && v > m_MaxValue) v = m_MaxValue ;
            m_Value = v ; 
            base.Text = StringConverter.SlopeToString(v, m_SlopeType, m_AngleType, m_DecDigits, true); 
            return (true); 
          }
        }
        #endregion

        #region Slope functions
        private SlopeType m_SlopeType ;
        private AngleType m_AngleType ;
        /// <summary>
        /// When true, leaving the field with blank text is allowed and nothing is committed;
        /// IsBlankField reports that state.
        /// </summary>
        private bool      m_bAcceptBlankField ;
        
        public SlopeType SlopeType
        {
          get { return m_SlopeType ; } 
          set 
          { 
            m_SlopeType = value;
            // Rewrites the text in the new unit from the stored value, so switching type converts
            // the display rather than reinterpreting the typed text.
            base.Text = StringConverter.SlopeToString(m_Value, m_SlopeType, m_AngleType, m_DecDigits, true); 
          
          }
        }
        
        public AngleType AngleType
        {
          get { return m_AngleType ; } 
          set 
          { 
            m_AngleType = value;
            base.Text = StringConverter.SlopeToString(m_Value, m_SlopeType, m_AngleType, m_DecDigits, true); 
          
          }
        }

        public bool AcceptBlankField
        {
          get { return m_bAcceptBlankField ; } 
          set 
          { 
            m_bAcceptBlankField = value;
          }
        }

        public bool IsBlankField
        {
          // Blank means empty or only whitespace after trimming.
          get { return Text.Trim().Length == 0; } 
        }
        #endregion

        #region Constructors
        public SlopeEdit(Context context) 
          : base(context)
        {
        }

        public SlopeEdit(Context context, IAttributeSet attrs) 
          : base(context, attrs)
        {
        }
 
        public SlopeEdit(Context context, IAttributeSet attrs, int defStyle) 
          : base(context, attrs, defStyle)
        {
        }
        #endregion
        #region Overrides
        protected override void InitControl() 
        {
			base.InitControl() ; 

          // Defaults: value 0, three decimals, SlopeType.Degree, AngleType.Slope and a step of
          // 0.01 used by UpDownSlopeEdit.
          m_Value = 0.0;
          m_DecDigits = 3;
          m_SlopeType = SlopeType.Degree;
          m_AngleType = AngleType.Slope;
          m_StepIncrease = 0.01;
          
          // Selecting all on focus lets a new entry replace the old value in one go.
          this.SetSelectAllOnFocus(true);
        }

        protected override void OnFocusChanged (bool gainFocus, 
                                             FocusSearchDirection direction,
                                             Rect previouslyFocusedRect )
        {
          // On gaining focus, the base handler runs first, then the text is reparsed into
          // canonical form and selected if that succeeds.
          if (gainFocus)
          {
             base.OnFocusChanged (gainFocus, direction, previouslyFocusedRect);
             if (CalcValue())
               SelectAll();
          } 
          else
          {
              // On losing focus, blank text with AcceptBlankField set skips all processing, so the
              // base handler is not called and m_Value keeps its old value.
              try 
              {
                if (!(m_bAcceptBlankField && Text.Trim().Length==0))
                { 
                  // Focus is only released when the text parses; otherwise, or if parsing throws,
                  // RequestFocus pulls focus back so the user must correct the entry.
                  if (CalcValue())
                     base.OnFocusChanged (gainFocus, direction, previouslyFocusedRect);
                  else
                     RequestFocus(); 
                }
              }
              catch
              {
                RequestFocus(); 
              }
          }
        }

        #endregion        

    }

    /// <summary>
    /// Slope field with a down zone on the left drawable and an up zone on the right; with
    /// AllowActionButton set, the right drawable is split into an up half and an action part that
    /// raises OnActionButtonClick.
    /// </summary>
    public class UpDownSlopeEdit : SlopeEdit, View.IOnTouchListener
    {

        #region Fields
      protected Android.Graphics.Drawables.Drawable m_drawableLeft;
      protected Android.Graphics.Drawables.Drawable m_drawableRight;
      
      private bool m_bActionButton ;
      #endregion

      public event EventHandler OnActionButtonClick;
      
        #region Constructors
        public UpDownSlopeEdit(Context context) 
          : base(context)
        {
        }

        public UpDownSlopeEdit(Context context, IAttributeSet attrs) 
          : base(context, attrs)
        {
        }
 
        #endregion

        #region Overrides
        protected override void InitControl() 
        {
			base.InitControl() ; 

          m_bActionButton = false;

           // Numbers are right-aligned between the two drawables.
           this.Gravity = GravityFlags.CenterVertical | GravityFlags.Right ; // Right 
          
          this.SetOnTouchListener (this);

		if (StyleManager.Application_Style == ApplicationStyle.asDESKTOP) {
 		  m_drawableLeft = Resources.GetDrawable(Resource.Drawable.ic_edit_down) ;
          m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_edit_up) ;

          this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down,0,Resource.Drawable.ic_edit_up,0);
        }
        else
		if (StyleManager.Application_Style == ApplicationStyle.asLITE) {
 		  m_drawableLeft = Resources.GetDrawable(Resource.Drawable.ic_edit_down_l) ;
          m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_edit_up_l) ;

          this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down_l,0,Resource.Drawable.ic_edit_up_l,0);
        }
        else {
 		  m_drawableLeft = Resources.GetDrawable(Resource.Drawable.ic_edit_down_b) ;
          m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_edit_up_b) ;

          this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down_b,0,Resource.Drawable.ic_edit_up_b,0);
        }

        
		}
		
		/// <summary>
		/// Swaps only the right drawable between the plain up icon and the up-with-action icon for
		/// the current style; the left drawable is set again unchanged.
		/// </summary>
		public bool AllowActionButton
		{
			get { return m_bActionButton ; } 
			set
			{
			  m_bActionButton = value ;
			  if (m_bActionButton)
			  {
			  	if (StyleManager.Application_Style == ApplicationStyle.asDESKTOP) {
	 		 	  m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_edit_up_action) ;
	          	  this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down,0,Resource.Drawable.ic_edit_up_action,0);
	        	}
	        	else
				if (StyleManager.Application_Style == ApplicationStyle.asLITE) {
	 		 	  m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_edit_up_action_l) ;
					this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down_l,0,Resource.Drawable.ic_edit_up_action_l,0);
	        	}
	        	else {
	 		 	  m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_edit_up_action_b) ;
	          	  this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down_b,0,Resource.Drawable.ic_edit_up_action_b,0);
	        	}
			  }
			  else
			  {
			  	if (StyleManager.Application_Style == ApplicationStyle.asDESKTOP) {
	 		 	  m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_edit_up) ;
	          	  this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down,0,Resource.Drawable.ic_edit_up,0);
	        	}
	        	else
				if (StyleManager.Application_Style == ApplicationStyle.asLITE) {
	 		 	  m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_edit_up_l) ;
					this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down_l,0,Resource.Drawable.ic_edit_up_l,0);
	        	}
	        	else {
	 		 	  m_drawableRight = Resources.GetDrawable(Resource.Drawable.ic_edit_up_b) ;
	          	  this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down_b,0,Resource.Drawable.ic_edit_up_b,0);
	        	}
			  }
			  } 
		}

        /// <summary>
        /// Only Down and Up events are hit-tested; any other action restores the drawables and,
        /// like a touch outside both zones, falls through to the base touch handling.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
          if (e.Action == MotionEventActions.Down || e.Action == MotionEventActions.Up)
          {
            Android.Graphics.Drawables.Drawable[] drawables = GetCompoundDrawables();
            
            {

              int px = (int)e.GetX();
              int py = (int)e.GetY();
              
              // Left zone: from x 0 to the left icon's width plus 5 pixels, and vertically from 5
              // pixels above the top padding to 5 below the bottom padding.
              if (m_drawableLeft != null && drawables[0] != null &&
                  px >= 0 && px <= m_drawableLeft.IntrinsicWidth + 5 &&
                  py >= PaddingTop - 5 && py <= Height - PaddingBottom + 5)
              {
                if (e.Action == MotionEventActions.Down)
                {
                }
                else if (e.Action == MotionEventActions.Up)
                {
                   // Decrements on release only; through Value this reads the typed text when
                   // focused, then clamps and reformats.
                   Value -= m_StepIncrease;
                }
                
                e.Action = MotionEventActions.Cancel; // Stop Input
                return (false); // True => If not set, no clicks are detected because TextView lost the event in OnTouchEvent
              }
              else if (m_drawableRight != null &&
                  px >= Width  - m_drawableRight.IntrinsicWidth - 5 && px <= Width  &&
                  py >= PaddingTop - 5 && py <= Height - PaddingBottom + 5)
              {
                if (e.Action == MotionEventActions.Down)
                {
                }
                else if (e.Action == MotionEventActions.Up)
                {
                  if (m_bActionButton)
                  {
                    // With the action button, only the inner half of the right icon steps up; for
                    // example with width 200 and a 40-pixel icon, x 155 to 180 increments and 181
                    // to 200 raises the event.
                    if (px >= Width  - m_drawableRight.IntrinsicWidth - 5 && 
                        px <= Width  - m_drawableRight.IntrinsicWidth / 2 &&
                        py >= PaddingTop - 5 && py <= Height - PaddingBottom + 5) 
                    {
                      Value += m_StepIncrease;
                    }
                    else if (OnActionButtonClick != null) OnActionButtonClick (this, EventArgs.Empty) ;
                  }
                  else Value += m_StepIncrease;
                }
                e.Action = MotionEventActions.Cancel; // Stop Input
                return (false); // True => If not set, no clicks are detected because TextView lost the event in OnTouchEvent
                                       
              }
            }
          } 
          else
          {
           	  // Re-applies the style's drawables for the current action-button state, so the icons
           	  // match AllowActionButton after other touch actions.
           	  if (m_bActionButton)
			  {
				if (StyleManager.Application_Style == ApplicationStyle.asDESKTOP)
					this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down,0,Resource.Drawable.ic_edit_up_action,0);
				else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
					this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down_l,0,Resource.Drawable.ic_edit_up_action_l,0);
				else		
					this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down_b,0,Resource.Drawable.ic_edit_up_action_b,0);
			  }
			  else
			  {
				if (StyleManager.Application_Style == ApplicationStyle.asDESKTOP)
			  	  this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down,0,Resource.Drawable.ic_edit_up,0);
				else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
					  this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down_l,0,Resource.Drawable.ic_edit_up_l,0);
				else
					this.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_edit_down_b,0,Resource.Drawable.ic_edit_up_b,0);
			  }
          }
          return (base.OnTouchEvent(e));
        }
        #endregion

    } // UpDownSlopeEdit

}
