using System;
using MIRITIA.Core;

namespace MIRITIA.Topo.GPS
{
    /// <summary>
    /// GPS 2D/3D Position object. It contains latitude(rad), longitude(rad) and height(m)
    /// </summary>
    public struct GPSPosition
    {
        /// <summary>
        /// Stored in radians. The RTCM structs below use degrees.
        /// </summary>
        public double Latitude; // Radian
        public double Longitude; // Radian
        /// <summary>
        /// Height is in metres above the ellipsoid used by the conversion.
        /// </summary>
        public double Height;

        /// <summary>
        /// Constructor
        /// </summary>
        public GPSPosition(double dLat, double dLon, double dHeight)
        {
            Latitude = dLat; Longitude = dLon; Height = dHeight;
        }

        /// <summary>
        /// Reset GPSPosition values to 0
        /// </summary>
        public void Reset()
        {
            Latitude = 0; Longitude=0; Height=0;
        }

        /// <summary>
        /// Check if this position is valid (not 0) in rect earth space.
        /// </summary>
        /// <returns>True if valid, else return false</returns>
        public bool ValidPosition()
        {
            // Both coordinates within 0.0001 rad (about 640 m) of 0 count as "unset", so a real
            // point near lat 0, lon 0 is rejected.
            if(Math.Abs(Latitude)<=0.0001 && Math.Abs(Longitude)<=0.0001)
            {
                return false;
            }
            // Latitude must be within ±PI/2 and longitude within ±PI. Height is not checked.
            if(Math.Abs(Latitude)<=Math.PI/2 && Math.Abs(Longitude)<=Math.PI)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Check the same position (For 2D), compare only latitude and longtitude values
        /// </summary>
        public bool SamePosition2D(GPSPosition pos)
        {
            // A tolerance of 1e-07 rad is about 0.64 m on the ground at EARTH_RADIUS.
            if(Utility.SameValue(Latitude, pos.Latitude, 1e-07))
            {
                if(Utility.SameValue(Longitude, pos.Longitude, 1e-07))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Check the same position, compare latitude, longtitude and Height values
        /// </summary>
        public bool SamePosition(GPSPosition pos)
        {
            if (Utility.SameValue(Latitude, pos.Latitude, 1e-07))
            {
                if (Utility.SameValue(Longitude, pos.Longitude, 1e-07))
                {
                    // The height tolerance is 0.001 m, much tighter than the horizontal tolerance.
                    if (Utility.SameValue(Height, pos.Height, 0.001))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// GPS ECEF(Earth-Centered, Earth-Fixed) position (m)
    /// </summary>
    public struct GPSPositionECEF
    {
        public double X;
        public double Y;
        public double Z;
    }

    /// <summary>
    /// RTCM(Radio Technical Commission for Marine Services) 1021 standard message structure
    /// </summary>
    public struct RTCM1021   // RTCM Type1021, Version 2.2
    {
        public double ShiftX; // Translation from WGS84 to Local(X) (m)
        public double ShiftY; // Translation from WGS84 to Local(Y) (m)
        public double ShiftZ; // Translation from WGS84 to Local(Z) (m)
        public double RotX; // Rotation from WGS84 to Local(around X axis) (arcsec)
        public double RotY; // Rotation from WGS84 to Local(around Y axis) (arcsec)
        public double RotZ; // Rotation from WGS84 to Local(around Z axis) (arcsec)
        public double Scale; // Scale from WGS84 to Local(ppm)
        /// <summary>
        /// Only the values 1 and 2 are described; Reset sets it to 0.
        /// </summary>
        public int HeightIndicator; // 1:adds Heights to local datum, 2:includes Semi-major and Inverse flattening of local ellipsoid
        public double EllipsoidA; // Semi-major axis of Ellipsoid of the local datum
        public double EllipsoidInvF; // Inverse flatenning of local ellipsoid
        public void Reset()
        {
            // Zeroing Scale here means "no scale change" in ppm, not a factor of zero.
            ShiftX = 0; ShiftY = 0; ShiftZ = 0; RotX = 0; RotY = 0; RotZ = 0; Scale = 0;
            HeightIndicator = 0; EllipsoidA = 0; EllipsoidInvF = 0;
        }
    }

    /// <summary>
    /// RTCM(Radio Technical Commission for Marine Services) 1023 standard message structure
    /// </summary>
    public struct RTCM1023   // RTCM Type1023, Version 2.2
    {
        public bool HAdjustment; // true:Horizontal is adjusted
        public bool VAdjustment; // true:Height is adjusted
        /// <summary>
        /// These values are in degrees, unlike GPSPosition, which is in radians. Convert before
        /// mixing them.
        /// </summary>
        public double Phi0; // Layout values(degrees)
        public double Lam0; // Layout values(degrees)
        public float DeltaPhi; // Layout values(degrees)
        public float DeltaLam; // Layout values(degrees)
        public float MeanPhi; // layout values(degrees)
        public float MeanLam; //layout values(degrees)
        public float MeanH; // Mean height values (m)
        /// <summary>
        /// Residuals Phi (arcsec)
        /// </summary>
        public float[] ResidualPhi;
        /// <summary>
        /// Residuals Lam (arcsec)
        /// </summary>
        public float[] ResidualLam;
        /// <summary>
        /// Residuals H (m)
        /// </summary>
        public float[] ResidualH;
        public void Reset()
        {
            HAdjustment = false;
            VAdjustment = false;
            Phi0 = 0;
            Lam0 = 0;
            DeltaPhi = 0;
            DeltaLam = 0;
            MeanPhi = 0;
            MeanLam = 0;
            MeanH = 0;

            // Reset allocates new 16-element arrays; the struct's default value leaves them null
            // until Reset is called.
            ResidualPhi = new float[16];
            ResidualLam = new float[16];
            ResidualH = new float[16];
            // New float arrays already start at 0, so this loop does not change their values.
            for (int i = 0; i < 16; i++)
            {
                ResidualPhi[i] = 0;
                ResidualLam[i] = 0;
                ResidualH[i] = 0;
            }
        }
    }

    /// <summary>
    /// RTCM(Radio Technical Commission for Marine Services) 1025 standard message structure
    /// </summary>
    public struct RTCM1025   // RTCM Type1025, Version 2.2
    {
        public string ProjectionCodex;  // Projection codex
        
        /// <summary>
        /// These values are in degrees, whereas GPSPosition holds radians.
        /// </summary>
        public double LatitudeOrigin; // Latitude of the Origin(degrees)
        public double LongitudeOrigin; // Longitude of Origin(degrees)
        public double FalseEast; // False Easting(m)
        public double FalseNorth; // False Northing(m)
        public double Scale; // Scale factor(ppm)
        public void Reset()
        {
            // Reset sets an empty string; the struct's default value leaves ProjectionCodex null.
            ProjectionCodex = "";
            LatitudeOrigin = 0;
            LongitudeOrigin = 0;
            FalseEast = 0;
            FalseNorth = 0;
            Scale = 0;
        }
    }

    /// <summary>
    /// GPS Util functions
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// earth semi-major axis(m)
        /// </summary>
        public const double EARTH_RADIUS = 6378137.0;

        /// <summary>
        /// Latitude, Longtitude, Height to ECEF.
        /// </summary>
        /// <param name="pos">GPS Position(Lat, Lon, Height)</param>
        /// <returns>GPS ECEF Position(hardcoded by WGS84 parameter)</returns>
        public static GPSPositionECEF LLH2ECEF(GPSPosition pos)
        {
            // Parameter of the WGS-84
            double dFlat = 1 / 298.257223563; // flattening
            // e^2 = 2f - f^2, which comes to about 0.00669438 for the WGS84 flattening.
            double de12 = 2 * dFlat - dFlat * dFlat; // square of eccentricity

            return LLH2ECEF(pos, EARTH_RADIUS, de12);
        }

        /// <summary>
        /// Latitude, Longtitude, Height to ECEF.
        /// </summary>
        /// <param name="pos">GPS Position(Lat, Lon, Height)</param>
        /// <param name="dAx">Semi major axis</param>
        /// <param name="dEx2">Square of eccentricity</param>
        /// <returns>GPS ECEF Position</returns>
        /// <remarks>
        ///  (X,Y,Z)=((v+H)*cos(Lat)*cos(Lon), (v+H)*cos(Lat)*sin(Lon), (v*(1-Ex^2)+H)*sin(Lat))
        /// </remarks>
        public static GPSPositionECEF LLH2ECEF(GPSPosition pos, double dAx, double dEx2)
        {
            // Every field is assigned below before the return, which the compiler requires for
            // this uninitialised struct local.
            GPSPositionECEF posECEF;

            double denom;

            // denom = sqrt(1 - e^2*sin^2(lat)), so dAx/denom is the prime vertical radius of
            // curvature N.
            denom = Math.Sqrt(1 - dEx2 * Math.Sin(pos.Latitude) * Math.Sin(pos.Latitude));
            posECEF.X = (dAx / denom + pos.Height) * Math.Cos(pos.Latitude) * Math.Cos(pos.Longitude);
            posECEF.Y = (dAx / denom + pos.Height) * Math.Cos(pos.Latitude) * Math.Sin(pos.Longitude);
            // Z uses N*(1-e^2) rather than N, because the ellipsoid is flattened at the poles.
            posECEF.Z = (dAx * (1 - dEx2) / denom + pos.Height) * Math.Sin(pos.Latitude);

            return posECEF;
        }

        /// <summary>
        /// ECEF to GPS Position(Lat, Lon, Height)
        /// </summary>
        /// <param name="pos"> GPS ECEF Position</param>
        /// <returns>GPS Position(Lat, Lon, Height). (Fixed by WGS84 parameter)</returns>
        public static GPSPosition ECEF2LLH(GPSPositionECEF pos)
        {
            // Fixed by WGS84 parameter
            double dErad = EARTH_RADIUS; // earth radius(m)
            // This is the WGS84 first eccentricity. Its square should match the e^2 that LLH2ECEF
            // derives from the flattening, so the round trip stays consistent.
            double de1 = 0.081819190842622; // eccentricity
            double de12 = de1 * de1; // square of eccentricity

            return ECEF2LLH(pos, dErad, de12);
        }

        /// <summary>
        /// ECEF to GPS Position(Lat, Lon, Height)
        /// </summary>
        /// <param name="pos"> GPS ECEF Position</param>
        /// <param name="dAx">Semi major axis</param>
        /// <param name="dEx2">Square of eccentricity</param>
        /// <returns>GPS Position(Lat, Lon, Height)</returns>
        public static GPSPosition ECEF2LLH(GPSPositionECEF pos, double dAx, double dEx2)
        {
            // Starts zeroed; every field is overwritten below.
            GPSPosition posLLH=new GPSPosition();
            double ParP, ParQ, ParP3, ParTheta, theta3;
         
            // Semi-minor Axis 
            double ParMX = Math.Sqrt(dAx * dAx * (1 - dEx2));       // Semi-minor axis
            
            // Second eccentricity
            double dEx22 = Math.Sqrt((dAx * dAx - ParMX*ParMX) / (ParMX*ParMX));

            // Calculation of P, Q, Theta angle
            ParP = Math.Sqrt(pos.X * pos.X + pos.Y * pos.Y);
            // Parametric latitude for the closed-form ECEF-to-geodetic step. It scales Z by a and
            // P by b, so on the equator (Z = 0) theta is 0 and the latitude term gives 0.
            ParTheta = Math.Atan2(dAx * pos.Z, ParMX * ParP);

            // Longitude
            posLLH.Longitude = Math.Atan2(pos.Y, pos.X);

            // Calculation of Latitude
            ParP3 = dEx22 * dEx22 * ParMX;
            theta3 = Math.Sin(ParTheta) * Math.Sin(ParTheta) * Math.Sin(ParTheta);
            ParQ = dEx2 * dAx;
            // Closed-form latitude with no iteration. It adds e'^2*b*sin^3(theta) to Z and
            // subtracts e^2*a*cos^3(theta) from P.
            posLLH.Latitude = Math.Atan2(pos.Z + ParP3 * theta3, ParP - ParQ * Math.Cos(ParTheta) * Math.Cos(ParTheta) * Math.Cos(ParTheta));

            // Calculation of Height.
            double dEditN = dAx / Math.Sqrt(1 - dEx2 * Math.Sin(posLLH.Latitude) * Math.Sin(posLLH.Latitude));
            // Height is the horizontal distance divided by cos(latitude), minus the prime vertical
            // radius. Near the poles cos(latitude) tends to zero, so this loses precision there,
            // and on the Z axis it can divide by zero.
            posLLH.Height = ParP / Math.Cos(posLLH.Latitude) - dEditN;
            return posLLH;
        }

        /// <summary>
        /// Calculate 2D distance using Latitude/Longitude
        /// </summary>
        /// <param name="p1">vertex 1</param>
        /// <param name="p2">vertex 2</param>
        /// <returns>distance, unit = meter</returns>
        public static double Distance2D(GPSPosition p1, GPSPosition p2)
        {
            return Distance2D(p1.Latitude, p1.Longitude, p2.Latitude, p2.Longitude);
        }

        /// <summary>
        /// Calculate 2D distance using Latitude/Longitude
        /// </summary>
        /// <param name="dLat1">Vertex 1 latitude</param>
        /// <param name="dLon1">Vertex 1 longitude</param>
        /// <param name="dLat2">Vertex 2 latitude</param>
        /// <param name="dLon2">Vertex 2 longitude</param>
        /// <returns>distance unit=meter</returns>
        public static double Distance2D(double dLat1, double dLon1, double dLat2, double dLon2)
        {
            double dLat = dLat2 - dLat1;
            double dLon = dLon2 - dLon1;
            // Differences below 1e-9 rad (about 6 mm at EARTH_RADIUS) are treated as the same
            // point and return exactly 0.
            if (Math.Abs(dLat) < 1.0e-9 && Math.Abs(dLon) < 1.0e-9)
            {
                return 0;
            }
            // Equirectangular approximation: scales the longitude difference by cos of the mean
            // latitude, then treats both differences as flat metres on a sphere of radius
            // EARTH_RADIUS. It is fine for short baselines and takes no account of height or of a
            // longitude difference that wraps past ±PI.
            dLon = dLon * Math.Cos((dLat2 + dLat1) / 2);
            return Math.Abs(EARTH_RADIUS * Math.Sqrt(dLon * dLon + dLat * dLat));
        }
    }
}
