using MIRITIA.Core;

namespace MIRITIA.Instruments.TPS
{
    /// <summary>
    /// StringConverter's number reading as methods of the string, as the Zoom80 driver calls it.
    /// </summary>
    internal static class StringExtension
    {
        public static int StringToInt(this string sValue)
        {
            return StringConverter.StringToInt(sValue);
        }

        public static double StringToDouble(this string sValue)
        {
            return StringConverter.StringToDouble(sValue);
        }

        public static double StringToDouble(this string sValue, out bool bError)
        {
            return StringConverter.StringToDouble(sValue, out bError);
        }
    }
}
