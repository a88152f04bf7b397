/*
 * Converts points between the Core XYZPoint, whose Z pairs a value with an IsValue flag, and the
 * Geometry point types.
 */
using MIRITIA.Core;

namespace MIRITIA.Geometry
{
    /// <summary>
    /// Conversions between MIRITIA.Core.XYZPoint and the Geometry points.
    /// </summary>
    public static class Utility
    {
        public static Point3D XYZPoint2Point3D(XYZPoint p)
        {
            return new Point3D(p.X, p.Y, p.Z.Value);
        }

        public static Point3DExt XYZPoint2Point3DExt(XYZPoint p)
        {
            return new Point3DExt(p.X, p.Y, p.Z.Value, p.Z.IsValue);
        }

        public static XYZPoint Point3D2XYZPoint(Point3D p)
        {
            // The flag is always set true because Point3D has no way to mark a missing height.
            return new XYZPoint(p.X, p.Y, p.Z, true);
        }
    }
}
