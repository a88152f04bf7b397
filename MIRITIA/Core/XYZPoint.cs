namespace MIRITIA.Core
{
    /// <summary>
    /// Plane coordinates with an optional elevation (Z.IsValue).
    /// </summary>
    public struct XYZPoint
    {
        public double X;
        public double Y;
        public XDouble Z;

        public XYZPoint(double dX, double dY, double dZ, bool bZValid)
        {
            X = dX;
            Y = dY;
            Z.Value = dZ;
            Z.IsValue = bZValid;
        }
    }
}
