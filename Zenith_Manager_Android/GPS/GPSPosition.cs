/*
 * Stores a latitude, longitude and height. ValidPosition checks the horizontal pair against radian
 * ranges, and the two Same… methods compare positions field by field through Utility.SameValue
 * with fixed tolerances, either without height or with it.
 */
using System;

using MIRITIA.Core;

namespace Zenith_Manager_Android.GPS
{
    public struct GPSPosition
    {
        public double Latitude;
        public double Longitude;
        public double Height;

        public GPSPosition(double dLat, double dLon, double dHeight) 
        {
            Latitude = dLat;
            Longitude = dLon;
            Height = dHeight;
        }

        public void Reset()
        {
            Latitude = Longitude = Height = 0;
        }

        /// <summary>
        /// Treats a pair with both values within 0.0001 of zero as unset, which is what Reset
        /// leaves. It then requires |lat| &lt;= π/2 and |lon| &lt;= π, so values are expected in
        /// radians: (0.9, 0.2) passes and (45.0, 9.0) fails. Height is never checked.
        /// </summary>
        public bool ValidPosition()
        {
            if ((Math.Abs(Latitude) <= 0.0001) && (Math.Abs(Longitude) <= 0.0001))
            {
                return false;
            }
            if ((Math.Abs(Latitude) <= Math.PI/2) && (Math.Abs(Longitude) <= Math.PI))
            {
                return true;
            }
            return false;
        }

        public bool SamePosition2D(GPSPosition pos)
        {
            const double dTolerance = 0.0000001;

            if (Utility.SameValue(Latitude, pos.Latitude, dTolerance))
                if (Utility.SameValue(Longitude, pos.Longitude, dTolerance))
                    return true;
            return false;
        }

        public bool SamePosition(GPSPosition pos)
        {
            const double dTolerance = 0.0000001;
            // Height is compared with a looser tolerance of 0.001, against 1e-7 for the two
            // angles.
            const double dToleranceHeight = 0.001;

            if (Utility.SameValue(Latitude, pos.Latitude, dTolerance))
                if (Utility.SameValue(Longitude, pos.Longitude, dTolerance))
                    if (Utility.SameValue(Height, pos.Height, dToleranceHeight))
                        return true;
            return false;
        }
    }
}
