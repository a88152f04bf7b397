using System;
using System.Globalization;
using System.Text;

namespace MIRITIA.Core
{
    /// <summary>
    /// Text to value and value to text. Numbers are written and read with '.' as decimal
    /// separator. Angles are radians and distances metres on the value side. Parsing methods
    /// set their out flag to true on an error.
    /// </summary>
    public static class StringConverter
    {
        public static class nfs
        {
            public static readonly NumberFormatInfo nfi = CultureInfo.InvariantCulture.NumberFormat;
        }

        public const string CR = "\r\n";
        public const string DecimalSeparator = ".";

        private const double FOOT = 0.3048;
        private const double US_FOOT = 1200.0 / 3937.0;
        private const double INCH = 0.0254;

        #region numbers

        public static double StringToDouble(string sValue)
        {
            bool bError;
            return StringToDouble(sValue, out bError);
        }

        public static double StringToDouble(string sValue, out bool bError)
        {
            double dValue;
            bError = !double.TryParse((sValue ?? "").Trim(), NumberStyles.Float, nfs.nfi, out dValue);
            return bError ? 0.0 : dValue;
        }

        public static int StringToInt(string sValue)
        {
            bool bError;
            return StringToInt(sValue, out bError);
        }

        public static int StringToInt(string sValue, out bool bError)
        {
            int iValue;
            bError = !int.TryParse((sValue ?? "").Trim(), NumberStyles.Integer, nfs.nfi, out iValue);
            return bError ? 0 : iValue;
        }

        private static string Fixed(double dValue, int iDigits)
        {
            return dValue.ToString("F" + Math.Max(0, iDigits).ToString(), nfs.nfi);
        }

        #endregion

        #region bytes

        public static string ByteArrayToString(byte[] data)
        {
            return ByteArrayToString(data, data.Length);
        }

        public static string ByteArrayToString(byte[] data, int iLength)
        {
            return Encoding.Latin1.GetString(data, 0, Math.Min(iLength, data.Length));
        }

        public static byte[] StringToByteArray(string sValue)
        {
            return Encoding.Latin1.GetBytes(sValue);
        }

        #endregion

        #region distances and areas

        public static double MeterToFeet(double dValue) { return dValue / FOOT; }
        public static double MeterToUSFeet(double dValue) { return dValue / US_FOOT; }
        public static double MeterToInch(double dValue) { return dValue / INCH; }
        public static double FeetToMeter(double dValue) { return dValue * FOOT; }

        /// <summary>
        /// Metres in one unit; angular units (Degree, Gon) are taken as they are.
        /// </summary>
        private static double UnitLength(DistanceUnits dUnit)
        {
            switch (dUnit)
            {
                case DistanceUnits.IntFeet: return FOOT;
                case DistanceUnits.Feet: return US_FOOT;
                case DistanceUnits.Inches: return INCH;
                case DistanceUnits.Centimeter: return 0.01;
                case DistanceUnits.Yard: return 3 * FOOT;
                default: return 1.0;
            }
        }

        public static string DistanceUnitToString(DistanceUnits dUnit)
        {
            switch (dUnit)
            {
                case DistanceUnits.IntFeet: return "if";
                case DistanceUnits.Feet: return "ft";
                case DistanceUnits.Inches: return "in";
                case DistanceUnits.Centimeter: return "cm";
                case DistanceUnits.Yard: return "yd";
                case DistanceUnits.Degree: return "°";
                case DistanceUnits.Gon: return "g";
                default: return "m";
            }
        }

        /// <summary>
        /// Units whose input goes through the fractional keyboard.
        /// </summary>
        public static bool IsUnitFractional(DistanceUnits dUnit)
        {
            return dUnit == DistanceUnits.Inches;
        }

        public static double DistanceToMeter(double dValue, DistanceUnits dUnit)
        {
            return dValue * UnitLength(dUnit);
        }

        public static string DistanceToString(double dValue, DistanceUnits dUnit, int iDigits, bool bAddUnit)
        {
            string s = Fixed(dValue / UnitLength(dUnit), iDigits);
            return bAddUnit ? s + DistanceUnitToString(dUnit) : s;
        }

        public static string DistanceToString(float fValue, DistanceUnits dUnit, int iDigits, bool bAddUnit)
        {
            return DistanceToString((double)fValue, dUnit, iDigits, bAddUnit);
        }

        /// <summary>
        /// Reads a distance in metres. A unit suffix in the text ("12.5in") names the unit of the
        /// number; without one the number is in dUnit.
        /// </summary>
        public static double StringToDistance(string sValue, DistanceUnits dUnit, out bool bError)
        {
            string s = (sValue ?? "").Trim();
            DistanceUnits[] suffixed = { DistanceUnits.Centimeter, DistanceUnits.IntFeet, DistanceUnits.Feet,
                DistanceUnits.Inches, DistanceUnits.Yard, DistanceUnits.Degree, DistanceUnits.Gon, DistanceUnits.Meters };
            foreach (DistanceUnits u in suffixed)
            {
                string sUnit = DistanceUnitToString(u);
                if (s.EndsWith(sUnit, StringComparison.Ordinal))
                {
                    s = s.Substring(0, s.Length - sUnit.Length);
                    dUnit = u;
                    break;
                }
            }
            return DistanceToMeter(StringToDouble(s, out bError), dUnit);
        }

        public static string AreaToString(double dValue, DistanceUnits dUnit, int iDigits, bool bAddUnit, AreaUnits aUnit)
        {
            double dLen = UnitLength(dUnit);
            string s = Fixed(dValue / (dLen * dLen), iDigits);
            return bAddUnit ? s + DistanceUnitToString(dUnit) + "²" : s;
        }

        public static double StringToArea(string sValue, DistanceUnits dUnit, out bool bError)
        {
            string s = (sValue ?? "").Trim().TrimEnd('²');
            string sUnit = DistanceUnitToString(dUnit);
            if (s.EndsWith(sUnit, StringComparison.Ordinal))
                s = s.Substring(0, s.Length - sUnit.Length);
            double dLen = UnitLength(dUnit);
            return StringToDouble(s, out bError) * dLen * dLen;
        }

        #endregion

        #region angles

        private static AngleType Kind(AngleType at)
        {
            switch (at)
            {
                case AngleType.atDegree:
                case AngleType.Slope:
                    return AngleType.atDegree;
                case AngleType.atGrades:
                case AngleType.Cc:
                    return AngleType.atGrades;
                case AngleType.DMS:
                case AngleType.AzimBearing:
                    return AngleType.DMS;
                default:
                    return AngleType.atRadians;
            }
        }

        /// <summary>
        /// True when the text is a quadrant bearing: N or S first, E or W last ("N 12.3045 E").
        /// The text is then trimmed and upper-cased.
        /// </summary>
        public static bool CheckBearing(AngleType at, ref string sValue)
        {
            string s = (sValue ?? "").Trim().ToUpper();
            if (s.Length < 2 || (s[0] != 'N' && s[0] != 'S') || (s[s.Length - 1] != 'E' && s[s.Length - 1] != 'W'))
                return false;
            sValue = s;
            return true;
        }

        /// <summary>
        /// Angle (radians) as text in the unit of at. Unless bDeltaAngle the angle is first wrapped
        /// into one turn. Degrees-minutes-seconds are written 12°30'45.0" with bAddUnit, and in the
        /// plain input form 12.30450 (d.mmss) without it.
        /// </summary>
        public static string AngleToString(double dValue, AngleType at, AngleDirection ad, int iDigits, bool bDeltaAngle, bool bAddUnit)
        {
            if (!bDeltaAngle)
                dValue = Utility.AdjustAngle(dValue, AngleType.atRadians);
            switch (Kind(at))
            {
                case AngleType.atDegree:
                    return Fixed(dValue * 180.0 / Math.PI, iDigits) + (bAddUnit ? "°" : "");
                case AngleType.atGrades:
                    return Fixed(dValue * 200.0 / Math.PI, iDigits) + (bAddUnit ? "g" : "");
                case AngleType.DMS:
                    string sSign = dValue < 0 ? "-" : "";
                    double dSecs = Math.Round(Math.Abs(dValue) * 648000.0 / Math.PI, Math.Max(0, iDigits));
                    double dDeg = Math.Floor(dSecs / 3600.0);
                    double dMin = Math.Floor((dSecs - dDeg * 3600.0) / 60.0);
                    string sSec = Fixed(dSecs - dDeg * 3600.0 - dMin * 60.0, iDigits).PadLeft(iDigits > 0 ? iDigits + 3 : 2, '0');
                    if (bAddUnit)
                        return sSign + dDeg.ToString(nfs.nfi) + "°" + dMin.ToString("00", nfs.nfi) + "'" + sSec + "\"";
                    return sSign + dDeg.ToString(nfs.nfi) + DecimalSeparator + dMin.ToString("00", nfs.nfi) + sSec.Replace(DecimalSeparator, "");
                default:
                    return Fixed(dValue, iDigits) + (bAddUnit ? " rad" : "");
            }
        }

        public static string AngleToString(float fValue, AngleType at, AngleDirection ad, int iDigits, bool bDeltaAngle, bool bAddUnit)
        {
            return AngleToString((double)fValue, at, ad, iDigits, bDeltaAngle, bAddUnit);
        }

        /// <summary>
        /// As the overload without azimuth mode; with AzimuthMode.North the azimuth is written as a
        /// quadrant bearing, e.g. 135° as "S 45°00'00" E".
        /// </summary>
        public static string AngleToString(double dValue, AngleType at, AngleDirection ad, AzimuthMode am, int iDigits, bool bDeltaAngle, bool bAddUnit)
        {
            if (am != AzimuthMode.North)
                return AngleToString(dValue, at, ad, iDigits, bDeltaAngle, bAddUnit);
            double dAz = Utility.AdjustAngle(dValue, AngleType.atRadians);
            bool bSouth = dAz > Math.PI / 2 && dAz < Math.PI * 1.5;
            bool bWest = dAz > Math.PI;
            double dAngle = bSouth ? Math.Abs(Math.PI - dAz) : (bWest ? 2 * Math.PI - dAz : dAz);
            return (bSouth ? "S " : "N ") + AngleToString(dAngle, at, ad, iDigits, true, bAddUnit) + (bWest ? " W" : " E");
        }

        public static string AngleToString(float fValue, AngleType at, AngleDirection ad, AzimuthMode am, int iDigits, bool bDeltaAngle, bool bAddUnit)
        {
            return AngleToString((double)fValue, at, ad, am, iDigits, bDeltaAngle, bAddUnit);
        }

        /// <summary>
        /// Reads an angle in the unit of at and returns radians (wrapped into one turn unless
        /// bDeltaAngle). Degrees-minutes-seconds are read as 12°30'45.5" (parts may be left out)
        /// or as d.mmss (12.30455). A quadrant bearing ("N 45°00'00" W") gives its azimuth.
        /// </summary>
        public static double StringToAngle(string sValue, AngleType at, AngleDirection ad, bool bDeltaAngle, out bool bError)
        {
            string s = (sValue ?? "").Trim();
            bool bBearing = CheckBearing(at, ref s);
            char chNS = ' ', chEW = ' ';
            if (bBearing)
            {
                chNS = s[0];
                chEW = s[s.Length - 1];
                s = s.Substring(1, s.Length - 2).Trim();
            }
            s = s.Replace("rad", "").TrimEnd('g', '°');
            double dValue;
            switch (Kind(at))
            {
                case AngleType.atDegree:
                    dValue = StringToDouble(s, out bError) * Math.PI / 180.0;
                    break;
                case AngleType.atGrades:
                    dValue = StringToDouble(s, out bError) * Math.PI / 200.0;
                    break;
                case AngleType.DMS:
                    dValue = DMSToRadians(s, out bError);
                    break;
                default:
                    dValue = StringToDouble(s, out bError);
                    break;
            }
            if (bBearing)
            {
                if (chNS == 'S')
                    dValue = Math.PI - dValue;
                if (chEW == 'W')
                    dValue = -dValue;
            }
            if (!bDeltaAngle || bBearing)
                dValue = Utility.AdjustAngle(dValue, AngleType.atRadians);
            return dValue;
        }

        private static double DMSToRadians(string s, out bool bError)
        {
            double dSign = 1;
            if (s.StartsWith("-"))
            {
                dSign = -1;
                s = s.Substring(1);
            }
            double dDeg = 0, dMin = 0, dSec = 0;
            bError = false;
            int iDeg = s.IndexOf('°');
            if (iDeg < 0)
            {
                // d.mmss form
                int iSep = s.IndexOf(DecimalSeparator, StringComparison.Ordinal);
                string sFrac = iSep < 0 ? "" : s.Substring(iSep + 1);
                dDeg = StringToDouble(iSep < 0 ? s : s.Substring(0, iSep), out bError);
                sFrac = sFrac.PadRight(4, '0');
                bool bErr2, bErr3;
                dMin = StringToDouble(sFrac.Substring(0, 2), out bErr2);
                dSec = StringToDouble(sFrac.Substring(2, 2) + DecimalSeparator + sFrac.Substring(4) + "0", out bErr3);
                bError |= bErr2 || bErr3;
            }
            else
            {
                bool bErr2 = false, bErr3 = false;
                dDeg = StringToDouble(s.Substring(0, iDeg), out bError);
                s = s.Substring(iDeg + 1).Trim();
                int iMin = s.IndexOf('\'');
                if (iMin >= 0)
                {
                    dMin = StringToDouble(s.Substring(0, iMin), out bErr2);
                    s = s.Substring(iMin + 1).Trim();
                }
                s = s.TrimEnd('"').Trim();
                if (s.Length > 0)
                {
                    if (iMin >= 0)
                        dSec = StringToDouble(s, out bErr3);
                    else
                        dMin = StringToDouble(s, out bErr3);
                }
                bError |= bErr2 || bErr3;
            }
            if (dMin >= 60 || dSec >= 60)
                bError = true;
            return bError ? 0.0 : dSign * (dDeg + dMin / 60.0 + dSec / 3600.0) * Math.PI / 180.0;
        }

        /// <summary>
        /// Latitude or longitude (radians) with its hemisphere letter first: "N 45°30'00.0000"".
        /// </summary>
        public static string LatLongToString(double dValue, AngleType at, int iDigits, bool bLatitude, bool bAddUnit)
        {
            string sLetter = bLatitude ? (dValue < 0 ? "S " : "N ") : (dValue < 0 ? "W " : "E ");
            return sLetter + AngleToString(Math.Abs(dValue), at, AngleDirection.adNone, iDigits, true, bAddUnit);
        }

        #endregion

        #region slopes

        /// <summary>
        /// A slope is a ratio rise/run (as Maths.CalcSlope gives). SlopeType.Degree shows its
        /// inclination angle in the unit of at (AngleType.Slope: decimal degrees).
        /// </summary>
        public static string SlopeToString(double dValue, SlopeType st, AngleType at, int iDigits, bool bAddUnit)
        {
            return AngleToString(Math.Atan(dValue), at, AngleDirection.adNone, iDigits, true, bAddUnit);
        }

        public static double StringToSlope(string sValue, SlopeType st, AngleType at, out bool bError)
        {
            double dAngle = StringToAngle(sValue, at, AngleDirection.adNone, true, out bError);
            if (!bError && Math.Abs(dAngle) >= Math.PI / 2)
                bError = true;
            return bError ? 0.0 : Math.Tan(dAngle);
        }

        #endregion
    }
}
