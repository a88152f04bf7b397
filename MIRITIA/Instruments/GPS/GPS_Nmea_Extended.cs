/*
 * Adds NTRIP correction support to the NMEA receiver for profiles whose RTK device is external
 * GPRS. Connection follows the base sequence and also opens NTRIP when the port is Bluetooth and
 * no session exists. The latest GGA sentence from the parser is sent to the caster, and
 * corrections are forwarded to the receiver through the same port.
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
	public class GPS_Nmea_Extended : GPS_Nmea
	{
		public GPS_Nmea_Extended(global::Android.Content.Context context, InstrumentProfileGPS profile, BubblePosition bubblePos, bool autoPolling) :
			base(context, profile, bubblePos, autoPolling) {}

		// SOBREESCRITO PARA AÑADIR LA CONEXIÓN GPRS EN DISPOSITIVOS CON BLUETOOTH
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
				m_nmeaparser.AllGGA = (m_Port.Port == PortType.ptALRINOR_TCP);
			}

			if (m_bOpenPort)
			{
				m_bConnected = true;
				GPSConnected("NMEA");

				if (m_autoPolling)
				{
					StartPolling(m_pollRequest);
				}

				// GPRS starts automatically only for external GPRS profiles on a Bluetooth port
				// with no existing NTRIP session, which avoids opening a second session.
				if (GPSProfile.RTKSettings.RTKDevice == RTKDevice.rtkGPRSExternal
					&& m_Port as Bluetooth != null && m_ntrip == null)
				{
					ConnectGPRS();
				}

			}
			else
			{
				GPSNotFound();
				ResetAllData();
			}
			DeviceConnectionCompleted();

			m_bConnecting = false;

		}

		/// <summary>
		/// Any existing NTRIP session is closed before a new one is opened with the parser's latest
		/// GGA sentence. Other RTK device types return false.
		/// </summary>
		public override Boolean ConnectGPRS()
		{
			if (GPSProfile.RTKSettings.RTKDevice == RTKDevice.rtkGPRSExternal)
			{
				DisconnectGPRS();
				string sGGA = m_nmeaparser.LastGGA;
				return OpenNTRIPConnection(sGGA);
			}
			else
			{
				return false;
			}
		}

		public override void DisconnectGPRS()
		{
			if (GPSProfile.RTKSettings.RTKDevice == RTKDevice.rtkGPRSExternal)
			{
				StopReceiveNTRIPCorrections();
			}
		}

		public override Boolean IsConnectedGPRS()
		{
			bool ret = false;

			if (GPSProfile.RTKSettings.RTKDevice == RTKDevice.rtkGPRSExternal)
			{
				ret = IsReceivingNTRIPCorrections();
			}
			return ret;
		}

		/// <summary>
		/// Each non-empty correction buffer is written straight to the receiver port, and empty
		/// buffers or a missing port are ignored.
		/// </summary>
		protected override void ntrip_OnCorrections(byte[] buffer)
		{
			if (buffer.Length > 0 && m_Port != null)
			{
				m_Port.SendData(buffer);
			}
		}

		protected override string ntrip_OnRequestGGA()
		{
			return m_nmeaparser.LastGGA;
		}

		protected override void ntrip_OnReconnecting()
		{
			GPSReconnecting();
		}


		/// <summary>
		/// The list and the last error are cleared first. The method returns true only when the
		/// download added at least one mountpoint, so non-GPRS profiles always return false.
		/// </summary>
		public override bool GetMountpointList(bool bFullSetup, List<Mountpoint> lst, bool bFastMode)
		{
			lst.Clear();
			m_sLastErrorMessage = "";

			if (GPSProfile.RTKSettings.RTKDevice == RTKDevice.rtkGPRSExternal)
			{
				DownloadNTRIPMountpointsList(lst);
			}

			return (lst.Count > 0);
		}

	}
}
