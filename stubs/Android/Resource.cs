// Stand-in for Android's own resource ids (Android.Resource.*): ids in the 0x01xxxxxx range.
namespace Android
{
    public sealed partial class Resource
    {
        public sealed partial class Id
        {
            public const int Background = 0x01020000;
            public const int Checkbox = 0x01020001;
            public const int Content = 0x01020002;
            public const int Edit = 0x01020003;
            public const int Empty = 0x01020004;
            public const int Hint = 0x01020005;
            public const int Icon = 0x01020006;
            public const int Input = 0x01020009;
            public const int List = 0x0102000a;
            public const int Message = 0x0102000b;
            public const int Primary = 0x0102000c;
            public const int Progress = 0x0102000d;
            public const int Summary = 0x01020010;
            public const int Tabcontent = 0x01020011;
            public const int Tabhost = 0x01020012;
            public const int Tabs = 0x01020013;
            public const int Text1 = 0x01020014;
            public const int Text2 = 0x01020015;
            public const int Title = 0x01020016;
            public const int Toggle = 0x01020017;
            public const int Widget_frame = 0x01020018;
            public const int Button1 = 0x01020019;
            public const int Button2 = 0x0102001a;
            public const int Button3 = 0x0102001b;
            public const int Home = 0x0102002c;
        }

        public sealed partial class Color
        {
            public const int DarkerGray = 0x01060000;
            public const int Black = 0x0106000c;
            public const int Transparent = 0x0106000d;
            public const int White = 0x0106000b;
        }

        public sealed partial class Drawable
        {
            public const int BtnDefault = 0x01080004;
            public const int ButtonDefault = 0x01080004;
            public const int IcDialogAlert = 0x01080027;
            public const int IcDialogInfo = 0x0108009b;
            public const int IcMenuAdd = 0x0108002b;
            public const int IcMenuDelete = 0x0108003c;
            public const int SymDefAppIcon = 0x0108007b;
        }

        public sealed partial class Layout
        {
            public const int SimpleListItem1 = 0x01090003;
            public const int SimpleListItem2 = 0x01090004;
            public const int SimpleListItemChecked = 0x01090005;
            public const int SimpleListItemMultipleChoice = 0x01090010;
            public const int SimpleListItemSingleChoice = 0x0109000f;
            public const int SimpleSpinnerItem = 0x01090008;
            public const int SimpleSpinnerDropDownItem = 0x01090009;
            public const int SimpleDropDownItem1Line = 0x0109000a;
            public const int SelectDialogItem = 0x01090011;
            public const int SelectDialogSingleChoice = 0x01090012;
        }

        public sealed partial class Style
        {
            public const int Theme = 0x01030005;
            public const int ThemeDialog = 0x0103000b;
            public const int ThemeHoloLightDialog = 0x0103006f;
            public const int ThemeDeviceDefaultLightDialog = 0x010301da;
            public const int TextAppearanceMedium = 0x01030042;
            public const int TextAppearanceSmall = 0x01030044;
            public const int TextAppearanceLarge = 0x01030040;
            public const int AnimationDialog = 0x01030002;
            public const int AnimationToast = 0x01030004;
        }

        public sealed partial class Attribute
        {
            public const int Background = 0x010100d4;
            public const int Checked = 0x01010106;
            public const int Enabled = 0x0101000e;
            public const int Entries = 0x010100b2;
            public const int Gravity = 0x010100af;
            public const int Hint = 0x01010150;
            public const int Icon = 0x01010002;
            public const int Id = 0x010100d0;
            public const int InputType = 0x01010220;
            public const int LayoutHeight = 0x010100f5;
            public const int LayoutWidth = 0x010100f4;
            public const int MaxLines = 0x01010153;
            public const int Orientation = 0x010100c4;
            public const int Padding = 0x010100d5;
            public const int SingleLine = 0x0101015d;
            public const int Src = 0x01010119;
            public const int Tag = 0x010100e1;
            public const int Text = 0x0101014f;
            public const int TextColor = 0x01010098;
            public const int TextSize = 0x01010095;
            public const int TextStyle = 0x01010097;
            public const int Title = 0x010101e1;
            public const int Visibility = 0x010100dc;
            public const int SelectableItemBackground = 0x0101030e;
        }

        public sealed partial class String
        {
            public const int Cancel = 0x01040000;
            public const int Copy = 0x01040001;
            public const int No = 0x01040009;
            public const int Ok = 0x0104000a;
            public const int Yes = 0x01040013;
        }

        public sealed partial class Animation
        {
            public const int FadeIn = 0x010a0000;
            public const int FadeOut = 0x010a0001;
            public const int SlideInLeft = 0x010a0002;
            public const int SlideOutRight = 0x010a0003;
        }
    }
}
