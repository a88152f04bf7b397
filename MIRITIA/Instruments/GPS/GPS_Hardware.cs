/*
 * Reads fixes from an Android device of model D302-RTK and feeds them into the shared GPS state
 * inherited from GPS_Nmea. OpenPort builds a GPSPort that calls OnExternalMockLocation for each
 * Android location. That callback sets the position and then runs the Extract methods over the
 * location's extras. The extras keys come from m_dictExtraValues, which the constructor fills only
 * when the device model matches and the extended flag is set. On a matching device, raw port data
 * is dropped, so the extras are the only source of accuracy, quality, time and satellite values.
 * SetRMS also pushes the current position into the mock location after each RMS update.
 */
using System;
using System.Collections.Generic;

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
	public class GPS_Hardware : GPS_Nmea
	{
		//D302-RTK
		private const int ID_HDOP = 0;
		private const int ID_VDOP = 1;
		private const int ID_PDOP = 2;
		private const int ID_DIFFAGE = 3;
		private const int ID_DIFFSTATUS = 4;
		private const int ID_HRMS = 5;
		private const int ID_VRMS = 6;
		private const int ID_UTCTIME = 7;
		private const int ID_SATELLITES_ID = 8;
		private const int ID_SATELLITES_ELEV = 9;
		private const int ID_SATELLITES_AZM = 10;
		private const int ID_SATELLITES_SNR = 11;
		private const int ID_SATELLITES_USE = 12;

		//D302-RTK
		private const string MODEL_D302RTK = "D302-RTK";

		/// <summary>
		/// Device families this class recognises; anything other than the D302-RTK model string
		/// maps to None.
		/// </summary>
		private enum ModelBrand
		{
			None,
			D302RTK
		}

		/// <summary>
		/// Set once by SetModelBrand in the constructor and read by the receive override and
		/// several Extract methods to choose per-model handling.
		/// </summary>
		private ModelBrand m_ModelBrand;
		/// <summary>
		/// Maps the ID_ constants to extras key names. It is empty unless the device is a D302-RTK
		/// and extended mode was requested, and every Extract method reads nothing when its key is
		/// absent.
		/// </summary>
		private Dictionary<int, string> m_dictExtraValues;

		/// <summary>
		/// SetModelBrand must run before FillDictionaryExtraValues, because the fill checks
		/// m_ModelBrand. The dictionary must exist before either call.
		/// </summary>
		public GPS_Hardware(global::Android.Content.Context context, InstrumentProfileGPS profile, BubblePosition bubblePos, bool autoPolling, bool IsGPSExtended) :
			base(context, profile, bubblePos, autoPolling) {
			this.m_dictExtraValues = new Dictionary<int, string>();
			SetModelBrand();
			FillDictionaryExtraValues(IsGPSExtended);
		}

		/// <summary>
		/// The base disposal runs first, then mock location output is stopped.
		/// </summary>
		public override void DisposeDevice(Boolean bFinalDispose)
		{
			base.DisposeDevice(bFinalDispose);
			StopMockLocation();
		}

		/// <summary>
		/// Any port that is still open is closed before a new one is made. Only the ptGPS port type
		/// creates a port, and for any other type false is returned while the handlers below are
		/// attached to whatever m_Port holds.
		/// </summary>
		protected override bool OpenPort()
		{
			bool bRet = false;

			if (this.m_Port != null && m_Port.IsOpen)
			{
				m_Port.Close();
			}

			if (GPSProfile.ComSettings.PortType == PortType.ptGPS)
			{
				// OnExternalMockLocation is handed to the port as its location callback, which is
				// how Android fixes reach this class.
				m_Port = new GPSPort(m_context, OnExternalMockLocation);
				bRet = m_Port.Open(GPSProfile.ComSettings);
			}
			if (m_Port != null)
			{
				m_Port.OnReceivedData += new EventHandler_OnReceivedData(m_Port_OnReceivedData);
				m_Port.OnCheckEndReceive += new EventHandler_OnCheckEndReceive(m_Port_OnCheckEndReceive);
				m_Port.OnTimeout += new EventHandler_OnTimeout(m_Port_OnTimeout);
				m_Port.OnConnectionLost += new EventHandler(m_Port_OnConnectionLost);
			}

			return bRet;
		}

		public override void StopPolling()
		{
			base.StopPolling();
		}

		/// <summary>
		/// On a D302-RTK, incoming bytes skip the NMEA parser and the base timeout bookkeeping
		/// entirely. Data arrives only through the location callback instead.
		/// </summary>
		protected override void m_Port_OnReceivedData(byte[] data, Int32 iLength)
		{
			if (m_ModelBrand != ModelBrand.D302RTK)
				base.m_Port_OnReceivedData(data, iLength);
		}

		//D302-RTK model
		private void SetModelBrand()
		{
			// The comparison is upper-cased, so a device reporting "d302-rtk" also matches, while
			// any other model string leaves None.
			m_ModelBrand = ModelBrand.None;
			if (Android.OS.Build.Model.ToUpper() == MODEL_D302RTK)
				m_ModelBrand = ModelBrand.D302RTK;
		}

		//D302-RTK model
		private void FillDictionaryExtraValues(bool IsGPSExtended)
		{
			// Both conditions are plain bools, so the non-short-circuit & gives the same result as
			// &&. If either is false the dictionary stays empty.
			if (m_ModelBrand == ModelBrand.D302RTK & IsGPSExtended)
			{
				m_dictExtraValues.Add(ID_HDOP, "hdop");
				m_dictExtraValues.Add(ID_VDOP, "vdop");
				m_dictExtraValues.Add(ID_PDOP, "pdop");
				m_dictExtraValues.Add(ID_DIFFAGE, "diffAge");
				m_dictExtraValues.Add(ID_DIFFSTATUS, "diffStatus");
				m_dictExtraValues.Add(ID_HRMS, "hrms");
				m_dictExtraValues.Add(ID_VRMS, "vrms");
				m_dictExtraValues.Add(ID_UTCTIME, "utcTime");
				m_dictExtraValues.Add(ID_SATELLITES_ID, "satellitesId");
				m_dictExtraValues.Add(ID_SATELLITES_ELEV, "satellitesElv");
				m_dictExtraValues.Add(ID_SATELLITES_AZM, "satellitesAzm");
				m_dictExtraValues.Add(ID_SATELLITES_SNR, "satellitesSnr");
				m_dictExtraValues.Add(ID_SATELLITES_USE, "satellitesUse");
			}
		}

		//D302-RTK model
		private void OnExternalMockLocation(Android.Locations.Location location)
		{
			// Nothing happens unless both the location and m_GPSData exist. Latitude and longitude
			// are converted from degrees to radians, while altitude is passed unchanged.
			if ((location != null) && (m_GPSData != null))
			{
				SetPosition(MIRITIA.Core.Utility.DegreesToRadians(location.Latitude),
							MIRITIA.Core.Utility.DegreesToRadians(location.Longitude),
							location.Altitude);

				// The Extract methods call location.Extras.Get without a null check, so they run
				// only when extras are present.
				if (location.Extras != null)
				{
					Extract_HDOP(location);
					Extract_VDOP(location);
					Extract_PDOP(location);
					Extract_AGECorrections(location);
					Extract_Quality(location);
					Extract_QualityHRMSAndVRMS(location);
					Extract_QualityUTCTime(location);
					Extract_Satellites(location);
				}
			}
		}

		//D302-RTK model
		private void Extract_HDOP(Android.Locations.Location location)
		{
			string sKey;
			if (m_dictExtraValues.TryGetValue(ID_HDOP, out sKey))
			{
				// The value is applied only when the extra is a Java Float. Any other type, or a
				// missing key, leaves the current HDOP unchanged, and the VDOP and PDOP extractors
				// follow the same pattern.
				Java.Lang.Object objValue = location.Extras.Get(sKey);
				if (objValue != null && objValue is Java.Lang.Float)
				{
					SetHDOP((float)Convert.ToDouble(objValue));
				}
			}
		}

		//D302-RTK model
		private void Extract_VDOP(Android.Locations.Location location)
		{
			string sKey;
			if (m_dictExtraValues.TryGetValue(ID_VDOP, out sKey))
			{
				Java.Lang.Object objValue = location.Extras.Get(sKey);
				if (objValue != null && objValue is Java.Lang.Float)
				{
					SetVDOP((float)Convert.ToDouble(objValue));
				}
			}
		}

		//D302-RTK model
		private void Extract_PDOP(Android.Locations.Location location)
		{
			string sKey;
			if (m_dictExtraValues.TryGetValue(ID_PDOP, out sKey))
			{
				Java.Lang.Object objValue = location.Extras.Get(sKey);
				if (objValue != null && objValue is Java.Lang.Float)
				{
					SetPDOP((float)Convert.ToDouble(objValue));
				}
			}
		}

		//D302-RTK model
		private void Extract_AGECorrections(Android.Locations.Location location)
		{
			string sKey;
			if (m_dictExtraValues.TryGetValue(ID_DIFFAGE, out sKey))
			{
				Java.Lang.Object objValue = location.Extras.Get(sKey);
				if (objValue != null && objValue is Java.Lang.Float)
				{
					// The float age is rounded to a short using Math.Round's default to-even rule,
					// so 2.6 becomes 3 and 2.5 becomes 2.
					double dValor = Convert.ToDouble(objValue);
					SetAGECorrections((short)Math.Round(dValor));
				}
			}
		}

		//D302-RTK model
		private void Extract_Quality(Android.Locations.Location location)
		{
			string sKey;
			if (m_dictExtraValues.TryGetValue(ID_DIFFSTATUS, out sKey))
			{
				Java.Lang.Object objValue = location.Extras.Get(sKey);
				if (objValue != null)
				{
					// Only Integer extras are used. Codes 1, 2, 4 and 5 map to autonomous, DGPS,
					// RTK fixed and RTK float. Any other integer, such as 0 or 3, still calls
					// SetQuality with fqUnknown.
					GPSFixQuality fq = GPSFixQuality.fqUnknown;
					if (m_ModelBrand == ModelBrand.D302RTK)
					{
						if (objValue is Java.Lang.Integer)
						{
							switch (Convert.ToInt32(objValue))
							{
								case 1:
									fq = GPSFixQuality.fqAutonomous;
									break;
								case 2:
									fq = GPSFixQuality.fqDGPS;
									break;
								case 4:
									fq = GPSFixQuality.fqRTKFixed;
									break;
								case 5:
									fq = GPSFixQuality.fqRTKFloat;
									break;
							}
							SetQuality(fq, 0);
						}
					}
				}
			}
		}

		//D302-RTK model
		private void Extract_QualityHRMSAndVRMS(Android.Locations.Location location)
		{
			string sKeyHRMS;
			string sKeyVRMS;
			Java.Lang.Object objValueHRMS = null;
			Java.Lang.Object objValueVRMS = null;
			float fValueHRMS = 0f;
			float fValueVRMS = 0f;

			if (m_dictExtraValues.TryGetValue(ID_HRMS, out sKeyHRMS))
			{
				objValueHRMS = location.Extras.Get(sKeyHRMS);
				if (objValueHRMS != null && objValueHRMS is Java.Lang.Float)
				{
					fValueHRMS = (float)Convert.ToDouble(objValueHRMS);
				}
			}

			if (m_dictExtraValues.TryGetValue(ID_VRMS, out sKeyVRMS))
			{
				objValueVRMS = location.Extras.Get(sKeyVRMS);
				if (objValueVRMS != null && objValueVRMS is Java.Lang.Float)
				{
					fValueVRMS = (float)Convert.ToDouble(objValueVRMS);
				}
			}

			// SetRMS runs when either extra is present, even if it was not a Float. A missing or
			// non-Float value is passed as 0, and the X and Y RMS are always passed as 0.
			if (objValueHRMS != null || objValueVRMS != null)
			{
				SetRMS(0f, 0f, fValueHRMS, fValueVRMS);
			}
		}

		//D302-RTK model
		private void Extract_QualityUTCTime(Android.Locations.Location location)
		{
			string sKey;
			if (m_dictExtraValues.TryGetValue(ID_UTCTIME, out sKey))
			{
				Java.Lang.Object objValue = location.Extras.Get(sKey);
				if (objValue != null && objValue is Java.Lang.Float)
				{
					if (m_ModelBrand == ModelBrand.D302RTK)
					{
						// The Float is rounded to a whole number and added as milliseconds to the
						// DateTime constructed on the next line. A value of 1000 gives one second
						// after it.
						Int64 lDifSince1900Milis = Convert.ToInt64(objValue);
						DateTime dtUTCDate = new DateTime(1970, 1, 1).AddMilliseconds(lDifSince1900Milis);
						SetUTCTime(dtUTCDate);
					}
				}
			}
		}

		//D302-RTK model
		private void Extract_Satellites(Android.Locations.Location location)
		{
			string sKeyIDSatellites;
			string sKeyElevSatellites;
			string sKeyAzmSatellites;
			string sKeySnrSatellites;
			string sKeyUseSatellites;

			// Satellites are read only on a D302-RTK and only when all five key names are in the
			// dictionary.
			if (m_ModelBrand == ModelBrand.D302RTK &&
				m_dictExtraValues.TryGetValue(ID_SATELLITES_ID, out sKeyIDSatellites) &&
				m_dictExtraValues.TryGetValue(ID_SATELLITES_ELEV, out sKeyElevSatellites) &&
				m_dictExtraValues.TryGetValue(ID_SATELLITES_AZM, out sKeyAzmSatellites) &&
				m_dictExtraValues.TryGetValue(ID_SATELLITES_SNR, out sKeySnrSatellites) &&
				m_dictExtraValues.TryGetValue(ID_SATELLITES_USE, out sKeyUseSatellites))
			{
				Java.Lang.Object objValueIDSatellites = location.Extras.Get(sKeyIDSatellites);
				Java.Lang.Object objValueElevSatellites = location.Extras.Get(sKeyElevSatellites);
				Java.Lang.Object objValueAzmSatellites = location.Extras.Get(sKeyAzmSatellites);
				Java.Lang.Object objValueSnrSatellites = location.Extras.Get(sKeySnrSatellites);
				Java.Lang.Object objValueUseSatellites = location.Extras.Get(sKeyUseSatellites);

				// All five extras must be present. They are cast to arrays and read in parallel by
				// index, with the ID array's length driving the loop, so each other array needs at
				// least that many entries.
				if (objValueIDSatellites != null &&
					objValueElevSatellites != null &&
					objValueAzmSatellites != null &&
					objValueSnrSatellites != null &&
					objValueUseSatellites != null)
				{
					int[] arrayIDSatellites = (int[])objValueIDSatellites;
					double[] arrayElevSatellites = (double[])objValueElevSatellites;
					double[] arrayAzmSatellites = (double[])objValueAzmSatellites;
					int[] arraySnrSatellites = (int[])objValueSnrSatellites;
					bool[] arrayUseSatellites = (bool[])objValueUseSatellites;

					SatelliteType type;
					for (int i = 0; i < arrayIDSatellites.Length; i++)
					{
						// The raw ID is shifted by one before the constellation is chosen. Raw 0
						// becomes 1 (GPS), raw 40 becomes 41 (GLONASS), raw 70 becomes 71
						// (Galileo), and raw 100 becomes 101, which falls back to GPS.
						int iIdSatellite = arrayIDSatellites[i] + 1;

						if (iIdSatellite >= 0 && iIdSatellite <= 32)
						{
							type = SatelliteType.stGPS;
						}
						else if (iIdSatellite >= 33 && iIdSatellite <= 59)
						{
							type = SatelliteType.stGLONASS;
						}
						else if (iIdSatellite >= 60 && iIdSatellite <= 90)
						{
							type = SatelliteType.stGALILEO;
						}
						else
						{
							type = SatelliteType.stGPS;
						}

						bool bUsed = arrayUseSatellites[i];
						double dElevation = arrayElevSatellites[i] ;
						double dAzimuth = arrayAzmSatellites[i];
						int iSNR = arraySnrSatellites[i];

						SetSatellite(type, iIdSatellite, bUsed, dAzimuth, dElevation, iSNR);
					}
				}
			}
		}

		/// <summary>
		/// This override also catches RMS values from the NMEA parser path, since
		/// m_nmeaparser_OnRMS calls the virtual SetRMS. When a mock location exists and a position
		/// is available, it converts latitude, longitude and direction to degrees and passes HRMS
		/// as the accuracy.
		/// </summary>
		protected override void SetRMS(float dXRMS, float dYRMS, float dHRMS, float dVRMS)
		{
			base.SetRMS(dXRMS, dYRMS, dHRMS, dVRMS);
			GPSPosition posGPS;
			if ((m_MockLocation != null) && (m_GPSData.GetPosition(out posGPS)))
			{
				m_MockLocation.SetLocation(Core.Utility.RadiansToDegrees(posGPS.Latitude), Core.Utility.RadiansToDegrees(posGPS.Longitude), posGPS.Height, m_GPSData.HRMS, Core.Utility.RadiansToDegrees(m_GPSData.Direction));
			}
		}
	}
}
