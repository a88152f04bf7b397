using System;
using MIRITIA.Core;
using MIRITIA.Topo;
using MIRITIA.Topo.GPS;
using MIRITIA.Topo.TPS;
using Xunit;

namespace Zenith.Tests
{
    // Jobs 1-6 of the core parts (009): adjustments, transformations, reductions, conversions.
    // Expected values are worked out by hand in the comments.
    public class TopoTests
    {
        [Fact]
        public void HorizontalNetwork_AdjustsFreeNodeBetweenTwoDistancesAndAnAzimuth()
        {
            // A(0,0) and C(200,0) fixed; P on the line between them. AP = 100.02, PC = 100.00:
            // least squares gives x = (100.02 + 200 - 100.00) / 2 = 100.01, both residuals 0.01.
            // The azimuth A->P = 90° holds y = 0. vTv = 0.0002, dof = 3 - 2 = 1, So = 0.014142;
            // N_xx = 1 + 1 = 2, so sigma_x = So * sqrt(1/2) = 0.01.
            HorizontalNetAdj net = new HorizontalNetAdj();
            HorizontalNetAdjNode p = net.AddNode(3, 100.5, 1.0);
            net.AddControlNode(1, 0, 0);
            net.AddControlNode(2, 200, 0);
            net.AddDistanceObservation(1, 3, 100.02, 0.01);
            net.AddDistanceObservation(3, 2, 100.00, 0.01);
            net.AddAzimutObservation(1, 3, Math.PI / 2, 1);

            Assert.True(net.Solve(false));
            Assert.Equal(100.01, p.m_dXAdjusted, 4);
            Assert.Equal(0.0, p.m_dYAdjusted, 4);
            Assert.Equal(1, net.DegreeOfFreedom);
            Assert.Equal(Math.Sqrt(0.0002), net.SO, 4);
            Assert.Equal(0.01, p.m_dXStdDev, 4);
        }

        [Fact]
        public void HorizontalNetwork_AzimuthDueNorthFromAStartJustWestOfNorth()
        {
            // The first test turned a quarter: A(0,0), C(0,200); AP = 100.02, PC = 100.00, azimuth A->P = 0.
            // P starts at (-1, 100), computed azimuth near 2pi: P = (0, 100.01).
            HorizontalNetAdj net = new HorizontalNetAdj();
            HorizontalNetAdjNode p = net.AddNode(3, -1.0, 100.5);
            net.AddControlNode(1, 0, 0);
            net.AddControlNode(2, 0, 200);
            net.AddDistanceObservation(1, 3, 100.02, 0.01);
            net.AddDistanceObservation(3, 2, 100.00, 0.01);
            net.AddAzimutObservation(1, 3, 0, 1);

            Assert.True(net.Solve(false));
            Assert.Equal(0.0, p.m_dXAdjusted, 4);
            Assert.Equal(100.01, p.m_dYAdjusted, 4);
        }

        [Fact]
        public void HorizontalNetwork_FailsWhenANodeIsNotFixedByTheObservations()
        {
            // P starts on the line through A and C, so two distances along it say nothing about
            // y: the normal matrix is singular.
            HorizontalNetAdj net = new HorizontalNetAdj();
            net.AddNode(3, 100, 0);
            net.AddControlNode(1, 0, 0);
            net.AddControlNode(2, 200, 0);
            net.AddDistanceObservation(1, 3, 100.02, 0.01);
            net.AddDistanceObservation(3, 2, 100.00, 0.01);

            Assert.False(net.Solve(false));
        }

        [Fact]
        public void LevellingNetwork_SplitsTheMisclosureBetweenTwoLines()
        {
            // A = 100, B = 110 fixed. A->P +5.010 gives 105.010, P->B +5.000 gives 105.000:
            // P = 105.005, residuals 0.005 each, So = sqrt(0.00005 / 1), sigma = So / sqrt(2) = 0.005.
            VerticalNetAdj net = new VerticalNetAdj();
            VerticalNetAdjNode p = net.AddNode(3, 0);
            net.AddControlNode(1, 100.0);
            net.AddControlNode(2, 110.0);
            net.AddObservation(1, 3, 5.010, 1);
            net.AddObservation(3, 2, 5.000, 1);

            Assert.True(net.Solve(false));
            Assert.Equal(105.005, p.m_dElevationAdjusted, 6);
            Assert.Equal(Math.Sqrt(0.00005), net.SO, 6);
            Assert.Equal(0.005, p.m_dElevationStdDev, 6);
        }

        [Fact]
        public void LevellingNetwork_WeightsLinesByTheInverseOfTheirVariance()
        {
            // Same lines with variances 1 and 4: P = (105.010 * 1 + 105.000 * 0.25) / 1.25 = 105.008.
            VerticalNetAdj net = new VerticalNetAdj();
            VerticalNetAdjNode p = net.AddNode(3, 0);
            net.AddControlNode(1, 100.0);
            net.AddControlNode(2, 110.0);
            net.AddObservation(1, 3, 5.010, 1);
            net.AddObservation(3, 2, 5.000, 4);

            Assert.True(net.Solve(true));
            Assert.Equal(105.008, p.m_dElevationAdjusted, 6);
        }

        [Fact]
        public void Networks_NodeReturnedByAddNodeKeepsItsPointWhenControlsComeFirst()
        {
            // Controls added before the free node: sorting puts the free node first, and the object
            // AddNode gave back still describes point 3 (same lines as the tests above).
            VerticalNetAdj level = new VerticalNetAdj();
            level.AddControlNode(1, 100.0);
            level.AddControlNode(2, 110.0);
            VerticalNetAdjNode p = level.AddNode(3, 0);
            level.AddObservation(1, 3, 5.010, 1);
            level.AddObservation(3, 2, 5.000, 1);
            Assert.True(level.Solve(false));
            Assert.Equal(3, p.m_IDpoint);
            Assert.Equal(105.005, p.m_dElevationAdjusted, 6);

            HorizontalNetAdj net = new HorizontalNetAdj();
            net.AddControlNode(1, 0, 0);
            net.AddControlNode(2, 200, 0);
            HorizontalNetAdjNode q = net.AddNode(3, 100.5, 1.0);
            net.AddDistanceObservation(1, 3, 100.02, 0.01);
            net.AddDistanceObservation(3, 2, 100.00, 0.01);
            net.AddAzimutObservation(1, 3, Math.PI / 2, 1);
            Assert.True(net.Solve(false));
            Assert.Equal(3, q.m_IDpoint);
            Assert.Equal(100.01, q.m_dXAdjusted, 4);
            Assert.Equal(0.0, q.m_dYAdjusted, 4);
        }

        [Fact]
        public void Helmert2D_FindsShiftRotationAndScale()
        {
            // x' = 1.2x - 1.6y + 100, y' = 1.2y + 1.6x + 200: scale 2, rotation atan2(1.6, 1.2).
            ConformalAdj2D t = new ConformalAdj2D();
            t.AddControlPoint(1, 0, 0, 100, 200);
            t.AddControlPoint(2, 10, 0, 112, 216);
            t.AddControlPoint(3, 0, 10, 84, 212);

            Assert.True(t.Execute(true));
            double[] par = t.GetTransformationParameters();
            Assert.Equal(100, par[0], 6);
            Assert.Equal(200, par[1], 6);
            Assert.Equal(Math.Atan2(1.6, 1.2), par[2], 9);
            Assert.Equal(2, par[3], 9);
            double x = 5, y = 5;
            Assert.True(t.CalculatePoint(ref x, ref y));
            Assert.Equal(98, x, 6);   // 6 - 8 + 100
            Assert.Equal(214, y, 6);  // 6 + 8 + 200
        }

        [Fact]
        public void Helmert2D_ScaleAtAQuarterTurn()
        {
            // x' = -2y + 100, y' = 2x + 200: a = 0, b = 2, so theta = 90° and scale sqrt(0 + 4) = 2.
            ConformalAdj2D t = new ConformalAdj2D();
            t.AddControlPoint(1, 0, 0, 100, 200);
            t.AddControlPoint(2, 10, 0, 100, 220);
            t.AddControlPoint(3, 0, 10, 80, 200);
            Assert.True(t.Execute(true));
            Assert.Equal(Math.PI / 2, t.GetTransformationParameters()[2], 9);
            Assert.Equal(2, t.GetTransformationParameters()[3], 9);
        }

        [Fact]
        public void Inverse_OfWidelyScaledMatricesAndSevenParametersAtUtmSizedPoints()
        {
            // diag(1e8, 1e-6) inverts to diag(1e-8, 1e6).
            MIRITIA.Matrix.GeneralMatrix m = new MIRITIA.Matrix.GeneralMatrix(2, 2);
            m.SetElement(0, 0, 1e8);
            m.SetElement(1, 1, 1e-6);
            MIRITIA.Matrix.GeneralMatrix inv = m.Inverse();
            Assert.Equal(1, inv.GetElement(0, 0) * 1e8, 9);
            Assert.Equal(1e6, inv.GetElement(1, 1), 6);

            // UTM-sized points shifted by (100, 200, 50): no rotation, scale 1.
            ConformalAdj3D t = new ConformalAdj3D();
            t.AddControlPoint(1, 451000, 5001000, 100, 451100, 5001200, 150);
            t.AddControlPoint(2, 451010, 5001000, 100, 451110, 5001200, 150);
            t.AddControlPoint(3, 451000, 5001010, 100, 451100, 5001210, 150);
            t.AddControlPoint(4, 451000, 5001000, 110, 451100, 5001200, 160);
            int iIter;
            Assert.Equal(ConformalAdj3D.NETADJ_SUCCESS, t.Execute(false, out iIter));
            double x = 451005, y = 5001005, z = 105;
            t.CalcPoint(ref x, ref y, ref z);
            Assert.Equal(451105, x, 4);
            Assert.Equal(5001205, y, 4);
            Assert.Equal(155, z, 4);

            // The 2D fit on UTM-sized points 1 km apart, shifted by (100, 200), is solved, not refused.
            ConformalAdj2D h = new ConformalAdj2D();
            h.AddControlPoint(1, 451000, 5001000, 451100, 5001200);
            h.AddControlPoint(2, 452000, 5001000, 452100, 5001200);
            h.AddControlPoint(3, 451000, 5002000, 451100, 5002200);
            Assert.True(h.Execute(true));
            x = 451500; y = 5001500;
            Assert.True(h.CalculatePoint(ref x, ref y));
            Assert.Equal(451600, x, 1);
            Assert.Equal(5001700, y, 1);
        }

        [Fact]
        public void SevenParameter3D_MatrixMapsPointsAsTheClassDoes()
        {
            // omega = phi = 90°, kappa = 0: M11..M33 = 0 1 0 / 0 0 1 / 1 0 0, and a point maps through the
            // transpose: (10, 20, 30) -> (30, 10, 20); scale 2 and shift (100, 200, 300) give (160, 220, 340).
            ConformalAdj3D t = new ConformalAdj3D();
            t.SetParameters(100, 200, 300, Math.PI / 2, Math.PI / 2, 0, 2);
            double[] m = t.GetTransformationMatrix();
            double[] p = { 10, 20, 30, 1 };
            double[] expected = { 160, 220, 340 };
            for (int r = 0; r < 3; r++)
                Assert.Equal(expected[r], m[r * 4] * p[0] + m[r * 4 + 1] * p[1] + m[r * 4 + 2] * p[2] + m[r * 4 + 3], 9);
        }

        [Fact]
        public void SevenParameter3D_FindsRotationAboutZScaleAndShift()
        {
            // kappa = 90°, scale 2, shift (1000, 2000, 50), omega = phi = 0:
            // X' = -2Y + 1000, Y' = 2X + 2000, Z' = 2Z + 50.
            ConformalAdj3D t = new ConformalAdj3D();
            t.AddControlPoint(1, 0, 0, 0, 1000, 2000, 50);
            t.AddControlPoint(2, 10, 0, 0, 1000, 2020, 50);
            t.AddControlPoint(3, 0, 10, 0, 980, 2000, 50);
            t.AddControlPoint(4, 0, 0, 10, 1000, 2000, 70);

            int iIter;
            Assert.Equal(ConformalAdj3D.NETADJ_SUCCESS, t.Execute(false, out iIter));
            double[] par = t.GetTransformationParameters();
            Assert.Equal(1000, par[0], 6);
            Assert.Equal(2000, par[1], 6);
            Assert.Equal(50, par[2], 6);
            Assert.Equal(0, par[3], 9);
            Assert.Equal(0, par[4], 9);
            Assert.Equal(Math.PI / 2, par[5], 9);
            Assert.Equal(2, par[6], 9);
            double x = 5, y = 5, z = 5;
            t.CalcPoint(ref x, ref y, ref z);
            Assert.Equal(990, x, 6);
            Assert.Equal(2010, y, 6);
            Assert.Equal(60, z, 6);

            // Rigid: the scale stays 1 while the rest is fitted, so the shift matches the centroids,
            // (995, 2005, 55) - R(2.5, 2.5, 2.5) = (997.5, 2002.5, 52.5), and (5, 5, 5) goes to (992.5, 2007.5, 57.5).
            ConformalAdj3D r = new ConformalAdj3D();
            r.RigidBody = true;
            r.AddControlPoint(1, 0, 0, 0, 1000, 2000, 50);
            r.AddControlPoint(2, 10, 0, 0, 1000, 2020, 50);
            r.AddControlPoint(3, 0, 10, 0, 980, 2000, 50);
            r.AddControlPoint(4, 0, 0, 10, 1000, 2000, 70);
            Assert.Equal(ConformalAdj3D.NETADJ_SUCCESS, r.Execute(false, out iIter));
            Assert.Equal(1, r.Scale);
            x = 5; y = 5; z = 5;
            r.CalcPoint(ref x, ref y, ref z);
            Assert.Equal(992.5, x, 6);
            Assert.Equal(2007.5, y, 6);
            Assert.Equal(57.5, z, 6);

            // The first three points share Y = 0, so no starting values are found; the iteration
            // starts from scale 1 and no rotation. Scale 5, cos/sin of kappa 0.8/0.6 (36.87°):
            // X' = 4X - 3Y + 1000, Y' = 3X + 4Y + 2000, Z' = 5Z + 50, so (5, 5, 5) goes to (1005, 2035, 75).
            ConformalAdj3D f = new ConformalAdj3D();
            f.AddControlPoint(1, 0, 0, 0, 1000, 2000, 50);
            f.AddControlPoint(2, 10, 0, 0, 1040, 2030, 50);
            f.AddControlPoint(3, 0, 0, 10, 1000, 2000, 100);
            f.AddControlPoint(4, 0, 10, 0, 970, 2040, 50);
            Assert.Equal(ConformalAdj3D.NETADJ_SUCCESS, f.Execute(false, out iIter));
            x = 5; y = 5; z = 5;
            f.CalcPoint(ref x, ref y, ref z);
            Assert.Equal(1005, x, 4);
            Assert.Equal(2035, y, 4);
            Assert.Equal(75, z, 4);
        }

        [Fact]
        public void SevenParameter3D_NeedsThreePoints()
        {
            ConformalAdj3D t = new ConformalAdj3D();
            t.AddControlPoint(1, 0, 0, 0, 1000, 2000, 50);
            t.AddControlPoint(2, 10, 0, 0, 1000, 2020, 50);
            int iIter;
            Assert.Equal(ConformalAdj3D.NETADJ_NOSOLUTION, t.Execute(false, out iIter));
        }

        private static ElevationAdjustment ThreeTiltedPoints()
        {
            // Height differences 0.1, 0.2, 0.3 at (0,0), (10,0), (0,10): dz = 0.1 + 0.01x + 0.02y.
            ElevationAdjustment adj = new ElevationAdjustment();
            adj.AddControlPoint(1, 0, 0, 50.0, 0, 0, 50.1);
            adj.AddControlPoint(2, 10, 0, 50.0, 10, 0, 50.2);
            adj.AddControlPoint(3, 0, 10, 50.0, 0, 10, 50.3);
            return adj;
        }

        [Fact]
        public void ElevationAdjustment_ThreePointsFitAPlane()
        {
            // At (10,10) the plane gives 0.1 + 0.1 + 0.2 = 0.4 (the mean would give 0.2).
            ElevationAdjustment adj = ThreeTiltedPoints();
            Assert.True(adj.Execute());
            double z;
            Assert.True(adj.CalculateZ(10, 10, 100, out z));
            Assert.Equal(100.4, z, 9);
        }

        [Fact]
        public void ElevationAdjustment_WithoutThePlaneUsesTheMeanDifference()
        {
            ElevationAdjustment adj = ThreeTiltedPoints();
            adj.UseAveragePlane = false;
            Assert.True(adj.Execute());
            double z;
            Assert.True(adj.CalculateZ(10, 10, 100, out z));
            Assert.Equal(100.2, z, 9);
            Assert.Equal(0.2, adj.ElevationCorrection, 9);
        }

        [Fact]
        public void StraightLineFit_GivesSlopeInterceptAndTheirDeviations()
        {
            // (0,1) (1,3) (2,5) (3,6): n=4, Sx=6, Sy=15, Sxx=14, Sxy=31 -> m = 34/20 = 1.7,
            // b = (15 - 10.2)/4 = 1.2. Residuals -0.2, 0.1, 0.4, -0.3: sum 0.30, dof 2, s = sqrt(0.15).
            // inv([[14,6],[6,4]]) diagonal 4/20 and 14/20.
            TStraightLineFitAdjustment fit = new TStraightLineFitAdjustment();
            HorizontalNetAdjNode line = fit.AddCoefficient(1, 1);
            fit.AddPoint(0, 1);
            fit.AddPoint(1, 3);
            fit.AddPoint(2, 5);
            fit.AddPoint(3, 6);

            Assert.True(fit.Solve());
            Assert.Equal(1.7, line.m_dXAdjusted, 4);
            Assert.Equal(1.2, line.m_dYAdjusted, 4);
            Assert.Equal(Math.Sqrt(0.15 * 0.2), line.m_dXStdDev, 4);
            Assert.Equal(Math.Sqrt(0.15 * 0.7), line.m_dYStdDev, 4);
        }

        [Fact]
        public void TotalStation_PolarMeasureGivesCoordinates()
        {
            // HA 90°, zenith 60°, SD 100: HD = 100 sin 60° = 86.6025, VD = 100 cos 60° = 50;
            // Z = 100 + 1.5 + 50 - 2.0.
            XYZPoint station = new XYZPoint(1000, 2000, 100, true);
            XYZPoint pos;
            Assert.True(MIRITIA.Topo.TPS.Utils.CalcCoordinate(station, 1.5, 2.0, Math.PI / 2, 0, Math.PI / 3, 100, false,
                new XDouble(), new XDouble(), new XDouble(), out pos));
            Assert.Equal(1000 + 50 * Math.Sqrt(3), pos.X, 6);
            Assert.Equal(2000, pos.Y, 6);
            Assert.True(pos.Z.IsValue);
            Assert.Equal(149.5, pos.Z.Value, 6);
        }

        [Fact]
        public void FreeStation_ThreePointResectionFindsTheStation()
        {
            // Station P(0,0); A(0,100) at azimuth 0°, C(100,100) at 45°, B(100,-100) at 135°:
            // angles APC = 45°, CPB = 90°. P is not on the circle through A, C, B.
            double x, y;
            Assert.True(MIRITIA.Topo.TPS.Utils.Resection3Points(0, 100, 100, 100, 100, -100, Math.PI / 4, Math.PI / 2, out x, out y));
            Assert.Equal(0, x, 6);
            Assert.Equal(0, y, 6);
        }

        [Fact]
        public void GsiWords_AreReadInTheirUnits()
        {
            // Unit 4: 090°30'15.0" ; unit 0: 12345 mm ; unit 2: 100.00000 gon = pi/2.
            Assert.Equal((90 + 30 / 60.0 + 15 / 3600.0) * Math.PI / 180, MIRITIA.Topo.Utils.ReadGSIValue("21.024+09030150"), 9);
            Assert.Equal(12.345, MIRITIA.Topo.Utils.ReadGSIValue("31..00+00012345"), 9);
            Assert.Equal(Math.PI / 2, MIRITIA.Topo.Utils.ReadGSIValue("21.022+10000000"), 9);
        }

        [Fact]
        public void Stationing_WritesAndReadsKilometreAndTwentyUnitStations()
        {
            Assert.Equal("12+345.678m", TopoConverter.StationToString(12345.678, DistanceUnits.Meters, StationType.PK, 3, true));
            Assert.Equal("2+05.50", TopoConverter.StationToString(45.5, DistanceUnits.Meters, StationType.Progressiva, 2, false));
            bool bError;
            Assert.Equal(12345.678, TopoConverter.StringToStation("12+345.678", DistanceUnits.Meters, StationType.PK, out bError), 6);
            Assert.False(bError);
            // 1+000.000 in US survey feet: 1000 ft * 1200/3937 m.
            Assert.Equal(1000 * 1200.0 / 3937.0, TopoConverter.StringToStation("1+000.000", DistanceUnits.US_Foot, StationType.PK, out bError), 6);
        }

        [Fact]
        public void Stationing_NegativeStationsReadBackWhole()
        {
            // "1-200.000" is -(1000 + 200) = -1200; "2-05.50" is -(2 * 20 + 5.5) = -45.5.
            bool bError;
            Assert.Equal(-1200, TopoConverter.StringToStation("1-200.000", DistanceUnits.Meters, StationType.PK, out bError), 6);
            Assert.Equal(-45.5, TopoConverter.StringToStation("2-05.50", DistanceUnits.Meters, StationType.Progressiva, out bError), 6);
        }

        [Fact]
        public void Gnss_LatLongHeightToEcefAndBack()
        {
            // On the equator at 90°E, 100 m up: X = 0, Y = a + 100, Z = 0.
            GPSPositionECEF ecef = MIRITIA.Topo.GPS.Utils.LLH2ECEF(new GPSPosition(0, Math.PI / 2, 100));
            Assert.Equal(0, ecef.X, 6);
            Assert.Equal(6378237.0, ecef.Y, 6);
            Assert.Equal(0, ecef.Z, 6);

            GPSPositionECEF back;
            back.X = 6378237.0;
            back.Y = 0;
            back.Z = 0;
            GPSPosition llh = MIRITIA.Topo.GPS.Utils.ECEF2LLH(back);
            Assert.Equal(0, llh.Latitude, 9);
            Assert.Equal(0, llh.Longitude, 9);
            Assert.Equal(100, llh.Height, 4);
        }
    }
}
