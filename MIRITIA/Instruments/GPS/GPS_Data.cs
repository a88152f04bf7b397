/*
 * Holds the latest receiver state for one GPS instrument and turns a stream of position fixes into
 * averaged stationary measurements. Callers push quality, DOP, covariance and satellite data
 * through the setters, then call SetPosition. SetPosition applies the base and PPP shifts,
 * re-evaluates the configured quality gate and estimates heading from successive fixes. While a
 * measurement is running, it also hands the fix to MeasureEpoch. StartMeasure clears the
 * accumulators, each accepted epoch raises OnMeasuredEpoch, and reaching the requested epoch count
 * or calling ForceMeasureCompleted freezes covariance and tilt and raises OnMeasureCompleted. The
 * mean position is then read with MeasurePosition and the quality summary with MeasureQuality, and
 * OnCalculateNEZ, when attached, projects geodetic positions to local grid coordinates.
 */
using System;
using MIRITIA.Geometry;
using MIRITIA.Core;
using MIRITIA.Topo.GPS;
using MIRITIA.Instruments.GPS;
using Zenith_Manager_Android.GPS;
using RTKDeviceType = Zenith_manager_Android.Profile.RTKDevice;

namespace MIRITIA.Instruments.GPS
{
    public class GPS_Data 
	{
        #region Private declarations

        /// <summary>
        /// Parameterless pass/fail test used both for the overall quality gate and for the DOP
        /// sub-test, so either can be switched by assigning a different method.
        /// </summary>
        private delegate bool EventOnQualityCheck();

        /// <summary>
        /// Stored fixes include this height; it is subtracted only when positions are read back out
        /// by GetPosition and MeasurePosition.
        /// </summary>
        private double                      m_AntHeight;
        private DateTime                    m_UTCTime;

        /// <summary>
        /// Last fix plus the heading and motion state derived from successive fixes.
        /// </summary>
        private CurrentGPSPosition          m_CurrentGPSPosition;
        /// <summary>
        /// Live quality figures; SetPosition checks the values present when it is called, so they
        /// are read against the fix that follows them.
        /// </summary>
        private CurrentGPSQuality           m_CurrentGPSQuality;
        /// <summary>
        /// Accumulators for the measurement in progress: coordinate sums, per-epoch lists and
        /// summary quality figures.
        /// </summary>
        private CurrentGPSMeasure           m_CurrentGPSMeasure;
        /// <summary>
        /// Configured thresholds plus the result of the last check; while m_bDefined is false every
        /// fix passes.
        /// </summary>
        private GPSControlQuality           m_ControlQuality;

        private string                      m_sBaseName;
        private GPSPosition                 m_BasePosition;

        private int                         m_iBatteryALevel;
        private int                         m_iBatteryBLevel;
        private int                         m_iGSMLevel;

        /// <summary>
        /// Offset added to every incoming fix in SetPosition before anything else uses it.
        /// </summary>
        private GPSPosition                 m_BaseShiftingFromRoverPosition;

        /// <summary>
        /// Extra offset added only to fixes whose current quality is fqEndConvergencePPP.
        /// </summary>
        private GPSPosition                 m_PPPShifting;

        private Satellites                  m_Satellites;

        /// <summary>
        /// Selects whether OnDOPCheck points to CheckGDOP or CheckPDOP; setting it through UseGDOP
        /// keeps the two in step.
        /// </summary>
        private bool                        m_bUseGDOP;
        private EventOnQualityCheck         OnDOPCheck;
        /// <summary>
        /// Wall-clock time of the last fix that moved at least 0.5 m; after 3 s without such a move
        /// the receiver is treated as stopped.
        /// </summary>
        private DateTime                    m_DTPosition;
        public bool                         UseRTK = false;
        /// <summary>
        /// When true and OnCalculateNEZ is attached, the computed heading is replaced by the grid
        /// azimuth between the two projected points.
        /// </summary>
        private bool                        m_bDirectionFromCoords;

        /// <summary>
        /// Its RTK device setting decides whether the correction-age condition applies at all.
        /// </summary>
        private InstrumentProfileGPS        m_gpsProfile;

        #endregion

        #region Events

        public event OnGPSNewEpochEventHandler OnMeasuredEpoch;
		public event OnGPSMeasureCompletedEventHandler OnMeasureCompleted;
        private event EventOnQualityCheck OnQualityCheck;
        public event OnChangeAntennaHeight OnChangeAntennaHeight;
        /// <summary>
        /// Converter from geodetic to grid coordinates returning false when it cannot project;
        /// every XYZ accessor here falls back to a zeroed point when it is not attached.
        /// </summary>
        public event OnCalculateNEZEventHandler	OnCalculateNEZ;
        #endregion

        #region Constructors

        /// <summary>
        /// Starts with no quality thresholds, so every fix passes until SetControlQuality is
        /// called. The DOP test starts on PDOP and the heading starts from the geodetic bearing.
        /// bubblePos becomes the source of the tilt and bubble readings.
        /// </summary>
        public GPS_Data(InstrumentProfileGPS profile, BubblePosition bubblePos)
        {
            m_gpsProfile = profile;

			m_AntHeight = 0;
			// Midnight of the current local day expressed in UTC, used until the receiver supplies
			// a time.
			m_UTCTime = DateTime.Today.ToUniversalTime ();

			m_CurrentGPSPosition.Reset ();
			m_CurrentGPSQuality = new CurrentGPSQuality(bubblePos);
			m_CurrentGPSMeasure.Reset ();
			m_Satellites = new Satellites ();

			m_ControlQuality.Reset ();

			m_sBaseName = "";
			m_BasePosition.Reset ();
			m_iBatteryALevel = 0;
			m_iBatteryBLevel = 0;
			m_iGSMLevel = 0;

			m_BaseShiftingFromRoverPosition = new GPSPosition ();
            m_PPPShifting = new GPSPosition ();

            // The overall gate is always the standard check; only the DOP sub-test is switched
            // later through UseGDOP.
            OnQualityCheck = new EventOnQualityCheck(CheckControlQualityStd);
            m_bUseGDOP = false;
            OnDOPCheck = new EventOnQualityCheck(CheckPDOP);
            m_DTPosition = DateTime.Now;

            m_bDirectionFromCoords = false;

            m_bCheckPPPConverged = false;

        }
		
		~GPS_Data()
		{			
		}

        /// <summary>
        /// Clears live receiver state, the measurement accumulators, base data and satellites. It
        /// keeps the control-quality thresholds, the epoch limit, the antenna height and both
        /// shifts.
        /// </summary>
        public void ResetAllData()
        {
            m_CurrentGPSPosition.Reset();
            m_CurrentGPSQuality.Reset();
            m_CurrentGPSMeasure.Reset();

            m_sBaseName = "";
            m_BasePosition.Reset();
            m_iBatteryALevel = 0;
            m_iBatteryBLevel = 0;
            m_iGSMLevel = 0;

            m_Satellites.ResetSatellitesAll();

           m_bCheckPPPConverged = false;
        }

        #endregion

        #region Quality

        /// <summary>
        /// MeasureEpoch stamps the start and end of a measurement with this value as it stands at
        /// each accepted epoch.
        /// </summary>
        public DateTime	UTCTime { get { return m_UTCTime; } set { m_UTCTime = value; } }

        // Quality

        public GPSFixQuality Quality { get { return m_CurrentGPSQuality.m_FixQuality; } set { m_CurrentGPSQuality.m_FixQuality = value; } }

		public short Confidence { get { return m_CurrentGPSQuality.m_iConfidence; } set { m_CurrentGPSQuality.m_iConfidence = value; } }
		public float XRMS { get { return m_CurrentGPSQuality.m_dXRMS; } set { m_CurrentGPSQuality.m_dXRMS = value; } }
		public float YRMS { get { return m_CurrentGPSQuality.m_dYRMS; } set { m_CurrentGPSQuality.m_dYRMS = value; } }
		public float HRMS { get { return m_CurrentGPSQuality.m_dHRMS; } set { m_CurrentGPSQuality.m_dHRMS = value; } }
		public float VRMS { get { return m_CurrentGPSQuality.m_dVRMS; } set { m_CurrentGPSQuality.m_dVRMS = value; } }

		public short AGECorrections { get { return m_CurrentGPSQuality.m_iAGE; } set { m_CurrentGPSQuality.m_iAGE = value; } }

		public void GetQualityValues(out GPSFixQuality quality, out float dHRMS, out float dVRMS, out short iAGE, out short iConf)
		{
			quality = m_CurrentGPSQuality.m_FixQuality;
			dHRMS = m_CurrentGPSQuality.m_dHRMS;
			dVRMS = m_CurrentGPSQuality.m_dVRMS;
			iAGE = m_CurrentGPSQuality.m_iAGE;
			iConf = m_CurrentGPSQuality.m_iConfidence;
		}

		public void GetQualityValues(out GPSFixQuality quality, out float dXRMS, out float dYRMS, out float dVRMS)
		{
			quality = m_CurrentGPSQuality.m_FixQuality;
			dXRMS = m_CurrentGPSQuality.m_dXRMS;
			dYRMS = m_CurrentGPSQuality.m_dYRMS;
			dVRMS = m_CurrentGPSQuality.m_dVRMS;
		}

		public float HDOP { get { return m_CurrentGPSQuality.m_dHDOP; } set { m_CurrentGPSQuality.m_dHDOP = value; } }
		public float VDOP { get { return m_CurrentGPSQuality.m_dVDOP; } set { m_CurrentGPSQuality.m_dVDOP = value; } }
        public float PDOP { get { return m_CurrentGPSQuality.m_dPDOP; } set { m_CurrentGPSQuality.m_dPDOP = value; } }
        public float GDOP { get { return m_CurrentGPSQuality.m_dGDOP; } set { m_CurrentGPSQuality.m_dGDOP = value; } }

        /// <summary>
        /// Switching rebinds OnDOPCheck immediately, so the next quality check compares the other
        /// DOP figure against the same limit.
        /// </summary>
        public bool UseGDOP
        {
            get { return m_bUseGDOP; }
            set {
                m_bUseGDOP = value;
                if (m_bUseGDOP) 
                    OnDOPCheck = new EventOnQualityCheck(CheckGDOP);
                else
                    OnDOPCheck = new EventOnQualityCheck(CheckPDOP);
            }
        }

        public void GetDOPValues(out float dHDOP, out float dVDOP,out float dPDOP, out float dGDOP)
		{
			dHDOP = m_CurrentGPSQuality.m_dHDOP;
			dVDOP = m_CurrentGPSQuality.m_dVDOP;
            dPDOP = m_CurrentGPSQuality.m_dPDOP;
            dGDOP = m_CurrentGPSQuality.m_dGDOP;
        }

		/// <summary>
		/// Loads the shared string table before indexing it. Each listed fix quality maps to its
		/// own entry, and any other value, including fqUnknown, falls back to entry 121.
		/// </summary>
		public static string GetFixQualityText(GPSFixQuality quality)
		{
			GPSReceiver.SetStrings();

			if(quality == GPSFixQuality.fqRTKFixed)
				return GPSReceiver.strList[116];
			else if(quality == GPSFixQuality.fqRTKFloat)
				return GPSReceiver.strList[117];
			else if(quality == GPSFixQuality.fqDGPS)
				return GPSReceiver.strList[118];
			else if(quality == GPSFixQuality.fqAutonomous)
				return GPSReceiver.strList[119];
			else if(quality == GPSFixQuality.fqQuickFix)
				return GPSReceiver.strList[120];
			else if(quality == GPSFixQuality.fqStartConvergencePPP)
				return GPSReceiver.strList[122];
			else if(quality == GPSFixQuality.fqEndConvergencePPP)
				return GPSReceiver.strList[123];

			return GPSReceiver.strList[121];
		}

		/// <summary>
		/// Maps confidence codes 1 to 11 onto percentage labels, so 7 gives "99.0%"; codes outside
		/// that range match no case and return the initial value.
		/// </summary>
		public static string GetConfidenceText(Int16 iConf)
		{
			string	confidence = "";

			switch(iConf)
			{
				case 1: confidence = "0.0%"; break;
				case 2: confidence = "50.0%"; break;
				case 3: confidence = "60.0%"; break;
				case 4: confidence = "70.0%"; break;
				case 5: confidence = "80.0%"; break;
				case 6: confidence = "90.0%"; break;
				case 7: confidence = "99.0%"; break;
				case 8: confidence = "99.9%"; break;
				case 9: confidence = "99.99%"; break;
				case 10: confidence = "99.999%"; break;
				case 11: confidence = "99.9999%"; break;
			}

			return confidence;
		}

        /// <summary>
        /// Only updates the live terms. A measurement copies them when it completes, so the result
        /// holds the covariance that was current at the last epoch.
        /// </summary>
        public void SetCovarianceFactors(double dCovXX, double dCovXY, double dCovXZ, double dCovYY, double dCovYZ, double dCovZZ)
        {
			m_CurrentGPSQuality.m_dCovXX = dCovXX;
			m_CurrentGPSQuality.m_dCovXY = dCovXY;
			m_CurrentGPSQuality.m_dCovXZ = dCovXZ;
            m_CurrentGPSQuality.m_dCovYY = dCovYY;
			m_CurrentGPSQuality.m_dCovYZ = dCovYZ;
            m_CurrentGPSQuality.m_dCovZZ = dCovZZ;
		}

		public int BatteryALevel { get { return m_iBatteryALevel; } set { m_iBatteryALevel = value; } }
		public int BatteryBLevel { get { return m_iBatteryBLevel; } set { m_iBatteryBLevel = value; } }
		public int GSMLevel { get { return m_iGSMLevel; } set { m_iGSMLevel = value; } }

        public BubblePosition BubblePosition { get { return m_CurrentGPSQuality.m_BubblePos; } }

		public GPSPosition BasePosition { get { return m_BasePosition; } set { m_BasePosition = value; } }
		public string BaseName { get { return m_sBaseName; } set { m_sBaseName = value; } }

		public Satellites Satellites { get { return m_Satellites; } }

        /// <summary>
        /// Write-only switch read in SetPosition when a heading is derived from coordinates.
        /// </summary>
        public bool DirectionFromCoords { set { m_bDirectionFromCoords = value; } }

        public GPSPosition BaseShiftingFromRoverPosition { get { return m_BaseShiftingFromRoverPosition; } set { m_BaseShiftingFromRoverPosition = value; } }

        internal void SetPPPShifting(GPSPosition pShift)
        {
            m_PPPShifting = pShift;
        }

		/// <summary>
		/// After this, GetPosition and the accessors built on it report no fix until the next
		/// SetPosition.
		/// </summary>
		public void InvalidatePosition() { m_CurrentGPSPosition.m_bValidPosition = false; }
		/// <summary>
		/// Steps run in a fixed order: shift the fix, update the quality gate, derive the heading,
		/// store the fix, then accumulate an epoch. MeasureEpoch depends on the gate result and
		/// bubble flag computed earlier in the same call.
		/// </summary>
		public void SetPosition(double dLat, double dLong, double dHeight, OnGPSCheckQualityChangedEventHandler qualityChanged)
		{
            // Applied before quality and heading work, so the stored position, the heading and the
            // measurement all use shifted coordinates.
            dLat += m_BaseShiftingFromRoverPosition.Latitude;
            dLong += m_BaseShiftingFromRoverPosition.Longitude;
            dHeight += m_BaseShiftingFromRoverPosition.Height;

            // The PPP offset depends on the quality already set for this fix, so quality has to be
            // updated before the position.
            if(m_CurrentGPSQuality.m_FixQuality == GPSFixQuality.fqEndConvergencePPP)
            {
                dLat += m_PPPShifting.Latitude;
                dLong += m_PPPShifting.Longitude;
                dHeight += m_PPPShifting.Height;
            }

			// qualityChanged fires only on a pass/fail transition. For example, the sequence pass,
			// pass, fail, fail calls it once, with false, on the third fix.
			if(m_ControlQuality.m_bDefined)
			{
				bool bControl = CheckControlQuality();
				if(bControl != m_ControlQuality.m_bCurrentQualityCheck)
				{
					m_ControlQuality.m_bCurrentQualityCheck = !m_ControlQuality.m_bCurrentQualityCheck;
					if(qualityChanged != null)
					{
						if(m_ControlQuality.m_bCurrentQualityCheck)
							qualityChanged(true);
						else
							qualityChanged(false);
					}
				}

			}
			else
			{
				// With no thresholds defined every fix passes and the bubble flag is cleared, so
				// MeasureEpoch accepts it.
				m_ControlQuality.m_bCurrentQualityCheck = true;
                m_ControlQuality.m_bOutBecauseOfBubble = false;
            }

            // Heading is derived here only after SetDirectionSpeed was last called without a
            // receiver heading.
            if(m_CurrentGPSPosition.m_bManualCalcDirection)
            {
                double dy = dLat - m_CurrentGPSPosition.m_gpsPosition4Dir.Latitude;
                double dx = dLong - m_CurrentGPSPosition.m_gpsPosition4Dir.Longitude;

                // Fixes closer than 1e-9 rad in both axes to the reference point are ignored,
                // which also avoids a bearing over zero length.
                if(System.Math.Abs(dy)>=1e-9 || System.Math.Abs(dx)>=1e-9)
                {
                    // Scales the longitude difference by the cosine of the mean latitude, a
                    // flat-surface approximation for short steps; the math calls treat the angles
                    // as radians.
                    dx *= System.Math.Cos((dLat + m_CurrentGPSPosition.m_gpsPosition4Dir.Latitude) / 2);

                    // Calcolo la distanza in metri
                    if(System.Math.Abs(System.Math.Sqrt(dx*dx+dy*dy) * 6378137) >= 0.5)
                    {
                        // A northward step of 1e-7 rad gives 1e-7 × 6378137 ≈ 0.64 m and counts as
                        // movement; 5e-8 rad gives about 0.32 m and does not. Motion is flagged
                        // only while the quality gate passes, but the heading is updated either
                        // way.
                        if (m_ControlQuality.m_bCurrentQualityCheck)
                            m_CurrentGPSPosition.IsMoving = true;
                        m_CurrentGPSPosition.m_bValidDirection = true;
                        double dLon = dLong - m_CurrentGPSPosition.m_gpsPosition4Dir.Longitude;
                        // Initial great-circle bearing from the reference point to the new fix, in
                        // radians between −π and π, measured from north towards east.
                        m_CurrentGPSPosition.m_dDirection = System.Math.Atan2(System.Math.Sin(dLon) * System.Math.Cos(dLat), System.Math.Cos(m_CurrentGPSPosition.m_gpsPosition4Dir.Latitude) * System.Math.Sin(dLat) - System.Math.Sin(m_CurrentGPSPosition.m_gpsPosition4Dir.Latitude) * System.Math.Cos(dLat) * System.Math.Cos(dLon));
                        // Offset between this heading and the controller's heading, used by
                        // Direction while stationary. It is taken from the geodetic bearing before
                        // the grid override below.
                        m_CurrentGPSPosition.m_dDirectionDiff = m_CurrentGPSPosition.m_dDirection - m_CurrentGPSPosition.m_dDirectionController;

                        // Both points are projected with height 0, and the azimuth of the vector
                        // between them, passed through AdjustAngle, replaces the bearing.
                        if (OnCalculateNEZ != null && m_bDirectionFromCoords)
                        {
                            XYZPoint pt1, pt2;
                            bool bCoords1 = OnCalculateNEZ(new GPSPosition(m_CurrentGPSPosition.m_gpsPosition4Dir.Latitude, m_CurrentGPSPosition.m_gpsPosition4Dir.Longitude,0), out pt1);
                            bool bCoords2 = OnCalculateNEZ(new GPSPosition(dLat, dLong,0), out pt2);

                            if (bCoords1 && bCoords2)
                            {
                                double dN, dE, dZ, dDist, dSlope;
                                Maths.Versore(pt1, pt2,out dN, out dE, out dZ, out dDist, out dSlope);
                                m_CurrentGPSPosition.m_dDirection = MIRITIA.Core.Utility.AdjustAngle(Maths.Versore2Azimut(dN, dE), AngleType.atRAD);
                            }

                        }


                        // Learn position
                        m_CurrentGPSPosition.m_gpsPosition4Dir.Latitude = dLat;
                        m_CurrentGPSPosition.m_gpsPosition4Dir.Longitude = dLong;
                        // The reference point moves only on a real displacement, so slow drift
                        // adds up until it exceeds 0.5 m and then produces a heading.
                        m_DTPosition = DateTime.Now;
                    }
                    else
                    {
                        // Motion is cleared only after 3 s or more without a 0.5 m move; during
                        // the first 3 s IsMoving keeps its previous value.
                        TimeSpan ts = DateTime.Now.Subtract(m_DTPosition);
                        if(ts.TotalSeconds >= 3)
                        {
                            m_CurrentGPSPosition.IsMoving = false;
                        }
                    }

                }
            }


			// The stored height still includes the antenna height; the readers subtract it.
			m_CurrentGPSPosition.m_bValidPosition = true;
			m_CurrentGPSPosition.m_gpsPosition.Latitude = dLat;
			m_CurrentGPSPosition.m_gpsPosition.Longitude = dLong;
			m_CurrentGPSPosition.m_gpsPosition.Height = dHeight;

			
			// Epochs are collected only between StartMeasure and StopMeasure.
			if(m_CurrentGPSMeasure.m_bMeasuring)
				MeasureEpoch(m_CurrentGPSPosition.m_gpsPosition);
		}

		/// <summary>
		/// This heading, plus the stored offset, is what Direction reports while the receiver is
		/// not moving.
		/// </summary>
		public void SetControllerDirection(double dir)
		{
			m_CurrentGPSPosition.m_dDirectionController = dir;
		}

		/// <summary>
		/// Removes the antenna height, so a stored height of 101.3 with antenna 1.8 gives 99.5.
		/// Without a valid fix it zeroes the output and returns false.
		/// </summary>
		public bool GetPosition(out GPSPosition pos)
		{
			if(m_CurrentGPSPosition.m_bValidPosition)
			{
				pos.Latitude = m_CurrentGPSPosition.m_gpsPosition.Latitude;
				pos.Longitude = m_CurrentGPSPosition.m_gpsPosition.Longitude;
				pos.Height = m_CurrentGPSPosition.m_gpsPosition.Height - m_AntHeight;
				return true;
			}
			else
			{
				pos.Latitude = 0;
				pos.Longitude = 0;
				pos.Height = 0;
				return false;
			}
		}
		/// <summary>
		/// Returns the converter's own result when both a converter and a valid fix exist;
		/// otherwise it returns false with a zeroed point whose Z is marked as having no value.
		/// </summary>
		public bool GetENZPosition(out XYZPoint pXYZpos)
		{
			if (OnCalculateNEZ != null)
			{
				GPSPosition pos;
				if (GetPosition(out pos))
				{
					return OnCalculateNEZ(pos, out pXYZpos);
				}
			}

			pXYZpos.X = 0;
			pXYZpos.Y = 0;
			pXYZpos.Z.IsValue = false;
			pXYZpos.Z.Value = 0;
			return false;
		}


		/// <summary>
		/// The return value reports the geodetic fix only. bCoords separately reports whether grid
		/// conversion succeeded, so true with bCoords false means a fix without coordinates.
		/// </summary>
		public bool GetPosition(out GPSPosition pGPSpos, out bool bCoords, out XYZPoint pXYZpos)
		{
			if(GetPosition(out pGPSpos))
			{
				if(OnCalculateNEZ != null)
				{
					bCoords = OnCalculateNEZ(pGPSpos, out pXYZpos);
				}
				else
				{
					pXYZpos.X = 0;
					pXYZpos.Y = 0;
					pXYZpos.Z.IsValue = false;
					pXYZpos.Z.Value = 0;
					bCoords = false;
				}

				return true;
			}
			else
			{
				pXYZpos.X = 0;
				pXYZpos.Y = 0;
				pXYZpos.Z.IsValue = false;
				pXYZpos.Z.Value = 0;
				bCoords = false;
				return false;
			}
		}

		/// <summary>
		/// Same contract as the XYZPoint overload, with the converter's result converted to
		/// Point3DExt; failure cases return a zero point built with false as its last argument.
		/// </summary>
		public bool GetPosition(out GPSPosition pGPSpos, out bool bCoords, out Point3DExt pXYZpos)
		{
			if(GetPosition(out pGPSpos))
			{
				if(OnCalculateNEZ != null)
				{
					XYZPoint XYZpos;
					bCoords = OnCalculateNEZ(pGPSpos, out XYZpos);
                    pXYZpos = MIRITIA.Geometry.Utility.XYZPoint2Point3DExt(XYZpos);
				}
				else
				{
					pXYZpos = new Point3DExt(0, 0, 0, false);
					bCoords = false;
				}

				return true;
			}
			else
			{
				pXYZpos = new Point3DExt(0, 0, 0, false);
				bCoords = false;
				return false;
			}
		}

        /// <summary>
        /// While moving, returns the latest derived or receiver heading. When stopped, returns the
        /// controller heading plus the offset saved at the last movement, so the value follows
        /// rotations of the controller.
        /// </summary>
        public double Direction
        {
            get {
                if (m_CurrentGPSPosition.IsMoving)
                    return m_CurrentGPSPosition.m_dDirection;
                else
                    return m_CurrentGPSPosition.m_dDirectionController + m_CurrentGPSPosition.m_dDirectionDiff;
            }
        }

        public bool IsMoving { get { return m_CurrentGPSPosition.IsMoving; } }

        /// <summary>
        /// Reports 0 unless the receiver supplied a valid speed through SetDirectionSpeed.
        /// </summary>
        public double Speed
        {
            get {
                if (m_CurrentGPSPosition.m_bValidSpeed)
                    return m_CurrentGPSPosition.m_dSpeed;
                else
                    return 0;
            }
        }


		/// <summary>
		/// A receiver heading switches off heading derivation in SetPosition and stores the heading
		/// together with speed and its validity.
		/// </summary>
		public void SetDirectionSpeed(bool bDirection, double dAngle, bool bSpeed, double dSpeed)
		{
            if (bDirection)
            {
                m_CurrentGPSPosition.m_bManualCalcDirection = false;

                m_CurrentGPSPosition.m_bValidDirection = bDirection;
                m_CurrentGPSPosition.m_dDirection = dAngle;

                m_CurrentGPSPosition.m_bValidSpeed = bSpeed;
                m_CurrentGPSPosition.m_dSpeed = dSpeed;
            }
            else
            {
                // Without a receiver heading, SetPosition derives it from successive fixes; the
                // previous speed and direction values are left as they were.
                m_CurrentGPSPosition.m_bManualCalcDirection = true;
            }
		}

		// fixed position
		// rms
		public void SetControlQuality(bool bRMS, float dHRMS, float dVRMS,
            bool bDOP, float dMaxDOP, 
            bool bSatellites, int iMinSatellites, 
			bool bCheckBubble, TCheckSensorsMode CheckEBubbleType, float dBubbleMaxErr, 
			bool bCheckFixedPosition, bool bCheckAGE, Int16 iAGEMax
		)
		{
			// Defining thresholds makes SetPosition start checking fixes. In tilted-pole mode the
			// bubble condition is disabled and the previous bubble limit is left unchanged.
			m_ControlQuality.m_bDefined = true;

            m_ControlQuality.m_bCheckFixedPosition = bCheckFixedPosition;

			m_ControlQuality.m_bCondCheckRMS = bRMS;
			m_ControlQuality.m_dCondHRMSMax = dHRMS;
			m_ControlQuality.m_dCondVRMSMax = dVRMS;

            m_ControlQuality.m_bCondCheckDOP = bDOP;
            m_ControlQuality.m_dCondDOPMax = dMaxDOP;

			m_ControlQuality.m_bCheckAGE = bCheckAGE;
			m_ControlQuality.m_iAGEMax = iAGEMax;

			m_ControlQuality.m_bCondCheckSat = bSatellites;
			m_ControlQuality.m_iCondSatMin = iMinSatellites;

            if (CheckEBubbleType == TCheckSensorsMode.TiltedPoleGPSReceiver)
            {
                m_ControlQuality.m_bCondCheckEBubble = false;
            }
            else
            {
                m_ControlQuality.m_bCondCheckEBubble = bCheckBubble;
                m_ControlQuality.m_dCondEBubbleMaxErr = dBubbleMaxErr;
            }

            // The sensor mode is passed on to the bubble object whether or not the bubble
            // condition is enabled.
            BubblePosition.CheckEBubbleType = CheckEBubbleType;
        }

		/// <summary>
		/// Clears the defined flag and every condition switch but keeps the limits, so the next
		/// SetPosition passes every fix.
		/// </summary>
		public void ResetControlQuality()
		{
			m_ControlQuality.m_bDefined = false;
            m_ControlQuality.m_bCheckFixedPosition = false;
            m_ControlQuality.m_bCondCheckRMS = false;
            m_ControlQuality.m_bCondCheckEBubble = false;
			m_ControlQuality.m_bCondCheckDOP = false;
            m_ControlQuality.m_bCondCheckSat = false;
			m_ControlQuality.m_bCheckAGE = false;
		}

		/// <summary>
		/// The event fires only when the value actually changes; assigning the same height raises
		/// nothing.
		/// </summary>
		public double AntennaHeight
		{
			get { return m_AntHeight; }
			set
			{
				if(m_AntHeight != value)
				{
					m_AntHeight = value;
					if(OnChangeAntennaHeight != null)
						OnChangeAntennaHeight(m_AntHeight);
				}
			}
		}

		/// <summary>
		/// Must run before epochs are collected, because it zeroes the sums, lists and summary
		/// figures. The zero-tick times act as a not-started marker for MeasureEpoch.
		/// </summary>
		public void StartMeasure(int iEpochs)
		{
			// Prepare data for measurement
			m_CurrentGPSMeasure.UTCTimeStart = new DateTime(0);
			m_CurrentGPSMeasure.UTCTimeEnd = new DateTime(0);

            // Maximum number of epochs
			m_CurrentGPSMeasure.m_bMeasuring = true;
			m_CurrentGPSMeasure.m_bAddingEpoch = false;
			// The epoch limit is kept in the control-quality state, and ResetControlQuality does
			// not clear it.
			m_ControlQuality.m_iCondEpochsMax = iEpochs;
			
			m_CurrentGPSMeasure.m_iEpochs = 0;
			m_CurrentGPSMeasure.m_pPosition.Reset();
			
            // Set initial satellite count to zero (if none are found or if an Epoch is not properly recorded, use default 0 value)
            m_CurrentGPSMeasure.m_iGPSCount = 0;
            m_CurrentGPSMeasure.m_iGLSCount = 0;
            m_CurrentGPSMeasure.m_iBDUCount = 0;
            m_CurrentGPSMeasure.m_iSBASCount = 0;
            m_CurrentGPSMeasure.m_iGALCount = 0;

            m_CurrentGPSMeasure.m_dHRMS = 0;
            m_CurrentGPSMeasure.m_dVRMS = 0;
            m_CurrentGPSMeasure.m_FixQuality = GPSFixQuality.fqUnknown;

            m_CurrentGPSMeasure.m_dHDOP = 0;
            m_CurrentGPSMeasure.m_dVDOP = 0;
            m_CurrentGPSMeasure.m_dPDOP = 0;
            m_CurrentGPSMeasure.m_dGDOP = 0;


            m_CurrentGPSMeasure.vLat.Clear();
            m_CurrentGPSMeasure.vLong.Clear();
            m_CurrentGPSMeasure.vElev.Clear();
        }

        /// <summary>
        /// The accumulators are kept, so MeasurePosition and MeasureQuality still return the
        /// figures collected so far.
        /// </summary>
        public void StopMeasure()
        {
			m_CurrentGPSMeasure.m_bMeasuring = false;
        }
        /// <summary>
        /// Resumes without clearing, so new epochs add to the existing sums and count.
        /// </summary>
        public void RestartMeasure()
        {
            m_CurrentGPSMeasure.m_bMeasuring = true;
        }
        public bool Measuring { get { return m_CurrentGPSMeasure.m_bMeasuring; } }

		// Get the last measured epoch
        public short MeasuredEpochs { get { return m_CurrentGPSMeasure.m_iEpochs; } set { m_CurrentGPSMeasure.m_iEpochs = value; } }

		public float AntennaTilt { get { return m_CurrentGPSMeasure.m_dAntennaTilt; } }

		public bool ControlQualityStatus { get { return m_ControlQuality.m_bCurrentQualityCheck; } }

		/// <summary>
		/// Each enabled condition is evaluated separately, so several failures can be reported at
		/// once, unlike the gate, which stops at the first failure. Disabled conditions report no
		/// failure with zero values, and gpsQuality defaults to fqRTKFixed. The bubble is not
		/// included, and the reported DOP value is PDOP even when UseGDOP selects the GDOP test.
		/// </summary>
		public void ControlQualityStatusFailed(out bool bFixedPositionFailed, out GPSFixQuality gpsQuality, out bool bHRMSFailed, out double dHRMS, out bool bVRMSFailed, out double dVRMS, 
						out bool bDOPFailed, out double dPDOP, out bool bCondSatFailed, out short sUsedSatellites, out bool bAgeFailed, out int iAge)
		{
			bFixedPositionFailed = false;
			gpsQuality = GPSFixQuality.fqRTKFixed;

			bHRMSFailed = false;
			dHRMS = 0;
			bVRMSFailed = false;
			dVRMS = 0;

            bDOPFailed = false;
            dPDOP = 0;

			bCondSatFailed = false;
			sUsedSatellites = 0;

			bAgeFailed = false;
			iAge = 0;

            if (m_ControlQuality.m_bCheckFixedPosition)
            {
                // With PPP convergence checking on, a converged PPP fix is accepted as well as an
                // RTK fixed one.
                bool bPPPTest = m_bCheckPPPConverged;
                if (bPPPTest)
                {
                    bFixedPositionFailed = (m_CurrentGPSQuality.m_FixQuality != GPSFixQuality.fqRTKFixed && m_CurrentGPSQuality.m_FixQuality != GPSFixQuality.fqEndConvergencePPP);
                }
                else
                    bFixedPositionFailed = (m_CurrentGPSQuality.m_FixQuality != GPSFixQuality.fqRTKFixed);

                gpsQuality = m_CurrentGPSQuality.m_FixQuality;
            }

            if (m_ControlQuality.m_bCheckFixedPosition && !m_bCheckPPPConverged)
            {
                bFixedPositionFailed = (m_CurrentGPSQuality.m_FixQuality != GPSFixQuality.fqRTKFixed);
                gpsQuality = m_CurrentGPSQuality.m_FixQuality;
            }


			if(m_ControlQuality.m_bCondCheckRMS)
			{
				bHRMSFailed = (m_CurrentGPSQuality.m_dHRMS > m_ControlQuality.m_dCondHRMSMax);
				dHRMS = m_CurrentGPSQuality.m_dHRMS;

				bVRMSFailed = (m_CurrentGPSQuality.m_dVRMS > m_ControlQuality.m_dCondVRMSMax);
				dVRMS = m_CurrentGPSQuality.m_dVRMS;
			}

            if (m_ControlQuality.m_bCondCheckDOP)
            {
                bDOPFailed = !(OnDOPCheck());
                dPDOP = m_CurrentGPSQuality.m_dPDOP;
            }

            if (m_ControlQuality.m_bCondCheckSat)
			{
				bCondSatFailed = (Satellites.UsedSatellites < m_ControlQuality.m_iCondSatMin);
				sUsedSatellites = Satellites.UsedSatellites;
			}

            // The age condition applies only when an RTK device is configured; a negative age
            // counts as a failure.
            if (m_ControlQuality.m_bCheckAGE && m_gpsProfile.RTKSettings.RTKDevice != RTKDeviceType.None)
			{
				bAgeFailed = (m_CurrentGPSQuality.m_iAGE < 0 || m_CurrentGPSQuality.m_iAGE > m_ControlQuality.m_iAGEMax);
				iAge = m_CurrentGPSQuality.m_iAGE;
			}
		}

		public bool QualityOutBecauseOfBubble { get { return m_ControlQuality.m_bOutBecauseOfBubble; } }

		/// <summary>
		/// Also updates m_bOutBecauseOfBubble as a side effect, which MeasureEpoch reads.
		/// </summary>
		public bool CheckControlQuality()
		{
            return OnQualityCheck();
		}

        /// <summary>
        /// Passes at or below the limit, so with a limit of 4 a PDOP of 4.0 passes and 4.1 fails.
        /// </summary>
        public bool CheckPDOP()
        {
            return m_CurrentGPSQuality.m_dPDOP <= m_ControlQuality.m_dCondDOPMax;
        }

        public bool CheckGDOP()
        {
            return m_CurrentGPSQuality.m_dGDOP <= m_ControlQuality.m_dCondDOPMax;
        }

        /// <summary>
        /// Cleared by the constructor and ResetAllData; read by both the gate and the failure
        /// report.
        /// </summary>
        private bool m_bCheckPPPConverged;
        public bool CheckPPPConverged{get { return m_bCheckPPPConverged; } set { m_bCheckPPPConverged = value; } }

        /// <summary>
        /// Conditions run in the order fixed, RMS, DOP, satellites, age, bubble, and stop at the
        /// first failure. The bubble never changes the result: it only sets m_bOutBecauseOfBubble,
        /// which makes MeasureEpoch skip the epoch while the pass status stays true.
        /// </summary>
        private bool CheckControlQualityStd()
        {
			bool	bControl = true;

			// Quality checking
			m_ControlQuality.m_bOutBecauseOfBubble = false;
			
			if(m_ControlQuality.m_bCheckFixedPosition)
            {
                if(m_bCheckPPPConverged)
                {
                    // With PPP convergence checking on, a converged PPP fix counts as fixed.
                    bControl = (m_CurrentGPSQuality.m_FixQuality == GPSFixQuality.fqRTKFixed || m_CurrentGPSQuality.m_FixQuality == GPSFixQuality.fqEndConvergencePPP );
                }
                else
                    bControl = (m_CurrentGPSQuality.m_FixQuality == GPSFixQuality.fqRTKFixed);
            }

			if(bControl)
			{
				if(m_ControlQuality.m_bCondCheckRMS)
				{
					bControl = (m_CurrentGPSQuality.m_dHRMS <= m_ControlQuality.m_dCondHRMSMax && m_CurrentGPSQuality.m_dVRMS <= m_ControlQuality.m_dCondVRMSMax);
				}

				if(bControl && m_ControlQuality.m_bCondCheckDOP)
				{

                    bControl = OnDOPCheck();
				}

				if(bControl && m_ControlQuality.m_bCondCheckSat)
				{
					bControl = (Satellites.UsedSatellites >= m_ControlQuality.m_iCondSatMin);
				}

				if(bControl && m_ControlQuality.m_bCheckAGE)
				{
					// Without a configured RTK device the age condition is skipped and the result
					// stays as it was.
					if (m_gpsProfile.RTKSettings.RTKDevice != RTKDeviceType.None)
					{
						bControl = (m_CurrentGPSQuality.m_iAGE >= 0 && m_CurrentGPSQuality.m_iAGE <= m_ControlQuality.m_iAGEMax);
					}
				}

				// Bubble check
				if(bControl && m_ControlQuality.m_bCondCheckEBubble)
				{
					float	fRoll, fPitch;
					// Either axis beyond the limit flags the fix. With a limit of 0.5, roll 0.3
					// and pitch −0.7 flag it because |−0.7| > 0.5.
					if(m_CurrentGPSQuality.m_BubblePos.GetCurrentBubblePosition(out fRoll, out fPitch))
					{
						if( System.Math.Abs(fRoll) > m_ControlQuality.m_dCondEBubbleMaxErr || 
							System.Math.Abs(fPitch) > m_ControlQuality.m_dCondEBubbleMaxErr )
						{
							// out for bubble calibration
							m_ControlQuality.m_bOutBecauseOfBubble = true;
						}
					}
					else // Se non riesco a leggere la livella non blocco le misure
						m_ControlQuality.m_bOutBecauseOfBubble = false;
				}
			} 
			
			return bControl;
		}

        /// <summary>
        /// Returns the same live value as AGECorrections.
        /// </summary>
        public short RTKCorrectionDelay()
        {
            return m_CurrentGPSQuality.m_iAGE;
        }

        /// <summary>
        /// Called only from SetPosition while measuring. The checks at the top reject an epoch
        /// without changing any counter, so rejected fixes simply do not count towards the limit.
        /// </summary>
        private void MeasureEpoch(GPSPosition position)
		{
			// Stops a second call from adding an epoch while one is still being added.
			if(m_CurrentGPSMeasure.m_bAddingEpoch) return;

			// Epochs beyond the limit set by StartMeasure are ignored.
			if(m_CurrentGPSMeasure.m_iEpochs > m_ControlQuality.m_iCondEpochsMax) return;

            // 2014-07-21 - aggiunto controllo sulla qualita' della posizione e sulla posizione della livella
            if (!ControlQualityStatus ) return;
            if( m_ControlQuality.m_bOutBecauseOfBubble) return;

            // If e' in corso la registrazione delle coordinate non devo entrare in concorrenza
            m_CurrentGPSMeasure.m_bAddingEpoch = true;

            // Ho superato un epoca
            m_CurrentGPSMeasure.m_iEpochs++;

			//potrebbe essere utile per valutare la s.d. di ogni misura 
			//invece che tra le medie delle misure
			m_CurrentGPSMeasure.vLat.Add(position.Latitude);
			m_CurrentGPSMeasure.vLong.Add(position.Longitude);
			m_CurrentGPSMeasure.vElev.Add(position.Height);
			// Only sums are kept here; MeasurePosition divides them by the epoch count, and the
			// lists feed the standard deviations in MeasureQuality.
			m_CurrentGPSMeasure.m_pPosition.Latitude = m_CurrentGPSMeasure.m_pPosition.Latitude + position.Latitude;
			m_CurrentGPSMeasure.m_pPosition.Longitude = m_CurrentGPSMeasure.m_pPosition.Longitude + position.Longitude ;
			m_CurrentGPSMeasure.m_pPosition.Height = m_CurrentGPSMeasure.m_pPosition.Height + position.Height;

            // Scelgo le caratteristiche peggiori tra le misure calcolate

            // Qualita'
            m_CurrentGPSMeasure.m_FixQuality = m_CurrentGPSQuality.m_FixQuality;

			// Satelliti utilizzati
			if((m_CurrentGPSMeasure.m_iEpochs == 1) || (Satellites.UsedSatellitesGPS < m_CurrentGPSMeasure.m_iGPSCount))
			{
				// Fix quality above takes the latest epoch's value. Satellite counts keep the
				// minimum, seeded by the first epoch, so 9, 7 and 8 used GPS satellites leave 7.
				m_CurrentGPSMeasure.m_iGPSCount = Satellites.UsedSatellitesGPS;
			}

            if ((m_CurrentGPSMeasure.m_iEpochs == 1) || (Satellites.UsedSatellitesGLONASS < m_CurrentGPSMeasure.m_iGLSCount))
            {
                m_CurrentGPSMeasure.m_iGLSCount = Satellites.UsedSatellitesGLONASS;
            }

            if ((m_CurrentGPSMeasure.m_iEpochs == 1) || (Satellites.UsedSatellitesBEIDOU < m_CurrentGPSMeasure.m_iBDUCount))
            {
                m_CurrentGPSMeasure.m_iBDUCount = Satellites.UsedSatellitesBEIDOU;
            }

            if ((m_CurrentGPSMeasure.m_iEpochs == 1) || (Satellites.UsedSatellitesSBAS < m_CurrentGPSMeasure.m_iSBASCount))
            {
                m_CurrentGPSMeasure.m_iSBASCount = Satellites.UsedSatellitesSBAS;
            }

            if ((m_CurrentGPSMeasure.m_iEpochs == 1) || (Satellites.UsedSatellitesGALILEO < m_CurrentGPSMeasure.m_iGALCount))
            {
                m_CurrentGPSMeasure.m_iGALCount = Satellites.UsedSatellitesGALILEO;
            }

			// qualita'
			// HRMS
			if((m_CurrentGPSMeasure.m_iEpochs == 1) || (m_CurrentGPSQuality.m_dHRMS > m_CurrentGPSMeasure.m_dHRMS))
				m_CurrentGPSMeasure.m_dHRMS = m_CurrentGPSQuality.m_dHRMS;

			// Vrms
			if((m_CurrentGPSMeasure.m_iEpochs == 1) || (m_CurrentGPSQuality.m_dVRMS > m_CurrentGPSMeasure.m_dVRMS))
				m_CurrentGPSMeasure.m_dVRMS = m_CurrentGPSQuality.m_dVRMS;

			// Xrms
			if((m_CurrentGPSMeasure.m_iEpochs == 1) || (m_CurrentGPSQuality.m_dXRMS > m_CurrentGPSMeasure.m_dXRMS))
				m_CurrentGPSMeasure.m_dXRMS = m_CurrentGPSQuality.m_dXRMS;

			// Yrms
			if((m_CurrentGPSMeasure.m_iEpochs == 1) || (m_CurrentGPSQuality.m_dYRMS > m_CurrentGPSMeasure.m_dYRMS))
				m_CurrentGPSMeasure.m_dYRMS = m_CurrentGPSQuality.m_dYRMS;

			// DOP 
			m_CurrentGPSMeasure.m_dHDOP = m_CurrentGPSQuality.m_dHDOP;
            // RMS figures above keep the maximum over all epochs, while DOP values are overwritten
            // with the last epoch's.
            m_CurrentGPSMeasure.m_dPDOP = m_CurrentGPSQuality.m_dPDOP;
			m_CurrentGPSMeasure.m_dVDOP = m_CurrentGPSQuality.m_dVDOP;
            m_CurrentGPSMeasure.m_dGDOP = m_CurrentGPSQuality.m_dGDOP;

			// The zero-tick marker set by StartMeasure means the first accepted epoch stamps the
			// start time.
			if(m_CurrentGPSMeasure.UTCTimeStart.Ticks == 0)
				m_CurrentGPSMeasure.UTCTimeStart = UTCTime;

			// The end time moves with every accepted epoch, so it always holds the last one.
			m_CurrentGPSMeasure.UTCTimeEnd = UTCTime;

			// Raise the event
			OnMeasuredEpoch(m_CurrentGPSMeasure.m_iEpochs);

			// Check if measure must ended
			if(m_CurrentGPSMeasure.m_iEpochs == m_ControlQuality.m_iCondEpochsMax)
			{
                // Copio i dati delle matrici
                m_CurrentGPSMeasure.m_dCovXX = m_CurrentGPSQuality.m_dCovXX;
				// Reached only when the count equals the limit exactly. The live covariance and
				// the current tilt are frozen into the result before StopMeasure and the
				// completion event.
				m_CurrentGPSMeasure.m_dCovXY = m_CurrentGPSQuality.m_dCovXY;
				m_CurrentGPSMeasure.m_dCovXZ = m_CurrentGPSQuality.m_dCovXZ;
				m_CurrentGPSMeasure.m_dCovYY = m_CurrentGPSQuality.m_dCovYY;
				m_CurrentGPSMeasure.m_dCovYZ = m_CurrentGPSQuality.m_dCovYZ;
				m_CurrentGPSMeasure.m_dCovZZ = m_CurrentGPSQuality.m_dCovZZ;

				// Copio il dato dell'inclinazione (bastone) al momento di terminare la misura
				m_CurrentGPSMeasure.m_dAntennaTilt = m_CurrentGPSQuality.m_BubblePos.GetCurrentTilt();

				// Stop measuring quality
				StopMeasure();

                // Raise the event
                OnMeasureCompleted();
			}

			// Ho terminato l'aggiunta dell'Epoch
			m_CurrentGPSMeasure.m_bAddingEpoch = false;
		}

        /// <summary>
        /// Finishes early with however many epochs were accumulated, taking the same covariance and
        /// tilt snapshot as a normal completion and raising the same event.
        /// </summary>
        public void ForceMeasureCompleted()
        {
            // Copio i dati delle matrici
            m_CurrentGPSMeasure.m_dCovXX = m_CurrentGPSQuality.m_dCovXX;
            m_CurrentGPSMeasure.m_dCovXY = m_CurrentGPSQuality.m_dCovXY;
            m_CurrentGPSMeasure.m_dCovXZ = m_CurrentGPSQuality.m_dCovXZ;
            m_CurrentGPSMeasure.m_dCovYY = m_CurrentGPSQuality.m_dCovYY;
            m_CurrentGPSMeasure.m_dCovYZ = m_CurrentGPSQuality.m_dCovYZ;
            m_CurrentGPSMeasure.m_dCovZZ = m_CurrentGPSQuality.m_dCovZZ;

            // Copio il dato dell'inclinazione (bastone) al momento di terminare la misura
            m_CurrentGPSMeasure.m_dAntennaTilt = m_CurrentGPSQuality.m_BubblePos.GetCurrentTilt();

            // Stop measuring quality
            StopMeasure();

            // Raise the event
            OnMeasureCompleted();
        }
        
		// Calcolo della posizione per la misurazione stazionaria
		// Ritorna il numero di epoche utilizzate per calcolare la media delle coordinate
		public int MeasurePosition(out GPSPosition gps_position, out bool bCoords, out XYZPoint position)
		{
			// Uses the antenna-corrected mean from the other overload, so the grid coordinates
			// refer to the ground point.
			if(MeasurePosition(out gps_position) > 0)
			{
				if(OnCalculateNEZ != null)
				{
					bCoords = OnCalculateNEZ(gps_position, out position);
				}
				else
				{
					position.X = 0;
					position.Y = 0;
					position.Z.IsValue = false;
					position.Z.Value = 0;
					bCoords = false;
				}
				// Returns the epoch count even when the grid conversion failed; bCoords tells the
				// two cases apart.
				return m_CurrentGPSMeasure.m_iEpochs;
			}
			else
			{
				gps_position = new GPSPosition();
				position = new XYZPoint();
				bCoords = false;
				return 0;
			}
		}

		// Calcolo della posizione per la misurazione stazionaria
		// Ritorna il numero di epoche utilizzate per calcolare la media delle coordinate
		public int MeasurePosition(out GPSPosition gps_position)
		{
            // Mean of the summed epochs with the antenna height removed. For example, heights
            // 101.2, 101.4 and 101.3 sum to 303.9, giving 101.3, and with antenna 1.8 the result
            // is 99.5.
            if (m_CurrentGPSMeasure.m_iEpochs > 0)
            {
                gps_position.Latitude = m_CurrentGPSMeasure.m_pPosition.Latitude / m_CurrentGPSMeasure.m_iEpochs;
                gps_position.Longitude = m_CurrentGPSMeasure.m_pPosition.Longitude / m_CurrentGPSMeasure.m_iEpochs;
                gps_position.Height = m_CurrentGPSMeasure.m_pPosition.Height / m_CurrentGPSMeasure.m_iEpochs - m_AntHeight;

                return m_CurrentGPSMeasure.m_iEpochs;
            }
            else
            {
                gps_position = new GPSPosition();
                return 0;
            }
		}

		public void MeasureQuality(out Int32 iEpochs, 
			out GPSFixQuality fixQ, out Int16 iGPSCount, out Int16 iGLSCount,
            out Int16 iBDUCount, out Int16 iGALCount, out float dHRMS, 
            out float dVRMS, out float dXRMS, out float dYRMS, 
			out double dDevStdH, out double dDevStdV, out float dHDOP, out float dPDOP, out float dVDOP, out float dGDOP,
			out DateTime UTCStart, out DateTime UTCEnd)
		{
			iEpochs = m_CurrentGPSMeasure.m_iEpochs;
			fixQ = m_CurrentGPSMeasure.m_FixQuality;
            iGPSCount = m_CurrentGPSMeasure.m_iGPSCount;
            iGLSCount = m_CurrentGPSMeasure.m_iGLSCount;
            iBDUCount = m_CurrentGPSMeasure.m_iBDUCount;
            iGALCount = m_CurrentGPSMeasure.m_iGALCount;
            dHRMS = m_CurrentGPSMeasure.m_dHRMS;
			dVRMS = m_CurrentGPSMeasure.m_dVRMS;
			dXRMS = m_CurrentGPSMeasure.m_dXRMS;
			dYRMS = m_CurrentGPSMeasure.m_dYRMS;
			// Angular standard deviations in radians become metres through the 6378137 m radius
			// and are combined as a root sum of squares. For example, 2e-8 and 1.5e-8 rad give
			// about 0.128 m and 0.096 m, so about 0.159 m horizontally.
			double dLat = Maths.CalcStandardDeviation(m_CurrentGPSMeasure.vLat)*6378137;
			double dLon = Maths.CalcStandardDeviation(m_CurrentGPSMeasure.vLong)*6378137;
			dDevStdH = System.Math.Sqrt( dLat*dLat + dLon*dLon); 
			// Taken directly from the stored heights; the constant antenna height does not change
			// a standard deviation.
			dDevStdV = Maths.CalcStandardDeviation(m_CurrentGPSMeasure.vElev);
			dHDOP = m_CurrentGPSMeasure.m_dHDOP;
			dPDOP = m_CurrentGPSMeasure.m_dPDOP;
            dVDOP = m_CurrentGPSMeasure.m_dVDOP;
            dGDOP = m_CurrentGPSMeasure.m_dGDOP;

			UTCStart = m_CurrentGPSMeasure.UTCTimeStart;
			UTCEnd = m_CurrentGPSMeasure.UTCTimeEnd;
		}

        public void MeasureCovarianceFactors(out double dCovXX, out double dCovXY, out double dCovXZ, out double dCovYY, out double dCovYZ, out double dCovZZ)
        {
            dCovXX = m_CurrentGPSMeasure.m_dCovXX;
            dCovXY = m_CurrentGPSMeasure.m_dCovXY;
            dCovXZ = m_CurrentGPSMeasure.m_dCovXZ;
            dCovYY = m_CurrentGPSMeasure.m_dCovYY;
            dCovYZ = m_CurrentGPSMeasure.m_dCovYZ;
            dCovZZ = m_CurrentGPSMeasure.m_dCovZZ;
		}

		#endregion
    }
}
