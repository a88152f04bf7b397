/*
 * Sets up the receiver as a base station and configures its correction link by sending command
 * strings through SendSetting, with each command built from resource-string prefixes and values in
 * m_gpsProfile. StartBase picks a setup path from m_GNSSModel. StartBaseLegacy builds the message
 * type, base ID, post-processing mountpoint and a degrees-and-decimal-minutes position string,
 * then sends them in a fixed order under a temporary port timeout. GetGprsDeviceCommands and
 * GetExternalRadioCommand choose modem and radio strings by device and model. ConnectMountpoint
 * sets connectingMountpoint while it sends the mountpoint command and waits, then restores the
 * flag.
 */
using App.Gps.Settings;
using MIRITIA.Core;
using System;
using System.Threading;
using Zenith_manager_Android.Profile;
using MIRITIA.Instruments.GPS;
using MIRITIA.Topo.GPS;

namespace Zenith_Manager_Android.GPS
{
	public partial class ZalnolixZenithReceiver : GPS_Nmea
	{
		#region configuration

		/// <summary>
		/// SetCutOff
		/// </summary>
		public override void SetCutOff(int iCutOff)
		{
			// The cutoff integer is written with its default ToString and appended to a
			// resource-string prefix; no range check happens here.
			SendSetting(ResourceStrings.ReadPrefixedString(22006) + iCutOff.ToString());
		}

		/// <summary>
		/// The two init commands are out parameters and always get a value, starting empty. Dial
		/// and hangup are ref parameters, so the caller's values remain unless a branch sets them.
		/// For example, TelitGFU28 sets only the init commands.
		/// </summary>
		private void GetGprsDeviceCommands(out string sModemInitCommand1, out string sModemInitCommand2, 
			ref string sDialCommand, ref string sHangupCommand)
		{
			sModemInitCommand1 = "";
			sModemInitCommand2 = "";

			// A device matching no branch leaves both init commands empty and the dial and hangup
			// values unchanged.
			if (m_gpsProfile.RTKSettings.GPRSDevice == RTKDeviceModel.TelitGFU28)
			{
				sModemInitCommand1 = ResourceStrings.ReadPrefixedString(23405);
				sModemInitCommand2 = ResourceStrings.ReadPrefixedString(21689);
			}
			else if (m_gpsProfile.RTKSettings.GPRSDevice == RTKDeviceModel.Satel3ASGFU14)
			{
				sModemInitCommand1 = ResourceStrings.ReadPrefixedString(23438);
				sModemInitCommand2 = ResourceStrings.ReadPrefixedString(20019);
			}
			else if (m_gpsProfile.RTKSettings.GPRSDevice == RTKDeviceModel.SatelTR1SLR5)
			{
				sModemInitCommand1 = ResourceStrings.ReadPrefixedString(23471);
				sModemInitCommand2 = ResourceStrings.ReadPrefixedString(21689);
			}
			else if (m_gpsProfile.RTKSettings.GPRSDevice == RTKDeviceModel.TelitSLG1)
			{
				sModemInitCommand1 = ResourceStrings.ReadPrefixedString(23502);
				sModemInitCommand2 = ResourceStrings.ReadPrefixedString(23533);
			}
			else if (m_gpsProfile.RTKSettings.GPRSDevice == RTKDeviceModel.CinterionMC75i)
			{
				sModemInitCommand1 = ResourceStrings.ReadPrefixedString(23538);
				sModemInitCommand2 = ResourceStrings.ReadPrefixedString(21933);
			}
			else if (m_gpsProfile.RTKSettings.GPRSDevice == RTKDeviceModel.Zenith25InternalGPRS)
			{
				// Internal GPRS on the two models named here shares its hangup string with
				// Zenith40InternalGPRS. Every other model gets a different hangup string.
				if ((m_GNSSModel == GNSSModel.ZalnolixZenith25PRO) || (m_GNSSModel == GNSSModel.ZalnolixZenith15))
				{
					sModemInitCommand1 = ResourceStrings.ReadPrefixedString(23569);
					sDialCommand = ResourceStrings.ReadPrefixedString(20328);
					sHangupCommand = ResourceStrings.ReadPrefixedString(20409);
				}
				else
				{
					sModemInitCommand1 = ResourceStrings.ReadPrefixedString(23598);
					sDialCommand = ResourceStrings.ReadPrefixedString(20328);
					sHangupCommand = ResourceStrings.ReadPrefixedString(13500);
				}
			}
			else if (m_gpsProfile.RTKSettings.GPRSDevice == RTKDeviceModel.Zenith40InternalGPRS)
			{
				sModemInitCommand1 = ResourceStrings.ReadPrefixedString(23569);
				sDialCommand = ResourceStrings.ReadPrefixedString(20328);
				sHangupCommand = ResourceStrings.ReadPrefixedString(20409);
			}
			else if (m_gpsProfile.RTKSettings.GPRSDevice == RTKDeviceModel.SatelOEM20)
			{
				sModemInitCommand1 = ResourceStrings.ReadPrefixedString(23627);
				sModemInitCommand2 = ResourceStrings.ReadPrefixedString(20409);
				sDialCommand = ResourceStrings.ReadPrefixedString(13500);
				sHangupCommand = ResourceStrings.ReadPrefixedString(9928);
			}
			else if (m_gpsProfile.RTKSettings.GPRSDevice == RTKDeviceModel.MicrohardnL400)
			{
				sModemInitCommand1 = ResourceStrings.ReadPrefixedString(23650);
				sModemInitCommand2 = ResourceStrings.ReadPrefixedString(20409);
				sDialCommand = ResourceStrings.ReadPrefixedString(13500);
				sHangupCommand = ResourceStrings.ReadPrefixedString(9928);
			}
			else if (m_gpsProfile.RTKSettings.GPRSDevice == RTKDeviceModel.Zenith40InternalRadio)
			{
				// A non-empty internalRadioName takes precedence over the resource default as the
				// init command.
				if (internalRadioName.Length > 0)
				{
					sModemInitCommand1 = internalRadioName;
				}
				else
				{
					sModemInitCommand1 = ResourceStrings.ReadPrefixedString(23681);
				}
				sDialCommand = ResourceStrings.ReadPrefixedString(13500);
				sHangupCommand = ResourceStrings.ReadPrefixedString(9928);
			}


			// This check runs after the device chain, so an external radio overwrites all four
			// commands whatever GPRSDevice holds.
			if (m_gpsProfile.RTKSettings.RTKDevice == RTKDevice.rtkRadioExternal)
			{
				sModemInitCommand1 = GetExternalRadioCommand();
				sModemInitCommand2 = ResourceStrings.ReadPrefixedString(20409);
				sDialCommand = ResourceStrings.ReadPrefixedString(9928);
				sHangupCommand = ResourceStrings.ReadPrefixedString(9928);
			}
		}

		/// <summary>
		/// GetExternalRadioCommand
		/// </summary>
		private string GetExternalRadioCommand()
		{
			// The two models listed get one radio command string, and every other model gets the
			// other.
			if ((m_GNSSModel == GNSSModel.ZalnolixZenith16) || (m_GNSSModel == GNSSModel.ZalnolixZenith40))
			{
				return ResourceStrings.ReadPrefixedString(23706);
			}

			return ResourceStrings.ReadPrefixedString(23717);
		}

		/// <summary>
		/// ConnectMountpoint
		/// </summary>
		public override bool ConnectMountpoint(bool bStartLoggingNMEA)
		{
			// bRetValue starts true, so the mountpoint command is always sent and its result
			// becomes the return value.
			bool bRetValue = true;

			// The previous flag value is kept and written back before return, so an outer caller's
			// setting survives this call.
			bool bOldConnectingMountpoint = connectingMountpoint;
			connectingMountpoint = true;

			if (bRetValue)
			{
				// The fields go in the order mountpoint, password and user ID, each separated by
				// the same separator resource.
				bRetValue = SendSetting(ResourceStrings.ReadPrefixedString(22881) + m_gpsProfile.RTKSettings.CurrentMountpoint + ResourceStrings.ReadPrefixedString(13680) + m_gpsProfile.RTKSettings.NTRIPServer.Password + ResourceStrings.ReadPrefixedString(13680) + m_gpsProfile.RTKSettings.NTRIPServer.UserID);
				// This blocks the calling thread for 30 seconds after the send, whether or not it
				// succeeded.
				System.Threading.Thread.Sleep(30000);
			}

			// Polling starts whenever the caller asks, even if the send failed.
			if (bStartLoggingNMEA)
			{
				StartPolling(GPSPollingRequest.prStandard);
			}

			connectingMountpoint = bOldConnectingMountpoint;

			return bRetValue;
		}

		/// <summary>
		/// ConfigureAutonomousMode
		/// </summary>
		public override void ConfigureAutonomousMode()
		{
		}

		/// <summary>
		/// StartBase
		/// </summary>
		public override bool StartBase(string sBaseName, double dAntHeight, 
			GPSPosition posBase, string sPPFile, out bool bErrorOnPPData)
		{
			// These three models take the legacy path, and any other model value goes to
			// StartBaseZenith.
			if ((m_GNSSModel == GNSSModel.ZalnolixZenith15) ||
				(m_GNSSModel == GNSSModel.ZalnolixZenith25) ||
				(m_GNSSModel == GNSSModel.ZalnolixZenith25PRO))
			{
				return StartBaseLegacy(sBaseName, dAntHeight, posBase, sPPFile, out bErrorOnPPData);
			}

			return StartBaseZenith(sBaseName, dAntHeight, posBase, sPPFile, out bErrorOnPPData);
		}

		/// <summary>
		/// StartBaseLegacy
		/// </summary>
		private bool StartBaseLegacy(
			string sBaseName,
			double dAntHeight, 
			GPSPosition posBase,
			string sPPFile,
			out bool bErrorOnPPData)
		{
			// On this path bErrorOnPPData is always false.
			bErrorOnPPData = false;
			// This is read before any setting is sent. It decides whether radioModemCommand runs
			// at the very end.
			bool bRadioCommand = IsRadioCommand();

			// This is the default output port, and the RTKDevice checks further down may replace
			// it.
			string sPort = m_gpsProfile.RTKSettings.GPRSPort.ToString();

			string sMessageType, sMessageName;
			string sGLONASSMessageType;
			string sComPortGLONASS;

			// The message type selects four strings used in the base command. The final else uses
			// the same strings as RTCM3MSM except for sMessageType.
			if (m_gpsProfile.RTKSettings.MessageType == RTKMessageType.CMRPLUS)
			{
				sMessageType = ResourceStrings.ReadPrefixedString(21918);
				sMessageName = ResourceStrings.ReadPrefixedString(8550);
				sGLONASSMessageType = ResourceStrings.ReadPrefixedString(8550);
				sComPortGLONASS = ResourceStrings.ReadPrefixedString(23750);
			}
			else if (m_gpsProfile.RTKSettings.MessageType == RTKMessageType.CMR)
			{
				sMessageType = ResourceStrings.ReadPrefixedString(20028);
				sMessageName = ResourceStrings.ReadPrefixedString(8550);
				sGLONASSMessageType = ResourceStrings.ReadPrefixedString(8550);
				sComPortGLONASS = ResourceStrings.ReadPrefixedString(23757);
			}
			else if (m_gpsProfile.RTKSettings.MessageType == RTKMessageType.RTCM2)
			{
				sMessageType = ResourceStrings.ReadPrefixedString(21923);
				sMessageName = ResourceStrings.ReadPrefixedString(9928);
				sGLONASSMessageType = ResourceStrings.ReadPrefixedString(20019);
				sComPortGLONASS = ResourceStrings.ReadPrefixedString(23776);
			}
			else if (m_gpsProfile.RTKSettings.MessageType == RTKMessageType.AlrinorProprietary)
			{
				sMessageType = ResourceStrings.ReadPrefixedString(8550);
				sMessageName = ResourceStrings.ReadPrefixedString(9928);
				sGLONASSMessageType = ResourceStrings.ReadPrefixedString(8550);
				sComPortGLONASS = ResourceStrings.ReadPrefixedString(23809);
			}
			else if (m_gpsProfile.RTKSettings.MessageType == RTKMessageType.ZalnoLixX)
			{
				sMessageType = ResourceStrings.ReadPrefixedString(21928);
				sMessageName = ResourceStrings.ReadPrefixedString(9928);
				sGLONASSMessageType = ResourceStrings.ReadPrefixedString(8550);
				sComPortGLONASS = ResourceStrings.ReadPrefixedString(23840);
			}
			else if (m_gpsProfile.RTKSettings.MessageType == RTKMessageType.RTCM3MSM)
			{
				sMessageType = ResourceStrings.ReadPrefixedString(21933);
				sMessageName = ResourceStrings.ReadPrefixedString(20325);
				sGLONASSMessageType = ResourceStrings.ReadPrefixedString(8550);
				sComPortGLONASS = ResourceStrings.ReadPrefixedString(23859);
			}
			else
			{
				sMessageType = ResourceStrings.ReadPrefixedString(21923);
				sMessageName = ResourceStrings.ReadPrefixedString(20325);
				sGLONASSMessageType = ResourceStrings.ReadPrefixedString(8550);
				sComPortGLONASS = ResourceStrings.ReadPrefixedString(23859);
			}

			string sBaseID = ResourceStrings.ReadPrefixedString(9928);
			if (m_gpsProfile.RTKSettings.UseBaseID)
			{
				sBaseID = m_gpsProfile.RTKSettings.BaseID;
			}

			// The PP mountpoint defaults to the base ID. When PP logging is on and a file name is
			// given, the name is used instead. Names longer than 30 characters are cut to their
			// first 16, and spaces become underscores, so "Site A" becomes "Site_A".
			string sPPMountpoint = sBaseID;
			if (m_gpsProfile.GPSSettings.LogDataPP)
			{
				if (sPPFile.Length > 0)
				{
					sPPMountpoint = sPPFile;
					if (sPPMountpoint.Length > 30)
						sPPMountpoint = sPPMountpoint.Substring(0, 16);
					sPPMountpoint = sPPMountpoint.Replace(' ', '_');
				}
			}

			// position
			string sPos;
			double dBaseDegrees, dBaseMinutes, dBaseSeconds;
			string sNS;

			// The seconds are folded into decimal minutes. For example, 45°30'36" gives 30 + 36/60
			// = 30.6 minutes. Math.Abs strips the degrees' sign, and a prefix resource marks
			// negative values. Latitude degrees are padded to 2 digits and minutes to 12
			// characters.
			Utility.RadiansToDMS(posBase.Latitude, 9, out dBaseDegrees, out dBaseMinutes, out dBaseSeconds);
			dBaseMinutes = dBaseMinutes + (dBaseSeconds / 60);
			if (posBase.Latitude < 0)
			{
				sNS = ResourceStrings.ReadPrefixedString(6601);
			}
			else
			{
				sNS = "";
			}            
			// The minutes use the StringConverter.nfs.nfi number format, and the degrees use the
			// default format.
			sPos = sNS + Math.Abs(dBaseDegrees).ToString(ResourceStrings.ReadPrefixedString(23884)).PadLeft(2, '0') + dBaseMinutes.ToString(ResourceStrings.ReadPrefixedString(11365), StringConverter.nfs.nfi).PadLeft(12, '0');

			Utility.RadiansToDMS(posBase.Longitude, 9, out dBaseDegrees, out dBaseMinutes, out dBaseSeconds);
			dBaseMinutes = dBaseMinutes + (dBaseSeconds / 60);
			if (posBase.Longitude < 0)
			{
				sNS = ResourceStrings.ReadPrefixedString(6601);
			}
			else
			{
				sNS = "";
			}
            // Longitude degrees are padded to 3 digits. It is joined to the latitude with the
            // separator resource.
            sPos = sPos + ResourceStrings.ReadPrefixedString(13680) + sNS + Math.Abs(dBaseDegrees).ToString(ResourceStrings.ReadPrefixedString(23884)).PadLeft(3, '0') + dBaseMinutes.ToString(ResourceStrings.ReadPrefixedString(11365), StringConverter.nfs.nfi).PadLeft(12, '0');         
            // Height is appended last, using the same format resource as the antenna height.
            sPos = sPos + ResourceStrings.ReadPrefixedString(13680) + posBase.Height.ToString(ResourceStrings.ReadPrefixedString(2140), StringConverter.nfs.nfi);
            
			// The shortened timeout covers every send below. ResetTimeout restores it, and there
			// is no early return before that call.
			m_Port.SetTimeoutTemporary(20);
			bool bRetValue = true;

			// The antenna height goes out in two commands with different prefixes and the same
			// suffix, followed by a fixed command. None of these results affect the return value.
			bool bResult = SendSetting(ResourceStrings.ReadPrefixedString(21293) + dAntHeight.ToString(ResourceStrings.ReadPrefixedString(2140), StringConverter.nfs.nfi) + ResourceStrings.ReadPrefixedString(21320));
			SendSetting(ResourceStrings.ReadPrefixedString(21325) + dAntHeight.ToString(ResourceStrings.ReadPrefixedString(2140), StringConverter.nfs.nfi) + ResourceStrings.ReadPrefixedString(21320));
			bResult = SendSetting(ResourceStrings.ReadPrefixedString(22229));
						
			// configure the correct port
			if (m_gpsProfile.RTKSettings.RTKDevice == RTKDevice.rtkRadioExternal)
			{
				sPort = ResourceStrings.ReadPrefixedString(9928);
			}
			else if (m_gpsProfile.RTKSettings.RTKDevice == RTKDevice.rtkRadioInternal)
			{
				sPort = ResourceStrings.ReadPrefixedString(13500);
			}
			else if ((m_gpsProfile.RTKSettings.RTKDevice == RTKDevice.rtkGPRSInternal) &&
					 (m_gpsProfile.RTKSettings.NTRIPServer.NetworkMode == NetworkMode.CSD))
			{
				sPort = ResourceStrings.ReadPrefixedString(20328);
			}
			else if ((m_gpsProfile.RTKSettings.RTKDevice == RTKDevice.rtkGPRSInternal) &&
				     (m_gpsProfile.RTKSettings.NTRIPServer.NetworkMode == NetworkMode.Disabled))
			{
				sPort = ResourceStrings.ReadPrefixedString(23889);
			}

			if (bRetValue)
			{
				// The main base command carries port, message type, base ID, PP mountpoint,
				// GLONASS message type, message name, position and GLONASS port, in that order. A
				// 5-second wait follows a send.
				bRetValue = SendSetting(ResourceStrings.ReadPrefixedString(23896) + sPort + ResourceStrings.ReadPrefixedString(13680) + sMessageType + ResourceStrings.ReadPrefixedString(13680) + sBaseID + ResourceStrings.ReadPrefixedString(13680) + sPPMountpoint + ResourceStrings.ReadPrefixedString(23927) + sGLONASSMessageType + ResourceStrings.ReadPrefixedString(13680) + sMessageName + ResourceStrings.ReadPrefixedString(13680) + sPos + ResourceStrings.ReadPrefixedString(23934) + sComPortGLONASS);
				System.Threading.Thread.Sleep(5000);
			}

			// Internal GPRS opens a data connection unless the network mode is CSD.
			if (bRetValue && m_gpsProfile.RTKSettings.RTKDevice == RTKDevice.rtkGPRSInternal &&
				m_gpsProfile.RTKSettings.NTRIPServer.NetworkMode != NetworkMode.CSD)
			{
				ConnectGPRS();
			}

			if (bRetValue && m_gpsProfile.RTKSettings.RTKDevice == RTKDevice.rtkRadioExternal)
			{
				// The external radio is set up on the port chosen above, with the model's radio
				// command and the profile's radio channel.
				string sRadioCommand = GetExternalRadioCommand();
				SendSetting(ResourceStrings.ReadPrefixedString(23051) + sPort + ResourceStrings.ReadPrefixedString(13680) + sRadioCommand + ResourceStrings.ReadPrefixedString(22830) + m_gpsProfile.RTKSettings.RadioChannel.ToString());
			}

			// log PP data
			if (m_gpsProfile.GPSSettings.LogDataPP)
			{
				// The logging rate is set before file logging starts. bLoggingError is not passed
				// back, and bErrorOnPPData stays false.
				if (sPPFile.Length > 0)
				{
					SetLoggingRate(m_gpsProfile.GPSSettings.LoggingRate);
					bool bLoggingError;
					StartFileLogging(false, sPPFile, out bLoggingError);
				}
			}

			if (bRetValue)
			{
				// In either radio mode, the position is sent again with another prefix, and that
				// result becomes the return value.
				if (m_gpsProfile.RTKSettings.RTKDevice == RTKDevice.rtkRadioInternal ||
					m_gpsProfile.RTKSettings.RTKDevice == RTKDevice.rtkRadioExternal)
				{
					bRetValue = SendSetting(ResourceStrings.ReadPrefixedString(23949) + sPos);
				}
			}

			ResetTimeout();

			// This runs after the timeout is restored, and it runs even when bRetValue is false.
			if (bRadioCommand)
			{
				radioModemCommand();
			}


			return bRetValue;
		}
		#endregion
	}
}
