/*
 * Decodes fixed-width GSI data words of 15 or 23 characters into metres or radians. Character 6
 * carries the sign and the characters from 7 on carry the digits. In ReadGSIValue, character 5
 * selects the unit and the scaling.
 */
using MIRITIA.Core;
using MIRITIA.Geometry;
using Utility = MIRITIA.Core.Utility;

namespace MIRITIA.Topo
{
    public static class Utils
    {
        #region Methods for GSI Reader
        /// <summary>
        /// Read a GSI-string and return the corresponding angle
        /// GSI word 32 [WIIIII.sddd]
        /// word 331[WIIIII.+ssssssss]
        /// </summary>
        /// <param name="sData"></param>
        /// <returns></returns>
        static public double ReadGSIValue(string sData)
        {
            double dAngle = 0.0;
            // Any other length returns 0.0.
            if (sData.Length == 23 || sData.Length == 15)
            {
                // The digit block runs from index 7 to the end: 8 digits in a 15-character word,
                // 16 in a 23-character word.
                int iOffset = 8;
                if (sData.Length == 23)
                    iOffset = 16;

                int iSign = 1;
                if (sData[6] == '-')
                    iSign = -1;

                string sTemp = sData.Substring(7, iOffset);
                // Leading zeros are removed so that the DMS split below counts digits from the
                // real number; an all-zero block is left as is.
                for (int i = 0; i < sTemp.Length; i++)
                    if (sTemp[i] != '0')
                    {
                        sTemp = sTemp.Substring(i);
                        break;
                    }

                dAngle = StringConverter.StringToDouble(sTemp);
                dAngle *= iSign;

                // Example with unit '0': digits 00012345 give 12345 / 1000 = 12.345 m. Codes '2'
                // and '3' hold five decimals of gons or degrees.
                if (sData[5] == '0')    // m
                    dAngle = dAngle / 1000;
                else if (sData[5] == '1')    // international feet
                    dAngle = StringConverter.FeetToMeter(dAngle / 1000);
                else if (sData[5] == '2')    // gons
                    dAngle = Utility.GradsToRadians(dAngle / 100000);
                else if (sData[5] == '3')    // degrees
                    dAngle = Utility.DegreesToRadians(dAngle / 100000);
                else if (sData[5] == '4')    // degrees, minutes, seconds
                {
                    // DMS digits are split from the right: the last three are tenths of seconds,
                    // the next two are minutes, and up to three before them are degrees; for
                    // example, 1234567 gives 12°34'56.7".
                    int iNumD = 0;
                    if (sTemp.Length >= 3)
                        iNumD = 3;
                    else
                        iNumD = sTemp.Length;

                    double ss = StringConverter.StringToDouble(sTemp.Substring(sTemp.Length - iNumD, iNumD)) / 10.0;
                    sTemp = sTemp.Substring(0, sTemp.Length - iNumD);

                    if (sTemp.Length >= 2)
                        iNumD = 2;
                    else
                        iNumD = sTemp.Length;

                    double mm = StringConverter.StringToDouble(sTemp.Substring(sTemp.Length - iNumD, iNumD));
                    sTemp = sTemp.Substring(0, sTemp.Length - iNumD);

                    if (sTemp.Length >= 3)
                        iNumD = 3;
                    else
                        iNumD = sTemp.Length;

                    double dd = 0.0;
                    if (sTemp.Length >= iNumD)
                        dd = StringConverter.StringToDouble(sTemp.Substring(sTemp.Length - iNumD, iNumD));

                    // The sign is applied to the whole sum, since the digits themselves are
                    // unsigned.
                    dAngle = Utility.DegreesToRadians((dd + mm / 60.0 + ss / 3600.0) * iSign);
                }
                else if (sData[5] == '6')    // 1/10 mm
                    dAngle = dAngle / 10000;
                else if (sData[5] == '7')    // international feet
                    dAngle = StringConverter.FeetToMeter(dAngle / 10000);
                else if (sData[5] == '8')    // 1/100 mm
                    dAngle = dAngle / 100000;
            }
            // Unit codes without a case, such as '5', leave the signed raw number.
            return (dAngle);
        }

        /// <summary>
        /// Read a GSI-string and return the corresponding angle
        /// GSI word 81)33[WIIIII.sDDD] Bearing or Azimut
        /// </summary>
        /// <param name="sData"></param>
        /// <returns></returns>
        static public double ReadGSIDistoAngle(string sData)
        {
            double dAngle = 0.0;
            // Same length check and digit extraction as ReadGSIValue, but no unit code is
            // consulted.
            if (sData.Length == 23 || sData.Length == 15)
            {
                int iOffset = 8;
                if (sData.Length == 23)
                    iOffset = 16;

                int iSign = 1;
                if (sData[6] == '-')
                    iSign = -1;

                string sTemp = sData.Substring(7, iOffset);
                for (int i = 0; i < sTemp.Length; i++)
                    if (sTemp[i] != '0')
                    {
                        sTemp = sTemp.Substring(i);
                        break;
                    }

                dAngle = StringConverter.StringToDouble(sTemp);
                dAngle *= iSign;
                // The value is read as gons with two decimals: 10000 gives 100 gon, which is π/2
                // radians.
                dAngle = Utility.GradsToRadians(dAngle / 100);
            }
            return (dAngle);
        }
        #endregion
    }
}
