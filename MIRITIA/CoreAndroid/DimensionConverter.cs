using System.Globalization;
using Android.Content;
using Android.Util;

namespace MIRITIA.CoreAndroid
{
    /// <summary>
    /// Converts density-independent sizes to pixels for the screen's display metrics.
    /// </summary>
    public static class DimensionConverter
    {
        public static int DPToPixel(Context context, int dp)
        {
            return ConvertDpToPixel(dp, context.Resources.DisplayMetrics);
        }

        /// <summary>
        /// Rounds to the nearest pixel: 10 dp at density 1.5 gives 15 px.
        /// </summary>
        public static int ConvertDpToPixel(float dp, DisplayMetrics metrics)
        {
            return (int)(dp * metrics.Density + 0.5f);
        }

        /// <summary>
        /// A dimension written as in a resource ("12sp", "4dp", "3dip", "10px", "8pt", "1in",
        /// "2mm") in whole pixels, rounded, and at least 1 px when not zero. A string without a
        /// valid number gives 0; a number without a unit counts as pixels.
        /// </summary>
        public static int StringToDimensionPixelSize(string dimension, DisplayMetrics metrics)
        {
            string s = (dimension ?? "").Trim().ToLowerInvariant();
            string[] units = { "dip", "dp", "sp", "px", "pt", "in", "mm" };
            string unit = "px";
            foreach (string u in units)
            {
                if (s.EndsWith(u))
                {
                    unit = u;
                    s = s.Substring(0, s.Length - u.Length).Trim();
                    break;
                }
            }

            float value;
            if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return 0;
            }

            float xdpi = metrics.Density * 160f;
            float px;
            switch (unit)
            {
                case "dip":
                case "dp": px = value * metrics.Density; break;
                case "sp": px = value * metrics.ScaledDensity; break;
                case "pt": px = value * xdpi / 72f; break;
                case "in": px = value * xdpi; break;
                case "mm": px = value * xdpi / 25.4f; break;
                default: px = value; break;
            }

            int res = (int)(px >= 0 ? px + 0.5f : px - 0.5f);
            if (res == 0 && px != 0)
            {
                res = px > 0 ? 1 : -1;
            }
            return res;
        }
    }
}
