using System;

namespace MIRITIA.Core
{
    public struct Vector3D
    {
        public double X;
        public double Y;
        public double Z;

        public Vector3D(double dX, double dY, double dZ)
        {
            X = dX;
            Y = dY;
            Z = dZ;
        }

        public double Magnitude
        {
            get { return Math.Sqrt(X * X + Y * Y + Z * Z); }
        }

        /// <summary>
        /// Scales the vector to length 1; a zero vector stays as it is.
        /// </summary>
        public void Normalize()
        {
            double dLen = Magnitude;
            if (dLen > 0)
            {
                X /= dLen;
                Y /= dLen;
                Z /= dLen;
            }
        }

        public double DotProduct(Vector3D v)
        {
            return X * v.X + Y * v.Y + Z * v.Z;
        }

        public static Vector3D operator -(Vector3D v1, Vector3D v2)
        {
            return new Vector3D(v1.X - v2.X, v1.Y - v2.Y, v1.Z - v2.Z);
        }

        public static Vector3D operator *(Vector3D v, double d)
        {
            return new Vector3D(v.X * d, v.Y * d, v.Z * d);
        }
    }
}
