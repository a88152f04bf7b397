using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using MIRITIA.Components.UI;

namespace Zenith_Manager_Android.Components
{
    public delegate void EventHandler_NavigationMenuItemClick(IMenuItem item);

    public delegate void EventHandler_SetResultData(ref Intent intent);

    public delegate void EventHandler_BackPressed();

    public enum ActionMenuItemType
    {
        Button,
        Label,
        Menu,
        SubMenu
    }

    public enum ActivityMenuButtonType
    {
        Menu,
        Back
    }

    /// <summary>
    /// One entry of the action button bar or of the drawer menu. A SubMenu entry holds its children
    /// in SubMenu; an Icon of -1 means no icon.
    /// </summary>
    public class ActionMenuItem
    {
        public int Icon;
        public string Text;
        public int ItemId;
        public ActionMenuItemType Type;
        public int ShowAsAction;
        public int Weight;
        public int GroupID;
        public List<ActionMenuItem> SubMenu = new List<ActionMenuItem>();

        public ActionMenuItem(int icon, string text, int id, ActionMenuItemType type, int showAsAction, int weight)
        {
            Icon = icon;
            Text = text;
            ItemId = id;
            Type = type;
            ShowAsAction = showAsAction;
            Weight = weight;
            GroupID = 0;
        }
    }

    /// <summary>
    /// Posted to a pager to change its page once it has been laid out.
    /// </summary>
    public class SetCurrentPageDelayed : Java.Lang.Object, Java.Lang.IRunnable
    {
        private AdvanceViewPager m_Pager;
        private int m_Page;

        public SetCurrentPageDelayed(AdvanceViewPager pager, int page)
        {
            m_Pager = pager;
            m_Page = page;
        }

        public void Run()
        {
            m_Pager.SetCurrentItem(m_Page, true);
        }
    }
}
