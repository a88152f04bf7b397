using System;
using System.Collections.Generic;
using MIRITIA.Core;
using MIRITIA.Matrix;

namespace MIRITIA.Topo
{
    /// <summary>
    /// Conformal adjustment class
    /// </summary>
    public class ConformalAdj2D
    {
        #region Private members
        /// <summary>
        /// List of control points
        /// </summary>
		private List<ControlPoint3D> lstControlPoints;

        /// <summary>
        /// Boolean whether it's solved or not
        /// </summary>
        protected bool m_bSolved;

        /// <summary>
        /// Coeff A
        /// </summary>
        private double m_dCoeffA;

        /// <summary>
        /// Coeff B
        /// </summary>
        private double m_dCoeffB;

        /// <summary>
        /// Shift in X
        /// </summary>
        private double m_dShiftX;

        /// <summary>
        /// Shift in Y
        /// </summary>
        private double m_dShiftY;

        /// <summary>
        /// Scale
        /// </summary>
        private double m_dScale;

        /// <summary>
        /// Boolean wheter it is rigid body transformation
        /// </summary>
        protected bool m_bRigidBody;

        /// <summary>
        /// Boolean whether first point is fixed
        /// </summary>
        private bool m_bFirstPointFixed;
        #endregion

        /// <summary>
        /// Default ctor
        /// </summary>
        public ConformalAdj2D()
        {
            m_bRigidBody = false;
            m_bFirstPointFixed = false;
            lstControlPoints = new List<ControlPoint3D>();
            Reset();
        }
        /// <summary>
        /// Reset values
        /// </summary>
		public virtual void Reset()
		{
			m_bSolved = false;
            lstControlPoints.Clear();
			m_dCoeffA = 0; ;
			m_dCoeffB = 0; ;
			m_dShiftX = 0; ;
			m_dShiftY = 0; ;
			m_dScale = 0; ;
		}
        /// <summary>
        /// Property: scale read-only
        /// </summary>
        public double Scale
        {
            get { return m_dScale; }
        }
		/// <summary>
		/// Adds control points
		/// </summary>
		/// <param name="iID"></param>
		/// <param name="dXOr"></param>
		/// <param name="dYOr"></param>
		/// <param name="dXDest"></param>
		/// <param name="dYDest"></param>
        public void AddControlPoint(int iID, double dXOr, double dYOr, double dXDest, double dYDest)
		{
            // Z and weight are stored as 0 here and never enter the 2D fit.
            ControlPoint3D c3d = new ControlPoint3D(iID, dXOr, dYOr, 0, dXDest, dYDest, 0, 0);
            lstControlPoints.Add(c3d);
            m_bSolved = false;
		}
        /// <summary>
        /// Property: true if it's solved
        /// </summary>
		public bool Solved
		{
			get { return m_bSolved; }
		}
        /// <summary>
        /// Executes the adjustment
        /// </summary>
        /// <param name="bConformal">If true, conformal</param>
        /// <returns></returns>
        public bool Execute(bool bConformal)
		{
			bool bRet = false;
			m_bSolved = false;
			try
			{
                // With a single control point, only a translation is solved, using unit scale and
                // no rotation.
                if (lstControlPoints.Count == 1)
                {
                    /* Only one point */
                    m_dCoeffA = 1;
                    m_dCoeffB = 0;
                    m_dShiftX = lstControlPoints[0].dXDest - lstControlPoints[0].dXOr;
                    m_dShiftY = lstControlPoints[0].dYDest - lstControlPoints[0].dYOr;
                    m_dScale = 1;
                }
                else
                {
                    GeneralMatrix A = FillMatrixA();
                    GeneralMatrix L = FillMatrixL();

                    GeneralMatrix At = A.Transpose();
                    // The parameters are solved by least squares for x' = a·x − b·y + tx and y' =
                    // b·x + a·y + ty. Fewer than 2 points, or coincident points, make AᵀA
                    // singular, and the exception is caught. With no points at all, the inverse
                    // fails as well.
                    GeneralMatrix X = At.Multiply(A).Inverse().Multiply(At).Multiply(L);

                    m_dCoeffA = X.GetElement(0, 0);
                    m_dCoeffB = X.GetElement(1, 0);
                    m_dShiftX = X.GetElement(2, 0);
                    m_dShiftY = X.GetElement(3, 0);

                    // The rotation is recovered as atan2(b, a). For example, a = 0, b = 2 gives
                    // 90°.
                    double dAngleCalc = Math.Atan2(m_dCoeffB, m_dCoeffA);
                    if (bConformal)
                    {
                        m_dScale = Math.Sqrt(m_dCoeffA * m_dCoeffA + m_dCoeffB * m_dCoeffB);
                    }
                    else
                    {
                        // In rigid mode, the scale is discarded by using unit-length (cos, sin),
                        // and the shift is then recomputed because the fitted shift assumed a
                        // scaled rotation.
                        m_dCoeffA = Math.Cos(dAngleCalc);
                        m_dCoeffB = Math.Sin(dAngleCalc);
                        m_dScale = 1;
                        // The rigid fit anchors on the first point only when exactly 2 control
                        // points are present. Otherwise the centroids are matched.
                        if (m_bFirstPointFixed == true && lstControlPoints.Count == 2)
                        {
                            double dXD = lstControlPoints[0].dXDest;
                            double dYD = lstControlPoints[0].dYDest;
                            double dXO = lstControlPoints[0].dXOr;
                            double dYO = lstControlPoints[0].dYOr;
                            m_dShiftX = dXD - dXO * m_dCoeffA + dYO * m_dCoeffB;
                            m_dShiftY = dYD - dYO * m_dCoeffA - dXO * m_dCoeffB;
                        }
                        else
                        {
                            double dXD = 0;
                            double dYD = 0;
                            double dXO = 0;
                            double dYO = 0;
                            for (int i = 0; i < lstControlPoints.Count; i++)
                            {
                                dXD += lstControlPoints[i].dXDest;
                                dYD += lstControlPoints[i].dYDest;
                                dXO += lstControlPoints[i].dXOr;
                                dYO += lstControlPoints[i].dYOr;
                            }
                            dXD /= lstControlPoints.Count;
                            dYD /= lstControlPoints.Count;
                            dXO /= lstControlPoints.Count;
                            dYO /= lstControlPoints.Count;
                            // The shift is chosen so that the rotated origin centroid lands on the
                            // destination centroid.
                            m_dShiftX = dXD - dXO * m_dCoeffA + dYO * m_dCoeffB;
                            m_dShiftY = dYD - dYO * m_dCoeffA - dXO * m_dCoeffB;
                        }
                    }
                }
                m_bSolved = true;
                bRet = true;
			}
			catch
			{
				bRet = false;
				m_bSolved = false;
			}
			return bRet;
		}
        /// <summary>
        /// Fills A matrix
        /// </summary>
        /// <returns></returns>
        private GeneralMatrix FillMatrixA()
        {
            ControlPoint3D c3d;
            GeneralMatrix A = new GeneralMatrix(lstControlPoints.Count * 2, 4);
            for (int i = 0; i < lstControlPoints.Count; i++)
            {
                c3d = lstControlPoints[i];
                A.SetElement(i * 2, 0, c3d.dXOr);
                A.SetElement(i * 2, 1, -c3d.dYOr);
                A.SetElement(i * 2, 2, 1 );
                A.SetElement(i * 2, 3, 0 );
                A.SetElement(i * 2 + 1, 0, c3d.dYOr);
                A.SetElement(i * 2 + 1, 1, c3d.dXOr);
                A.SetElement(i * 2 + 1, 2, 0 );
                A.SetElement(i * 2 + 1, 3, 1 );
            }
            return A;
        }
        /// <summary>
        /// Fills L matrix
        /// </summary>
        /// <returns></returns>
        private GeneralMatrix FillMatrixL()
        {
            GeneralMatrix L = new GeneralMatrix(lstControlPoints.Count * 2, 1);
            for (int i = 0; i < lstControlPoints.Count; i++)
            {
                L.SetElement(i * 2, 0, lstControlPoints[i].dXDest);
                L.SetElement(i * 2 + 1, 0, lstControlPoints[i].dYDest);
            }
            return L;
        }
        /// <summary>
        /// Transforms one point
        /// </summary>
        /// <param name="dX"></param>
        /// <param name="dY"></param>
        /// <returns></returns>
        public bool CalculatePoint(ref double dX, ref double dY)
        {
            if (m_bSolved)
            {
                // This applies x' = a·x − b·y + tx and y' = b·x + a·y + ty. The point is left
                // unchanged if no solution is held.
                double x = dX * m_dCoeffA - dY * m_dCoeffB + m_dShiftX;
                double y = dY * m_dCoeffA + dX * m_dCoeffB + m_dShiftY;
                dX = x;
                dY = y;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Property: boolean wheter it is rigid body transformation
        /// </summary>
        public bool RigidBody
        {
            get { return m_bRigidBody; }
            set { m_bRigidBody = value; }
        }
        /// <summary>
        /// Property: True if first point is fixed
        /// </summary>
        public bool FirstPointFixed
        {
            get { return m_bFirstPointFixed; }
            set { m_bFirstPointFixed = value; }
        }
        /// <summary>
        /// Property: number of control points read-only
        /// </summary>
        public int ControlPointsCount
        {
            get { return lstControlPoints.Count; }
        }
        /// <summary>
        /// Returns the transformation matrix
        /// </summary>
        /// <returns></returns>
        public double[] GetTransformationMatrix()
        { 
            // This is a row-major 4×4 matrix, with the 2D rotation and scale in the upper left,
            // the shifts in the last column, and Z passed through unchanged.
            return new double[]{m_dCoeffA, -m_dCoeffB, 0, m_dShiftX, m_dCoeffB, m_dCoeffA, 0, m_dShiftY, 
                                0, 0, 1, 0, 0, 0, 0, 1};
        }
        /// <summary>
        /// Returns values of the three transformation parameters and scale
        /// </summary>
        /// <returns></returns>
        public double[] GetTransformationParameters()
        {
            // The values returned are the shift in X, the shift in Y, the rotation in radians and
            // the scale.
            double[] dTransf = new double[] { m_dShiftX, m_dShiftY, Math.Atan2(m_dCoeffB, m_dCoeffA), m_dScale };
            return dTransf;
        }
    }

    /// <summary>
    /// Stores data about a control point
    /// </summary>
    public class ControlPoint3D
	{
        /// <summary>
        /// ID
        /// </summary>
        public int iID;

        /// <summary>
        /// Original X
        /// </summary>
		public double dXOr;
        /// <summary>
        /// Original Y
        /// </summary>
        public double dYOr;
        /// <summary>
        /// Original Z
        /// </summary>
        public double dZOr;

        /// <summary>
        /// Destination X
        /// </summary>
        public double dXDest;
        /// <summary>
        /// Destination Y
        /// </summary>
        public double dYDest;
        /// <summary>
        /// Destination Z
        /// </summary>
        public double dZDest;

        /// <summary>
        /// Weight
        /// </summary>
		public double dWeight;

        /// <summary>
        /// Custom ctor
        /// </summary>
        /// <param name="i"></param>
        /// <param name="XOr"></param>
        /// <param name="YOr"></param>
        /// <param name="ZOr"></param>
        /// <param name="XDest"></param>
        /// <param name="YDest"></param>
        /// <param name="ZDest"></param>
        /// <param name="W"></param>
        public ControlPoint3D(int i, double XOr, double YOr, double ZOr, double XDest, double YDest, double ZDest, double W)
		{
            iID = i;
            dXOr = XOr;
            dYOr = YOr;
            dZOr = ZOr;
            dXDest = XDest;
            dYDest = YDest;
            dZDest = ZDest;
            dWeight = W;
		}
	}
}
