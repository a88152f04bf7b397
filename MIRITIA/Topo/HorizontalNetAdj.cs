/*
 * Adjusts a two-dimensional survey network by iterative least squares, correcting the coordinates
 * of free points so that distance, angle and azimuth observations fit best against fixed control
 * points. Callers add nodes and observations to HorizontalNetAdj and then call Solve. Solve orders
 * both lists, builds a Jacobian and a misclosure vector from the current adjusted coordinates,
 * solves the normal equations and applies the corrections, repeating until every correction is
 * below 0.0001 or 50 passes are used. Each free node's list position fixes its two Jacobian
 * columns, and nodes are matched to observations by ID. On convergence, So and each free node's
 * standard deviations and error ellipse are written into the node objects the caller received.
 */
using System;
using System.Collections.Generic;
using MIRITIA.Core;
using MIRITIA.Matrix;

namespace MIRITIA.Topo
{
    /// <summary>
    /// Observation used in horizontal net adjustment
    /// </summary>
    public class HorizontalNetAdjObservation
    {
        /// <summary>
        /// Type of observation
        /// </summary>
        public HorizontalNetAdjObservationType m_observationType;

        /// <summary>
        /// Central point ID
        /// </summary>
        public int m_IDpoint;
        /// <summary>
        /// Backsight point ID
        /// </summary>
        public int m_IDBacksight;
        /// <summary>
        /// Foresight point ID
        /// </summary>
        public int m_iIDForesight;
        /// <summary>
        /// Observation value
        /// </summary>
        public double m_dObservation;
        /// <summary>
        /// Observation weight
        /// </summary>
        public double m_dWeight;
        /// <summary>
        /// Default ctor
        /// </summary>
        public HorizontalNetAdjObservation()
        {
            m_observationType = HorizontalNetAdjObservationType.Distance;
            // -1 stands for no point. FindNode returns -1 for it unless a node was itself given ID
            // -1.
            m_IDpoint = -1;
            m_IDBacksight = -1;
            m_iIDForesight = -1;
            m_dObservation = 0;
            // A weight of 0 is not positive, so if it reached a weighted Solve it would make
            // FillMatrixWeight switch the whole solution to unit weights.
            m_dWeight = 0;
        }
        /// <summary>
        /// Custom ctor
        /// </summary>
        /// <param name="obsData"></param>
        /// <param name="iBacksight"></param>
        /// <param name="iPoint"></param>
        /// <param name="iForesight"></param>
        /// <param name="dValue"></param>
        /// <param name="dWeight"></param>
        public HorizontalNetAdjObservation(HorizontalNetAdjObservationType obsData, int iBacksight, int iPoint, int iForesight, double dValue, double dWeight)
        {
            // The parameter order differs from the field order: backsight comes before the central
            // point, as in AddAngleObservation. Distance and azimuth pass 0 as backsight, and that
            // field is never read for them.
            m_observationType = obsData;
            m_IDpoint = iPoint;
            m_IDBacksight = iBacksight;
            m_iIDForesight = iForesight;
            // Angles and azimuths are held in radians and distances in node coordinate units.
            // FillMatrixWeight reads dWeight as a standard deviation, giving the weight
            // 1/dWeight².
            m_dObservation = dValue;
            m_dWeight = dWeight;
        }
    }
    /// <summary>
    /// Nodes structure used in HorizontalNetAdj class
    /// </summary>
    public class HorizontalNetAdjNode
    {
        /// <summary>
        /// Point ID
        /// </summary>
        public int m_IDpoint;
        /// <summary>
        /// Point name
        /// </summary>
        public string m_sPointName;
        /// <summary>
        /// Control point flag
        /// </summary>
        public bool m_bControlPoint;
        /// <summary>
        /// Or X
        /// </summary>
        public double m_dX;
        /// <summary>
        /// Or Y
        /// </summary>
        public double m_dY;
        /// <summary>
        /// Adjusted X
        /// </summary>
        public double m_dXAdjusted;
        /// <summary>
        /// Adjusted Y
        /// </summary>
        public double m_dYAdjusted;
        /// <summary>
        /// Standard Deviation of X
        /// </summary>
        public double m_dXStdDev;
        /// <summary>
        /// Standard Deviation of Y
        /// </summary>
        public double m_dYStdDev;
        /// <summary>
        /// Semi major axe of confidence ellipse
        /// </summary>
        public double m_dEllipseSemiMajor;
        /// <summary>
        /// Semi minor axe of confidence ellipse
        /// </summary>
        public double m_dEllipseSemiMinor;
        /// <summary>
        /// Direction of semi major axe
        /// </summary>
        public double m_dEllipseDir;
        /// <summary>
        /// Default ctor
        /// </summary>
        public HorizontalNetAdjNode()
        {
            // m_sPointName stays null here, unlike in the custom ctor, which always sets it.
            m_IDpoint = -1;
            m_bControlPoint = false;
            m_dX = 0;
            m_dY = 0;
            m_dXAdjusted = 0;
            m_dYAdjusted = 0;
            m_dXStdDev = 0;
            m_dYStdDev = 0;
            m_dEllipseSemiMajor = 0;
            m_dEllipseSemiMinor = 0;
            m_dEllipseDir = 0;
        }
        /// <summary>
        /// Custom ctor
        /// </summary>
        /// <param name="bControlPoint"></param>
        /// <param name="iID"></param>
        /// <param name="sPointName"></param>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        public HorizontalNetAdjNode(bool bControlPoint, int iID, string sPointName, double X, double Y)
        {
            m_IDpoint = iID;
            m_sPointName = sPointName;
            m_bControlPoint = bControlPoint;
            m_dX = X;
            m_dY = Y;
            // Adjusted coordinates start at the given ones, so they are the first approximation
            // Solve linearises around. For control points they never change.
            m_dXAdjusted = X;
            m_dYAdjusted = Y;
            // Precision results stay zero until a converged Solve overwrites them, and they always
            // stay zero for control points.
            m_dXStdDev = 0;
            m_dYStdDev = 0;
            m_dEllipseSemiMajor = 0;
            m_dEllipseSemiMinor = 0;
            m_dEllipseDir = 0;
        }
    }

    /// <summary>
    /// 2D net adjustment with observations as distance, angle, and azimuth
    /// </summary>
    public class HorizontalNetAdj
    {
        /// <summary>
        /// Max iterations hardcoded
        /// </summary>
        private const int MAX_ITERATIONS = 50;

        #region Private members
        /// <summary>
        /// List of nodes count
        /// </summary>
        private int m_iNodesCount;

        /// <summary>
        /// Number of control points
        /// </summary>
        private int m_iControlPointsCount;

        /// <summary>
        /// List of nodes
        /// </summary>
        private List<HorizontalNetAdjNode> m_lstNodes;

        /// <summary>
        /// List of observations
        /// </summary>
        private List<HorizontalNetAdjObservation> m_lstObservations;

        /// <summary>
        /// SO value
        /// </summary>
        private double m_dSo;

        /// <summary>
        /// Number of required iterations
        /// </summary>
        private int m_iIterations;
        #endregion

        /// <summary>
        /// Default ctor
        /// </summary>
		public HorizontalNetAdj()
		{
            // Both lists are created once and only cleared afterwards, so node and observation
            // objects handed out earlier are dropped from the net rather than reused.
            m_lstNodes = new List<HorizontalNetAdjNode>();
            m_lstObservations = new List<HorizontalNetAdjObservation>();
			ResetData();
		}

        /// <summary>
        /// Reset values
        /// </summary>
		public void ResetData()
		{
            // m_iNodesCount counts free nodes only and m_iControlPointsCount counts control nodes.
            // Both are reset together with the lists.
            m_iNodesCount = 0;
			m_iControlPointsCount = 0;
            m_lstNodes.Clear();
			m_lstObservations.Clear();
			// So and the iteration count are cleared so that old results do not survive a reset.
			m_dSo = 0;
			m_iIterations = 0;
		}

        /// <summary>
        /// Add node without name
        /// </summary>
        /// <param name="iID">ID</param>
        /// <param name="dX">X</param>
        /// <param name="dY">Y</param>
        /// <returns>New node</returns>
		public HorizontalNetAdjNode AddNode(int iID, double dX, double dY)
		{
            // Free node: Solve corrects its adjusted coordinates. The same object is returned so
            // the caller can read results from it after Solve.
            HorizontalNetAdjNode node = new HorizontalNetAdjNode(false, iID, "", dX, dY);
			// A repeated ID is accepted. FindNode then matches whichever node with that ID comes
			// first in the list.
			m_lstNodes.Add(node);
			// Only free nodes raise m_iNodesCount. This count sizes the Jacobian at two columns
			// per free node and feeds DegreeOfFreedom.
			m_iNodesCount++;
			return node;
		}

        /// <summary>
        /// Add node with name
        /// </summary>
        /// <param name="iID">ID</param>
        /// <param name="sPointName">Name</param>
        /// <param name="dX">X</param>
        /// <param name="dY">Y</param>
        /// <returns></returns>
		public HorizontalNetAdjNode AddNode(int iID, string sPointName, double dX, double dY)
		{
            HorizontalNetAdjNode node = new HorizontalNetAdjNode(false, iID, sPointName, dX, dY);
			m_lstNodes.Add(node);
			m_iNodesCount++;
			return node;
		}

        /// <summary>
        /// Add control node without name
        /// </summary>
        /// <param name="iID">ID</param>
        /// <param name="dX">X</param>
        /// <param name="dY">Y</param>
        /// <returns>New node just added</returns>
		public HorizontalNetAdjNode AddControlNode(int iID, double dX, double dY)
		{
            // Control node: it is held fixed, gets no Jacobian columns and receives no
            // corrections.
            HorizontalNetAdjNode node = new HorizontalNetAdjNode(true, iID, "", dX, dY);
			m_lstNodes.Add(node);
			// Control nodes are counted separately so they add no unknowns.
			m_iControlPointsCount++;
			return node;
		}

        /// <summary>
        /// Add control node with name
        /// </summary>
        /// <param name="iID">ID</param>
        /// <param name="sPointName">Name</param>
        /// <param name="dX">X</param>
        /// <param name="dY">Y</param>
        /// <returns>New node</returns>
		public HorizontalNetAdjNode AddControlNode(int iID, string sPointName, double dX, double dY)
		{
            HorizontalNetAdjNode node = new HorizontalNetAdjNode(true, iID, sPointName, dX, dY);
			m_lstNodes.Add(node);
			m_iControlPointsCount++;
			return node;
		}

        /// <summary>
        /// Add distance observation
        /// </summary>
        /// <param name="iID1">Starting point ID</param>
        /// <param name="iID2">Ending point ID</param>
        /// <param name="dDist">Distance observation</param>
        /// <param name="dWeight">Weight</param>
        /// <returns>New observation</returns>
        public HorizontalNetAdjObservation AddDistanceObservation(int iID1, int iID2, double dDist, double dWeight)
        {
            //Convert meters to feet
            dWeight = StringConverter.MeterToFeet(dWeight);
            // 0 is passed as the backsight ID, which distance rows never look up. The first point
            // goes to m_IDpoint and the second to m_iIDForesight.
            HorizontalNetAdjObservation obs = new HorizontalNetAdjObservation(HorizontalNetAdjObservationType.Distance, 0, iID1, iID2, dDist, dWeight);
            // Observations are only appended here. Solve later reorders their contents by type.
            m_lstObservations.Add(obs);
            return obs;
        }
        /// <summary>
        /// Add angle observation
        /// </summary>
        /// <param name="iIDBack">Backsight point ID</param>
        /// <param name="iID">Central point ID</param>
        /// <param name="iIDFore">Foresight point ID</param>
        /// <param name="dAng">Angle observation (Radians)</param>
        /// <param name="dWeight">Weight</param>
        /// <returns>New observation</returns>
        public HorizontalNetAdjObservation AddAngleObservation(int iIDBack, int iID, int iIDFore, double dAng, double dWeight)
        {
            // FillMatrixK computes the angle as the foresight azimuth minus the backsight azimuth
            // at the central point, both measured from +Y toward +X, in radians.
            HorizontalNetAdjObservation obs = new HorizontalNetAdjObservation(HorizontalNetAdjObservationType.Angle, iIDBack, iID, iIDFore, dAng, dWeight);
            m_lstObservations.Add(obs);
            return obs;
        }
        /// <summary>
        /// Add azimut observation
        /// </summary>
        /// <param name="iID1">Starting point ID</param>
        /// <param name="iID2">Ending point ID</param>
        /// <param name="dAz">Azimut (Radians)</param>
        /// <param name="dWeight">Weight</param>
        /// <returns>New observation</returns>
        public HorizontalNetAdjObservation AddAzimutObservation(int iID1, int iID2, double dAz, double dWeight)
        {
            // Azimuth of the line from iID1 to iID2, measured from the +Y axis toward +X as
            // Math.Atan2(dX, dY) gives it, in radians.
            HorizontalNetAdjObservation obs = new HorizontalNetAdjObservation(HorizontalNetAdjObservationType.Azimuth, 0, iID1, iID2, dAz, dWeight);
            m_lstObservations.Add(obs);
            return obs;
        }

        /// <summary>
        /// Property DegreeOfFreedom Read-only
        /// </summary>
        public int DegreeOfFreedom
        {
            // Observations minus two unknowns per free node; control nodes add none. Example: 3
            // free nodes and 8 observations give 8 - 6 = 2. Solve refuses to run when this is
            // negative, and CalculateStandardDeviations divides by it.
            get { return m_lstObservations.Count - m_iNodesCount * 2; }
        }
        /// <summary>
        /// Property SO read-only
        /// </summary>
        public double SO
        {
            // Zero until a Solve converges. After that it is sqrt(VᵀWV / DegreeOfFreedom), or 0
            // when DegreeOfFreedom is 0.
            get { return m_dSo; }
        }
        /// <summary>
        /// Property IterationsCount Read-only
        /// </summary>
        public int IterationsCount
        {
            // Number of passes taken by the last converged Solve, counting the final pass. It is 0
            // if Solve failed or did not converge.
            get { return m_iIterations; }
        }
        /// <summary>
        /// Solves net
        /// </summary>
        /// <param name="bWeighted"></param>
        /// <returns></returns>
        public bool Solve(bool bWeighted)
        {
            // So and IterationsCount are cleared first so that a failed solve leaves them at 0
            // rather than at values from an earlier run.
            bool bRet = false;
            m_iIterations = 0;
            m_dSo = 0;
            if (this.DegreeOfFreedom < 0)
                return bRet;
            try
            {
                // Free nodes must come first. A free node's list index i maps to Jacobian columns
                // 2i and 2i+1, which must fall inside the m_iNodesCount * 2 columns created below.
                // Control nodes are sorted to the end and never get a column.
                SortNodes();
                // Observations are sorted before FillMatrixWeight runs, so row i of the weight
                // matrix refers to the same observation as row i of the Jacobian and the
                // misclosure vector.
                SortObservations();

                GeneralMatrix mW = null;
                if (bWeighted)
                {
                    mW = new GeneralMatrix(m_lstObservations.Count, m_lstObservations.Count, 0);
                    // If any weight is not positive, FillMatrixWeight returns false. The whole
                    // solve then runs unweighted and mW is ignored.
                    bWeighted = FillMatrixWeight(mW);
                }

                // Rows follow observations, and columns are the X,Y pairs of free nodes. Both
                // matrices are allocated once and refilled each pass. FillMatrixJ writes the same
                // cells on every pass because node positions in the list and control flags do not
                // change during Solve.
                GeneralMatrix mJ = new GeneralMatrix(m_lstObservations.Count, m_iNodesCount * 2);
                GeneralMatrix mK = new GeneralMatrix(m_lstObservations.Count, 1);

                // Each pass linearises the model around the current adjusted coordinates. If all
                // 50 passes end without convergence, bRet stays false and IterationsCount stays 0,
                // but the coordinates keep the corrections applied so far.
                for (int i = 0; i < HorizontalNetAdj.MAX_ITERATIONS; i++)
                {
                    // If any observation names an ID no node has, the loop ends and Solve returns
                    // false.
                    if (FillMatrixJ(mJ) == false)
                        break;
                    if (FillMatrixK(mK) == false)
                        break;
                    GeneralMatrix mJt = mJ.Transpose();
                    GeneralMatrix mZero;
                    if (bWeighted)
                        mZero = mJt.Multiply(mW);
                    else
                        mZero = mJt;
                    // mZero becomes the normal matrix N = JᵀWJ, or JᵀJ when unweighted. It is also
                    // passed to CalculateStandardDeviations, which inverts it to get the
                    // cofactors.
                    mZero = mZero.Multiply(mJ);

                    // X = N⁻¹JᵀWK gives one coordinate correction per Jacobian column. Angle rows
                    // of both J and K are scaled to arc-seconds, so the corrections come out in
                    // coordinate units.
                    GeneralMatrix mX = mZero.Inverse().Multiply(mJt);
                    if (bWeighted)
                        mX = mX.Multiply(mW);
                    mX = mX.Multiply(mK);

                    // The net counts as converged when every correction is below 0.0001. That last
                    // set of corrections is not applied, and the statistics are computed from this
                    // pass.
                    if (CheckAdjustments(mX))
                    {
                        // mW is passed only while weighting is still on, so So uses VᵀWV or VᵀV to
                        // match how X was solved.
                        bRet = CalculateStandardDeviations(mJ, mX, mK, bWeighted ? mW : null, mZero);
                        m_iIterations = i + 1;
                        break;
                    }
                    else
                    {
                        // Corrections are added to the adjusted coordinates, and the next pass
                        // relinearises around the new values.
                        AffineAdjustments(mX);
                    }
                }
            }
            catch
            {}

            // True only when a pass converged and So came out as a number. Any exception inside
            // the try leaves it false.
            return bRet;
        }
        /// <summary>
        /// Checks whether the adjustments converged
        /// </summary>
        /// <param name="mX"></param>
        /// <returns></returns>
        private bool CheckAdjustments(GeneralMatrix mX)
        {
            // Every row is checked. Any correction with magnitude 0.0001 or more means another
            // pass is needed. Example: corrections 0.00005 and -0.0002 fail because of the second
            // one.
            bool bRet = true;
            for (int i = 0; i < mX.RowDimension; i++)
            {
                if (Math.Abs(mX.GetElement(i, 0)) >= 0.0001)
                {
                    bRet = false;
                    break;
                }
            }
            return bRet;
        }
        /// <summary>
        /// Applies adjustments to X,Y
        /// </summary>
        /// <param name="mX"></param>
        private void AffineAdjustments(GeneralMatrix mX)
        {
            HorizontalNetAdjNode node;
            for (int i = 0; i < m_lstNodes.Count; i++)
            {
                node = m_lstNodes[i];
                if (node.m_bControlPoint == false)
                {
                    // A free node at list index i takes its X correction from row 2i and its Y
                    // correction from row 2i+1, the same mapping FillMatrixJ uses. Control nodes
                    // are skipped, so their indices past the free nodes never read mX.
                    node.m_dXAdjusted += mX.GetElement(i * 2, 0);
                    node.m_dYAdjusted += mX.GetElement(i * 2 + 1, 0);
                }
            }
        }
        /// <summary>
        /// Fills weight matrix
        /// </summary>
        /// <param name="mW"></param>
        /// <returns></returns>
        private bool FillMatrixWeight(GeneralMatrix mW)
        {
            // Only diagonal cells are set. Off-diagonal cells keep the 0 that mW was created with,
            // so observations are treated as uncorrelated.
            bool bRet = true;
            HorizontalNetAdjObservation obs;
            for (int i = 0; i < m_lstObservations.Count; i++)
            {
                obs = m_lstObservations[i];
                if (obs.m_dWeight > 0)
                {
                    // The stored weight acts as a standard deviation. Example: 0.005 gives 1 /
                    // 0.000025 = 40000.
                    mW.SetElement(i, i, 1 / (obs.m_dWeight * obs.m_dWeight));
                }
                else
                {
                    // A unit weight keeps the matrix usable, but returning false makes Solve drop
                    // weighting for every observation.
                    mW.SetElement(i, i, 1);
                    bRet = false;
                }
            }
            return bRet;
        }
        /// <summary>
        /// Fill Jacobian matrix
        /// </summary>
        /// <param name="mJ">Jacobian matrix</param>
        /// <returns></returns>
        private bool FillMatrixJ(GeneralMatrix mJ)
        {
            // Returns false as soon as an observation names an ID that no node has. Rows before
            // that one are already written.
            bool bRet = true;
            int i_back, i_point, i_fore;
            double dDen1;
            double dDen2;
            HorizontalNetAdjObservation obs;
            HorizontalNetAdjNode backpoint;
            HorizontalNetAdjNode point;
            HorizontalNetAdjNode forepoint;
			for (int i = 0; i < m_lstObservations.Count; i++)
			{
				obs = m_lstObservations[i];
				if (obs.m_observationType == HorizontalNetAdjObservationType.Distance)
                {
                    i_point = FindNode(obs.m_IDpoint, out point);
                    i_fore = FindNode(obs.m_iIDForesight, out forepoint);

					if (i_point >= 0 && i_fore >= 0)
					{
                        // The partial derivatives of a distance are the direction cosines of the
                        // line: (xp - xf)/d for the central point and the opposite sign for the
                        // foresight point. Two nodes at the same adjusted position make d zero and
                        // the quotients non-finite.
                        dDen1 = Maths.Distance2D(point.m_dXAdjusted, point.m_dYAdjusted, forepoint.m_dXAdjusted, forepoint.m_dYAdjusted);

						// Control points have no columns, so their derivatives are left out. This
						// check also keeps their indices, which sit at the end of the list, from
						// addressing columns beyond m_iNodesCount * 2.
						if (point.m_bControlPoint == false)
						{
                            mJ.SetElement(i, i_point * 2, (point.m_dXAdjusted - forepoint.m_dXAdjusted) / dDen1);
                            mJ.SetElement(i, i_point * 2 + 1, (point.m_dYAdjusted - forepoint.m_dYAdjusted) / dDen1);
						}
						if (forepoint.m_bControlPoint == false)
						{
                            mJ.SetElement(i, i_fore * 2, (forepoint.m_dXAdjusted - point.m_dXAdjusted) / dDen1);
                            mJ.SetElement(i, i_fore * 2 + 1, (forepoint.m_dYAdjusted - point.m_dYAdjusted) / dDen1);
						}
					}
					else
					{
						bRet = false;
						break;
					}
				}
				else if (obs.m_observationType == HorizontalNetAdjObservationType.Angle)
                {
                    // The angle is azimuth(point→fore) minus azimuth(point→back), where azimuth is
                    // atan2(dx, dy). For the far end of a line, d(az)/dx = dy/d² and d(az)/dy =
                    // -dx/d². The backsight terms are negated because that azimuth is subtracted.
                    i_back = FindNode(obs.m_IDBacksight, out backpoint);
                    i_point = FindNode(obs.m_IDpoint, out point);
                    i_fore = FindNode(obs.m_iIDForesight, out forepoint);
					if (i_back >= 0 && i_point >= 0 && i_fore >= 0)
					{
                        if (backpoint.m_bControlPoint == false)
                        {
                            dDen1 = Math.Pow(backpoint.m_dXAdjusted - point.m_dXAdjusted, 2.0) + Math.Pow(backpoint.m_dYAdjusted - point.m_dYAdjusted, 2.0);
                            // 206264.8 is the number of arc-seconds in a radian. FillMatrixK
                            // expresses angle misclosures in arc-seconds too, so J and K stay in
                            // the same units.
                            mJ.SetElement(i, i_back * 2, (point.m_dYAdjusted - backpoint.m_dYAdjusted) / dDen1 * 206264.8);
                            mJ.SetElement(i, i_back * 2 + 1, (backpoint.m_dXAdjusted - point.m_dXAdjusted) / dDen1 * 206264.8);
                        }

						if (point.m_bControlPoint == false)
						{
                            dDen1 = Math.Pow(backpoint.m_dXAdjusted - point.m_dXAdjusted, 2.0) + Math.Pow(backpoint.m_dYAdjusted - point.m_dYAdjusted, 2.0);
                            dDen2 = Math.Pow(forepoint.m_dXAdjusted - point.m_dXAdjusted, 2.0) + Math.Pow(forepoint.m_dYAdjusted - point.m_dYAdjusted, 2.0);
                            // The central point is an end of both lines, so its derivative is the
                            // foresight term minus the backsight term. dDen1 and dDen2 are the
                            // squared lengths to the backsight and foresight points.
                            mJ.SetElement(i, i_point * 2, ((point.m_dYAdjusted - forepoint.m_dYAdjusted) / dDen2 - (point.m_dYAdjusted - backpoint.m_dYAdjusted) / dDen1) * 206264.8);
                            mJ.SetElement(i, i_point * 2 + 1, ((forepoint.m_dXAdjusted - point.m_dXAdjusted) / dDen2 - (backpoint.m_dXAdjusted - point.m_dXAdjusted) / dDen1) * 206264.8);
						}
						if (forepoint.m_bControlPoint == false)
						{
                            dDen2 = Math.Pow(forepoint.m_dXAdjusted - point.m_dXAdjusted, 2.0) + Math.Pow(forepoint.m_dYAdjusted - point.m_dYAdjusted, 2.0);
                            mJ.SetElement(i, i_fore * 2, (forepoint.m_dYAdjusted - point.m_dYAdjusted) / dDen2 * 206264.8);
                            mJ.SetElement(i, i_fore * 2 + 1, (point.m_dXAdjusted - forepoint.m_dXAdjusted) / dDen2 * 206264.8);
						}
					}
					else
					{
						bRet = false;
						break;
					}
				}
				else if (obs.m_observationType == HorizontalNetAdjObservationType.Azimuth)
				{
                    // Azimuth rows use the same derivatives as one leg of an angle: the target
                    // point gets dy/d² and -dx/d², and the station point gets their negatives.
                    i_point = FindNode(obs.m_IDpoint, out point);
                    i_fore = FindNode(obs.m_iIDForesight, out forepoint);
					if (i_point >= 0 && i_fore >= 0)
					{
						if (point.m_bControlPoint == false)
						{
                            dDen2 = Math.Pow(point.m_dXAdjusted - forepoint.m_dXAdjusted, 2.0) + Math.Pow(point.m_dYAdjusted - forepoint.m_dYAdjusted, 2.0);
                            mJ.SetElement(i, i_point * 2, (point.m_dYAdjusted - forepoint.m_dYAdjusted) / dDen2 * 206264.8);
                            mJ.SetElement(i, i_point * 2 + 1, (forepoint.m_dXAdjusted - point.m_dXAdjusted) / dDen2 * 206264.8);
						}
						if (forepoint.m_bControlPoint == false)
						{
                            dDen2 = Math.Pow(point.m_dXAdjusted - forepoint.m_dXAdjusted, 2.0) + Math.Pow(point.m_dYAdjusted - forepoint.m_dYAdjusted, 2.0);
                            mJ.SetElement(i, i_fore * 2, (forepoint.m_dYAdjusted - point.m_dYAdjusted) / dDen2 * 206264.8);
                            mJ.SetElement(i, i_fore * 2 + 1, (point.m_dXAdjusted - forepoint.m_dXAdjusted) / dDen2 * 206264.8);
						}
					}
					else
					{
						bRet = false;
						break;
					}
				}
			}
            return bRet;
        }
        /// <summary>
        /// Fills -K- matrix
        /// </summary>
        /// <param name="mK"></param>
        /// <returns></returns>
        private bool FillMatrixK(GeneralMatrix mK)
        {
            // Each row is the observed value minus the value computed from the current adjusted
            // coordinates. Distances are in coordinate units, and angles and azimuths in
            // arc-seconds. An unknown ID returns false, as in FillMatrixJ.
            bool bRet = true;
            int i_back, i_point, i_fore;
            double dAng;
            double dCalculated;
            double dObserved;
            HorizontalNetAdjObservation obs;
            HorizontalNetAdjNode backpoint;
            HorizontalNetAdjNode point;
            HorizontalNetAdjNode forepoint;
			for (int i = 0; i < m_lstObservations.Count; i++)
			{
				obs = m_lstObservations[i];
				if (obs.m_observationType == HorizontalNetAdjObservationType.Distance)
                {
                    i_point = FindNode(obs.m_IDpoint, out point);
                    i_fore = FindNode(obs.m_iIDForesight, out forepoint);
					if (i_point >= 0 && i_fore >= 0)
					{
						// Example: observed 100.02 with nodes at (0,0) and (60,80), which compute
						// to 100, gives a row value of 0.02.
						mK.SetElement(i, 0, obs.m_dObservation - Maths.Distance2D(point.m_dXAdjusted, point.m_dYAdjusted, forepoint.m_dXAdjusted, forepoint.m_dYAdjusted));
					}
					else
					{
						bRet = false;
						break;
					}
				}
				else if (obs.m_observationType == HorizontalNetAdjObservationType.Angle)
                {
                    i_back = FindNode(obs.m_IDBacksight, out backpoint);
                    i_point = FindNode(obs.m_IDpoint, out point);
                    i_fore = FindNode(obs.m_iIDForesight, out forepoint);
					if (i_back >= 0 && i_point >= 0 && i_fore >= 0)
					{
                        // Uses the same azimuth convention as the Jacobian: atan2(dx, dy),
                        // measured from +Y toward +X, foresight direction minus backsight
                        // direction.
                        dAng = Math.Atan2(forepoint.m_dXAdjusted - point.m_dXAdjusted, forepoint.m_dYAdjusted - point.m_dYAdjusted);
                        dAng -= Math.Atan2(backpoint.m_dXAdjusted - point.m_dXAdjusted, backpoint.m_dYAdjusted - point.m_dYAdjusted);
                        // The difference goes through Utility.AdjustAngle with
                        // ANGLE_MINUSPI_PLUSPI before it is compared with the observation.
                        dAng = Utility.AdjustAngle(dAng, AngleType.ANGLE_MINUSPI_PLUSPI);
						dCalculated = dAng;
						dObserved = obs.m_dObservation;
						// This handles an observation given between π and 2π when the computed
						// angle is its negative equivalent. Example: observed 350° (6.109 rad) and
						// calculated -10° (-0.175 rad) differ by more than π. Because observed > π
						// it becomes -0.175, and the misclosure is 0.
						if (Math.Abs(dObserved - dCalculated) > Math.PI)
						{
							if (dObserved > Math.PI)
								dObserved -= 2 * Math.PI;
							else if (dCalculated > Math.PI)
								dCalculated -= 2 * Math.PI;
						}
                        // Misclosure in arc-seconds. Example: a difference of 1e-5 rad gives about
                        // 2.06.
                        mK.SetElement(i, 0, (dObserved - dCalculated) * 206264.8);
					}
					else
					{
						bRet = false;
						break;
					}
				}
				else if (obs.m_observationType == HorizontalNetAdjObservationType.Azimuth)
				{
                    i_point = FindNode(obs.m_IDpoint, out point);
                    i_fore = FindNode(obs.m_iIDForesight, out forepoint);
					if (i_point >= 0 && i_fore >= 0)
					{
                        dAng = Math.Atan2(forepoint.m_dXAdjusted - point.m_dXAdjusted, forepoint.m_dYAdjusted - point.m_dYAdjusted);
                        dAng = Utility.AdjustAngle(dAng, AngleType.ANGLE_MINUSPI_PLUSPI);
                        // The misclosure is wrapped into −π..π, the short way round.
                        mK.SetElement(i, 0, Math.IEEERemainder(obs.m_dObservation - dAng, 2 * Math.PI) * 206264.8);
					}
					else
					{
						bRet = false;
						break;
					}
				}
			}
            return bRet;
        }
        /// <summary>
        /// Calculates StdDev, SO, Confidence Ellipse
        /// </summary>
        /// <param name="mJ"></param>
        /// <param name="mX"></param>
        /// <param name="mK"></param>
        /// <param name="mW"></param>
        /// <param name="mN"></param>
        /// <returns></returns>
        private bool CalculateStandardDeviations(GeneralMatrix mJ, GeneralMatrix mX, GeneralMatrix mK, GeneralMatrix mW, GeneralMatrix mN)
        {
            bool bRet = false;
            // Residuals V = J·X - K are built from the final pass's J, K and its small corrections
            // X.
            GeneralMatrix mV = mJ.Multiply(mX).Subtract(mK);
            if (mW != null)
            {
                // Weighted sum of squared residuals VᵀWV, a 1×1 matrix read at (0,0).
                m_dSo = mV.Transpose().Multiply(mW).Multiply(mV).GetElement(0, 0);
            }
            else
            {
                m_dSo = mV.Transpose().Multiply(mV).GetElement(0, 0);
            }
            // If the sum is NaN, node precisions are left untouched and false is returned, so
            // Solve reports failure.
            if (!double.IsNaN(Math.Abs(m_dSo)))
            {
                if (this.DegreeOfFreedom > 0)
                {
                    // So = sqrt(VᵀWV / DegreeOfFreedom). Example: 0.0008 over 2 degrees of freedom
                    // gives sqrt(0.0004) = 0.02. With zero degrees of freedom So is 0, and so is
                    // every precision derived from it.
                    m_dSo = Math.Sqrt(m_dSo / this.DegreeOfFreedom);
                }
                else
                {
                    m_dSo = 0;
                }
                // N⁻¹ is the cofactor matrix. For a free node, the cells at columns 2i and 2i+1
                // hold its X and Y cofactors and their cross term.
                GeneralMatrix mInverse = mN.Inverse();
                double dEllipseAngle;
                double a, b;
                HorizontalNetAdjNode node;
                for (int i = 0; i < m_lstNodes.Count; i++)
                {
                    node = m_lstNodes[i];
                    if (node.m_bControlPoint == false)
                    {
                        // Each standard deviation is So times the square root of the cofactor.
                        // Example: So 0.02 and cofactor 0.25 give 0.01.
                        node.m_dXStdDev = m_dSo * Math.Sqrt(mInverse.GetElement(i * 2, i * 2));
                        node.m_dYStdDev = m_dSo * Math.Sqrt(mInverse.GetElement(i * 2 + 1, i * 2 + 1));

                        // The orientation comes from tan 2t = 2Qxy / (Qyy - Qxx). Atan returns
                        // -π/2..π/2, so t lies in -π/4..π/4, measured from +Y toward +X like the
                        // azimuths. Equal Qxx and Qyy give t = ±π/4, or NaN if Qxy is also 0.
                        dEllipseAngle = 2 * mInverse.GetElement(i * 2, i * 2 + 1) / (mInverse.GetElement(i * 2 + 1, i * 2 + 1) - mInverse.GetElement(i * 2, i * 2));
                        node.m_dEllipseDir = Math.Atan(dEllipseAngle) / 2.0;
                        // a is the cofactor along direction t, whose unit vector is (sin t, cos
                        // t). b is the cofactor along the perpendicular (cos t, -sin t). Their
                        // square roots times So are stored as the two semi-axes.
                        a = mInverse.GetElement(i * 2, i * 2) * Math.Sin(node.m_dEllipseDir) * Math.Sin(node.m_dEllipseDir);
                        a += 2 * mInverse.GetElement(i * 2, i * 2 + 1) * Math.Cos(node.m_dEllipseDir) * Math.Sin(node.m_dEllipseDir);
                        a += mInverse.GetElement(i * 2 + 1, i * 2 + 1) * Math.Cos(node.m_dEllipseDir) * Math.Cos(node.m_dEllipseDir);
                        b = mInverse.GetElement(i * 2, i * 2) * Math.Cos(node.m_dEllipseDir) * Math.Cos(node.m_dEllipseDir);
                        b -= 2 * mInverse.GetElement(i * 2, i * 2 + 1) * Math.Cos(node.m_dEllipseDir) * Math.Sin(node.m_dEllipseDir);
                        b += mInverse.GetElement(i * 2 + 1, i * 2 + 1) * Math.Sin(node.m_dEllipseDir) * Math.Sin(node.m_dEllipseDir);
                        node.m_dEllipseSemiMajor = m_dSo * Math.Sqrt(a);
                        node.m_dEllipseSemiMinor = m_dSo * Math.Sqrt(b);
                    }
                }
                bRet = true;
            }
            return bRet;
        }
        /// <summary>
        /// Returns index and object of a node with specified ID
        /// </summary>
        /// <param name="iID"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        private int FindNode(int iID, out HorizontalNetAdjNode node)
		{
			// Linear search that returns the first node with the given ID and its list index, or
			// -1 and null. It is called after SortNodes, so the index is the position that fixes
			// the node's Jacobian columns.
			int bRet = -1;
			node = null;
			HorizontalNetAdjNode nodeCur;
            for (int i = 0; i < m_lstNodes.Count; i++)
            {
                nodeCur = m_lstNodes[i];
                if (nodeCur.m_IDpoint == iID)
                {
                    node = nodeCur;
                    bRet = i;
                    break;
                }
            }
            return bRet;
        }
        /// <summary>
        /// Sorting nodes, control points at the end
        /// </summary>
        private void SortNodes()
        {
            // Swaps list slots to move every control node behind all free nodes, leaving indices 0
            // to m_iNodesCount-1 for free nodes. Order within each group may change; FindNode
            // looks indices up afresh, so nothing depends on it.
            HorizontalNetAdjNode node1, node2;
            for (int i = 0; i < m_lstNodes.Count - 1; i++)
            {
                node1 = m_lstNodes[i];
                for (int j = i + 1; j < m_lstNodes.Count; j++)
                {
                    node2 = m_lstNodes[j];
                    if (node1.m_bControlPoint == true && node2.m_bControlPoint == false)
                    {
                        m_lstNodes[i] = node2;
                        m_lstNodes[j] = node1;
                        // After the swap, slot i holds a free node, so no further swap happens at
                        // i.
                        node1 = node2;
                    }
                }
            }
        }
        /// <summary>
        /// Sorting observations
        /// </summary>
        private void SortObservations()
        {
            // Orders observations as distances, then angles, then azimuths, by exchanging the
            // contents of objects rather than list slots. An object returned by an Add method can
            // therefore hold another observation's values after Solve.
            HorizontalNetAdjObservation obs1;
            HorizontalNetAdjObservation obs2;
            for (int i = 0; i < m_lstObservations.Count - 1; i++)
            {
                obs1 = m_lstObservations[i];
                for (int j = i + 1; j < m_lstObservations.Count; j++)
                {
                    obs2 = m_lstObservations[j];
                    if (obs1.m_observationType == HorizontalNetAdjObservationType.Angle && obs2.m_observationType == HorizontalNetAdjObservationType.Distance)
                    {
                        // obs1 is still the same object but now carries obs2's former values, so
                        // the following comparisons use the swapped type.
                        SwapObservations(obs1, obs2);
                    }
                    else if (obs1.m_observationType == HorizontalNetAdjObservationType.Azimuth && obs2.m_observationType == HorizontalNetAdjObservationType.Distance)
                    {
                        SwapObservations(obs1, obs2);
                    }
                    else if (obs1.m_observationType == HorizontalNetAdjObservationType.Azimuth && obs2.m_observationType == HorizontalNetAdjObservationType.Angle)
                    {
                        SwapObservations(obs1, obs2);
                    }
                }
            }
        }
        /// <summary>
        /// Swaps two observations contents
        /// </summary>
        /// <param name="obs1"></param>
        /// <param name="obs2"></param>
        private void SwapObservations(HorizontalNetAdjObservation obs1, HorizontalNetAdjObservation obs2)
        {
            // Copies all six fields through a temporary. Both list entries keep their identity and
            // only their field values move.
            HorizontalNetAdjObservation aux = new HorizontalNetAdjObservation();
            aux.m_observationType = obs1.m_observationType;
            aux.m_IDpoint = obs1.m_IDpoint;
            aux.m_IDBacksight = obs1.m_IDBacksight;
            aux.m_iIDForesight = obs1.m_iIDForesight;
            aux.m_dObservation = obs1.m_dObservation;
            aux.m_dWeight = obs1.m_dWeight;
            if (aux != null)
            {
                obs1.m_observationType = obs2.m_observationType;
                obs1.m_IDpoint = obs2.m_IDpoint;
                obs1.m_IDBacksight = obs2.m_IDBacksight;
                obs1.m_iIDForesight = obs2.m_iIDForesight;
                obs1.m_dObservation = obs2.m_dObservation;
                obs1.m_dWeight = obs2.m_dWeight;
                obs2.m_observationType = aux.m_observationType;
                obs2.m_IDpoint = aux.m_IDpoint;
                obs2.m_IDBacksight = aux.m_IDBacksight;
                obs2.m_iIDForesight = aux.m_iIDForesight;
                obs2.m_dObservation = aux.m_dObservation;
                obs2.m_dWeight = aux.m_dWeight;
            }
        }
    }
}
