/*
 * Formats and parses station values in three styles: plain decimal, PK as whole kilometres plus a
 * remainder, and Progressiva as whole blocks of 20 plus a remainder. StationToString converts
 * metres into the requested unit before formatting. StringToStation splits the text at '+' or '-'
 * and rebuilds metres through the StringConverter helpers.
 */
using System;
using MIRITIA.Core;
using MIRITIA.Geometry;

namespace MIRITIA.Topo.TPS
{
    /// <summary>
    /// Topography conversion
    /// </summary>
    public static class TopoConverter
    {
        // ***************************** SECTION STATION CONVERSION **********************************

        /// <summary>
        /// Converts a double value to a station string text
        /// </summary>
        /// <param name="dValue">value to convert</param>
        /// <param name="stType">Decimal, PK or Progressiva</param>
        /// <param name="iDigits">number of digits</param>
        public static string StationToString(double dValue, DistanceUnits dUnit, StationType stType, int iDigits, bool bAddUnit)
        {
            // Metres is the default; a unit without a case leaves the value unchanged with the "m"
            // suffix.
            string sUnit = "m";
            switch (dUnit)
            {
                case DistanceUnits.International_Foot:
                    dValue = StringConverter.MeterToFeet(dValue);
                    sUnit = "if";
                    break;
                case DistanceUnits.US_Foot:
                    dValue = StringConverter.MeterToUSFeet(dValue);
                    sUnit = "ft";
                    break;
                case DistanceUnits.Inch:
                    dValue = StringConverter.MeterToInch(dValue);
                    sUnit = "in";
                    break;
            }

            string sNumber;
            switch (stType)
            {
                case StationType.Decimal:
                    // The digit count becomes a fixed-point format such as "F3", using
                    // StringConverter's number format.
                    sNumber = dValue.ToString("F" + System.Convert.ToString(iDigits), StringConverter.nfs.nfi);
                    if (bAddUnit)
                        sNumber += sUnit;
                    return sNumber;

                case StationType.PK:
                    // The sign is saved before taking the absolute value. Rounding happens before
                    // the split, so the remainder is computed from the rounded value. A zero value
                    // counts as positive.
                    int iSignPK = Math.Sign(dValue);
                    dValue = Math.Abs(dValue);
                    dValue = Math.Round(dValue, iDigits);

                    int iKmPK = (int)(dValue / (Double)1000);
                    // Example with 2 digits: 1005.3 gives km 1 and remainder "5.30", padded to 6
                    // characters as "005.30", so the result is "1+005.30"; -1005.3 gives
                    // "1-005.30". In feet or inches the split is still per 1000 units.
                    sNumber = (dValue - (Double)(iKmPK * 1000)).ToString("F" + System.Convert.ToString(iDigits), StringConverter.nfs.nfi);
                    sNumber = sNumber.PadLeft(4 + iDigits, '0');

                    if (iSignPK < 0)
                        sNumber = iKmPK.ToString() + "-" + sNumber;
                    else
                        sNumber = iKmPK.ToString() + "+" + sNumber;

                    if (bAddUnit)
                        sNumber += sUnit;

                    return sNumber;

                case StationType.Progressiva:
                    int iSignPRO = Math.Sign(dValue);
                    dValue = Math.Abs(dValue);
                    dValue = Math.Round(dValue, iDigits);

                    int iHMT = (int)(dValue / (Double)20);
                    // Example with 1 digit: 47.5 gives 2 blocks and remainder "7.5", padded to 4
                    // characters as "07.5", so the result is "2+07.5".
                    sNumber = (dValue - (Double)(iHMT * 20)).ToString("F" + System.Convert.ToString(iDigits), StringConverter.nfs.nfi);
                    sNumber = sNumber.PadLeft(3 + iDigits, '0');

                    if (iSignPRO < 0)
                        sNumber = iHMT.ToString() + "-" + sNumber;
                    else
                        sNumber = iHMT.ToString() + "+" + sNumber;

                    if (bAddUnit)
                        sNumber += sUnit;

                    return sNumber;

                default:
                    // Any other station type yields an empty string.
                    return "";
            }
        }


        /// <summary>
        /// Converts a station string in a meter-double value
        /// </summary>
        /// <param name="sValue">string to convert</param>
        /// <param name="stType">Distance, PK or Progressiva</param>
        /// <returns></returns>
        public static double StringToStation(string sValue, DistanceUnits dstUnit, StationType stType, out bool bError)
        {
            double dValue;

            if (stType == StationType.PK)
            {
                // Example: "1+005.30" in metres gives 1 × 1000 + 5.30 = 1005.30. The leading count
                // is scaled by 1000 before conversion to metres, and bError comes from parsing the
                // part after the separator.
                int iPos = sValue.IndexOf('+');
                if (iPos >= 0)
                    dValue = StringConverter.DistanceToMeter(StringConverter.StringToDouble(sValue.Substring(0, iPos)) * 1000.0, dstUnit)
                        + StringConverter.StringToDistance(sValue.Substring(iPos + 1), dstUnit, out bError);
                else
                {
                    // '+' is searched first, so the '-' form is only used when no '+' is present.
                    // For a negative station, the whole value is negated.
                    iPos = sValue.IndexOf('-');
                    // Example: "1-005.30" gives -(1000 + 5.30) = -1005.30.
                    if (iPos >= 0)
                        dValue = -1.0 * (StringConverter.DistanceToMeter(StringConverter.StringToDouble(sValue.Substring(0, iPos)) * 1000.0, dstUnit)
                        + StringConverter.StringToDistance(sValue.Substring(iPos + 1), dstUnit, out bError));
                    else
                        dValue = StringConverter.StringToDistance(sValue, dstUnit, out bError);
                }
            }
            else if (stType == StationType.Progressiva)
            {
                // Same parsing as PK, except that the leading count is a number of 20-unit blocks:
                // "2+07.5" gives 2 × 20 + 7.5 = 47.5.
                int iPos = sValue.IndexOf('+');
                if (iPos >= 0)
                    dValue = StringConverter.DistanceToMeter(StringConverter.StringToDouble(sValue.Substring(0, iPos)) * 20.0, dstUnit)
                        + StringConverter.StringToDistance(sValue.Substring(iPos + 1), dstUnit, out bError);
                else
                {
                    iPos = sValue.IndexOf('-');
                    if (iPos >= 0)
                        dValue = -1.0 * (StringConverter.DistanceToMeter(StringConverter.StringToDouble(sValue.Substring(0, iPos)) * 20.0, dstUnit)
                            + StringConverter.StringToDistance(sValue.Substring(iPos + 1), dstUnit, out bError));
                    else
                        dValue = StringConverter.StringToDistance(sValue, dstUnit, out bError);
                }
            }
            else
            {
                // Decimal and any other type parse the whole string as one distance.
                dValue = StringConverter.StringToDistance(sValue, dstUnit, out bError);
            }

            return (dValue);
        }

    }
}
