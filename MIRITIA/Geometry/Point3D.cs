namespace MIRITIA.Geometry
{
    public class Point3D
    {
        public double X;
        public double Y;
        public double Z;

        public Point3D()
        {
        }

        public Point3D(double dX, double dY, double dZ)
        {
            X = dX;
            Y = dY;
            Z = dZ;
        }

        public object Clone()
        {
            return new Point3D(X, Y, Z);
        }
    }

    /// <summary>
    /// A point whose elevation may be missing (HasZValue false).
    /// </summary>
    public class Point3DExt
    {
        public double X;
        public double Y;
        public double Z;
        public bool HasZValue;

        public Point3DExt(double dX, double dY, double dZ, bool bHasZValue)
        {
            X = dX;
            Y = dY;
            Z = dZ;
            HasZValue = bHasZValue;
        }
    }

    public struct Point2D
    {
        public double X;
        public double Y;

        public Point2D(double dX, double dY)
        {
            X = dX;
            Y = dY;
        }
    }
}
