// Stand-in for Android's own resource ids (Android.Resource.*): ids in the 0x01xxxxxx range.
namespace Android
{
    public sealed partial class Resource
    {
        public sealed partial class Id
        {
            public const int Background = 0x01020000;
            public const int Content = 0x01020002;
            public const int Edit = 0x01020003;
            public const int Empty = 0x01020004;
            public const int Hint = 0x01020005;
            public const int Icon = 0x01020006;
            public const int List = 0x0102000a;
            public const int Message = 0x0102000b;
            public const int Primary = 0x0102000c;
            public const int Progress = 0x0102000d;
            public const int Title = 0x01020016;
            public const int Toggle = 0x01020017;
            public const int Button1 = 0x01020019;
            public const int Button2 = 0x0102001a;
            public const int Button3 = 0x0102001b;
            public const int Home = 0x0102002c;
        }

        public sealed partial class Color
        {
            public const int Black = 0x0106000c;
            public const int Transparent = 0x0106000d;
            public const int White = 0x0106000b;
        }

        public sealed partial class Drawable
        {
            public const int BtnDefault = 0x01080004;
            public const int ButtonDefault = 0x01080004;
            public const int IcDialogAlert = 0x01080027;
        }

        public sealed partial class Layout
        {
        }

        public sealed partial class Style
        {
            public const int Theme = 0x01030005;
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
            public const int MaxLines = 0x01010153;
            public const int Orientation = 0x010100c4;
            public const int SingleLine = 0x0101015d;
            public const int Src = 0x01010119;
            public const int Tag = 0x010100e1;
            public const int Text = 0x0101014f;
            public const int TextSize = 0x01010095;
            public const int Title = 0x010101e1;
            public const int Visibility = 0x010100dc;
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
        }
    }
}
