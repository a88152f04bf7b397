/*
 * Builds an anchored popup menu of icon-and-text items on top of the PopupWindows base, laid out
 * either vertically or horizontally. SetPopupMenu picks the orientation and inflates the matching
 * root layout. AddPopupItem inflates one row per item into the track container, puts a separator
 * before each item after the first, and wires a click handler that calls the item-click listener
 * and dismisses the popup unless the item is sticky. Show measures the root, chooses x from the
 * screen edge and the PopupAnchor mode, places the popup above or below the anchor by free space,
 * picks an animation and shows the window. mDidAction links item clicks to OnDismiss, so the
 * dismiss listener only hears dismissals that no item click caused.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using System.Collections.Generic;
using MIRITIAComponents;

namespace MIRITIA.Components.UI
{
   /// <summary>
   /// Popup window, shows action list as icon and text like the one in Gallery3D app. Currently supports vertical and horizontal layout.
   /// </summary>
   public class PopupMenu : PopupWindows, PopupWindow.IOnDismissListener
   {
      /// <summary>
      /// Caller-owned object exposed through Tag; nothing in this class reads it.
      /// </summary>
      private object m_tag;
      /// <summary>
      /// Gets or sets the tag.
      /// </summary>
      /// <value>The tag.</value>
      public object Tag
      {
         get{ return m_tag; }
         set{ m_tag = value; }
      }

      /// <summary>
      /// Inflater taken from the context; SetPopupMenu assigns it before SetRootViewId, which needs
      /// it to inflate the root layout.
      /// </summary>
      private LayoutInflater mInflater;
      /// <summary>
      /// LinearLayout found by Resource.Id.tracks in the root view; every item view and separator
      /// is added to it.
      /// </summary>
      private LinearLayout mTrack;
      /// <summary>
      /// SetRootViewId sets only one of mScroller and mHScroller, depending on orientation; Show
      /// uses whichever is non-null to cap the popup height.
      /// </summary>
      private ScrollView mScroller;
      private HorizontalScrollView mHScroller;
      private PopupWindows.IActionItemClickListener mItemClickListener;
      private PopupWindows.IPopupDismissListener mDismissListener;
      /// <summary>
      /// Set when a non-sticky item click dismisses the popup and cleared in Show, so OnDismiss can
      /// tell action dismissals from other ones.
      /// </summary>
      bool mDidAction;
      /// <summary>
      /// Count of items added since the last Clear; each click handler captures it as its item's
      /// index into actionItems.
      /// </summary>
      int mChildPos;
      /// <summary>
      /// Next child index in mTrack, counting separators as well as items. For example, after two
      /// vertical items the track holds item, separator, item, so this is 3 while mChildPos is 2.
      /// </summary>
      int mInsertPos;
      /// <summary>
      /// One of the ANIM_ constants; SetPopupMenu starts it at ANIM_AUTO.
      /// </summary>
      int mAnimStyle;
      /// <summary>
      /// Popup width used for horizontal placement; Show measures it only while it is still zero,
      /// so later shows reuse the first measured width.
      /// </summary>
      private int rootWidth;
      public const int ANIM_NONE = 0;
      public const int ANIM_GROW_FROM_LEFT = 1;
      public const int ANIM_GROW_FROM_RIGHT = 2;
      public const int ANIM_GROW_FROM_CENTER = 3;
      public const int ANIM_REFLECT = 4;
      public const int ANIM_AUTO = 5;

      /// <summary>
      /// Horizontal alignment of the popup against its anchor in Show. Auto and Right are aliases
      /// of anchorNone and anchorRight; Bottom has no branch of its own in Show, so it keeps the
      /// centred position.
      /// </summary>
      public enum PopupAnchor
      {
         anchorNone = 0,
         anchorleft = 1,
         anchorRight = 2,
         Bottom = 3,
         Auto = anchorNone, Right = anchorRight
      }

      private PopupAnchor m_anchor;
      private List<PopupItem> actionItems = new List<PopupItem>();

      public PopupMenu(Context context)
         : base(context)
      {
         SetPopupMenu(context, PopupWindows.VERTICAL, true, PopupAnchor.anchorNone);
      }

      public PopupMenu(Context context, PopupAnchor anchor) : base(context)
      {
         SetPopupMenu(context, PopupWindows.VERTICAL, true, anchor);
      }

      public PopupMenu(Context context, int orientation, bool outsideTouchable)
         : base(context)
      {
         SetPopupMenu(context, orientation, outsideTouchable, PopupAnchor.anchorNone);
      }

      /// <summary>
      /// Shared constructor body. The order matters: mOrientation and mInflater must be set before
      /// SetRootViewId, which reads both to choose and inflate the root layout.
      /// </summary>
      void SetPopupMenu(Context context, int orientation, bool outsideTouchable, PopupAnchor anchor)
      {
         m_anchor = anchor;

         this.mOrientation = orientation;
         mInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
         
         if (mOrientation == PopupWindows.HORIZONTAL)
         {
            SetRootViewId(Resource.Layout.popup_horizontal);
         }
         else
         {
            SetRootViewId(Resource.Layout.popup_vertical);
         }

         mWindow.OutsideTouchable = outsideTouchable;
         mAnimStyle = ANIM_AUTO;
         mChildPos = 0;
      }

      /// <summary>
      /// Direct list lookup; an index outside 0 to count minus one throws
      /// ArgumentOutOfRangeException.
      /// </summary>
      public PopupItem GetPopupItem(int index)
      {
         return actionItems[index];
      }
      /// <summary>
      /// set root view.
      /// </summary>
      /// <param name="id">Layout resource id.</param>
      public void SetRootViewId(int id)
      {
         // Inflated without a parent, so the layout parameters are set explicitly below.
         this.mRootView = (ViewGroup)mInflater.Inflate(id, null);
         this.mTrack = (LinearLayout)mRootView.FindViewById(Resource.Id.tracks);

         if (mOrientation == PopupWindows.VERTICAL)
         {
            // Both layouts use the same scroller id; the cast follows the orientation, so each
            // layout must hold the matching scroll view type.
            mScroller = (ScrollView)mRootView.FindViewById(Resource.Id.scroller);
         }
         else
         {
            mHScroller = (HorizontalScrollView)mRootView.FindViewById(Resource.Id.scroller);
         }
         if (mOrientation == PopupWindows.VERTICAL)
         {
            // Vertical popups wrap their width; horizontal ones take the parent's full width.
            mRootView.LayoutParameters = new Android.Views.ViewGroup.LayoutParams(Android.Views.ViewGroup.LayoutParams.WrapContent, Android.Views.ViewGroup.LayoutParams.WrapContent);
         }
         else
         {
            mRootView.LayoutParameters = new Android.Views.ViewGroup.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.WrapContent);
         }

         SetContentView(mRootView);
      }
      /// <summary>
      /// Sets the animation style.
      /// </summary>
      /// <param name="mAnimStyle">Animation style, ANIM_GROW_FROM_LEFT, ANIM_GROW_FROM_RIGHT, ANIM_GROW_FROM_CENTER, ANIM_REFLECT or ANIM_AUTO.</param>
      public void SetAnimStyle(int mAnimStyle)
      {
         this.mAnimStyle = mAnimStyle;
      }

      /// <summary>
      /// Set listener for action item clicked.
      /// </summary>
      /// <param name="listener">Listener.</param>
      public void SetOnActionItemClickListener(PopupWindows.IActionItemClickListener listener)
      {
         mItemClickListener = listener;
      }
      /// <summary>
      /// Clear all items.
      /// </summary>
      public void Clear()
      {
         // Both counters return to zero with the list, so the captured positions of newly added
         // items again match their list indexes.
         mChildPos = 0;
         mInsertPos = 0;
         actionItems.Clear();
         mTrack.RemoveAllViews();
      }

      /// <summary>
      /// Add action item
      /// </summary>
      /// <param name="action">{@link ActionItem}</param>
      public void AddPopupItem(PopupItem action)
      {
         
         actionItems.Add(action);

         string title = action.GetTitle();
         Drawable icon = action.GetIcon();

         View container;

         if (mOrientation == PopupWindows.HORIZONTAL)
         {
            container = mInflater.Inflate(Resource.Layout.action_item_horizontal, null);
         }
         else
         {
            container = mInflater.Inflate(Resource.Layout.action_item_vertical, null);
         }

         ImageView img = (ImageView)container.FindViewById(Resource.Id.iv_icon);
         TextView text = (TextView)container.FindViewById(Resource.Id.tv_title);
         text.SetSingleLine(true);

         // A null icon or title hides that view instead of leaving an empty slot.
         if (icon != null)
         {
            img.SetImageDrawable(icon);
         }
         else
         {
            img.Visibility = ViewStates.Gone;
         }

         if (title != null)
         {
            text.Text = title;
         }
         else
         {
            text.Visibility = ViewStates.Gone;
         }
         // Copied into a local so each handler keeps the position of its own item rather than the
         // live counter.
         int pos = mChildPos;
         int actionId = action.GetActionId();

         container.Click += (object sender, EventArgs e) => {
            if (mItemClickListener != null)
            {
               
               mItemClickListener.OnPopUpMenuItemClick(this, pos, actionId);
               
            }

            // The item is looked up again at click time, so a stickiness change made after adding
            // still applies; sticky items leave the popup open.
            bool closeAfterAction = GetPopupItem(pos).IsSticky() == false;

            if (closeAfterAction)
            {
               // Marked before Dismiss so OnDismiss skips the dismiss listener for this dismissal.
               mDidAction = true;
               Dismiss();
            }
         };

         container.Focusable = true;
         container.Clickable = true;

         // A separator goes before every item except the first. Horizontal separators get fixed
         // side padding and fill the track's height; vertical ones use their layout as is. Each is
         // stored on its item so SetActionItemVisibility can hide it together with the item.
         if (mOrientation == PopupWindows.HORIZONTAL && mChildPos != 0)
         {
            var separator = mInflater.Inflate(Resource.Layout.horiz_separator, null);
            RelativeLayout.LayoutParams @params = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.MatchParent);

            separator.LayoutParameters = @params;
            separator.SetPadding(5, 0, 5, 0);

            mTrack.AddView(separator, mInsertPos);
            mInsertPos++;
            action.separator = separator;
         }
         else
         {
            if (mOrientation == PopupWindows.VERTICAL && mChildPos != 0)
            {
               var separator = mInflater.Inflate(Resource.Layout.vert_separator, null);

               mTrack.AddView(separator, mInsertPos);

               mInsertPos++;
               action.separator = separator;
            }
         }
         action.view = container;

         // Example: for a third vertical item, mChildPos is 2 and mInsertPos 3, so the separator
         // goes at 3, the item at 4, and the counters end at 5 and 3.
         mTrack.AddView(container, mInsertPos);
         mInsertPos++;

         mChildPos++;
      }

      /// <summary>
      /// Show quickaction popup. Popup is automatically positioned, on top or bottom of anchor view.
      /// 
      /// </summary>
      /// <param name="anchor">Anchor view.</param>
      public void Show(View anchor)
      {
         PreShow();

         // Reset so a dismissal during this showing counts as an action only if an item click sets
         // it again.
         mDidAction = false;

         int xPos, yPos;

         int[] location = new int[2];

         anchor.GetLocationOnScreen(location);

         // Anchor bounds in screen coordinates.
         Android.Graphics.Rect anchorRect = new Android.Graphics.Rect(location[0], location[1], location[0] + anchor.Width, location[1] + anchor.Height);

         if (mOrientation == PopupWindows.HORIZONTAL)
         {
            // Horizontal popups get extra side padding before measuring, so the measured size
            // includes it.
            mRootView.SetPadding(24, 4, 24, 4);
         }

         mRootView.Measure(Android.Views.ViewGroup.LayoutParams.WrapContent, Android.Views.ViewGroup.LayoutParams.WrapContent);

         int rootHeight = mRootView.MeasuredHeight;


         if (rootWidth == 0)
         {
            rootWidth = mRootView.MeasuredWidth;
         }

         int screenWidth = mContext.Resources.DisplayMetrics.WidthPixels;
         var screenHeight = mContext.Resources.DisplayMetrics.HeightPixels;

         //automatically get X coord of popup (top left)

         if (anchorRect.Left + rootWidth > screenWidth)
         {
            // The popup would run past the right screen edge, so its right edge is aligned with
            // the anchor's. Example: screen 1080, anchor left 900 and width 100, rootWidth 300
            // gives 900 - 200 = 700, so the popup spans 700 to 1000, ending where the anchor ends.
            xPos = anchorRect.Left - (rootWidth - anchor.Width);

            if (mOrientation == PopupWindows.VERTICAL)
            {
               // If that goes past the left edge, a vertical popup is pinned to x 0 while a
               // horizontal one falls back to the anchor's left edge.
               xPos = (xPos < 0) ? 0 : xPos;
            }
            else
            {
               xPos = (xPos < 0) ? anchorRect.Left : xPos;
            }

            anchorRect.CenterX();
         }
         else
         {
            // The popup fits to the right, so it starts centred on the anchor and the anchor mode
            // may then adjust it.
            xPos = anchorRect.CenterX() - (rootWidth / 2);
            if (m_anchor == PopupAnchor.anchorNone)
            {
               // With no anchor mode the popup is centred only when the anchor is wider than it;
               // otherwise it starts at the anchor's left edge. Example: an anchor at 100 with
               // width 80 and rootWidth 300 gives xPos 100.
               if (anchor.Width > rootWidth)
               {
                  xPos = anchorRect.CenterX() - (rootWidth / 2);
               }
               else
               {
                  xPos = anchorRect.Left;
               }
            }
            else
            {
               if (m_anchor == PopupAnchor.anchorleft)
               {
                  xPos = anchorRect.Left;
               }
               else
               {
                  if (m_anchor == PopupAnchor.anchorRight)
                  {
                     // Right alignment: the popup's right edge meets the anchor's right edge.
                     xPos = anchorRect.Right - rootWidth;
                  }
               }
            }
            anchorRect.CenterX();
         }

         int dyTop = anchorRect.Top;
         int dyBottom = screenHeight - anchorRect.Bottom;

         // The popup goes on whichever side of the anchor has more room; a tie puts it below.
         bool onTop = dyTop > dyBottom;

         if (onTop)
         {
            // Too tall for the space above, so it is centred vertically on the anchor instead.
            if (rootHeight > dyTop)
            {
               yPos = anchorRect.CenterY() - (rootHeight / 2);
            }
            else
            {
               // It fits above, so its bottom edge sits 16 pixels below the anchor top and
               // overlaps it slightly.
               yPos = (anchorRect.Top + 16) - rootHeight;

            }
         }
         else
         {

            // Below the anchor, starting 8 pixels above the anchor's bottom edge.
            yPos = anchorRect.Bottom - 8;

            // Too tall for the space below, so the scroller's height is capped to that space and
            // its content scrolls.
            if (rootHeight > dyBottom)
            {

               ViewGroup.LayoutParams l;

               if (mScroller != null)
               {
                  l = mScroller.LayoutParameters;
               }
               else
               {
                  l = mHScroller.LayoutParameters;

               }
               l.Height = dyBottom;
            }
         }

         // The side chosen above also selects the up or down variant of the animation.
         SetAnimationStyle(screenWidth, anchorRect.CenterX(), onTop);

         mWindow.ShowAtLocation(anchor, GravityFlags.NoGravity, xPos, yPos);
      }

      /// <summary>
      /// Sets the animation style. 
      /// </summary>
      /// <param name="screenWidth">Screen width.</param>
      /// <param name="requestedX">distance from left edge.</param>
      /// <param name="onTop">flag to indicate where the popup should be displayed. Set TRUE if displayed on top of anchor and vice versa</param>
      private void SetAnimationStyle(int screenWidth, int requestedX, bool onTop)
      {
         // ANIM_AUTO uses the same right-side styles as ANIM_GROW_FROM_RIGHT; ANIM_NONE and any
         // unknown value match no case, so the window keeps its current animation style.
         switch (mAnimStyle)
         {
         case ANIM_GROW_FROM_LEFT:
            mWindow.AnimationStyle = (onTop) ? Resource.Style.Animations_PopUpMenu_Left : Resource.Style.Animations_PopDownMenu_Left;
            break;

         case ANIM_GROW_FROM_RIGHT:
            mWindow.AnimationStyle = (onTop) ? Resource.Style.Animations_PopUpMenu_Right : Resource.Style.Animations_PopDownMenu_Right;
            break;

         case ANIM_GROW_FROM_CENTER:
            mWindow.AnimationStyle = (onTop) ? Resource.Style.Animations_PopUpMenu_Center : Resource.Style.Animations_PopDownMenu_Center;
            break;

         case ANIM_REFLECT:
            mWindow.AnimationStyle = (onTop) ? Resource.Style.Animations_PopUpMenu_Reflect : Resource.Style.Animations_PopDownMenu_Reflect;
            break;

         case ANIM_AUTO:
               mWindow.AnimationStyle = (onTop) ? Resource.Style.Animations_PopUpMenu_Right : Resource.Style.Animations_PopDownMenu_Right;

            break;
         }
      }

      /// <summary>
      /// Set visibility of action item
      /// </summary>
      /// <param name="index">action item index</param>
      /// <param name="visibility">visibility</param>
      public void SetActionItemVisibility(int index, ViewStates visibility)
      {
         // The item's view and its separator are toggled together so hiding an item leaves no
         // stray divider; the first item has no separator.
         View view = GetPopupItem(index).ActionView;
         View separator = GetPopupItem(index).separator;
         if (view != null)
         {
            view.Visibility = visibility;
         }
         if (separator != null)
         {
            separator.Visibility = visibility;
         }
      }
      /// <summary>
      /// Set action item's text
      /// </summary>
      /// <param name="index">action item index</param>
      /// <param name="text">text</param>
      public void SetActionItemText(int index, string text)
      {
         View v = GetPopupItem(index).ActionView;
         if (v != null)
         {
            // Updates both the stored item and its on-screen title, but only once the item has a
            // view.
            GetPopupItem(index).SetTitle(text);
            var mTitle = (TextView)v.FindViewById(Resource.Id.tv_title);
            mTitle.Text = text;
         }
      }

      /// <summary>
      /// Set action item's icon
      /// </summary>
      /// <param name="index">action item index</param>
      /// <param name="icon">icon drawable</param>
      public void SetActionItemIcon(int index, Drawable icon)
      {
         View v = GetPopupItem(index).ActionView;
         if (v != null)
         {
            GetPopupItem(index).SetIcon(icon);
            var mIcon = (ImageView)v.FindViewById(Resource.Id.iv_icon);
            // A null icon hides the image view; a non-null one is set as its drawable.
            if (icon != null)
               mIcon.SetImageDrawable(icon);
            else
               mIcon.Visibility = ViewStates.Gone;
         }
      }

      /// <summary>
      /// Set listener for window dismissed. This listener will only be fired if the quicakction dialog is dismissed
      /// by clicking outside the dialog or clicking on sticky item.
      /// 
      /// If you want to fire any listener whne action is clicked, then you set set those in setOnActionItemClickListener
      /// </summary>
      /// <param name="listener">Listener.</param>
      public new void SetOnDismissListener(PopupWindows.IPopupDismissListener listener)
      {
         // The popup registers itself as the base listener so OnDismiss can filter events before
         // they reach the caller's listener.
         base.SetOnDismissListener(this);
         mDismissListener = listener;
      }
      /// <summary>
      /// Listener implementation.
      /// </summary>
      public override void OnDismiss()
      {
         // Forwarded only when the dismissal did not come from a non-sticky item click, which sets
         // mDidAction.
         if (!mDidAction && mDismissListener != null)
         {
            mDismissListener.OnPopupDismiss();
         }
      }
   }
}
