using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Android.Content;

using MIRITIA.Communication;
using MIRITIA.Core;
using MIRITIA.Instruments.GPS;
using MIRITIA.Topo.GPS;
using Zenith_manager_Android.NTRIP;
using Zenith_manager_Android.Profile;

namespace Zenith_Manager_Android.GPS
{
    /// <summary>
    /// Base of every GNSS receiver driver: owns the port, the receiver data (GPS_Data), the phone-side
    /// NTRIP client and the events the screens subscribe to. Drivers override the device-specific
    /// members; the defaults here answer for a receiver that does not support the feature.
    /// </summary>
    public class GPSReceiver
    {
        public static OnLanguageStringsEventHandlerGPS ProcLanguageLoadStrings;
        public static string[] strList;

        protected Context m_context;
        protected Serial m_Port;
        protected GPS_Data m_GPSData;
        protected InstrumentProfileGPS m_gpsProfile;
        protected bool m_bConnected;
        protected bool m_bConnecting;
        protected bool m_bOpenPort;
        protected bool m_bPollingActive;
        protected GPSPollingRequest m_pollRequest;
        protected NTRIPSocket m_ntrip;
        protected string m_sEndAnswer;
        protected string m_sLastErrorMessage;
        protected bool m_bFileLogging;
        protected bool m_bPointLogging;
        protected MockLocationProvider m_MockLocation;
        protected SetPosition m_SetPosition;

        protected GNSSModel m_GNSSModel;
        protected string m_ModelName;
        protected string m_sSerial;
        protected string m_sFirmware;
        protected double? m_dAntennaHeight;
        protected bool? m_bSystemAsRover;
        protected DateTime m_StartLoggingTime;
        protected short m_iOccupationTime;
        private StreamWriter m_NMEAFile;
        private bool m_bBatteryReported;

        public event OnGPSConnectedEventHandler OnGPSConnected;
        public event OnGPSImpossibleToConnectEventHandler OnGPSImpossibleToConnect;
        public event OnGPSEventHandler OnGPSDisconnected;
        public event OnGPSReconnectingEventHandler OnGPSReconnecting;
        public event OnGPSSendMessaggesEventHandler OnGPSSendMessagges;
        public event OnGPSReceiveMessaggesEventHandler OnGPSReceiveMessagges;
        public event OnGPSGetBatteryLevelEventHandler OnGPSGetBatteryLevel;
        public event OnGPSProgressEventHandler OnGPSProgress;
        public event OnGPSCheckQualityChangedEventHandler OnGPSCheckQualityChanged;
        public event OnGPSRTCM1025EventHandler OnGPSRTCM1025;
        public event EventHandler OnConnectionLost;
        public event EventHandler OnUploadingFirmware;

        public GPSReceiver(Context context, InstrumentProfileGPS profile, BubblePosition bubblePos)
        {
            SetStrings();
            m_context = context;
            m_gpsProfile = profile;
            m_GPSData = new GPS_Data(profile, bubblePos);
            m_Port = null;
            m_ntrip = null;
            m_bConnected = false;
            m_bConnecting = false;
            m_bOpenPort = false;
            m_bPollingActive = false;
            m_pollRequest = GPSPollingRequest.prStandard;
            m_sEndAnswer = Common.CR;
            m_sLastErrorMessage = "";
            m_ModelName = "";
            m_sSerial = "";
            m_sFirmware = "";
            m_SetPosition = new SetPosition(SetPosition);
        }

        /// <summary>
        /// Loads the shared messages once per process: a registered loader gives them, otherwise each
        /// entry is its own index (the texts are not part of this build).
        /// </summary>
        public static void SetStrings()
        {
            if (strList == null)
            {
                if (ProcLanguageLoadStrings != null)
                {
                    strList = ProcLanguageLoadStrings();
                }
                else
                {
                    strList = new string[124];
                    for (int i = 0; i < strList.Length; i++)
                        strList[i] = "strList[" + i + "]";
                }
            }
        }

        /// <summary>
        /// One source-table line "STR;mountpoint;identifier;format;format-details;carrier;nav-system;
        /// network;country;lat;lon;nmea;solution;..." becomes a Mountpoint; other lines are skipped.
        /// </summary>
        public static void AddMountpoint(List<Mountpoint> lst, string sLine)
        {
            string[] v = sLine.Split(';');
            if (v.Length > 12 && v[0] == "STR")
            {
                Mountpoint mp = new Mountpoint();
                mp.Name = v[1];
                mp.DataFormat = v[3];
                mp.Carrier = v[5];
                mp.NavSystem = v[6];
                mp.Solution = v[12];
                lst.Add(mp);
            }
        }

        #region Connection

        public InstrumentProfileGPS GPSProfile { get { return m_gpsProfile; } }
        public InstrumentProfileGPS profileGPS { get { return m_gpsProfile; } set { m_gpsProfile = value; } }
        public GPS_Data GPSData { get { return m_GPSData; } }
        public string LastErrorMessage { get { return m_sLastErrorMessage; } }
        public bool PollingActive { get { return m_bPollingActive; } }
        public bool Connecting { get { return m_bConnecting; } }

        /// <summary>
        /// Opens the port and runs the driver's connection sequence on the calling thread.
        /// </summary>
        public void ConnectDevice()
        {
            StartDeviceConnection();
        }

        protected virtual void StartDeviceConnection()
        {
            m_bConnecting = true;
            m_bOpenPort = OpenPort();
            m_bConnected = m_bOpenPort;
            if (m_bConnected)
                GPSConnected("");
            else
                GPSNotFound();
            DeviceConnectionCompleted();
            m_bConnecting = false;
        }

        /// <summary>
        /// Any open port is closed before it is replaced; the port kind follows the profile's
        /// communication settings. A kind with no port class (or USB while it is not allowed) keeps
        /// the previous port and fails.
        /// </summary>
        protected virtual bool OpenPort()
        {
            bool bOk = false;

            if (m_Port != null && m_Port.IsOpen)
            {
                m_Port.Close();
            }

            Serial port = null;
            switch (m_gpsProfile.ComSettings.PortType)
            {
                case PortType.BlueTooth:
                    port = new Bluetooth(m_context);
                    break;
                case PortType.File:
                    port = new FileSimulation(m_context);
                    break;
                case PortType.Serial:
                    port = new SerialCOMPort(m_context);
                    break;
                case PortType.GPSHardware:
                    port = new GPSPort(m_context, null);
                    break;
                case PortType.Usb_Serial:
                case PortType.Usb_Bluetooth:
                    if (USBPort.AllowUSBConnection)
                        port = new USBPort(m_context);
                    break;
            }

            if (port != null)
            {
                m_Port = port;
                bOk = m_Port.Open(m_gpsProfile.ComSettings);
                m_Port.OnReceivedData += new Serial.EventHandler_OnReceivedData(m_Port_OnReceivedData);
                m_Port.OnCheckEndReceive += new Serial.EventHandler_OnCheckEndReceive(m_Port_OnCheckEndReceive);
                m_Port.OnTimeout += new Serial.EventHandler_OnTimeout(m_Port_OnTimeout);
                m_Port.OnConnectionLost += m_Port_OnConnectionLost;
            }
            else
            {
                m_sLastErrorMessage = m_gpsProfile.ComSettings.PortType.ToString();
            }

            return bOk;
        }

        public virtual void DeviceConnectionCompleted()
        {
        }

        public virtual void DisconnectDevice(bool bStopLog)
        {
            if (bStopLog && m_bConnected)
            {
                if (m_bPointLogging)
                    AbortPointLogging();
                if (m_bFileLogging)
                    StopFileLogging();
            }
            StopReceiveNTRIPCorrections();
            EndWriteFileNMEA();
            if (m_Port != null)
            {
                m_Port.Close();
                m_Port.OnReceivedData -= new Serial.EventHandler_OnReceivedData(m_Port_OnReceivedData);
                m_Port.OnCheckEndReceive -= new Serial.EventHandler_OnCheckEndReceive(m_Port_OnCheckEndReceive);
                m_Port.OnTimeout -= new Serial.EventHandler_OnTimeout(m_Port_OnTimeout);
                m_Port.OnConnectionLost -= m_Port_OnConnectionLost;
            }
            m_bOpenPort = false;
        }

        /// <summary>
        /// Close, then dispose, then drop the port, so a second call does nothing.
        /// </summary>
        public virtual void DisposeDevice(bool bFinalDispose)
        {
            StopReceiveNTRIPCorrections();
            StopMockLocation();
            if (m_Port != null)
            {
                m_Port.Close();
                m_Port.Dispose(bFinalDispose);
                m_Port = null;
                m_bOpenPort = false;
            }
            m_bConnected = false;
        }

        public virtual bool IsConnected
        {
            get { return m_bConnected && m_Port != null && m_Port.IsOpen; }
        }

        public virtual bool Reconnect()
        {
            return false;
        }

        public virtual void AbortReconnect()
        {
        }

        public virtual void KeepAlive()
        {
        }

        public void GPSConnected(string sMessage)
        {
            if (OnGPSConnected != null)
                OnGPSConnected(this, sMessage);
        }

        protected void GPSDisconnected()
        {
            if (OnGPSDisconnected != null)
                OnGPSDisconnected(this);
        }

        protected void GPSNotFound()
        {
            if (OnGPSImpossibleToConnect != null)
                OnGPSImpossibleToConnect(this, m_sLastErrorMessage);
        }

        protected void GPSReconnecting()
        {
            if (OnGPSReconnecting != null)
                OnGPSReconnecting(this);
        }

        protected void SetProgress(int iProgress)
        {
            if (OnGPSProgress != null)
                OnGPSProgress(this, iProgress);
        }

        protected void SendMessagge(string sMessage, bool bIsAnError)
        {
            if (OnGPSSendMessagges != null)
                OnGPSSendMessagges(sMessage, bIsAnError);
        }

        protected void ReceiveMessagge(string sMessage, bool bIsAnError)
        {
            if (OnGPSReceiveMessagges != null)
                OnGPSReceiveMessagges(sMessage, bIsAnError);
        }

        protected void UploadingFirmware()
        {
            if (OnUploadingFirmware != null)
                OnUploadingFirmware(this, EventArgs.Empty);
        }

        protected void RTCM1025Received(RTCM1025 rtcm1025)
        {
            if (OnGPSRTCM1025 != null)
                OnGPSRTCM1025(rtcm1025);
        }

        public void SetTimeoutTemporary(int iTimeout)
        {
            if (m_Port != null)
                m_Port.SetTimeoutTemporary(iTimeout);
        }

        public void ResetTimeout()
        {
            if (m_Port != null)
                m_Port.ResetTimeout();
        }

        #endregion

        #region Polling and port events

        public virtual void StartPolling(GPSPollingRequest polReq)
        {
            m_pollRequest = polReq;
        }

        public virtual void StopPolling()
        {
        }

        protected virtual void StartLogNMEA(GPSPollingRequest polReq)
        {
        }

        public virtual void PollingCovarianceFactors(bool bStartPolling)
        {
        }

        /// <summary>
        /// Every frame the driver accepted goes to the NMEA file while one is open.
        /// </summary>
        protected virtual void m_Port_OnReceivedData(byte[] data, int iLength)
        {
            StreamWriter file = m_NMEAFile;
            if (file != null)
            {
                string sFrame = StringConverter.ByteArrayToString(data);
                file.Write(sFrame.Length > iLength ? sFrame.Substring(0, iLength) : sFrame);
            }
        }

        /// <summary>
        /// An answer is complete when the text received so far ends with the driver's terminator.
        /// </summary>
        protected virtual bool m_Port_OnCheckEndReceive(byte[] data, int iLength)
        {
            string s = StringConverter.ByteArrayToString(data, iLength);
            return s.EndsWith(m_sEndAnswer);
        }

        protected virtual void m_Port_OnTimeout()
        {
        }

        protected virtual void m_Port_OnConnectionLost(object sender, EventArgs e)
        {
            if (OnConnectionLost != null)
                OnConnectionLost(this, e);
        }

        public void StartWriteFileNMEA(string sFileName)
        {
            EndWriteFileNMEA();
            m_NMEAFile = new StreamWriter(sFileName, true);
            m_NMEAFile.AutoFlush = true;
        }

        public void EndWriteFileNMEA()
        {
            StreamWriter file = m_NMEAFile;
            m_NMEAFile = null;
            if (file != null)
                file.Close();
        }

        #endregion

        #region Data setters (from the drivers' parsers)

        public void ResetAllData()
        {
            m_GPSData.ResetAllData();
        }

        protected void InvalidatePosition()
        {
            m_GPSData.InvalidatePosition();
        }

        protected void SetPosition(double dLat, double dLong, double dHeight)
        {
            m_GPSData.SetPosition(dLat, dLong, dHeight, new OnGPSCheckQualityChangedEventHandler(QualityChanged));
        }

        private void QualityChanged(bool bQualityOK)
        {
            if (OnGPSCheckQualityChanged != null)
                OnGPSCheckQualityChanged(bQualityOK);
        }

        protected void SetQuality(GPSFixQuality quality, short iConfidence)
        {
            m_GPSData.Quality = quality;
            m_GPSData.Confidence = iConfidence;
        }

        protected void SetAGECorrections(short iAGE)
        {
            m_GPSData.AGECorrections = iAGE;
        }

        protected void SetUTCTime(DateTime dt)
        {
            m_GPSData.UTCTime = dt;
        }

        protected virtual void SetRMS(float dXRMS, float dYRMS, float dHRMS, float dVRMS)
        {
            m_GPSData.XRMS = dXRMS;
            m_GPSData.YRMS = dYRMS;
            m_GPSData.HRMS = dHRMS;
            m_GPSData.VRMS = dVRMS;
        }

        protected void SetHDOP(float dHDOP) { m_GPSData.HDOP = dHDOP; }
        protected void SetVDOP(float dVDOP) { m_GPSData.VDOP = dVDOP; }
        protected void SetPDOP(float dPDOP) { m_GPSData.PDOP = dPDOP; }
        protected void SetGDOP(float dGDOP) { m_GPSData.GDOP = dGDOP; }

        protected void SetSatellite(SatelliteType type, int iSV, bool bUsed, double dAzimuth, double dElevation, int iSNR)
        {
            m_GPSData.Satellites.SetSatellite(type, iSV, bUsed, dAzimuth, dElevation, iSNR);
        }

        protected void ClearUnusedSatellites(SatelliteType type)
        {
            m_GPSData.Satellites.ClearUnusedSatellites(type);
        }

        protected void SetUsedSatellites(short iUsedSatellites)
        {
            m_GPSData.Satellites.UsedSatellitesForSolution = iUsedSatellites;
        }

        protected void SetBaseName(string sBase) { m_GPSData.BaseName = sBase; }
        protected void SetBasePosition(GPSPosition pos) { m_GPSData.BasePosition = pos; }

        protected void SetCovarianceFactors(double dCovXX, double dCovXY, double dCovXZ, double dCovYY, double dCovYZ, double dCovZZ)
        {
            m_GPSData.SetCovarianceFactors(dCovXX, dCovXY, dCovXZ, dCovYY, dCovYZ, dCovZZ);
        }

        protected void SetBatteryLevel(int iLevelA, int iLevelB)
        {
            m_GPSData.BatteryALevel = iLevelA;
            m_bBatteryReported = true;
            m_GPSData.BatteryBLevel = iLevelB;
            if (OnGPSGetBatteryLevel != null)
                OnGPSGetBatteryLevel(iLevelA);
        }

        protected void SetGSMLevel(int iLevel) { m_GPSData.GSMLevel = iLevel; }

        protected void SetDirectionSpeed(bool bDirection, double dAngle, bool bSpeed, double dSpeed)
        {
            m_GPSData.SetDirectionSpeed(bDirection, dAngle, bSpeed, dSpeed);
        }

        protected void StopMockLocation()
        {
            if (m_MockLocation != null)
            {
                m_MockLocation.Close();
                m_MockLocation = null;
            }
        }

        public virtual bool GetSinglePosition(out GPSPosition posGPS, out bool bENZ, out XYZPoint posENZ)
        {
            return m_GPSData.GetPosition(out posGPS, out bENZ, out posENZ);
        }

        public virtual float GetGDOP()
        {
            return m_GPSData.GDOP;
        }

        public virtual bool GetBatteryLevel(out byte iLevel)
        {
            iLevel = (byte)m_GPSData.BatteryALevel;
            return m_bConnected && m_bBatteryReported;
        }

        public virtual void GetBatteryLevels()
        {
        }

        #endregion

        #region NTRIP on the phone

        /// <summary>
        /// Opens the caster of the profile's NTRIP server on its current mountpoint; corrections go to
        /// ntrip_OnCorrections, the caster gets the GGA sentence given and later ntrip_OnRequestGGA.
        /// </summary>
        protected bool OpenNTRIPConnection(string sGGA)
        {
            StopReceiveNTRIPCorrections();
            NTRIPServer server = m_gpsProfile.RTKSettings.NTRIPServer;
            NTRIPSocket ntrip = new NTRIPSocket(server.IP, StringConverter.StringToInt(server.Port), server.UserID, server.Password);
            ntrip.OnCorrections += new TEventOnCorrections(ntrip_OnCorrections);
            ntrip.OnRequestGGA += new TEventOnRequestGGA(ntrip_OnRequestGGA);
            ntrip.OnReconnecting += new TEventOnReconnecting(ntrip_OnReconnecting);
            if (ntrip.Connect(m_gpsProfile.RTKSettings.CurrentMountpoint, sGGA))
            {
                m_ntrip = ntrip;
                return true;
            }
            m_sLastErrorMessage = ntrip.LastError;
            return false;
        }

        protected void StopReceiveNTRIPCorrections()
        {
            NTRIPSocket ntrip = m_ntrip;
            m_ntrip = null;
            if (ntrip != null)
                ntrip.Disconnect();
        }

        protected bool IsReceivingNTRIPCorrections()
        {
            return m_ntrip != null && m_ntrip.IsConnected;
        }

        protected void DownloadNTRIPMountpointsList(List<Mountpoint> lst)
        {
            NTRIPServer server = m_gpsProfile.RTKSettings.NTRIPServer;
            NTRIPSocket ntrip = new NTRIPSocket(server.IP, StringConverter.StringToInt(server.Port), server.UserID, server.Password);
            List<string> lines = new List<string>();
            if (ntrip.GetSourceTable(lines))
            {
                foreach (string sLine in lines)
                    AddMountpoint(lst, sLine);
            }
            else
            {
                m_sLastErrorMessage = ntrip.LastError;
            }
        }

        protected virtual void ntrip_OnCorrections(byte[] buffer)
        {
        }

        protected virtual string ntrip_OnRequestGGA()
        {
            return "";
        }

        protected virtual void ntrip_OnReconnecting()
        {
        }

        public virtual bool ConnectGPRS() { return false; }
        public virtual void DisconnectGPRS() { }
        public virtual bool IsConnectedGPRS() { return false; }

        public virtual bool GetMountpointList(bool bFullSetup, List<Mountpoint> lst, bool bFastMode)
        {
            lst.Clear();
            return false;
        }

        public virtual bool ConnectMountpoint(bool bStartLoggingNMEA) { return false; }
        public virtual void SetRTKExtraSafe(bool bRTKExtraSafe) { }

        #endregion

        #region Receiver setup

        public virtual bool ConfigureReceiver() { return false; }

        public virtual bool ConfigureReceiver(InstrumentProfileGPS profileGPS)
        {
            m_gpsProfile = profileGPS;
            return ConfigureReceiver();
        }

        public virtual bool ReadReceiverConfiguration(InstrumentProfileGPS profileGPS, out bool errorReadingRadioChannels)
        {
            errorReadingRadioChannels = false;
            return false;
        }

        public virtual void ConfigureAutonomousMode() { }
        public virtual void SetCutOff(int iCutOff) { }
        public virtual bool CalibrateTiltSensor() { return false; }
        public virtual void CheckLastFirmware() { }
        public virtual bool UseCompass { get { return false; } set { } }

        public virtual bool StartBase(string sBaseName, double dAntHeight, GPSPosition posBase, string sPPFile, out bool bErrorOnPPData)
        {
            bErrorOnPPData = false;
            return false;
        }

        public virtual void StartNMEAOutput(TNMEAOutput nmeaOutput) { }

        public virtual bool SetAntennaSettings(string sName, double dVerticalHeight, double dHztHeight, double dReferencePoint,
            double dPhaseCenter, double dRTKPhaseCenter, double dAntennaPhaseCenter, double dRTKReferencePoint,
            double dAntennaReferencePoint, out string sResponse)
        {
            sResponse = "";
            return false;
        }

        public virtual bool GetAntennasList(out string sResponse)
        {
            sResponse = "";
            return false;
        }

        public virtual bool UploadFirmwareIntoSystem(string sFileName) { return false; }

        public virtual bool GetFirmwareFilesListIntoSD(List<FirmwareFileInfo> lst)
        {
            lst.Clear();
            return false;
        }

        public virtual bool SupportSwitchOFF { get { return false; } }
        public virtual void SwitchOFF() { }

        #endregion

        #region Receiver information

        public virtual GNSSModel ModelID { get { return m_GNSSModel; } }
        public virtual string ModelName { get { return m_ModelName; } }
        public virtual string SerialReceiver { get { return m_sSerial; } }
        public virtual string Firmware { get { return m_sFirmware; } }

        public virtual double? AntennaHeight
        {
            get { return m_dAntennaHeight; }
            set { m_dAntennaHeight = value; }
        }

        public virtual bool? SystemGNSSAsRover { get { return m_bSystemAsRover; } }
        public virtual RTKDevice RTKDevice { get { return m_gpsProfile.RTKSettings.RTKDevice; } }

        public virtual bool HasUHF { get { return false; } }
        public virtual bool HasGSM { get { return false; } }
        public virtual bool? SupportGLONASS { get { return null; } }
        public virtual bool? SupportBeidou { get { return null; } }
        public virtual bool? SupportGalileo { get { return null; } }
        public virtual bool SupportQZSS { get { return false; } }
        public virtual bool SupportPPP { get { return false; } }
        public virtual DateTime? SupportPPPDate { get { return null; } }
        public virtual bool SupportStaticSurvey { get { return false; } }

        public virtual string GSMModuleName { get { return ""; } }
        public virtual string GSMIMEINumber { get { return ""; } }
        public virtual string GSMHardwareRevision { get { return ""; } }
        public virtual string GSMFirmware { get { return ""; } }
        public virtual string GNSSMESerialNumber { get { return ""; } }
        public virtual string GNSSMEHardwareVersion { get { return ""; } }
        public virtual string GNSSMEFirmwareVersion { get { return ""; } }
        public virtual string GNSSMEBootVersion { get { return ""; } }
        public virtual string RadioModuleName { get { return ""; } }
        public virtual string RadioHardwareRevision { get { return ""; } }
        public virtual string RadioFirmwareVersion { get { return ""; } }

        #endregion

        #region Logging

        public virtual bool IsLoggingData() { return false; }
        public virtual bool IsFileLogging { get { return m_bFileLogging; } }
        public virtual bool IsPointLogging { get { return m_bPointLogging; } }
        public DateTime StartLoggingTime { get { return m_StartLoggingTime; } }
        public short OccupationTime { get { return m_iOccupationTime; } }

        public virtual void StartFileLogging(bool bStatic, string sFileName, out bool bErrorOnPPData)
        {
            bErrorOnPPData = false;
            m_bFileLogging = true;
            m_StartLoggingTime = DateTime.Now;
            m_iOccupationTime = 0;
        }

        public virtual void StopFileLogging()
        {
            m_bFileLogging = false;
        }

        /// <summary>
        /// Refused while a point is logged (it runs inside file logging); otherwise the occupation
        /// clock starts now.
        /// </summary>
        public virtual bool StartPointLogging(string sPointName, short iOccTime, double dAntennaHeight)
        {
            if (m_bPointLogging)
                return false;
            m_bPointLogging = true;
            m_StartLoggingTime = DateTime.Now;
            m_iOccupationTime = iOccTime;
            return true;
        }

        public virtual void StopPointLogging(string sPointName, double dAntennaHeight)
        {
            m_bPointLogging = false;
        }

        public virtual void AbortPointLogging()
        {
            m_bPointLogging = false;
        }

        /// <summary>
        /// Takes up a static session that was running before the app restarted, with the file
        /// logging it runs inside.
        /// </summary>
        public virtual void RestartStaticLogData(string sFileName, DateTime startTime, short iOccupationTime)
        {
            m_bFileLogging = true;
            m_bPointLogging = true;
            m_StartLoggingTime = startTime;
            m_iOccupationTime = iOccupationTime;
        }

        public int LoggingTimeSeconds()
        {
            return (int)DateTime.Now.Subtract(m_StartLoggingTime).TotalSeconds;
        }

        public string LoggingTime()
        {
            return TimeSpan.FromSeconds(LoggingTimeSeconds()).ToString(@"hh\:mm\:ss");
        }

        public bool LoggingCompleted()
        {
            return m_iOccupationTime > 0 && LoggingTimeSeconds() >= m_iOccupationTime;
        }

        public virtual void SetLoggingRate(short iRate) { }
        public virtual string GetLogFileName() { return ""; }
        public virtual void GetLogFilesList(ArrayList lst, bool bRinex) { lst.Clear(); }
        public virtual bool DeleteLogFile(string sLogFile, bool bRinex) { return false; }
        public virtual bool DownloadLogFile(string sLogFile, string sPath, bool bRinex) { return false; }
        public virtual bool IsSDCardPresent() { return false; }

        public virtual bool GetMemoryInfo(out long iMemorySize, out long iMemoryFree)
        {
            iMemorySize = 0;
            iMemoryFree = 0;
            return false;
        }

        #endregion
    }
}
