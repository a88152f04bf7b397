using MIRITIA.Core;
using MIRITIA.CoreAndroid;

using System;
using System.Collections.Generic;
using System.Linq;

namespace MIRITIA
{
    /// <summary>
    /// All members are static; the origin fields below are the only data kept between calls.
    /// </summary>
    public static class Maths
    {
        /// <summary>
        /// Equatorial radius of the WGS 84 ellipsoid in metres; Distance2DLatLng multiplies a
        /// central angle by it, so that method returns metres on a sphere of this radius.
        /// </summary>
        public const double EARTH_RADIUS = 6378137;

        #region Utilities

        /// <summary>
        /// True between SetOrigin and ResetOrigin; while true, CalcPlane and both
        /// CalcPlaneElevation overloads subtract m_dOriginX and m_dOriginY from every X and Y
        /// before computing.
        /// </summary>
        private static bool m_bOrigin = false;
        /// <summary>
        /// X of the shared origin, with its Y in the next field; both are zero after ResetOrigin.
        /// </summary>
        private static double m_dOriginX;
        private static double m_dOriginY;

        /// <summary>
        /// Plane parameters computed by CalcPlane under an origin refer to shifted coordinates, so
        /// they must be evaluated by CalcPlaneElevation while the same origin is still set.
        /// Points2Circle calls this method and then ResetOrigin itself, so an origin set before a
        /// call to Points2Circle, directly or through BulgeToArc or CalcArea, is cleared when that
        /// call returns.
        /// </summary>
        public static void SetOrigin(double dX, double dY)
        {
            m_bOrigin = true;
            m_dOriginX = dX;
            m_dOriginY = dY;
        }

        /// <summary>
        /// Turns the shift off; the methods that apply the shift test m_bOrigin first, so the
        /// zeroed coordinates are then ignored.
        /// </summary>
        public static void ResetOrigin()
        {
            m_bOrigin = false;
            m_dOriginX = 0;
            m_dOriginY = 0;
        }

        /// <summary>
        /// Compares only X and Y; Z and its validity flag take no part.
        /// </summary>
        public static bool SamePoint2D(XYZPoint pA, XYZPoint pB, double dEpsilon)
        {
            return SamePoint2D(pA.X, pA.Y, pB.X, pB.Y, dEpsilon);
        }
        public static bool SamePoint2D(Geometry.Point3D pA, Geometry.Point3D pB, double dEpsilon)
        {
            return SamePoint2D(pA.X, pA.Y, pB.X, pB.Y, dEpsilon);
        }
        /// <summary>
        /// Each axis is tested separately through Utility.SameValue with the same dEpsilon and both
        /// must pass, so no Euclidean distance is formed.
        /// </summary>
        public static bool SamePoint2D(double dX1, double dY1, double dX2, double dY2, double dEpsilon)
        {
            if (Utility.SameValue(dX1, dX2, dEpsilon) == false || Utility.SameValue(dY1, dY2, dEpsilon) == false)
                return false;
            return true;
        }
        /// <summary>
        /// Z takes part through the XDouble flag: a point with a Z never equals one without, two
        /// points without Z are compared on X and Y alone, and the Z values are compared only when
        /// both are present.
        /// </summary>
        public static bool SamePoint(XYZPoint pA, XYZPoint pB, double dEpsilon)
        {
            if (Utility.SameValue(pA.X, pB.X, dEpsilon) == false || Utility.SameValue(pA.Y, pB.Y, dEpsilon) == false ||
                pA.Z.IsValue != pB.Z.IsValue || (pA.Z.IsValue && pB.Z.IsValue && Utility.SameValue(pA.Z.Value, pB.Z.Value, dEpsilon) == false))
                return false;
            return true;
        }
        /// <summary>
        /// Geometry.Point3D always carries Z, so all three coordinates are compared with the same
        /// tolerance.
        /// </summary>
        public static bool SamePoint(Geometry.Point3D pA, Geometry.Point3D pB, double dEpsilon)
        {
            if (Utility.SameValue(pA.X, pB.X, dEpsilon) == false || Utility.SameValue(pA.Y, pB.Y, dEpsilon) == false ||
                Utility.SameValue(pA.Z, pB.Z, dEpsilon) == false)
                return false;
            return true;
        }
        /// <summary>
        /// Z values are compared even when HasZValue is false on both points, and the two HasZValue
        /// flags must also agree.
        /// </summary>
        public static bool SamePoint(Geometry.Point3DExt pA, Geometry.Point3DExt pB, double dEpsilon)
        {
            if (Utility.SameValue(pA.X, pB.X, dEpsilon) == false || Utility.SameValue(pA.Y, pB.Y, dEpsilon) == false ||
                Utility.SameValue(pA.Z, pB.Z, dEpsilon) == false || pA.HasZValue != pB.HasZValue)
                return false;
            return true;
        }

        /// <summary>
        /// XYZPoint wrapper: Z is ignored and the direction is taken in the XY plane.
        /// </summary>
        public static void Versore(XYZPoint p1, XYZPoint p2, out double dU, out double dV,
            out double dUP, out double dVP, out double dDist)
        {
            Versore(p1.X, p1.Y, p2.X, p2.Y, out dU, out dV, out dUP, out dVP, out dDist);
        }
        public static void Versore(Geometry.Point3D p1, Geometry.Point3D p2, out double dU, out double dV,
            out double dUP, out double dVP, out double dDist)
        {
            Versore(p1.X, p1.Y, p2.X, p2.Y, out dU, out dV, out dUP, out dVP, out dDist);
        }
        /// <summary>
        /// Gives the unit direction from point 1 to point 2 in dU, dV, its left-hand normal (the
        /// direction turned 90 degrees counterclockwise) in dUP, dVP, and the length in dDist. From
        /// (0,0) to (3,4): dU 0.6, dV 0.8, dUP -0.8, dVP 0.6, dDist 5. SegmentAngle, CalcArcAngles,
        /// XY2DistSq, DistSq2XY and CalcRectangleVertexes all build on these outputs.
        /// </summary>
        public static void Versore(double dX1, double dY1, double dX2, double dY2, out double dU, out double dV,
            out double dUP, out double dVP, out double dDist)
        {
            dU = dX2 - dX1;
            dV = dY2 - dY1;
            // dDist briefly holds the squared length, so the threshold below is on the square:
            // lengths up to about 0.000316 count as a single point.
            dDist = Math.Pow(dU, 2) + Math.Pow(dV, 2);
            if (dDist > 1e-7)
            {
                dDist = Math.Sqrt(dDist);
                dU = dU / dDist;
                dV = dV / dDist;
                dUP = -dV;
                dVP = dU;
                return;
            }
            // Coincident or nearly coincident points get the +X axis with a +Y normal and a zero
            // length, so callers never divide by a tiny length; SegmentAngle then yields 0 and
            // XY2DistSq reports failure.
            dU = 1;
            dV = 0;
            dUP = 0;
            dVP = 1;
            dDist = 0;
        }
        public static double Distance2D(XYZPoint p1, XYZPoint p2)
        {
            return Distance2D(p1.X, p1.Y, p2.X, p2.Y);
        }
        public static double Distance2D(Geometry.Point3D p1, Geometry.Point3D p2)
        {
            return Distance2D(p1.X, p1.Y, p2.X, p2.Y);
        }
        /// <summary>
        /// The d &gt; 0 test also turns a NaN sum into 0, since any comparison with NaN is false.
        /// </summary>
        public static double Distance2D(double dX1, double dY1, double dX2, double dY2)
        {
            double d = Math.Pow(dX1 - dX2, 2) + Math.Pow(dY1 - dY2, 2);
            if (d > 0)
                return Math.Sqrt(d);
            return 0;
        }

        /// <summary>
        /// Haversine great-circle distance on a sphere of radius EARTH_RADIUS. Math.Sin and
        /// Math.Cos take radians, so latitudes and longitudes must already be in radians; the
        /// result is in metres. Identical points give a = 0, c = 0 and a distance of 0.
        /// </summary>
        public static double Distance2DLatLng(double dlat1, double dlng1, double dlat2, double dlng2)
        {
            double dLat0 = dlat2 - dlat1;
            double dLng0 = dlng2 - dlng1;
            double a = Math.Sin(dLat0 / 2) * Math.Sin(dLat0 / 2) + Math.Cos(dlat1) * Math.Cos(dlat2) *
             Math.Sin(dLng0 / 2) * Math.Sin(dLng0 / 2);
            // Atan2 of sqrt(a) and sqrt(1 - a) yields the central angle; a = 1, for antipodal
            // points, gives Atan2(1, 0) = π/2 and so c = π.
            double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            double dist = EARTH_RADIUS * c;

            return dist;
        }

        /// <summary>
        /// If either point lacks Z the planar distance is returned instead; the return value does
        /// not say which of the two was measured.
        /// </summary>
        public static double Distance3D(XYZPoint p1, XYZPoint p2)
        {
            if (p1.Z.IsValue && p2.Z.IsValue)
                return Distance3D(p1.X, p1.Y, p1.Z.Value, p2.X, p2.Y, p2.Z.Value);
            return Distance2D(p1.X, p1.Y, p2.X, p2.Y);
        }
        public static double Distance3D(Geometry.Point3D p1, Geometry.Point3D p2)
        {
            return Distance3D(p1.X, p1.Y, p1.Z, p2.X, p2.Y, p2.Z);
        }
        public static double Distance3D(double dX1, double dY1, double dZ1, double dX2, double dY2, double dZ2)
        {
            double d = Math.Pow(dX1 - dX2, 2) + Math.Pow(dY1 - dY2, 2) + Math.Pow(dZ1 - dZ2, 2);
            if (d > 0)
                return Math.Sqrt(d);
            return 0;
        }
        /// <summary>
        /// Direction of the segment measured counterclockwise from +X, between 0 and 2π: from (0,0)
        /// to (0,-2) gives 3π/2. Coincident points give 0 through the Versore fallback.
        /// </summary>
        public static double SegmentAngle(double dX1, double dY1, double dX2, double dY2)
        {
            double dU, dV, dUP, dVP, dDist;
            Versore(dX1, dY1, dX2, dY2, out dU, out dV, out dUP, out dVP, out dDist);
            return Versore2Ang(dU, dV);
        }
        public static double SegmentAngle(XYZPoint p1, XYZPoint p2)
        {
            return SegmentAngle(p1.X, p1.Y, p2.X, p2.Y);
        }
        /// <summary>
        /// Bearing measured clockwise from +Y instead: because Versore2Azimut swaps the components,
        /// due north (0,1) gives 0 and due east (1,0) gives π/2.
        /// </summary>
        public static double SegmentAzimut(double dX1, double dY1, double dX2, double dY2)
        {
            double dU, dV, dUP, dVP, dDist;
            Versore(dX1, dY1, dX2, dY2, out dU, out dV, out dUP, out dVP, out dDist);
            return Versore2Azimut(dU, dV);
        }
        /// <summary>
        /// Z is averaged only when both ends have one; otherwise the midpoint gets Z 0 marked as
        /// absent.
        /// </summary>
        public static XYZPoint CalcMediumPoint(XYZPoint p1, XYZPoint p2)
        {
            XYZPoint p = new XYZPoint();
            p.X = (p1.X + p2.X) / 2;
            p.Y = (p1.Y + p2.Y) / 2;
            if (p1.Z.IsValue && p2.Z.IsValue)
            {
                p.Z.Value = (p1.Z.Value + p2.Z.Value) / 2;
                p.Z.IsValue = true;
            }
            else
            {
                p.Z.Value = 0;
                p.Z.IsValue = false;
            }
            return p;
        }

        /// <summary>
        /// Geometry.Point3D always has Z, so all three coordinates are averaged.
        /// </summary>
        public static Geometry.Point3D CalcMediumPoint(Geometry.Point3D p1, Geometry.Point3D p2)
        {
            Geometry.Point3D p = new Geometry.Point3D();
            p.X = (p1.X + p2.X) / 2;
            p.Y = (p1.Y + p2.Y) / 2;
            p.Z = (p1.Z + p2.Z) / 2;
            return p;
        }

        /// <summary>
        /// Atan2 returns values from -π to π; negative results are shifted by 2π so every direction
        /// maps to a value between 0 and 2π. When dU is exactly zero Atan2 is bypassed: dV ≥ 0,
        /// including a zero vector, gives π/2, and dV &lt; 0 gives 3π/2. Examples: (-1, 0) gives π,
        /// (0.6, -0.8) gives about 5.356.
        /// </summary>
        public static double Versore2Ang(double dU, double dV)
        {
            double dAng;

            if (dU != 0)
            {
                dAng = Math.Atan2(dV, dU);
                if (dAng < 0)
                    dAng += 2 * Math.PI;
            }
            else
            {
                dAng = Math.PI / 2;
                if (dV < 0)
                    dAng += Math.PI;
            }
            return dAng;
        }

        /// <summary>
        /// Swapping the arguments reflects the angle about the 45 degree line, turning the
        /// counterclockwise-from-X angle into a clockwise-from-Y bearing.
        /// </summary>
        public static double Versore2Azimut(double dU, double dV)
        {
            return Versore2Ang(dV, dU);
        }

        // Verifica se in 3 punti A, B, C c'e' orario o antiorario
        public static bool CheckClockwise(double dAX, double dAY, double dBX, double dBY, double dCX, double dCY)
        {
            // The expression is the z component of (B - A) × (C - A); a negative value means A, B,
            // C turn clockwise, and collinear points give 0 and return false. Math.Sign throws for
            // NaN, which the catch turns into false. Example: A (0,0), B (1,0), C (1,-1) give
            // 1·(-1) - 1·0 = -1, so true.
            try
            {
                return Math.Sign((dBX - dAX) * (dCY - dAY) - (dCX - dAX) * (dBY - dAY)) < 0;
            }
            catch
            {
                return false;
            }
        }

        //calcola l'angolo tra il segmento pA-pB e il segmento pC-pB
        public static double CalcAngle(XYZPoint pB, XYZPoint pA, XYZPoint pC)
        {
            // Angle at vertex pB between the rays to pA and pC, from Atan2 of their cross product
            // and dot product (dDet holds the dot product). The absolute value folds the result
            // into 0..π whatever the order of pA and pC: pA (1,0), pB (0,0), pC (0,1) give cross 1
            // and dot 0, so π/2. Only X and Y are used.
            double dDX1 = pA.X - pB.X;
            double dDY1 = pA.Y - pB.Y;
            double dDX2 = pC.X - pB.X;
            double dDY2 = pC.Y - pB.Y;
            double dDet = dDX1 * dDX2 + dDY1 * dDY2;
            return Math.Abs(Math.Atan2(dDX1 * dDY2 - dDY1 * dDX2, dDet));
        }
        /// <summary>
        /// Same computation on Geometry.Point3D; Z is ignored.
        /// </summary>
        public static double CalcAngle(Geometry.Point3D pB, Geometry.Point3D pA, Geometry.Point3D pC)
        {
            double dDX1 = pA.X - pB.X;
            double dDY1 = pA.Y - pB.Y;
            double dDX2 = pC.X - pB.X;
            double dDY2 = pC.Y - pB.Y;
            double dDet = dDX1 * dDX2 + dDY1 * dDY2;
            return Math.Abs(Math.Atan2(dDX1 * dDY2 - dDY1 * dDX2, dDet));
        }
        /// <summary>
        /// Starts from the unsigned angle and, when pA, pB, pC turn clockwise, replaces it with 2π
        /// minus the angle, passed through Utility.AdjustAngle, so the result tells the two sides
        /// of the turn apart. Example: pA (1,0), pB (0,0), pC (0,1) turn clockwise (cross -1), so
        /// π/2 becomes 3π/2 before AdjustAngle; swapping pA and pC keeps π/2.
        /// </summary>
        public static double CalcAngleClockwise(XYZPoint pB, XYZPoint pA, XYZPoint pC)
        {
            double dAng = CalcAngle(pB, pA, pC);
            if (CheckClockwise(pA.X, pA.Y, pB.X, pB.Y, pC.X, pC.Y))
                dAng = Utility.AdjustAngle(2 * Math.PI - dAng, AngleType.Radiant);
            return dAng;
        }
        public static double CalcAngleClockwise(Geometry.Point3D pB, Geometry.Point3D pA, Geometry.Point3D pC)
        {
            double dAng = CalcAngle(pB, pA, pC);
            if (CheckClockwise(pA.X, pA.Y, pB.X, pB.Y, pC.X, pC.Y))
                dAng = Utility.AdjustAngle(2 * Math.PI - dAng, AngleType.Radiant);
            return dAng;
        }
        //Aggiusta l'angolo in gradi sessadecimali in modo che i minuti e secondi non abbiano decimali
        public static string FormatInputAngle(string sValue, AzimuthMode azMode)
        {
            // Rewrites a compact degrees.minutesseconds entry into degree-minute-second form,
            // splitting the digits after the decimal separator two by two. With
            // StringConverter.DecimalSeparator being '.', "12.3045" becomes 12°30'45 and
            // "12.304567" becomes 12°30'45.67 followed by a seconds mark; the mark is added only
            // when decimals of seconds remain. Input that already contains '°', or has no
            // separator, passes through unchanged apart from the bearing handling.
            String sInput;
            Boolean bConvert = false;
            char chNS = '\0', chEW = '\0';

            // In north azimuth mode, if StringConverter.CheckBearing accepts the text (it receives
            // sValue by ref and may rewrite it), the first and last characters are taken as the
            // N/S and E/W letters and stripped; they are put back around the converted angle at
            // the end, with one space on each side.
            if (azMode == AzimuthMode.North && StringConverter.CheckBearing(AngleType.DMS, ref sValue))
            {
                sValue = sValue.Trim().ToUpper();
                int iLen = sValue.Length;
                // Three characters is the least that leaves something between the two letters;
                // shorter bearings are converted without letter handling.
                if (iLen > 2)
                {
                    bConvert = true;
                    chNS = sValue[0];
                    chEW = sValue[iLen - 1];
                    sValue = sValue.Substring(1, iLen - 2).Trim();
                }
            }
            int iPos = sValue.IndexOf(StringConverter.DecimalSeparator);
            int iPos2 = sValue.IndexOf('°');
            // A leading separator gets a 0 prepended so the degree part is never empty: ".3045" is
            // handled as "0.3045" and gives 0°30'45.
            if (iPos == 0)
            {
                sValue = "0" + sValue;
                iPos = sValue.IndexOf(StringConverter.DecimalSeparator);
            }
            // Splitting happens only when a separator exists and no degree sign has been typed; a
            // trailing separator such as "12." yields just 12°.
            if (iPos >= 0 && iPos2 < 0)
            {
                sInput = sValue.Substring(0, iPos) + "°";
                if (iPos + 1 < sValue.Length)
                {
                    sValue = sValue.Substring(iPos + 1);
                    // Fewer than two digits after the separator are appended raw after the degree
                    // sign with no minute mark, so "12.3" gives 12°3; a single digit left after
                    // the minutes is appended the same way.
                    if (sValue.Length >= 2)
                    {
                        sInput = sInput + sValue.Substring(0, 2) + "'";
                        sValue = sValue.Substring(2);
                        if (sValue.Length >= 2)
                        {
                            sInput = sInput + sValue.Substring(0, 2);
                            sValue = sValue.Substring(2);
                            if (sValue.Length > 0)
                                sInput = sInput + StringConverter.DecimalSeparator + sValue + "\"";
                        }
                        else
                            sInput = sInput + sValue;
                    }
                    else
                        sInput = sInput + sValue;
                }
            }
            else
                sInput = sValue;

            if (bConvert)
                sInput = chNS.ToString() + " " + sInput + " " + chEW.ToString();

            return sInput;
        }

        #endregion

        #region Computational geometry

        /// <summary>
        /// Reports whether a polyline crosses itself. Every segment i is tested against every other
        /// segment j with IntersectSegments, so the work grows with the square of the point count,
        /// and only segments between consecutive entries are tested, with no closing edge from the
        /// last point to the first. A hit counts only when it lies within both segments and is not
        /// within 0.01 on each axis of any of the four endpoints, so neighbouring segments may
        /// share their vertex and segments may touch at endpoints. Parallel or collinear segments
        /// give no crossing from IntersectSegments and are never reported. Lists with fewer than
        /// two points return false.
        /// </summary>
        public static bool CheckIntersections(List<XYZPoint> lstPnt)
        {
            bool bInt = false;
            bool bIntersect = false;
            XYZPoint[] pPoints = new XYZPoint[4];
            XYZPoint pInt = new XYZPoint();
            pInt.Z = new XDouble();
            for (int i = 0; i < lstPnt.Count - 1; i++)
            {
                pPoints[0] = lstPnt[i];
                pPoints[1] = lstPnt[i + 1];
                for (int j = 0; j < lstPnt.Count - 1; j++)
                {
                    // Skipping only j == i means each pair is tested twice, once in each order,
                    // and the neighbours i - 1 and i + 1 are tested too; their shared vertex is
                    // filtered by the endpoint check below.
                    if (j == i)
                        continue;
                    pPoints[2] = lstPnt[j];
                    pPoints[3] = lstPnt[j + 1];
                    if (IntersectSegments(pPoints[0].X, pPoints[0].Y,
                        pPoints[1].X, pPoints[1].Y,
                        pPoints[2].X, pPoints[2].Y,
                        pPoints[3].X, pPoints[3].Y,
                        out pInt.X, out pInt.Y, out bInt, out bIntersect))
                    {
                        // bInt and bIntersect are the within-first-segment and
                        // within-second-segment flags, each with IntersectSegments' 0.00001
                        // tolerance on the line parameter.
                        if (bInt && bIntersect)
                        {
                            for (int k = 0; k < 4; k++)
                            {
                                // The 0.01 tolerance is absolute, in coordinate units, and applied
                                // per axis by SamePoint2D.
                                if (SamePoint2D(pPoints[k], pInt, 0.01))
                                {
                                    bInt = false;
                                    bIntersect = false;
                                    break;
                                }
                            }
                            // A surviving hit ends the inner loop here and the outer loop below,
                            // so the first crossing found is enough.
                            if (bInt && bIntersect)
                                break;
                        }
                    }
                }
                if (bInt && bIntersect)
                    break;
            }
            return bInt && bIntersect;
        }
        /// <summary>
        /// Same search as the XYZPoint overload, with the intersection written into pInt through
        /// local doubles.
        /// </summary>
        public static bool CheckIntersections(List<Geometry.Point3D> lstPnt)
        {
            bool bInt = false;
            bool bIntersect = false;
            Geometry.Point3D[] pPoints = new Geometry.Point3D[4];
            Geometry.Point3D pInt = new Geometry.Point3D();
            for (int i = 0; i < lstPnt.Count - 1; i++)
            {
                pPoints[0] = lstPnt[i];
                pPoints[1] = lstPnt[i + 1];
                for (int j = 0; j < lstPnt.Count - 1; j++)
                {
                    if (j == i)
                        continue;
                    pPoints[2] = lstPnt[j];
                    pPoints[3] = lstPnt[j + 1];
                    double x, y;
                    if (IntersectSegments(pPoints[0].X, pPoints[0].Y,
                        pPoints[1].X, pPoints[1].Y,
                        pPoints[2].X, pPoints[2].Y,
                        pPoints[3].X, pPoints[3].Y,
                        out x, out y, out bInt, out bIntersect))
                    {
                        pInt.X = x;
                        pInt.Y = y;
                        if (bInt && bIntersect)
                        {
                            for (int k = 0; k < 4; k++)
                            {
                                if (SamePoint2D(pPoints[k], pInt, 0.01))
                                {
                                    bInt = false;
                                    bIntersect = false;
                                    break;
                                }
                            }
                            if (bInt && bIntersect)
                                break;
                        }
                    }
                }
                if (bInt && bIntersect)
                    break;
            }
            return bInt && bIntersect;
        }
        /// <summary>
        /// Measures a polyline or polygon whose segments may be circular arcs given by bulges,
        /// returning area, 2D perimeter, 3D perimeter and a mean vertex. Coordinates are first
        /// shifted so the first vertex is at the origin, keeping the products in the area sums
        /// small; the mean is shifted back at the end. The result is true only when there are at
        /// least two points and CheckIntersections finds no self-crossing, but all outputs are
        /// filled either way. lstBulge[i] describes the segment from vertex i to vertex i + 1 and
        /// is read only when its count equals the point count after closing; otherwise every
        /// segment is straight.
        /// </summary>
        public static bool CalcArea(List<XYZPoint> lstPntMain, List<double> lstBulge, bool bCalcArea,
            out double dArea, out double dPerimeter, out XDouble dPerimeter3D, out XYZPoint pPntBar)
        {
            bool bRes = false;
            dArea = 0;
            dPerimeter = 0;
            // The 3D perimeter starts valid; a straight segment with an endpoint lacking Z zeroes
            // it and marks it absent.
            dPerimeter3D.Value = 0;
            dPerimeter3D.IsValue = true;
            // The mean starts at zero with no Z; its Z becomes valid once a vertex with Z is added
            // while the 3D perimeter is still valid.
            pPntBar = new XYZPoint(0.0, 0.0, 0.0, false);
            if (lstPntMain.Count > 1)
            {
                XYZPoint pFirst = lstPntMain[0];
                List<XYZPoint> lstPnt = new List<XYZPoint>();
                foreach (XYZPoint pt in lstPntMain)
                {
                    XYZPoint p = pt;
                    // Z is shifted by the first vertex's Z.Value even when either point has no Z;
                    // each point keeps its own IsValue flag.
                    lstPnt.Add(new XYZPoint(p.X - pFirst.X, p.Y - pFirst.Y, p.Z.Value - pFirst.Z.Value, p.Z.IsValue));
                }
                // The crossing test runs on the shifted list before any closing point is appended,
                // so it covers only the segments given, not the edge from the last point back to
                // the first.
                bool bCheckInt = !CheckIntersections(lstPnt);
                bool bClosed = false;
                // When an area is wanted and the ring is open (first and last differ by more than
                // 0.0001 on an axis), the first point is appended and a zero bulge is added to the
                // caller's lstBulge; both are removed after the loop, so the caller's list ends
                // with its original count.
                if (bCalcArea)
                {
                    if (SamePoint2D(lstPnt[0], lstPnt[lstPnt.Count - 1], 0.0001) == false)
                    {
                        lstPnt.Add(lstPnt[0]);
                        if (lstBulge != null)
                            lstBulge.Add(0);
                        bClosed = true;
                    }
                }
                double dBulge = 0;
                double dSommaAB = 0;
                double dSommaBA = 0;
                double dSommaArea = 0;
                double dXc, dYc, dR, dAng1, dAng2, dFreccia, dCorda;
                bool bOra;
                XYZPoint pP2 = new XYZPoint();
                for (int i = 0; i < lstPnt.Count; i++)
                {
                    // The appended closing segment adds to the area sums but is skipped for both
                    // perimeters, which therefore measure the line as given.
                    bool bLastPnt = bClosed && i == lstPnt.Count - 1;
                    XYZPoint pP1 = lstPnt[i];
                    if (i > 0)
                    {
                        // dCorda is the full chord between the previous vertex pP2 and the current
                        // vertex pP1.
                        dCorda = Distance2D(pP1.X, pP1.Y, pP2.X, pP2.Y);
                        // Shoelace sums: dSommaAB - dSommaBA accumulates x(prev)·y(cur) -
                        // x(cur)·y(prev), twice the signed area, positive for counterclockwise
                        // order. For (0,0), (1,0), (1,1), (0,1) closed back to (0,0) the sums are
                        // 2 and 0, giving an area of 1.
                        dSommaAB += pP2.X * pP1.Y;
                        dSommaBA += pP1.X * pP2.Y;
                        // dBulge is the value stored for the previous vertex, so it belongs to
                        // this segment; zero means a straight segment.
                        if (dBulge == 0)
                        {
                            if (!bLastPnt)
                            {
                                dPerimeter += dCorda;
                                if (dPerimeter3D.IsValue && pP2.Z.IsValue && pP1.Z.IsValue)
                                    dPerimeter3D.Value += Distance3D(pP2.X, pP2.Y, pP2.Z.Value, pP1.X, pP1.Y, pP1.Z.Value);
                                else
                                {
                                    dPerimeter3D.Value = 0;
                                    dPerimeter3D.IsValue = false;
                                }
                            }
                        }
                        else
                        {
                            if (BulgeToArc(pP2.X, pP2.Y, pP1.X, pP1.Y, dBulge, out dXc, out dYc, out dR, out dAng1, out dAng2, out bOra))
                            {
                                dFreccia = BulgeToFreccia(pP2.X, pP2.Y, pP1.X, pP1.Y, dBulge, out bOra);
                                // Adds the area between arc and chord: the sector area from
                                // CalcArcArea minus the triangle from the centre to the chord,
                                // whose height is taken as dR minus |dFreccia|. The term carries
                                // the bulge sign, so counterclockwise (positive) arcs add and
                                // clockwise arcs subtract before the winding of the ring is
                                // applied below.
                                dSommaArea += (CalcArcArea(dAng1, dAng2, dR, bOra) - (dR - Math.Abs(dFreccia)) * dCorda / 2) * Math.Sign(dBulge);

                                if (!bLastPnt)
                                {
                                    // The 2D perimeter takes the arc length in place of the chord.
                                    dPerimeter += CalcArcLength(dAng1, dAng2, dR, bOra);
                                    // 3D length of an arc: the arc midpoint gets the mean of the
                                    // two end heights (Interpolate at half the chord), a plane is
                                    // fitted through start, midpoint and end, the three points are
                                    // projected into that plane's 2D frame, and the arc of the
                                    // circle through them is measured there. dXc, dYc, dR and bOra
                                    // are overwritten by this plane-local circle.
                                    XYZPoint pM = Maths.CalcArcMediumPoint(new XYZPoint(dXc, dYc, 0, true), dR, dAng1, dAng2);
                                    pM.Z.Value = Interpolate(0, pP2.Z.Value, dCorda, pP1.Z.Value, dCorda / 2);

                                    Geometry.Plane plane = new Geometry.Plane(pP2, pM, pP1);
                                    Geometry.Point2D p2DC = plane.Project(Geometry.Utility.XYZPoint2Point3D(pP2));
                                    Geometry.Point2D p2DM = plane.Project(Geometry.Utility.XYZPoint2Point3D(pM));
                                    Geometry.Point2D p2DP = plane.Project(Geometry.Utility.XYZPoint2Point3D(pP1));
                                    Points2Circle(p2DC.X, p2DC.Y, p2DM.X, p2DM.Y, p2DP.X, p2DP.Y, out dXc, out dYc, out dR);
                                    bOra = Maths.CheckClockwise(p2DC.X, p2DC.Y, p2DM.X, p2DM.Y, p2DP.X, p2DP.Y);
                                    dPerimeter3D.Value += Maths.CalcArcLength(dXc, dYc, p2DC.X, p2DC.Y, p2DP.X, p2DP.Y, dR, bOra);
                                }
                            }
                        }
                        // Each vertex after the first is added; the first is the shifted origin,
                        // with zero X and Y, so nothing is lost.
                        pPntBar.X += pP1.X;
                        pPntBar.Y += pP1.Y;
                        if (dPerimeter3D.IsValue && pP1.Z.IsValue)
                        {
                            pPntBar.Z.IsValue = true;
                            pPntBar.Z.Value += pP1.Z.Value;
                        }
                    }
                    pP2 = pP1;
                    // The bulge read after handling vertex i applies to the following segment,
                    // from i to i + 1; the value stored for the last vertex is never used.
                    if (lstBulge != null && lstBulge.Count == lstPnt.Count)
                        dBulge = lstBulge[i];
                    else
                        dBulge = 0;
                }
                // The sum is divided by Count - 1, the number of distinct vertices when the ring
                // is closed, whether by the appended point or because the caller repeated the
                // first vertex. For the square (0,0), (1,0), (1,1), (0,1) with the appended
                // closing point, (2,2) over 4 gives (0.5, 0.5).
                pPntBar.X = pPntBar.X / (lstPnt.Count - 1) + pFirst.X;
                pPntBar.Y = pPntBar.Y / (lstPnt.Count - 1) + pFirst.Y;
                if (pPntBar.Z.IsValue)
                    pPntBar.Z.Value = pPntBar.Z.Value / (lstPnt.Count - 1) + pFirst.Z.Value;

                // A negative signed sum means clockwise order, and the arc term is then
                // subtracted; in either winding an arc that bulges away from the interior enlarges
                // the area and one that bulges inward reduces it.
                if (dSommaAB - dSommaBA < 0)
                    dArea = Math.Abs((dSommaAB - dSommaBA) / 2) - dSommaArea;
                else
                    dArea = Math.Abs((dSommaAB - dSommaBA) / 2) + dSommaArea;
                // Removes the temporary closing point and zero bulge; removing from lstPnt touches
                // only the local copy.
                if (bClosed)
                {
                    lstPnt.RemoveAt(lstPnt.Count - 1);
                    if (lstBulge != null)
                        lstBulge.RemoveAt(lstBulge.Count - 1);
                }
                bRes = bCheckInt;
            }
            return bRes;
        }
        /// <summary>
        /// Same measurement without the winding output.
        /// </summary>
        public static bool CalcArea(List<Geometry.Point3D> lstPntMain, List<double> lstBulge, bool bCalcArea,
            out double dArea, out double dPerimeter, out XDouble dPerimeter3D, out Geometry.Point3D pPntBar)
        {
            bool bClockwise;
            return CalcArea(lstPntMain, lstBulge, bCalcArea, out dArea, out dPerimeter, out dPerimeter3D, out pPntBar, out bClockwise);
        }
        /// <summary>
        /// Same measurement for Geometry.Point3D, plus bClockwiseDirection, true when the shoelace
        /// sum is negative. Unlike the XYZPoint version, a single point is accepted, every Z counts
        /// so the 3D perimeter is never marked absent, and the arc midpoint for the 3D length is
        /// found with DistSq2XY from the half chord and the sagitta rather than from the arc
        /// angles.
        /// </summary>
        public static bool CalcArea(List<Geometry.Point3D> lstPntMain, List<double> lstBulge, bool bCalcArea,
            out double dArea, out double dPerimeter, out XDouble dPerimeter3D, out Geometry.Point3D pPntBar,
            out bool bClockwiseDirection)
        {
            bool bRes = false;
            dArea = 0;
            dPerimeter = 0;
            dPerimeter3D.Value = 0;
            dPerimeter3D.IsValue = true;
            bClockwiseDirection = false;
            pPntBar = new Geometry.Point3D(0.0, 0.0, 0); ;
            if (lstPntMain.Count > 0)
            {
                Geometry.Point3D pFirst = lstPntMain[0];
                List<Geometry.Point3D> lstPnt = new List<Geometry.Point3D>();
                foreach (Geometry.Point3D p in lstPntMain)
                {
                    lstPnt.Add(new Geometry.Point3D(p.X - pFirst.X, p.Y - pFirst.Y, p.Z - pFirst.Z));
                }
                bool bCheckInt = !CheckIntersections(lstPnt);
                bool bClosed = false;
                if (bCalcArea)
                {
                    if (SamePoint2D(lstPnt[0], lstPnt[lstPnt.Count - 1], 0.0001) == false)
                    {
                        lstPnt.Add(lstPnt[0]);
                        if (lstBulge != null)
                            lstBulge.Add(0);
                        bClosed = true;
                    }
                }
                double dBulge = 0;
                double dSommaAB = 0;
                double dSommaBA = 0;
                double dSommaArea = 0;
                double dXc, dYc, dR, dAng1, dAng2, dFreccia, dCorda;
                bool bOra;
                Geometry.Point3D pP2 = new Geometry.Point3D();
                for (int i = 0; i < lstPnt.Count; i++)
                {
                    bool bLastPnt = bClosed && i == lstPnt.Count - 1;
                    Geometry.Point3D pP1 = lstPnt[i];
                    if (i > 0)
                    {
                        dCorda = Distance2D(pP1.X, pP1.Y, pP2.X, pP2.Y);
                        dSommaAB += pP2.X * pP1.Y;
                        dSommaBA += pP1.X * pP2.Y;
                        if (dBulge == 0)
                        {
                            if (!bLastPnt)
                            {
                                dPerimeter += dCorda;
                                dPerimeter3D.Value += Distance3D(pP2.X, pP2.Y, pP2.Z, pP1.X, pP1.Y, pP1.Z);
                            }
                        }
                        else
                        {
                            if (BulgeToArc(pP2.X, pP2.Y, pP1.X, pP1.Y, dBulge, out dXc, out dYc, out dR, out dAng1, out dAng2, out bOra))
                            {
                                if (!bLastPnt)
                                {
                                    dPerimeter += CalcArcLength(dAng1, dAng2, dR, bOra);
                                }
                                dFreccia = BulgeToFreccia(pP2.X, pP2.Y, pP1.X, pP1.Y, dBulge, out bOra);
                                dSommaArea += (CalcArcArea(dAng1, dAng2, dR, bOra) - (dR - Math.Abs(dFreccia)) * dCorda / 2) * Math.Sign(dBulge);
                                if (!bLastPnt)
                                {
                                    double dXm, dYm, dDxm, dDym, dRc;
                                    // DistSq2XY at half the chord with offset dFreccia to the
                                    // right of the chord direction gives the arc midpoint, the
                                    // same construction BulgeToArc uses.
                                    DistSq2XY(pP2.X, pP2.Y, pP1.X, pP1.Y, dCorda / 2, dFreccia, out dXm, out dYm, out dDxm, out dDym);
                                    Geometry.Point3D pM = new Geometry.Point3D(dXm, dYm, Interpolate(0, pP2.Z, dCorda, pP1.Z, dCorda / 2));
                                    Geometry.Plane plane = new Geometry.Plane(Geometry.Utility.Point3D2XYZPoint(pP2), Geometry.Utility.Point3D2XYZPoint(pM), Geometry.Utility.Point3D2XYZPoint(pP1));
                                    Geometry.Point2D p2DC = plane.Project(pP2);
                                    Geometry.Point2D p2DM = plane.Project(pM);
                                    Geometry.Point2D p2DP = plane.Project(pP1);
                                    // dRc and bOra3D hold the plane-local circle so that dR and
                                    // bOra from the 2D arc are not overwritten.
                                    Points2Circle(p2DC.X, p2DC.Y, p2DM.X, p2DM.Y, p2DP.X, p2DP.Y, out dXc, out dYc, out dRc);
                                    bool bOra3D = Maths.CheckClockwise(p2DC.X, p2DC.Y, p2DM.X, p2DM.Y, p2DP.X, p2DP.Y);
                                    dPerimeter3D.Value += Maths.CalcArcLength(dXc, dYc, p2DC.X, p2DC.Y, p2DP.X, p2DP.Y, dRc, bOra3D);
                                }
                            }
                        }
                        pPntBar.X += pP1.X;
                        pPntBar.Y += pP1.Y;
                        pPntBar.Z += pP1.Z;
                    }
                    pP2 = pP1;
                    if (lstBulge != null && lstBulge.Count == lstPnt.Count)
                        dBulge = lstBulge[i];
                    else
                        dBulge = 0;
                }
                pPntBar.X = pPntBar.X / (lstPnt.Count - 1) + pFirst.X;
                pPntBar.Y = pPntBar.Y / (lstPnt.Count - 1) + pFirst.Y;
                pPntBar.Z = pPntBar.Z / (lstPnt.Count - 1) + pFirst.Z;
                // Negative twice-signed area means clockwise vertex order.
                if (dSommaAB - dSommaBA < 0)
                {
                    bClockwiseDirection = true;
                    dArea = Math.Abs((dSommaAB - dSommaBA) / 2) - dSommaArea;
                }
                else
                {
                    bClockwiseDirection = false;
                    dArea = Math.Abs((dSommaAB - dSommaBA) / 2) + dSommaArea;
                }
                if (bClosed)
                {
                    lstPnt.RemoveAt(lstPnt.Count - 1);
                    if (lstBulge != null)
                        lstBulge.RemoveAt(lstBulge.Count - 1);
                }
                bRes = bCheckInt;
            }
            return bRes;
        }
        /// <summary>
        /// Rise over horizontal run, e.g. (0,0,10) to (3,4,12) gives 2 / 5 = 0.4. A run that
        /// Utility.IsZero treats as zero at tolerance 0.01 returns 0 instead of dividing, and
        /// Z.Value is used whether or not it is valid.
        /// </summary>
        public static double CalcSlope(XYZPoint p1, XYZPoint p2)
        {
            double dDist = Distance2D(p1, p2);
            if (Utility.IsZero(dDist, 0.01))
                return 0;
            return (p2.Z.Value - p1.Z.Value) / dDist;
        }
        public static double CalcSlope(Geometry.Point3D p1, Geometry.Point3D p2)
        {
            double dDist = Distance2D(p1, p2);
            if (Utility.IsZero(dDist, 0.01))
                return 0;
            return (p2.Z - p1.Z) / dDist;
        }

        /// <summary>
        /// dCorda here is half the chord, the distance from the first point to the midpoint, so the
        /// result is half-chord times bulge: the signed sagitta, the arc's height above its chord.
        /// A chord of 2 with bulge 1 gives 1, a semicircle of radius 1; bulge 0.5 gives 0.5.
        /// Negative bulges mean clockwise arcs and give a negative sagitta.
        /// </summary>
        public static double BulgeToFreccia(double dX1, double dY1, double dX2, double dY2, double dBulge, out bool bClockwise)
        {
            double dXm = (dX1 + dX2) / 2;
            double dYm = (dY1 + dY2) / 2;
            double dCorda = Distance2D(dX1, dY1, dXm, dYm);
            bClockwise = dBulge < 0;
            return dCorda * dBulge;
        }
        /// <summary>
        /// Rebuilds an arc from its endpoints and bulge: the chord midpoint moved by the signed
        /// sagitta to the right of the chord direction lies on the arc, and Points2Circle fits the
        /// circle through start, that point and end. From (0,0) to (2,0) with bulge 1 the arc point
        /// is (1,-1), the centre (1,0), the radius 1, and the angles π and 2π after
        /// CorrectArcAngles. A zero bulge makes the three points collinear, so Points2Circle fails
        /// and every output is zeroed with false.
        /// </summary>
        public static bool BulgeToArc(double dX1, double dY1, double dX2, double dY2, double dBulge,
            out double dXc, out double dYc, out double dRadius, out double dAng1, out double dAng2,
            out bool bClockwise)
        {
            // Works relative to the first point; only the centre needs shifting back, because
            // radius and angles do not depend on translation.
            double x0 = dX1, y0 = dY1;
            dX1 -= x0; dY1 -= y0;
            dX2 -= x0; dY2 -= y0;

            double dXm = (dX1 + dX2) / 2;
            double dYm = (dY1 + dY2) / 2;
            double dCorda = Distance2D(dX1, dY1, dXm, dYm);
            double dFreccia = dCorda * dBulge;
            bClockwise = dBulge < 0;

            double dXp, dYp, dDx, dDy;
            // DistSq2XY receives the half chord as the distance along the chord, so its foot point
            // is the chord midpoint.
            DistSq2XY(dX1, dY1, dX2, dY2, dCorda, dFreccia, out dXp, out dYp, out dDx, out dDy);

            if (Points2Circle(dX1, dY1, dXp, dYp, dX2, dY2, out dXc, out dYc, out dRadius))
            {
                CalcArcAngles(dXc, dYc, dX1, dY1, dX2, dY2, dRadius, bClockwise, out dAng1, out dAng2);

                dXc += x0; dYc += y0;

                return true;
            }
            else
            {
                dXc = 0;
                dYc = 0;
                dRadius = 0;
                dAng1 = 0;
                dAng2 = 0;
                bClockwise = false;
                return false;
            }
        }

        /// <summary>
        /// Angles from the centre to each endpoint, each between 0 and 2π from Versore2Ang, then
        /// ordered for the arc's direction by CorrectArcAngles.
        /// </summary>
        public static void CalcArcAngles(double dXc, double dYc, double dX1, double dY1, double dX2, double dY2, double dRadius, bool bClockwise,
            out double dAng1, out double dAng2)
        {
            double dU, dV, dUP, dVP, dDist;
            Versore(dXc, dYc, dX1, dY1, out dU, out dV, out dUP, out dVP, out dDist);
            dAng1 = Versore2Ang(dU, dV);
            Versore(dXc, dYc, dX2, dY2, out dU, out dV, out dUP, out dVP, out dDist);
            dAng2 = Versore2Ang(dU, dV);
            CorrectArcAngles(bClockwise, ref dAng1, ref dAng2);
        }

        /// <summary>
        /// Puts dAng2 past dAng1 in the sweep direction, above it for counterclockwise arcs and
        /// below it for clockwise ones, by shifting dAng2 one full turn; dAng1 never changes.
        /// Afterwards (dAng1 + dAng2) / 2 is the angle of the arc midpoint, which
        /// CalcArcMediumPoint and CheckIntersectionArcRect use. Example: counterclockwise from 3π/2
        /// to 0 becomes 3π/2 to 2π with midpoint angle 7π/4; unshifted, the average 3π/4 lies on
        /// the opposite side.
        /// </summary>
        public static void CorrectArcAngles(bool bClockwise,
            ref double dAng1, ref double dAng2)
        {
            if (bClockwise)
            {
                if (dAng2 > dAng1)
                    dAng2 = dAng2 - 2 * Math.PI;
            }
            else
            {
                if (dAng2 < dAng1)
                    dAng2 = dAng2 + 2 * Math.PI;
            }
        }

        //Da tre punti che non giacciono sullo stesso segmento calcolo Centro e Raggio di una circonferenza
        public static bool Points2Circle(double dX1, double dY1, double dX2, double dY2, double dX3, double dY3,
            out double dXc, out double dYc, out double dRadius)
        {
            // The centre is equidistant from all three points, which gives two linear equations,
            // the perpendicular bisectors of 1-2 and 2-3, solved by Cramer's rule with determinant
            // dDet. The points are first shifted so point 1 is at the origin, reducing rounding. A
            // determinant within 0.000001 of zero, for collinear or repeated points, returns false
            // with zero centre and radius. Example: (0,0), (1,-1), (2,0) give dA -1, dB -1, dDet
            // 2, centre (1,0) and radius 1.
            dXc = 0;
            dYc = 0;
            dRadius = 0;
            bool bSuccess = false;

            // The shift reuses the class-wide origin fields, and ResetOrigin below clears them, so
            // an origin set by a caller for CalcPlane or CalcPlaneElevation does not survive a
            // call to this method.
            SetOrigin(dX1, dY1);
            dX1 = dX1 - m_dOriginX;
            dY1 = dY1 - m_dOriginY;
            dX2 = dX2 - m_dOriginX;
            dY2 = dY2 - m_dOriginY;
            dX3 = dX3 - m_dOriginX;
            dY3 = dY3 - m_dOriginY;

            double dP2 = dX2 * dX2 + dY2 * dY2;
            double dA = (dX1 * dX1 + dY1 * dY1 - dP2) / 2;
            double dB = (dP2 - dX3 * dX3 - dY3 * dY3) / 2;
            double dDet = (dX1 - dX2) * (dY2 - dY3) - (dX2 - dX3) * (dY1 - dY2);
            if (!Utility.IsZero(dDet, 0.000001))
            {
                dDet = 1 / dDet;
                dXc = (dA * (dY2 - dY3) - dB * (dY1 - dY2)) * dDet;
                dYc = ((dX1 - dX2) * dB - (dX2 - dX3) * dA) * dDet;
                // The radius is measured to point 1, which sits at the origin in the shifted
                // frame.
                dRadius = Math.Sqrt((dXc - dX1) * (dXc - dX1) + (dYc - dY1) * (dYc - dY1));
                dXc = dXc + m_dOriginX;
                dYc = dYc + m_dOriginY;
                bSuccess = true;
            }

            ResetOrigin();

            return bSuccess;
        }

        //Verifica intersezione tra cerchio e rettangolo
        public static bool CheckIntersectionCircleRect(bool bFullIncluded, XYZPoint pCenter, double dRadius, RectangleD rect)
        {
            return CheckIntersectionCircleRect(bFullIncluded, pCenter.X, pCenter.Y, dRadius, rect);
        }
        public static bool CheckIntersectionCircleRect(bool bFullIncluded, Geometry.Point3D pCenter, double dRadius, RectangleD rect)
        {
            return CheckIntersectionCircleRect(bFullIncluded, pCenter.X, pCenter.Y, dRadius, rect);
        }
        /// <summary>
        /// First tests whether the circle's bounding square lies inside rect, which returns true
        /// whatever bFullIncluded is. Otherwise, when partial overlap is allowed, the result is
        /// true only if at least one rectangle corner is within dRadius of the centre and at least
        /// one is farther, so a rectangle wholly inside the circle gives false. rect must have X1 ≤
        /// X2 and Y1 ≤ Y2, as PointInRectangle reads X1 and Y1 as the minima.
        /// </summary>
        public static bool CheckIntersectionCircleRect(bool bFullIncluded, double X, double Y, double dRadius, RectangleD rect)
        {
            bool bRes = false;
            if (PointInRectangle(X - dRadius, Y - dRadius, rect) && PointInRectangle(X + dRadius, Y + dRadius, rect))
                bRes = true;
            else if (!bFullIncluded)
            {
                bool bInternal = false, bExternal = false;
                double dDist;
                for (int i = 0; i < 4; i++)
                {
                    if (i == 0)
                        dDist = Distance2D(X, Y, rect.X1, rect.Y1);
                    else if (i == 1)
                        dDist = Distance2D(X, Y, rect.X2, rect.Y1);
                    else if (i == 2)
                        dDist = Distance2D(X, Y, rect.X2, rect.Y2);
                    else if (i == 3)
                        dDist = Distance2D(X, Y, rect.X1, rect.Y2);
                    else
                        dDist = 0;
                    if (dDist > dRadius && bExternal == false)
                        bExternal = true;
                    if (dDist <= dRadius && bInternal == false)
                        bInternal = true;
                    if (bInternal && bExternal)
                        break;
                }
                bRes = bInternal && bExternal;
            }
            return bRes;
        }
        //Verifica intersezione tra arco e rettangolo
        public static bool CheckIntersectionArcRect(bool bCompleteIn, XYZPoint pCenter, double dRadius, double dAng1, double dAng2, bool bClockwise, RectangleD rect)
        {
            // The arc counts as fully inside when both ends and the point at the mean angle are
            // inside rect; that point is the arc midpoint only when the angles are ordered as
            // CorrectArcAngles leaves them. Otherwise, if partial overlap is allowed, each of the
            // four sides, going from corner (X1,Y1) through (X2,Y1), (X2,Y2) and (X1,Y2), is
            // intersected with the arc by IntersectSegmentArc, and the first side where a returned
            // point lies within the side gives true.
            bool bRes = false;
            XYZPoint pPa, pPb;
            CalcArcExtremePoints(pCenter, dRadius, dAng1, dAng2, out pPa, out pPb);
            XYZPoint pP;
            double dAngM = (dAng2 + dAng1) / 2;

            pP.X = pCenter.X + dRadius * Math.Cos(dAngM);
            pP.Y = pCenter.Y + dRadius * Math.Sin(dAngM);
            pP.Z = pCenter.Z;

            bool bA = PointInRectangle(pPa, rect);
            bool bB = PointInRectangle(pPb, rect);
            bool bP = PointInRectangle(pP, rect);
            if (bA && bB && bP)
                bRes = true;
            else if (!bCompleteIn)
            {
                for (int i = 0; i < 4; i++)
                {
                    int iRes = 0;
                    bool bIntAB1Sw = false;
                    bool bIntAB2Sw = false;
                    double dXIntAB1 = 0;
                    double dYIntAB1 = 0;
                    double dXIntAB2 = 0;
                    double dYIntAB2 = 0;
                    if (i == 0)
                    {
                        iRes = IntersectSegmentArc(rect.X1, rect.Y1, rect.X2, rect.Y1, pCenter.X, pCenter.Y, dRadius, dAng1, dAng2, bClockwise, out dXIntAB1, out dYIntAB1, out bIntAB1Sw, out dXIntAB2, out dYIntAB2, out bIntAB2Sw);
                    }
                    else if (i == 1)
                    {
                        iRes = IntersectSegmentArc(rect.X2, rect.Y1, rect.X2, rect.Y2, pCenter.X, pCenter.Y, dRadius, dAng1, dAng2, bClockwise, out dXIntAB1, out dYIntAB1, out bIntAB1Sw, out dXIntAB2, out dYIntAB2, out bIntAB2Sw);
                    }
                    else if (i == 2)
                    {
                        iRes = IntersectSegmentArc(rect.X2, rect.Y2, rect.X1, rect.Y2, pCenter.X, pCenter.Y, dRadius, dAng1, dAng2, bClockwise, out dXIntAB1, out dYIntAB1, out bIntAB1Sw, out dXIntAB2, out dYIntAB2, out bIntAB2Sw);
                    }
                    else
                    {
                        iRes = IntersectSegmentArc(rect.X1, rect.Y2, rect.X1, rect.Y1, pCenter.X, pCenter.Y, dRadius, dAng1, dAng2, bClockwise, out dXIntAB1, out dYIntAB1, out bIntAB1Sw, out dXIntAB2, out dYIntAB2, out bIntAB2Sw);
                    }
                    // When iRes ≥ 1 slot 1 always holds a point on the arc, because
                    // IntersectSegmentArc moves a lone survivor there; the flags tell whether it
                    // also lies on the side.
                    if (iRes >= 1)
                        bRes = (bIntAB1Sw) || (iRes >= 2 && bIntAB2Sw);
                    if (bRes)
                        break;
                }
            }
            return bRes;
        }
        /// <summary>
        /// Same test for Geometry.Point3D.
        /// </summary>
        public static bool CheckIntersectionArcRect(bool bCompleteIn, Geometry.Point3D pCenter, double dRadius, double dAng1, double dAng2, bool bClockwise, RectangleD rect)
        {
            bool bRes = false;
            Geometry.Point3D pPa = new Geometry.Point3D(), pPb = new Geometry.Point3D();
            CalcArcExtremePoints(pCenter, dRadius, dAng1, dAng2, out pPa, out pPb);
            Geometry.Point3D pP = new Geometry.Point3D();
            double dAngM = (dAng2 + dAng1) / 2;

            pP.X = pCenter.X + dRadius * Math.Cos(dAngM);
            pP.Y = pCenter.Y + dRadius * Math.Sin(dAngM);
            pP.Z = pCenter.Z;

            bool bA = PointInRectangle(pPa, rect);
            bool bB = PointInRectangle(pPb, rect);
            bool bP = PointInRectangle(pP, rect);
            if (bA && bB && bP)
                bRes = true;
            else if (!bCompleteIn)
            {
                for (int i = 0; i < 4; i++)
                {
                    int iRes = 0;
                    bool bIntAB1Sw = false;
                    bool bIntAB2Sw = false;
                    double dXIntAB1 = 0;
                    double dYIntAB1 = 0;
                    double dXIntAB2 = 0;
                    double dYIntAB2 = 0;
                    if (i == 0)
                    {
                        iRes = IntersectSegmentArc(rect.X1, rect.Y1, rect.X2, rect.Y1, pCenter.X, pCenter.Y, dRadius, dAng1, dAng2, bClockwise, out dXIntAB1, out dYIntAB1, out bIntAB1Sw, out dXIntAB2, out dYIntAB2, out bIntAB2Sw);
                    }
                    else if (i == 1)
                    {
                        iRes = IntersectSegmentArc(rect.X2, rect.Y1, rect.X2, rect.Y2, pCenter.X, pCenter.Y, dRadius, dAng1, dAng2, bClockwise, out dXIntAB1, out dYIntAB1, out bIntAB1Sw, out dXIntAB2, out dYIntAB2, out bIntAB2Sw);
                    }
                    else if (i == 2)
                    {
                        iRes = IntersectSegmentArc(rect.X2, rect.Y2, rect.X1, rect.Y2, pCenter.X, pCenter.Y, dRadius, dAng1, dAng2, bClockwise, out dXIntAB1, out dYIntAB1, out bIntAB1Sw, out dXIntAB2, out dYIntAB2, out bIntAB2Sw);
                    }
                    else
                    {
                        iRes = IntersectSegmentArc(rect.X1, rect.Y2, rect.X1, rect.Y1, pCenter.X, pCenter.Y, dRadius, dAng1, dAng2, bClockwise, out dXIntAB1, out dYIntAB1, out bIntAB1Sw, out dXIntAB2, out dYIntAB2, out bIntAB2Sw);
                    }
                    if (iRes >= 1)
                        bRes = (bIntAB1Sw) || (iRes >= 2 && bIntAB2Sw);
                    if (bRes)
                        break;
                }
            }
            return bRes;
        }

            //Da un punto fuori circonferenza trova l'intersezione tra circonferenza e retta tangente
            public static int PointTangentCircle(XYZPoint pCenter, double dRadius, XYZPoint pExtPoint,
            out XYZPoint pTang1, out XYZPoint pTang2)
        {
            // Tangent points from an external point: the tangent length is sqrt(d² - r²), and the
            // tangent points are where the given circle meets a circle of that radius around the
            // external point. Centre (0,0), radius 3, external (5,0): tangent length 4, and
            // IntersectCircles returns 2 with (1.8,-2.4) and (1.8,2.4). A point inside the circle
            // returns 0 with default points; a point on it gives tangent length 0, which
            // IntersectCircles reports as 1 through its outer-tangency test.
            int iRes = 0;
            pTang1 = new XYZPoint();
            pTang2 = new XYZPoint();
            double dX = pCenter.X - pExtPoint.X;
            double dY = pCenter.Y - pExtPoint.Y;
            double dDist2 = (dX * dX) + (dY * dY);
            if (dDist2 >= dRadius * dRadius)
            {
                double dTgLenght = Math.Sqrt(dDist2 - dRadius * dRadius);
                iRes = IntersectCircles(pCenter, dRadius, pExtPoint, dTgLenght, out pTang1, out pTang2);
            }
            return iRes;
        }
        //Da un punto fuori circonferenza trova l'intersezione tra circonferenza e retta tangente
        public static int PointTangentCircle(Geometry.Point3D pCenter, double dRadius, Geometry.Point3D pExtPoint,
            out Geometry.Point3D pTang1, out Geometry.Point3D pTang2)
        {
            // Same construction for Geometry.Point3D.
            int iRes = 0;
            pTang1 = new Geometry.Point3D();
            pTang2 = new Geometry.Point3D();
            double dX = pCenter.X - pExtPoint.X;
            double dY = pCenter.Y - pExtPoint.Y;
            double dDist2 = (dX * dX) + (dY * dY);
            if (dDist2 >= dRadius * dRadius)
            {
                double dTgLenght = Math.Sqrt(dDist2 - dRadius * dRadius);
                iRes = IntersectCircles(pCenter, dRadius, pExtPoint, dTgLenght, out pTang1, out pTang2);
            }
            return iRes;
        }

        //Trova l'intersezione, se esiste, tra un segmento e una circonferenza
        public static int IntersectSegmentCircle(XYZPoint pC, double dRadius, XYZPoint p1, XYZPoint p2,
            out XYZPoint pInt1, out bool bInt1, out XYZPoint pInt2, out bool bInt2)
        {
            pInt1 = new XYZPoint();
            pInt2 = new XYZPoint();
            return IntersectSegmentCircle(pC.X, pC.Y, dRadius, p1.X, p1.Y, p2.X, p2.Y,
                out pInt1.X, out pInt1.Y, out bInt1, out pInt2.X, out pInt2.Y, out bInt2);
        }
        public static int IntersectSegmentCircle(Geometry.Point3D pC, double dRadius, Geometry.Point3D p1, Geometry.Point3D p2,
            out Geometry.Point3D pInt1, out bool bInt1, out Geometry.Point3D pInt2, out bool bInt2)
        {
            pInt1 = new Geometry.Point3D();
            pInt2 = new Geometry.Point3D();
            double dX1, dY1, dX2, dY2;
            int iRes = IntersectSegmentCircle(pC.X, pC.Y, dRadius, p1.X, p1.Y, p2.X, p2.Y,
                out dX1, out dY1, out bInt1, out dX2, out dY2, out bInt2);
            pInt1.X = dX1; pInt1.Y = dY1;
            pInt2.X = dX2; pInt2.Y = dY2;
            return iRes;

        }
        /// <summary>
        /// Works on the infinite line through the segment: the centre is projected onto it at
        /// station dPrj from point 1, and if that foot is closer than the radius the two crossings
        /// lie dDelta = sqrt(r² - h²) before and after it. The count describes the line, so 2 can
        /// be returned with both points off the segment; bInt1 and bInt2 say whether each point's
        /// station from XY2DistSq falls within the segment with 0.001 tolerance. Example: centre
        /// (0,0), radius 5, segment (-10,3) to (10,3): dPrj 10, foot (0,3), dDelta 4, points (-4,3)
        /// and (4,3), both on the segment. Segments shorter than 0.00001 give 0.
        /// </summary>
        public static int IntersectSegmentCircle(double dCX, double dCY, double dRadius,
            double dX1, double dY1, double dX2, double dY2, out double dXInt1, out double dYInt1, out bool bInt1, out double dXInt2, out double dYInt2, out bool bInt2)
        {
            int iRes = 0;
            dXInt1 = 0;
            dYInt1 = 0;
            bInt1 = false;
            dXInt2 = 0;
            dYInt2 = 0;
            bInt2 = false;
            double dDistP1P2 = Maths.Distance2D(dX1, dY1, dX2, dY2);
            if (!Utility.IsZero(dDistP1P2, 0.00001))
            {
                //calcolo i versori
                double dUX = (dX2 - dX1) / dDistP1P2;
                double dUY = (dY2 - dY1) / dDistP1P2;
                //proiezione del vettore (centroX - estremoX, centroY - estremoY) sul versore calcolato
                double dPrj = dUX * (dCX - dX1) + dUY * (dCY - dY1);
                //punto perpendicolare al centroide del cerchio sul segmento
                double dPerpX = dPrj * dUX + dX1;
                double dPerpY = dPrj * dUY + dY1;
                //distanza del punto dal centroide del cerchio
                double dDistPerpC = Maths.Distance2D(dPerpX, dPerpY, dCX, dCY);
                if (dDistPerpC < dRadius)
                {
                    //Trovo l'intersezione tra segmento e cerchio:
                    double dDelta = Math.Sqrt(dRadius * dRadius - dDistPerpC * dDistPerpC);
                    iRes = 2;
                    // Slot 1 is the crossing nearer point 1 along the direction p1→p2 and slot 2
                    // the farther one.
                    dXInt1 = (dPrj - dDelta) * dUX + dX1;
                    dYInt1 = (dPrj - dDelta) * dUY + dY1;
                    double dDx, dDy, dDist, dSq;
                    Maths.XY2DistSq(dX1, dY1, dX2, dY2,
                        dXInt1, dYInt1, out dDx, out dDy, out dDist, out dSq);
                    bInt1 = dDist > -0.001 && dDist < dDistP1P2 + 0.001;

                    dXInt2 = (dPrj + dDelta) * dUX + dX1;
                    dYInt2 = (dPrj + dDelta) * dUY + dY1;
                    Maths.XY2DistSq(dX1, dY1, dX2, dY2,
                        dXInt2, dYInt2, out dDx, out dDy, out dDist, out dSq);
                    bInt2 = dDist > -0.001 && dDist < dDistP1P2 + 0.001;
                }
                else if (dDistPerpC == dRadius)
                {
                    // Tangency is detected only on exact equality of the two doubles; both slots
                    // then get the foot point and share one on-segment flag.
                    iRes = 1;
                    dXInt1 = dPerpX;
                    dYInt1 = dPerpY;
                    dXInt2 = dPerpX;
                    dYInt2 = dPerpY;
                    double dDistPx, dSq;
                    // Only the station dDistPx is needed here; dUX and dUY merely receive the foot
                    // coordinates as outputs.
                    Maths.XY2DistSq(dX1, dY1, dX2, dY2,
                        dXInt1, dYInt1, out dUX, out dUY, out dDistPx, out dSq);
                    bInt1 = dDistPx > -0.001 && dDistPx < dDistP1P2 + 0.001;
                    bInt2 = bInt1;
                }
            }

            return iRes;
        }

        //Trova l'intersezione, se esiste, tra un arco e un segmento
        public static int IntersectSegmentArc(XYZPoint p1, XYZPoint p2, XYZPoint pC, double dRadius, double dAng1, double dAng2,
            bool bClockwise, out XYZPoint pInt1, out bool bInt1, out XYZPoint pInt2, out bool bInt2)
        {
            pInt1 = new XYZPoint();
            pInt2 = new XYZPoint();
            return IntersectSegmentArc(p1.X, p1.Y, p2.X, p2.Y, pC.X, pC.Y, dRadius, dAng1, dAng2,
                bClockwise, out pInt1.X, out pInt1.Y, out bInt1, out pInt2.X, out pInt2.Y, out bInt2);
        }
        public static int IntersectSegmentArc(Geometry.Point3D p1, Geometry.Point3D p2, Geometry.Point3D pC, double dRadius,
            double dAng1, double dAng2, bool bClockwise, out Geometry.Point3D pInt1, out bool bInt1, out Geometry.Point3D pInt2, out bool bInt2)
        {
            pInt1 = new Geometry.Point3D();
            pInt2 = new Geometry.Point3D();
            double dX1, dY1, dX2, dY2;
            int iRes = IntersectSegmentArc(p1.X, p1.Y, p2.X, p2.Y, pC.X, pC.Y, dRadius, dAng1, dAng2,
                bClockwise, out dX1, out dY1, out bInt1, out dX2, out dY2, out bInt2);
            pInt1.X = dX1; pInt1.Y = dY1;
            pInt2.X = dX2; pInt2.Y = dY2;
            return iRes;
        }
        /// <summary>
        /// Intersects the segment with the full circle, then keeps only the crossings that
        /// PointInArc places within the arc's angular span between the endpoints computed from
        /// dAng1 and dAng2. Survivors are compacted: one valid crossing is copied into both slots
        /// with iRes 1, none zeroes everything with 0, two stay as 2. bInt1 and bInt2 still only
        /// tell whether each kept point lies on the segment, so a caller that needs a point on both
        /// must check them.
        /// </summary>
        public static int IntersectSegmentArc(double dX1, double dY1, double dX2, double dY2,
            double dXc, double dYc, double dRadius, double dAng1, double dAng2, bool bClockwise,
            out double dXInt1, out double dYInt1, out bool bInt1, out double dXInt2, out double dYInt2, out bool bInt2)
        {
            XYZPoint pExt1, pExt2;
            // Arc endpoints from the angles; their Z plays no part, since PointInArc uses only X
            // and Y.
            CalcArcExtremePoints(new XYZPoint(dXc, dYc, 0, false), dRadius, dAng1, dAng2, out pExt1, out pExt2);

            int iRes = IntersectSegmentCircle(dXc, dYc, dRadius, dX1, dY1, dX2, dY2, out dXInt1, out dYInt1, out bInt1, out dXInt2, out dYInt2, out bInt2);
            if (iRes == 2)
            {
                bool bSW1 = Maths.PointInArc(dXc, dYc, pExt1.X, pExt1.Y, pExt2.X, pExt2.Y, dXInt1, dYInt1, bClockwise);
                bool bSW2 = Maths.PointInArc(dXc, dYc, pExt1.X, pExt1.Y, pExt2.X, pExt2.Y, dXInt2, dYInt2, bClockwise);
                if (!bSW1 && !bSW2)
                {
                    iRes = 0;
                    dXInt1 = 0;
                    dYInt1 = 0;
                    bInt1 = false;
                    dXInt2 = 0;
                    dYInt2 = 0;
                    bInt2 = false;
                }
                else if (!bSW1 && bSW2)
                {
                    iRes = 1;
                    dXInt1 = dXInt2;
                    dYInt1 = dYInt2;
                    bInt1 = bInt2;
                }
                else if (bSW1 && !bSW2)
                {
                    iRes = 1;
                    dXInt2 = dXInt1;
                    dYInt2 = dYInt1;
                    bInt2 = bInt1;
                }
            }
            else if (iRes == 1)
            {
                // A tangent point survives only if it lies within the arc's span.
                if (!Maths.PointInArc(dXc, dYc, pExt1.X, pExt1.Y, pExt2.X, pExt2.Y, dXInt1, dYInt1, bClockwise))
                {
                    iRes = 0;
                    dXInt1 = 0;
                    dYInt1 = 0;
                    bInt1 = false;
                    dXInt2 = 0;
                    dYInt2 = 0;
                    bInt2 = false;
                }
            }
            else
            {
                dXInt1 = 0;
                dYInt1 = 0;
                bInt1 = false;
                dXInt2 = 0;
                dYInt2 = 0;
                bInt2 = false;
            }

            return iRes;
        }

        public static bool PointInArc(XYZPoint pC, XYZPoint p1, XYZPoint p2, XYZPoint pP, bool bClockwise)
        {
            return PointInArc(pC.X, pC.Y, p1.X, p1.Y, p2.X, p2.Y, pP.X, pP.Y, bClockwise);
        }
        public static bool PointInArc(Geometry.Point3D pC, Geometry.Point3D p1, Geometry.Point3D p2, Geometry.Point3D pP, bool bClockwise)
        {
            return PointInArc(pC.X, pC.Y, p1.X, p1.Y, p2.X, p2.Y, pP.X, pP.Y, bClockwise);
        }
        /// <summary>
        /// Angular test only: the sweep from p1 to P in the arc's direction is compared with the
        /// sweep from p1 to p2, both as arc lengths from CalcArcLength on the radius |centre - p1|,
        /// so P's own distance from the centre is not checked.
        /// </summary>
        public static bool PointInArc(double dXc, double dYc, double dX1, double dY1, double dX2, double dY2,
            double dXp, double dYp, bool bClockwise)
        {
            double dR = Distance2D(dXc, dYc, dX1, dY1);
            double dAng1 = SegmentAngle(dXc, dYc, dX1, dY1);
            double dAng2 = SegmentAngle(dXc, dYc, dX2, dY2);
            double dAngP = SegmentAngle(dXc, dYc, dXp, dYp);
            double dAngArc = CalcArcLength(dAng1, dAng2, dR, bClockwise);
            double dAngArcP = CalcArcLength(dAng1, dAngP, dR, bClockwise);
            return dAngArcP <= dAngArc;
        }

        /// <summary>
        /// Returns dDist, the arc length from p1 to P along the arc's direction, and dSq, P's
        /// radial offset from the circle, positive outside and negative inside; the radius is taken
        /// from p1. The angle of p1 is moved a full turn when needed so the sweep is never
        /// negative. Example: centre (0,0), p1 (1,0), counterclockwise, P (0,2): angles 0 and π/2
        /// give dDist π/2 and dSq 1.
        /// </summary>
        public static void XY2ArcDistSq(double dXc, double dYc, double dX1, double dY1, double dX2, double dY2, bool bClockwise,
            double dXp, double dYp, out double dDist, out double dSq)
        {
            dDist = 0;
            dSq = 0;
            double dR = Distance2D(dXc, dYc, dX1, dY1);
            double dAng1 = SegmentAngle(dXc, dYc, dX1, dY1);
            double dAng2 = SegmentAngle(dXc, dYc, dX2, dY2);
            double dAngP = SegmentAngle(dXc, dYc, dXp, dYp);
            if (bClockwise)
            {
                if (dAng1 < dAngP)
                    dAng1 += 2 * Math.PI;
                dDist = (dAng1 - dAngP) * dR;
            }
            else
            {
                if (dAng1 > dAngP)
                    dAng1 -= 2 * Math.PI;
                dDist = (dAngP - dAng1) * dR;
            }
            dSq = Distance2D(dXc, dYc, dXp, dYp) - dR;
        }

        /// <summary>
        /// Endpoints from polar angles around the centre; both take the centre's Z.
        /// </summary>
        public static void CalcArcExtremePoints(XYZPoint pC, double dRadius, double dAng1, double dAng2,
            out XYZPoint pExt1, out XYZPoint pExt2)
        {
            pExt1.X = pC.X + dRadius * Math.Cos(dAng1);
            pExt1.Y = pC.Y + dRadius * Math.Sin(dAng1);
            pExt1.Z = pC.Z;
            pExt2.X = pC.X + dRadius * Math.Cos(dAng2);
            pExt2.Y = pC.Y + dRadius * Math.Sin(dAng2);
            pExt2.Z = pC.Z;
        }
        public static void CalcArcExtremePoints(Geometry.Point3D pC, double dRadius, double dAng1, double dAng2,
            out Geometry.Point3D pExt1, out Geometry.Point3D pExt2)
        {
            pExt1 = new Geometry.Point3D();
            pExt1.X = pC.X + dRadius * Math.Cos(dAng1);
            pExt1.Y = pC.Y + dRadius * Math.Sin(dAng1);
            pExt1.Z = pC.Z;
            pExt2 = new Geometry.Point3D();
            pExt2.X = pC.X + dRadius * Math.Cos(dAng2);
            pExt2.Y = pC.Y + dRadius * Math.Sin(dAng2);
            pExt2.Z = pC.Z;
        }

        /// <summary>
        /// Point at the mean of the two angles, so dAng2 must already lie on the correct side of
        /// dAng1, as CorrectArcAngles leaves it, for the point to fall on the arc; Z is copied from
        /// the centre.
        /// </summary>
        public static XYZPoint CalcArcMediumPoint(XYZPoint pC, double dRadius, double dAng1, double dAng2)
        {
            XYZPoint pM;
            double dAng = (dAng2 + dAng1) / 2;

            pM.X = pC.X + dRadius * Math.Cos(dAng);
            pM.Y = pC.Y + dRadius * Math.Sin(dAng);
            pM.Z = pC.Z;
            return pM;
        }

        public static Geometry.Point3D CalcArcMediumPoint(Geometry.Point3D pC, double dRadius, double dAng1, double dAng2)
        {
            Geometry.Point3D pM = new Geometry.Point3D();
            double dAng = (dAng2 + dAng1) / 2;

            pM.X = pC.X + dRadius * Math.Cos(dAng);
            pM.Y = pC.Y + dRadius * Math.Sin(dAng);
            pM.Z = pC.Z;
            return pM;
        }

        /// <summary>
        /// Converts the two endpoints to angles around the centre and measures with the angle
        /// overload; the radius is used as given, not taken from the points.
        /// </summary>
        public static double CalcArcLength(double dXc, double dYc, double dX1, double dY1, double dX2, double dY2, double dRadius, bool bClockwise)
        {
            double dU, dV, dUP, dVP, dDist;
            Versore(dXc, dYc, dX1, dY1, out dU, out dV, out dUP, out dVP, out dDist);
            double dAng1 = Versore2Ang(dU, dV);
            Versore(dXc, dYc, dX2, dY2, out dU, out dV, out dUP, out dVP, out dDist);
            double dAng2 = Versore2Ang(dU, dV);
            return CalcArcLength(dAng1, dAng2, dRadius, bClockwise);
        }

        /// <summary>
        /// The sweep in the arc's direction, dAng1 - dAng2 when clockwise and dAng2 - dAng1
        /// otherwise, is passed through Utility.AdjustAngle with AngleType.Radiant and multiplied
        /// by the radius.
        /// </summary>
        public static double CalcArcLength(double dAng1, double dAng2, double dRadius, bool bClockwise)
        {
            if (bClockwise)
                return Utility.AdjustAngle(dAng1 - dAng2, AngleType.Radiant) * dRadius;
            else
                return Utility.AdjustAngle(dAng2 - dAng1, AngleType.Radiant) * dRadius;
        }
        /// <summary>
        /// Sector area: the same adjusted sweep times r² / 2; CalcArea combines it with the chord
        /// triangle to get the area between arc and chord.
        /// </summary>
        public static double CalcArcArea(double dAng1, double dAng2, double dRadius, bool bClockwise)
        {
            if (bClockwise)
                return Utility.AdjustAngle(dAng1 - dAng2, AngleType.Radiant) * (dRadius * dRadius) / 2;
            else
                return Utility.AdjustAngle(dAng2 - dAng1, AngleType.Radiant) * (dRadius * dRadius) / 2;
        }
        //Trova intersezione tra due circonferenze
        public static int IntersectCircles(XYZPoint pC1, double dR1, XYZPoint pC2, double dR2,
            out XYZPoint pInt1, out XYZPoint pInt2)
        {
            // The intersection points get no Z; X and Y come from the double overload.
            pInt1.Z.IsValue = false;
            pInt1.Z.Value = 0;
            pInt2.Z.IsValue = false;
            pInt2.Z.Value = 0;
            return IntersectCircles(pC1.X, pC1.Y, dR1, pC2.X, pC2.Y, dR2, out pInt1.X, out pInt1.Y, out pInt2.X, out pInt2.Y);
        }
        /// <summary>
        /// Two-circle construction: a is the distance from centre 1 along the centre line to the
        /// chord joining the crossings, h is half that chord, and the two points lie h either side
        /// of the centre line. Returns 0 when the circles are apart, when one lies inside the
        /// other, or when they coincide; 1 only when the centre distance equals the sum of the
        /// radii within 0.00001 (outer tangency); otherwise 2, which includes inner tangency with
        /// two nearly equal points. Concentric circles are caught by the first tests before any
        /// division by d. Centres (0,0) and (5,0) with radii 3 and 4 give a 1.8, h 2.4 and points
        /// (1.8,-2.4), (1.8,2.4).
        /// </summary>
        public static int IntersectCircles(double dXC1, double dYC1, double dR1, double dXC2, double dYC2, double dR2,
            out double dXInt1, out double dYInt1, out double dXInt2, out double dYInt2)
        {
            int iRes = 0;
            dXInt1 = 0;
            dYInt1 = 0;
            dXInt2 = 0;
            dYInt2 = 0;

            double dX = dXC1 - dXC2;
            double dY = dYC1 - dYC2;
            double d = Math.Sqrt((dX * dX) + (dY * dY));
            if (d > (dR1 + dR2))
                iRes = 0;
            else if (d < Math.Abs(dR1 - dR2))
                iRes = 0;
            else if (d == 0 && dR1 == dR2)
                iRes = 0;
            else
            {
                double a = ((dR1 * dR1) - (dR2 * dR2) + (d * d)) / (2 * d);
                double h = Math.Sqrt((dR1 * dR1) - (a * a));
                double x1 = dXC1 + a * (dXC2 - dXC1) / d;
                double y1 = dYC1 + a * (dYC2 - dYC1) / d;
                dXInt1 = x1 + h * (dYC2 - dYC1) / d;
                dYInt1 = y1 - h * (dXC2 - dXC1) / d;
                dXInt2 = x1 - h * (dYC2 - dYC1) / d;
                dYInt2 = y1 + h * (dXC2 - dXC1) / d;
                if (Utility.SameValue(d, (dR1 + dR2), 0.00001))
                    iRes = 1;
                else
                    iRes = 2;
            }
            return iRes;
        }
        //Trova intersezione tra due circonferenze
        public static int IntersectCircles(Geometry.Point3D pC1, double dR1, Geometry.Point3D pC2, double dR2,
            out Geometry.Point3D pInt1, out Geometry.Point3D pInt2)
        {
            // Same construction for Geometry.Point3D; the results keep Z 0.
            int iRes = 0;
            pInt1 = new Geometry.Point3D();
            pInt2 = new Geometry.Point3D();
            pInt1.X = 0;
            pInt1.Y = 0;
            pInt1.Z = 0;
            pInt2.X = 0;
            pInt2.Y = 0;
            pInt2.Z = 0;
            double dX = pC1.X - pC2.X;
            double dY = pC1.Y - pC2.Y;
            double d = Math.Sqrt((dX * dX) + (dY * dY));
            if (d > (dR1 + dR2))
                iRes = 0;
            else if (d < Math.Abs(dR1 - dR2))
                iRes = 0;
            else if (d == 0 && dR1 == dR2)
                iRes = 0;
            else
            {
                double a = ((dR1 * dR1) - (dR2 * dR2) + (d * d)) / (2 * d);
                double h = Math.Sqrt((dR1 * dR1) - (a * a));
                double x1 = pC1.X + a * (pC2.X - pC1.X) / d;
                double y1 = pC1.Y + a * (pC2.Y - pC1.Y) / d;
                pInt1.X = x1 + h * (pC2.Y - pC1.Y) / d;
                pInt1.Y = y1 - h * (pC2.X - pC1.X) / d;
                pInt2.X = x1 - h * (pC2.Y - pC1.Y) / d;
                pInt2.Y = y1 + h * (pC2.X - pC1.X) / d;
                if (Utility.SameValue(d, (dR1 + dR2), 0.00001))
                    iRes = 1;
                else
                    iRes = 2;
            }
            return iRes;
        }

        //Calcola la distanza e la proiezione di un punto da una retta
        public static bool XY2DistSq(double dX1, double dY1, double dX2, double dY2, double dX3, double dY3,
            out double dDx, out double dDy, out double dDist, out double dSquadro)
        {
            // Station and offset of P relative to the directed line p1→p2. dPrj is P's fraction
            // along the segment, so the foot (dDx, dDy) and the station dDist = length · dPrj
            // extend beyond the ends, negative before p1 and above the length after p2. dSquadro
            // is the perpendicular distance, positive when P is to the right (CheckClockwise true)
            // and negative to the left. Example: p1 (0,0), p2 (10,0), P (3,-2): dPrj 0.3, foot
            // (3,0), dDist 3, dSquadro 2. DistSq2XY is the inverse. A segment that Versore treats
            // as zero length returns false with all outputs 0.
            double dU, dV, dUP, dVP, dCorda;
            Maths.Versore(dX1, dY1, dX2, dY2, out dU, out dV, out dUP, out dVP, out dCorda);

            if (dCorda > 0)
            {
                double dx21 = dX2 - dX1;
                double dy21 = dY2 - dY1;
                double dSommaQuadrati = dx21 * dx21 + dy21 * dy21;
                double dPrj = ((dX3 - dX1) * dx21 + (dY3 - dY1) * dy21) / dSommaQuadrati;
                dDx = dX1 + dPrj * (dX2 - dX1);
                dDy = dY1 + dPrj * (dY2 - dY1);
                dDist = dCorda * dPrj;
                dSquadro = Maths.Distance2D(dDx, dDy, dX3, dY3);
                if (!Maths.CheckClockwise(dX1, dY1, dX2, dY2, dX3, dY3))
                    dSquadro = -dSquadro;
                return true;
            }
            dDx = 0; dDy = 0; dDist = 0; dSquadro = 0;
            return false;
        }

        //calcolo punto e quota rispetto ad un segmento
        public static void XYZ2DistSq(double dX1, double dY1, XDouble dZ1, double dX2, double dY2, XDouble dZ2, double dX3, double dY3,
            out double dDx, out double dDy, out XDouble dDz, out double dDist, out double dSquadro)
        {
            // Adds the height at the foot, interpolated by station between the end heights and
            // extrapolated past the ends; when either end lacks Z the result has none. Example: Z
            // 10 at p1 and 20 at p2 ten units away, station 3: height 13.
            XY2DistSq(dX1, dY1, dX2, dY2, dX3, dY3,
                out dDx, out dDy, out dDist, out dSquadro);
            if (dZ1.IsValue && dZ2.IsValue)
            {
                dDz.IsValue = true;
                double dCorda = Maths.Distance2D(dX1, dY1, dX2, dY2);
                dDz.Value = Interpolate(0, dZ1.Value, dCorda, dZ2.Value, dDist);
            }
            else
            {
                dDz.IsValue = false;
                dDz.Value = 0;
            }
        }
        //calcolo punto e quota rispetto ad un segmento
        public static void XYZ2DistSq(double dX1, double dY1, double dZ1, double dX2, double dY2, double dZ2, double dX3, double dY3,
            out double dDx, out double dDy, out double dDz, out double dDist, out double dSquadro)
        {
            // Same with plain doubles; a zero-length segment makes Interpolate return dZ1.
            XY2DistSq(dX1, dY1, dX2, dY2, dX3, dY3,
                out dDx, out dDy, out dDist, out dSquadro);
            double dCorda = Maths.Distance2D(dX1, dY1, dX2, dY2);
            dDz = Interpolate(0, dZ1, dCorda, dZ2, dDist);
        }

        //dato un punto distanza e squadro su una linea ne calcola le coordinate
        public static void DistSq2XY(double dX1, double dY1, double dX2, double dY2, double dDist, double dSquadro,
            out double dXp, out double dYp, out double dDx, out double dDy)
        {
            // Inverse of XY2DistSq: walks dDist along the unit direction to the foot (dDx, dDy),
            // then dSquadro along the right-hand normal, obtained by negating Versore's left
            // normal, so a positive offset ends to the right of p1→p2. Example: p1 (0,0), p2
            // (10,0), dDist 3, dSquadro 2 give foot (3,0) and point (3,-2). For coincident p1 and
            // p2 the direction falls back to +X.
            dXp = 0; dYp = 0; dDx = 0; dDy = 0;
            double dU, dV, dUP, dVP, dCorda;
            Maths.Versore(dX1, dY1, dX2, dY2, out dU, out dV, out dUP, out dVP, out dCorda);
            dUP = -dUP; dVP = -dVP;
            dDx = dX1 + dDist * dU;
            dDy = dY1 + dDist * dV;
            dXp = dDx + dSquadro * dUP;
            dYp = dDy + dSquadro * dVP;
        }
        //dato un punto distanza e squadro su una linea ne calcola le coordinate
        public static void DistSq2XY(double dX1, double dY1, XDouble dZ1, double dX2, double dY2, XDouble dZ2, double dDist, double dSquadro,
            out double dXp, out double dYp, out double dDx, out double dDy, out XDouble dDz)
        {
            // The height follows the same rule as XYZ2DistSq: interpolated at the station when
            // both ends have Z, otherwise marked absent.
            DistSq2XY(dX1, dY1, dX2, dY2, dDist, dSquadro, out dXp, out dYp, out dDx, out dDy);
            if (dZ1.IsValue && dZ2.IsValue)
            {
                dDz.IsValue = true;
                double dCorda = Maths.Distance2D(dX1, dY1, dX2, dY2);
                dDz.Value = Interpolate(0, dZ1.Value, dCorda, dZ2.Value, dDist);
            }
            else
            {
                dDz.IsValue = false;
                dDz.Value = 0;
            }
        }

        //calcolo intersezione tra due segmenti
        public static bool IntersectSegments(XYZPoint pA1, XYZPoint pB1, XYZPoint pA2, XYZPoint pB2,
            out double dXint, out double dYint, out bool bInt1, out bool bInt2)
        {
            return IntersectSegments(pA1.X, pA1.Y, pB1.X, pB1.Y, pA2.X, pA2.Y, pB2.X, pB2.Y, out dXint, out dYint, out bInt1, out bInt2);
        }
        public static bool IntersectSegments(Geometry.Point3D pA1, Geometry.Point3D pB1, Geometry.Point3D pA2, Geometry.Point3D pB2,
            out double dXint, out double dYint, out bool bInt1, out bool bInt2)
        {
            return IntersectSegments(pA1.X, pA1.Y, pB1.X, pB1.Y, pA2.X, pA2.Y, pB2.X, pB2.Y, out dXint, out dYint, out bInt1, out bInt2);
        }
        /// <summary>
        /// Intersects the two infinite lines in parametric form: ua is the position along segment 1
        /// and ub along segment 2, 0 at the first endpoint and 1 at the second, both over the
        /// shared denominator u_B. Returns true whenever the lines are not parallel within 0.00001,
        /// with the crossing point; bInt1 and bInt2 say whether it falls within segment 1 and
        /// segment 2 with 0.00001 tolerance on the parameters. Example: (0,0)-(2,2) and (0,2)-(2,0)
        /// give ua_T -4, ub_T -4, u_B -8, so ua = ub = 0.5 and the point (1,1), on both. Parallel
        /// or collinear segments return false with zeroed outputs.
        /// </summary>
        public static bool IntersectSegments(double dX1, double dY1, double dX2, double dY2, double dX3, double dY3, double dX4, double dY4,
            out double dXint, out double dYint, out bool bInt1, out bool bInt2)
        {
            bool bRes = false;
            dXint = 0;
            dYint = 0;
            bInt1 = false;
            bInt2 = false;

            //metto l'origine nel primo estremo
            double x0 = dX1, y0 = dY1;
            dX1 -= x0; dY1 -= y0;
            dX2 -= x0; dY2 -= y0;
            dX3 -= x0; dY3 -= y0;
            dX4 -= x0; dY4 -= y0;

            double ua_T = (dX4 - dX3) * (dY1 - dY3) - (dY4 - dY3) * (dX1 - dX3);
            double ub_T = (dX2 - dX1) * (dY1 - dY3) - (dY2 - dY1) * (dX1 - dX3);
            double u_B = (dY4 - dY3) * (dX2 - dX1) - (dX4 - dX3) * (dY2 - dY1);

            // u_B is the cross product of the two direction vectors, so this tolerance is on a
            // value that scales with both segment lengths, not on the angle between them.
            if (!Utility.IsZero(u_B, 0.00001))
            {
                double ua = ua_T / u_B;
                double ub = ub_T / u_B;

                bool bInterno1 = (ua >= -0.00001 && ua <= 1.00001);
                bool bInterno2 = (ub >= -0.00001 && ub <= 1.00001);

                dXint = dX1 + ua * (dX2 - dX1);
                dYint = dY1 + ua * (dY2 - dY1);
                bRes = true;

                //sposto il risultato nelle coordinate di partenza
                dXint += x0; dYint += y0;

                bInt1 = bInterno1;
                bInt2 = bInterno2;
            }

            return bRes;
        }

        //verifica se il punto pP sta nel segmento p1, p2 con una tolleranza dToll
        public static bool PointInSegment(XYZPoint p1, XYZPoint p2, XYZPoint pP, double dToll)
        {
            return PointInSegment(p1.X, p1.Y, p2.X, p2.Y, pP.X, pP.Y, dToll);
        }
        //verifica se il punto pP sta nel segmento p1, p2 con una tolleranza dToll
        public static bool PointInSegment(Geometry.Point3D p1, Geometry.Point3D p2, Geometry.Point3D pP, double dToll)
        {
            return PointInSegment(p1.X, p1.Y, p2.X, p2.Y, pP.X, pP.Y, dToll);
        }
        //verifica se il punto pP sta nel segmento p1, p2 con una tolleranza dToll
        public static bool PointInSegment(double dX1, double dY1, double dX2, double dY2, double dXP, double dYP, double dToll)
        {
            double dOffsetDist;
            return PointInSegment(dX1, dY1, dX2, dY2, dXP, dYP, dToll, out dOffsetDist);
        }
        //verifica se il punto pP sta nel segmento p1, p2 con una tolleranza dToll
        public static bool PointInSegment(double dX1, double dY1, double dX2, double dY2, double dXP, double dYP, double dToll,
            out double dOffsetDist)
        {
            // Segments no longer than dToll are treated as the single point p1. Otherwise only the
            // station along the line is tested, between -dToll and length + dToll; the
            // perpendicular offset is returned in dOffsetDist, signed as in XY2DistSq, but is not
            // compared with dToll here, so callers that need closeness to the line, as
            // PointInTriangle does, check it themselves.
            dOffsetDist = 0;
            double dDx, dDy, dDist;
            double dCorda1 = Distance2D(dX1, dY1, dX2, dY2);
            if (dCorda1 > dToll)
            {
                if (XY2DistSq(dX1, dY1, dX2, dY2, dXP, dYP,
                    out dDx, out dDy, out dDist, out dOffsetDist))
                    return dDist >= -dToll && dDist <= dCorda1 + dToll;
                else
                    return Distance2D(dX1, dY1, dXP, dYP) <= dToll;
            }
            else
                return Distance2D(dX1, dY1, dXP, dYP) <= dToll;
        }

        //verifica se il punto pP sta nel rettangolo rect
        public static bool PointInRectangle(XYZPoint pP, RectangleD rect)
        {
            return PointInRectangle(pP.X, pP.Y, rect);
        }
        //verifica se il punto pP sta nel rettangolo rect
        public static bool PointInRectangle(Geometry.Point3D pP, RectangleD rect)
        {
            return PointInRectangle(pP.X, pP.Y, rect);
        }
        //verifica se il punto pP sta nel rettangolo rect
        public static bool PointInRectangle(double dX, double dY, RectangleD rect)
        {
            // Inclusive on all four sides; X1, Y1 must be the minimum corner, as CalcRectangle
            // produces it.
            return (dX >= rect.X1 && dX <= rect.X2 && dY >= rect.Y1 && dY <= rect.Y2);
        }

        //verifica se il punto pP sta nel triangolo p1, p2, p3 con una tolleranza dToll
        public static bool PointInTriangle(XYZPoint p1, XYZPoint p2, XYZPoint p3, XYZPoint pP, double dToll)
        {
            return PointInTriangle(p1.X, p1.Y, p2.X, p2.Y, p3.X, p3.Y, pP.X, pP.Y, dToll);
        }
        //verifica se il punto pP sta nel triangolo p1, p2, p3 con una tolleranza dToll
        public static bool PointInTriangle(Geometry.Point3D p1, Geometry.Point3D p2, Geometry.Point3D p3, Geometry.Point3D pP, double dToll)
        {
            return PointInTriangle(p1.X, p1.Y, p2.X, p2.Y, p3.X, p3.Y, pP.X, pP.Y, dToll);
        }
        //verifica se il punto pP sta nel triangolo p1, p2, p3 con una tolleranza dToll
        public static bool PointInTriangle(double dX1, double dY1, double dX2, double dY2, double dX3, double dY3, double dXP, double dYP, double dToll)
        {
            // Each edge gives P's signed offset, positive on the right, and offsets within dToll
            // snap to zero. A point on an edge within tolerance is accepted at once; otherwise P
            // is inside when all three signs agree and are non-zero, which works for either
            // winding because the interior lies on the same side of all three edges. A zero offset
            // whose station falls beyond its edge drops through and fails the sign test.
            bool bRes;

            double dSquadro12, dSquadro23, dSquadro13;
            double dDx, dDy, dDist;

            XY2DistSq(dX1, dY1, dX2, dY2, dXP, dYP, out dDx, out dDy, out dDist, out dSquadro12);
            XY2DistSq(dX2, dY2, dX3, dY3, dXP, dYP, out dDx, out dDy, out dDist, out dSquadro23);
            XY2DistSq(dX3, dY3, dX1, dY1, dXP, dYP, out dDx, out dDy, out dDist, out dSquadro13);

            if (Math.Abs(dSquadro12) <= dToll)
                dSquadro12 = 0;
            if (Math.Abs(dSquadro23) <= dToll)
                dSquadro23 = 0;
            if (Math.Abs(dSquadro13) <= dToll)
                dSquadro13 = 0;
            int iSide1 = Math.Sign(dSquadro12);
            int iSide2 = Math.Sign(dSquadro23);
            int iSide3 = Math.Sign(dSquadro13);

            if (iSide1 == 0 && PointInSegment(dX1, dY1, dX2, dY2, dXP, dYP, dToll))
                return true; // P sta su P1-P2

            if (iSide2 == 0 && PointInSegment(dX2, dY2, dX3, dY3, dXP, dYP, dToll))
                return true; // P sta su P2-P3

            if (iSide3 == 0 && PointInSegment(dX3, dY3, dX1, dY1, dXP, dYP, dToll))
                return true; // P sta su P3-P1


            bRes = ((iSide1 == iSide2) && (iSide2 == iSide3) && (iSide1 != 0));

            return bRes;
        }

        //verifica intersezione inclusi estremi tra linea e rettangolo
        public static bool CheckIntersectionLineRect(bool bCompleteIncluded, XYZPoint p1, XYZPoint p2, RectangleD rect)
        {
            // Both ends inside means the segment is inside. Otherwise, when partial overlap is
            // allowed, a bounding-box rejection is followed by ClippingLine.Clip, whose result
            // decides. XYZPoint is a value type and p1, p2 are copies, so Clip's by-ref edits of
            // their coordinates do not reach the caller.
            bool bRes = false;

            bool bPA = PointInRectangle(p1, rect);
            bool bPB = PointInRectangle(p2, rect);
            if (bPA && bPB)
                bRes = true;
            else if (!bCompleteIncluded)
            {
                double dXmin = Math.Min(p1.X, p2.X);
                double dXmax = Math.Max(p1.X, p2.X);
                double dYmin = Math.Min(p1.Y, p2.Y);
                double dYmax = Math.Max(p1.Y, p2.Y);
                //clipping Line se non sono in bounding box esco subito
                if (!(dXmax < rect.X1 || dXmin > rect.X2 || dYmin > rect.Y2 || dYmax < rect.Y1))
                {
                    bRes = ClippingLine.Clip(rect, ref p1.X, ref p1.Y, ref p2.X, ref p2.Y);
                }
            }
            return bRes;
        }
        //verifica intersezione inclusi estremi tra linea e rettangolo
        public static bool CheckIntersectionLineRect(bool bCompleteIncluded, Geometry.Point3D p1, Geometry.Point3D p2, RectangleD rect)
        {
            // Copies the coordinates into locals before Clip, so its by-ref edits do not reach p1
            // and p2.
            bool bRes = false;

            bool bPA = PointInRectangle(p1, rect);
            bool bPB = PointInRectangle(p2, rect);
            if (bPA && bPB)
                bRes = true;
            else if (!bCompleteIncluded)
            {
                double dXmin = Math.Min(p1.X, p2.X);
                double dXmax = Math.Max(p1.X, p2.X);
                double dYmin = Math.Min(p1.Y, p2.Y);
                double dYmax = Math.Max(p1.Y, p2.Y);
                //clipping Line se non sono in bounding box esco subito
                if (!(dXmax < rect.X1 || dXmin > rect.X2 || dYmin > rect.Y2 || dYmax < rect.Y1))
                {
                    double dX1 = p1.X, dY1 = p1.Y, dX2 = p2.X, dY2 = p2.Y;
                    bRes = ClippingLine.Clip(rect, ref dX1, ref dY1, ref dX2, ref dY2);
                }
            }
            return bRes;
        }

        //Calcola il rettangolo che inscrive il poligono definito da vP
        public static RectangleD CalcRectangle(XYZPoint[] vP)
        {
            // Axis-aligned bounding box, with X1, Y1 the minima and X2, Y2 the maxima; an empty
            // array gives an all-zero rectangle.
            RectangleD rect;
            if (vP.Length > 0)
            {
                rect.X1 = vP[0].X;
                rect.Y1 = vP[0].Y;
                rect.X2 = vP[0].X;
                rect.Y2 = vP[0].Y;
                for (int i = 1; i < vP.Length; i++)
                {
                    rect.X1 = Math.Min(rect.X1, vP[i].X);
                    rect.Y1 = Math.Min(rect.Y1, vP[i].Y);
                    rect.X2 = Math.Max(rect.X2, vP[i].X);
                    rect.Y2 = Math.Max(rect.Y2, vP[i].Y);
                }
            }
            else
            {
                rect.X1 = 0;
                rect.Y1 = 0;
                rect.X2 = 0;
                rect.Y2 = 0;
            }
            return rect;
        }

        //Calcola il rettangolo che inscrive il segmento definito dai due punti
        public static RectangleD CalcRectangle(XYZPoint p1, XYZPoint p2)
        {
            // Bounding box of the two points, ordered so X1 ≤ X2 and Y1 ≤ Y2 whatever order the
            // points come in.
            RectangleD rect;
            rect.X1 = Math.Min(p1.X, p2.X);
            rect.Y1 = Math.Min(p1.Y, p2.Y);
            rect.X2 = Math.Max(p1.X, p2.X);
            rect.Y2 = Math.Max(p1.Y, p2.Y);
            return rect;
        }

        //Aggiorna rettangolo in modo da contenere il punto pP
        public static void UpdateRectangle(ref RectangleD rect, XYZPoint pP)
        {
            // Only grows the box, so it must start from a real point, for example from
            // CalcRectangle; starting from a zero rectangle would keep the origin inside.
            rect.X1 = Math.Min(rect.X1, pP.X);
            rect.Y1 = Math.Min(rect.Y1, pP.Y);
            rect.X2 = Math.Max(rect.X2, pP.X);
            rect.Y2 = Math.Max(rect.Y2, pP.Y);
        }
        //Aggiorna rettangolo in modo da contenere il punto pP
        public static void UpdateRectangle(ref Rectangle3D rect, Geometry.Point3D pP)
        {
            // Same growth in three dimensions for Rectangle3D.
            rect.X1 = Math.Min(rect.X1, pP.X);
            rect.Y1 = Math.Min(rect.Y1, pP.Y);
            rect.Z1 = Math.Min(rect.Z1, pP.Z);
            rect.X2 = Math.Max(rect.X2, pP.X);
            rect.Y2 = Math.Max(rect.Y2, pP.Y);
            rect.Z2 = Math.Max(rect.Z2, pP.Z);
        }
        //Aggiorna rettangolo in modo da contenere il punto pP
        public static void UpdateRectangle(ref RectangleD rect, double dX, double dY)
        {
            rect.X1 = Math.Min(rect.X1, dX);
            rect.Y1 = Math.Min(rect.Y1, dY);
            rect.X2 = Math.Max(rect.X2, dX);
            rect.Y2 = Math.Max(rect.Y2, dY);
        }

        //Trova gli estremi del rettangolo disegnato secondo la metodologia dei tre punti (p1: inizio, p2: fine, p3: larghezza)
        public static XYZPoint[] CalcRectangleVertexes(bool bCenter, bool bRectangle, XYZPoint p1, XYZPoint p2, XYZPoint p3)
        {
            // Builds four corners from p1, p2 and, in rectangle mode, p3. bRectangle: p1→p2 is the
            // base and the width is p3's signed offset from that line, positive to the right, so
            // the rectangle extends toward p3. bCenter alone: a square centred on p1 with
            // half-side |p1p2|. Neither flag: p1→p2 is the diagonal of a square. With both flags
            // the rectangle is centred on p1, with half-length |p1p2| and half-width the offset of
            // p3. All corners take p1's Z.
            double dU, dV, dUP, dVP;
            double dLen;
            Versore(p1, p2, out dU, out dV, out dUP, out dVP, out dLen);
            double dTt, dDx, dDy, dDz;
            if (bRectangle)
                XY2DistSq(p1.X, p1.Y, p2.X, p2.Y, p3.X, p3.Y, out dDx, out dDy, out dDz, out dTt);
            else if (bCenter)
                dTt = dLen;
            else
            {
                // Diagonal mode turns p2 45 degrees left to the nearer corner and uses side
                // |p1p2|/√2. Example: p1 (0,0), p2 (2,0) moves p2 to (1,1) with side √2, giving
                // corners (0,0), (1,1), (2,0), (1,-1); Versore then recomputes direction, normal
                // and dLen from the new p2.
                p2.X = p1.X + dLen / 2 * dU + dLen / 2 * dUP;
                p2.Y = p1.Y + dLen / 2 * dV + dLen / 2 * dVP;
                dTt = dLen / Math.Sqrt(2);
                dLen = dTt;
                Versore(p1, p2, out dU, out dV, out dUP, out dVP, out dLen);
            }

            //trovo gli estremi del rettangolo
            XYZPoint[] p = new XYZPoint[4];
            p[0] = p1;
            // Centred modes move p[0] back by dLen along the direction and by dTt to the left,
            // then double both sizes. Square example: p1 (0,0), p2 (1,0) give p[0] (-1,1) and then
            // (1,1), (1,-1), (-1,-1).
            if (bCenter)
            {
                //mi sposto sull'angolo del rettangolo
                p[0].X -= dLen * dU - dTt * dUP;
                p[0].Y -= dLen * dV - dTt * dVP;
                dLen *= 2;
                dTt *= 2;
            }
            p[1].X = p[0].X + dLen * dU;
            p[1].Y = p[0].Y + dLen * dV;
            p[1].Z = p[0].Z;
            // Corners run from p[0] along the direction, then across by dTt along the negated left
            // normal, then back, so a positive dTt puts the rectangle on the right of p1→p2.
            p[2].X = p[0].X + dLen * dU - dTt * dUP;
            p[2].Y = p[0].Y + dLen * dV - dTt * dVP;
            p[2].Z = p[0].Z;
            p[3].X = p[0].X - dTt * dUP;
            p[3].Y = p[0].Y - dTt * dVP;
            p[3].Z = p[0].Z;
            return p;
        }
        //Trova gli estremi del rettangolo disegnato secondo la metodologia dei tre punti (p1: inizio, p2: fine, p3: larghezza)
        public static Geometry.Point3D[] CalcRectangleVertexes(bool bCenter, bool bRectangle, Geometry.Point3D p1,
            Geometry.Point3D p2, Geometry.Point3D p3)
        {
            // Same construction for Geometry.Point3D; p[0] is a clone of p1, so shifting it in
            // centred mode leaves p1 untouched.
            double dU, dV, dUP, dVP;
            double dLen;
            Versore(p1, p2, out dU, out dV, out dUP, out dVP, out dLen);
            double dTt, dDx, dDy, dDz;
            if (bRectangle)
                XY2DistSq(p1.X, p1.Y, p2.X, p2.Y, p3.X, p3.Y, out dDx, out dDy, out dDz, out dTt);
            else if (bCenter)
                dTt = dLen;
            else
            {
                p2.X = p1.X + dLen / 2 * dU + dLen / 2 * dUP;
                p2.Y = p1.Y + dLen / 2 * dV + dLen / 2 * dVP;
                dTt = dLen / Math.Sqrt(2);
                dLen = dTt;
                Versore(p1, p2, out dU, out dV, out dUP, out dVP, out dLen);
            }

            //trovo gli estremi del rettangolo
            Geometry.Point3D[] p = new Geometry.Point3D[4];
            p[0] = new Geometry.Point3D(); p[1] = new Geometry.Point3D(); p[2] = new Geometry.Point3D(); p[3] = new Geometry.Point3D();
            p[0] = (Geometry.Point3D)p1.Clone();
            if (bCenter)
            {
                //mi sposto sull'angolo del rettangolo
                p[0].X -= dLen * dU - dTt * dUP;
                p[0].Y -= dLen * dV - dTt * dVP;
                dLen *= 2;
                dTt *= 2;
            }
            p[1].X = p[0].X + dLen * dU;
            p[1].Y = p[0].Y + dLen * dV;
            p[1].Z = p[0].Z;
            p[2].X = p[0].X + dLen * dU - dTt * dUP;
            p[2].Y = p[0].Y + dLen * dV - dTt * dVP;
            p[2].Z = p[0].Z;
            p[3].X = p[0].X - dTt * dUP;
            p[3].Y = p[0].Y - dTt * dVP;
            p[3].Z = p[0].Z;
            return p;
        }

        //interpola linearmente
        public static double Interpolate(double dX1, double dY1, double dX2, double dY2, double dX)
        {
            // Linear interpolation, or extrapolation outside the range, through (dX1, dY1) and
            // (dX2, dY2) at dX: (0,10), (4,20) at 1 gives 12.5. Equal X values return dY1 instead
            // of dividing by zero. The callers here pass a station along a segment as X to derive
            // heights.
            double dRes = dY1;
            double dmxy = dX2 - dX1;
            double dmzt = dY2 - dY1;
            double dmx1x = dX - dX1;
            if (dmxy != 0)
                dRes = dY1 + dmx1x * dmzt / dmxy;
            return dRes;
        }

        //calcola lo scarto quadratico medio
        public static double CalcStandardDeviation(List<double> vValues)
        {
            // Population standard deviation: the squared deviations are divided by the count, not
            // by count - 1. [2, 4, 4, 4, 5, 5, 7, 9] has mean 5 and gives 2. An empty list returns
            // 0.
            double dRes = 0;
            if (vValues.Count > 0)
            {
                double dMedia = 0;
                for (int i = 0; i < vValues.Count; i++)
                    dMedia += vValues[i];
                dMedia = dMedia / vValues.Count;
                for (int i = 0; i < vValues.Count; i++)
                    dRes += Math.Pow(vValues[i] - dMedia, 2);
                dRes = Math.Sqrt(dRes / vValues.Count);
            }
            return dRes;
        }

        //calcola il fattoriale di un numero
        public static int Fattoriale(int iNum)
        {
            // Iterative product; 0 and negative inputs return 1. 12! = 479001600 is the largest
            // factorial that fits in int; from 13 on the product leaves the int range.
            int iRes = 1;
            for (int i = 1; i <= iNum; i++)
            {
                iRes = iRes * i;
            }
            return iRes;
        }
        //calcola il fattoriale di un numero
        public static double FattorialeD(int iNum)
        {
            // The double product is exact up to 22!, rounded beyond that, and becomes infinity
            // from 171! on; 0 and negative inputs return 1.
            double dRes = 1;
            for (int i = 1; i <= iNum; i++)
            {
                dRes = dRes * i;
            }
            return dRes;
        }
        //Verifica se un punto è interno ad un poligono utilizzato il metodo ray-casting algorithm
        public static bool PointInPolygon(List<XYZPoint> lstVertexes, XYZPoint point)
        {
            // Uses a ray length of 1000; for points farther than that from the polygon's right
            // side use the three-argument overload.
            return PointInPolygon(lstVertexes, point, 1000);
        }
        //Verifica se un punto è interno ad un poligono utilizzato il metodo ray-casting algorithm
        public static bool PointInPolygon(List<XYZPoint> lstVertexes, XYZPoint point, double domainSize)
        {
            // Even-odd ray casting: a horizontal test segment of length domainSize runs from the
            // point toward +X, each polygon edge it crosses (within both segments, per
            // IntersectSegments) is counted, and an odd count means inside. domainSize must exceed
            // the horizontal distance from the point to the polygon's rightmost extent, or
            // crossings beyond the segment's end are missed. Edges parallel to the ray give no
            // crossing from IntersectSegments, and fewer than three vertices return false.
            if (lstVertexes.Count > 2)
            {
                //calcola il percorso da seguire per individuare il numero di intersezioni
                XYZPoint pTestLine1 = point;
                XYZPoint pTestLine2;
                pTestLine2.X = point.X + domainSize; // non usiamo infinito nei numeri a virgola mobile per evitare errori di calcolo
                pTestLine2.Y = point.Y;
                pTestLine2.Z = point.Z;
                int dwIntersections = 0; // numero di intersezioni

                // Per ogni segmento del poligono testa se interseca la linea di test e calcola le intersezioni
                double dXint;
                double dYint;
                bool bInt1;
                bool bInt2;

                // bClosed is true when the first and last vertices are more than 0.001 apart; only
                // then is the edge from the last vertex back to the first tested, so a list that
                // repeats its first vertex gets no extra zero-length edge.
                bool bClosed = Maths.Distance2D(lstVertexes[0], lstVertexes[lstVertexes.Count - 1]) > 0.001;
                for (int i = 0; i < lstVertexes.Count - 1; i++)
                {
                    if (Maths.IntersectSegments(pTestLine1, pTestLine2, lstVertexes[i], lstVertexes[i + 1], out dXint, out dYint, out bInt1, out bInt2) && bInt1 && bInt2)
                    {
                        dwIntersections++;
                    }
                }
                if (bClosed && Maths.IntersectSegments(pTestLine1, pTestLine2, lstVertexes[lstVertexes.Count - 1], lstVertexes[0], out dXint, out dYint, out bInt1, out bInt2) && bInt1 && bInt2)
                {
                    dwIntersections++;
                }

                // se il numero delle intersezioni è pari il punto è fuori
                if ((dwIntersections % 2) == 0)
                {
                    return false; // punto è fuori 
                }
                return true; ;
            }
            return false; // per lo meno un triangolo è necessario e un punto è ovvio 
        }

        //Calcola parametri del piano passante per le tre coordinate
        public static bool CalcPlane(XYZPoint pP, XYZPoint pQ, XYZPoint pR,
            out double dParA, out double dParB, out double dParC)
        {
            // Fits z = A·x + B·y + C through three points by Cramer's rule: dDen is twice the
            // signed XY area of the triangle, and the numerators swap in the Z values. Example:
            // (0,0,1), (1,0,3), (0,1,4) give dDen 1, A 2, B 3, C 1, so z = 2x + 3y + 1. Points
            // collinear in plan, which includes every vertical plane, make dDen 0 and return false
            // with zeros. Z.Value is used whether or not it is valid. With an origin set, A and B
            // are unchanged but C refers to the shifted frame, so evaluate with CalcPlaneElevation
            // under the same origin.
            bool bRes = false;
            if (m_bOrigin)
            {
                pP.X = pP.X - m_dOriginX;
                pP.Y = pP.Y - m_dOriginY;
                pQ.X = pQ.X - m_dOriginX;
                pQ.Y = pQ.Y - m_dOriginY;
                pR.X = pR.X - m_dOriginX;
                pR.Y = pR.Y - m_dOriginY;
            }
            double dDen = (pP.X * (pQ.Y - pR.Y) + pQ.X * (pR.Y - pP.Y) + pR.X * (pP.Y - pQ.Y));
            double dNum1 = (pP.Z.Value * (pQ.Y - pR.Y) + pQ.Z.Value * (pR.Y - pP.Y) + pR.Z.Value * (pP.Y - pQ.Y));
            double dNum2 = (pP.X * (pQ.Z.Value - pR.Z.Value) + pQ.X * (pR.Z.Value - pP.Z.Value) + pR.X * (pP.Z.Value - pQ.Z.Value));
            double dNum3 = (pP.X * (pQ.Y * pR.Z.Value - pR.Y * pQ.Z.Value) + pQ.X * (pR.Y * pP.Z.Value - pP.Y * pR.Z.Value) + pR.X * (pP.Y * pQ.Z.Value - pQ.Y * pP.Z.Value));
            if (dDen != 0)
            {
                dParA = dNum1 / dDen;
                dParB = dNum2 / dDen;
                dParC = dNum3 / dDen;
                bRes = true;
            }
            else
            {
                dParA = 0;
                dParB = 0;
                dParC = 0;
            }
            if (m_bOrigin)
            {
                pP.X = pP.X + m_dOriginX;
                pP.Y = pP.Y + m_dOriginY;
                pQ.X = pQ.X + m_dOriginX;
                pQ.Y = pQ.Y + m_dOriginY;
                pR.X = pR.X + m_dOriginX;
                pR.Y = pR.Y + m_dOriginY;
            }
            return bRes;
        }

        //Calcola parametri del piano passante per le tre coordinate
        public static bool CalcPlane(Geometry.Point3D pP, Geometry.Point3D pQ, Geometry.Point3D pR,
            out double dParA, out double dParB, out double dParC)
        {
            // Converts each Geometry.Point3D through Geometry.Utility.Point3D2XYZPoint and uses
            // the same fit, so the origin rule applies here too.
            return CalcPlane(Geometry.Utility.Point3D2XYZPoint(pP), Geometry.Utility.Point3D2XYZPoint(pQ), Geometry.Utility.Point3D2XYZPoint(pR),
                out dParA, out dParB, out dParC);
        }

        //Calcola parametri del piano passante per le tre coordinate
        public static void CalcPlane(XYZPoint p1, XYZPoint p2, XYZPoint p3, out double dParA, out double dParB, out double dParC, out double dParD)
        {
            // Plane in general form A·x + B·y + C·z + D = 0, where (A, B, C) is the normal from
            // the cross product of the edge vectors in determinant form. The points (0,0,1),
            // (1,0,3), (0,1,4) give A -2, B -3, C 1, D -1, i.e. z = 2x + 3y + 1. Collinear points
            // give all zeros, which CalcNormalElevation rejects and the six-argument
            // CalcPlaneElevation turns into 0. An origin shift changes only D.
            if (m_bOrigin)
            {
                p1.X = p1.X - m_dOriginX;
                p1.Y = p1.Y - m_dOriginY;
                p2.X = p2.X - m_dOriginX;
                p2.Y = p2.Y - m_dOriginY;
                p3.X = p3.X - m_dOriginX;
                p3.Y = p3.Y - m_dOriginY;
            }
            dParA = p1.Y * (p2.Z.Value - p3.Z.Value) + p2.Y * (p3.Z.Value - p1.Z.Value) + p3.Y * (p1.Z.Value - p2.Z.Value);
            dParB = p1.Z.Value * (p2.X - p3.X) + p2.Z.Value * (p3.X - p1.X) + p3.Z.Value * (p1.X - p2.X);
            dParC = p1.X * (p2.Y - p3.Y) + p2.X * (p3.Y - p1.Y) + p3.X * (p1.Y - p2.Y);
            dParD = -(p1.X * (p2.Y * p3.Z.Value - p3.Y * p2.Z.Value) +
                      p2.X * (p3.Y * p1.Z.Value - p1.Y * p3.Z.Value) +
                      p3.X * (p1.Y * p2.Z.Value - p2.Y * p1.Z.Value));
            if (m_bOrigin)
            {
                p1.X = p1.X + m_dOriginX;
                p1.Y = p1.Y + m_dOriginY;
                p2.X = p2.X + m_dOriginX;
                p2.Y = p2.Y + m_dOriginY;
                p3.X = p3.X + m_dOriginX;
                p3.Y = p3.Y + m_dOriginY;
            }
        }

        //Calcola parametri del piano passante per le tre coordinate
        public static void CalcPlane(Geometry.Point3D p1, Geometry.Point3D p2, Geometry.Point3D p3, out double dParA, out double dParB, out double dParC, out double dParD)
        {
            CalcPlane(Geometry.Utility.Point3D2XYZPoint(p1), Geometry.Utility.Point3D2XYZPoint(p2), Geometry.Utility.Point3D2XYZPoint(p3),
                out dParA, out dParB, out dParC, out dParD);
        }

        //Calcola la quota di una coordinata rispetto ad un piano
        public static double CalcPlaneElevation(double dX, double dY, double dParA, double dParB, double dParC)
        {
            // Evaluates z = A·x + B·y + C from the three-output CalcPlane, subtracting the origin
            // when one is set so the point is in the frame the parameters were fitted in. With z =
            // 2x + 3y + 1, the point (2,1) gives 8.
            if (m_bOrigin)
            {
                dX = dX - m_dOriginX;
                dY = dY - m_dOriginY;
            }
            return dParA * dX + dParB * dY + dParC;
        }

        //Calcola la quota di una coordinata rispetto ad un piano
        public static double CalcPlaneElevation(double dX, double dY, double dParA, double dParB, double dParC, double dParD)
        {
            // Solves the general form for z; a C within 0.000000001 of zero means a vertical plane
            // or a failed fit, and yields 0. With A -2, B -3, C 1, D -1 at (2,1): (4 + 3 + 1) / 1
            // = 8.
            if (m_bOrigin)
            {
                dX = dX - m_dOriginX;
                dY = dY - m_dOriginY;
            }
            if (!Utility.IsZero(dParC, 0.000000001))
                return (-dParA * dX - dParB * dY - dParD) / dParC;
            else
                return 0;
        }

        //Calcola la misura dell'altezza di una coordinata rispetto ad un piano
        public static bool CalcNormalElevation(double dX, double dY, double dZ, double dParA, double dParB, double dParC, double dParD, out double dNElev)
        {
            // Signed perpendicular distance from the point to the plane, positive on the side the
            // normal (A, B, C) points to. No origin shift is applied here, so the point must
            // already be in the frame the parameters were fitted in. A zero normal returns false.
            // Example: plane -2x - 3y + z - 1 = 0 and point (0,0,3) give (3 - 1) / √14, about
            // 0.535.
            dNElev = 0;
            double d = dParA * dParA + dParB * dParB + dParC * dParC;
            if (d > 0)
            {
                d = Math.Sqrt(d);
                dNElev = (dParA * dX + dParB * dY + dParC * dZ + dParD) / d;
                return true;
            }
            return false;
        }
        //Calcola i valori di proiezione di una coordinata su un piano
        public static bool CalcProjectionOnPlane(double dX, double dY, double dZ, double dParA, double dParB, double dParC, double dParD,
            out double dXprj, out double dYprj, out double dZprj)
        {
            // Foot of the perpendicular: the point moves against the unit normal by its signed
            // distance from CalcNormalElevation. A zero normal fails with zeros.
            double dNElev;
            if (CalcNormalElevation(dX, dY, dZ, dParA, dParB, dParC, dParD, out dNElev))
            {
                //Provo a fare la proiezione ortogonale sul piano
                Vector3D vTest = new Vector3D(dParA, dParB, dParC);
                vTest.Normalize();
                dXprj = dX - (vTest.X * dNElev);
                dYprj = dY - (vTest.Y * dNElev);
                dZprj = dZ - (vTest.Z * dNElev);
                return true;
            }
            dXprj = 0;
            dYprj = 0;
            dZprj = 0;
            return false;
        }

        //Calcola il punto di proiezione su un segmento
        public static bool CalcProjectionPointOnSegment(XYZPoint p1, XYZPoint p2, XYZPoint pP, out XYZPoint pRes)
        {
            // Projects P orthogonally onto the infinite 3D line through p1 and p2: d is the part
            // of p1→P perpendicular to the line, and removing it from P leaves the foot, which is
            // not clamped to the segment. Example: p1 (0,0,0), p2 (10,0,0), P (3,4,5): the dot
            // product 30 over squared length 100 gives d (0,4,5) and the foot (3,0,0). Z.Value of
            // all three is used whether valid or not, and the result is always marked as having Z.
            // Any exception from the vector arithmetic is caught, leaving the zeroed result and
            // false.
            bool bRes = false;
            pRes.X = 0;
            pRes.Y = 0;
            pRes.Z.Value = 0;
            pRes.Z.IsValue = false;
            try
            {
                Vector3D vA = new Vector3D(p1.X, p1.Y, p1.Z.Value);
                Vector3D vB = new Vector3D(p2.X, p2.Y, p2.Z.Value);
                Vector3D v = new Vector3D(pP.X, pP.Y, pP.Z.Value);
                Vector3D tAB = vB - vA;
                Vector3D tAV = v - vA;
                Vector3D d = tAV - (tAB * (tAV.DotProduct(tAB) / (tAB.Magnitude * tAB.Magnitude)));
                Vector3D vR = v - d;
                pRes.X = vR.X;
                pRes.Y = vR.Y;
                pRes.Z.Value = vR.Z;
                pRes.Z.IsValue = true;
                bRes = true;
            }
            catch
            { }
            return bRes;
        }

        //Data una prospettiva triangolare risolve il lato comune
        public static double SolveTriangle(double dD1, double dD2, double dAng)
        {
            // Law of cosines: the side opposite the angle dAng, in radians, between sides dD1 and
            // dD2; 3 and 4 at π/2 give 5.
            return Math.Sqrt(dD1 * dD1 + dD2 * dD2 - 2 * dD1 * dD2 * Math.Cos(dAng));
        }

        //Calcola l'area di un triangolo
        public static double TriangleArea2D(XYZPoint p1, XYZPoint p2, XYZPoint p3)
        {
            // Heron's formula on the XY side lengths: a 3-4-5 triangle gives half-perimeter 6 and
            // √36 = 6. Degenerate triangles, and rounding that drives the product below zero,
            // return 0.
            double dA = Distance2D(p1, p2);
            double dB = Distance2D(p2, p3);
            double dC = Distance2D(p3, p1);
            double p = (dA + dB + dC) / 2;
            double dRad = p * (p - dA) * (p - dB) * (p - dC);
            if (dRad > 0)
                return Math.Sqrt(dRad);
            else
                return 0;
        }
        //Calcola l'area di un triangolo
        public static double TriangleArea2D(Geometry.Point3D p1, Geometry.Point3D p2, Geometry.Point3D p3)
        {
            // Same Heron computation on the X and Y of Geometry.Point3D.
            double dA = Distance2D(p1, p2);
            double dB = Distance2D(p2, p3);
            double dC = Distance2D(p3, p1);
            double p = (dA + dB + dC) / 2;
            double dRad = p * (p - dA) * (p - dB) * (p - dC);
            if (dRad > 0)
                return Math.Sqrt(dRad);
            else
                return 0;
        }
        //Calcola l'area di un triangolo
        public static double TriangleArea2D(double dX1, double dY1, double dX2, double dY2, double dX3, double dY3)
        {
            // Same Heron computation on raw coordinates.
            double dA = Distance2D(dX1, dY1, dX2, dY2);
            double dB = Distance2D(dX2, dY2, dX3, dY3);
            double dC = Distance2D(dX3, dY3, dX1, dY1);
            double p = (dA + dB + dC) / 2;
            double dRad = p * (p - dA) * (p - dB) * (p - dC);
            if (dRad > 0)
                return Math.Sqrt(dRad);
            else
                return 0;
        }

        /// <summary>
        /// Uses Z.Value even when a point has no valid Z.
        /// </summary>
        public static double TriangleArea3D(XYZPoint p1, XYZPoint p2, XYZPoint p3)
        {
            return Maths.TriangleArea3D(p1.X, p1.Y, p1.Z.Value, p2.X, p2.Y, p2.Z.Value, p3.X, p3.Y, p3.Z.Value);
        }

        public static double TriangleArea3D(Geometry.Point3D p1, Geometry.Point3D p2, Geometry.Point3D p3)
        {
            return Maths.TriangleArea3D(p1.X, p1.Y, p1.Z, p2.X, p2.Y, p2.Z, p3.X, p3.Y, p3.Z);
        }
        /// <summary>
        /// Half the length of the cross product of the two edges from point 1, so the area is
        /// measured in 3D. (0,0,0), (4,0,0), (0,3,0) give the cross product (0,0,12) and area 6. A
        /// zero cross product, for collinear or repeated points, returns 0.
        /// </summary>
        public static double TriangleArea3D(double X1, double Y1, double Z1,
            double X2, double Y2, double Z2,
            double X3, double Y3, double Z3)
        {
            // vettore 01
            double asub1 = X2 - X1,
                bsub1 = Y2 - Y1,
                csub1 = Z2 - Z1;

            // vettore 02
            double asub2 = X3 - X1,
                bsub2 = Y3 - Y1,
                csub2 = Z3 - Z1;

            // parametri per componenti
            double a = bsub1 * csub2 - csub1 * bsub2,
                b = csub1 * asub2 - asub1 * csub2,
                c = asub1 * bsub2 - bsub1 * asub2;

            // restituisco area
            double rad = a * a + b * b + c * c;
            if (rad > 0)
                return 0.5 * Math.Sqrt(rad);
            else
                return rad;
        }
        #endregion
    }
}
