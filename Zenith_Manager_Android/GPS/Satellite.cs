using System;

using MIRITIA.Core;
using MIRITIA.Components;

namespace Zenith_Manager_Android.GPS
{
	/// <summary>
	/// This class represents one satellite
	/// </summary>
	public class Satellite : Java.Lang.Object
	{
		public Satellite ()
		{
			SVNumber = 0;
			Azimut = 0.0f;
			Elevation = 0.0f;
			Signal = 0;
			Fixed = false;
			Tracked = false;
			Type = SatelliteType.stGPS;
			Updated = false;
			Changed = false;
			ChangedSkyPlot = false;
		}

		/// <summary>
		/// Optional hook. If it is set before the first text lookup, LoadStrings uses the array it
		/// returns instead of the built-in texts.
		/// </summary>
		public static OnLanguageStringsEventHandler ProcLanguageLoadStrings;

		#region Properties

		/// <summary>
		/// SV number
		/// </summary>
		public short SVNumber;

		/// <summary>
		/// Azimuth to satellite in radians
		/// </summary>
		public float Azimut;

		/// <summary>
		/// Elevation to satellite in radians
		/// -PI / 2  PI / 2
		/// </summary>
		public float Elevation;

		/// <summary>
		/// Current signal Level
		/// </summary>
		public short Signal;

		/// <summary>
		/// Satellite fixed
		/// </summary>
		public bool Fixed;

		/// <summary>
		/// Satellite tracked
		/// </summary>
		public bool Tracked;

		/// <summary>
		/// Satellite type
		/// </summary>
		public SatelliteType Type;

		/// <summary>
		/// Updated in this processing step
		/// </summary>
		public bool Updated;

		/// <summary>
		/// Satellite informations changed
		/// </summary>
		public bool Changed;

		/// <summary>
		/// Satellite informations for Level changed
		/// </summary>
		public bool ChangedSkyPlot;

		#endregion

		/// <summary>
		/// Define strings to show
		/// </summary>
		public static string[] strList = null;

		#region Public Methods

		/// <summary>
		/// Reset data for SV
		/// </summary>
		public void Reset ()
		{
			Azimut = 0.0f;
			Elevation = 0.0f;
			Signal = 0;
			Fixed = false;
			Tracked = false;
			Updated = false;
			Changed = false;
			ChangedSkyPlot = false;
		}

		/// <summary>
		/// Loads the strings to show
		/// </summary>
		internal static void LoadStrings ()
		{
			// Strings load only once. Setting the hook later has no effect. A replacement array
			// must keep the same order and hold at least 32 entries, because index 31 is read.
			if (strList == null) {
				if (ProcLanguageLoadStrings != null) {
					strList = ProcLanguageLoadStrings ();
				} else {
					// Layout: 0-3 system names, 4-18 compass points, 19-23 elevation bands, 24-29
					// signal bands, 30 BeiDou, 31 the compass point SW.
					strList = new string[] {
						"GPS",
						"GLONASS",
						"GALILEO",
						"SBAS",

						"N",
						"NNO",
						"NO",
						"ONO",
						"O",
						"OSO",
						"SO",
						"SSO",
						"S",
						"SSW",
						"WSW",
						"W",
						"WNW",
						"NW",
						"NNW",

						"---",
						"-20",
						"-40",
						"-60",
						"-80",

						"---",
						"WEAK",
						"POOR",
						"NORMAL",
						"GOOD",
						"STRONG",

						"BEIDOU",

						"SW"
					};
				}
			}
		}

		/// <summary>
		/// Returns the satellite type in text
		/// </summary>
		public static string GetSatType (SatelliteType satType)
		{
			LoadStrings ();

			if (satType == SatelliteType.stGPS) {
				return strList [0];
			} else if (satType == SatelliteType.stGLONASS) {
				return strList [1];
			} else if (satType == SatelliteType.stGALILEO) {
				return strList [2];
			} else if (satType == SatelliteType.stSBAS) {
				return strList [3];
			} else if (satType == SatelliteType.stBEIDOU) {
				return strList [30];
			}
			// Any other satellite type gives an empty string.
			return "";
		}
		/// <summary>
		/// Returns the Azimut in text
		/// </summary>
		public static string GetAzimuthText (float dAzimuthRad, bool bLevel)
		{
			LoadStrings ();
			string sRet = "";
			// Example: 1.5708 rad is 90 degrees, which falls in 78.75..101.25 and picks index 8.
			double dAzimth = dAzimuthRad * 180 / System.Math.PI;
			// Each sector spans 22.5 degrees around a compass point, and north wraps around 0. An
			// angle below 0 or at 360 and above matches no branch, so the text stays empty.
			if (dAzimth >= 360 - 11.25 & dAzimth < 360 | dAzimth >= 0 & dAzimth <= 11.25) {
				sRet = strList [4];
			} else if (dAzimth >= 11.25 & dAzimth < 33.75) {
				sRet = strList [5];
			} else if (dAzimth >= 33.75 & dAzimth < 56.25) {
				sRet = strList [6];
			} else if (dAzimth >= 56.25 & dAzimth < 78.75) {
				sRet = strList [7];
			} else if (dAzimth >= 78.75 & dAzimth < 101.25) {
				sRet = strList [8];
			} else if (dAzimth >= 101.25 & dAzimth < 123.75) {
				sRet = strList [9];
			} else if (dAzimth >= 123.75 & dAzimth < 146.25) {
				sRet = strList [10];
			} else if (dAzimth >= 146.25 & dAzimth < 168.75) {
				sRet = strList [11];
			} else if (dAzimth >= 168.75 & dAzimth < 191.25) {
				sRet = strList [12];
			} else if (dAzimth >= 191.25 & dAzimth < 213.75) {
				sRet = strList [13];
			} else if (dAzimth >= 213.75 & dAzimth < 236.25) {
				sRet = strList [31];
			} else if (dAzimth >= 236.25 & dAzimth < 258.75) {
				sRet = strList [14];
			} else if (dAzimth >= 258.75 & dAzimth < 281.25) {
				sRet = strList [15];
			} else if (dAzimth >= 281.25 & dAzimth < 303.75) {
				sRet = strList [16];
			} else if (dAzimth >= 303.75 & dAzimth < 326.25) {
				sRet = strList [17];
			} else if (dAzimth >= 326.25 & dAzimth < 348.75) {
				sRet = strList [18];
			}
			if (bLevel) {
				sRet += " (" + StringConverter.AngleToString (dAzimuthRad, AngleType.atDegree, AngleDirection.adNone, 0, false, false) + "\u00B0)";
			}
			return sRet;
		}
		/// <summary>
		/// Returns the Elevation in text
		/// </summary>
		public static string GetElevationText (float dElevation, bool bLevel)
		{
			LoadStrings ();
			string sRet = "";
			// The bands are below 0, 0-30, 30-60, 60-80, and 80 degrees and up. PI / 2.25 is 80
			// degrees.
			if (dElevation < 0.0f) {
				sRet = strList[19];
			} else if (dElevation < System.Math.PI / 6) {
				sRet = strList[20];
			} else if (dElevation < System.Math.PI / 3) {
				sRet = strList[21];
			} else if (dElevation < System.Math.PI / 2.25 /* 80 Grad */) {
				sRet = strList[22];
			} else {
				sRet = strList[23];
			}
			if (bLevel) {
				sRet += " (" + StringConverter.AngleToString (dElevation, AngleType.atDegree, AngleDirection.adNone, 0, false, false) + "\u00B0)";
			}
			return sRet;
		}

		/// <summary>
		/// Returns the Signal in color array value and text
		/// </summary>
		public static void GetSignalLevelText(float signal, ref int level, ref string sLevel, bool bLevel)
		{
			LoadStrings ();
			// The signal is split into 10 dB-Hz steps, and level rises in steps of 20. Example: 35
			// gives level 80 and index 28. Zero or negative gives level 10.
			if (signal <= 0f) {
				level = 10;
				sLevel = strList[24];
			} else if (signal <= 10.0f) {
				level = 20;
				sLevel = strList[25];
			} else if (signal <= 20.0f) {
				level = 40;
				sLevel = strList[26];
			} else if (signal <= 30.0f) {
				level = 60;
				sLevel = strList[27];
			} else if (signal <= 40.0f) {
				level = 80;
				sLevel = strList[28];
			} else {
				level = 100;
				sLevel = strList[29];
			}
			if (bLevel) {
				// Example: 35.4 is shown as " (35 dB-Hz)".
				sLevel += " (" + signal.ToString ("0") + " dB-Hz)";
			}
		}

		#endregion
	}
}
