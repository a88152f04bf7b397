using System;
using System.Collections.Generic;
using MIRITIA;
using MIRITIA.Core;
using Xunit;

namespace Zenith.Tests
{
    // Jobs 7 (Maths and angle helpers, 005/008) and 8 (LanguageManager, 001).
    public class CoreTests
    {
        [Fact]
        public void Area_OfASquareWithASemicircularEdge()
        {
            // Closed ring around a square 10 x 10, counter-clockwise; edge (0,0)->(10,0) has bulge 1, a semicircle of
            // radius 5 outside the square. Plan: area 100 + 25pi/2, perimeter 30 + 5pi.
            // Z: 0, 10, 10, 0. The arced edge rises 10 over its chord, so in its tilted plane
            // the circle through its ends and its middle (5,-5,5) has chord 10*sqrt2, sagitta 5,
            // R = 7.5 and half-angle acos(1/3): length 15 acos(1/3). The other edges: 10,
            // 10*sqrt2, 10. Vertex mean (5, 5, 5).
            List<XYZPoint> pts = new List<XYZPoint>
            {
                new XYZPoint(0, 0, 0, true), new XYZPoint(10, 0, 10, true),
                new XYZPoint(10, 10, 10, true), new XYZPoint(0, 10, 0, true), new XYZPoint(0, 0, 0, true)
            };
            List<double> bulges = new List<double> { 1, 0, 0, 0, 0 };
            double area, perimeter;
            XDouble perimeter3D;
            XYZPoint bar;

            Assert.True(Maths.CalcArea(pts, bulges, true, out area, out perimeter, out perimeter3D, out bar));
            Assert.Equal(100 + 12.5 * Math.PI, area, 6);
            Assert.Equal(30 + 5 * Math.PI, perimeter, 6);
            Assert.True(perimeter3D.IsValue);
            Assert.Equal(15 * Math.Acos(1 / 3.0) + 20 + 10 * Math.Sqrt(2), perimeter3D.Value, 6);
            Assert.Equal(5, bar.X, 9);
            Assert.Equal(5, bar.Y, 9);
            Assert.Equal(5, bar.Z.Value, 9);

            // The Point3D overload adds the same arc to its 3D perimeter.
            List<MIRITIA.Geometry.Point3D> pts3 = pts.ConvertAll(p => new MIRITIA.Geometry.Point3D(p.X, p.Y, p.Z.Value));
            MIRITIA.Geometry.Point3D bar3;
            Maths.CalcArea(pts3, new List<double> { 1, 0, 0, 0, 0 }, true, out area, out perimeter, out perimeter3D, out bar3);
            Assert.Equal(15 * Math.Acos(1 / 3.0) + 20 + 10 * Math.Sqrt(2), perimeter3D.Value, 6);
        }

        [Fact]
        public void Area_KeepsTheSignOfTheBulge()
        {
            // The 10 x 10 square's edge on y = 0 with bulge -1: counter-clockwise ((0,0)->(10,0)) the
            // semicircle of radius 5 bulges inward, 100 - 12.5pi; clockwise ((10,0)->(0,0)) outward, 100 + 12.5pi.
            Assert.Equal(100 - 12.5 * Math.PI, Area(new double[] { 0, 10, 10, 0, 0 }, new double[] { 0, 0, 10, 10, 0 }, new List<double> { -1, 0, 0, 0, 0 }, false), 6);
            Assert.Equal(100 + 12.5 * Math.PI, Area(new double[] { 0, 0, 10, 10, 0 }, new double[] { 0, 10, 10, 0, 0 }, new List<double> { 0, 0, 0, -1, 0 }, false), 6);
            // Point3D overload: the diamond (0,0) (5,-5) (10,0) (5,5), area 50, with bulge -1 on its edge along
            // x = y (chord sqrt50, half-disc 6.25pi): inward counter-clockwise, outward clockwise.
            double[] xs = { 0, 5, 10, 5, 0 };
            Assert.Equal(50 - 6.25 * Math.PI, Area(xs, new double[] { 0, -5, 0, 5, 0 }, new List<double> { 0, 0, 0, -1, 0 }, true), 6);
            Assert.Equal(50 + 6.25 * Math.PI, Area(xs, new double[] { 0, 5, 0, -5, 0 }, new List<double> { -1, 0, 0, 0, 0 }, true), 6);
            // Point3D overload, the square with its inward semicircle: the same area, perimeter 30 + 5pi.
            List<MIRITIA.Geometry.Point3D> square = new List<MIRITIA.Geometry.Point3D>
            {
                new MIRITIA.Geometry.Point3D(0, 0, 0), new MIRITIA.Geometry.Point3D(10, 0, 0), new MIRITIA.Geometry.Point3D(10, 10, 0),
                new MIRITIA.Geometry.Point3D(0, 10, 0), new MIRITIA.Geometry.Point3D(0, 0, 0)
            };
            double area, perimeter;
            XDouble perimeter3D;
            MIRITIA.Geometry.Point3D bar;
            Maths.CalcArea(square, new List<double> { -1, 0, 0, 0, 0 }, true, out area, out perimeter, out perimeter3D, out bar);
            Assert.Equal(100 - 12.5 * Math.PI, area, 6);
            Assert.Equal(30 + 5 * Math.PI, perimeter, 6);
        }

        private static double Area(double[] xs, double[] ys, List<double> bulges, bool bPoint3D)
        {
            List<XYZPoint> pts = new List<XYZPoint>();
            List<MIRITIA.Geometry.Point3D> pts3 = new List<MIRITIA.Geometry.Point3D>();
            for (int i = 0; i < xs.Length; i++)
            {
                pts.Add(new XYZPoint(xs[i], ys[i], 0, true));
                pts3.Add(new MIRITIA.Geometry.Point3D(xs[i], ys[i], 0));
            }
            double area, perimeter;
            XDouble p3;
            XYZPoint bar;
            MIRITIA.Geometry.Point3D bar3;
            if (bPoint3D)
                Maths.CalcArea(pts3, bulges, true, out area, out perimeter, out p3, out bar3);
            else
                Maths.CalcArea(pts, bulges, true, out area, out perimeter, out p3, out bar);
            return area;
        }

        [Fact]
        public void Intersections_CirclesAndPlanes()
        {
            // Segments (0,0)-(10,10) and (0,10)-(10,0) cross at (5,5).
            double x, y;
            bool b1, b2;
            Assert.True(Maths.IntersectSegments(0, 0, 10, 10, 0, 10, 10, 0, out x, out y, out b1, out b2));
            Assert.Equal(5, x, 9);
            Assert.Equal(5, y, 9);
            Assert.True(b1 && b2);

            // (0,0) (10,0) (10,10) (14,8) (6,2): the last edge crosses (10,0)-(10,10) at (10,5),
            // found although the first edge's scan meets no crossing.
            double[] px = { 0, 10, 10, 14, 6 }, py = { 0, 0, 10, 8, 2 };
            List<XYZPoint> line = new List<XYZPoint>();
            List<MIRITIA.Geometry.Point3D> line3 = new List<MIRITIA.Geometry.Point3D>();
            for (int i = 0; i < px.Length; i++)
            {
                line.Add(new XYZPoint(px[i], py[i], 0, true));
                line3.Add(new MIRITIA.Geometry.Point3D(px[i], py[i], 0));
            }
            Assert.True(Maths.CheckIntersections(line));
            Assert.True(Maths.CheckIntersections(line3));

            // The circle through (0,0), (10,0), (0,10) has centre (5,5), radius sqrt(50).
            double xc, yc, r;
            Assert.True(Maths.Points2Circle(0, 0, 10, 0, 0, 10, out xc, out yc, out r));
            Assert.Equal(5, xc, 9);
            Assert.Equal(5, yc, 9);
            Assert.Equal(Math.Sqrt(50), r, 9);

            // Plane through (0,0,1), (10,0,2), (0,10,3): z = 0.1x + 0.2y + 1; at (5,5) z = 2.5.
            double a, b, c, d;
            Maths.CalcPlane(new XYZPoint(0, 0, 1, true), new XYZPoint(10, 0, 2, true), new XYZPoint(0, 10, 3, true), out a, out b, out c, out d);
            Assert.Equal(2.5, Maths.CalcPlaneElevation(5, 5, a, b, c, d), 9);
        }

        [Fact]
        public void Angles_WrapConvertAndSplit()
        {
            Assert.Equal(270, Utility.AdjustAngle(-90, AngleType.atDegree), 9);
            Assert.Equal(390, Utility.AdjustAngle(-10, AngleType.Gon), 9);
            Assert.Equal(Math.PI / 2, Utility.RadToTopoRad(0), 12);

            // 12°30'45" in radians splits back into 12, 30, 45.
            double dG, dP, dS;
            Utility.RadiansToDMS((12 + 30 / 60.0 + 45 / 3600.0) * Math.PI / 180, 0, out dG, out dP, out dS);
            Assert.Equal(new[] { 12.0, 30.0, 45.0 }, new[] { dG, dP, dS });

            // Typed d.mmss input becomes the degrees-minutes-seconds text that is then read.
            Assert.Equal("12°30'45", Maths.FormatInputAngle("12.3045", AzimuthMode.amNONE));
            bool bError;
            double dAngle = StringConverter.StringToAngle(Maths.FormatInputAngle("12.3045", AzimuthMode.amNONE), AngleType.Decsecs, AngleDirection.CCW, true, out bError);
            Assert.False(bError);
            Assert.Equal((12 + 30 / 60.0 + 45 / 3600.0) * Math.PI / 180, dAngle, 12);
        }

        [Fact]
        public void LanguageManager_WithoutLanguageResourceGivesDefaults()
        {
            LanguageManager.InitializeLanguageManager(typeof(Maths).Assembly, "Zenith_Manager_Android", LanguageManager.LANGUAGE_ENGLISH);
            try
            {
                Assert.Equal("default", LanguageManager.GetString(0, 0, "default"));
                Assert.Empty(LanguageManager.LoadStrings(0));
                LanguageManager.LoadStandardString(0);
                Assert.Equal("**Error**", LanguageManager.GetStandardString(StandardString.Ok));
                Assert.False(LanguageManager.IsEnglish());
                string[] names = null, suffixes = null;
                int iIndex;
                LanguageManager.GetLanguagesList(ref names, ref suffixes, LanguageManager.LANGUAGE_ENGLISH, out iIndex);
                Assert.Empty(names);
                Assert.Empty(suffixes);
            }
            finally
            {
                LanguageManager.DestroyLanguageManager();
            }
        }
    }
}
