/*
 * Fits a seven-parameter 3D similarity transformation (scale, the rotation angles omega, phi and
 * kappa, and three shifts) between paired origin and destination coordinates by iterative least
 * squares, then maps points with the result. Control points are collected first. Execute takes
 * start values from a usable pair among the first three points. It then repeatedly linearises with
 * the Jacobian J and the misclosure vector K, solves the normal equations and adds the increments,
 * stopping when every increment is below the threshold or the pass limit is reached. The nine
 * rotation coefficients are shared state, so any change of the angles must be followed by
 * CalcMCoeff before the model is evaluated again.
 */
using System;
using System.Collections.Generic;
using MIRITIA.Matrix;

namespace MIRITIA.Topo
{
	public class ConformalAdj3D
	{
		public const int NETADJ_SUCCESS               = 0;
		public const int NETADJ_NOCONVERGENCE         = 1;
		public const int NETADJ_ERROR_ON_MATRIX_K     = 2;
		public const int NETADJ_ERROR_ON_MATRIX_J     = 3;
		public const int NETADJ_ERROR_ON_MATRIX_W     = 4;
		public const int NETADJ_ERROR_EXCEPTION       = 5;
		/// <summary>
		/// Returned by Execute when fewer than three control points are stored; three points give
		/// nine equations for the seven unknowns.
		/// </summary>
		public const int NETADJ_NOSOLUTION            = 6;

		/// <summary>
		/// Upper bound on passes in Execute; using them all up leaves the result at
		/// NETADJ_NOCONVERGENCE.
		/// </summary>
		const int  MAX_ITERATIONS = 50;
		/// <summary>
		/// Every increment of a pass must be below this in absolute value to count as converged;
		/// the same bound is applied to the scale, the angles in radians and the shifts in
		/// coordinate units.
		/// </summary>
		const double dMinimumCorrection = 0.00001;

		// list of points
		List<ControlPoint3D> lstControlPoints;

		// attributes
		double dM11, dM12, dM13, dM21, dM22, dM23, dM31, dM32, dM33; // M coeff.
		/// <summary>
		/// Current estimate, updated in place by each pass of Execute; the rotation coefficients
		/// above are derived from the three angles and must be refreshed through CalcMCoeff
		/// whenever they change.
		/// </summary>
		double m_dTx, m_dTy, m_dTz, m_dOmega, m_dPhi, m_dKappa, m_dScale;
		/// <summary>
		/// Set only on convergence or by SetParameters; cleared whenever a control point is added,
		/// by ResetData and at the start of Execute.
		/// </summary>
		bool m_bSolved;
		/// <summary>
		/// When true, the scale is held at 1: the approximation forces it and the scale column of J
		/// is zeroed.
		/// </summary>
		bool m_bRigidBody;


        public ConformalAdj3D()
		{
			lstControlPoints = new List<ControlPoint3D>();
		
			m_bRigidBody = false;

			ResetData();
		}

		/// <summary>
		/// Clears the control points but keeps the last parameters, so CalcPoint still applies
		/// them.
		/// </summary>
		public void ResetData()
		{
			lstControlPoints.Clear();
			m_bSolved = false;
		}

		/// <summary>
		/// dW acts as a standard deviation: FillMatrixWeight turns it into the weight 1/dW².
		/// </summary>
		public void AddControlPoint(int iID, double dXOr, double dYOr, double dZOr, 
									double dXDest, double dYDest, double dZDest, double dW)
		{
			ControlPoint3D controlPoint = new ControlPoint3D(iID, dXOr, dYOr, dZOr, dXDest, dYDest, dZDest, dW);
			lstControlPoints.Add(controlPoint);
			
			m_bSolved = false;
		}

		/// <summary>
		/// Stores a weight of 0, so a weighted Execute falls back to an unweighted fit for every
		/// point.
		/// </summary>
		public void AddControlPoint(int iID, double dXOr, double dYOr, double dZOr, 
									double dXDest, double dYDest, double dZDest)
		{
			ControlPoint3D controlPoint = new ControlPoint3D(iID, dXOr, dYOr, dZOr, dXDest, dYDest, dZDest, 0);
			lstControlPoints.Add(controlPoint);
			
			m_bSolved = false;
		}

		/// <summary>
		/// Returns a NETADJ code and the number of passes that changed the parameters; the
		/// converging pass is not counted. Example: corrections applied in passes 1 to 4 and pass 5
		/// below threshold gives iIterations 4, while running out of passes gives 50.
		/// </summary>
		public int Execute(bool bWeighted, out int iIterations)
		{
			int iError = NETADJ_NOCONVERGENCE;
			iIterations = 0;

			// All seven parameters start from zero, so a NOSOLUTION return leaves a scale of 0.
			m_dTx = 0;
			m_dTy = 0;
			m_dTz = 0;
			m_dOmega = 0;
			m_dPhi = 0;
			m_dKappa = 0;
			m_dScale = 0;

			m_bSolved = false;

			//////// Corrected coordinates calculation ///////////
			if(lstControlPoints.Count >= 3)
			{
				// Calculate approximation values of Scale and Angles; where it fails, the
				// iteration starts from scale 1, no rotation and no shift.
				m_dScale = 1;
				// Zero angles give the identity coefficients, which the start model relies on when
				// CalcAproximation finds no usable pair.
				CalcMCoeff(m_dOmega, m_dPhi, m_dKappa);
				CalcAproximation();
				
				// Seven columns in the order scale, omega, phi, kappa, Tx, Ty, Tz, and three rows
				// per point for its X, Y and Z equations; K, the weight matrix and the increment
				// vector follow the same layout.
				GeneralMatrix mJ = new GeneralMatrix(lstControlPoints.Count * 3, 7);
				GeneralMatrix mK = new GeneralMatrix(lstControlPoints.Count * 3, 1);				
				GeneralMatrix mT, mTJ, mInv;
				GeneralMatrix mWeight = null;

				if(bWeighted == true)
				{
					mWeight = new GeneralMatrix(lstControlPoints.Count * 3, lstControlPoints.Count * 3, 0);
					// A single point with a weight of 0 or less switches the whole fit to
					// unweighted, although the matrix has been built.
					bWeighted = FillMatrixWeight(mWeight);
				}		

				for(int i = 0; i < MAX_ITERATIONS; i++)
				{
					iIterations++;

					if (BuildMatrixJ(mJ)) 
					{
						if (BuildMatrixK(mK)) 
						{
							GeneralMatrix mX;

							// Solves the linearised system in the least-squares sense: X =
							// (JᵀWJ)⁻¹JᵀW K, or without W when unweighted.
							mT = mJ.Transpose();
							
							if(bWeighted)							
								mTJ = mT.Multiply(mWeight).Multiply(mJ);						
							else
								mTJ = mT.Multiply(mJ);
							// In rigid mode the scale column of J is zero; a unit pivot keeps the
							// scale increment 0, so the scale is held at 1 while the rest is fitted.
							if(m_bRigidBody)
								mTJ.SetElement(0, 0, 1);

							mInv = mTJ.Inverse().Multiply(mT);
							if(bWeighted)
								mInv = mInv.Multiply(mWeight);
							mX = mInv.Multiply(mK);

							// An increment vector below the threshold is not applied, so the
							// stored parameters are those from the previous pass.
							if (!CorrectionNull(mX)) 
							{
								ApplyCorrection(mX);
							}
							else 
							{
								iIterations--;
								iError = NETADJ_SUCCESS;
								m_bSolved = true;
								break;
							}
						}
						else 
						{
							 iError = NETADJ_ERROR_ON_MATRIX_K;
							 break;
						}
					}
					else 
					{
						iError = NETADJ_ERROR_ON_MATRIX_J;
						break;
					}
				}
			}
			else
			{
				// Not enough control points.
				iError = NETADJ_NOSOLUTION;
			}

			return iError;
		}

		public bool RigidBody
		{
			get { return m_bRigidBody; }
			set { m_bRigidBody = value; } 
		}

		public bool Solved
		{
			get { return m_bSolved; }
		}
		
		public double Scale
		{
			get
			{
				return m_dScale;
			}
		}

		/// <summary>
		/// Maps a point in place from the origin to the destination system as scale times the
		/// transposed rotation times the point, plus the shifts. Example: scale 2, zero angles and
		/// shift (10, 0, 0) turn (1, 2, 3) into (12, 4, 6). The coefficients are recomputed first,
		/// so parameters from SetParameters or Execute are both honoured.
		/// </summary>
		public void CalcPoint(ref double dX, ref double dY, ref double dZ)
		{	
			CalcMCoeff(m_dOmega, m_dPhi, m_dKappa);
			
			double dXd = m_dScale*(dX * dM11 + dY * dM21 + dZ * dM31) + m_dTx;
			double dYd = m_dScale*(dX * dM12 + dY * dM22 + dZ * dM32) + m_dTy;
			double dZd = m_dScale*(dX * dM13 + dY * dM23 + dZ * dM33) + m_dTz;
			
			dX = dXd;
			dY = dYd;
			dZ = dZd;
		}

		/// <summary>
		/// Builds the diagonal 3n by 3n matrix, giving all three equations of a point the weight
		/// 1/dWeight²; for example dWeight 0.02 gives 2500. A point with dWeight of 0 or less gets
		/// weight 1 and makes the method return false.
		/// </summary>
		private bool FillMatrixWeight(GeneralMatrix mW)
		{
			bool bOK = true;
			ControlPoint3D point;
			int j = 0;

			// i steps over the row triples while j indexes the matching point.
			for(int i = 0; i < lstControlPoints.Count*3; i+=3)
			{
				point = (ControlPoint3D)lstControlPoints[j];
				
				if(point.dWeight > 0)
				{
					mW.SetElement(i,   i,    1/(point.dWeight * point.dWeight));
					mW.SetElement(i+1, i+1,  1/(point.dWeight * point.dWeight));
					mW.SetElement(i+2, i+2,  1/(point.dWeight * point.dWeight));
				}
				else
				{
					mW.SetElement(i,   i,  1.0);
					mW.SetElement(i+1, i+1,1.0);
					mW.SetElement(i+2, i+2,1.0);

					bOK = false;
				}
				
				j++;
			}
			
			return bOK;
		}

		/// <summary>
		/// Partial derivatives of the three observation equations. Column 1 is zero in the X row
		/// because the X component does not depend on omega; column 0 (scale) is zero in rigid mode.
		/// </summary>
		private bool BuildMatrixJ(GeneralMatrix mJ)
		{
			int iPos;
			ControlPoint3D point;

			for (int i = 0; i < lstControlPoints.Count; i++) 
			{
				point = (ControlPoint3D)lstControlPoints[i];
				iPos = i * 3;

				// First equation
				mJ.SetElement(iPos, 0, m_bRigidBody ? 0 : dM11 * point.dXOr + dM21 * point.dYOr + dM31 * point.dZOr);
				mJ.SetElement(iPos, 1, 0);
				// Column 2 is the derivative by phi and column 3 by kappa; both scale with the
				// current scale estimate, so they change every pass.
				mJ.SetElement(iPos, 2, m_dScale * (-Math.Sin(m_dPhi) * Math.Cos(m_dKappa) * point.dXOr + Math.Sin(m_dPhi) * Math.Sin(m_dKappa) * point.dYOr + Math.Cos(m_dPhi) * point.dZOr));
				mJ.SetElement(iPos, 3, m_dScale * (dM21 * point.dXOr - dM11 * point.dYOr));
				// The X equation depends on Tx alone, so each point contributes an identity block
				// in the shift columns.
				mJ.SetElement(iPos, 4, 1);
				mJ.SetElement(iPos, 5, 0);
				mJ.SetElement(iPos, 6, 0);

				// Second equation
				iPos = i * 3 + 1;
				mJ.SetElement(iPos, 0, m_bRigidBody ? 0 : dM12 * point.dXOr + dM22 * point.dYOr + dM32 * point.dZOr);
				mJ.SetElement(iPos, 1, -m_dScale * (dM13 * point.dXOr + dM23 * point.dYOr + dM33 * point.dZOr));
				mJ.SetElement(iPos, 2, m_dScale * (Math.Sin(m_dOmega) * Math.Cos(m_dPhi) * Math.Cos(m_dKappa) * point.dXOr - Math.Sin(m_dOmega) * Math.Cos(m_dPhi) * Math.Sin(m_dKappa) * point.dYOr + Math.Sin(m_dOmega) * Math.Sin(m_dPhi) * point.dZOr));
				mJ.SetElement(iPos, 3, m_dScale * (dM22 * point.dXOr - dM12 * point.dYOr));
				mJ.SetElement(iPos, 4, 0);
				mJ.SetElement(iPos, 5, 1);
				mJ.SetElement(iPos, 6, 0);

				// Third equation
				iPos = i * 3 + 2;
				mJ.SetElement(iPos, 0, m_bRigidBody ? 0 : (dM13 * point.dXOr + dM23 * point.dYOr + dM33 * point.dZOr));
				mJ.SetElement(iPos, 1, (m_dScale * (dM12 * point.dXOr + dM22 * point.dYOr + dM32 * point.dZOr)));
				mJ.SetElement(iPos, 2, (m_dScale * (-Math.Cos(m_dOmega) * Math.Cos(m_dPhi) * Math.Cos(m_dKappa) * point.dXOr + Math.Cos(m_dOmega) * Math.Cos(m_dPhi) * Math.Sin(m_dKappa) * point.dYOr - Math.Cos(m_dOmega) * Math.Sin(m_dPhi) * point.dZOr)));
				mJ.SetElement(iPos, 3, m_dScale * (dM23 * point.dXOr - dM13 * point.dYOr));
				mJ.SetElement(iPos, 4, 0);
				mJ.SetElement(iPos, 5, 0);
				mJ.SetElement(iPos, 6, 1);
			}
			return true;
		}

		/// <summary>
		/// Each row is destination minus the current model prediction, so K holds the misclosures
		/// the increment vector reduces; rows follow the same triple layout as J.
		/// </summary>
		private bool BuildMatrixK(GeneralMatrix mK)
		{
			int iPos;
			ControlPoint3D point;

			for (int i = 0; i < lstControlPoints.Count; i++) 
			{								
				point = (ControlPoint3D)lstControlPoints[i];

				// First equation
				iPos = i * 3;
				mK.SetElement(iPos, 0, point.dXDest - (m_dScale * (dM11 * point.dXOr + dM21 * point.dYOr + dM31 * point.dZOr) + m_dTx));

				// Second equation
				iPos = i * 3 + 1;
				mK.SetElement(iPos, 0, point.dYDest - (m_dScale * (dM12 * point.dXOr + dM22 * point.dYOr + dM32 * point.dZOr) + m_dTy));

				// Third equation
				iPos = i * 3 + 2;
				mK.SetElement(iPos, 0, point.dZDest - (m_dScale * (dM13 * point.dXOr + dM23 * point.dYOr + dM33 * point.dZOr) + m_dTz));
			}

			return true;
		}

		/// <summary>
		/// Adds the increments in the column order of J and refreshes the coefficients that the
		/// next BuildMatrixJ and BuildMatrixK read.
		/// </summary>
		private void ApplyCorrection(GeneralMatrix mX)
		{	
			m_dScale += mX.GetElement(0, 0);
			m_dOmega += mX.GetElement(1, 0);
			m_dPhi	 += mX.GetElement(2, 0);
			m_dKappa += mX.GetElement(3, 0);
			m_dTx    += mX.GetElement(4, 0);
			m_dTy    += mX.GetElement(5, 0);
			m_dTz    += mX.GetElement(6, 0);
			
			CalcMCoeff(m_dOmega, m_dPhi, m_dKappa);
		}

		/// <summary>
		/// True only when every element is below dMinimumCorrection in absolute value; the first
		/// larger element ends the scan.
		/// </summary>
		private bool CorrectionNull(GeneralMatrix mX)
		{
			bool bNull = true;

			for (int i = 0; i < mX.RowDimension; i++) 
			{
				if (Math.Abs(mX.GetElement(i, 0)) >= dMinimumCorrection)
				{
					bNull = false;
					break;
				}
			}
			return bNull;
		}	
		
		/// <summary>
		/// Sets start values with omega and phi at zero: kappa from the change in planimetric
		/// bearing of one point pair, scale from the ratio of its 3D distances, and shifts so the
		/// pair's first point maps exactly onto its destination. Returns false when no pair is
		/// usable.
		/// </summary>
		private bool CalcAproximation()
		{
			bool bOK = false;
			// At least 3 points for the calculation
			if (lstControlPoints.Count >= 3)
			{	
				m_dOmega = 0.0;
				m_dPhi = 0.0;

				ControlPoint3D topoPoint1 = (ControlPoint3D)lstControlPoints[0];
				ControlPoint3D topoPoint2 = (ControlPoint3D)lstControlPoints[1];
				ControlPoint3D topoPoint3 = (ControlPoint3D)lstControlPoints[2];
				
				// A pair with almost equal Y in either system is replaced by another pair from the
				// first three points. If all fail, the method returns false and the iteration
				// starts from the scale 1 and zero angles and shifts Execute set.
				if(Math.Abs(topoPoint1.dYOr - topoPoint2.dYOr) <= 1E-4 ||
				   Math.Abs(topoPoint1.dYDest - topoPoint2.dYDest) <= 1E-4)
					topoPoint2 = (ControlPoint3D)lstControlPoints[2];

				// With points numbered from 1, the pairs tried are (1, 2), then (1, 3), and here
				// (2, 3).
				if(Math.Abs(topoPoint1.dYOr - topoPoint2.dYOr) <= 1E-4 ||
				Math.Abs(topoPoint1.dYDest - topoPoint2.dYDest) <= 1E-4)
					topoPoint1 = (ControlPoint3D)lstControlPoints[1];

				if(Math.Abs(topoPoint1.dYOr - topoPoint2.dYOr) <= 1E-4 ||
				Math.Abs(topoPoint1.dYDest - topoPoint2.dYDest) <= 1E-4)
				{
					bOK = false;
				}
				else
				{
					// Bearing change between the systems. Example: the origin pair runs along +X
					// (atan2 gives 0) and the destination pair along +Y (π/2), so kappa is π/2,
					// which with these coefficients maps (1, 0) to (0, 1). Each atan2 lies in (-π,
					// π], so one step of 2π brings the difference back into range.
					m_dKappa = Math.Atan2(topoPoint2.dYDest - topoPoint1.dYDest, topoPoint2.dXDest - topoPoint1.dXDest) -
								Math.Atan2(topoPoint2.dYOr - topoPoint1.dYOr, topoPoint2.dXOr - topoPoint1.dXOr);

					// Correction of angle to be stored on [-PI, PI]
					if(m_dKappa > Math.PI)
						m_dKappa = m_dKappa - 2 * Math.PI;
					else if(m_dKappa < -Math.PI)
						m_dKappa = m_dKappa + 2 * Math.PI;

					double dDistDest = Math.Sqrt(	Math.Pow(topoPoint2.dXDest - topoPoint1.dXDest, 2) + 
													Math.Pow(topoPoint2.dYDest - topoPoint1.dYDest, 2) + 
													Math.Pow(topoPoint2.dZDest - topoPoint1.dZDest, 2)
												);
					double dDistOr   = Math.Sqrt(	Math.Pow(topoPoint2.dXOr - topoPoint1.dXOr, 2) + 
													Math.Pow(topoPoint2.dYOr - topoPoint1.dYOr, 2) +
													Math.Pow(topoPoint2.dZOr - topoPoint1.dZOr, 2)
												);
                    
					if(Math.Abs(dDistOr) <= 1E-4)
						bOK = false;
					else
					{
						// Example: destination distance 20 over origin distance 10 gives scale 2;
						// rigid mode then replaces it with 1.
						m_dScale = dDistDest / dDistOr;
						if(m_bRigidBody)
						{
							m_dScale = 1.0;
						}

						CalcMCoeff(m_dOmega, m_dPhi, m_dKappa);
						// Each shift is the first point's destination minus its scaled, rotated
						// origin, so that point has zero misclosure in the start model.
						m_dTx = topoPoint1.dXDest - m_dScale*(dM11 * topoPoint1.dXOr + dM21 * topoPoint1.dYOr + dM31 * topoPoint1.dZOr);
						m_dTy = topoPoint1.dYDest - m_dScale*(dM12 * topoPoint1.dXOr + dM22 * topoPoint1.dYOr + dM32 * topoPoint1.dZOr);
						m_dTz = topoPoint1.dZDest - m_dScale*(dM13 * topoPoint1.dXOr + dM23 * topoPoint1.dYOr + dM33 * topoPoint1.dZOr);

						bOK = true;
					}
				}
			}
			
			return bOK;
		}

		/// <summary>
		/// Fills the rotation coefficients from omega, phi and kappa in radians; all zero angles
		/// give the identity. Users apply them transposed: origin X multiplies M11, M12 and M13 for
		/// the destination X, Y and Z.
		/// </summary>
		private void CalcMCoeff(double dOmega, double dPhi, double dKappa)
		{			
			dM11 = Math.Cos(dPhi) * Math.Cos(dKappa);
			dM12 = Math.Sin(dOmega) * Math.Sin(dPhi) * Math.Cos(dKappa) + Math.Cos(dOmega) * Math.Sin(dKappa);
			dM13 = -Math.Cos(dOmega) * Math.Sin(dPhi) * Math.Cos(dKappa) + Math.Sin(dOmega) * Math.Sin(dKappa);
			dM21 = -Math.Cos(dPhi) * Math.Sin(dKappa);
			dM22 = -Math.Sin(dOmega) * Math.Sin(dPhi) * Math.Sin(dKappa) + Math.Cos(dOmega) * Math.Cos(dKappa);
			dM23 = Math.Cos(dOmega) * Math.Sin(dPhi) * Math.Sin(dKappa) + Math.Sin(dOmega) * Math.Cos(dKappa);
			dM31 = Math.Sin(dPhi);
			dM32 = -Math.Sin(dOmega) * Math.Cos(dPhi);
			dM33 = Math.Cos(dOmega) * Math.Cos(dPhi);
		}

		/// <summary>
		/// Rotations come out as omega, phi and kappa in radians, labelled by the axes X, Y and Z.
		/// </summary>
		public void GetParameters(out double dDeltaX,  out double dDeltaY,  out double dDeltaZ,
									out double dRotX,    out double dRotY,    out double dRotZ,
									out double dScale)
		{
			dDeltaX = m_dTx;
			dDeltaY = m_dTy;
			dDeltaZ = m_dTz;
			
			dRotX = m_dOmega;
			dRotY = m_dPhi;
			dRotZ = m_dKappa;

			dScale = m_dScale;
		}

		// Returns array: Tx, Ty, Tz, Omega, Phi, Kappa, Scale
		public double[] GetTransformationParameters()
		{
			double[] arrRet = new double[7];

			arrRet[0] = m_dTx;
			arrRet[1] = m_dTy;
			arrRet[2] = m_dTz;

			arrRet[3] = m_dOmega;
			arrRet[4] = m_dPhi;
			arrRet[5] = m_dKappa;

			arrRet[6] = m_dScale;

			return arrRet;
		}

		// Returns array with 4x4 transformation matrix (row-major order)
		public double[] GetTransformationMatrix()
		{
			// Row-major 4x4 that maps like CalcPoint: the upper 3x3 is the scaled transposed
			// rotation and the last column holds the shifts. It reads the cached coefficients
			// rather than recomputing them.
			double[] arrMatrix = new double[16];
			double dScaleTemp = 1;
			
			// In rigid mode the scale is taken as 1 whatever value is stored.
			if(!m_bRigidBody)
				dScaleTemp = m_dScale;

			arrMatrix[0] = dM11 * dScaleTemp;
			arrMatrix[1] = dM21 * dScaleTemp;
			arrMatrix[2] = dM31 * dScaleTemp;
			arrMatrix[3] = m_dTx;
			
			arrMatrix[4] = dM12 * dScaleTemp;
			arrMatrix[5] = dM22 * dScaleTemp;
			arrMatrix[6] = dM32 * dScaleTemp;
			arrMatrix[7] = m_dTy;
			
			arrMatrix[8] = dM13 * dScaleTemp;
			arrMatrix[9] = dM23 * dScaleTemp;
			arrMatrix[10] = dM33 * dScaleTemp;
			arrMatrix[11] = m_dTz;
			
			arrMatrix[12] = 0;
			arrMatrix[13] = 0;
			arrMatrix[14] = 0;
			arrMatrix[15] = 1;

			return arrMatrix;
		}

		/// <summary>
		/// Loads parameters without fitting and marks the object solved; the control point list is
		/// left unchanged.
		/// </summary>
		public void SetParameters(double dDeltaX,  double dDeltaY,  double dDeltaZ,
									double dRotX,    double dRotY,    double dRotZ,
									double dScale)
		{
			m_dTx = dDeltaX;
			m_dTy = dDeltaY;
			m_dTz = dDeltaZ;
			
			m_dOmega = dRotX;
			m_dPhi = dRotY;
			m_dKappa = dRotZ;

			m_dScale = dScale;

			// Refreshes the coefficients so GetTransformationMatrix reflects the new angles.
			CalcMCoeff(m_dOmega, m_dPhi, m_dKappa);

			m_bSolved = true;
		}
    }
}
