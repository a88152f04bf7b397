/*
 * Connects to an NMEA receiver through a port, parses the incoming text and turns each parser
 * event into a call on the GPSReceiver state. StartDeviceConnection opens the port and, if auto
 * polling is on, starts polling. Incoming data is parsed only while polling is active. The port's
 * timeout and received-data events share m_iTimeout, which marks the receiver disconnected after
 * two silent timeouts and connected again when data returns. Positions can be shifted so a
 * simulator file replays around configured coordinates. Several handlers are virtual or empty
 * hooks that subclasses can override.
 */
using System;

using Android.Content;
using Android.Runtime;
using Android.OS;

using MIRITIA.Communication;
using static MIRITIA.Communication.Serial;
using MIRITIA.Core;
using MIRITIA.Topo.GPS;
using MIRITIA.Instruments.GPS;
using Zenith_Manager_Android.GPS;
using Zenith_manager_Android.Profile;

namespace MIRITIA.Instruments.GPS
{
	public class GPS_Nmea : GPSReceiver {

		protected TNMEAParser m_nmeaparser;
		/// <summary>
		/// Set on every port timeout and cleared on connect, start polling and disconnect. Received
		/// data does not clear it.
		/// </summary>
		protected bool m_bTimeout;
		/// <summary>
		/// Counts consecutive timeouts without data, from 0 to 1 to 2. The value 2 means
		/// GPSDisconnected has been reported and a reconnection notice is still due when data
		/// arrives.
		/// </summary>
		protected byte m_iTimeout;
		protected Boolean m_autoPolling;

		private InstrumentProfileGPS m_profile;
		/// <summary>
		/// These hold the first parsed position of a simulator replay, in whatever units the parser
		/// reports, used as the origin for the coordinate shift in m_nmeaparser_OnPosition.
		/// </summary>
		protected double m_dLatStart, m_dLonStart;
		protected bool m_bFirstTimeNmeaParser;

		/// <summary>
		/// All parser events are subscribed once here, so one parser serves the receiver for its
		/// whole lifetime.
		/// </summary>
		public GPS_Nmea(global::Android.Content.Context context, InstrumentProfileGPS profile, BubblePosition bubblePos, bool autoPolling)
			:base(context, profile, bubblePos)
		{
			this.m_autoPolling = autoPolling;
			m_bTimeout = false;
			m_iTimeout = 0;
			m_profile = profile;
			m_dLatStart = m_dLonStart = 0.0;
			m_bFirstTimeNmeaParser = true;
			m_nmeaparser = new TNMEAParser();
			m_nmeaparser.OnDOP += new TNMEAParser.OnDOPEventHandler(m_nmeaparser_OnDOP);
			m_nmeaparser.OnGenericSentence += new TNMEAParser.OnSentenceEventHandler(m_nmeaparser_OnGenericSentence);
			m_nmeaparser.OnInvalidPosition += new TNMEAParser.OnInvalidPositionEventHandler(m_nmeaparser_OnInvalidPosition);
			m_nmeaparser.OnQuality += new TNMEAParser.OnQualityEventHandler(m_nmeaparser_OnQuality);
			m_nmeaparser.OnPosition += new TNMEAParser.OnPositionEventHandler(m_nmeaparser_OnPosition);
			m_nmeaparser.OnPositionGround += new TNMEAParser.OnPositionEventHandler(m_nmeaparser_OnPositionGround);
			m_nmeaparser.OnUsedSatellites += new TNMEAParser.OnUsedSatellitesEventHandler(m_nmeaparser_OnUsedSatellites);
			m_nmeaparser.OnBaseName += new TNMEAParser.OnBaseNameEventHandler(m_nmeaparser_OnBaseName);
			m_nmeaparser.OnPosition2D += new TNMEAParser.OnPosition2DEventHandler(m_nmeaparser_OnPosition2D);
			m_nmeaparser.OnRMS += new TNMEAParser.OnRMSEventHandler(m_nmeaparser_OnRMS);
			m_nmeaparser.OnSatellites += new TNMEAParser.OnSatellitesEventHandler(m_nmeaparser_OnSatellites);
			m_nmeaparser.OnReferencePosition += new TNMEAParser.OnReferencePositionEventHandler(m_nmeaparser_OnReferencePosition);
			m_nmeaparser.OnCovarianceFactors += new TNMEAParser.OnCovarianceFactorsEventHandler(m_nmeaparser_OnCovarianceFactors);
			m_nmeaparser.OnBatteryLevel += new TNMEAParser.OnBatteryLevelEventHandler(m_nmeaparser_OnBatteryLevel);
			m_nmeaparser.OnGSMLevel += new TNMEAParser.OnGSMLevelEventHandler(m_nmeaparser_OnGSMLevel);
			m_nmeaparser.OnMessage += new TNMEAParser.OnMessageEventHandler(m_nmeaparser_OnMessage);
			m_nmeaparser.OnRTCM31 += new TNMEAParser.OnRTCM31EventHandler(m_nmeaparser_OnRTCM31);
			m_nmeaparser.OnSensorPosition += new TNMEAParser.OnSensorPoseEventHandler(m_nmeaparser_OnSensorPose);
			m_nmeaparser.OnDirectionSpeed += new TNMEAParser.OnDirectionSpeedEventHandler(m_nmeaparser_OnDirectionSpeed);
        }

        /// <summary>
        /// The timeout state is reset before the base disposal runs.
        /// </summary>
        public override void DisposeDevice(Boolean bFinalDispose)
        {
			m_bTimeout = false;
			m_iTimeout = 0;
			base.DisposeDevice(bFinalDispose);
        }


		/// <summary>
		/// The flags are reset before opening, so a failed open leaves the receiver not connected
		/// and not polling.
		/// </summary>
		protected override void StartDeviceConnection()
        {
			m_bConnected = false;
			m_bConnecting = true;
			m_bPollingActive = false;
			m_bTimeout = false;

			// Abrimos el puerto.
			m_bOpenPort = OpenPort();
			if (m_Port != null)
			{
				// Only the Alrinor TCP port asks the parser to accept every GGA sentence; all other
				// ports use the default.
				m_nmeaparser.AllGGA = (m_Port.Port == PortType.ptALRINOR_TCP);
			}

			// Polling can only start after m_bConnected is set, because StartPolling checks it.
			if (m_bOpenPort)
			{
				m_bConnected = true;
				GPSConnected("NMEA");

				if (m_autoPolling)
				{
					StartPolling(m_pollRequest);
				}
			}
			else
			{
				GPSNotFound();
				ResetAllData();
			}
			// This is called on both the success and failure paths, and m_bConnecting is cleared
			// only afterwards.
			DeviceConnectionCompleted();

			m_bConnecting = false;

		}

		/// <summary>
		/// The base disconnect runs first, then polling and every connection flag is reset.
		/// </summary>
		public override void DisconnectDevice(Boolean bStopLog)
		{
			base.DisconnectDevice(bStopLog);
			StopPolling();
			m_bPollingActive = false;
			m_bConnecting = false;
			m_bConnected = false;
			m_bTimeout = false;
			m_iTimeout = 0;
		}

		/// <summary>
		/// The guard stops a second activation while polling is already running. A GPSPort has its
		/// Android listeners switched on, and every port starts its timeout timer.
		/// </summary>
		public override void StartPolling(GPSPollingRequest polReq)
		{
			base.StartPolling(polReq);
			if ((m_Port != null) && (m_bConnected == true) && (m_bPollingActive == false))
			{
				m_bTimeout = false;
				m_bPollingActive = true;
				if (m_Port as GPSPort != null)
                {
					((GPSPort)m_Port).ActivateGPSListeners();
                }
				m_Port.StartTimeout();
			}
		}

		/// <summary>
		/// The teardown runs only if polling was active, and the base StopPolling is always called
		/// at the end.
		/// </summary>
		public override void StopPolling()
		{
			if (m_bPollingActive)
			{
				m_bPollingActive = false;
				m_Port.StopTimeout();
				if (m_Port as GPSPort != null)
				{
					((GPSPort)m_Port).DeactivateGPSListeners();
				}
				if (m_bConnected)
				{
					m_bTimeout = false;
				}
			}
			base.StopPolling();
		}

		/// <summary>
		/// If two timeouts had already reported a disconnection, the first data to arrive reports
		/// the receiver as connected again.
		/// </summary>
		protected override void m_Port_OnReceivedData(byte[] data, Int32 iLength)
		{
			if (m_iTimeout == 2)
			{
				m_iTimeout = 0;
				GPSConnected("NMEA GPS Receiver");
			}
			if (m_bPollingActive)
			{
				String sFrame = StringConverter.ByteArrayToString(data);

				// The converted string is cut to iLength when it is longer, so stale bytes past
				// the received length are not parsed.
				if (sFrame.Length > iLength)
				{
					sFrame = sFrame.Substring(0, iLength);
                }

				// Alrinor TCP streams need their own parser entry point; every other port uses the
				// plain NMEA parser.
				if (m_Port.Port == PortType.ptALRINOR_TCP)
                {
					m_nmeaparser.ParseAlrinor(sFrame);
                }
				else
				{
					m_nmeaparser.ParseBasic(sFrame);
				}

				base.m_Port_OnReceivedData(data, iLength);
			}
			// Any received data resets the timeout counter, even while polling is inactive and the
			// data is not parsed.
			m_iTimeout = 0;
		}

		/// <summary>
		/// A single silent period only arms the counter. The second consecutive timeout reports the
		/// disconnection, and further timeouts leave the counter at 2.
		/// </summary>
		protected override void m_Port_OnTimeout()
		{
			if (m_iTimeout == 0)
			{
				m_iTimeout = 1;
			}
			else if (m_iTimeout == 1)
			{
				m_iTimeout = 2;
				GPSDisconnected();
			}
			m_bTimeout = true;
		}

		/// <summary>
		/// The parser sends generic sentences here; this class ignores them.
		/// </summary>
		public virtual void ExternalParser(string sData)
		{

		}

		private void m_nmeaparser_OnSatellites(SatelliteType type, Int32 iSV1, Double dAz1, Double dElev1, Int32 iSNR1,
			Int32 iSV2, Double dAz2, Double dElev2, Int32 iSNR2, Int32 iSV3, Double dAz3, Double dElev3, Int32 iSNR3,
			Int32 iSV4, Double dAz4, Double dElev4, Int32 iSNR4, Boolean bFirstGSVSentence, Boolean bLastGSVSentence)
		{
			// Slots with an ID of 0 or below are empty and skipped. A satellite counts as used
			// when its SNR is above 0, and azimuth and elevation are converted from degrees to
			// radians.
			if (iSV1 > 0)
			{
				SetSatellite(type, iSV1, (iSNR1 > 0), dAz1 * Math.PI / 180.0, dElev1 * Math.PI / 180.0, iSNR1);
			}
			if (iSV2 > 0)
			{
				SetSatellite(type, iSV2, (iSNR2 > 0), dAz2 * Math.PI / 180.0, dElev2 * Math.PI / 180.0, iSNR2);
			}
			if (iSV3 > 0)
			{
				SetSatellite(type, iSV3, (iSNR3 > 0), dAz3 * Math.PI / 180.0, dElev3 * Math.PI / 180.0, iSNR3);
			}
			if (iSV4 > 0)
			{
				SetSatellite(type, iSV4, (iSNR4 > 0), dAz4 * Math.PI / 180.0, dElev4 * Math.PI / 180.0, iSNR4);
			}
			// Once the last GSV sentence of a group arrives, satellites of that type not refreshed
			// by it are cleared.
			if (bLastGSVSentence)
			{
                ClearUnusedSatellites(type);
			}
		}

		private void m_nmeaparser_OnRMS(System.Single dXRMS, System.Single dYRMS, System.Single dHRMS, System.Single dVRMS)
		{
			SetRMS(dXRMS, dYRMS, dHRMS, dVRMS);
		}


		private void m_nmeaparser_OnPosition(Double dLat, Double dLon, Double dH)
		{
			// A non-empty simulator file switches on the coordinate shift. The first position seen
			// becomes the origin, but only when coordinates are set in the profile.
			if (m_profile.ComSettings.FileSimulator.Length > 0)
			{
				if (m_bFirstTimeNmeaParser && m_profile.GPSSettings.SettedCoords)
				{
					m_dLatStart = dLat;
					m_dLonStart = dLon;
					m_bFirstTimeNmeaParser = false;
				}

				// Each replayed position keeps its offset from the first one but is moved onto the
				// configured point. For example, start 0.700, configured 0.720 and parsed 0.701
				// give 0.721.
				dLat = dLat - m_dLatStart + m_profile.GPSSettings.Latitude;
				dLon = dLon - m_dLonStart + m_profile.GPSSettings.Longitude;
			}
			m_SetPosition(dLat, dLon, dH);
		}

		private void m_nmeaparser_OnPositionGround(double dLat, double dLon, double dH)
		{
			// Ground positions have the antenna height added back before storing.
			m_SetPosition(dLat, dLon, dH + m_GPSData.AntennaHeight);
		}

		private void m_nmeaparser_OnUsedSatellites(Int16 iUsedSatellites)
		{
			SetUsedSatellites(iUsedSatellites);
		}

		private void m_nmeaparser_OnBaseName(string sBase)
		{
			SetBaseName(sBase);
		}

		private void m_nmeaparser_OnPosition2D(Double dLat, Double dLon)
		{
		}
		private void m_nmeaparser_OnInvalidPosition()
		{
			InvalidatePosition();
		}

		/// <summary>
		/// The time, quality and correction age from a single parser event are stored in that
		/// order.
		/// </summary>
		private void m_nmeaparser_OnQuality(GPSFixQuality quality, short iAGE, System.DateTime dt)
		{
                SetUTCTime(dt);
                SetQuality(quality, 0);
            SetAGECorrections(iAGE);
		}
		private void m_nmeaparser_OnGenericSentence(string sentence)
		{
			ExternalParser(sentence);
		}

		private void m_nmeaparser_OnDOP(float dPDOP, float dHDOP, float dVDOP, bool bGDOP, float dGDOP)
		{
			SetPDOP(dPDOP);
			SetHDOP(dHDOP);
			SetVDOP(dVDOP);
			// GDOP is updated only when the parser reports it as present. Otherwise the stored
			// GDOP is kept.
			if (bGDOP)
			{
				SetGDOP(dGDOP);
			}
		}

		private void m_nmeaparser_OnReferencePosition(double dLat, double dLon, double dH, string sBase)
		{
			SetBasePosition(new GPSPosition(dLat, dLon, dH));
		}

		private void m_nmeaparser_OnCovarianceFactors(double dCovXX, double dCovXY, double dCovXZ, double dCovYY, double dCovYZ, double dCovZZ)
		{
			SetCovarianceFactors(dCovXX, dCovXY, dCovXZ, dCovYY, dCovYZ, dCovZZ);
		}
		public virtual void m_nmeaparser_OnBatteryLevel(int iLevelA, int iLevelB)
		{
			SetBatteryLevel(iLevelA, iLevelB);
		}

		public virtual void m_nmeaparser_OnMessage(String message)
		{

		}

		public virtual void m_nmeaparser_OnGSMLevel(int iLevel)
		{
			SetGSMLevel(iLevel);
		}

		public virtual void m_nmeaparser_OnRTCM31(int iMsgGroup, int iMsgType, int iBytes, byte[] vData)
		{

		}

		private void m_nmeaparser_OnSensorPose(double dPitch, double dRoll, double dTilt, double dOrientation, bool bInterference)
		{
			m_GPSData.BubblePosition.SetGPSBubblePitchRoll((float)dPitch, (float)dRoll, dOrientation, bInterference);
		}

		private void m_nmeaparser_OnDirectionSpeed(bool bDirection, double dAngle, bool bSpeed, double dSpeed)
		{
			SetDirectionSpeed(bDirection, dAngle, bSpeed, dSpeed);
		}


		/// <summary>
		/// An Alrinor TCP port always reports support. Otherwise the base class decides, including
		/// when no port exists.
		/// </summary>
		public override bool SupportStaticSurvey
		{
			get
			{
				if (m_Port != null)
				{
					if (m_Port.Port == PortType.ptALRINOR_TCP)
					{
						return true;
					}
				}

				return base.SupportStaticSurvey;
			}
		}


		public override Boolean IsLoggingData()
		{
			return (m_bPointLogging || m_bFileLogging);
		}


		/// <summary>
		/// The position is read straight from GPSData, with no new request to the receiver.
		/// </summary>
		public override Boolean GetSinglePosition(out GPSPosition posGPS, out Boolean bENZ, out XYZPoint posENZ)
		{
			return GPSData.GetPosition(out posGPS, out bENZ, out posENZ);
		}

    }

}
