/*
 * Drives a GNSS receiver that is reached through the base class's port. It sends text commands
 * such as "GET,DEVICE.INFO.MODEL" and parses replies that echo them as
 * "@GNSS,GET,<key>,OK,<value>". StartDeviceConnection reads the serial number, then runs
 * CheckModel and then CheckLastFirmware. Those calls set the model, firmware, tilt and covariance
 * flags, which later steps read: DoConfigureReceiver, NMEA and GEPOSE logging, radio, network and
 * RTCM handling. DoConfigureReceiver and GetMountpointList push long command chains in which each
 * step normally runs only if the previous one succeeded, and they report progress through
 * SetProgress. Each synchronous query sets m_sEndAnswer to the expected reply header before
 * SendCommand and clears it afterwards.
 */
using MIRITIA.Core;
using MIRITIA.Communication.TCP;
using MIRITIA.Communication.Serial;
using MIRITIA.Topo.GPS;
using System;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Linq;

namespace MIRITIA.Instruments.GPS
{
    /// <summary>
    /// Receiver driver that reuses the GPS_Zenith1020 command and polling machinery and overrides
    /// connection, configuration, mountpoint, logging and memory handling.
    /// </summary>
    public class GPS_Zenith35 :  GPS_Zenith1020
    {  
        public const string ASSISTANT_WEBSERVER_URL = "http://192.168.10.1";
        public const string ASSISTANT_WEBSERVER_USERID = "admin";
        public const string ASSISTANT_WEBSERVER_PSW = "password";
        /// <summary>
        /// Set by CheckModel when the model field starts with the longer Pro prefix;
        /// CheckLastFirmware then makes covariance support depend on the firmware version.
        /// </summary>
        protected bool  m_bZ35Pro;
        /// <summary>
        /// True only when CheckModel matched the prefix tested at vRead[4] and
        /// m_bStonexModuleActive was set; it changes the connection name, disables covariance,
        /// skips the RTK quality level and the GEGND log, and alters StartLogNMEA.
        /// </summary>
        protected bool  m_bStonexS10;
        /// <summary>
        /// Decides in CheckLastFirmware whether PollingCovarianceFactors forwards to the base; it
        /// stays false if the firmware query fails.
        /// </summary>
        internal bool  m_bVCVsupported;
        /// <summary>
        /// Constructor option; without it, a model answer with the prefix tested in CheckModel
        /// makes the connection fail.
        /// </summary>
        internal bool  m_bStonexModuleActive;
        
        public GPS_Zenith35(Android.Content.Context context, InstrumentProfileGPS profile, BubblePosition bubblePos, bool autoPolling, bool bStonexModuleActive = false)
        : base(context, profile, bubblePos, autoPolling)
        {
            // Tilt support starts off and is switched on only by CheckLastFirmware when the sensor
            // reports SENSORV1.
            m_bTiltOnBoard = false;
            m_OffsetAntenna = 0.1251f;
            m_bZ35Pro = false;
            m_bVCVsupported = false;
            m_bStonexModuleActive = bStonexModuleActive;
            m_bStonexS10 = false;
            // UseGDOP is set only when the base constructor created m_GPSData.
            if (m_GPSData != null)
            {
                m_GPSData.UseGDOP = true;
            }
        }
        
        /// <summary>
        /// Opens the port, confirms a reply to the serial query, then identifies the model and
        /// firmware; any failed step leaves m_bConnected false and leads to the not-found path.
        /// DeviceConnectionCompleted is called on both success and failure.
        /// </summary>
        protected override void StartDeviceConnection()
        {   
            m_bConnected = false;
            m_bConnecting = true;
            m_bTimeout = false;
            m_bPollingActive = false;
            bLoggingNMEA = false;
            // Clear every status flag first so that a failed attempt does not leave stale state
            // from a previous connection.
            m_bOpenPort = OpenPort();
            if (m_bOpenPort)
            {
                if (m_Port != null)
                    m_Port.AutoReconnect = true;
                
                // The serial request only proves that the receiver answers; GetSerial then reads
                // the value.
                if (SendSimpleRequest("GET,DEVICE.INFO.SERIAL", false))
                {
                    m_sReceiverSerial = GetSerial();
                    // CheckModel must run before CheckLastFirmware, because the covariance
                    // decision there reads m_bZ35Pro and m_bStonexS10.
                    if (CheckModel())
                    {
                        CheckLastFirmware();   
                        // CheckLastFirmware sets GPSFirmwareVer.Second whenever the port exists,
                        // so the extended receive handler and its 512-byte carry-over buffer are
                        // installed on every successful connection.
                        if (m_FirmwareVer == GPSFirmwareVer.Second)
                        {
                            m_procOnReceiveData = ProcessReceivedDataExtended;
                            m_prevData = new byte[512];
                        }
                        m_bConnected = true;
                        if (m_bStonexS10)
                            GPSConnected("Stonex S10");
                        else
                            GPSConnected("ZalnoLix Zenith35");
                    }
                }
            }
            // On failure the port is closed and the cached data cleared, so a retry starts from
            // the same state as a first attempt.
            if (!m_bConnected)
            {
                GPSNotFound();
                ResetAllData();
                DisconnectDevice(true);
            }
            DeviceConnectionCompleted();
            m_bConnecting = false;
        }

        bool CheckModel()
        {
            bool result = false;
            m_sEndAnswer = "@GNSS,GET,DEVICE.INFO.MODEL";
            string sAnswer;
            if (m_Port != null)
            {
                if (m_Port.SendCommand("GET,DEVICE.INFO.MODEL" + Common.CR, out sAnswer))
                {
                    int index = sAnswer.IndexOf(m_sEndAnswer);
                    if (index >= 0)
                    {
                        // The reply is cut to start at the echoed header, so bytes received
                        // earlier do not shift the field indexes.
                        sAnswer = sAnswer.Substring(index, sAnswer.Length - index);
                        sAnswer = CleanString(sAnswer);
                        string[] vRead = sAnswer.Split(',');
                        if (vRead.Length >= 5)
                        {
                            if ((vRead[3] == "OK") && vRead[4].ToUpper().Trim().StartsWith("STONEX"))
                            {
                                if (m_bStonexModuleActive)
                                {
                                    m_bStonexS10 = true;
                                    result = true;
                                }
                            }
                            else if (vRead[3] == "OK")
                            {
                                // A model matching the longer Pro prefix also matches the shorter
                                // prefix on the next line, so it sets both m_bZ35Pro and
                                // m_bSupportGalileo.
                                if (vRead[4].ToUpper().StartsWith("ZENITH35 PRO")) m_bZ35Pro = true;
                                if (vRead[4].ToUpper().StartsWith("ZENITH35")) m_bSupportGalileo = true;
                                result = true;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Marks the receiver as GPSFirmwareVer.Second with BeiDou support before querying
        /// anything, then reads the firmware version to decide covariance support and the sensor
        /// model to decide tilt support. Each query gets a temporary 20-unit timeout, and
        /// ResetTimeout restores the normal one at the end.
        /// </summary>
        public override void CheckLastFirmware()
        {
            if (m_Port == null) return;

            m_FirmwareVer = GPSFirmwareVer.Second;
            m_bSupportBeidou = true;
            SetTimeoutTemporary(20);
            m_sEndAnswer = "@GNSS,GET,DEVICE.INFO.FIRMWARE_VER";
            string sAnswer;
            if (m_Port.SendCommand("GET,DEVICE.INFO.FIRMWARE_VER" + Common.CR, out sAnswer))
            {
                int index = sAnswer.IndexOf("@GNSS,GET,DEVICE.INFO.FIRMWARE_VER,OK,");
                if (index >= 0)
                {
                    // 38 is the length of the "@GNSS,GET,DEVICE.INFO.FIRMWARE_VER,OK," prefix
                    // searched above, so only the version text remains.
                    sAnswer = sAnswer.Substring(index + 38);
                    sAnswer = CleanString(sAnswer);
                    // Non-Pro models without the S10 flag always get covariance; a Pro model needs
                    // firmware 2.13 or later, and the S10 flag never gets it.
                    m_bVCVsupported = (!m_bZ35Pro && !m_bStonexS10) || (!m_bStonexS10 && CheckFirmwareForCovariance(sAnswer));
                }
            }
            SetTimeoutTemporary(20);
            m_sEndAnswer = "@GNSS,GET,SENSOR.INFO.MODEL";
            if (m_Port.SendCommand("GET,SENSOR.INFO.MODEL" + Common.CR, out sAnswer))
            {
                int index = sAnswer.IndexOf(m_sEndAnswer);
                if (index >= 0)
                {
                    sAnswer = sAnswer.Substring(index, sAnswer.Length - index);
                    sAnswer = CleanString(sAnswer);
                    string[] vRead = sAnswer.Split(',');
                    if (vRead.Length >= 5)
                    {
                        if ((vRead[3] == "OK") && (vRead[4] == "SENSORV1"))
                        {
                            // When a tilt sensor is found, its output frequency is set to 0 right
                            // away; StartLogGEPOSE later requests the pose logs itself.
                            m_bTiltOnBoard = true;
                            string sTest = "SET,SENSOR.FREQUENCY,0";
                            SendSimpleRequest(sTest, true);
                        }
                    }
                }
            }
            ResetTimeout();
            m_sEndAnswer = "";
        }

        /// <summary>
        /// Compares the first two dot-separated numbers against 2.13. For example, "3.0" gives
        /// true, "2.13" gives true, "2.9" gives false, and a version with no dot gives false
        /// because the list has a single entry.
        /// </summary>
        bool  CheckFirmwareForCovariance(string sAnswer)
        {
            bool result = false;
            List<string> vfirmware = sAnswer.Split('.').ToList();
            if (vfirmware.Count > 1)
            {
                if (StringConverter.StringToInt(vfirmware[0]) > 2)
                {
                    result = true;
                } else if (StringConverter.StringToInt(vfirmware[0]) == 2)
                {
                    result = StringConverter.StringToInt(vfirmware[1]) >= 13;
                }
            }
            return result;
        }
        /// <summary>
        /// Covariance polling is silently skipped when CheckLastFirmware did not enable it.
        /// </summary>
        public override void PollingCovarianceFactors(bool bStartPolling)
        {
            if (m_bVCVsupported) base.PollingCovarianceFactors(bStartPolling);
        }

        public override bool ConfigureReceiver()
        {
            return DoConfigureReceiver();
        }

        /// <summary>
        /// Asks the receiver to level-calibrate its tilt sensor and returns the send result
        /// unchanged.
        /// </summary>
        public override bool CalibrateTiltSensor()
        {   
            string sCommand = "SET,SENSOR.CALIBRATE.LEVEL";
            if (SendSimpleRequest(sCommand, true))
                return true;
            return false;
        }

        /// <summary>
        /// Sends the full setup in a fixed order. First come general resets, then the GNSS
        /// constellation and antenna settings, then the rover or base role, then the correction
        /// link chosen by RTKDevice. Each guarded step runs only while bResult is still true, so
        /// the first refused command skips the guarded remainder. Some radio and network commands
        /// are sent regardless. GPSConfigurationCompleted always receives the final bResult.
        /// </summary>
        bool DoConfigureReceiver(){
            m_bConfiguring = true;
            m_sLastErrorMessage = "";
            SetProgress(10);
            if (m_bConnected)
            {
                // NMEA logging is stopped and polling cleared while connected, so streamed
                // sentences do not mix with command replies during configuration.
                StopLogNMEA();
                m_pollRequest = GPSPollingRequest.prNone;
            }
            bool bResult = true;
            string sCommand;

            if (bResult)
            {
                sCommand = "SET,DEVICE.CUR_LANGUAGE,ENGLISH";
                bResult = SendSimpleRequest(sCommand, true);
            }          

            if (bResult)
            {
                // Stopping a running base gets a longer temporary timeout than ordinary commands.
                SetTimeoutTemporary(10);
                bResult = SendSimpleRequest("SET,DEVICE.STOPBASE", true);  
                ResetTimeout();                         
            }

            if (bResult)
            {
                sCommand = "SET,GPS.BASE.AUTO_BASE,NO";
                bResult = SendSimpleRequest(sCommand, true);
            }

            if (bResult)
            {
                sCommand = "SET,NETWORK.AUTO_CONNECT,NO";
                bResult = SendSimpleRequest(sCommand, true);
            }

            if (bResult)
            {
                sCommand = "SET,DEVICE.CUR_DATALINK,NO_DATALINK";
                bResult = SendSimpleRequest(sCommand, true);
            }  

            SetProgress(20);
            if (bResult)
            {
                sCommand = "SET,DEVICE.RECORD.PDOP_THRESHOLD,99.0";
                bResult = SendSimpleRequest(sCommand, true);
            }

            if (bResult)
            {
                sCommand = "SET,DEVICE.RECORD.AUTO_REC,NO";
                bResult = SendSimpleRequest(sCommand, true);
            }       

            if (bResult)
            {
                bResult = SendSimpleRequest("SET,NETWORK.UPLOADGGA, 0", true);
            }

            if (bResult)
            {
                // A network reset can take longer, so it gets a temporary 30-unit timeout before
                // the normal one is restored.
                SetTimeoutTemporary(30);
                bResult = SendSimpleRequest("SET,NETWORK.RESET", true);
                ResetTimeout();
            }

            SetProgress(30);

            if (bResult)
            {
                // The same cut-off angle goes to both the tracking mask and the recording mask, so
                // they agree.
                sCommand = "SET,GPS.ELE_MASK," + GPSProfile.GPSSettings.CutOffAngle.ToString();
                bResult = SendSimpleRequest(sCommand, true);
            }

            if (bResult)
            {
                sCommand = "SET,DEVICE.RECORD.CUTANGLE," + GPSProfile.GPSSettings.CutOffAngle.ToString();
                bResult = SendSimpleRequest(sCommand, true);
            }

            if (bResult)
            {
                if (GPSProfile.GPSSettings.UseGlonass)
                    sCommand = "SET,GPS.GLONASS,ENABLE";
                else
                    sCommand = "SET,GPS.GLONASS,DISABLE";
                bResult = SendSimpleRequest(sCommand, true);
            }

            // BeiDou and SBAS switches are sent only for GPSFirmwareVer.Second, which
            // CheckLastFirmware sets whenever the port was present.
            if (bResult && m_FirmwareVer == GPSFirmwareVer.Second)
            {
                if (GPSProfile.GPSSettings.UseBeiDou)
                    sCommand = "SET,GPS.BEIDOU,ENABLE";
                else
                    sCommand = "SET,GPS.BEIDOU,DISABLE";
                bResult = SendSimpleRequest(sCommand, true);
            }

            // The result of SetGALILEO is not assigned to bResult, so this step cannot stop the
            // chain.
            if (bResult && m_bSupportGalileo)
            {
                SetGALILEO(GPSProfile.GPSSettings.UseGalileo);
            }

            if (bResult && m_FirmwareVer == GPSFirmwareVer.Second)
            {
                if (GPSProfile.GPSSettings.UseSBAS)
                    sCommand = "SET,GPS.SBAS,ENABLE";
                else
                    sCommand = "SET,GPS.SBAS,DISABLE";
                bResult = SendSimpleRequest(sCommand, true);
            }

            if (bResult)
            {
                // Antenna height is sent in whole millimetres; a height of 1.5 becomes "1500".
                sCommand = "SET,DEVICE.ANT_HEIGHT," + (GPSProfile.AntennaSettings.Height * 1000).ToString("F0");
                bResult = SendSimpleRequest(sCommand, true);
            }

            if (bResult)
            {
                sCommand = "SET,DEVICE.RTK.RECORD_RAW,NO";
                bResult = SendSimpleRequest(sCommand, true);
            }
            
            if (bResult && !m_bStonexS10)
            {
                if (GPSProfile.RTKSettings.UseRTKExtraSafe)
                    sCommand = "SET,GPS.RTKQUALITYLEVEL,EXTRA_SAFE";
                else
                    sCommand = "SET,GPS.RTKQUALITYLEVEL,NORMAL";
                bResult = SendSimpleRequest(sCommand, true);
            }

            SetProgress(40);
            // Rover and base each send their role and the correction format; only the rover resets
            // RTK, and only the base sets a PDOP threshold and an optional site ID.
            if (GPSProfile.IntrumentType == InstrumentType.itGPSRover)
            {
                if (bResult)
                {
                    sCommand= "SET,DEVICE.SYS_MODE,ROVER";
                    bResult = SendSimpleRequest(sCommand, true);
                }

                if (bResult)
                {
                    sCommand = "SET,GPS.RTKRESET";
                    bResult = SendSimpleRequest(sCommand, true);
                }

                if (GPSProfile.RTKSettings.RTKDevice != Instruments.GPS.RTKDevice.rtkNotUsed)
                {
                    if (bResult)
                    {
                        string sDiffType;
                        // Maps the profile message type to the receiver keyword: RTCM3MSM gives
                        // RTCM32MSM, RTCM2 and CMRPLUS keep their names, and any other value falls
                        // back to RTCM3.
                        if (GPSProfile.RTKSettings.MessageType == RTKMessageType.RTCM3MSM)
                            sDiffType = "RTCM32MSM";
                        else if(GPSProfile.RTKSettings.MessageType == RTKMessageType.RTCM2)
                            sDiffType = "RTCM2";
                        else if(GPSProfile.RTKSettings.MessageType == RTKMessageType.CMRPLUS)
                            sDiffType = "CMRPLUS";
                        else
                            sDiffType = "RTCM3";
                        sCommand = "SET,GPS.BASE.DIFF_TYPE," + sDiffType;
                        bResult = SendSimpleRequest(sCommand, true);
                    }
                }
            }
            else
            if (GPSProfile.IntrumentType == InstrumentType.itGPSBase)
            {
                if (bResult)
                {
                    sCommand = "SET,GPS.BASE.PDOP_THRESHOLD,99.0";
                    bResult = SendSimpleRequest(sCommand, true);
                }

                if (bResult)
                {
                    sCommand = "SET,DEVICE.SYS_MODE,BASE";
                    bResult = SendSimpleRequest(sCommand, true);
                }

                if (GPSProfile.RTKSettings.RTKDevice != Instruments.GPS.RTKDevice.rtkNotUsed)
                {
                    if (bResult)
                    {                        
                        string sDiffType;
                        if (GPSProfile.RTKSettings.MessageType == RTKMessageType.RTCM3MSM)
                            sDiffType = "RTCM32MSM";
                        else if (GPSProfile.RTKSettings.MessageType == RTKMessageType.RTCM2)
                            sDiffType = "RTCM2";
                        else if (GPSProfile.RTKSettings.MessageType == RTKMessageType.CMRPLUS)
                            sDiffType = "CMRPLUS";
                        else
                            sDiffType = "RTCM3";
                        sCommand = "SET,GPS.BASE.DIFF_TYPE," + sDiffType;
                        bResult = SendSimpleRequest(sCommand, true);
                    }
                }

                // The site ID is sent only when BaseID is non-empty, which keeps a previously
                // stored ID on the receiver.
                if (bResult && GPSProfile.RTKSettings.BaseID.Length > 0)
                {
                    sCommand = "SET,GPS.BASE.SITE_ID," + GPSProfile.RTKSettings.BaseID;
                    bResult = SendSimpleRequest(sCommand, true);
                }
            }
            SetProgress(50);
            // Internal modem branch: APN credentials, then the network mode, a reset and the
            // link-specific addressing, and finally auto-connect and the mountpoint connection.
            if (GPSProfile.RTKSettings.RTKDevice == MIRITIA.Instruments.GPS.RTKDevice.rtkGPRSInternal)
            {
                if (bResult)
                {
                    sCommand = "SET,NETWORK.APN," + GPSProfile.RTKSettings.Provider.APN;
                    bResult = SendSimpleRequest(sCommand, true);
                }

                if (bResult)
                {
                    sCommand = "SET,NETWORK.APNUSER," + GPSProfile.RTKSettings.Provider.UserID;
                    bResult = SendSimpleRequest(sCommand, true);
                }

                if (bResult)
                {
                    sCommand = "SET,NETWORK.APNPASS," + GPSProfile.RTKSettings.Provider.Password;
                    bResult = SendSimpleRequest(sCommand, true);
                }
                
                SetProgress(60);
                if (bResult)
                {
                    if (GPSProfile.RTKSettings.NTRIPServer.NetworkMode == NetworkMode.CSD)
                        bResult = SetCSDMode();
                    else
                    {
                        // DYNAMICDNS sends the same NETWORK.MODE,PPP command as PPP; the two
                        // differ only in the steps that follow.
                        if (GPSProfile.RTKSettings.NTRIPServer.NetworkMode == NetworkMode.PPP)
                            sCommand = "SET,NETWORK.MODE,PPP";
                        else if (GPSProfile.RTKSettings.NTRIPServer.NetworkMode == NetworkMode.DYNAMICDNS)
                            sCommand = "SET,NETWORK.MODE,PPP";
                        else
                            sCommand = "SET,NETWORK.MODE,NTRIP";
                        bResult = SendSimpleRequest(sCommand, true);
                    }
                }

                if (bResult)
                {
                    SetTimeoutTemporary(30);
                    bResult = SendSimpleRequest("SET,NETWORK.RESET", true);
                    ResetTimeout();
                }
                // For DYNAMICDNS the data link is switched to the network and the thread blocks
                // for 60 seconds; any resulting connection is dropped before the dynamic DNS or
                // address settings are written.
                if (GPSProfile.RTKSettings.NTRIPServer.NetworkMode == NetworkMode.DYNAMICDNS)
                {
                    sCommand = "SET,DEVICE.CUR_DATALINK,NETWORK";
                    bResult = SendSimpleRequest(sCommand, true);

                    Thread.Sleep(60000);
                    if (IsConnectedGPRS()) bResult = SendSimpleRequest("SET,NETWORK.DISCONNECT", true);

                    if (GPSProfile.IntrumentType == InstrumentType.itGPSBase)
                    {
                        if (bResult)
                        {
                            sCommand = "SET,NETWORK.DYNAMIC_DNS.ENABLE,YES";
                            bResult = SendSimpleRequest(sCommand, true);
                        }

                        if (bResult)
                        {
                            // The base publishes itself through dynamic DNS using the provider,
                            // host, user, password and port from the NTRIP server settings.
                            sCommand = "SET,NETWORK.DYNAMIC_DNS.SERVICE_PROVIDER," + GPSProfile.RTKSettings.NTRIPServer.ServiceProvider;
                            bResult = SendSimpleRequest(sCommand, true);
                        }

                        if (bResult)
                        {
                            sCommand = "SET,NETWORK.DYNAMIC_DNS.HOST," + GPSProfile.RTKSettings.NTRIPServer.IP;
                            bResult = SendSimpleRequest(sCommand, true);
                        }

                        if (bResult)
                        {
                            sCommand = "SET,NETWORK.DYNAMIC_DNS.USER," + GPSProfile.RTKSettings.NTRIPServer.UserID;
                            bResult = SendSimpleRequest(sCommand, true);
                        }

                        if (bResult)
                        {
                            sCommand = "SET,NETWORK.DYNAMIC_DNS.PASS," + GPSProfile.RTKSettings.NTRIPServer.Password;
                            bResult = SendSimpleRequest(sCommand, true);
                        }
                        if (bResult)
                        {
                            sCommand = "SET,NETWORK.PORT," + GPSProfile.RTKSettings.NTRIPServer.Port;
                            bResult = SendSimpleRequest(sCommand, true);
                        }
                    }
                    else if (GPSProfile.IntrumentType == InstrumentType.itGPSRover)
                    {
                        if (bResult)
                        {
                            sCommand = "SET,NETWORK.ADDR," + GPSProfile.RTKSettings.NTRIPServer.IP;
                            bResult = SendSimpleRequest(sCommand, true);
                        }
                        if (bResult)
                        {
                            sCommand = "SET,NETWORK.PORT," + GPSProfile.RTKSettings.NTRIPServer.Port;
                            bResult = SendSimpleRequest(sCommand, true);
                        }
                    }
                }
                else
                {
                    if (bResult)
                    {
                        // Rovers always bring up the network link here, while bases do so only in
                        // DEFAULT or PPP mode; like the dynamic DNS path, this blocks for 60
                        // seconds and then disconnects if connected.
                        if ((GPSProfile.IntrumentType == InstrumentType.itGPSRover)
                        || ((GPSProfile.IntrumentType == InstrumentType.itGPSBase) && ((GPSProfile.RTKSettings.NTRIPServer.NetworkMode == NetworkMode.DEFAULT) ||
                            (GPSProfile.RTKSettings.NTRIPServer.NetworkMode == NetworkMode.PPP))))
                        {
                            sCommand = "SET,DEVICE.CUR_DATALINK,NETWORK";
                            bResult = SendSimpleRequest(sCommand, true);

                            Thread.Sleep(60000);
                            if (IsConnectedGPRS()) bResult = SendSimpleRequest("SET,NETWORK.DISCONNECT", true);
                        }
                    }
                    SetProgress(70);
                    if ((GPSProfile.RTKSettings.NTRIPServer.NetworkMode == NetworkMode.DEFAULT) ||
                        (GPSProfile.RTKSettings.NTRIPServer.NetworkMode == NetworkMode.PPP))
                    {
                        if (bResult)
                        {
                            sCommand = "SET,NETWORK.ADDR," + GPSProfile.RTKSettings.NTRIPServer.IP;
                            bResult = SendSimpleRequest(sCommand, true);
                        }
                        if (bResult)
                        {
                            sCommand = "SET,NETWORK.PORT," + GPSProfile.RTKSettings.NTRIPServer.Port;
                            bResult = SendSimpleRequest(sCommand, true);
                        }
                    }
                    else if ((GPSProfile.IntrumentType == InstrumentType.itGPSRover) && (GPSProfile.RTKSettings.NTRIPServer.NetworkMode == NetworkMode.CSD))
                    {
                        // In CSD mode the rover stores the server IP field as the number to dial.
                        sCommand = "SET,NETWORK.BASE_NUMBER," + GPSProfile.RTKSettings.NTRIPServer.IP;
                        bResult = SendSimpleRequest(sCommand, true);
                    }
                }

                // Auto-connect is turned on only for DEFAULT or DYNAMICDNS and only if every
                // earlier step succeeded; otherwise it is turned off.
                if (bResult && ((GPSProfile.RTKSettings.NTRIPServer.NetworkMode == NetworkMode.DEFAULT) ||
                     (GPSProfile.RTKSettings.NTRIPServer.NetworkMode == NetworkMode.DYNAMICDNS)))
                    sCommand = "SET,NETWORK.AUTO_CONNECT,YES";
                else
                    sCommand = "SET,NETWORK.AUTO_CONNECT,NO";
                // This send and ConnectMountpoint both overwrite bResult, so the value returned
                // from this branch is ConnectMountpoint's result.
                bResult = SendSimpleRequest(sCommand, true);
                SetProgress(80);
                bResult = ConnectMountpoint(false);
            }
            else if (GPSProfile.RTKSettings.RTKDevice == MIRITIA.Instruments.GPS.RTKDevice.rtkGPRSExternal)
            {
                if (bResult)
                {
                    if (GPSProfile.IntrumentType == InstrumentType.itGPSRover)
                    {
                        // With an external modem only a rover changes its data link; a base gets
                        // no extra command in this branch.
                        sCommand = "SET,DEVICE.CUR_DATALINK,BLUE";
                        bResult = SendSimpleRequest(sCommand, true);
                    }
                } 
            }
            else if (GPSProfile.RTKSettings.RTKDevice == MIRITIA.Instruments.GPS.RTKDevice.rtkRadioInternal)
            {
                if (bResult)
                {
                    sCommand = "SET,EXTERNAL.BAUD,38400"; //rtkRadioInternal
                    bResult = SendSimpleRequest(sCommand, true);
                }

                if (bResult)
                {
                    sCommand = "SET,DEVICE.CUR_DATALINK,UHF";
                    bResult = SendSimpleRequest(sCommand, true);
                }

                if(bResult && GPSProfile.RTKSettings.RadioFrequenceList.Length > 0)
                {
                    // The frequency list is sent only when it is non-empty.
                    sCommand = "SET,RADIO.FREQUENCY," + GPSProfile.RTKSettings.RadioFrequenceList;
                    bResult = SendSimpleRequest(sCommand, true);
                }
                if (bResult)
                {
                    sCommand = "SET,RADIO.CHANNEL," + GPSProfile.RTKSettings.RadioChannel.ToString();
                    // The results of the channel, spacing, power and FEC commands are not stored,
                    // so their failure does not affect bResult.
                    SendSimpleRequest(sCommand, true);
                }

                
                SetProgress(60);
                int iMode = this.GetRadioMode();
               
                // This send is not guarded by bResult and replaces it, so a failure earlier in the
                // radio branch can be overwritten by a successful mode change.
                sCommand = "SET,RADIO.MODE," + iMode.ToString();
                bResult = SendSimpleRequest(sCommand, true);

                // RadioSpacing 1 selects 20, 2 selects 12.5, and any other value selects 25.
                if (GPSProfile.RTKSettings.RadioSpacing == 1)
                    sCommand = "SET,RADIO.CHANNEL_SPACING,20";
                else if (GPSProfile.RTKSettings.RadioSpacing == 2)
                    sCommand = "SET,RADIO.CHANNEL_SPACING,12.5";
                else sCommand = "SET,RADIO.CHANNEL_SPACING,25";                                                          
                SendSimpleRequest(sCommand, true, false, false, out string sAnswer);
               
                if (GPSProfile.IntrumentType == InstrumentType.itGPSBase)
                {
                    // Only a base sets transmit power: any positive RadioPower gives HIGH, while
                    // zero or negative gives LOW.
                    if (GPSProfile.RTKSettings.RadioPower > 0)
                        sCommand = "SET,RADIO.POWER,HIGH";
                    else sCommand = "SET,RADIO.POWER,LOW";
                    SendSimpleRequest(sCommand, true);
                }

                if (GPSProfile.RTKSettings.RadioFEC)
                    sCommand = "SET,RADIO.FEC,ON";
                else sCommand = "SET,RADIO.FEC,OFF";
                SendSimpleRequest(sCommand, true);

                SetProgress(80);
            }
            else if (GPSProfile.RTKSettings.RTKDevice == MIRITIA.Instruments.GPS.RTKDevice.rtkRadioExternal)
            {
                if (bResult)
                {
                    sCommand = "SET,DEVICE.CUR_DATALINK,EXT";
                    bResult = SendSimpleRequest(sCommand, true);
                }

                if (bResult)
                {
                    // The external radio baud rate comes from the profile, while the internal
                    // radio branch uses a fixed 38400.
                    sCommand = "SET,EXTERNAL.BAUD," + GPSProfile.RTKSettings.RadioExtBaudRate.ToString();
                    bResult = SendSimpleRequest(sCommand, true);
                }
            }
            SetProgress(100);
            this.GPSConfigurationCompleted(bResult);
            m_bConfiguring = false;
            return bResult;

         }

        /// <summary>
        /// Fills lst with mountpoints and returns true if at least one was found. With an external
        /// modem the list is downloaded directly; otherwise the receiver is asked for its source
        /// table, after an optional full network setup when bFullSetup is set. Exceptions are
        /// swallowed and the count decides the result.
        /// </summary>
        public override bool GetMountpointList(bool bFullSetup, List<Mountpoint> lst, bool bFastMode)
        {
            // The list is cleared first, so a failed call always leaves it empty apart from
            // entries added before an exception.
            lst.Clear();
            m_sLastErrorMessage = "";
            if (GPSProfile.RTKSettings.RTKDevice == Instruments.GPS.RTKDevice.rtkGPRSExternal)
            {
                this.DownloadNTRIPMountpointsList(lst);
                return (lst.Count > 0);
            }
            else
            { 
                // m_bConfiguring stays set for the whole exchange and is cleared in finally even
                // on an exception, which keeps GetGDOP from issuing queries meanwhile.
                m_bConfiguring = true;
                try
                {
                    SetProgress(10);
                    bool bResult = true;
                    if (bLoggingNMEA)
                        StopLogNMEA();
                    if (bFullSetup)
                    {
                        if (bResult)
                        {
                            SetTimeoutTemporary(10);
                            bResult = SendSimpleRequest("SET,DEVICE.STOPBASE", true);
                            ResetTimeout();
                        }
                        if (bResult)
                        {
                            bResult = SendSimpleRequest("SET,GPS.BASE.AUTO_BASE,NO", true);
                        }
                        if (bResult)
                        {
                            bResult = SendSimpleRequest("SET,DEVICE.CUR_DATALINK,NO_DATALINK", true);
                        }
                        SetProgress(20);
                        if (bResult)
                        {
                            bResult = SendSimpleRequest("SET,DEVICE.RTK.RECORD_RAW,NO", true);
                        }
                        if (bResult)
                        {
                            bResult = SendSimpleRequest("SET,NETWORK.AUTO_CONNECT,NO", true);
                        }
                        SetProgress(30);

                        if (bResult)
                        {
                            bResult = SendSimpleRequest("SET,NETWORK.UPLOADGGA, 0", true);
                        }
                        if (bResult)
                        {
                            SetTimeoutTemporary(30);
                            bResult = SendSimpleRequest("SET,NETWORK.RESET", true);
                            ResetTimeout();
                        }
                        if (bResult)
                        {
                            if (GPSProfile.IntrumentType == InstrumentType.itGPSRover)
                            {
                                bResult = SendSimpleRequest("SET,DEVICE.SYS_MODE,ROVER", true);
                            } 
                            else if(GPSProfile.IntrumentType == InstrumentType.itGPSBase)
                            {
                                bResult = SendSimpleRequest("SET,DEVICE.SYS_MODE,BASE", true);
                            }
                        }
                        SetProgress(40);
                        if (bResult)
                        {
                            bResult = SendSimpleRequest("SET,GPS.RTKRESET", true);
                        }
                        if (bResult)
                        {
                            bResult = SendSimpleRequest("SET,NETWORK.APN," + GPSProfile.RTKSettings.Provider.APN, true);
                        }
                        if (bResult)
                        {
                            bResult = SendSimpleRequest("SET,NETWORK.APNUSER," + GPSProfile.RTKSettings.Provider.UserID, true);
                        } 
                        if (bResult)
                        {
                            bResult = SendSimpleRequest("SET,NETWORK.APNPASS," + GPSProfile.RTKSettings.Provider.Password, true);
                        }
                        if (bResult)
                        {
                            bResult = SendSimpleRequest("SET,NETWORK.MODE,NTRIP", true);
                        }
                        if (bResult)
                        {
                            SetTimeoutTemporary(30);
                            bResult = SendSimpleRequest("SET,NETWORK.RESET", true);
                            ResetTimeout();
                        }
                        SetProgress(50); 
                        // The data link is switched only when it is not already NETWORK; the loop
                        // then waits up to 8 × 15 s = 120 s for GetNetworkStatus to return 431 and
                        // stops early once it does.
                        if (GetDeviceCurrDataLink() != "NETWORK")
                        {
                            bResult = SendSimpleRequest("SET,DEVICE.CUR_DATALINK,NETWORK", true);
                            for (int i = 0; i < 8; i++)
                            {
                                Thread.Sleep(15000);
                                if (GetNetworkStatus() == 431) break;
                            }
                        }
                        if (bResult)
                        {
                            bResult = SendSimpleRequest("SET,NETWORK.ADDR," + GPSProfile.RTKSettings.NTRIPServer.IP, true);
                        }
                        if (bResult)
                        {
                            bResult = SendSimpleRequest("SET,NETWORK.PORT," + GPSProfile.RTKSettings.NTRIPServer.Port, true);
                        }
                        SetProgress(60);
                    }
                    // An active connection is dropped before the mountpoint query.
                    if (IsConnectedGPRS()) SendSimpleRequest("SET,NETWORK.DISCONNECT", true);
                    if (bResult)
                    {
                        SetProgress(70);
                        // The source table request gets the longest temporary timeout in this
                        // class, 120 units.
                        SetTimeoutTemporary(120);
                        m_sEndAnswer = "@GNSS,GET,NETWORK.MOUNTPOINTLIST";
                        string sAnswer;
                        if (m_Port != null)
                        {
                            if (m_Port.SendCommand("GET,NETWORK.MOUNTPOINTLIST" + Common.CR, out sAnswer))
                            {
                                SetProgress(80);
                                int i = sAnswer.IndexOf("@GNSS,GET,NETWORK.MOUNTPOINTLIST,OK,");
                                if (i >= 0)
                                {
                                    // Only the text from "SOURCETABLE 200 OK" up to
                                    // "ENDSOURCETABLE" is kept; if either marker is missing,
                                    // nothing is added.
                                    i = sAnswer.IndexOf("SOURCETABLE 200 OK");
                                    if (i >= 0)
                                    {
                                        sAnswer = sAnswer.Substring(i);
                                        i = sAnswer.IndexOf("ENDSOURCETABLE");
                                        if (i >= 0)
                                        {
                                            sAnswer = sAnswer.Substring(0, i);
                                            // Splitting on both CR and LF yields empty entries
                                            // between line breaks, and the header line is passed
                                            // too; GPSReceiver.AddMountpoint receives every piece.
                                            string[] vAnswer = sAnswer.Split(new char[] { '\r', '\n' });
                                            for (i = 0; i < vAnswer.Length; i++)
                                            {
                                                GPSReceiver.AddMountpoint(lst, vAnswer[i]);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    string sErrorCode, sErrorMessage;
                                    // On a non-OK reply the error is stored as "message (code)",
                                    // or as "Error:code" when the message is empty, so callers can
                                    // read it from m_sLastErrorMessage.
                                    ExtractErrorNumber(sAnswer, out sErrorCode, out sErrorMessage);
                                    if (sErrorMessage.Length > 0)
                                    {
                                        m_sLastErrorMessage = sErrorMessage + " (" + sErrorCode + ")";
                                    }
                                    else
                                    {
                                        m_sLastErrorMessage = "Error:" + sErrorCode;
                                    }
                                }
                            }
                        }
                        SetProgress(100);
                        m_sEndAnswer = "";
                        ResetTimeout();
                    }
                    return (lst.Count > 0);
                }
                catch (Exception)
                {
                
                }
                finally
                {
                    m_bConfiguring = false;
                }
            }
            return (lst.Count > 0);
        }
        /// <summary>
        /// Replaces each of the three TRIMTALK450 radio modes with its matching TRIMMARK3 mode and
        /// passes every other value through unchanged, before the number is sent as RADIO.MODE.
        /// </summary>
        private int GetRadioMode()
        {
            int iMode = GPSProfile.RTKSettings.RadioMode;
            if (iMode == (int)MIRITIA.Instruments.GPS.RadioMode.TRIMTALK450)
                iMode = (int)MIRITIA.Instruments.GPS.RadioMode.TRIMMARK3;
            else if (iMode == (int)MIRITIA.Instruments.GPS.RadioMode.TRIMTALK450_RTCM)
                iMode = (int)MIRITIA.Instruments.GPS.RadioMode.TRIMMARK3_RTCM;
            else if (iMode == (int)MIRITIA.Instruments.GPS.RadioMode.TRIMTALK450_TRANSPARENT)
                iMode = (int)MIRITIA.Instruments.GPS.RadioMode.TRIMMARK3_TRANSPARENT;
            return iMode;
        }

        /// <summary>
        /// Starts NMEA logging once. For the S10 flag, m_FirmwareVer is set to Default only for the
        /// base call and restored afterwards. GEPOSE logging then follows.
        /// </summary>
        protected override void StartLogNMEA(GPSPollingRequest polReq)
        {
            if (!bLoggingNMEA)
            {
                GPSFirmwareVer oldFirmware = m_FirmwareVer;
                if (m_bStonexS10) m_FirmwareVer = GPSFirmwareVer.Default;
                base.StartLogNMEA(polReq);
                if (m_bStonexS10) m_FirmwareVer = oldFirmware;
                StartLogGEPOSE();
            }
        }

        /// <summary>
        /// Requests the pose log at 5 Hz, plus the GEGND log when the S10 flag is off; nothing is
        /// sent without a tilt sensor. ConnectGPRS calls this again after connecting.
        /// </summary>
        void StartLogGEPOSE()
        {
            if (m_bTiltOnBoard)
            {
                string sCmd = "LOG,GEPOSE,ONTIME,5HZ";
                SendSimpleRequest(sCmd, false);
                if (!m_bStonexS10)
                {
                    sCmd = "LOG,GEGND,ONTIME,5HZ";
                    SendSimpleRequest(sCmd, false);
                }
            }
        }

        public override bool UseCompass
        {
            get
            {
                return base.UseCompass;
            }
            set
            {
                // The setter also passes the flag to the NMEA parser, so position parsing follows
                // the compass setting.
                base.UseCompass = value;
                m_nmeaparser.UseCompassPosition = value;
            }
        }

        /// <summary>
        /// With the internal modem, the status codes 418, 433, 435 and 437 count as connected; with
        /// an external modem, received NTRIP corrections count. Any other RTKDevice gives false.
        /// </summary>
        public override bool IsConnectedGPRS()
        {
            if (GPSProfile.RTKSettings.RTKDevice == MIRITIA.Instruments.GPS.RTKDevice.rtkGPRSInternal)
            {
                int iStatus = GetNetworkStatus();
                switch (iStatus)
                {
                    case 418:
                    case 433:
                    case 435:
                    case 437:return true;
                }
            }
            else if (GPSProfile.RTKSettings.RTKDevice == MIRITIA.Instruments.GPS.RTKDevice.rtkGPRSExternal)
            {
                return IsReceivingNTRIPCorrections();
            }
            return false;
        }

        public override bool ConnectGPRS()
        {
            if (m_Port == null) return false;
            if (GPSProfile.RTKSettings.RTKDevice == MIRITIA.Instruments.GPS.RTKDevice.rtkGPRSInternal)
            {
                // For a rover aimed at one fixed server address and port, the mountpoint list is
                // requested and its answer discarded before the base connect runs.
                if (GPSProfile.IntrumentType == InstrumentType.itGPSRover && GPSProfile.RTKSettings.NTRIPServer.IP == "192.168.100.60" && GPSProfile.RTKSettings.NTRIPServer.Port == "80")
                {
                    m_sEndAnswer = "@GNSS,GET,NETWORK.MOUNTPOINTLIST";
                    m_Port.SendCommand("GET,NETWORK.MOUNTPOINTLIST" + Common.CR, out string sAnswer);
                    m_sEndAnswer = "";
                }
            }
            // Pose logging is requested again after the connection attempt, whatever the result.
            bool bResult = base.ConnectGPRS();
            StartLogGEPOSE();
            return bResult;
        }
        public override void SetRTKExtraSafe(bool bRTKExtraSafe)
        {
            string sCommand;
            if (bRTKExtraSafe)
                sCommand = "SET,GPS.RTKQUALITYLEVEL,EXTRA_SAFE";
            else
                sCommand = "SET,GPS.RTKQUALITYLEVEL,NORMAL";
            // The quality level is applied and then RTK is reset, even if the command was refused.
            SendSimpleRequest(sCommand, true);
            ResetRTK();
        }

        /// <summary>
        /// Handles RTCM 3.1 messages only when RTCM31 is enabled. Types 1021 and 1023 are decoded
        /// and applied, and 1025 is handled only when RTCM1025 is also set. Every message in this
        /// mode is then logged with its header and raw bytes.
        /// </summary>
        public override void m_nmeaparser_OnRTCM31(int iMsgGroup, int iMsgType, int iBytes, byte[] vData)
        {
            if (GPSProfile.RTKSettings.RTCM31)
            {
                if (iMsgType == 1021)
                {
                    RTCM1021 datum;
                    if (DecodeRTCM1021(vData, out datum, true))
                    {
                        if (m_Port != null)
                            m_Port.WriteLogFile("SET RTCM1021");
                        SetRTCM1021DatumParameters(datum);
                    }
                }
                else if (iMsgType == 1023)
                {
                    RTCM1023 datumMod;
                    if (DecodeRTCM1023(vData, out datumMod, true))
                    {
                        SetRTCM1023(datumMod);
                    }
                }
                else if ((iMsgType == 1025) && GPSProfile.RTKSettings.RTCM1025)
                {
                    RTCM1025 dGeo;
                    if (DecodeRTCM1025(vData, out dGeo, true))
                    { 
                        SetRTCM1025(dGeo);
                    }
                }

                if (m_Port != null)
                    m_Port.WriteLogFile("RTCM3.1: " + iMsgGroup.ToString() + "," + iMsgType.ToString() + "," +
                            iBytes.ToString() + "," + vData.Length.ToString());

                // Each byte is logged in decimal inside angle brackets; for example, bytes 211 and
                // 0 become "<<<211><0>>>".
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < vData.Length; i++)
                {
                    sb.Append("<");
                    sb.Append(vData[i].ToString());
                    sb.Append(">");
                }
                if (m_Port != null)
                    m_Port.WriteLogFile("<<" + sb.ToString() + ">>");
            }
        }

        protected override void m_Port_OnConnectionLost(object sender, EventArgs e)
        {
            DoConnectionLost();
        }

        public override bool Reconnect()
        {
            // Returns false when there is no port; otherwise the result is the port's reconnect
            // result.
            return ((m_Port != null) && m_Port.Reconnect());
        }
        public override void AbortReconnect()
        {
            if (m_Port != null)
                m_Port.AbortReconnect();
        }

        int m_iKeepAliveRequests;
        /// <summary>
        /// Reads the battery on the first call and again once UpdateFrequency × count reaches
        /// 20000. With UpdateFrequency 1000, the count resets at 20, so the battery is read on
        /// calls 1, 21, 41 and so on. With UpdateFrequency 0 it is read only once.
        /// </summary>
        public override void KeepAlive()
        {
            if (GPSProfile.GPSSettings.UpdateFrequency * m_iKeepAliveRequests >= 20000)
                m_iKeepAliveRequests = 0;
            if (m_iKeepAliveRequests == 0)
            {
                GetBatteryLevels();
            }
            m_iKeepAliveRequests++;
        }

        /// <summary>
        /// Returns 0 when not connected or while configuring. While polling is active, the request
        /// is only sent and 0 is returned; the reply arrives through ExternalParser. Otherwise the
        /// reply is read synchronously and stored with SetGDOP.
        /// </summary>
        public override float GetGDOP()
        {
            float dResult = 0;
            if (m_bConnected && !m_bConfiguring)
            {
                if (m_bPollingActive)
                {
                    SendSimpleRequest("GET,GPS.DOP.GDOP", false);
                }
                else
                {
                    string sAnswer = "";
                    string sTest = "@GNSS,GET,GPS.DOP.GDOP,OK,";

                    m_sEndAnswer = "@GNSS,GET,GPS.DOP.GDOP";
                    if (m_Port != null)
                    {
                        if (m_Port.SendCommand("GET,GPS.DOP.GDOP" + Common.CR, out sAnswer))
                        {
                            int index = sAnswer.IndexOf(sTest);
                            if (index >= 0)
                            {
                                sAnswer = sAnswer.Substring(index + sTest.Length);
                                sAnswer = CleanString(sAnswer);
                                dResult = (float)StringConverter.StringToDouble(sAnswer, out bool bError);
                                if (!bError)
                                {
                                    SetGDOP(dResult);
                                }
                            }
                        }
                    }
                }
            }
            return dResult;
        }  

        /// <summary>
        /// Handles GDOP replies from the polling stream and sends all other data to the base
        /// parser. A GDOP line whose number cannot be parsed is consumed without calling the base.
        /// </summary>
        public override void ExternalParser(string sData)
        {
            //@GNSS,GET,GPS.DOP.GDOP,OK,0.7
            string sTest = "GET,GPS.DOP.GDOP,OK,";
            int index = sData.IndexOf(sTest);
            if (index >= 0)
            {
                // For "@GNSS,GET,GPS.DOP.GDOP,OK,0.7", the text after the matched prefix is "0.7",
                // which CleanString and StringToDouble turn into 0.7.
                sData = sData.Substring(index + sTest.Length);
                sData = this.CleanString(sData);
                float fGDOP = (float)StringConverter.StringToDouble(sData, out bool bError);
                if (!bError)
                {
                    this.SetGDOP(fGDOP);
                    return;
                }
            }
            else
                base.ExternalParser(sData);
        }   
        
        /// <summary>
        /// Selects the storage medium, then, when post-processing logging is on, sets the RINEX
        /// version and the observer and agency fields before the base starts logging. A file type
        /// other than Rinex2 or Rinex3 sends RINEX,NO.
        /// </summary>
        public override void StartFileLogging(bool bStatic, string sFileName, out bool bErrorOnPPData)
        {   
            SetMemoryType();
            if (GPSProfile.GPSSettings.LogDataPP)
            {
                string sCommand;
                if (GPSProfile.GPSSettings.PPFileType == TPPFileType.Rinex3)
                    sCommand = "SET,DEVICE.RECORD.RINEX,RINEX3";
                else if (GPSProfile.GPSSettings.PPFileType == TPPFileType.Rinex2)
                    sCommand = "SET,DEVICE.RECORD.RINEX,RINEX2";
                else 
                   sCommand = "SET,DEVICE.RECORD.RINEX,NO";
                SendSimpleRequest(sCommand, true);
                if ((GPSProfile.GPSSettings.PPFileType == TPPFileType.Rinex3) ||
                    (GPSProfile.GPSSettings.PPFileType == TPPFileType.Rinex2))
                {
                    sCommand = "SET,DEVICE.RECORD.OBSERVER,X-PAD";
                    SendSimpleRequest(sCommand, true);

                    sCommand = "SET,DEVICE.RECORD.AGENCY,X-PAD";
                    SendSimpleRequest(sCommand, true);
                }
            }
            base.StartFileLogging(bStatic, sFileName, out bErrorOnPPData);
        }

        public override bool StartPointLogging(string sPointName, short iOccTime, double dAntennaHeight)
        {
            SetMemoryType();           
            // The RINEX settings are sent only for static sessions; kinematic points go straight
            // to the base logger after the storage selection.
            if(m_bStatic)
            {
                string sCommand;
                if (GPSProfile.GPSSettings.PPFileType == TPPFileType.Rinex3)
                    sCommand = "SET,DEVICE.RECORD.RINEX,RINEX3";
                else if (GPSProfile.GPSSettings.PPFileType == TPPFileType.Rinex2)
                    sCommand = "SET,DEVICE.RECORD.RINEX,RINEX2";
                else
                    sCommand = "SET,DEVICE.RECORD.RINEX,NO";
                SendSimpleRequest(sCommand, true);

                if ((GPSProfile.GPSSettings.PPFileType == TPPFileType.Rinex3) ||
                    (GPSProfile.GPSSettings.PPFileType == TPPFileType.Rinex2))
                {                    
                   sCommand = "SET,DEVICE.RECORD.OBSERVER,X-PAD";
                   SendSimpleRequest(sCommand, true);

                   sCommand = "SET,DEVICE.RECORD.AGENCY,X-PAD";
                   SendSimpleRequest(sCommand, true);
                }

            }
            return base.StartPointLogging(sPointName, iOccTime, dAntennaHeight);
        }

        /// <summary>
        /// Sends the preferred-disk command for internal memory or SD card; any other PPMemoryType
        /// sends nothing.
        /// </summary>
        private void SetMemoryType()
        {
           string sMemoryType;
           if (GPSProfile.GPSSettings.PPMemoryType == PPMemoryType.InternalMemory)
           {
               sMemoryType = "SET,DISK.PREFERED,INTERNAL";
               SendSimpleRequest(sMemoryType, true);
               return;
           }
           else
               if (GPSProfile.GPSSettings.PPMemoryType == PPMemoryType.SDCard)
           {
               sMemoryType = "SET,DISK.PREFERED,SDCARD";
               SendSimpleRequest(sMemoryType, true);
           }
        }

        /// <summary>
        /// Takes size and free space from the base, then replaces free space with the receiver's
        /// free-space reply for the selected disk. For example, "...,OK,2048" gives 2048000. If no
        /// query was made or the reply has no ",OK,", the base values stay; an empty value after
        /// ",OK," returns false.
        /// </summary>
        public override bool GetMemoryInfo(out long iMemorySize, out long iMemoryFree)
        {
            bool bSuccess = base.GetMemoryInfo(out iMemorySize, out iMemoryFree);
            SetMemoryType();
            string sAnswer = "";
            if(GPSProfile.GPSSettings.PPMemoryType == PPMemoryType.InternalMemory)
            {             
                m_sEndAnswer = "@GNSS,GET,DISK.INT_FREESPACE";
                if (m_Port != null)
                {
                    if (m_Port.SendCommand("GET,DISK.INT_FREESPACE" + Common.CR, out sAnswer))
                    {
                        bSuccess = true;
                    }               
                }
                m_sEndAnswer = "";
            }
            else if(GPSProfile.GPSSettings.PPMemoryType == PPMemoryType.SDCard)
            {
                m_sEndAnswer = "@GNSS,GET,DISK.SD_FREESPACE";
                if (m_Port != null)
                {
                    if (m_Port.SendCommand("GET,DISK.SD_FREESPACE" + Common.CR, out sAnswer))
                    {
                        bSuccess = true;
                    }
                }
                m_sEndAnswer = "";
            }

            if(bSuccess)
            {
                int index = sAnswer.IndexOf(",OK,");
                if (index >= 0)
                {
                    sAnswer = sAnswer.Substring(index + 4);
                    sAnswer = CleanString(sAnswer);
                    if (sAnswer.Length > 0)
                    {
                        iMemoryFree = StringConverter.StringToInt(sAnswer) * 1000L;
                        bSuccess = true;
                    }
                    else
                    {
                        bSuccess = false;
                    }
                }
            }

            return bSuccess;
        }
    }
}
