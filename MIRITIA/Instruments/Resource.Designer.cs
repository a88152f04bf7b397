namespace MIRITIA.Instruments
{
    /// <summary>
    /// Resource ids of this library (the sky plot's attributes), as the resource designer gives them.
    /// </summary>
    public partial class Resource
    {
        public partial class Attribute
        {
            public static int coordinateTextSize = 0x7F0300F0;
            public static int satelliteTextSize = 0x7F0300F1;
        }

        public partial class Styleable
        {
            public static int[] SkyPlot = new int[] { Attribute.coordinateTextSize, Attribute.satelliteTextSize };
            public static int SkyPlot_coordinateTextSize = 0;
            public static int SkyPlot_satelliteTextSize = 1;
        }
    }
}
