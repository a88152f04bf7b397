/*
 * Provides the base popup for quick-action widgets: it holds the action list, the click listener
 * and the show sequence, while subclasses build the item views and compute placement. Show checks
 * that a content view is set, records the anchor's screen rectangle in reused fields, and rebuilds
 * the item views through ClearQuickActions and PopulateQuickActions when the list is marked dirty.
 * It then calls OnMeasureAndLayout, which must call SetWidgetSpecs to supply the y position and
 * side, or Show throws. The stored side picks the visible arrow and the animation before the
 * window is shown at x 0.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using MIRITIAComponents;

namespace MIRITIA.Components.UI
{
   public abstract class QuickActionWidget : PopupWindow
   {
      /// <summary>
      /// Bit value 2 in m_PrivateFlags, set by SetWidgetSpecs and checked in Show.
      /// </summary>
      static int MEASURE_AND_LAYOUT_DONE = 1 << 1;

      private int m_PrivateFlags;

      /// <summary>
      /// Reused on every Show for the anchor location and rectangle; ShowArrow and
      /// PrepareAnimationStyle read the rectangle later in the same call.
      /// </summary>
      int[] m_Location = new int[2];
      Rect m_Rect = new Rect();

      private Context m_Context;
      private bool m_DismissOnClick;
      private int m_ArrowOffsetY;
      private int m_PopupY;
      private bool m_IsOnTop;
      protected View m_arrowUp;
      protected View m_arrowDown;

      /// <summary>
      /// Screen size read once from the display metrics in the constructor.
      /// </summary>
      private int m_ScreenHeight;
      private int m_ScreenWidth;

      protected bool m_ShowArrow = true;
      /// <summary>
      /// Set when actions are added or the list is cleared; Show then rebuilds the item views.
      /// </summary>
      private bool m_IsDirty;
      private List<QuickAction> m_QuickActions = new List<QuickAction>();

      public interface IOnQuickActionClickListener
      {
         void OnQuickActionClicked(QuickActionWidget widget, int position, Object tag);
      }
      private IOnQuickActionClickListener m_OnQuickActionClickListener;
      protected abstract void PopulateQuickActions(List<QuickAction> quickActions);
      protected abstract void OnMeasureAndLayout(Rect anchorRect, View contentView);

      public QuickActionWidget(Context context) : base(context)
      {
         m_Context = context;
         InitializeDefault();

         Focusable = true;
         Touchable = true;
         OutsideTouchable = true;

         Width = ViewGroup.LayoutParams.WrapContent;
         Height = ViewGroup.LayoutParams.WrapContent;
         m_ScreenWidth = context.Resources.DisplayMetrics.WidthPixels;
         m_ScreenHeight = context.Resources.DisplayMetrics.HeightPixels;
      }

      public void SetContentView(int layoutId)
      {
         // The arrow views are looked up by fixed ids, so the layout must contain both for
         // ShowArrow and subclasses.
         ContentView = LayoutInflater.From(m_Context).Inflate(layoutId, null);
         m_arrowUp = ContentView.FindViewById(Resource.Id.qa_arrow_up);
         m_arrowDown = ContentView.FindViewById(Resource.Id.qa_arrow_down);
      }

      void InitializeDefault()
      {
         m_DismissOnClick = true;
         // Default vertical overlap of the popup with its anchor, taken from a dimension resource.
         m_ArrowOffsetY = m_Context.Resources.GetDimensionPixelSize(Resource.Dimension.qa_arrow_offset);
      }

      public int GetArrowOffsetY()
      {
         return m_ArrowOffsetY;
      }

      public void SetArrowOffsetY(int offsetY)
      {
         m_ArrowOffsetY = offsetY;
      }

      protected int getScreenWidth()
      {
         return m_ScreenWidth;
      }

      protected int GetScreenHeight()
      {
         return m_ScreenHeight;
      }

      public void SetDismissOnClick(bool dismissOnClick)
      {
         m_DismissOnClick = dismissOnClick;
      }

      public bool GetDismissOnClick()
      {
         return m_DismissOnClick;
      }

      public void SetOnQuickActionClickListener(IOnQuickActionClickListener listener)
      {
         m_OnQuickActionClickListener = listener;
      }

      public void AddQuickAction(QuickAction action)
      {
         if (action == null) return;

         // The position is the index the action gets in the list; null actions are ignored.
         action.m_iPosition = m_QuickActions.Count;
         m_QuickActions.Add(action);
         m_IsDirty = true;

      }

      public void ClearAllQuickActions()
      {
         // Only a non-empty list is cleared and marked dirty.
         if (m_QuickActions.Count > 0)
         {
            m_QuickActions.Clear();
            m_IsDirty = true;
         }

      }

      public virtual void Show(View anchor)
      {
         View contentView = ContentView;
         if (contentView == null)
         {
            throw new Java.Lang.IllegalStateException("You need to set the content view using the setContentView method");
         }

         // A transparent background drawable is set on each showing.
         SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Color.Transparent));

         int[] location = m_Location;
         anchor.GetLocationOnScreen(location);

         Rect anchorRect = m_Rect;

         anchorRect.Set(location[0], location[1], location[0] + anchor.Width, location[1] + anchor.Height);
         if (m_IsDirty)
         {
            // Old views are removed only when the list is non-empty at this point, then rebuilt
            // from the current list.
            ClearQuickActions();
            PopulateQuickActions(m_QuickActions);
         }
         OnMeasureAndLayout(anchorRect, contentView);

         // Enforces the subclass contract that OnMeasureAndLayout has called SetWidgetSpecs.
         if ((m_PrivateFlags & MEASURE_AND_LAYOUT_DONE) != MEASURE_AND_LAYOUT_DONE)
         {
            throw new Java.Lang.IllegalStateException("onMeasureAndLayout() did not set the widget specification by calling setWidgetSpecs()");
         }

         ShowArrow();
         PrepareAnimationStyle();

         // The horizontal position is always 0; only y comes from the subclass.
         ShowAtLocation(anchor, Android.Views.GravityFlags.NoGravity, 0, m_PopupY);

      }

      protected void ClearQuickActions()
      {
         if (m_QuickActions.Count > 0)
         {
            OnClearQuickActions();
         }
      }

      protected virtual void OnClearQuickActions()
      {

      }

      protected void SetWidgetSpecs(int popupY, bool isOnTop)
      {
         this.m_PopupY = popupY;
         this.m_IsOnTop = isOnTop;

         m_PrivateFlags |= MEASURE_AND_LAYOUT_DONE;
      }

      private void ShowArrow()
      {
         View contentView = ContentView;
         // A popup above the anchor uses the down arrow and one below it uses the up arrow.
         int arrowId = m_IsOnTop ? Resource.Id.qa_arrow_down : Resource.Id.qa_arrow_up;

         View arrow = contentView.FindViewById(arrowId);

         // The visible arrow's left margin centres it on the anchor's centre x; for example,
         // centre 540 and arrow width 40 give a margin of 520. With arrows off, both are set to
         // Gone.
         if (m_ShowArrow)
         {
            if (arrowId == Resource.Id.qa_arrow_up)
            {
               m_arrowUp.Visibility = ViewStates.Visible;
               m_arrowDown.Visibility = ViewStates.Invisible;
            }
            else if (arrowId == Resource.Id.qa_arrow_down)
            {
               m_arrowUp.Visibility = ViewStates.Invisible;
               m_arrowDown.Visibility = ViewStates.Visible;
            }
            ((ViewGroup.MarginLayoutParams)arrow.LayoutParameters).LeftMargin = m_Rect.CenterX() - arrow.MeasuredWidth / 2;
         }
         else
         {
            m_arrowUp.Visibility = ViewStates.Gone;
            m_arrowDown.Visibility = ViewStates.Gone;
         }
      }

      private void PrepareAnimationStyle()
      {
         var screenWidth = m_ScreenWidth;
         bool onTop = m_IsOnTop;

         int rectCenterX = m_Rect.CenterX();
         // Where the anchor's centre falls across the screen picks the animation: with width 1080,
         // 270 or less is left, 810 or more is right, and anything between is centre.
         if (rectCenterX <= screenWidth / 4)
         {
            AnimationStyle = onTop ? Resource.Style.Animations_PopUpMenu_Left : Resource.Style.Animations_PopDownMenu_Left;
         }
         else if (rectCenterX >= 3 * screenWidth / 4)
         {
            AnimationStyle = onTop ? Resource.Style.Animations_PopUpMenu_Right : Resource.Style.Animations_PopDownMenu_Right;
         }
         else
         {
            AnimationStyle = onTop ? Resource.Style.Animations_PopUpMenu_Center : Resource.Style.Animations_PopDownMenu_Center;
         }
      }

      protected Context GetContext()
      {
         return m_Context;
      }

      protected IOnQuickActionClickListener GetOnQuickActionClickListener()
      {
         return m_OnQuickActionClickListener;
      }

      public QuickAction GetQuickAction(int iIndex)
      {
         // Returns null rather than throwing for an out-of-range index.
         if (iIndex >= 0 && iIndex < m_QuickActions.Count)
         {
            return m_QuickActions[iIndex];
         }
         return null;
      }
   }
}
