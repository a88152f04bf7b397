/*
 * Builds a horizontal, scrollable bar of quick actions on the QuickActionWidget base, with each
 * action drawn as a text view that shows its icon above the text. The constructors choose whether
 * the bar fills the screen width and whether it is docked; a docked bar hides the footer and both
 * arrows. The base Show calls PopulateQuickActions to rebuild the item views when the action list
 * has changed, then calls OnMeasureAndLayout. That override measures the content, decides above or
 * below, and reports the y position through SetWidgetSpecs, and this Show then scrolls the bar
 * back to its start.
 */
using System;
using Android.Content;
using Android.Widget;
using Android.Views;
using Android.Graphics.Drawables;
using System.Collections.Generic;
using MIRITIAComponents;

namespace MIRITIA.Components.UI
{
   public class QuickActionBar : QuickActionWidget
   {
      private HorizontalScrollView m_ScrollView;
      private RelativeLayout m_Root;
      private ViewGroup m_Rack;
      private ViewGroup m_QuickActionItems;
      private FrameLayout m_qaHeader;
      private FrameLayout m_qaFooter;
      private List<QuickAction> m_QuickActions;
      private bool m_fillWidth;
      private bool m_docked;

      public QuickActionBar(Context context) : base(context)
      {
         InitControl(false, false);
      }
      public QuickActionBar(Context context, bool fillParent, bool docked) : base(context)
      {
         InitControl(fillParent, docked);
      }

      void InitControl(bool fillParent, bool docked)
      {
         m_docked = docked;
         m_fillWidth = fillParent;

         if (m_fillWidth)
         {
            // Filling widens the window itself to the parent; otherwise the base's wrap-content
            // size stays.
            Width = ViewGroup.LayoutParams.MatchParent;
            Height = ViewGroup.LayoutParams.WrapContent;
         }
         // The base SetContentView also looks up the arrow views, so it must run before the docked
         // branch below touches them.
         SetContentView(Resource.Layout.quick_action_bar);
         View contentView = ContentView;
         m_Root = (RelativeLayout)contentView.FindViewById(Resource.Id.root);
         m_Rack = (ViewGroup)contentView.FindViewById(Resource.Id.qa_rack);
         m_QuickActionItems = (ViewGroup)contentView.FindViewById(Resource.Id.quick_action_items);
         m_ScrollView = (HorizontalScrollView)contentView.FindViewById(Resource.Id.qa_scroll);
         m_qaHeader = (FrameLayout)contentView.FindViewById(Resource.Id.qa_header);
         m_qaFooter = (FrameLayout)contentView.FindViewById(Resource.Id.qa_footer);

         // Docked bars show no arrow; the base ShowArrow reads this flag.
         m_ShowArrow = !m_docked;
         if (m_docked)
         {
            m_qaFooter.Visibility = ViewStates.Gone;
            m_arrowDown.Visibility = ViewStates.Gone;
            m_arrowUp.Visibility = ViewStates.Gone;
         }
         else
         {
            m_qaFooter.Visibility = ViewStates.Visible;
         }
      }

      public override void Show(View anchor)
      {
         base.Show(anchor);

         // Each showing starts scrolled to the first action.
         m_ScrollView.ScrollTo(0, 0);
      }

      public void SetBackground(Drawable background)
      {
         m_ScrollView.SetBackgroundDrawable(background);
      }

      protected override void OnMeasureAndLayout(Android.Graphics.Rect anchorRect, View contentView)
      {
         if (m_fillWidth)
         {
            contentView.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            // The width is measured as exactly the screen width that the base constructor read.
            contentView.Measure(View.MeasureSpec.MakeMeasureSpec(getScreenWidth(), MeasureSpecMode.Exactly), ViewGroup.LayoutParams.WrapContent);
         }
         else
         {
            contentView.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            contentView.Measure(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
         }

         int rootHeight = contentView.MeasuredHeight;

         // A docked bar overlaps its anchor by 1 pixel instead of by the arrow offset.
         int arrowOffsetY = 1;
         if (!m_docked)
            arrowOffsetY = GetArrowOffsetY();

         int offsetTop = anchorRect.Top;
         int offsetBottom = GetScreenHeight() - anchorRect.Bottom;

         bool onTop = offsetTop > offsetBottom ? true : false;
         // Example: for an anchor spanning y 1200 to 1300 on a 1920-pixel screen, with height 200
         // and offset 10, 1200 > 620 puts the bar on top at 1200 - 200 + 10 = 1010, overlapping
         // the anchor by the offset.
         int popupY = (onTop) ? anchorRect.Top - rootHeight + arrowOffsetY : anchorRect.Bottom - arrowOffsetY;

         // Required, because the base Show throws unless this is called.
         SetWidgetSpecs(popupY, onTop);

         if (m_fillWidth)
         {
            m_ScrollView.LayoutParameters.Width = ViewGroup.LayoutParams.MatchParent;
            m_qaHeader.LayoutParameters.Width = ViewGroup.LayoutParams.MatchParent;
            m_qaFooter.LayoutParameters.Width = ViewGroup.LayoutParams.MatchParent;
         }
         else
         {
            // Without fill, the header and footer take the scroll view's measured width so they
            // line up with it.
            m_qaHeader.LayoutParameters.Width = m_ScrollView.MeasuredWidth;
            m_qaFooter.LayoutParameters.Width = m_ScrollView.MeasuredWidth;
         }
      }

      protected override void PopulateQuickActions(List<QuickAction> quickActions)
      {
         m_QuickActions = quickActions;

         LayoutInflater layoutInflater = LayoutInflater.From(GetContext());

         for (int i = 0; i < quickActions.Count; i++)
         {
            QuickAction action = quickActions[i];

            // Inflated against the parent but not attached, so it gets the parent's layout params
            // type, which the weight cast below needs to be LinearLayout's; weight 1 then shares
            // the row's width equally.
            TextView textView = (TextView)layoutInflater.Inflate(Resource.Layout.quick_action_bar_item, m_QuickActionItems, false);

            textView.Text = action.Title;
            textView.SetSingleLine(false);
            ((LinearLayout.LayoutParams)textView.LayoutParameters).Weight = 1;

            if (action.Visible)
            {
               textView.Visibility = Android.Views.ViewStates.Visible;
            }
            else
            {
               // Hidden actions use Invisible rather than Gone, so they keep their slot in the
               // row.
               textView.Visibility = Android.Views.ViewStates.Invisible;
            }
            textView.SetCompoundDrawablesWithIntrinsicBounds(null, action.Icon, null, null);

            textView.Click += (sender, e) => 
            {
               if (GetOnQuickActionClickListener() != null)
               {
                  // The position passed is the index AddQuickAction assigned to the action.
                  GetOnQuickActionClickListener().OnQuickActionClicked(this, action.m_iPosition, action.Tag);
               }

               if (GetDismissOnClick())
               {
                  Dismiss();
               }
            };

            m_QuickActionItems.AddView(textView);

            // A weak reference to the view is stored on the action.
            action.mView= new WeakReference(textView); 
         }
        
      }

      protected override void OnClearQuickActions()
      {
         base.OnClearQuickActions();

         // Removes the item views so PopulateQuickActions can rebuild them.
         m_QuickActionItems.RemoveAllViews();
      }
   }
}
