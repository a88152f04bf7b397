using System;
using MIRITIA.Core;

namespace MIRITIA.Geometry
{
    /// <summary>
    /// The plane through three points, with a 2D frame in it: origin at the first point, U axis
    /// towards the second point, V axis perpendicular to U towards the side of the third point.
    /// Distances measured in the frame are true 3D distances.
    /// </summary>
    public class Plane
    {
        private Vector3D m_vOrigin;
        private Vector3D m_vU;
        private Vector3D m_vV;

        public Plane(XYZPoint p1, XYZPoint p2, XYZPoint p3)
        {
            m_vOrigin = new Vector3D(p1.X, p1.Y, p1.Z.Value);
            m_vU = new Vector3D(p2.X, p2.Y, p2.Z.Value) - m_vOrigin;
            m_vU.Normalize();
            Vector3D w = new Vector3D(p3.X, p3.Y, p3.Z.Value) - m_vOrigin;
            // V is the part of p1->p3 perpendicular to U.
            m_vV = w - m_vU * w.DotProduct(m_vU);
            m_vV.Normalize();
        }

        /// <summary>
        /// Coordinates in the plane's frame of the point's orthogonal projection onto the plane.
        /// </summary>
        public Point2D Project(Point3D p)
        {
            Vector3D d = new Vector3D(p.X, p.Y, p.Z) - m_vOrigin;
            return new Point2D(d.DotProduct(m_vU), d.DotProduct(m_vV));
        }
    }
}
