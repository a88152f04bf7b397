using System;

using Android.Content;

using App.Gps.Settings;
using MIRITIA.Communication;
using MIRITIA.Core;
using MIRITIA.Instruments.GPS;
using MIRITIA.Topo.GPS;
using Zenith_manager_Android.Profile;

namespace Zenith_Manager_Android.GPS
{
    /// <summary>
    /// Core of the receiver driver: connection, the request/answer path (SendQuery, SendSetting and
    /// the answer end check), the receiver identity and the RTK link set-up the other parts call.
    /// </summary>
    public partial class ZalnolixZenithReceiver : GPS_Nmea
    {
        private bool m_bAbort;
        private string logFileName = "";
        private string internalRadioName = "";
        private bool connectingMountpoint;
        private bool downloadPollingPaused;
        private bool isDownloadPending;
        private bool m_bRequestMode;
        private PortType m_communicationTypeUsed;
        private string m_sPendingCommand = "";

        /// <summary>
        /// The model is the one the caller knows (the device name or the last connection) until the
        /// receiver reports its own.
        /// </summary>
        public ZalnolixZenithReceiver(Context context, InstrumentProfileGPS profile, GNSSModel model)
            : base(context, profile, new BubblePosition(), false)
        {
            m_GNSSModel = model;
        }

        /// <summary>
        /// Opens the port, then reads model, serial and firmware; the receiver counts as connected
        /// once the port is open.
        /// </summary>
        protected override void StartDeviceConnection()
        {
            m_bConnecting = true;
            m_bConnected = false;
            sentAntennaHeight = null;
            m_communicationTypeUsed = m_gpsProfile.ComSettings.PortType;
            m_bOpenPort = OpenPort();
            if (m_bOpenPort)
            {
                m_Port.AutoReconnect = true;
                m_bConnected = true;
                GetModelSerialAndFirmware();
                GPSConnected(ModelName);
            }
            else
            {
                GPSNotFound();
                ResetAllData();
            }
            DeviceConnectionCompleted();
            m_bConnecting = false;
        }

        public void Abort()
        {
            m_bAbort = true;
            if (m_Port != null)
                m_Port.Abort2();
        }

        #region Request / answer

        /// <summary>
        /// Sends one command line and returns the receiver's answer line (the stream's NMEA lines
        /// received meanwhile are left out). False when no answer came.
        /// </summary>
        private bool SendQuery(string sCommand, out string sAnswer)
        {
            byte[] data;
            return SendQuery(sCommand, out sAnswer, out data);
        }

        private readonly object m_QueryLock = new object();

        /// <summary>
        /// One query at a time: the timer's checks and the screens' tasks share the link, whose port
        /// refuses a second waiting command.
        /// </summary>
        private bool SendQuery(string sCommand, out string sAnswer, out byte[] data)
        {
            lock (m_QueryLock)
            {
                sAnswer = "";
                data = new byte[0];
                if (m_Port == null || !m_Port.IsOpen)
                    return false;

                m_sPendingCommand = sCommand;
                SendMessagge(sCommand, false);
                string sReceived;
                bool bOk = m_Port.SendCommand(sCommand + Common.CR, out sReceived, out data);
                if (bOk)
                {
                    int iStart = FindAnswerLine(sReceived);
                    if (iStart >= 0)
                    {
                        int iEnd = sReceived.IndexOfAny(new char[] { '\r', '\n' }, iStart);
                        sAnswer = iEnd >= 0 ? sReceived.Substring(iStart, iEnd - iStart) : sReceived.Substring(iStart);
                        // The binary part of a file transfer is taken from the answer's first byte.
                        byte[] payload = new byte[data.Length - iStart];
                        Array.Copy(data, iStart, payload, 0, payload.Length);
                        data = payload;
                    }
                    else
                    {
                        bOk = false;
                    }
                }
                ReceiveMessagge(sAnswer, !bOk || sAnswer.IndexOf("FAILED") >= 0);
                return bOk;
            }
        }

        /// <summary>
        /// A setting is accepted when the receiver answers without FAILED.
        /// </summary>
        private bool SendSetting(string sCommand)
        {
            string sAnswer;
            return SendQuery(sCommand, out sAnswer) && sAnswer.IndexOf("FAILED") < 0;
        }

        /// <summary>
        /// Start of the answer in the received text: the first whole line that begins with '!' or
        /// repeats the command's first field. -1 while there is none.
        /// </summary>
        private int FindAnswerLine(string sReceived)
        {
            string sKey = m_sPendingCommand.Split(',')[0];
            int iPos = 0;
            while (iPos < sReceived.Length)
            {
                int iEnd = sReceived.IndexOfAny(new char[] { '\r', '\n' }, iPos);
                if (iEnd < 0)
                    return -1;
                string sLine = sReceived.Substring(iPos, iEnd - iPos);
                if (sLine.StartsWith("!") || (sKey.Length > 0 && sLine.StartsWith(sKey)))
                    return iPos;
                iPos = iEnd + 1;
            }
            return -1;
        }

        protected override bool m_Port_OnCheckEndReceive(byte[] data, int iLength)
        {
            return FindAnswerLine(StringConverter.ByteArrayToString(data, iLength)) >= 0;
        }

        /// <summary>
        /// End check while a log file chunk is downloaded: the answer's field 6 gives the number of
        /// bytes that follow its comma, so the chunk is complete once that many bytes are in.
        /// </summary>
        private bool ZalnolixZenithReceiver_OnCheckEndReceive(byte[] data, int iLength)
        {
            string sReceived = StringConverter.ByteArrayToString(data, iLength);
            int iStart = FindAnswerLine(sReceived);
            if (iStart < 0)
                return false;
            string sAnswer = sReceived.Substring(iStart);
            if (sAnswer.IndexOf("FAILED") >= 0)
                return true;
            string[] arrData = sAnswer.Split(new char[] { ',' }, 8);
            if (arrData.Length < 8)
                return false;
            return arrData[7].Length >= StringConverter.StringToInt(arrData[6]);
        }

        private bool RequestModesON()
        {
            if (m_bPollingActive && !m_bRequestMode)
            {
                StopDataStream();
                m_bRequestMode = true;
                return true;
            }
            return false;
        }

        private void RequestModesOFF()
        {
            m_bRequestMode = false;
            StartDataStream(m_pollRequest, false);
        }

        /// <summary>
        /// The position stream is read while polling runs; stopping it keeps the frames out of the
        /// answers to the commands that follow.
        /// </summary>
        private void StopDataStream()
        {
            downloadPollingPaused = m_bPollingActive;
            StopPolling();
        }

        private void StartDataStream(GPSPollingRequest polReq, bool bForce)
        {
            if (bForce || downloadPollingPaused)
            {
                downloadPollingPaused = false;
                StartPolling(polReq);
            }
        }

        #endregion

        #region Identity

        /// <summary>
        /// Reads model, serial and firmware: "!OK,!tag,model,serial,firmware". A model name that
        /// names a GNSSModel (e.g. Zenith40 is ZalnolixZenith40) sets ModelID.
        /// </summary>
        private bool GetModelSerialAndFirmware()
        {
            string sAnswer;
            if (SendQuery(Utils.GetPlatformLanguageTag(TLngTags.lngQueryReceiverInfo), out sAnswer))
            {
                string[] v = sAnswer.Split(',');
                if (v.Length >= 5 && v[0] == "!OK")
                {
                    m_ModelName = v[2];
                    m_sSerial = v[3];
                    m_sFirmware = v[4];
                    GNSSModel model;
                    if (Enum.TryParse("Zalnolix" + m_ModelName, true, out model))
                        m_GNSSModel = model;
                    return true;
                }
            }
            return false;
        }

        public override string SerialReceiver
        {
            get
            {
                if (m_sSerial.Length == 0 && m_bConnected)
                    GetModelSerialAndFirmware();
                return m_sSerial;
            }
        }

        public override bool? SystemGNSSAsRover
        {
            get { return ReadFlagStatus(); }
        }

        private bool GetAntennaHeight(out double dHeight)
        {
            dHeight = 0;
            string sAnswer;
            if (SendQuery(Utils.GetPlatformLanguageTag(TLngTags.lngQueryAntennaHeight), out sAnswer))
            {
                string[] v = sAnswer.Split(',');
                if (v.Length >= 3 && v[0] == "!OK")
                {
                    bool bError;
                    dHeight = StringConverter.StringToDouble(v[2], out bError);
                    return !bError;
                }
            }
            return false;
        }

        private double? sentAntennaHeight;

        /// <summary>
        /// Read from the receiver, else the height last sent in this connection; a new value is sent
        /// with the two antenna-height settings that StartBaseLegacy uses.
        /// </summary>
        public override double? AntennaHeight
        {
            get
            {
                double dHeight;
                if (GetAntennaHeight(out dHeight))
                    return dHeight;
                return sentAntennaHeight;
            }
            set
            {
                if (value.HasValue)
                {
                    string sHeight = value.Value.ToString(ResourceStrings.ReadPrefixedString(2140), StringConverter.nfs.nfi);
                    SendSetting(ResourceStrings.ReadPrefixedString(21293) + sHeight + ResourceStrings.ReadPrefixedString(21320));
                    SendSetting(ResourceStrings.ReadPrefixedString(21325) + sHeight + ResourceStrings.ReadPrefixedString(21320));
                    m_GPSData.AntennaHeight = value.Value;
                    sentAntennaHeight = value;
                }
            }
        }

        #endregion

        #region Logging

        /// <summary>
        /// Starts the receiver's data stream into that file (StopFileLogging stops it by name).
        /// </summary>
        public override void StartFileLogging(bool bStatic, string sFileName, out bool bErrorOnPPData)
        {
            base.StartFileLogging(bStatic, sFileName, out bErrorOnPPData);
            logFileName = sFileName;
            bErrorOnPPData = !SendSetting(Utils.GetPlatformLanguageTag(TLngTags.lngStreamStart) + sFileName);
        }

        public override void RestartStaticLogData(string sFileName, DateTime startTime, short iOccupationTime)
        {
            base.RestartStaticLogData(sFileName, startTime, iOccupationTime);
            logFileName = sFileName;
        }

        public override void SetLoggingRate(short iRate)
        {
            SendSetting(Utils.GetPlatformLanguageTag(TLngTags.lngLoggingRate) + iRate.ToString());
        }

        #endregion

        #region RTK link

        private bool IsRadioCommand()
        {
            return m_gpsProfile.RTKSettings.IsRadio();
        }

        /// <summary>
        /// Sends the radio or modem init commands of the configured RTK device.
        /// </summary>
        private void radioModemCommand()
        {
            string sInit1, sInit2;
            string sDial = "", sHangup = "";
            GetGprsDeviceCommands(out sInit1, out sInit2, ref sDial, ref sHangup);
            if (sInit1.Length > 0)
                SendSetting(sInit1);
            if (sInit2.Length > 0)
                SendSetting(sInit2);
        }

        /// <summary>
        /// Applies the profile: cut-off, antenna height, then the RTK link of a rover (the base is
        /// started by StartBase).
        /// </summary>
        private bool ProcessRTKReceiver()
        {
            SetCutOff(m_gpsProfile.GPSSettings.CutOffAngle);
            AntennaHeight = m_gpsProfile.AntennaSettings.Height;
            bool bResult = true;
            if (m_gpsProfile.InstrumentType == InstrumentType.itGPSRover)
            {
                if (IsRadioCommand())
                    radioModemCommand();
                else if (m_gpsProfile.RTKSettings.RTKDevice == RTKDevice.rtkGPRSInternal ||
                         m_gpsProfile.RTKSettings.RTKDevice == RTKDevice.rtkGPRSExternal)
                    bResult = ConnectGPRS();
            }
            return bResult;
        }

        /// <summary>
        /// The newer models start a base with the same sequence as the legacy ones.
        /// </summary>
        private bool StartBaseZenith(string sBaseName, double dAntHeight, GPSPosition posBase, string sPPFile, out bool bErrorOnPPData)
        {
            return StartBaseLegacy(sBaseName, dAntHeight, posBase, sPPFile, out bErrorOnPPData);
        }

        /// <summary>
        /// Internal modem: init and dial commands to the receiver. External modem: the phone opens
        /// the NTRIP caster and forwards the corrections to the receiver.
        /// </summary>
        public override bool ConnectGPRS()
        {
            if (m_gpsProfile.RTKSettings.RTKDevice == RTKDevice.rtkGPRSExternal)
            {
                DisconnectGPRS();
                return OpenNTRIPConnection(m_nmeaparser.LastGGA);
            }
            if (m_gpsProfile.RTKSettings.RTKDevice == RTKDevice.rtkGPRSInternal)
            {
                string sInit1, sInit2;
                string sDial = "", sHangup = "";
                GetGprsDeviceCommands(out sInit1, out sInit2, ref sDial, ref sHangup);
                bool bOk = true;
                if (sInit1.Length > 0)
                    bOk = SendSetting(sInit1);
                if (bOk && sInit2.Length > 0)
                    bOk = SendSetting(sInit2);
                if (bOk && sDial.Length > 0)
                    bOk = SendSetting(sDial);
                return bOk && ConnectMountpoint(false);
            }
            return false;
        }

        public override void DisconnectGPRS()
        {
            if (m_gpsProfile.RTKSettings.RTKDevice == RTKDevice.rtkGPRSExternal)
            {
                StopReceiveNTRIPCorrections();
            }
            else if (m_gpsProfile.RTKSettings.RTKDevice == RTKDevice.rtkGPRSInternal)
            {
                string sInit1, sInit2;
                string sDial = "", sHangup = "";
                GetGprsDeviceCommands(out sInit1, out sInit2, ref sDial, ref sHangup);
                if (sHangup.Length > 0)
                    SendSetting(sHangup);
            }
        }

        /// <summary>
        /// The mount points of the profile's NTRIP caster, from the caster's source table (read as
        /// for an external modem: the receiver modem's own query is not known here).
        /// </summary>
        public override bool GetMountpointList(bool bFullSetup, System.Collections.Generic.List<Mountpoint> lst, bool bFastMode)
        {
            lst.Clear();
            m_sLastErrorMessage = "";
            DownloadNTRIPMountpointsList(lst);
            return lst.Count > 0;
        }

        /// <summary>
        /// External modem: the phone's NTRIP link runs. Internal modem: the receiver reports its
        /// modem running.
        /// </summary>
        public override bool IsConnectedGPRS()
        {
            bool bRunning, bLoggedIn, bOperational, bCharging;
            if (m_gpsProfile.RTKSettings.RTKDevice == RTKDevice.rtkGPRSInternal)
            {
                GetOutputFlags(out bRunning, out bLoggedIn, out bOperational, out bCharging);
                return bRunning;
            }
            return IsReceivingNTRIPCorrections();
        }

        protected override void ntrip_OnCorrections(byte[] buffer)
        {
            if (buffer.Length > 0 && m_Port != null)
            {
                m_Port.SendDataDirect(buffer);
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

        #endregion
    }
}
