using System;
using MIRITIA.Core;
using MIRITIA.Geometry;
using Utility = MIRITIA.Core.Utility;

namespace MIRITIA.Topo.TPS
{
    /// <summary>
    /// Topography rutines
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// R - Earth radius: 6.378137e+6
        /// </summary>
        public const double EARTH_RADIUS = 6378137.0;

        /// <summary>
        /// Calculates the atmospheric correction factor
        /// </summary>
        /// <param name="dTemp"></param>
        /// <param name="dPress"></param>
        /// <param name="dHumidity"></param>
        public static double CalcAtmosphereCorrection(XDouble dTemp, XDouble dPress, XDouble dHumidity)
        {
            // Missing humidity counts as zero. A missing temperature or pressure returns 0, which
            // leaves distances unscaled when used as 1 + factor.
            if (!dHumidity.IsValue)
                dHumidity.Value = 0;

            if (dTemp.IsValue && dPress.IsValue)
                return CalcAtmosphereCorrection(dTemp.Value, dPress.Value, dHumidity.Value);
            else
                return 0;
        }

        /// <param name="dTemp">Celsius</param>
        /// <param name="dPress">mbar</param>
        /// <param name="dHumidity">mbar</param>
        public static double CalcAtmosphereCorrection(double dTemp, double dPress, double dHumidity)
        {
            // 1/273.15 is the gas expansion coefficient per °C, which brings the pressure term to
            // the measured temperature.
            double dMYear = (1.0 / 273.15);
            double MTemp = 1.0 + dMYear * dTemp;
            double F = 7.5 * dTemp / (237.3 + dTemp) + 0.7857;
            double dgMean = ((0.29535 * dPress / MTemp) - (0.04126 * dHumidity * Math.Pow(10, F) / MTemp));

            // The result is a dimensionless scale that callers apply as dist * (1 + result), so
            // the ppm value is divided by 10⁶.
            return ((286.338 - dgMean) / 1000000.0);
        }

        /// <summary>
        /// Calculate coordinamte
        /// </summary>
        /// <param name="dInstrumHeight"></param>
        /// <param name="dTargetHeight"></param>
        /// <param name="dHorizAngle"></param>
        /// <param name="dAzimuthCorr"></param>
        /// <param name="dVertAngle"></param>
        /// <param name="dSlopeDist"></param>
        /// <param name="bAdjust">Calculate HZ with corrections</param>
        public static bool CalcCoordinate(XYZPoint pStation, double dInstrumHeight, double dTargetHeight, double dHorizAngle,
                                double dAzimuthCorr, double dVertAngle, double dSlopeDist, bool bAdjust,
                                XDouble dAverageElev, XDouble dScaleFactor, XDouble dRefraction, out XYZPoint pPos)
        {
            XYZPoint pAux1;
            XYZPoint pAux2;

            return CalcCoordinate(TPSCalcMode.Standard, pStation, dInstrumHeight, dTargetHeight,
                dHorizAngle, dAzimuthCorr, dVertAngle, dSlopeDist, 0, 0, 0, 0, 0, bAdjust,
                dAverageElev, dScaleFactor, dRefraction, false, 0, 0, out pPos, out pAux1, out pAux2);
        }

        /// <summary>
        /// Calculate coordinamte
        /// </summary>
        /// <param name="dInstrumHeight"></param>
        /// <param name="dTargetHeight"></param>
        /// <param name="dHorizAngle"></param>
        /// <param name="dAzimuthCorr"></param>
        /// <param name="dVertAngle"></param>
        /// <param name="dSlopeDist"></param>
        /// <param name="bAdjust">Calculate HZ with corrections</param>
        public static bool CalcCoordinate(XYZPoint pStation, double dInstrumHeight, double dTargetHeight, double dHorizAngle,
                                double dAzimuthCorr, double dVertAngle, double dSlopeDist, bool bAdjust,
                                XDouble dAverageElev, XDouble dScaleFactor, XDouble dRefraction,
                                bool bAtmosphericCorrection, double dTemperature, double dPressure, out XYZPoint pPos)
        {
            XYZPoint pAux1;
            XYZPoint pAux2;

            return CalcCoordinate(TPSCalcMode.Standard, pStation, dInstrumHeight, dTargetHeight,
                dHorizAngle, dAzimuthCorr, dVertAngle, dSlopeDist, 0, 0, 0, 0, 0, bAdjust,
                dAverageElev, dScaleFactor, dRefraction, bAtmosphericCorrection, dTemperature, dPressure, out pPos, out pAux1, out pAux2);
        }
        /// <summary>
        /// Calculate coordinamte
        /// </summary>
        /// <param name="dInstrumHeight"></param>
        /// <param name="dTargetHeight"></param>
        /// <param name="dHorizAngle"></param>
        /// <param name="dAzimuthCorr"></param>
        /// <param name="dVertAngle"></param>
        /// <param name="dSlopeDist"></param>
        /// <param name="bAdjust">Calculate HZ with corrections</param>
        public static bool CalcCoordinate(TPSCalcMode mode, XYZPoint pStation, double dInstrumHeight, double dTargetHeight, double dHorizAngle,
                                double dAzimuthCorr, double dVertAngle, double dSlopeDist,
                                double dOffsetHA, double dOffsetVA, double dOffsetDist, double dOffsetSq, double dOffsetVert,
                                bool bAdjust, XDouble dAverageElev, XDouble dScaleFactor, XDouble dRefraction,
                                bool bAtmosphericCorrection, double dTemperature, double dPressure, out XYZPoint pPos, out XYZPoint pAux1, out XYZPoint pAux2)
        {
            bool bRes = false;

            // pPos is a struct out parameter. These fields are cleared first so a non-positive
            // distance returns false with a zeroed, Z-less point.
            pPos.X = 0;
            pPos.Y = 0;
            pPos.Z.Value = 0;
            pPos.Z.IsValue = false;

            pAux1 = new XYZPoint();
            pAux2 = new XYZPoint();

            if (dSlopeDist > 0)
            {
                // A zenith angle above π is a face-two reading. Mirroring it and turning Hz by π
                // gives the equivalent face-one observation.
                if (dVertAngle > Math.PI)
                {
                    dVertAngle = 2 * Math.PI - dVertAngle;
                    dHorizAngle = Utility.AdjustAngle(dHorizAngle + Math.PI, AngleType.Radian);
                }

                // Ok, normal calculation
                double dHD = CalcHorizontalDistance(dSlopeDist, dVertAngle, bAdjust, dRefraction, dAverageElev, dScaleFactor, bAtmosphericCorrection, dTemperature, dPressure); 
                double dVD = CalcVerticalDistance(dSlopeDist, dVertAngle, bAdjust, dRefraction, bAtmosphericCorrection, dTemperature, dPressure);

                // calculate coordinates
                pPos.X = pStation.X + dHD * Math.Sin(dHorizAngle + dAzimuthCorr);
                pPos.Y = pStation.Y + dHD * Math.Cos(dHorizAngle + dAzimuthCorr);

                // calculate height
                if (pStation.Z.IsValue)
                {
                    // Height is the station height plus the instrument height plus the vertical
                    // difference, minus the target height.
                    pPos.Z.Value = pStation.Z.Value + dInstrumHeight + dVD - dTargetHeight;
                    pPos.Z.IsValue = true;
                }
                else
                {
                    pPos.Z.Value = 0;
                    pPos.Z.IsValue = false;
                }

                switch (mode)
                {
                    case TPSCalcMode.OffsetDistance:
                        // Each offset mode keeps the directly measured point in pAux1 before pPos
                        // is replaced by the offset result.
                        pAux1 = pPos;
                        Maths.DistSq2XY(pPos.X, pPos.Y, pStation.X, pStation.Y, -dOffsetDist, -dOffsetSq, out pPos.X, out pPos.Y, out pAux2.X, out pAux2.Y);
                        if (pPos.Z.IsValue)
                            pPos.Z.Value += dOffsetVert;
                        pAux2.Z = pPos.Z;
                        break;

                    case TPSCalcMode.OffsetHA:
                        pAux1 = pPos;
                        pPos.X = pStation.X + dHD * Math.Sin(dOffsetHA + dAzimuthCorr);
                        pPos.Y = pStation.Y + dHD * Math.Cos(dOffsetHA + dAzimuthCorr);
                        break;

                    case TPSCalcMode.OffsetVA:
                        pAux1 = pPos;
                        // This recomputes height from the horizontal distance and the offset
                        // zenith angle. The target height is not subtracted in this mode.
                        dVD = dHD * Math.Tan(Math.PI / 2 - dOffsetVA);
                        if (pPos.Z.IsValue)
                            pPos.Z.Value = pStation.Z.Value + dInstrumHeight + dVD;
                        break;
                }

                bRes = true;
            }

            return (bRes);
        }

        /// <summary>
        /// Calc the horizontal distance of an electronic measure
        /// </summary>
        /// <param name="dSlopeDist">Slope distance</param>
        /// <param name="dVertAngle">Vertical angle measured from Zenit</param>
        /// <param name="bAdjust">If is true makes all the corrections</param>
        /// <param name="dRefraction">Referaction coefficient</param>
        /// <param name="dAverageElev">Average elevation for all the points</param>
        /// <param name="dScaleFactor">Average projection scale factor for all the points</param>
        public static double CalcHorizontalDistance(double dSlopeDist, double dVertAngle, bool bAdjust,
                                        XDouble dRefraction, XDouble dAverageElev, XDouble dScaleFactor,
                                        bool bAtmosphericCorrection = false, double dTemperature = 0, double dPressure = 0, double dHumidity = 0)
        {
            if (bAtmosphericCorrection)
                dSlopeDist *= (1 + CalcAtmosphereCorrection(dTemperature, dPressure, dHumidity));

            // convert slope distance to horizontal
            double dHD = dSlopeDist * Math.Cos(Math.PI / 2 - dVertAngle);

            if (bAdjust)
            {
                // apply ST-Chart earth-curvature and refraction
                if (dRefraction.IsValue)
                {
                    // The combined curvature and refraction term, (k - 2)/(2R) * VD * HD, shortens
                    // the horizontal distance.
                    double dCorr = dSlopeDist * Math.Sin(Math.PI / 2 - dVertAngle) *
                    (dRefraction.Value - 2.0) / (2 * EARTH_RADIUS) * dSlopeDist * Math.Cos(Math.PI / 2 - dVertAngle);

                    dHD = dHD + dCorr;
                }

                // Reduces the distance to sea level. For example, 637.8137 m elevation scales by 1
                // - 0.0001.
                if (dAverageElev.IsValue)
                    dHD *= (1.0 - dAverageElev.Value / EARTH_RADIUS);

                if (dScaleFactor.IsValue)
                    dHD *= dScaleFactor.Value;
            }
            return (dHD);
        }

        /// <summary>
        /// Calc the vertical distance of an electronic measure
        /// </summary>
        /// <param name="dSlopeDist">Slope distance</param>
        /// <param name="dVertAngle">Vertical angle measured from Zenit</param>
        /// <param name="bAdjust">If is true makes all the corrections</param>
        /// <param name="dRefraction">Referaction coefficient</param>
        public static double CalcVerticalDistance(double dSlopeDist, double dVertAngle, bool bAdjust,
                                                  XDouble dRefraction, bool bAtmosphericCorrection = false, 
                                                  double dTemperature = 0, double dPressure = 0, double dHumidity = 0)
        {
            if (bAtmosphericCorrection)
                dSlopeDist *= (1 + CalcAtmosphereCorrection(dTemperature, dPressure, dHumidity));

            // convert slope distance to Vertical
            double dVD = dSlopeDist * Math.Sin(Math.PI / 2 - dVertAngle);

            if (bAdjust && dRefraction.IsValue)
            {
                // apply ST-Chart earth-curvature and refraction
                double dCorr = dSlopeDist * Math.Cos(Math.PI / 2 - dVertAngle) *
                (1.0 - dRefraction.Value) / (2 * EARTH_RADIUS) * dSlopeDist * Math.Cos(Math.PI / 2 - dVertAngle);

                dVD = dVD + dCorr;
            }

            return (dVD);
        }

        public static double SeaLevelReductionScaleFactor(XDouble dAverageElev)
        {
            if (dAverageElev.IsValue)
                return (1.0 - dAverageElev.Value / EARTH_RADIUS);
            else
                return 1.0;
        }

        /// <summary>
        /// Calculate the free-station position, based in 2 control points
        /// </summary>
        /// <param name="X1">1st control X</param>
        /// <param name="Y1">1st control Y</param>
        /// <param name="X2">2nd control X</param>
        /// <param name="Y2">2nd control Y</param>
        /// <param name="dA1">Topo Angle at 1st control</param>
        /// <param name="D1">Topo Distance at 1st control</param>
        /// <param name="dA2">Bearing to 2nd control</param>
        /// <param name="dD2">distance between the stations</param>
        /// <param name="X">Output station position</param>
        /// <param name="Y">Output station position</param>
        public static bool Resection2Points(double dX1, double dY1, double dX2, double dY2, double dA1, XDouble dD1, double dA2, XDouble dD2, out double dX, out double dY)
        {
            bool bRes = false;
            dX = 0;
            dY = 0;

            // Swaps the controls so that control 1 is the one with a known distance, choosing the
            // shorter distance when both are known.
            if (!dD1.IsValue || (dD1.IsValue && dD2.IsValue && dD1.Value > dD2.Value))
            {
                Utility.Swap(ref dD1, ref dD2);
                Utility.Swap(ref dA1, ref dA2);
                Utility.Swap(ref dX1, ref dX2);
                Utility.Swap(ref dY1, ref dY2);
            }

            double dDistC1C2 = Math.Sqrt((dX2 - dX1) * (dX2 - dX1) + (dY2 - dY1) * (dY2 - dY1));

            // Coincident controls (closer than 1e-5) give no direction, so the method returns
            // false.
            if (dD1.IsValue && !Utility.IsZero(dDistC1C2, 1e-05))
            {
                // The half-angle form 2*atan2(dx, dy + d) gives the control 1 to control 2
                // azimuth.
                double A12 = Utility.AdjustAngle(2 * Math.Atan2(dX2 - dX1, dY2 - dY1 + dDistC1C2), AngleType.Radian);
                double dAa = dA1 - dA2;
                // By the sine rule, the angle at control 2 is opposite the distance to control 1.
                double dAb = Math.Asin(dD1.Value * Math.Sin(dAa) / dDistC1C2);
                double dAc = dAa + dAb + Math.PI;
                double A1P = A12 + dAc;

                dX = dX1 + dD1.Value * Math.Sin(A1P);
                dY = dY1 + dD1.Value * Math.Cos(A1P);
                bRes = true;
            }
            return (bRes);
        }

        //=============================================================================
        //dAPC: angulo PAC en radianes, entre 0 y PI2
        //dCPB: angulo CPB en radianes, entre 0 y PI2
        //El u_versor P-B debe estar forzosamente a la derecha de u_versor A-C (horari)
        //El angulo entre u_versor P-C y u_versor P-A es de ( 2*PI - dcalc( APC+CPB ) )
        //dcalc es el angulo absoluto que hay entre dos angulos sin tener en cuenta la
        //posicion de los ejes X e Y (signos de las componentes (-1, -1), (1,-1)...)
        //=============================================================================
        public static bool Resection3Points(double dXA, double dYA, double dXC, double dYC, double dXB, double dYB, double dAPC, double dCPB, out double dXP, out double dYP)
        {
            dXP = 0;
            dYP = 0;
            bool bRes;

            try
            {
                double dUX = 0, dUY = 0;
                double dDX = 0, dDY = 0, dDAC = 0, dDCP = 0;
                Maths.Versore(dXA, dYA, dXC, dYC, out dUX, out dUY, out dDX, out dDY, out dDAC);
                double dGFi1 = Maths.Versore2Azimut(dUX, dUY);
                Maths.Versore(dXB, dYB, dXC, dYC, out dUX, out dUY, out dDX, out dDY, out dDCP);
                double dGFi2 = Maths.Versore2Azimut(dUX, dUY);

                // Diferencia angular entre ambos versores U
                double dAcalcU2U3 = Utility.AdjustAngle(dGFi1 - dGFi2, AngleType.Radian);

                // This is half of the two unknown angles' sum in the quadrilateral, with the
                // angles at A and B as the unknowns.
                double dXi = Math.PI - (dAPC + dCPB + dAcalcU2U3) / 2;

                // The ratio of the sides, weighted by the sines of the observed angles, gives the
                // auxiliary angle used to split that sum into its two parts.
                double dRa = dDCP / dDAC * Math.Sin(dAPC) / Math.Sin(dCPB);
                double dAd = Math.Atan(1 / dRa);

                double dAh1 = Math.Atan(Math.Tan(dXi) * (1 / Math.Tan(Math.PI / 4 + dAd)));

                double dAP = dXi + dAh1;
                double dCP = dXi - dAh1;

                double dDP = dDAC * Math.Sin(dAPC + dAP) / Math.Sin(dAPC);

                // The azimuth of A to C, turned by the angle at A, gives the azimuth from A to P.
                double dGFiC = dGFi1 + dAP;

                dXP = dXA + dDP * Math.Sin(dGFiC);
                dYP = dYA + dDP * Math.Cos(dGFiC);

                bRes = true;
            }
            catch
            {
                bRes = false;
            }
            return bRes;
        }

        public static void CalcNextPointHAVA(XYZPoint pStationPos, Point3DExt pNextPoint, double dCorrAz,
                                              double dHInstrument, double dHTarget, out double dHA, out XDouble dVA)
        {
            double dUX = 0, dUY = 0, dDX = 0, dDY = 0, dHD = 0;
            // calculate the current user angle (Hz and V)
            Maths.Versore(pStationPos.X, pStationPos.Y, pNextPoint.X, pNextPoint.Y, out dUX, out dUY, out dDX, out dDY, out dHD);
            // The horizontal angle is the grid azimuth minus the station orientation correction,
            // and it is not normalised.
            dHA = Maths.Versore2Azimut(dUX, dUY) - dCorrAz;
            // A zenith angle needs both heights and a nonzero horizontal distance. Otherwise dVA
            // is marked as having no value.
            if (pStationPos.Z.IsValue && pNextPoint.HasZValue && dHD > 0)
            {
                dUY = pNextPoint.Z + dHTarget - pStationPos.Z.Value - dHInstrument;
                dVA.IsValue = true;
                // This gives the zenith angle. A rise equal to the horizontal distance gives π/4.
                dVA.Value = Math.PI / 2 - Math.Atan2(dUY, dHD);
            }
            else
            {
                dVA.IsValue = false;
                dVA.Value = 0;
            }
        }
    }
}
