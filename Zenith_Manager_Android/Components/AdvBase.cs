/*
 * Base activity that finds its toolbar, drawer, navigation view and bottom bars in the layout the
 * first time each is used, and configures them. Subclasses must call SetContentView before
 * touching any of these properties, and SetActivity must run before MenuButtonType is set, because
 * the setter works on SupportActionBar. Clicks on the action button bar are turned into
 * ActionMenuItem callbacks by position, and the SetActionButton methods find a button's position
 * by searching ActionMenus for an ItemId. On each resume the activity records itself in
 * CurrentActivity and rescales display density for a set of controller models. LockOrientation
 * pins the screen to whatever orientation it is currently showing.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Support.Design.Widget;


using MIRITIA;
using MIRITIA.Components.UI;

namespace Zenith_Manager_Android.Components
{
  /// <summary>
  /// ToolBar.IOnBarListener lets this activity receive item clicks from the action button bar,
  /// which registers it when first looked up.
  /// </summary>
  public abstract class AdvBase : AppCompatActivity, ToolBar.IOnBarListener
  {
    private Android.Support.V7.Widget.Toolbar m_ActionToolBar;
    private Android.Support.V4.Widget.DrawerLayout m_ActionMenu;
    private BottomBar m_ActionButtonBar;
    private BottomBar m_BottomBar;
    private TextView m_ActivityTitle;
    /// <summary>
    /// Protected so subclasses can set it directly; the NavigationView property only searches the
    /// layout while this is still null.
    /// </summary>
    protected Android.Support.Design.Widget.NavigationView m_NavigationView;
    /// <summary>
    /// Neither flag is read or written in this class; they start true for subclasses to use.
    /// </summary>
    protected bool m_bFirstLoadHeader = true;
    protected bool m_bFirstInitializeActionBar = true;
    protected ActivityMenuButtonType m_ActivityMenuButtonType;
    /// <summary>
    /// Order must match the button order on ActionButtonBar, because OnBarItemClicked and the
    /// SetActionButton methods use a list index as the button position.
    /// </summary>
    public List<ActionMenuItem> ActionMenus;
    public List<ActionMenuItem> NavigationMenus;
    /// <summary>
    /// Holds the activity that is currently in the foreground, between OnResume and OnPause. It is
    /// null while no AdvBase activity is resumed.
    /// </summary>
    public static Activity CurrentActivity;

    public AdvBase()
    {
      ActionMenus = new List<ActionMenuItem>();
      NavigationMenus = new List<ActionMenuItem>();
    }

    public Android.Support.V7.Widget.Toolbar ActionToolBar
    {
      get
      {
        // Looked up only once, so a null result here means the layout has no actiontoolbar, and
        // the SetPadding call that follows would throw.
        if (m_ActionToolBar == null)
        {
          m_ActionToolBar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.actiontoolbar);
          // Padding and content insets are zeroed so that custom toolbar content can reach both
          // edges.
          m_ActionToolBar.SetPadding(0, 0, 0, 0);
          m_ActionToolBar.SetContentInsetsAbsolute(0, 0);
        }
        return m_ActionToolBar;
      }
    }

    public Android.Support.V4.Widget.DrawerLayout ActionMenu
    {
      get
      {
        if (m_ActionMenu == null)
        {
          m_ActionMenu = FindViewById<Android.Support.V4.Widget.DrawerLayout>(Resource.Id.drawer);
        }
        return m_ActionMenu;
      }
    }

    public NavigationView NavigationView
    {
      get
      {
        if (m_NavigationView == null)
        {
          m_NavigationView = FindViewById<NavigationView>(Resource.Id.NavigationView);
        }
        return m_NavigationView;
      }
    }

    public BottomBar ActionButtonBar
    {
      get
      {
        if (m_ActionButtonBar == null)
        {
          m_ActionButtonBar = FindViewById<BottomBar>(MIRITIAComponents.Resource.Id.appbar);
          // The listener is registered only when the bar exists, so layouts without an appbar
          // still work, and the getter then returns null.
          if (m_ActionButtonBar != null)
          {
            m_ActionButtonBar.RegisterBarListener(this);
          }
        }
        return m_ActionButtonBar;
      }
    }

    public MIRITIA.Components.UI.BottomBar BottomBar
    {
      get
      {
        if (m_BottomBar == null)
        {
          m_BottomBar = FindViewById<BottomBar>(MIRITIAComponents.Resource.Id.bottombar);
        }
        return m_BottomBar;
      }
    }

    public string Title
    {
      get
      {
        // The getter never searches the layout, so it returns "" until the setter has found
        // txt_pageTitle.
        if (m_ActivityTitle != null)
          return m_ActivityTitle.Text;
        else
          return "";
      }
      set
      {
        // The title view is looked up on the first set. If the layout has no txt_pageTitle, the
        // value is dropped and later sets search again.
        if (m_ActivityTitle == null)
          m_ActivityTitle = FindViewById<TextView>(Resource.Id.txt_pageTitle);

        if (m_ActivityTitle != null)
        {
          m_ActivityTitle.Text = value;
        }
      }
    }

    public bool MenuEnabled
    {
      get
      {
        return this.ActionMenu.Enabled;
      }
      set
      {
        this.ActionMenu.Enabled = value;
        // Unlocked lets the user swipe the drawer open. LockedClosed keeps it shut even against
        // gestures, in addition to Enabled being cleared.
        if (value == true) this.ActionMenu.SetDrawerLockMode(Android.Support.V4.Widget.DrawerLayout.LockModeUnlocked);
        else this.ActionMenu.SetDrawerLockMode(Android.Support.V4.Widget.DrawerLayout.LockModeLockedClosed);
      }
    }

    public ActivityMenuButtonType MenuButtonType
    {
      get
      {
        return m_ActivityMenuButtonType;
      }
      set
      {
        m_ActivityMenuButtonType = value;
        // Only the Menu and Back values change the action bar; any other value is stored without
        // touching it.
        if (m_ActivityMenuButtonType == ActivityMenuButtonType.Menu)
        {
          this.SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.hamburger);
          this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }
        else if (m_ActivityMenuButtonType == ActivityMenuButtonType.Back)
        {
          this.SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.icon_back);
          this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
          this.SupportActionBar.SetDisplayShowHomeEnabled(true);
          // Back locks the drawer closed, but choosing Menu afterwards does not unlock it;
          // MenuEnabled must be set for that.
          this.ActionMenu.SetDrawerLockMode(Android.Support.V4.Widget.DrawerLayout.LockModeLockedClosed);
        }
      }
    }

    protected override void OnResume()
    {
      base.OnResume();
      // Density is reapplied on every resume, not only on create.
      AdjustDeviceDensity(this);
      CurrentActivity = this;
    }

    protected override void OnPause()
    {
      // Cleared before base.OnPause. When one activity replaces another, the new one's OnResume
      // sets it again.
      CurrentActivity = null;
      base.OnPause();
    }

    public override void OnLowMemory()
    {
      GC.Collect();
    }

    public static void AdjustDeviceDensity(Android.Content.Context context)
    {
      // Each branch writes the chosen density into both the passed context's resources and the
      // application context's resources, so views inflated through either one use the same values.
      // Models not listed here keep the system density.
      if ((MIRITIA.CoreAndroid.Device.ControllerModel == MIRITIA.CoreAndroid.ControllerModel.RockS80) ||
        (MIRITIA.CoreAndroid.Device.ControllerModel == MIRITIA.CoreAndroid.ControllerModel.Huxin8))
      {
        Android.Content.Res.Configuration conf1 = context.Resources.Configuration;
        conf1.DensityDpi = 213;
        context.Resources.UpdateConfiguration(conf1, context.Resources.DisplayMetrics);

        conf1 = Android.App.Application.Context.Resources.Configuration;
        conf1.DensityDpi = 213;
        Android.App.Application.Context.Resources.UpdateConfiguration(conf1, Android.App.Application.Context.Resources.DisplayMetrics);
      }
      else if ((MIRITIA.CoreAndroid.Device.ControllerModel == MIRITIA.CoreAndroid.ControllerModel.Wet360C) ||
               (MIRITIA.CoreAndroid.Device.ControllerModel == MIRITIA.CoreAndroid.ControllerModel.Supavo) ||
               (MIRITIA.CoreAndroid.Device.ControllerModel == MIRITIA.CoreAndroid.ControllerModel.PowerSoak115C))
      {
        Android.Content.Res.Configuration conf1 = context.Resources.Configuration;
        conf1.DensityDpi = 160;
        context.Resources.UpdateConfiguration(conf1, context.Resources.DisplayMetrics);
        // For these models the DisplayMetrics density and scaled density are overwritten directly
        // after UpdateConfiguration, so they no longer follow from the 160 DensityDpi.
        context.Resources.DisplayMetrics.Density = 1.25f;
        context.Resources.DisplayMetrics.ScaledDensity = 1.25f;

        conf1 = Android.App.Application.Context.Resources.Configuration;
        conf1.DensityDpi = 160;
        Android.App.Application.Context.Resources.UpdateConfiguration(conf1, Android.App.Application.Context.Resources.DisplayMetrics);
        Android.App.Application.Context.Resources.DisplayMetrics.Density = 1.25f;
        Android.App.Application.Context.Resources.DisplayMetrics.ScaledDensity = 1.25f;

      }
      else if ((MIRITIA.CoreAndroid.Device.ControllerModel == MIRITIA.CoreAndroid.ControllerModel.F5DLT))
      {
        // Within F5DLT, only a NEWLAND MT65LK gets 240. The match ignores case, and this branch
        // returns before the model-wide 213 settings below run.
        if (Build.Manufacturer.ToUpper() == "NEWLAND")
        {
          if (Build.Model.ToUpper() == "MT65LK")
          {
            Android.Content.Res.Configuration conf = context.Resources.Configuration;
            conf.DensityDpi = 240;
            context.Resources.UpdateConfiguration(conf, context.Resources.DisplayMetrics);

            conf = Android.App.Application.Context.Resources.Configuration;
            conf.DensityDpi = 240;
            // In this branch the normal screen layout size is applied only to the application
            // context, not to the passed context.
            conf.ScreenLayout = Android.Content.Res.ScreenLayout.SizeNormal;
            Android.App.Application.Context.Resources.UpdateConfiguration(conf, Android.App.Application.Context.Resources.DisplayMetrics);
            return;
          }
        }

        Android.Content.Res.Configuration conf2 = context.Resources.Configuration;
        conf2.DensityDpi = 213;
        conf2.ScreenLayout = Android.Content.Res.ScreenLayout.SizeNormal;
        context.Resources.UpdateConfiguration(conf2, context.Resources.DisplayMetrics);

        conf2 = Android.App.Application.Context.Resources.Configuration;
        conf2.DensityDpi = 213;
        conf2.ScreenLayout = Android.Content.Res.ScreenLayout.SizeNormal;
        Android.App.Application.Context.Resources.UpdateConfiguration(conf2, Android.App.Application.Context.Resources.DisplayMetrics);
      }
      else if ((MIRITIA.CoreAndroid.Device.ControllerModel == MIRITIA.CoreAndroid.ControllerModel.Cenon))
      {
        Android.Content.Res.Configuration conf1 = context.Resources.Configuration;
        conf1.DensityDpi = 160;
        context.Resources.UpdateConfiguration(conf1, context.Resources.DisplayMetrics);
        context.Resources.DisplayMetrics.Density = 1.2f;
        context.Resources.DisplayMetrics.ScaledDensity = 1.25f;

        conf1 = Android.App.Application.Context.Resources.Configuration;
        conf1.DensityDpi = 160;
        Android.App.Application.Context.Resources.UpdateConfiguration(conf1, Android.App.Application.Context.Resources.DisplayMetrics);
        Android.App.Application.Context.Resources.DisplayMetrics.Density = 1.2f;
        Android.App.Application.Context.Resources.DisplayMetrics.ScaledDensity = 1.25f;
      }
    }

    /// <summary>
    /// Binds the toolbar as the support action bar before MenuButtonType is set, since that setter
    /// needs SupportActionBar. The default shows the hamburger indicator.
    /// </summary>
    protected virtual void SetActivity()
    {
      SetSupportActionBar(ActionToolBar);
      MenuButtonType = ActivityMenuButtonType.Menu;
    }

    //******************************
    // Action Buttons Menu
    //******************************
    public virtual void OnBarItemClicked(ToolBar sender, int position)
    {
      // Compares against the field, so events arrive only after ActionButtonBar has been read
      // once, which is when the listener is registered.
      if (sender == m_ActionButtonBar)
      {
        // The position is used directly as an index into ActionMenus, so a bar with more buttons
        // than list items would fail here.
        OnActionButtonClick(ActionMenus[position]);
      }
    }

    protected virtual void OnActionButtonClick(ActionMenuItem item)
    {

    }

    /// <summary>
    /// Finds the first ActionMenus entry with the given ItemId and uses its index as the button
    /// position; an unknown ID does nothing.
    /// </summary>
    public void SetActionButtonIcon(int itemID, int icon)
    {
      for (int index = 0; index < ActionMenus.Count; index++)
      {
        if (ActionMenus[index].ItemId == itemID)
        {
          ActionButtonBar.SetButtonBackgroundResource(index, icon);
          break;
        }
      }
    }

    public void SetActionButtonVisibility(int itemID, bool bVisible)
    {
      for (int index = 0; index < ActionMenus.Count; index++)
      {
        if (ActionMenus[index].ItemId == itemID)
        {
          if (bVisible == true) {
            ActionButtonBar.SetButtonVisibility(index, ViewStates.Visible);
          }
          else { 
            // Gone rather than Invisible, so the button also stops taking space in the bar.
            ActionButtonBar.SetButtonVisibility(index, ViewStates.Gone);
          }
          break;
        }
      }
    }

    public void SetActionButtonText(int itemID, string sText)
    {
      for (int index = 0; index < ActionMenus.Count; index++)
      {
        if (ActionMenus[index].ItemId == itemID)
        {
          ActionButtonBar.SetButtonText(index, sText);
          break;
        }
      }
    }

    //******************************
    // ScreenRotation
    //******************************
    public void LockOrientation()
    {
      // Reads the current rotation and window size, then requests the matching fixed orientation.
      // For example, Rotation90 with width greater than height requests Landscape, while
      // Rotation90 with height greater than or equal to width requests ReversePortrait.
      var display = this.WindowManager.DefaultDisplay;
      Android.Views.SurfaceOrientation rotation = display.Rotation;
      Android.Util.DisplayMetrics realDisplayMetrics = new Android.Util.DisplayMetrics();
      display.GetMetrics(realDisplayMetrics);
      Android.Graphics.Point realSize = new Android.Graphics.Point();
      realSize.X = realDisplayMetrics.WidthPixels;
      realSize.Y = realDisplayMetrics.HeightPixels;

      if (rotation == Android.Views.SurfaceOrientation.Rotation0 || rotation == Android.Views.SurfaceOrientation.Rotation180)
      {
        // Equal width and height fall into the portrait branch.
        if (realSize.X > realSize.Y)
        {
          //we are not in portrait orientation
          if (rotation == Android.Views.SurfaceOrientation.Rotation0)
          {
            //our current rotation is 0, therefore the normal
            this.RequestedOrientation = Android.Content.PM.ScreenOrientation.Landscape;
          }
          else
          {
            //our current rotation is 180 therefore reverse landscape
            this.RequestedOrientation = Android.Content.PM.ScreenOrientation.ReverseLandscape;
          }
        }
        else
        {
          //we are in potrait orientation
          if (rotation == Android.Views.SurfaceOrientation.Rotation0)
          {
            //current rotation is 0, therefore normal orientation
            this.RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
          }
          else
          {
            //current rotation is 180, therefore reverse potrait
            this.RequestedOrientation = Android.Content.PM.ScreenOrientation.ReversePortrait;
          }
        }
      }
      else
      {
        // For 90 and 270 the mapping is reversed against the 0 and 180 case, because a device
        // whose natural orientation is landscape reports portrait at those rotations.
        if (realSize.X > realSize.Y)
        {
          //we are not in portrait orientation
          if (rotation == Android.Views.SurfaceOrientation.Rotation90)
          {
            //our current rotation is 90, therefore the normal
            this.RequestedOrientation = Android.Content.PM.ScreenOrientation.Landscape;
          }
          else
          {
            //our current rotation is 270 therefore reverse landscape
            this.RequestedOrientation = Android.Content.PM.ScreenOrientation.ReverseLandscape;
          }
        }
        else
        {
          //we are in potrait orientation
          if (rotation == Android.Views.SurfaceOrientation.Rotation90)
          {
            //current rotation is 90, therefore reverse potrait
            this.RequestedOrientation = Android.Content.PM.ScreenOrientation.ReversePortrait;
          }
          else
          {
            //current rotation is 270, therefore normal orientation
            this.RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
          }
        }
      }
    }
  }
}
