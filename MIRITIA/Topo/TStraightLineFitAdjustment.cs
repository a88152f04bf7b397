/*
 * Fits straight lines y = m·x + b to points by iterative least squares. Each line is a coefficient
 * node holding m in m_dXAdjusted and b in m_dYAdjusted, and each point is tied to the coefficient
 * node that shares its m_IDpoint. Solve repeatedly linearises, solves the normal equations and
 * adds the corrections to the coefficient nodes until all corrections are tiny. It then writes
 * standard deviations of m and b back into those nodes.
 */
using System;
using System.Collections.Generic;
using MIRITIA.Matrix;

namespace MIRITIA.Topo
{
    public class TStraightLineFitAdjustment
    {
        /// <summary>
        /// Upper bound on correction passes; if it is reached without convergence, Solve returns
        /// false.
        /// </summary>
        private const int MAX_ITERATIONS = 50;

        /// <summary>
        /// Number of lines; each contributes two unknowns, m and b.
        /// </summary>
        private int m_iCoeffCount;
        private List<HorizontalNetAdjNode> m_lstStraightCoeff;
        private List<HorizontalNetAdjNode> m_lstPoints;

        public TStraightLineFitAdjustment()
        {
            m_lstStraightCoeff = new List<HorizontalNetAdjNode>();
            m_lstPoints = new List<HorizontalNetAdjNode>();
            ResetData();
        }

        public void ResetData()
        {
            m_iCoeffCount = 0;
            m_lstStraightCoeff.Clear();
            m_lstPoints.Clear();
        }

        public HorizontalNetAdjNode AddCoefficient(double dM, double dB)
        {
            HorizontalNetAdjNode atrib = new HorizontalNetAdjNode(false, 0, "", dM, dB);
            m_lstStraightCoeff.Add(atrib);
            m_iCoeffCount++;
            return (atrib);
        }

        public HorizontalNetAdjNode AddPoint(double dX, double dY)
        {
            HorizontalNetAdjNode tPoint = new HorizontalNetAdjNode(false, 0, "", dX, dY);
            m_lstPoints.Add(tPoint);
            return (tPoint);
        }

        public int DegreeOfFreedom
        {
            // Observations minus unknowns; for example, 5 points on 2 lines give 5 − 4 = 1.
            get { return (m_lstPoints.Count - m_iCoeffCount * 2); }
        }

        public bool Solve()
        {
            bool bSolutionOk = false;

            if (DegreeOfFreedom >= 0)
            {
                try
                {
                    GeneralMatrix mW = null;
                    // Columns 2i and 2i+1 hold the partial derivatives for the m and b of line i;
                    // rows follow m_lstPoints.
                    GeneralMatrix mJ = new GeneralMatrix(m_lstPoints.Count, m_iCoeffCount * 2);
                    GeneralMatrix mK = new GeneralMatrix(m_lstPoints.Count, 1);

                    for (int i = 0; i < MAX_ITERATIONS; i++)
                    {
                        if (!FillMatrixJ(mJ))
                            break;
                        if (!FillMatrixK(mK))
                            break;

                        GeneralMatrix mJt = mJ.Transpose();
                        GeneralMatrix mN = mJt;
                        mN = mN.Multiply(mJ);

                        // Correction X = (JᵀJ)⁻¹JᵀK. Since the model is linear in m and b, the
                        // first pass reaches the least-squares solution and the next normally
                        // finds corrections under the threshold. Any exception is caught and Solve
                        // returns false.
                        GeneralMatrix mX = mN.Inverse().Multiply(mJt);
                        mX = mX.Multiply(mK);

                        if (CheckAdjustments(mX))
                        {
                            // mW is null here, so the unweighted residual sum is used.
                            bSolutionOk = CalculateStandardDeviations(mJ, mX, mK, mW, mN);
                            break;
                        }
                        else
                            AffineAdjustments(mX);
                    }
                }
                catch { }
            }

            return (bSolutionOk);
        }

        private bool CheckAdjustments(GeneralMatrix mX)
        {
            bool bFinish = true;

            for (int i = 0; i < mX.RowDimension; i++)
            {
                // Convergence needs every correction below 0.0001 in absolute value.
                if (Math.Abs(mX.GetElement(i, 0)) >= 0.0001)
                {
                    bFinish = false;
                    break;
                }
            }

            return (bFinish);
        }

        private void AffineAdjustments(GeneralMatrix mX)
        {
            HorizontalNetAdjNode tempPoint;

            for (int i = 0; i < m_lstStraightCoeff.Count; i++)
            {
                tempPoint = m_lstStraightCoeff[i];
                // Nodes flagged as control points keep their values, though their columns are
                // still part of the solve.
                if (!tempPoint.m_bControlPoint)
                {
                    tempPoint.m_dXAdjusted = tempPoint.m_dXAdjusted + mX.GetElement(i * 2, 0);
                    tempPoint.m_dYAdjusted = tempPoint.m_dYAdjusted + mX.GetElement(i * 2 + 1, 0);
                }
            }
        }

        private bool FillMatrixJ(GeneralMatrix mJ)
        {
            bool bRes = true;
            HorizontalNetAdjNode tPoint;
            HorizontalNetAdjNode tLine;

            for (int i = 0; i < m_lstPoints.Count; i++)
            {
                tPoint = m_lstPoints[i];
                // FindVertex returns the index of the matching line, which selects the two
                // columns.
                int iLine = FindVertex(tPoint.m_IDpoint, out tLine);
                // The partial derivatives of the residual with respect to m and b are -x and -1.
                // Only the two columns of the point's own line are filled.
                mJ.SetElement(i, iLine * 2, -1.0 * tPoint.m_dX);
                mJ.SetElement(i, iLine * 2 + 1, -1.0);
            }

            return (bRes);
        }

        private bool FillMatrixK(GeneralMatrix mK)
        {
            bool bRes = true;
            HorizontalNetAdjNode tPoint;
            HorizontalNetAdjNode tLine;

            for (int i = 0; i < m_lstPoints.Count; i++)
            {
                tPoint = m_lstPoints[i];
                FindVertex(tPoint.m_IDpoint, out tLine);
                // Computed minus observed y; for example, m = 2, b = 1 and point (3, 7.2) give 2·3
                // + 1 − 7.2 = −0.2.
                mK.SetElement(i, 0, tLine.m_dXAdjusted * tPoint.m_dX + tLine.m_dYAdjusted - tPoint.m_dY);
            }

            return (bRes);
        }

        private bool CalculateStandardDeviations(GeneralMatrix mJ, GeneralMatrix mX, GeneralMatrix mK, GeneralMatrix mW, GeneralMatrix mN)
        {
            bool bRes = false;
            // Residuals V = J·X − K from the last pass, summed as VᵀV, or VᵀWV when a weight
            // matrix is given.
            GeneralMatrix mV = mJ.Multiply(mX).Subtract(mK);
            double dSE;

            if (mW != null)
                dSE = mV.Transpose().Multiply(mW).Multiply(mV).GetElement(0, 0);
            else
                dSE = mV.Transpose().Multiply(mV).GetElement(0, 0);

            if (!Double.IsNaN(Math.Abs(dSE)))
            {
                if (DegreeOfFreedom > 0)
                    dSE = Math.Sqrt(dSE / (DegreeOfFreedom));
                else
                    dSE = 0.0;
                GeneralMatrix mNX = mN.Inverse();

                HorizontalNetAdjNode tData;
                for (int i = 0; i < m_lstStraightCoeff.Count; i++)
                {
                    tData = m_lstStraightCoeff[i];
                    if (!tData.m_bControlPoint)
                    {
                        // Each standard deviation is the standard error times the square root of
                        // the matching diagonal element of N⁻¹.
                        tData.m_dXStdDev = dSE * Math.Sqrt(mNX.GetElement(i * 2, i * 2));
                        tData.m_dYStdDev = dSE * Math.Sqrt(mNX.GetElement(i * 2 + 1, i * 2 + 1));
                    }
                }

                bRes = true;
            }
            return (bRes);
        }


        /// <summary>
        /// Linear search returning the first coefficient node whose m_IDpoint matches, or -1 and
        /// null when none does.
        /// </summary>
        private int FindVertex(int iID, out HorizontalNetAdjNode node)
        {
            int index = -1;
            node = null;
            HorizontalNetAdjNode cursor;

            for (int i = 0; i < m_lstStraightCoeff.Count; i++)
            {
                cursor = m_lstStraightCoeff[i];
                if (cursor.m_IDpoint == iID)
                {
                    node = cursor;
                    index = i;
                    break;
                }
            }
            return (index);
        }
    }
}
