namespace MIRITIA.Core
{
    /// <summary>
    /// Plane rectangle given by two corners (X1, Y1) and (X2, Y2).
    /// </summary>
    public struct RectangleD
    {
        public double X1;
        public double Y1;
        public double X2;
        public double Y2;
    }

    /// <summary>
    /// Box given by two corners (X1, Y1, Z1) and (X2, Y2, Z2).
    /// </summary>
    public struct Rectangle3D
    {
        public double X1;
        public double Y1;
        public double Z1;
        public double X2;
        public double Y2;
        public double Z2;
    }
}
