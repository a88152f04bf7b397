// Stand-in for Android's Android.Graphics.Rect: the edges that MIRITIA.CoreAndroid.ClippingLine reads.
namespace Android.Graphics
{
    public partial class Rect
    {
        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }
    }
}
