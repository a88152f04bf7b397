/*
 * Base activity that connects the action bar, an optional custom button bar and a navigation
 * drawer to menu descriptions held in AdvBase. The home button either opens the drawer or ends the
 * activity with a Canceled result, and OnSetResultData subscribers can supply the result intent
 * first. OnCreateOptionsMenu builds one of two things from ActionMenus: the custom
 * ActionButtonBar, only once, or standard menu items. CreateNavigationMenu builds the drawer from
 * NavigationMenus, and drawer clicks flow through OnMenuItemClick to OnNavigationMenuItemClick.
 * The static ChangeTabPage moves a pager either at once or after a delay.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Content;
using Android.Runtime;
using Android.Graphics;
using Android.Support.V4.View;
using MIRITIA.CoreAndroid;
using MIRITIA.Components.UI;

namespace Zenith_Manager_Android.Components
{
    public abstract class AdvBaseActivity : AdvBase, Android.Views.IMenuItemOnMenuItemClickListener
    {
        public event EventHandler_NavigationMenuItemClick OnNavigationMenuItemClick;

        public event EventHandler_SetResultData OnSetResultData;

        public event EventHandler_BackPressed OnNavigationBackPressed;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // KeepScreenOn stops the display from timing out while this activity's window is
            // visible.
            Window.AddFlags(WindowManagerFlags.KeepScreenOn);

            AdvBase.AdjustDeviceDensity(this);
        }

        public override void SetContentView(int layoutResID)
        {
            base.SetContentView(layoutResID);

            SetActivity();
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int nID = item.ItemId;

            // The home/up button is consumed here (returns true) in every button mode, including
            // when the drawer is null or disabled, so base handling never sees it.
            if (nID == Android.Resource.Id.Home)
            {
                if (m_ActivityMenuButtonType == ActivityMenuButtonType.Menu)
                {
                    if (ActionMenu != null)
                    {
                        if (ActionMenu.Enabled)
                        {
                            ActionMenu.OpenDrawer(GravityCompat.Start);
                        }
                    }
                }
                else if (m_ActivityMenuButtonType == ActivityMenuButtonType.Back)
                {
                    // With a subscriber, the handler may fill intent by ref. The result is
                    // Canceled either way, and Finish closes the activity without running
                    // OnBackPressed. Without subscribers, normal back handling runs instead.
                    if (OnSetResultData != null)
                    {
                        Intent intent = null;

                        if (OnSetResultData != null)
                        {
                            OnSetResultData(ref intent);
                        }

                        if (intent != null)
                        {
                            SetResult(Result.Canceled, intent);
                        }
                        else
                        {
                            SetResult(Result.Canceled);
                        }

                        Finish();
                    }
                    else
                    {
                        OnBackPressed();
                    }
                }

                return true;
            }

            return base.OnOptionsItemSelected(item);
        }        

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // When a custom ActionButtonBar exists, the options menu stays empty and the entries
            // are drawn into the bar instead. Returning true in both cases lets the menu be
            // displayed.
            if (ActionButtonBar != null)
            {
                InitializeActionBar();
            }
            else
            {
                foreach (ActionMenuItem item in ActionMenus)
                {
                    ActionMenuItem menuItem = item;

                    IMenuItem menuTemp = menu.Add(0, menuItem.ItemId, 0, menuItem.Text);

                    // Button shows the icon if there is room, Label also shows its text, and Menu
                    // always goes to the overflow. Any other type keeps the menu's default
                    // placement.
                    if (menuItem.Type == ActionMenuItemType.Button)
                    {
                        menuTemp.SetShowAsAction(ShowAsAction.IfRoom);
                    }
                    else if (menuItem.Type == ActionMenuItemType.Label)
                    {
                        menuTemp.SetShowAsAction((ShowAsAction.IfRoom | ShowAsAction.WithText));
                    }
                    else if (menuItem.Type == ActionMenuItemType.Menu)
                    {
                        menuTemp.SetShowAsAction(ShowAsAction.Never);
                    }

                    // An Icon of -1 marks an entry with no icon.
                    if (menuItem.Icon != -1)
                    {
                        IMenuItem menuItemTemp = menuTemp.SetIcon(menuItem.Icon);
                    }
                }
            }

            return true;
        }

        private void InitializeActionBar()
        {
            // OnCreateOptionsMenu can run again whenever the menu is invalidated. The flag makes
            // the bar build once so buttons are not added twice, and Clear drops whatever the bar
            // held before.
            if (m_bFirstInitializeActionBar)
            {
                m_bFirstInitializeActionBar = false;

                ActionButtonBar.Clear();

                for (int i = 0; i < ActionMenus.Count; i++)
                {
                    ActionMenuItem item = ActionMenus[i];

                    ActionButtonBar.AddButtonWithImage(item.Icon, item.Text, ViewStates.Visible, item.Weight);

                    // Separators go only between buttons. With three entries there are buttons 0,
                    // 1 and 2, with separators after 0 and 1, giving two in all, each white at
                    // alpha 170 of 255.
                    if (i < (ActionMenus.Count - 1))
                    {
                        ActionButtonBar.AddSeparator(1, Color.Argb(170, 255, 255, 255));
                    }
                }
            }
        }

        public void ActionButtonBarCreateManually()
        {
            // Resetting the flag forces a rebuild even after OnCreateOptionsMenu has already built
            // the bar.
            m_bFirstInitializeActionBar = true;

            InitializeActionBar();
        }

        public void SetActionItemText(int id, string text)
        {
            // A missing id gives null, which the check handles. A view of another type carrying
            // that id makes the cast throw InvalidCastException.
            Android.Support.V7.View.Menu.ActionMenuItemView vwActionMenuItem = (Android.Support.V7.View.Menu.ActionMenuItemView)FindViewById(id);

            if (vwActionMenuItem != null)
            {
                vwActionMenuItem.Text = text;
            }
        }

        public void CreateNavigationMenu()
        {
            // Clearing first lets this run again after NavigationMenus changes without duplicating
            // entries.
            NavigationView.Menu.Clear();

            IMenu menu = NavigationView.Menu;

            foreach (ActionMenuItem item in NavigationMenus)
            {
                if (item.Type == ActionMenuItemType.SubMenu)
                {
                    // A SubMenu entry adds a header holding its children. Each child gets this
                    // activity as its click listener, but the header itself does not.
                    ISubMenu subMenu = menu.AddSubMenu(item.GroupID, item.ItemId, 1, item.Text);

                    foreach (ActionMenuItem subMenuTemp in item.SubMenu)
                    {
                        IMenuItem subTemp = subMenu.Add(subMenuTemp.GroupID, subMenuTemp.ItemId, 1, subMenuTemp.Text);

                        if (subMenuTemp.Icon != -1)
                        {
                            subTemp.SetIcon(subMenuTemp.Icon);
                        }

                        subTemp.SetOnMenuItemClickListener(this);                    
                    }

                    if (item.Icon != -1)
                    {
                        subMenu.SetIcon(item.Icon);
                    }
                }
                else
                {
                    IMenuItem menuTemp = menu.Add(item.GroupID, item.ItemId, 1, item.Text);

                    if (item.Icon != -1)
                    {
                        menuTemp.SetIcon(item.Icon);
                    }

                    // Only Menu and Button entries get a listener. Other types, such as Label,
                    // appear in the drawer, but their clicks never reach OnMenuItemClick.
                    if (item.Type == ActionMenuItemType.Menu || item.Type == ActionMenuItemType.Button)
                    {
                        menuTemp.SetOnMenuItemClickListener(this);
                    }
                }
            }
        }

        public void SetNavigationViewItemText(int itemID, string text)
        {
            // An id not found in the drawer menu leaves menuItem null, and this setter and the two
            // below it then do nothing.
            IMenuItem menuItem = NavigationView.Menu.FindItem(itemID);

            if (menuItem != null)
            {
                menuItem.SetTitle(text);
            }
        }

        public void SetNavigationViewItemIcon(int itemID, int resourceID)
        {
            IMenuItem menuItem = NavigationView.Menu.FindItem(itemID);

            if (menuItem != null)
            {
                menuItem.SetIcon(resourceID);
            }
        }

        public void SetNavigationViewItemVisible(int itemID, bool visible)
        {
            IMenuItem menuItem = NavigationView.Menu.FindItem(itemID);

            if (menuItem != null)
            {
                menuItem.SetVisible(visible);
            }
        }

        public void SetNavigationHeader(int icon, string title, string text1, string text2)
        {
            if (NavigationView != null)
            {
                // Only the first call fills the header, and later calls change nothing.
                // SetNavigationViewTitle can still update the title afterwards.
                if (m_bFirstLoadHeader)
                {
                    m_bFirstLoadHeader = false;

                    SetNavigationViewTitle(title);

                    // Only header view 0 is searched, and each child view that is not found is
                    // skipped.
                    ImageView vwImage = NavigationView.GetHeaderView(0).FindViewById<ImageView>(Resource.Id.navHeaderIcon);

                    if (vwImage != null)
                    {
                        vwImage.SetImageResource(icon);
                    }

                    TextView vwText = NavigationView.GetHeaderView(0).FindViewById<TextView>(Resource.Id.navHeaderText1);

                    if (vwText != null)
                    {
                        vwText.Text = text1;
                    }

                    vwText = NavigationView.GetHeaderView(0).FindViewById<TextView>(Resource.Id.navHeaderText2);

                    if (vwText != null)
                    {
                        vwText.Text = text2;
                    }
                }
            }
        }

        public void SetNavigationViewTitle(string text)
        {
            if (NavigationView != null)
            {
                TextView vwTitle = NavigationView.GetHeaderView(0).FindViewById<TextView>(Resource.Id.navTitleText);

                if (vwTitle != null)
                {
                    vwTitle.Text = text;
                }
            }
        }

        public bool OnMenuItemClick(Android.Views.IMenuItem item)
        {
            // The drawer closes before subscribers run. Returning true marks the click as handled.
            ActionMenu.CloseDrawer(GravityCompat.Start);

            if (OnNavigationMenuItemClick != null)
            {
                OnNavigationMenuItemClick(item);
            }

            return true;
        }

        public static void ChangeTabPage(AdvanceViewPager pager, int page, bool animated = true)
        {
            if (pager != null)
            {
                // A negative page is ignored, and no upper bound is checked here.
                if (page >= 0)
                {
                    if (animated)
                    {
                        // The animated path posts a SetCurrentPageDelayed runnable that the pager
                        // runs after 500 ms. The other branch switches immediately, and false
                        // turns off the smooth scroll.
                        pager.PostDelayed(new SetCurrentPageDelayed(pager, page), 500);
                    }
                    else
                    {
                        pager.SetCurrentItem(page, false);
                    }
                }
            }
        }
    }
}
