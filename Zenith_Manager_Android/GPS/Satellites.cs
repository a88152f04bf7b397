/*
 * Keeps a table of satellites indexed by SV number, plus counts of fixed satellites for each
 * system, built from repeated reports. In each processing cycle the caller passes every reported
 * satellite to SetSatellite. SetSatellite creates the slot on first sight, sets the change flags
 * and moves that system's fixed count up or down. ClearUnusedSatellites then closes the cycle for
 * one system: it resets entries not reported since its previous call and rebuilds that system's
 * count. ResetSatellites and ResetSatellitesAll clear entries and counts but keep the Satellite
 * objects.
 */
using System;
using Java.Lang;
using MIRITIA.Core;

namespace Zenith_Manager_Android.GPS
{
	public class Satellites
	{
		public const short MAX_CHANNELS = 300;

		public Satellites ()
		{
			UsedSatellitesGPS = 0;
			UsedSatellitesGLONASS = 0;
			UsedSatellitesForSolution = 0;
			UsedSatellitesSBAS = 0;
			UsedSatellitesBEIDOU = 0;
			UsedSatellitesGALILEO = 0;
		}

		#region Properties

		/// <summary>
		/// Slot i holds SV number i for 1 to MAX_CHANNELS, so index 0 is never used; a slot stays
		/// null until SetSatellite first sees that SV.
		/// </summary>
		public Satellite[] SatelliteList = new Satellite[301 /* Max 300 */];

		public short UsedSatellitesGPS;
		public short UsedSatellitesGLONASS;
		public short UsedSatellitesSBAS;
		public short UsedSatellitesBEIDOU;
		public short UsedSatellitesGALILEO;
		/// <summary>
		/// Only zeroed in this class and not part of the UsedSatellites sum.
		/// </summary>
		public short UsedSatellitesForSolution;

		public short UsedSatellites {
			get {
				// Sum of the five per-system fixed counts, e.g. 7 GPS plus 4 GLONASS gives 11.
				return (short)(UsedSatellitesGPS + UsedSatellitesGLONASS + UsedSatellitesBEIDOU + UsedSatellitesSBAS + UsedSatellitesGALILEO);
			}
        }

		#endregion

		/// <summary>
		/// Reset all
		/// </summary>
		public void ResetSatellitesAll ()
		{
			for (int i = 1; i <= Satellites.MAX_CHANNELS; i++) {
				if (SatelliteList[i] != null) {
					SatelliteList[i].Reset ();
				}
			}
			UsedSatellitesForSolution = 0;
			UsedSatellitesGPS = 0;
			UsedSatellitesGLONASS = 0;
			UsedSatellitesSBAS = 0;
			UsedSatellitesBEIDOU = 0;
			UsedSatellitesGALILEO = 0;
		}

		/// <summary>
		/// Reset selected type
		/// </summary>
		/// <param name="type"></param>
		public void ResetSatellites (SatelliteType type)
		{
			for (int i = 1; i <= Satellites.MAX_CHANNELS; i++) {
				if (SatelliteList[i] != null && SatelliteList[i].Type == type) {
					SatelliteList[i].Reset();
				}
			}
			if (type == SatelliteType.stGPS) {
				UsedSatellitesGPS = 0;
			} else if (type == SatelliteType.stGLONASS) {
				UsedSatellitesGLONASS = 0;
			} else if (type == SatelliteType.stSBAS) {
				UsedSatellitesSBAS = 0;
			} else if (type == SatelliteType.stBEIDOU) {
				UsedSatellitesBEIDOU = 0;
            } else if (type == SatelliteType.stGALILEO) {
				UsedSatellitesGALILEO = 0;
			}
		}

		/// <summary>
		/// Clear unused selected type
		/// </summary>
		/// <param name="type"></param>
		public void ClearUnusedSatellites (SatelliteType type)
		{
			if(type == SatelliteType.stGPS) {
				UsedSatellitesGPS = 0;
			}
			else if (type == SatelliteType.stGLONASS) {
				UsedSatellitesGLONASS = 0;
			}
			else if (type == SatelliteType.stSBAS) {
				UsedSatellitesSBAS = 0;
			}
			else if (type == SatelliteType.stBEIDOU) {
				UsedSatellitesBEIDOU = 0;
			}
			else if (type == SatelliteType.stGALILEO) {
				UsedSatellitesGALILEO = 0;
			}
			// Reset clears Fixed, so an entry missing from this cycle is not counted. Example: GPS
			// SVs 5 and 12 reported with 12 fixed, SV 7 not reported: SV 7 is reset and
			// UsedSatellitesGPS ends at 1.
			for (int i = 1; i <= Satellites.MAX_CHANNELS; i++) {
				if (SatelliteList [i] != null && SatelliteList [i].Type == type) {
					if (!SatelliteList [i].Updated) {
						SatelliteList [i].Reset ();
					}
					// Cleared so each entry must be reported again before the next call to survive
					// it.
					SatelliteList [i].Updated = false;
					if (SatelliteList[i].Fixed) {
						if (type == SatelliteType.stGPS) {
							UsedSatellitesGPS++;
						} else if (type == SatelliteType.stGLONASS) {
							UsedSatellitesGLONASS++;
						} else if (type == SatelliteType.stSBAS) {
							UsedSatellitesSBAS++;
						} else if (type == SatelliteType.stBEIDOU) {
							UsedSatellitesBEIDOU++;
						} else if (type == SatelliteType.stGALILEO) {
							UsedSatellitesGALILEO++;
						}
					}
				}
			}
		}

		/// <summary>
		/// Sets the values for the satellite
		/// </summary>
		/// <param name="type"></param>
		/// <param name="iSV"></param>
		/// <param name="bFixed"></param>
		/// <param name="dAzimut"></param>
		/// <param name="dElevation"></param>
		/// <param name="iSignal"></param>
		public void SetSatellite (SatelliteType type, int iSV, bool bFixed, double dAzimut, double dElevation, int iSignal)
		{
			// Reports with the SV outside 1 to MAX_CHANNELS, or with azimuth, elevation and signal
			// all zero or below, are dropped.
			if (iSV > 0 && iSV <= Satellites.MAX_CHANNELS && (dAzimut > 0 || dElevation > 0 || iSignal > 0)) {
 				Satellite sat =  SatelliteList[iSV];
				if (sat == null) {
					sat = new Satellite ();
					// Type is set only when the slot is created; later reports for this SV with
					// another type still count under the stored type.
					sat.Type = type;
					SatelliteList [iSV] = sat;
				}
				float azNew = (float)dAzimut;
				float elNew = (float)dElevation;
				sat.SVNumber = (short)iSV;
				// Compared before the new values are stored below, so the flags show the
				// difference from the previous report.
				sat.ChangedSkyPlot = ((bFixed != sat.Fixed) || azNew != sat.Azimut || elNew != sat.Elevation);
				sat.Changed = (sat.ChangedSkyPlot || iSignal != sat.Signal);
				sat.Tracked = true;
				sat.Updated = true;
				// The count moves only when Fixed flips, e.g. a new GPS SV reported fixed raises
				// UsedSatellitesGPS from 0 to 1.
				if (sat.Fixed != bFixed) {
					if (sat.Type == SatelliteType.stGPS) {
						if (bFixed) {
							UsedSatellitesGPS++;
						} else {
							UsedSatellitesGPS--;
						}
					}
					else if (sat.Type == SatelliteType.stGLONASS) {
						if (bFixed) {
							UsedSatellitesGLONASS++;
						} else {
							UsedSatellitesGLONASS--;
						}
					}
					else if (sat.Type == SatelliteType.stSBAS) {
						if (bFixed) {
							UsedSatellitesSBAS++;
						} else {
							UsedSatellitesSBAS--;
						}
					}
					else if (sat.Type == SatelliteType.stBEIDOU) {
						if (bFixed) {
							UsedSatellitesBEIDOU++;
						} else {
							UsedSatellitesBEIDOU--;
						}
					}
					else if (sat.Type == SatelliteType.stGALILEO) {
						if (bFixed) {
							UsedSatellitesGALILEO++;
						} else {
							UsedSatellitesGALILEO--;
						}
					}
				}
				sat.Fixed = bFixed;
				sat.Azimut = azNew;
				sat.Elevation = elNew;
				sat.Signal = (short)iSignal;
			}
		}
	}
}
