/*
 * Declares the shared enums, flag sets, small structs, listener interfaces and delegate signatures
 * that the MIRITIA UI components use for weather, bars, buttons, gestures, repainting, stakeout
 * display and background dialog tasks. Nothing here holds state or runs logic; these types only
 * fix the values and callback shapes that other code exchanges. Many enums give several names to
 * one value, so code that compares or switches on them treats the aliases as the same member.
 */
using System;
using System.Collections.Generic;
using MIRITIA.Components.UI;
using MIRITIA.Components;


namespace MIRITIA.Components
{
    public delegate string[] OnLanguageStringsEventHandler();

    /// <summary>
    /// Anvailable comes first and so has value 0, which makes it the value of an uninitialised
    /// WeatherType field; Unknown is an alias with that same value.
    /// </summary>
    public enum WeatherType {
        Anvailable,
        Sun,
        FewClouds,
        Cloudy,
        Overcast,
        Rain,
        Thunderstorm,
        Snow,
        Fog,
        Unknown = Anvailable
    };
}

namespace MIRITIA.Components.UI
{
    public enum ActionBarButton
    {
        None,
        Logo,
        Back,
        Option,
        OK,
        Next,
        Maps,
        List,
        Gallery,
        Calendar
    };

    public enum ActionBarLayout
    {
        layout_Default,
        layout_BackOK,
        layout_New,
        layout_DefaultWithSubtitle
    };

    /// <summary>
    /// With Flags the five real options sit in separate bits, so Time | Weather gives 0x5 and each
    /// option can be tested on its own.
    /// </summary>
    [Flags]
    public enum AppBarOptions
    {
        /// <summary>
        /// None is 0, and every name declared after VoiceCommand also equals it, so OR-ing any of
        /// those names into a value leaves the value unchanged, and Enum.HasFlag on one of them
        /// returns true for every AppBarOptions value.
        /// </summary>
        None = 0,
        Time = 0x00000001,
        DeviceBattery = 0x00000002,
        Weather = 0x00000004,
        BluetoothRSSI = 0x00000008,
        VoiceCommand = 0x00000010,
        // Bar layout choices the screens name; none is a notify feature of BaseActivity.
        AppBar = None, BottomBar = None, ShowBottomBar = None, Show = None, Title = None, OnlyText = None,
        BackButton = None, ActionBackBtn = None, SaveButton = None, NeedMenu = None, HomeAsRootParent = None,
        InViewScroll = None, aoMenu = None, aoLogo = None, menuBackHelp = None
    };

    public enum ApplicationStyle
    {
        asSurvey,
        asConstruction,
        asLITE,
        asCLASSIC, asDARK, asDESKTOP, asGIS, asLGS, asPARADO,
        /// <summary>
        /// Default aliases asSurvey, which is 0, so it is also what default(ApplicationStyle)
        /// yields.
        /// </summary>
        Default = asSurvey
    };

    public delegate void BatteryDeviceInfoProc();

    public enum BottomBarButton
    {
        None,
        Back,
        Option,
        OK,
        Cancel,
        Space,
        Add,
        Undo,
        Save,
        Next,
        Refresh,
        Search,
        Delete,
        Share,
        Down,
        Up,
        Select,
        Edit,
        Play,
        Stop,
        Download,
        Photo,
        OK_Circle,
        Add_Circle,
        Tools,
        /// <summary>
        /// Help through bbExtract continue counting after Tools and get distinct values; every name
        /// after bbExtract is an alias of an earlier member.
        /// </summary>
        Help, Info, Files, SECURITY, bbExtract,
        /// <summary>
        /// Aliases share their target's value, so a switch cannot list an alias and its target as
        /// separate cases, and ToString on such a value may return any of its names, for example
        /// OK, Ok or bbOk.
        /// </summary>
        Ok = OK, ACCEPT = OK, Accept = OK, ConfirmTransparent = OK, bbOk = OK,
        BACK = Back, ActionBack = Back, BackArrow = Back, BackTransparent = Back, bbBack = Back, Exit = Back,
        CANCEL = Cancel, Close = Cancel, bbCancel = Cancel,
        DELETE = Delete, ActionDelete = Delete, bbDelete = Delete,
        EDIT = Edit, ActionAdd = Add, ActionSelectAll = Select, bbOptions = Option, Start = Play,
        /// <summary>
        /// Text equals None, so a Text value compares equal to None rather than naming a separate
        /// button.
        /// </summary>
        Separator = Space, Empty = Space, Expanded = Space, Text = None
    }

    public enum ButtonGridType
    {
        Button,
        CheckedButton
    }

    public enum ChartType
    {
        ctLinear,
        ctBar,
        Line = ctLinear
    };

    public enum CircularMenuItemType
    {
        Button,
        Button_Checked
    };

    /// <summary>
    /// As a struct it is copied on assignment; a default instance has bClicked false and X and Y at
    /// 0.
    /// </summary>
    public struct ClickedPoint
    {
        public bool bClicked;
        public int X, Y;
    };

    public enum ComboInputMode
    {
        Both,
        Action,
        Combo,
        /// <summary>
        /// ComboBox equals Combo (2), EditText equals Both (0) and Textual equals Action (1), so
        /// the alias names do not follow the order of the members they map to.
        /// </summary>
        ComboBox = Combo, EditText = Both, Textual = Action
    };

    public delegate void EventHandler_BarItemDoubleClicked(ToolBar sender, int position);

    public delegate void EventHandler_Cancel();

    public delegate void EventHandler_CaptionButtonClick();

    public delegate void EventHandler_ItemClick(int menuid);

    public delegate void EventHandler_OnClick(double dX, double dY);

    public delegate void EventHandler_RadioGroupButtonClick(int itemIndex);

    public delegate void EventHandler_RadioGroupItemClick(object sender, int itemIndex, int prevItemIndex);

    public delegate void EventHandler_SquareButtoItemClick(SquareButtonMenuItem item);

    public delegate void EventViewerDraw(Android.Graphics.Canvas canvas);

    /// <summary>
    /// The underlying type is short, and the implicit values run from None = 0 to SelectionWindow =
    /// 4.
    /// </summary>
    public enum GestureMode : short
    {
        None,
        Pan,
        Zoom,
        ZoomWindow,
        SelectionWindow
    }

    public enum GridCheckStyle
    {
        Single,
        Multi
    };

    public enum IndicatorStyle
    {
        None,
        Triangle,
        Underline
    }

    // key down event
    public delegate bool KeyDown_EventHandler(Android.Views.Keycode keyCode, Android.Views.KeyEvent e); 

    public delegate void LogoClickProc();

    public enum MenuItemType
    {
        Default, //one-line
        TwoLine,
        ThreeLine
    }

    public enum MenuSideEnum
    {
        ARC_LEFT,
        ARC_RIGHT,
        ARC_TOP_LEFT,
        ARC_TOP_RIGHT
    }

    public enum PanelInputCaptionType
    {
        Text,
        Button
    };

    public enum PanelInputLayout
    {
        horizontal,
        vertical,
        /// <summary>
        /// Horizontal differs from horizontal only in case; both are 0.
        /// </summary>
        Horizontal = horizontal
    };

    public delegate void ProgressDialogTaskCancelProc();

    public delegate void ProgressDialogTaskCompleteProc(Android.Content.Context context, bool bResult);

    /// <summary>
    /// The main task returns a bool and receives a callback for reporting integer progress, plus
    /// any number of Java.Lang.String arguments through params.
    /// </summary>
    public delegate bool ProgressDialogTaskMainProc(Android.Content.Context context, ProgressDialogTaskUpdateProgressProc procUpdateProgress, params Java.Lang.String[] @params);

    public delegate void ProgressDialogTaskUpdateProgressProc(int iProgress);

    /// <summary>
    /// Stored as short with values 0 to 3; None is 0 and is therefore the default.
    /// </summary>
    public enum RepaintMode : short
    {
        None,
        Regen,
        Repaint,
        RepaintScale
    };

    public delegate void SelectCompleteProc(Android.App.Result resultCode, Android.Content.Intent data);

    public delegate void ShowCustomKeyboard_EventHandler(TextEdit edit, string caption, EventHandler OnBeforeShowKeyboard);

    /// <summary>
    /// Values are implicit from 0 in declaration order, so inserting a member in the middle shifts
    /// every later value, which matters wherever these numbers are stored or compared as integers.
    /// </summary>
    public enum StakeoutArrowMode
    {
        None,
        LeftRight,
        ForwardBackward,
        UpDown,
        RefLineStationFromStart,
        RefLineStationFromEnd,
        RefLineOffset,
        RefLineElevation,
        LeftGo,
        RightGo,
        TopLeft,
        TopRight,
        DownLeft,
        DownRight,
        SlopePerpRightFill,
        SlopePerpRightCut,
        SlopePerpLeftFill,
        SlopePerpLeftCut,
        ObjectOffset,
        UpDownBIM
    }

    public enum StakeoutPanelMode
    {
        Point,
        Object,
        Angle,
        ESounderRoute    //E-Sounder. Route Stakeout
    }

    public enum StakeoutReference
    {
        North,
        Sun,
        TPS,
        NorthBack,
        SunBack,
        TPSBack,
        Point,
        None
    }

    public enum StakeoutSlope
    {
        Slope,
        Vertical,
        Horizontal,
        Perpendicular
    }

    public interface StateChangeListener
    {
        void OnMenuOpened();

        void OnMenuClosed();
    }

    /// <summary>
    /// All four fields are doubles, including the two offsets; a default instance has every field
    /// at 0.
    /// </summary>
    public struct TViewParameters
    {
        public double dScale;
        public double dScaleY;
        public double iDeltaX;
        public double iDeltaY;
    };

    public interface TitleProvider
    {
        // Provides the title for the item positioned at the given index
        // within the list.
        string GetTitle(int position);
        bool IsVisible(int position);
    };

    public delegate void WaitingDialogTaskCanceled();

    /// <summary>
    /// extendeParameter defaults to null, so callers invoking this delegate may leave it out.
    /// </summary>
    public delegate void WaitingDialogTaskCompleteProc(Android.Content.Context context, bool bResult, object extendeParameter = null);

    public delegate bool WaitingDialogTaskMainProc(WaitingDialogTaskUpdateMessage procUpdateMessage, object extendeParameter = null, params Java.Lang.String[] @params);

    public delegate void WaitingDialogTaskUpdateMessage(string sMessage);

}
