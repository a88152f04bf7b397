using System;
using System.Net;

namespace MIRITIA.Core
{
	public class Utility
	{

        #region swap methods

        public static void Swap(ref int iVal1, ref int iVal2){int _ = iVal1 ; iVal1 = iVal2;    iVal2 = _ ;}
		public static void Swap(ref uint iVal1, ref uint iVal2)
        {
            uint _wk = iVal1;
            iVal1 = iVal2;
            iVal2 = _wk;
        }

        public static void Swap(ref float dVal1, ref float dVal2)
        {
            float _wk = dVal1;
            dVal1 = dVal2;
            dVal2 = _wk;
        }

        public static void Swap(ref double dVal1, ref double dVal2)
        {
            double _wk = dVal1;
            dVal1 = dVal2;
            dVal2 = _wk;
        }

        public static void Swap(ref string s1, ref string s2)
        {
            string _wk = s1;
            s1 = s2;
            s2 = _wk;
        }

        public static void Swap(ref XDouble dVal1, ref XDouble dVal2)
        {
            XDouble _wk = dVal1;
            dVal1 = dVal2;
            dVal2 = _wk;
        }

        public static void Swap(ref XYZPoint p1, ref XYZPoint p2)
        {
            XYZPoint _wk = p1;
            p1 = p2;
            p2 = _wk;
        }


		#endregion

		/// <summary>
		/// Sets a 'carriage return' string to a pattern (CR class) interpretable by all 'processors'
		/// </summary>
		/// <param name="sValue">String with a key character for replacement</param>
		/// <returns>String with a modified character for replacement</returns>
		public static string SetCR(string sValue)
		{
			// The verbatim string matches the four literal characters backslash, r, backslash, n,
			// not a real line break. A null value throws.
			return sValue.Replace(@"\r\n", StringConverter.CR);
		}


		/// <summary>
		/// Tests FTP connection.
		/// IMPORTANT: FTP server must allow listing.
		/// </summary>
		/// <param name="urlFTP">FTP url</param>
		/// <param name="userID">FTP user</param>
		/// <param name="psw">Password</param>
		/// <returns>True if test was OK</returns>
		public static bool CheckFTPConnection(string urlFTP, string userID, string psw)
		{
			bool bResult = false;
			//Caution: FTP server must permit listing
			try
			{
                int ii = urlFTP.ToUpper().IndexOf("FTP://");
                if (ii < 0)
                {
                    urlFTP = "ftp://" + urlFTP;
                }
				// The trailing slash makes the request list a directory rather than name a file.
				if (urlFTP.LastIndexOf("/") != urlFTP.Length - 1)
				{
					urlFTP += "/";
				}

				FtpWebRequest ftpRequest = (FtpWebRequest)FtpWebRequest.Create(urlFTP);
				ftpRequest.Credentials = new NetworkCredential(userID, psw);
				ftpRequest.Method = WebRequestMethods.Ftp.ListDirectory;	//"NLST"

				ftpRequest.UsePassive = true;
				ftpRequest.UseBinary = true;
				// The control connection closes after this single request instead of being kept
				// for reuse.
				ftpRequest.KeepAlive = false;

				ftpRequest.GetResponse();
				bResult = true;
			}
			catch { bResult = false;}
			return bResult;
		}

		/// <summary>
		/// Determines if dA is considered to be zero
		/// </summary>
		/// <param name="dA">value to test</param>
		/// <param name="dEpsilon">Epsilon</param>
		/// <returns>True if dA(abs) &lt;= dEspilon</returns>
		public static bool IsZero(double dA, double dEpsilon)
		{
			// The test is inclusive, and a NaN value always gives false.
			return (Math.Abs(dA) <= dEpsilon);
		}

        /// <summary>
        /// Determines if dA and dB are considered to be the same
        /// </summary>
        /// <param name="dA">first value</param>
        /// <param name="dB">second value</param>
        /// <param name="dEpsilon">Epsilon</param>
        public static bool SameValue(double dA, double dB, double dEpsilon)
        {
            return Math.Abs(dA - dB) <= dEpsilon;
        }

        public static XYZPoint RoundCoords(XYZPoint pTXYZPoint, int iDecsCoords, int iDecsElev)
        {
            // Math.Round rounds midpoints to even by default, so 2.5 becomes 2. The decimals must
            // be 0 to 15 or it throws. Elevation uses its own decimal count.
            pTXYZPoint.X = Math.Round(pTXYZPoint.X, iDecsCoords);
            pTXYZPoint.Y = Math.Round(pTXYZPoint.Y, iDecsCoords);
            pTXYZPoint.Z.Value = Math.Round(pTXYZPoint.Z.Value, iDecsElev);
            return pTXYZPoint;
        }

        /// <summary>
        /// Adjusts an angle into any range
        /// </summary>
        /// <param name="dAngle">Angle to adjust</param>
        /// <param name="at">Type of returned angle values: 0.0 ..&lt; 400.0(grads), 0.0 ..&lt; 360.0(degrees) or 0.0 ..&lt; 2 PI(Radians)</param>
        /// <returns>Angle adjusted</returns>
        public static double AdjustAngle(double dAngle, AngleType at)
        {
            // Every unit is wrapped in radians, so one pair of loops serves grads, degrees and
            // radians. Example: -90 degrees becomes -PI/2, then 3PI/2, returned as 270.
            dAngle = AngleTypeToRadians(dAngle, at);
            // Values within 1e-9 radians of zero snap to exactly 0, so tiny negative noise does
            // not wrap to almost 2 PI.
            if (IsZero(dAngle, 1e-09))
            {
                dAngle = 0.00;
            }
            else
            {
                // The loops step one turn at a time, so huge inputs take many passes. NaN fails
                // both tests and comes back as NaN.
                while (dAngle < 0.00)
                {
                    dAngle += Math.PI * 2.0;
                }
                while (dAngle >= Math.PI * 2.0)
                {
                    dAngle -= Math.PI * 2.0;
                }
            }
            return RadiansToAngleType(dAngle, at);
        }

        public static double RadiansToAngleType(double dAngle, AngleType at)
        {
            switch (at)
            {
                case AngleType.atGrades:
                    return (dAngle * 200.0) / Math.PI;
                case AngleType.atDegree:
                    return (dAngle * 180.0) / Math.PI;
                default:
                    return dAngle;
            }
        }

        public static double AngleTypeToRadians(double dAngle, AngleType at)
        {
            switch (at)
            {
                case AngleType.atGrades:
                    return (dAngle * Math.PI) / 200.0;
                case AngleType.atDegree:
                    return (dAngle * Math.PI) / 180.0;
                default:
                    return dAngle;
            }
        }




        /// <summary>
        /// Only dG carries the sign; dP and dS are never negative. Only iSecDigits == 0 rounds the
        /// seconds; any other value leaves them unrounded.
        /// </summary>
        public static void RadiansToDMS(double dAng, int iSecDigits, out double dG, out double dP, out double dS)
        {
            int sI = Math.Sign(dAng);
            if (sI == 0)
            {
                sI = 1;
            }
            // Works on the absolute value, so -1.5° and 1.5° split the same way before the sign is
            // applied.
            dAng = (dAng * 180f) / Math.PI;
            double dDeg = Math.Abs(dAng);
            dG = (int)dDeg;
            dDeg = (dDeg - dG) * 60f;
            dP = (int)dDeg;
            // A fraction a hair under one degree can truncate to 60 minutes; this carries it into
            // the degrees.
            if (dP == 60)
            {
                dG++;
                dP = 0;
            }
            dS = (dDeg - dP) * 60;
            if (iSecDigits == 0)
            {
                dS = Math.Round(dS);
            }
            // Rounded or float-noisy seconds near 60 carry upward, e.g. 10° 59' 59.6" with 0
            // digits becomes 11° 0' 0".
            if (Utility.SameValue(dS, 60, 0.0001))
            {
                dP++;
                dS = 0;
                if (dP == 60)
                {
                    dG++;
                    dP = 0;
                }
            }
            dG *= sI;
        }




        /// <summary>
        /// Converts radians to "Topographic" Radians
        /// </summary>
        /// <param name="dAngle">angle</param>
        public static double RadToTopoRad(double dAngle)
        {
            // Measures from the +Y axis clockwise instead of from +X counterclockwise. Example: 0
            // gives PI/2 and PI/2 gives 0.
            return AdjustAngle(Math.PI / 2.0 - dAngle, AngleType.atRadians);
        }

        /// <summary>
        /// Converts radians to degrees
        /// </summary>
        /// <param name="dAngle">angle</param>
        public static double RadiansToDegrees(double dAngle)
        {
            // This overload always wraps into 0 ..< 360.
            return RadiansToDegrees(dAngle, true);
        }

        /// <summary>
        /// Converts radians to degrees
        /// </summary>
        /// <param name="dAngle">angle</param>
        /// <param name="bAdjust">adjust angle</param>
        public static double RadiansToDegrees(double dAngle, bool bAdjust)
        {
            if (bAdjust)
            {
                return AdjustAngle(dAngle * 180.00 / Math.PI, AngleType.atDegree);
            }
            else
            {
                return dAngle * 180.00 / Math.PI;
            }
        }

        /// <summary>
        /// Converts degrees to radians in the range 0 ..&lt; 2 PI
        /// </summary>
        /// <param name="dAngle">angle in degrees</param>
        /// <returns>angle in radians</returns>
        public static double DegreesToRadians(double dAngle)
        {
            return AdjustAngle(dAngle * Math.PI / 180.00, AngleType.atRadians);
        }

        /// <summary>
        /// Converts degrees to radians
        /// </summary>
        /// <param name="dAngle">angle in degrees</param>
        /// <param name="bAdjust">adjust angle</param>
        /// <returns>angle in radians</returns>
        public static double DegreesToRadians(double dAngle, bool bAdjust)
        {
            if (bAdjust)
            {
                return AdjustAngle(dAngle * Math.PI / 180.00, AngleType.atRadians);
            }
            else
            {
                return dAngle * Math.PI / 180.00;
            }
        }

        /// <summary>
        /// Converts grads to radians in the range 0 ..&lt; 2 PI
        /// </summary>
        /// <param name="dAngle">angle in grads</param>
        /// <returns>angle in radians</returns>
        public static double GradsToRadians(double dAngle)
        {
            return AdjustAngle(dAngle * Math.PI / 200.00, AngleType.atRadians);
        }

        /// <summary>
        /// Converts radians to grads in the range 0 ..&lt; 400
        /// </summary>
        /// <param name="dAngle">angle in radians</param>
        /// <returns>angle in grads</returns>
        public static double RadiansToGrads(double dAngle)
        {
            return AdjustAngle(dAngle * 200.00 / Math.PI, AngleType.atGrades);
        }

        /// <summary>
        /// Converts a epoc (Unix) value to DateTime for current location
		/// </summary>
		/// <param name="lUnixTimeStamp">Epoc as Double</param>
		/// <returns>DateTime for current location</returns>
        public static DateTime UnixTimeStampToDateTime(double lUnixTimeStamp)
        {
            // The epoch is fixed in UTC before conversion, so the result reflects this machine's
            // time zone and daylight rules.
            DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Fractional seconds are kept. Out-of-range timestamps throw.
            dateTime = dateTime.AddSeconds(lUnixTimeStamp).ToLocalTime();
            return dateTime;
        }

        /// <summary>
        /// Converts a epoc (Unix) value to DateTime for current location
        /// </summary>
        /// <param name="lUnixTimeStamp">Epoc as long</param>
        /// <returns>DateTime for current location</returns>
        public static DateTime UnixTimeStampToDateTime(long lUnixTimeStamp)
        {
            return UnixTimeStampToDateTime(Convert.ToDouble(lUnixTimeStamp));
        }

    }
}
