/*
 * Adjusts a levelling network by linear least squares: nodes have unknown or fixed (control)
 * elevations, and each observation is the measured height difference from one node to its
 * foresight node. Solve first reorders the node list so unknown nodes come first, letting a node's
 * list position double as its column in the design matrix A. It builds A, the constant vector L
 * and an optional diagonal weight matrix, then solves X = (AᵀWA)⁻¹AᵀWL. It writes X into the
 * unknown nodes and derives the standard deviation of unit weight and each node's deviation from
 * the same normal matrix. Node objects are shared with the caller and updated in place.
 */
using System;
using System.Collections.Generic;
using MIRITIA.Matrix;

namespace MIRITIA.Topo
{
        #region Observation
        /// <summary>
        /// One measured height difference: elevation of the foresight node minus that of m_IDpoint.
        /// </summary>
        public class VerticalNetAdjObservation
        {
		public int m_IDpoint;
		public int m_iIDForesight;
		public double m_dObservation;
		/// <summary>
		/// Enters the weight matrix as 1/m_dWeight, so larger values count less; 0 or less turns
		/// weighting off for the whole solve.
		/// </summary>
		public double m_dWeight;

		public VerticalNetAdjObservation()
		{
			m_IDpoint = -1;
			m_iIDForesight = -1;
			m_dObservation = 0;
			m_dWeight = 0;
		}

		public VerticalNetAdjObservation(int i, int iFore, double dVal, double dWeight)
		{
			m_IDpoint = i;
			m_iIDForesight = iFore;
			m_dObservation = dVal;
			m_dWeight = dWeight;
		}
        }
        #endregion	
		#region Node
		/// <summary>
		/// A network point. Control nodes keep m_dElevation fixed; unknown nodes receive
		/// m_dElevationAdjusted and m_dElevationStdDev from Solve, which does not read their
		/// m_dElevation.
		/// </summary>
		public class VerticalNetAdjNode
		{
			public int m_IDpoint;
			public string m_sPointName;
			public bool m_bControlElevation;
			public double m_dElevation, m_dElevationStdDev;
			public double m_dElevationAdjusted;
			
			public VerticalNetAdjNode()
			{
				m_IDpoint = -1;
				m_bControlElevation = false;
				m_dElevation = 0;
				m_dElevationAdjusted = 0;
				m_dElevationStdDev = 0;

				m_sPointName = "";
			}

			public VerticalNetAdjNode(bool bControlElevation, int iID, double dElevation)
			{
				m_IDpoint = iID;
				m_bControlElevation = bControlElevation;
				m_dElevation = dElevation;

				m_dElevationAdjusted = 0;
				m_dElevationStdDev = 0;
				m_sPointName = "";
			}

			public VerticalNetAdjNode(bool bControlElevation, int iID, string sPointName, double dElevation)
			{
				m_IDpoint = iID;
				m_bControlElevation = bControlElevation;
				m_dElevation = dElevation;

				m_dElevationAdjusted = 0;
				m_dElevationStdDev = 0;
				m_sPointName = sPointName;
			}

		}
		#endregion	


	public class VerticalNetAdj
	{
		/// <summary>
		/// Counts only unknown nodes; it sets the column count of A and, with the observation
		/// count, the degree of freedom.
		/// </summary>
		int m_iNodesCount;
		int m_iControlPointsCount;

		// lista dos pontos
		List<VerticalNetAdjNode> m_lstNodes;
		// lista de observacoes
		List<VerticalNetAdjObservation> m_lstObservations;
		/// <summary>
		/// Standard deviation of unit weight from the last successful Solve; ResetData leaves it
		/// unchanged.
		/// </summary>
		double m_dSo;


		public VerticalNetAdj()
		{
			m_lstNodes = new List<VerticalNetAdjNode>();
			m_lstObservations = new List<VerticalNetAdjObservation>();
			ResetData();
		}
		

		public void ResetData()
		{
			m_iNodesCount = 0;
			m_iControlPointsCount = 0;

			m_lstNodes.Clear();
			m_lstObservations.Clear();
		}

		/// <summary>
		/// Observations minus unknowns; an observation between two control nodes still counts,
		/// although its row in A is empty.
		/// </summary>
		public int DegreeOfFreedom
		{
			get{return m_lstObservations.Count - m_iNodesCount;}
		}

		public double SO
		{
			get{return m_dSo;}
		}

		public VerticalNetAdjNode AddNode(int iID, double dElevation)
		{
			VerticalNetAdjNode node;
			
			node = new VerticalNetAdjNode(false, iID, dElevation);
			m_lstNodes.Add(node);
			m_iNodesCount++;

			return node;
		}

		public VerticalNetAdjNode AddNode(int iID, string sPointName, double dElevation)
		{
			VerticalNetAdjNode node;
			
			node = new VerticalNetAdjNode(false, iID, sPointName, dElevation);
			m_lstNodes.Add(node);
			m_iNodesCount++;

			return node;
		}
		
		/// <summary>
		/// A fixed node adds no column to A.
		/// </summary>
		public VerticalNetAdjNode AddControlNode(int iID, double dElevation)
		{
			VerticalNetAdjNode node;
			
			node = new VerticalNetAdjNode(true, iID, dElevation);
			m_lstNodes.Add(node);
			m_iControlPointsCount++;

			return node;
		}

		public VerticalNetAdjNode AddControlNode(int iID, string sPointName, double dElevation)
		{
			VerticalNetAdjNode node;
			
			node = new VerticalNetAdjNode(true, iID, sPointName, dElevation);
			m_lstNodes.Add(node);
			m_iControlPointsCount++;

			return node;
		}

		/// <summary>
		/// Node IDs are resolved only during Solve, so observations may be added before their
		/// nodes; an ID matching no node makes Solve return false.
		/// </summary>
		public VerticalNetAdjObservation AddObservation(int iID, int iIDFore, double dObservation, double dWeight)
		{
			VerticalNetAdjObservation observation = new VerticalNetAdjObservation(iID, iIDFore, dObservation, dWeight);
			m_lstObservations.Add(observation);

			return observation;
		}

		/// <summary>
		/// Returns false when unknowns outnumber observations, when an observation names a missing
		/// node, or when any matrix step throws; on success the unknown nodes and SO are updated.
		/// </summary>
		public bool Solve(bool bWeighted)
		{
			bool bOk = false;
			
			// grau de liberdade
			if (DegreeOfFreedom >= 0)
			{
				try
				{
					GeneralMatrix mW = null;

					// ordena os nos: os demais primeiro, depois os de controle
					SortNodes();

					if(bWeighted == true)
					{
						mW = new GeneralMatrix(m_lstObservations.Count, m_lstObservations.Count, 0);
						// A non-positive weight on any observation switches the solve to
						// unweighted.
						bWeighted = FillMatrixWeight(mW);
					}

					// Columns are the unknown nodes, which SortNodes has placed at positions 0 to
					// m_iNodesCount - 1; control nodes sit after them and never get a column.
					GeneralMatrix mJ = new GeneralMatrix(m_lstObservations.Count, m_iNodesCount);

					if (FillMatrixA(mJ))
					{
						GeneralMatrix mL = new GeneralMatrix(m_lstObservations.Count, 1);

						if (FillMatrixL(mL))
						{						
							GeneralMatrix mT = mJ.Transpose();
							GeneralMatrix mTJ;
							if(bWeighted)
								mTJ = mT.Multiply(mW);
							else
								mTJ = mT;

							// Normal matrix AᵀWA, or AᵀA; it is passed on to
							// CalculateStandardDeviations for the cofactors.
							mTJ = mTJ.Multiply(mJ);

							GeneralMatrix mN = mTJ.Inverse().Multiply(mT);
							if(bWeighted)
								mN = mN.Multiply(mW);
							// One adjusted elevation per unknown node, in sorted list order.
							mN = mN.Multiply(mL);

							SetAdjustedElevations(mN);
							CalculateStandardDeviations(mJ, mN, mL, bWeighted ? mW : null, mTJ);
							
							bOk = true;
						}
					}
				}
				catch
				{
					bOk = false;
				}
			}

			return bOk;
		}
		
		/// <summary>
		/// Row i of X belongs to node i because unknown nodes come first after sorting; control
		/// nodes keep the m_dElevationAdjusted of 0 set by their constructor.
		/// </summary>
		private void SetAdjustedElevations(GeneralMatrix mX)
		{
			VerticalNetAdjNode node;

			for (int i=0; i<m_lstNodes.Count; i++)
			{
				node = (VerticalNetAdjNode)m_lstNodes[i];

				if (!node.m_bControlElevation)
				{
					node.m_dElevationAdjusted = mX.GetElement(i, 0);
				}
			}
		}

		/// <summary>
		/// Example: weight 4 gives a diagonal entry of 0.25. An observation with weight of 0 or
		/// less leaves its entry at 0 and makes the method return false.
		/// </summary>
		private	bool FillMatrixWeight(GeneralMatrix mW)
		{
			bool bOK = true;
			VerticalNetAdjObservation obs;

			for(int i=0; i<m_lstObservations.Count; i++)
			{
				obs = (VerticalNetAdjObservation)m_lstObservations[i];
				if(obs.m_dWeight > 0)
					mW.SetElement(i,i,1/obs.m_dWeight);
				else
					bOK = false;
			}

			return bOK;
		}

		/// <summary>
		/// Moves fixed elevations to the known side. Example: a control node at 100 with an
		/// observation of 2.5 to an unknown foresight gives L = 102.5 for the row H = 102.5. An
		/// unknown node with a control foresight at 100 gives -H = 2.5 - 100. Between two unknowns
		/// L is the raw difference; between two control nodes the row reads 0 = 0.
		/// </summary>
		private	bool FillMatrixL(GeneralMatrix mL)
		{
			bool bOk = true;
			int i, iPos, iForePos;
			double dValue;
			VerticalNetAdjNode node, foreNode;
			VerticalNetAdjObservation obs;

			for (i=0; i<m_lstObservations.Count; i++)
			{
				obs = (VerticalNetAdjObservation)m_lstObservations[i];
								
				iPos =  FindNode(obs.m_IDpoint, out node);
				iForePos = FindNode(obs.m_iIDForesight, out foreNode);

				if (iPos >= 0 && iForePos >= 0)
				{
					if(node.m_bControlElevation && !foreNode.m_bControlElevation)	// vante
						dValue = node.m_dElevation + obs.m_dObservation;
					else if(!node.m_bControlElevation && foreNode.m_bControlElevation)	// re
						dValue = obs.m_dObservation - foreNode.m_dElevation;
					else if(!node.m_bControlElevation && !foreNode.m_bControlElevation)	// intervisada (pegamos o desnivel bruto, calcularemos os niveis dos extremos posteriormente)
						dValue = obs.m_dObservation;
					else
						dValue = 0;
					
					mL.SetElement(i, 0, dValue);
				}
				else
				{
					bOk = false;
				}
			}

			return bOk;
		}

		/// <summary>
		/// Each row encodes H(foresight) - H(point): -1 in the column of the point and +1 in that
		/// of the foresight, written only for unknown nodes.
		/// </summary>
		private	bool FillMatrixA(GeneralMatrix mJ)
		{
			bool	bOk = true;
			int iPos, iForePos;
			VerticalNetAdjNode node, foreNode;
			VerticalNetAdjObservation obs;

			for (int i=0; i<m_lstObservations.Count; i++)
			{
				obs = (VerticalNetAdjObservation)m_lstObservations[i];
				
				iPos = FindNode(obs.m_IDpoint, out node);
				iForePos = FindNode(obs.m_iIDForesight, out foreNode);

				if (iPos >= 0 && iForePos >= 0)
				{
					// se o ponto nao for de controle (cota), entao coloca uma incognita na matriz
					if (!node.m_bControlElevation)
						mJ.SetElement(i, iPos, -1);

					// se o ponto vante nao for de controle (cota), entao coloca uma incognita na matriz
					if (!foreNode.m_bControlElevation)
						mJ.SetElement(i, iForePos, 1);
				}
				else
				{
					bOk = false;
				}
			}

			return bOk;
		}
	


		/// <summary>
		/// So = sqrt(vᵀWv / dof) with v = AX - L, and each unknown node gets So times the square
		/// root of its diagonal entry in the inverse normal matrix. With zero degrees of freedom So
		/// and every node deviation are 0.
		/// </summary>
		private void CalculateStandardDeviations(GeneralMatrix mA, GeneralMatrix mX, GeneralMatrix mL, GeneralMatrix mW, GeneralMatrix mN)
		{
			GeneralMatrix mAX_L = mA.Multiply(mX).Subtract(mL);

			GeneralMatrix mI = mN.Inverse();

			// variacia
			VerticalNetAdjNode node;

			if(mW != null)
				m_dSo = (mAX_L.Transpose().Multiply(mW).Multiply(mAX_L)).GetElement(0,0);
			else
				m_dSo = (mAX_L.Transpose().Multiply(mAX_L)).GetElement(0,0);

			if (DegreeOfFreedom > 0)
				m_dSo = (double)Math.Sqrt(m_dSo/DegreeOfFreedom);
			else
				m_dSo = 0;

			for (int i=0; i<m_lstNodes.Count; i++)
			{
				node = (VerticalNetAdjNode)m_lstNodes[i];

				if (!node.m_bControlElevation)
				{
					node.m_dElevationStdDev = m_dSo * (double)Math.Sqrt(mI.GetElement(i,i));
				}
			}
		}

		/// <summary>
		/// Linear search returning the list position and node of the first match, or -1 and null;
		/// with duplicate IDs only the first node is used.
		/// </summary>
		private int FindNode(int iID, out VerticalNetAdjNode node)
		{
			VerticalNetAdjNode candidate;
			int	iPos = -1;

			node = null;

			for (int i=0; i<m_lstNodes.Count; i++)
			{
				candidate = (VerticalNetAdjNode)m_lstNodes[i];

				if (candidate.m_IDpoint == iID)
				{
					node = candidate;
					iPos = i;
					break;
				}
			}
			
			return iPos;
		}

		/// <summary>
		/// After sorting, the unknown nodes come first. This is not a stable order. The node
		/// objects returned by AddNode keep their references and their contents.
		/// </summary>
		private void SortNodes()
		{
			VerticalNetAdjNode node1, node2;

			for (int i=0; i<m_lstNodes.Count - 1; i++)
			{
				node1 = (VerticalNetAdjNode)m_lstNodes[i];

				for (int j=i+1; j<m_lstNodes.Count; j++)
				{
					node2 = (VerticalNetAdjNode)m_lstNodes[j];

					// se posicao fixa
					if (node1.m_bControlElevation && !node2.m_bControlElevation)
					{
						m_lstNodes[i] = node2;
						m_lstNodes[j] = node1;
						node1 = node2;
					}
				}
			}
		}
	}
}
