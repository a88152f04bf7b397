/*
 * Fits a height correction from control points that each carry an origin and a destination
 * elevation, then applies it to new heights. Callers add points, call Execute, and only then use
 * CalculateZ, which returns false until a solve succeeds. One point gives a constant shift. Two
 * points, or UseAveragePlane off, give the mean shift. Three or more give a least-squares plane of
 * the height difference over destination X and Y, centred on their mean. A failed solve clears the
 * point list through Reset.
 */
using System;
using System.Collections.Generic;
using MIRITIA.Matrix;

namespace MIRITIA.Topo
{
    public class ElevationAdjustment
    {
        public const int ELEVTRANS_SUCCESS = 0;
        public const int ELEVTRANS_NOPOINTS = 1;
        public const int ELEVTRANS_ERROR = 2;

        // ********************** REQUEST *****************************
        private List<ControlPoint3D> lstControlPoints;

        /// <summary>
        /// Normal-equation matrix of the plane fit and its right-hand side, rebuilt by BuildMatrixs
        /// on each plane solve.
        /// </summary>
        private GeneralMatrix mA;
        private GeneralMatrix mL;
        /// <summary>
        /// Mean destination X and Y, set by SetPoints; the plane is expressed relative to this
        /// centre, so CalculateZ must use the same values.
        /// </summary>
        private double dXBar;
        private double dYBar;

        // ********************** RESPONSE *****************************
        private bool m_bSolved;

        /// <summary>
        /// Constant shift used when no plane was fitted; Solve sets it to 0 first, so it stays 0
        /// after a plane fit.
        /// </summary>
        private double m_dElevAdjustment;

        private bool m_bAveragePlane;
        private double m_dPlaneCoeffA;
        private double m_dPlaneCoeffB;
        private double m_dPlaneCoeffC;
        /// <summary>
        /// Set to true in the constructor and not touched by Reset, so the setting survives a
        /// failed solve.
        /// </summary>
        private bool m_bUseAveragePlane;

        public ElevationAdjustment()
        {
            mA = null;
            mL = null;
            dXBar = 0.0;
            dYBar = 0.0;
            m_bUseAveragePlane = true;

            lstControlPoints = new List<ControlPoint3D>();
            Reset();
        }

        public void Reset()
        {
            lstControlPoints.Clear();
            m_bSolved = false;
            m_dElevAdjustment = 0.0;
            m_bAveragePlane = false;
            m_dPlaneCoeffA = 0.0;
            m_dPlaneCoeffB = 0.0;
            m_dPlaneCoeffC = 0.0;
        }

        public void AddControlPoint(int iID,
                                    double dXOr, double dYOr, double dZOr,
                                    double dXDest, double dYDest, double dZDest)
        {
            ControlPoint3D cP = new ControlPoint3D(iID, dXOr, dYOr, dZOr, dXDest, dYDest, dZDest, 1.0);
            lstControlPoints.Add(cP);
            // A new point invalidates the previous result until Execute runs again.
            m_bSolved = false;
        }

        public bool Execute()
        {
            if (Solve(out m_bAveragePlane,
                      out m_dPlaneCoeffA, out m_dPlaneCoeffB, out m_dPlaneCoeffC))
                m_bSolved = true;
            else
            {
                m_bSolved = false;
                // Reset also empties the control points, so after a failure they must be added
                // again.
                Reset();
            }

            return (m_bSolved);
        }

        public bool CalculateZ(double dE, double dN, double dHeight, out double dZ)
        {
            dZ = 0.0;
            if (m_bSolved)
            {
                // Example: with A = 0.001, B = 0, C = 0.05 and a point 100 m east of the centre at
                // height 10, dZ = 10 + 0.1 + 0.05 = 10.15.
                if (m_bAveragePlane)
                    dZ = dHeight + ((dE - dXBar) * m_dPlaneCoeffA + (dN - dYBar) * m_dPlaneCoeffB + m_dPlaneCoeffC);
                else
                    dZ = dHeight + m_dElevAdjustment;
                return (true);
            }
            return (false);
        }

        public bool Solve(out bool bAveragePlane,
                        out double dPlaneCoeffA, out double dPlaneCoeffB, out double dPlaneCoeffC)
        {
            bool bRes = false;

            m_dElevAdjustment = 0.0;
            bAveragePlane = false;
            dPlaneCoeffA = 0.0;
            dPlaneCoeffB = 0.0;
            dPlaneCoeffC = 0.0;
            dXBar = 0.0;
            dYBar = 0.0;

            // The centre must be computed before BuildMatrixs, which centres every coordinate on
            // it. Solve does not set m_bSolved; only Execute does.
            SetPoints();

            if (lstControlPoints.Count >= 1)
            {
                if (lstControlPoints.Count == 1)
                {
                    // Example: origin Z 100.00 and destination Z 100.25 give a shift of 0.25.
                    m_dElevAdjustment = lstControlPoints[0].dZDest - lstControlPoints[0].dZOr;
                    bRes = true;
                }
                else if (lstControlPoints.Count == 2 || !m_bUseAveragePlane)
                {
                    m_dElevAdjustment = 0.0;
                    for (int i = 0; i < lstControlPoints.Count; i++)
                        m_dElevAdjustment += lstControlPoints[i].dZDest - lstControlPoints[i].dZOr;
                    m_dElevAdjustment /= lstControlPoints.Count;
                    bRes = true;
                }
                else
                {
                    try
                    {
                        BuildMatrixs();
                        // Because mA is the symmetric 3×3 normal matrix, (mAᵀmA)⁻¹mAᵀmL equals
                        // mA⁻¹mL whenever mA is invertible; the result rows are A, B and C. Any
                        // exception from the matrix steps is caught and leaves bRes false.
                        GeneralMatrix mTA = mA.Transpose();
                        GeneralMatrix mTAmLxA, mTAmLxL;
                        mTAmLxA = mTA.Multiply(mA);
                        mTAmLxA = mTAmLxA.Inverse();

                        mTAmLxL = mTAmLxA.Multiply(mTA);
                        mTAmLxL = mTAmLxL.Multiply(mL);

                        bAveragePlane = true;
                        dPlaneCoeffA = mTAmLxL.GetElement(0, 0);
                        dPlaneCoeffB = mTAmLxL.GetElement(1, 0);
                        dPlaneCoeffC = mTAmLxL.GetElement(2, 0);
                        bRes = true;
                    }
                    catch { }
                }
            }

            return (bRes);
        }

        private int SetPoints()
        {
            int iNumReadPoints = 0;

            dXBar = 0.0;
            dYBar = 0.0;

            for (int i = 0; i < lstControlPoints.Count; i++)
            {
                dXBar += lstControlPoints[i].dXDest;
                dYBar += lstControlPoints[i].dYDest;
                iNumReadPoints++;
            }

            if (iNumReadPoints > 0)
            {
                dXBar /= iNumReadPoints;
                dYBar /= iNumReadPoints;
            }

            return (iNumReadPoints);
        }

        private void BuildMatrixs()
        {
            // Matrices from a previous solve are disposed before new ones are created.
            if (mA != null)
                mA.Dispose();
            if (mL != null)
                mL.Dispose();

            double SumAx = 0.0;
            double SumAy = 0.0;
            double SumAz = 0.0;
            double SumAxx = 0.0;
            double SumAxy = 0.0;
            double SumAxz = 0.0;
            double SumAyy = 0.0;
            double SumAyz = 0.0;
            double v = 0.0;

            mA = new GeneralMatrix(3, 3);
            for (int i = 0; i < lstControlPoints.Count; i++)
            {
                // v is the destination-minus-origin height difference, the value the plane models
                // as A·dx + B·dy + C.
                v = lstControlPoints[i].dZDest - lstControlPoints[i].dZOr;

                // With dXBar and dYBar as the means, SumAx and SumAy come out near zero, so the C
                // row is nearly decoupled from A and B.
                SumAx += lstControlPoints[i].dXDest - dXBar;
                SumAy += lstControlPoints[i].dYDest - dYBar;
                SumAz += v;
                SumAxx += Math.Pow(lstControlPoints[i].dXDest - dXBar, 2);
                SumAxy += (lstControlPoints[i].dXDest - dXBar) * (lstControlPoints[i].dYDest - dYBar);
                SumAxz += (lstControlPoints[i].dXDest - dXBar) * v;
                SumAyy += Math.Pow(lstControlPoints[i].dYDest - dYBar, 2);
                SumAyz += (lstControlPoints[i].dYDest - dYBar) * v;
            }
            mA.SetElement(0, 0, SumAxx);
            mA.SetElement(0, 1, SumAxy);
            mA.SetElement(0, 2, SumAx);
            mA.SetElement(1, 0, SumAxy);
            mA.SetElement(1, 1, SumAyy);
            mA.SetElement(1, 2, SumAy);
            mA.SetElement(2, 0, SumAx);
            mA.SetElement(2, 1, SumAy);
            // The (2,2) entry is the point count, the sum of the constant term's squared
            // coefficient 1.
            mA.SetElement(2, 2, (double)lstControlPoints.Count);

            mL = new GeneralMatrix(3, 1);
            mL.SetElement(0, 0, SumAxz);
            mL.SetElement(1, 0, SumAyz);
            mL.SetElement(2, 0, SumAz);
        }

        public double ElevationCorrection
        {
            // Holds only the constant shift of the one-point, two-point or plane-disabled cases.
            get { return m_dElevAdjustment; }
        }

        public bool UseAveragePlane
        {
            // Write-only; takes effect at the next Solve, and when false, three or more points
            // also use the mean shift.
            set { m_bUseAveragePlane = value; }
        }
    }
}
