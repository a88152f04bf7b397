/*
 * Runs a total station through text commands such as "get/…", "set/…" and "meas/…". An optional
 * System.Timers timer keeps polling angles, tilt and battery level in the background. Every method
 * that sends its own command first checks PollingActive, stops polling and aborts the port, and
 * restarts polling when it is done, so that timer reads and direct commands never share the port
 * at the same moment. Angle replies in gon are converted to radians and cached in the base-class
 * fields m_dCurrentHA, m_dCurrentVA, m_dLastSD and m_currentAngleStatus, which Measure and SetHA
 * then read. Configuration commands go through SendConfigurationCommand, which retries only when
 * polling is off.
 */
using Android.Content;
using System;
using System.Collections.Generic;
using MIRITIA.Core;
using System.Timers;
using System.Threading;

namespace MIRITIA.Instruments.TPS
{
    public class TPS_ZalnoLixZipp20 : TPSInstrument
    {
        //Lettura da timer in corso
        bool m_bTmBusy;

        /// <summary>
        /// Null when the profile update frequency is zero or negative; StartPolling then never
        /// enables background reads.
        /// </summary>
        System.Timers.Timer m_Timer;

        //Settare a True per fermare
        bool m_bStopMeasure;

        public TPS_ZalnoLixZipp20(Context context, InstrumentProfileTPS profile)
            : base(context, profile)
        {
            m_bTmBusy = false;
            // UpdateFrequency is used directly as the Interval in milliseconds. Elapsed runs on a
            // thread-pool thread, which is why Timer_Elapsed guards itself with m_bTmBusy.
            if (profile.TPSSettings.UpdateFrequency > 0)
            {
                m_Timer = new System.Timers.Timer();
                m_Timer.Interval = profile.TPSSettings.UpdateFrequency;
                m_Timer.Elapsed += new ElapsedEventHandler(Timer_Elapsed);
            }
            else
            {
                m_Timer = null;
            }
            m_bStopMeasure = false;
        }

        protected override void StartDeviceConnection()
        {
            m_bConnecting = true;
            m_bOpenPort = OpenPort();
            if (m_bOpenPort == true)
            {
                string sReadData;
                // The edm_mode query serves as the presence check: any complete reply marks the
                // device as connected.
                if (m_port.SendCommand("get/edm_mode" + Common.CR, out sReadData) == true)
                {
                    m_bConnected = true;
                    TPSConnected("TPS Zipp20");

                    //Upload impostazioni commessa
                    m_port.TimeoutLength = 2;
                    DeviceConnectionCompleted();
                }
            }
            if (m_bConnected == false)
                TPSNotFound();

            m_bConnecting = false;
        }

        public override void DisconnectDevice()
        {
            base.DisconnectDevice();
            // Stops background reads when the link is closed. The timer object is kept, so
            // StartPolling can enable it again.
            if (m_Timer != null)
            {
                m_Timer.Stop();
            }
            m_bConnecting = false;
            m_bConnected = false;
        }

        public override void DisposeDevice(bool bFinalDestroy)
        {
            base.DisposeDevice(bFinalDestroy);
        }

        protected override void ConfigureTPS()
        {
            //Spegniamo tutto
            m_tpsSettings.TPSSettings.LaserPointer = false;
            m_tpsSettings.TPSSettings.NavLight = false;
            m_tpsSettings.TPSSettings.Reticle = false;

            //Impostazioni generali
            SendConfigurationCommand("set/angle_unit/0" + Common.CR);
            SendConfigurationCommand("set/distance_unit/0" + Common.CR);
            SendConfigurationCommand("set/hz_direction/0" + Common.CR);
            SendConfigurationCommand("set/ppm/0" + Common.CR);
            SendConfigurationCommand("set/temp_pressure/12,1013" + Common.CR);
            SendConfigurationCommand("set/refraction_coeff/0.13" + Common.CR);
            SendConfigurationCommand("set/hz_correction/1" + Common.CR);

            //Carichiamo impostazioni da commessa
            SetReflectorType(m_tpsSettings.TPSSettings.ReflectorType);
            SetEDMMode(m_tpsSettings.TPSSettings.EDMMode);

            SetLaserPointer(false);
            SetNavLight(false);
            SetReticle(false);

            // Forces compensator value 2 into the settings, which SetCompensator sends as the
            // two-axis option.
            m_tpsSettings.TPSSettings.Compensator = 2;
            SetCompensator(m_tpsSettings.TPSSettings.Compensator);
            SetLaserPlummetIntensity(m_tpsSettings.TPSSettings.LaserPlummetIntensity);

            // Reads and caches the battery level once during configuration.
            GetPowerLevel();
        }

        //------------------------------------------------------------------------
        // SUMMARY
        //    Seleziona la modalità di misura della distanza
        //
        // INPUT
        //    - mode [TPSEDMMode] : modalità di misura
        //------------------------------------------------------------------------           
        public override void SetEDMMode(TPSEDMMode mode)
        {
            // An unchanged mode sends nothing. A new mode re-applies the reflector type, because
            // the single edm_mode command sent there encodes both the reflector and the EDM mode.
            if (mode != m_tpsSettings.TPSSettings.EDMMode)
            {
                base.SetEDMMode(mode);
                SetReflectorType(m_tpsSettings.TPSSettings.ReflectorType);
            }
        }

        public override void SetReflectorType(TPSReflectorType mode)
        {
            base.SetReflectorType(mode);
            // The EDM mode below is read from m_tpsSettings, not passed in, so SetEDMMode must run
            // base.SetEDMMode first.
            bool bPollingActive = PollingActive();
            if (bPollingActive == true)
            {
                StopPolling();
                m_port.Abort();
            }

            // Example mappings: a prism with Fast sends edm_mode 1, Continuous sends 5, and any
            // other mode sends 0. Reflectorless with Continuous sends 9, and any other mode sends
            // 7. Tape always sends 10.
            if (mode == TPSReflectorType.Prism || mode == TPSReflectorType.ReflectorLongRange)
            {
                if (m_tpsSettings.TPSSettings.EDMMode == TPSEDMMode.Fast)
                {
                    SendConfigurationCommand("set/edm_mode/1" + Common.CR);
                }
                else if (m_tpsSettings.TPSSettings.EDMMode == TPSEDMMode.Continuous)
                {
                    SendConfigurationCommand("set/edm_mode/5" + Common.CR);
                }
                else
                {
                    SendConfigurationCommand("set/edm_mode/0" + Common.CR);
                }
            }
            else if (mode == TPSReflectorType.ReflectorLess)
            {
                if (m_tpsSettings.TPSSettings.EDMMode == TPSEDMMode.Continuous)
                {
                    SendConfigurationCommand("set/edm_mode/9" + Common.CR);
                }
                else
                {
                    SendConfigurationCommand("set/edm_mode/7" + Common.CR);
                }
            }
            else if (mode == TPSReflectorType.Tape)
            {
                SendConfigurationCommand("set/edm_mode/10" + Common.CR);
            }

            // Called after the mode command so that the prism type and constant follow the
            // reflector just chosen.
            SetPrismType();

            if (bPollingActive == true)
            {
                StartPolling();
            }
        }

        private void SetPrismType()
        {
            if (m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.Prism || m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.ReflectorLongRange)
            {
                //Cambiamo il prisma
                string sCommand;
                // MiniPrism344 and Custom both send prism type 0 and then set their own constant
                // below. Any type not listed sends 1.
                if (m_tpsSettings.TargetIR.PrismType == TPSPrismType.MiniPrism)
                    sCommand = "set/prism_type/2";
                else if (m_tpsSettings.TargetIR.PrismType == TPSPrismType.MiniPrism360)
                    sCommand = "set/prism_type/7";
                else if (m_tpsSettings.TargetIR.PrismType == TPSPrismType.Prism360)
                    sCommand = "set/prism_type/3";
                else if (m_tpsSettings.TargetIR.PrismType == TPSPrismType.MiniPrism344)
                    sCommand = "set/prism_type/0";
                else if (m_tpsSettings.TargetIR.PrismType == TPSPrismType.Custom)
                    sCommand = "set/prism_type/0";
                else
                    sCommand = "set/prism_type/1";
                SendConfigurationCommand(sCommand + Common.CR);

                // Example: MiniPrism344 sends "set/prism_cons/+000034.4", while Custom sends the
                // constant stored in the profile.
                if (m_tpsSettings.TargetIR.PrismType == TPSPrismType.MiniPrism344)
                {
                    SetCustomPrismConstant(34.4d);
                }
                else if (m_tpsSettings.TargetIR.PrismType == TPSPrismType.Custom)
                {
                    SetCustomPrismConstant(m_tpsSettings.TargetIR.PrismConstant);
                }
            }
            else if (m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.ReflectorLess)
            {
            }
            else if (m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.Tape)
            {
                // Tape uses a zero constant. Reflectorless sends nothing here.
                SetCustomPrismConstant(0.0d);
            }
        }

        public override void SetLaserPointer(bool bValue)
        {
            base.SetLaserPointer(bValue);
            bool bPollingActive = PollingActive();
            if (bPollingActive == true)
            {
                StopPolling();
                m_port.Abort();
            }
            if (bValue == true)
                SendConfigurationCommand("set/laser_pointer/1" + Common.CR);
            else
                SendConfigurationCommand("set/laser_pointer/0" + Common.CR);

            if (bPollingActive == true)
            {
                StartPolling();
            }
        }

        /// <summary>
        /// Switching the plummet on also re-sends the stored intensity. Switching it off sends only
        /// the off command.
        /// </summary>
        public override void SetLaserPlummet(bool bValue)
        {
            if (bValue == true)
            {
                SendConfigurationCommand("set/laser_plumb/1" + Common.CR);
                SetLaserPlummetIntensity(m_tpsSettings.TPSSettings.LaserPlummetIntensity);
            }
            else
                SendConfigurationCommand("set/laser_plumb/0" + Common.CR);
        }

        public override void SetLaserPlummetIntensity(short iValue)
        {
            // Shifts the 0-based setting up by one. Example: 1 (medium) is sent as
            // "set/laser_pl_intensity/2", and any value above 2 or below 0 is sent as 4.
            base.SetLaserPlummetIntensity(iValue);
            {
                //0: low, 1: medium, 2: high, 3: auto; default: 2
                if (iValue == 0)
                    iValue = 1;
                else if (iValue == 1)
                    iValue = 2;
                else if (iValue == 2)
                    iValue = 3;
                else
                    iValue = 4;
                SendConfigurationCommand("set/laser_pl_intensity/" + iValue.ToString() + Common.CR);
            }
        }

        protected override bool SetHA(double dHorizAngle)
        {
            bool bReturnValue = false;

            bool bPollingActive = PollingActive();
            if (bPollingActive == true)
            {
                StopPolling();
                m_port.Abort();
            }

            // The angle is normalised with AngleType.Deg360 before it is formatted with nine
            // decimals using the shared number format.
            dHorizAngle = Utility.AdjustAngle(dHorizAngle, AngleType.Deg360);

            // The tolerance is 1/720 degree, which is 5 arcseconds, converted to radians.
            double dDeltaRad = Utility.DegreesToRadians(0.001388888888888889d);

            // Up to three attempts, each 100 ms apart. Each attempt sends the value, reads the
            // angles back and stops as soon as the read-back HA is within the tolerance. After
            // three misses the method returns false.
            for (int iTask = 0; iTask < 3; iTask++)
            {
                string sReadData;
                if (m_port.SendCommand("set/hz_angle/" + dHorizAngle.ToString("F9", StringConverter.nfs.nfi) + Common.CR, out sReadData) == true)
                {
                    if (GetHAVA(true) == TPSMeasureResult.OK)
                    {
                        if (Math.Abs(dHorizAngle - m_dCurrentHA.Value) <= dDeltaRad)
                        {
                            bReturnValue = true;
                            break;
                        }
                    }
                }
                Thread.Sleep(100);
            }

            if (bPollingActive == true)
            {
                StartPolling();
            }

            return bReturnValue;
        }

        public override bool SupportEBubble
        {
            get
            {
                return true;
            }
        }

        public override bool SupportSwitchOFF
        {
            get
            {
                return true;
            }
        }

        public override void SwitchOFF()
        {
            // Polling is stopped and not restarted, since the instrument is being switched off.
            StopPolling();
            m_port.Abort();
            SendConfigurationCommand("%F1Q,11015:" + Common.CR);
        }

        protected override bool Measure(bool bMeasureDist, bool bShowMsg, out double dHorizAngle, out double dVertAngle, out XDouble dSlopeDist)
        {
            int iError = 0;
            TPSMeasureResult measureResult = TPSMeasureResult.CommunicationError;
            dHorizAngle = 0;
            dVertAngle = 0;
            dSlopeDist.IsValue = false;
            dSlopeDist.Value = 0;

            // Uses one meas/all request when a distance is wanted and GetHAVA otherwise. An "@E"
            // error code in the reply maps to EDMError or LevelError. Errors are shown only when
            // bShowMsg is set, and polling restarts on every path.
            bool bPollingActive = PollingActive();
            if (bPollingActive == true)
            {
                StopPolling();
                m_port.Abort();
            }

            try
            {
                if (bMeasureDist)
                {
                    // Allows 30 seconds for the distance measurement. ResetTimeout below restores
                    // the usual value, unless an exception skips it.
                    m_port.SetTimeoutTemporary(30);

                    string sReadData;
                    if (m_port.SendCommand("meas/all" + Common.CR, out sReadData))
                    {
                        sReadData = sReadData.Trim();
                        bool bParsingError;
                        string[] sMeasData = sReadData.Split(',');
                        // A successful reply has three fields in the order distance, HA, VA. The
                        // angles are in gon, because angle_unit was set to 0 during configuration.
                        if (sMeasData.Length == 3)
                        {
                            XDouble dHA2;
                            dHA2.Value = StringConverter.StringToDouble(sMeasData[1], out bParsingError);
                            dHA2.IsValue = (bParsingError == false);
                            XDouble dVA2;
                            dVA2.Value = StringConverter.StringToDouble(sMeasData[2], out bParsingError);
                            dVA2.IsValue = (bParsingError == false);
                            if (dHA2.IsValue == true && dVA2.IsValue == true)
                            {
                                m_dCurrentHA.Value = Utility.GradsToRadians(dHA2.Value);
                                m_dCurrentHA.IsValue = true;
                                m_dCurrentVA.Value = Utility.GradsToRadians(dVA2.Value);
                                m_dCurrentVA.IsValue = true;
                                CheckVA();

                                // A distance that fails to parse still yields OK, with
                                // dSlopeDist.IsValue set to false.
                                dSlopeDist.Value = StringConverter.StringToDouble(sMeasData[0], out bParsingError);
                                dSlopeDist.IsValue = (bParsingError == false);

                                dHorizAngle = m_dCurrentHA.Value;
                                dVertAngle = m_dCurrentVA.Value;

                                m_currentAngleStatus = TPSMeasureResult.OK;
                                measureResult = TPSMeasureResult.OK;
                            }
                            else
                            {
                                measureResult = TPSMeasureResult.CommunicationError;
                            }
                        }
                        else
                        {
                            // Any reply that does not have three fields is searched for "@E"
                            // followed by a three-digit code. Example: a reply containing "@E139"
                            // sets iError to 139.
                            int iPos = sReadData.IndexOf("@E");
                            if (iPos >= 0)
                            {
                                if (sReadData.Length >= 5)
                                {
                                    iError = StringConverter.StringToInt(sReadData.Substring(iPos + 2, 3));
                                }
                            }


                            if (iError == 139)
                            {
                                //Electronic distance measurement out of range
                                measureResult = TPSMeasureResult.EDMError;
                            }
                            else if (iError == 151)
                            {
                                //Compensator out of range
                                measureResult = TPSMeasureResult.LevelError;
                            }
                            else
                            {
                                measureResult = TPSMeasureResult.CommunicationError;
                            }
                        }
                    }
                    else
                    {
                        measureResult = TPSMeasureResult.Timeout;
                    }
                    // Runs only when the request was sent. A thrown exception skips it and leaves
                    // the 30-second timeout in place.
                    m_port.ResetTimeout();
                }
                else
                {
                    measureResult = GetHAVA(true);
                    if (measureResult == TPSMeasureResult.OK)
                    {
                        dHorizAngle = m_dCurrentHA.Value;
                        dVertAngle = m_dCurrentVA.Value;
                    }
                }
            }
            catch
            {
                measureResult = TPSMeasureResult.CommunicationError;
            }

            if (bShowMsg && measureResult != TPSMeasureResult.OK)
                ShowMeasureError(measureResult, iError);

            if (bPollingActive == true)
            {
                StartPolling();
            }

            return measureResult == TPSMeasureResult.OK;
        }

        public override void StopMeasure()
        {
            // Has an effect only in Continuous mode while a measurement is marked as running. It
            // raises a flag, and the next GetHAVA call acts on that flag.
            if (m_tpsSettings.TPSSettings.EDMMode == TPSEDMMode.Continuous)
            {
                if (m_bIsMeasuring == true)
                {
                    m_bStopMeasure = true;
                }
            }
        }

        private TPSMeasureResult GetHAVA(bool bAccurate)
        {
            // A pending stop request replaces the reading: stop_tracking is sent, both flags are
            // cleared, and the previous status is returned.
            if (m_bStopMeasure)
            {
                if (m_tpsSettings.TPSSettings.EDMMode == TPSEDMMode.Continuous && m_bIsMeasuring == true)
                {
                    m_port.SendCommand("meas/stop_tracking" + Common.CR);
                    m_bStopMeasure = false;
                    m_bIsMeasuring = false;
                }
            }
            else
            {
                string sCommand;
                // While tracking, a different query returns the distance together with the angles.
                if (m_tpsSettings.TPSSettings.EDMMode == TPSEDMMode.Continuous && m_bIsMeasuring == true)
                {
                    //After start tracking
                    sCommand = "get/tracking_data_all";
                }
                else
                {
                    sCommand = "meas/angle_gon";
                }

                string sReadData;
                if (m_port.SendCommand(sCommand + Common.CR, out sReadData) == true)
                {
                    sReadData = sReadData.Trim();
                    bool bParsingError;
                    string[] sMeasData = sReadData.Split(',');
                    // Two fields are read as HA,VA. Three fields are read as SD,HA,VA. Example:
                    // "12.345,100.0000,95.0000" gives an SD of 12.345 and an HA of 100 gon, which
                    // is π/2 rad.
                    if (sMeasData.Length >= 2)
                    {
                        XDouble dHA;
                        XDouble dVA;
                        int iPos = 0;
                        if (sMeasData.Length == 3)
                            iPos = 1;
                        dHA.Value = StringConverter.StringToDouble(sMeasData[0 + iPos], out bParsingError);
                        dHA.IsValue = (bParsingError == false);
                        dVA.Value = StringConverter.StringToDouble(sMeasData[1 + iPos], out bParsingError);
                        dVA.IsValue = (bParsingError == false);
                        if (dHA.IsValue == true && dVA.IsValue == true)
                        {
                            m_dCurrentHA.Value = Utility.GradsToRadians(dHA.Value);
                            m_dCurrentHA.IsValue = true;
                            m_dCurrentVA.Value = Utility.GradsToRadians(dVA.Value);
                            m_dCurrentVA.IsValue = true;
                            CheckVA();

                            if (sMeasData.Length == 3)
                            {
                                m_dLastSD.Value = StringConverter.StringToDouble(sMeasData[0], out bParsingError);
                                m_dLastSD.IsValue = (bParsingError == false);
                            }

                            m_currentAngleStatus = TPSMeasureResult.OK;
                        }
                        else
                        {
                            // An angle field that fails to parse is reported as LevelError, not
                            // CommunicationError.
                            m_currentAngleStatus = TPSMeasureResult.LevelError;
                        }
                    }
                    else
                    {
                        m_currentAngleStatus = TPSMeasureResult.CommunicationError;
                    }
                }
                else
                {
                    m_currentAngleStatus = TPSMeasureResult.Timeout;
                }

                //Se errori -> azzero
                if (m_currentAngleStatus != TPSMeasureResult.OK)
                {
                    // After any failure the cached angles are invalidated, so nothing reads stale
                    // values as current. The last distance is also cleared, but only in Continuous
                    // mode.
                    m_dCurrentHA.Value = 0;
                    m_dCurrentHA.IsValue = false;
                    m_dCurrentVA.Value = 0;
                    m_dCurrentVA.IsValue = false;
                    if (m_tpsSettings.TPSSettings.EDMMode == TPSEDMMode.Continuous)
                    {
                        m_dLastSD.Value = 0;
                        m_dLastSD.IsValue = false;
                    }
                }
            }

            return m_currentAngleStatus;
        }

        public override void SetCompensator(short iCompensator)
        {
            // The value is sent as 0 (off) or 1 (one axis). Any other value, including a negative
            // one, is sent as 2 (two axes).
            base.SetCompensator(iCompensator);
            {
                //0: off; 1: 1-axis; 2: 2-axes
                if (iCompensator == 0)
                    SendConfigurationCommand("set/tilt_correction/0" + Common.CR);
                else if (iCompensator == 1)
                    SendConfigurationCommand("set/tilt_correction/1" + Common.CR);
                else
                    SendConfigurationCommand("set/tilt_correction/2" + Common.CR);
            }
        }

        public override bool PollingEBubble
        {
            get
            {
                return base.PollingEBubble;
            }
            set
            {
                base.PollingEBubble = value;
                // Tilt polling uses a 200 ms interval and angle polling a 500 ms interval. Either
                // one replaces the interval taken from the profile.
                if (m_Timer != null)
                {
                    if (value == true)
                        m_Timer.Interval = 200.0d;
                    else
                        m_Timer.Interval = 500.0d;
                }
            }
        }

        private TPSMeasureResult GetEBubble()
        {
            string sReadData = "";
            TPSMeasureResult status = TPSMeasureResult.OK;
            // The reply is read as X,Y, and both values are stored negated. When the send itself
            // fails, status stays OK and the cached bubble values are left untouched.
            if (m_port.SendCommand("meas/tilt_all" + Common.CR, out sReadData))
            {
                sReadData = sReadData.Trim();
                string[] sMeasData = sReadData.Split(',');
                if (sMeasData.Length >= 2)
                {
                    if (status == TPSMeasureResult.OK)
                    {
                        bool bParsingError;
                        m_dCurrentBubbleY.Value = -StringConverter.StringToDouble(sMeasData[1], out bParsingError);
                        m_dCurrentBubbleY.IsValue = (bParsingError == false);

                        m_dCurrentBubbleX.Value = -StringConverter.StringToDouble(sMeasData[0], out bParsingError);
                        m_dCurrentBubbleX.IsValue = (bParsingError == false);
                    }
                }
                else
                {
                    status = TPSMeasureResult.CommunicationError;
                }
            }

            // A reply with fewer than two fields clears both bubble values and marks them invalid.
            if (status != TPSMeasureResult.OK)
            {
                m_dCurrentBubbleX.Value = 0;
                m_dCurrentBubbleX.IsValue = false;
                m_dCurrentBubbleY.Value = 0;
                m_dCurrentBubbleY.IsValue = false;
            }

            return m_currentAngleStatus;
        }

        public override bool UseInternalPrismConstant()
        {
            return true;
        }

        public override bool SupportRL()
        {
            return true;
        }

        public override bool SupportRLLongRange()
        {
            return false;
        }

        public override bool SupportLaserPointer()
        {
            return true;
        }

        public override bool SupportCustomTargets()
        {
            return true;
        }

        private bool GetPowerLevel()
        {
            bool bPollingActive = PollingActive();
            if (bPollingActive == true)
            {
                StopPolling();
                m_port.Abort();
            }

            bool bResult = false;
            // 255 marks the level as unknown until a reply is parsed. GetBatteryLevels checks for
            // this value.
            m_currentPowerLevel = 255;
            string sReadData;
            if (m_port.SendCommand("get/battery_level" + Common.CR, out sReadData) == true)
            {
                // Example: a reply of "87%" becomes "87 ", then "87" after Trim, then the byte 87.
                sReadData = sReadData.Replace('%', ' ');
                sReadData = sReadData.Trim();
                double dVal = StringConverter.StringToDouble(sReadData);
                m_currentPowerLevel = (byte)dVal;
                // Clearing the flag stops Timer_Elapsed from asking again until GetBatteryLevels
                // sets it.
                m_bCheckPowerLevel = false;
                bResult = true;
            }

            if (bPollingActive == true)
            {
                StartPolling();
            }

            return bResult;
        }

        public override bool GetBatteryLevels(out byte iPrevBatteryLifePercent)
        {
            // Requests a fresh reading on the next timer tick and returns the cached level at
            // once. It returns false only while the level is still unknown.
            m_bCheckPowerLevel = true;
            if (m_currentPowerLevel != 255)
            {
                iPrevBatteryLifePercent = m_currentPowerLevel;
                return true;
            }
            else
            {
                iPrevBatteryLifePercent = 0;
                return false;
            }
        }

        public override bool GetReceiverInfo(List<string> lstInfo)
        {
            lstInfo.Clear();
            bool bResult = false;

            bool bPollingActive = PollingActive();
            if (bPollingActive == true)
            {
                StopPolling();
                m_port.Abort();
            }

            try
            {
                if (GetPowerLevel() == true)
                {
                    // Entries use the form "label|||value". An empty entry follows the battery
                    // line.
                    lstInfo.Add("Battery|||" + m_currentPowerLevel.ToString() + "%");
                    lstInfo.Add("");
                }

                string sReadData;
                if (m_port.SendCommand("get/instrument_model" + Common.CR, out sReadData) == true)
                {
                    sReadData = sReadData.Trim();
                    lstInfo.Add("Instrum.Name|||" + sReadData);
                }

                if (m_port.SendCommand("get/SN" + Common.CR, out sReadData) == true)
                {
                    sReadData = sReadData.Trim();
                    lstInfo.Add("Serial Number|||" + sReadData);
                }

                if (m_port.SendCommand("%F1Q,110:" + Common.CR, out sReadData) == true)
                {
                    sReadData = sReadData.Trim();
                    string sVer = "";
                    // Builds "main.sub.buildNo" from the firmware reply. Example: "main 1, sub 2,
                    // buildNo 30," gives "1.2.30". When a later part is missing, the parts found
                    // so far are kept. When "main " is missing, an empty version is added.
                    int iPos = sReadData.IndexOf("main ");
                    if (iPos >= 0)
                    {
                        sReadData = sReadData.Substring(iPos + 5);
                        iPos = sReadData.IndexOf(",");
                        if (iPos >= 0)
                        {
                            sVer = sReadData.Substring(0, iPos);

                            iPos = sReadData.IndexOf("sub ");
                            if (iPos >= 0)
                            {
                                sReadData = sReadData.Substring(iPos + 4);
                                iPos = sReadData.IndexOf(",");
                                if (iPos >= 0)
                                {
                                    sVer += "." + sReadData.Substring(0, iPos);

                                    iPos = sReadData.IndexOf("buildNo ");
                                    if (iPos >= 0)
                                    {
                                        sReadData = sReadData.Substring(iPos + 8);
                                        iPos = sReadData.IndexOf(",");
                                        if (iPos >= 0)
                                        {
                                            sVer += "." + sReadData.Substring(0, iPos);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    lstInfo.Add("Firmware vers.|||" + sVer);
                }
                bResult = lstInfo.Count > 0;
            }
            finally
            {
                if (bPollingActive == true)
                {
                    StartPolling();
                }
                // Runs on every exit, including exceptions: polling is restarted if it was active,
                // and the end-of-answer marker is left empty.
                m_sEndAnswer = "";
            }
            return bResult;
        }

        public override void StartPolling()
        {
            base.StartPolling();

            // Polling is marked active and the timer is enabled only when a timer exists with a
            // positive interval. Otherwise only the base class is told.
            if (m_Timer != null && m_Timer.Interval > 0d)
            {
                m_bPollingActive = true;
                m_bTmBusy = false;
                m_Timer.Enabled = true;
            }
        }

        public override void StopPolling()
        {
            // The flag and the timer are cleared before the port is aborted, and m_bTmBusy is
            // reset so the first tick after a restart is not skipped.
            m_bPollingActive = false;

            if (m_Timer != null)
            {
                m_Timer.Enabled = false;
            }

            m_bTmBusy = false;
            m_port.Abort();

            base.StopPolling();
        }
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Skips a tick while the previous tick's reads are still running.
            if (m_bTmBusy == false)
            {
                m_bTmBusy = true;

                // In bubble mode only tilt is read. Otherwise the angles are read, plus the
                // battery level when GetBatteryLevels has asked for it.
                if (m_bPollingEBubble == true)
                {
                    GetEBubble();
                }
                else
                {
                    GetHAVA(false);

                    if (m_bCheckPowerLevel == true)
                    {
                        GetPowerLevel();
                    }
                }

                m_bTmBusy = false;
            }
        }

        private void SendConfigurationCommand(string sCommand)
        {
            // While polling, the command is sent once without waiting for a reply. Otherwise it is
            // tried up to three times, 100 ms apart, stopping at the first complete reply. If all
            // three fail, nothing is reported.
            if (m_bPollingActive == true)
            {
                m_port.SendCommand(sCommand);
            }
            else
            {
                bool bResult = false;
                for (int iTask = 0; iTask < 3; iTask++)
                {
                    string sReadData;
                    if (m_port.SendCommand(sCommand, out sReadData) == true)
                    {
                        bResult = true;
                        break;
                    }
                    Thread.Sleep(100);
                }
            }
        }

        private void SetCustomPrismConstant(double dK)
        {
            string sCmd = "set/prism_cons/";
            // Zero and negative constants both get "-". The absolute value is then written with
            // one decimal and padded to eight characters. Example: -17.5 gives "-000017.5", and 0
            // gives "-000000.0".
            if (dK > 0)
                sCmd += "+";
            else
                sCmd += "-";
            sCmd += Math.Abs(dK).ToString("F1", StringConverter.nfs.nfi).PadLeft(8, '0');
            SendConfigurationCommand(sCmd + Common.CR);
        }
    }
}
