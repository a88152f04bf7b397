/*
 * Builds and shows Android alert dialogs that let the user pick one QuickAction from a list, plus
 * a radio-button variant with confirm and cancel buttons. Public DialogMenuList overloads fill in
 * defaults (row height 48 when none is given) and forward to private DoDialogMenuList variants.
 * Those variants create a MenuListAdapter unless an adapter is passed, get buttons from
 * CreateMessageBuilder, and wire a click handler that dismisses the dialog and then reports the
 * choice. Every variant calls Components.SetStrings before strList is read. Each one creates and
 * shows the dialog on the UI thread only when the context is an Activity; for any other context
 * nothing is shown.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Database;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using MIRITIAComponents;

using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace MIRITIA.Components.UI
{
  /// <summary>
  /// Holds only static helpers and no state, so each call builds a fresh dialog.
  /// </summary>
  public class Dialogs
  {
    /// <summary>
    /// Gets the chosen item's Tag converted to Int32 when an item list is given, or the row
    /// position when only an adapter is used.
    /// </summary>
    public delegate void DialogMenuListItemClick(int selectedItemIndex);
    /// <summary>
    /// Gets the caller's param when both items and param are set, and otherwise the chosen item's
    /// Tag.
    /// </summary>
    public delegate void DialogMenuListItemClickWithParam(int selectedItemIndex, System.Object param);
    /// <summary>
    /// Called by the single negative button of a list dialog; the two-button layout never calls it.
    /// </summary>
    public delegate void DialogMenuListCancelClick();
    /// <summary>
    /// Gets the chosen item's Tag unboxed as Int64, or the row position when no item list is given.
    /// </summary>
    public delegate void DialogMenuListItemInt64Click(System.Int64 selectedItemIndex);
    /// <summary>
    /// Draws QuickAction rows at a fixed height with an icon, a title, an optional subtitle and a
    /// sub-menu arrow.
    /// </summary>
    private class MenuListAdapter : BaseAdapter<QuickAction>
    {
      Context m_context;
      List<QuickAction> items;
      bool m_showIcon;
      int m_menuItemHeight;
      GravityFlags m_GravityMenuItems;

      /// <summary>
      /// Maps the bool to Center or Left gravity; the other constructor takes the gravity directly.
      /// </summary>
      public MenuListAdapter(Context context, bool centerMenuItem, bool showIcon, List<QuickAction> objects, int menuItemHeight)
      {
        m_context = context;
        items = objects;
        if (centerMenuItem)
          m_GravityMenuItems = GravityFlags.Center;
        else
          m_GravityMenuItems = GravityFlags.Left;
        m_showIcon = showIcon;
        m_menuItemHeight = menuItemHeight;
      }

      public MenuListAdapter(Context context, GravityFlags gravityMenuItems, bool showIcon, List<QuickAction> objects, int menuItemHeight)
      {
        m_context = context;
        items = objects;
        m_GravityMenuItems = gravityMenuItems;
        m_showIcon = showIcon;
        m_menuItemHeight = menuItemHeight;
      }

      /// <summary>
      /// The row id is simply the position; the click handlers use e.Which rather than this id.
      /// </summary>
      public override Int64 GetItemId(Int32 position)
      {
        return position;
      }

      public override QuickAction this[Int32 position]
      {
        get { return items[position]; }
      }

      /// <summary>
      /// A null list counts as empty, so the dialog shows no rows instead of failing.
      /// </summary>
      public override Int32 Count
      {
        get
        {
          if (items != null)
            return items.Count;

          return 0;
        }
      }
      /// <summary>
      /// Reuses the recycled row when Android offers one and otherwise inflates Menu_Item. Every
      /// visible field is then reset, because a recycled row still carries the previous item's text
      /// and visibility.
      /// </summary>
      public override View GetView(Int32 position, View convertView, ViewGroup parent)
      {
        View view;

        if (convertView == null)
          view = LayoutInflater.From(m_context).Inflate(Resource.Layout.Menu_Item, parent, false) as LinearLayout;
        else
          view = convertView;

        // The title style comes from the MenuItemTextstyle attribute of the dialog menu style, and
        // GetResourceId yields 0 when it is missing. The TypedArray is recycled just before
        // returning.
        TypedArray atts = m_context.Theme.ObtainStyledAttributes(StyleManager.DialogMenu_Style, new int[] { Resource.Attribute.MenuItemTextstyle });
        Int32 TextStyleRes = atts.GetResourceId(0, 0);
        // The height is taken as a pixel value, for example 48 from the short overloads.
        view.LayoutParameters.Height = m_menuItemHeight;

        QuickAction comp = this[position];

        ImageView imgIco = view.FindViewById<ImageView>(Resource.Id.menu_ico);
        TextView txtText = view.FindViewById<TextView>(Resource.Id.menu_text);
        ImageView imgSubNav = view.FindViewById<ImageView>(Resource.Id.menu_iconext);
        TextView subTitle = view.FindViewById<TextView>(Resource.Id.menu_subtext1);

        // Without icons the image is removed from the layout and the title margins are zeroed, so
        // no gap is left where the icon was.
        if (m_showIcon)
          imgIco.SetImageDrawable(comp.Icon);
        else
        {
          imgIco.Visibility = ViewStates.Gone;
          (txtText.LayoutParameters as ViewGroup.MarginLayoutParams).SetMargins(0, 0, 0, 0);
        }

        txtText.SetTextAppearance(m_context, TextStyleRes);
        txtText.Text = comp.Title;

        // The subtitle is shown only when SubTitle is non-empty and is hidden otherwise, so a
        // reused row never keeps an old subtitle.
        if (comp.SubTitle.Length > 0)
        {
          subTitle.SetTextAppearance(m_context, StyleManager.NormalFontSmall);
          subTitle.Text = comp.SubTitle;
          subTitle.Visibility = ViewStates.Visible;
        }
        else
          subTitle.Visibility = ViewStates.Gone;

        // Center is applied as plain Center, and any other gravity, such as Left from the bool
        // constructor, is copied as given. Subtitle gravity is set only when the subtitle is
        // visible.
        if (m_GravityMenuItems == GravityFlags.Center)
        {
          txtText.Gravity = GravityFlags.Center;
          if (comp.SubTitle.Length > 0)
            subTitle.Gravity = GravityFlags.Center;
        }
        else
        {
          txtText.Gravity = m_GravityMenuItems;
          if (comp.SubTitle.Length > 0)
            subTitle.Gravity = m_GravityMenuItems;
        }

        // The arrow appears only for items whose ExistsSubMenu is set.
        if (comp.ExistsSubMenu)
          imgSubNav.Visibility = ViewStates.Visible;
        else
          imgSubNav.Visibility = ViewStates.Gone;

        atts.Recycle();
        return view;
      }
    }
    /// <summary>
    /// Creates the non-cancelable builder shared by the list dialogs. Only when both button texts
    /// are non-empty does it add two buttons: the left one (neutral) calls msgButtonClick with
    /// DialogButton.None, and the right one (positive) calls it with DialogButton.Cancel, each
    /// passing param and -1. Otherwise it adds a single negative button labelled strList[4] that
    /// calls procCancel. With the empty defaults, the single-button path is taken.
    /// </summary>
    private static AlertDialog.Builder CreateMessageBuilder(Context context, string title, Dialogs.DialogMenuListCancelClick procCancel, string textButtonLeft = "", string textButtonRight = "", Messages.MessageWithParaProc msgButtonClick = null, System.Object param = null)
    {
      AlertDialog.Builder msgBuilder = new AlertDialog.Builder(context);
      msgBuilder.SetCancelable(false);
      msgBuilder.SetTitle(title);

      if (textButtonLeft.Length > 0 && textButtonRight.Length > 0) 
      {
        msgBuilder.SetNeutralButton(textButtonLeft, (s, o) =>
        {
          if (msgButtonClick != null)
            msgButtonClick(context, Messages.DialogButton.None, param, -1);
        });

        msgBuilder.SetPositiveButton(textButtonRight, (s, o) =>
        {
          if (msgButtonClick != null)
            msgButtonClick(context, Messages.DialogButton.Cancel, param, -1);
        });
      }
      else 
      {
        msgBuilder.SetNegativeButton(Components.strList[4], (s, o) =>
        {
          if (procCancel != null)
            procCancel();
        });
      }

      return msgBuilder;
    }
    /// <summary>
    /// This is the single-choice list dialog with a DialogMenuListItemClick callback.
    /// </summary>
    private static void DoDialogMenuList(Context context, string title, List<QuickAction> items, IListAdapter adapter, bool centerMenuItem, bool showIcon, int menuItemHeight, DialogMenuListItemClick proc, DialogMenuListCancelClick procCancel, string textButtonLeft = "", string textButtonRight = "", Messages.MessageWithParaProc msgButtonClick = null, System.Object param = null)
    {
      Components.SetStrings();
      if (adapter == null)
        adapter = new MenuListAdapter(context, centerMenuItem, showIcon, items, menuItemHeight);

      AlertDialog.Builder msgBuilder = CreateMessageBuilder(context, title, procCancel, textButtonLeft, textButtonRight, msgButtonClick, param);
      // A tap dismisses the dialog first and then reports the choice. With an item list the
      // reported value is the tapped item's Tag: for Tags 10 and 20, tapping the second row calls
      // proc(20). If Convert.ToInt32 cannot handle the Tag, or proc itself throws, the exception
      // is swallowed. Without an item list the row position is passed instead.
      msgBuilder.SetAdapter(adapter, new EventHandler<DialogClickEventArgs>(delegate(Object sender, DialogClickEventArgs e)
      {
        ((IDialogInterface)sender).Dismiss();
        if (proc != null)
          if (items != null)
          {
            try
            {
              proc(Convert.ToInt32(items[e.Which].Tag));
            }
            catch { }
          }
          else
            proc(e.Which);
      }));

      // Running on the UI thread lets callers invoke this from another thread. SetDivider and
      // SetDialogButtonStyle run after Show, once the dialog's views exist.
      if (context is Android.App.Activity)
      {
        (context as Android.App.Activity).RunOnUiThread(() =>
        {
          AlertDialog listDialog = msgBuilder.Create();
          listDialog.Show();
          Messages.SetDivider(listDialog);
          Messages.SetDialogButtonStyle(listDialog);
        });
      }
    }
    /// <summary>
    /// Follows the same flow as above, but proc also gets an object. That object is the caller's
    /// param when both items and param are non-null, and otherwise the tapped item's Tag, which
    /// requires a non-null item list. Exceptions from proc are not caught here.
    /// </summary>
    private static void DoDialogMenuList(Context context, string title, List<QuickAction> items, IListAdapter adapter, bool centerMenuItem, bool showIcon, int menuItemHeight, DialogMenuListItemClickWithParam proc, DialogMenuListCancelClick procCancel, string textButtonLeft, string textButtonRight, Messages.MessageWithParaProc msgButtonClick, System.Object param = null)
    {
      Components.SetStrings();
      if (adapter == null)
        adapter = new MenuListAdapter(context, centerMenuItem, showIcon, items, menuItemHeight);

      AlertDialog.Builder msgBuilder = CreateMessageBuilder(context, title, procCancel, textButtonLeft, textButtonRight, msgButtonClick, param);
      msgBuilder.SetAdapter(adapter, new EventHandler<DialogClickEventArgs>(delegate(Object sender, DialogClickEventArgs e)
      {
        ((IDialogInterface)sender).Dismiss();
        if (proc != null)
          if (items != null && param != null)
            proc(e.Which, param);
          else
            proc(e.Which, items[e.Which].Tag);
      }));

      if (context is Android.App.Activity)
      {
        (context as Android.App.Activity).RunOnUiThread(() =>
        {
          AlertDialog listDialog = msgBuilder.Create();
          listDialog.Show();
          Messages.SetDivider(listDialog);
          Messages.SetDialogButtonStyle(listDialog);
        });
      }
    }
    /// <summary>
    /// This Int64 variant passes empty button texts, so only the strList[4] negative button appears
    /// and it calls nothing. The Tag is unboxed with (Int64), so it must hold a boxed long; a boxed
    /// int throws InvalidCastException.
    /// </summary>
    private static void DoDialogMenuListInt64(Context context, string title, List<QuickAction> items, IListAdapter adapter, bool centerMenuItem, bool showIcon, int menuItemHeight, DialogMenuListItemInt64Click proc)
    {
      Components.SetStrings();
      if (adapter == null)
        adapter = new MenuListAdapter(context, centerMenuItem, showIcon, items, menuItemHeight);

      AlertDialog.Builder msgBuilder = CreateMessageBuilder(context, title, null, "", "", null, null);
      msgBuilder.SetAdapter(adapter, new EventHandler<DialogClickEventArgs>(delegate(Object sender, DialogClickEventArgs e)
      {
        ((IDialogInterface)sender).Dismiss();
        if (proc != null)
          if (items != null)
            proc((Int64)items[e.Which].Tag);
          else
            proc(e.Which);
      }));

      if (context is Android.App.Activity)
      {
        (context as Android.App.Activity).RunOnUiThread(() =>
        {
          AlertDialog listDialog = msgBuilder.Create();
          listDialog.Show();
          Messages.SetDivider(listDialog);
          Messages.SetDialogButtonStyle(listDialog);
        });
      }
    }
    /// <summary>
    /// Uses a default row height of 48 and no cancel callback.
    /// </summary>
    public static void DialogMenuList(Context context, string title, List<QuickAction> items, bool centerMenuItem, bool showIcon, DialogMenuListItemClick proc)
    {
      DoDialogMenuList(context, title, items, null, centerMenuItem, showIcon, 48, proc, null);
    }
    public static void DialogMenuList(Context context, string title, List<QuickAction> items, bool centerMenuItem, bool showIcon, int menuItemHeight, DialogMenuListItemClick proc)
    {
      DoDialogMenuList(context, title, items, null, centerMenuItem, showIcon, menuItemHeight, proc, null);
    }
    /// <summary>
    /// Uses the two-button layout from CreateMessageBuilder; procCancel is null because that layout
    /// has no single cancel button.
    /// </summary>
    public static void DialogMenuList(Context context, string title, List<QuickAction> items, bool centerMenuItem, bool showIcon, int menuItemHeight, DialogMenuListItemClick proc, string textButtonLeft, string textButtonRight, Messages.MessageWithParaProc msgButtonClick, System.Object param = null)
    {
      DoDialogMenuList(context, title, items, null, centerMenuItem, showIcon, menuItemHeight, proc, null, textButtonLeft, textButtonRight, msgButtonClick, param);
    }
    /// <summary>
    /// Uses the single-button layout, whose negative button calls procCancel.
    /// </summary>
    public static void DialogMenuList(Context context, string title, List<QuickAction> items, bool centerMenuItem, bool showIcon, int menuItemHeight, DialogMenuListItemClick proc, DialogMenuListCancelClick procCancel)
    {
      DoDialogMenuList(context, title, items, null, centerMenuItem, showIcon, menuItemHeight, proc, procCancel);
    }
    public static void DialogMenuListInt64(Context context, string title, List<QuickAction> items, bool centerMenuItem, bool showIcon, int menuItemHeight, DialogMenuListItemInt64Click proc)
    {
      DoDialogMenuListInt64(context, title, items, null, centerMenuItem, showIcon, menuItemHeight, proc);
    }
    /// <summary>
    /// Takes a caller-built adapter with items set to null, so the callback gets the row position.
    /// The layout flags and height 0 go unused because no MenuListAdapter is created.
    /// </summary>
    public static void DialogMenuList(Context context, string title, IListAdapter adapter, DialogMenuListItemClick proc)
    {
      DoDialogMenuList(context, title, null, adapter, false, true, 0, proc, null);
    }
    public static void DialogMenuList(Context context, string title, List<QuickAction> items, bool centerMenuItem, bool showIcon, int menuItemHeight, DialogMenuListItemClickWithParam proc, string textButtonLeft, string textButtonRight, Messages.MessageWithParaProc msgButtonClick, System.Object param = null)
    {
      DoDialogMenuList(context, title, items, null, false, true, menuItemHeight, proc, null, textButtonLeft, textButtonRight, msgButtonClick, param);
    }
    /// <summary>
    /// Lets rows use any GravityFlags value, such as Right, instead of only Center or Left.
    /// </summary>
    public static void DialogMenuList(Context context, string title, List<QuickAction> items, GravityFlags gravityMenuItems, bool showIcon, int menuItemHeight, DialogMenuListItemClick proc)
    {
      DoDialogMenuList(context, title, items, null, gravityMenuItems, showIcon, menuItemHeight, proc, null);
    }

    /// <summary>
    /// Matches the bool-based DoDialogMenuList except that the adapter is built from the given
    /// GravityFlags.
    /// </summary>
    private static void DoDialogMenuList(Context context, string title, List<QuickAction> items, IListAdapter adapter, GravityFlags gravityMenuItems, bool showIcon, int menuItemHeight, DialogMenuListItemClick proc, DialogMenuListCancelClick procCancel, string textButtonLeft = "", string textButtonRight = "", Messages.MessageWithParaProc msgButtonClick = null, System.Object param = null)
    {
      Components.SetStrings();
      if (adapter == null)
        adapter = new MenuListAdapter(context, gravityMenuItems, showIcon, items, menuItemHeight);

      AlertDialog.Builder msgBuilder = CreateMessageBuilder(context, title, procCancel, textButtonLeft, textButtonRight, msgButtonClick, param);
      msgBuilder.SetAdapter(adapter, new EventHandler<DialogClickEventArgs>(delegate(Object sender, DialogClickEventArgs e)
      {
        ((IDialogInterface)sender).Dismiss();
        if (proc != null)
          if (items != null)
          {
            try
            {
              proc(Convert.ToInt32(items[e.Which].Tag));
            }
            catch { }
          }
          else
            proc(e.Which);
      }));

      if (context is Android.App.Activity)
      {
        (context as Android.App.Activity).RunOnUiThread(() =>
        {
          AlertDialog listDialog = msgBuilder.Create();
          listDialog.Show();
          Messages.SetDivider(listDialog);
          Messages.SetDialogButtonStyle(listDialog);
        });
      }
    }
    /// <summary>
    /// Unlike the list dialogs, a tap here only moves the selection. The strList[32] positive
    /// button reports the selected row position, not the item's Tag. The negative button just
    /// closes the dialog, and with SetCancelable(false) these two buttons are the only way out.
    /// </summary>
    public static void RadioMenuList(Context context, string title, List<QuickAction> items, int selectedItemIndex, int menuItemHeight, int selctionColor, DialogMenuListItemClick proc)
    {
      Components.SetStrings();
      AlertDialog.Builder msgBuilder = new AlertDialog.Builder(context);
      msgBuilder.SetCancelable(false);
      msgBuilder.SetTitle(title);
      
      View dialogView = LayoutInflater.From(context).Inflate(Resource.Layout.RadioGroupDialog, null);
      RadioGroupMenu rgMenu = dialogView.FindViewById<RadioGroupMenu>(Resource.Id.rgMenu);
      // The third argument is true for every row except the last, for example rows 0 and 1 of
      // three. Each row also gets list_divider_color and selctionColor.
      for (int i = 0; i < items.Count; i++)
        rgMenu.AddItem(items[i].Title, items[i].SubTitle, i < items.Count - 1, context.Resources.GetColor(Resource.Color.list_divider_color), selctionColor);

      // Preselects the caller's index before the view is attached to the builder.
      rgMenu.SelectedItemIndex = selectedItemIndex;
      msgBuilder.SetView(dialogView);
      msgBuilder.SetCancelable(false);
      msgBuilder.SetPositiveButton(Components.strList[32], (s, o) =>
      {
        if (proc != null)
          proc(rgMenu.SelectedItemIndex);
      });

      msgBuilder.SetNegativeButton(Components.strList[4], (s, o) =>
      {
      });

      if (context is Android.App.Activity)
      {
        (context as Android.App.Activity).RunOnUiThread(() =>
        {
          AlertDialog radioDialog = msgBuilder.Create();
          radioDialog.Show();
          Messages.SetDivider(radioDialog);
          Messages.SetDialogButtonStyle(radioDialog);
        });
      }
    }
  }
}
