/*
 * Shows a multi-select dialog in which each QuickAction's Tag is an int bit flag, and the result
 * is the OR of the checked flags. DoDialogOptionMenuList marks rows as checked from the incoming
 * flags in the static m_CheckIdState and binds an OptionListAdapter to the inflated ListView. The
 * static ListItemClick then toggles that state and restyles the tapped row. The positive button
 * folds the checked Tags into one int for the callback. Because the check state and the adapter
 * are static and replaced on each call, only the most recently opened option dialog reads its own
 * state.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Database;
using Android.Util;

using MIRITIAComponents;

using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace MIRITIA.Components.UI
{
  public class OptionDialog
  {
    /// <summary>
    /// Gets the OR of the Tags of all checked rows, or 0 when none is checked.
    /// </summary>
    public delegate void DialogOptionMenuListItemClick(Int32 result);
    /// <summary>
    /// Draws option rows whose check mark and text style follow m_CheckIdState, so rows recycled by
    /// scrolling show the stored state.
    /// </summary>
    private class OptionListAdapter : BaseAdapter<QuickAction>
    {
			/// <summary>
			/// This field is internal so that ListItemClick can style text with the same context
			/// through m_adapter.
			/// </summary>
			internal Context m_context;
      List<QuickAction> items;
      bool m_centerMenuItem, m_showIcon;
      int m_menuItemHeight;
      ListView m_listView;

      public OptionListAdapter(Context context, ListView listView, bool centerMenuItem, bool showIcon, List<QuickAction> objects, int menuItemHeight)
      {
        m_context = context;
        m_listView = listView;
        items = objects;
        m_centerMenuItem = centerMenuItem;
        m_showIcon = showIcon;
        m_menuItemHeight = menuItemHeight;
      }

      public override Int64 GetItemId(Int32 position)
      {
        return position;
      }

      public override QuickAction this[Int32 position]
      {
        get { return items[position]; }
      }

      /// <summary>
      /// There is no null check here, so items must be non-null.
      /// </summary>
      public override Int32 Count
      {
        get { return items.Count; }
      }
      /// <summary>
      /// Reuses or inflates an OptionMenu_Item row and forces its height and 24-pixel side padding.
      /// It then sets the icon, check mark and title from the item and from m_CheckIdState.
      /// </summary>
      public override View GetView(Int32 position, View convertView, ViewGroup parent)
      {
        View view;

        if (convertView == null)
          view = LayoutInflater.From(m_context).Inflate(Resource.Layout.OptionMenu_Item, parent, false) as LinearLayout;
        else
          view = convertView;

        TypedArray atts = m_context.Theme.ObtainStyledAttributes(StyleManager.DialogMenu_Style, new int[] { Resource.Attribute.MenuItemTextstyle });
        Int32 TextStyleRes = atts.GetResourceId(0, 0);
        view.LayoutParameters.Height = m_menuItemHeight;
        view.SetPadding(24, 0, 24, 0);

        QuickAction comp = this[position];

        ImageView imgIco = view.FindViewById<ImageView>(Resource.Id.menu_ico);
        TextView txtText = view.FindViewById<TextView>(Resource.Id.menu_text);
        ImageView imgChk = view.FindViewById<ImageView>(Resource.Id.imgCheck);

        if (m_showIcon)
          imgIco.SetBackgroundDrawable(comp.Icon);
        else
        {
          imgIco.Visibility = ViewStates.Gone;
          (txtText.LayoutParameters as ViewGroup.MarginLayoutParams).SetMargins(0, 0, 0, 0);
        }

        // Checked rows get TextChecked_Style and an ic_on drawable chosen by Application_Style,
        // with separate ones for asConstruction and asLITE. Unchecked rows get ic_off.
        // ListItemClick repeats this choice for the tapped row.
        if (m_CheckIdState.Get(position))
        {
          txtText.SetTextAppearance(m_context, StyleManager.TextChecked_Style);
          if (StyleManager.Application_Style == ApplicationStyle.asConstruction)
            imgChk.SetImageResource(Resource.Drawable.ic_on_b);
          else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
            imgChk.SetImageResource(Resource.Drawable.ic_on_l);
          else
            imgChk.SetImageResource(Resource.Drawable.ic_on);
        }
        else
        {
          txtText.SetTextAppearance(m_context, StyleManager.TextUnChecked_Style);
          imgChk.SetImageResource(Resource.Drawable.ic_off);
        }

        txtText.Text = comp.Title;

        // Center is only ever set and never reset, which is enough because m_centerMenuItem is
        // fixed for each adapter.
        if (m_centerMenuItem)
          txtText.Gravity = GravityFlags.Center;

        atts.Recycle();
        return view;
      }
    }
	  /// <summary>
	  /// Maps a row position to its checked flag; positions never Put read as false. It is
	  /// recreated for each dialog.
	  /// </summary>
	  private static SparseBooleanArray m_CheckIdState;
		/// <summary>
		/// Holds the latest adapter so that ListItemClick can reach its context.
		/// </summary>
		private static OptionListAdapter m_adapter;

    /// <summary>
    /// Looks up the button text as strList[iButtonText] (default index 5) and passes an empty
    /// second text, so the single-button layout is used.
    /// </summary>
    private static void DoDialogOptionMenuList(Context context, string title, List<QuickAction> items, int flags,
      bool centerMenuItem, bool showIcon, int menuItemHeight, DialogOptionMenuListItemClick proc, int iButtonText = 5)
    {
      MIRITIA.Components.Components.SetStrings();
      DoDialogOptionMenuList(context, title, items, flags, centerMenuItem, showIcon, menuItemHeight, proc, MIRITIA.Components.Components.strList[iButtonText], "");
    }
    /// <summary>
    /// SetStrings must run before strList is read by the caller above or by any later lookup.
    /// </summary>
    private static void DoDialogOptionMenuList(Context context, string title, List<QuickAction> items, int flags,
      bool centerMenuItem, bool showIcon, int menuItemHeight, DialogOptionMenuListItemClick proc, string sTxtButton1, string sTxtButton2)
    {
      MIRITIA.Components.Components.SetStrings();
			m_CheckIdState = new SparseBooleanArray();

			AlertDialog.Builder msgBuilder = new AlertDialog.Builder(context);
			msgBuilder.SetCancelable(false);
			msgBuilder.SetTitle(title);

			// A row starts checked when every bit of its Tag is present in flags. With flags 5
			// (binary 101), Tag 4 is checked, Tag 2 is not, and Tag 0 is always checked. Tags must
			// be boxed ints for these casts.
			for (int i = 0; i < items.Count; i++)
			{
        if(((int)items[i].Tag & flags) == (int)items[i].Tag)
				  m_CheckIdState.Put(i, true);
			}
      View dialogView = LayoutInflater.From(context).Inflate(Resource.Layout.OptionMenu, null);
      msgBuilder.SetView(dialogView);

      msgBuilder.SetCancelable(false);

      ListView listView = dialogView.FindViewById<ListView>(Resource.Id.lwOptions);
      m_adapter = new OptionListAdapter(context, listView, centerMenuItem, showIcon, items, menuItemHeight);
	    listView.Adapter = m_adapter;
			// The static handler reads m_CheckIdState and m_adapter, which this call has just
			// replaced.
			listView.ItemClick += ListItemClick;

      // Two buttons are added only when both texts are non-empty, and the negative one just
      // closes. In either layout the positive button ORs the Tags of the checked rows: with Tags
      // 1, 2 and 4 and rows 0 and 2 checked, proc receives 5.
      if (sTxtButton1.Length > 0 && sTxtButton2.Length > 0)
      {
        msgBuilder.SetPositiveButton(sTxtButton1, (s, o) =>
        {
          Int32 iResult = 0;
          for (Int32 i = 0; i < items.Count; i++)
          {
            if (m_CheckIdState.Get(i))
              iResult |= (Int32)items[i].Tag;
          }

          if (proc != null)
            proc(iResult);
        });

        msgBuilder.SetNegativeButton(sTxtButton2, (s, o) =>
        {
        });
      }
      else
      {
        msgBuilder.SetPositiveButton(sTxtButton1, (s, o) =>
        {
          Int32 iResult = 0;
          for (Int32 i = 0; i < items.Count; i++)
          {
            if (m_CheckIdState.Get(i))
              iResult |= (Int32)items[i].Tag;
          }
          if (proc != null)
            proc(iResult);
        });
      }
      
      if (context is Android.App.Activity)
      {
        (context as Android.App.Activity).RunOnUiThread(() =>
        {
          AlertDialog listDialog = msgBuilder.Create();
          listDialog.Show();
          int idDivider = listDialog.Context.Resources.GetIdentifier("alertTitle", "id", "android");
          Messages.SetDivider(listDialog);
          Messages.SetDialogButtonStyle(listDialog);
        });
      }
    }
		/// <summary>
		/// Flips the stored state of the tapped row and restyles that row's view directly, matching
		/// GetView, instead of asking the adapter to redraw.
		/// </summary>
		private static void ListItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			bool state = m_CheckIdState.Get(e.Position);
			SetCheckedItem(e.Position, !state);
			if (e.View != null)
			{
				TextView txtText = e.View.FindViewById<TextView>(Resource.Id.menu_text);
				ImageView imgChk = e.View.FindViewById<ImageView>(Resource.Id.imgCheck);
				if (!state)
				{
					txtText.SetTextAppearance(m_adapter.m_context, StyleManager.TextChecked_Style);
					if (StyleManager.Application_Style == ApplicationStyle.asConstruction)
						imgChk.SetImageResource(Resource.Drawable.ic_on_b);
					else if (StyleManager.Application_Style == ApplicationStyle.asLITE)
						imgChk.SetImageResource(Resource.Drawable.ic_on_l);
					else
						imgChk.SetImageResource(Resource.Drawable.ic_on);
				}
				else
				{
					txtText.SetTextAppearance(m_adapter.m_context, StyleManager.TextUnChecked_Style);
					imgChk.SetImageResource(Resource.Drawable.ic_off);
				}
			}
		}
		private static void SetCheckedItem(int position, bool value)
		{
			m_CheckIdState.Put(position, value);
		}
    /// <summary>
    /// Uses a default row height of 48.
    /// </summary>
    public static void DialogOptionMenuList(Context context, string title, List<QuickAction> items, int flags,
      bool centerMenuItem, bool showIcon, DialogOptionMenuListItemClick proc, int iTextButton = 5)
    {
      DoDialogOptionMenuList(context, title, items, flags, centerMenuItem, showIcon, 48, proc, iTextButton);
    }
    public static void DialogOptionMenuList(Context context, string title, List<QuickAction> items, int flags,
      bool centerMenuItem, bool showIcon, int menuItemHeight, DialogOptionMenuListItemClick proc, int iTextButton = 5)
    {
      DoDialogOptionMenuList(context, title, items, flags, centerMenuItem, showIcon, menuItemHeight, proc, iTextButton);
    }
    public static void DialogOptionMenuList(Context context, string title, List<QuickAction> items, int flags, 
      bool centerMenuItem, bool showIcon, int menuItemHeight, DialogOptionMenuListItemClick proc, string sTxtButton1, string sTxtButton2)
    {
      DoDialogOptionMenuList(context, title, items, flags, centerMenuItem, showIcon, menuItemHeight, proc, sTxtButton1, sTxtButton2);
    }
	}
}
