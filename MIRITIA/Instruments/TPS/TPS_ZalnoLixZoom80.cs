/*
 * Drives an angle and distance measuring instrument through a command port. Requests are ASCII
 * lines of the form %R1Q,<code>:<params>, and replies are split on commas, with the return code
 * after the colon of the third field. Connecting opens the port, reads the firmware version,
 * answers an authentication challenge to get an optional key, reads capability bits and then
 * raises the connected event; a kept key switches motor and search requests to their keyed
 * variants. A System.Timers.Timer polls angles, lock status and battery into the shared
 * current-value fields, and most setters stop that polling, send, then restart it so the timer and
 * the setter do not use the port at once. When the timer sees the lock lost, it stops any
 * continuous measurement and starts the configured target search, which DoFindTarget and the
 * power-search methods run with longer temporary port timeouts.
 */
using System;
using MIRITIA.Core;

using Android.Content;
using System.Collections.Generic;
using Com.Leicageosystems.Authenticationlibrary;
using MIRITIA.Instruments;
using System.Timers;

namespace MIRITIA.Instruments.TPS
{
    /// <summary>
    /// Control for the ZalnoLix Zoom80 series and ZalnoLix GeoCom Zoom80BTLR Series
    /// this class implements the communication via serial port connection
    /// </summary>
    public class TPS_ZalnoLixZoom80: TPSInstrument
    {
        /// <summary>
        /// Busy when a timer tick event is going on
        /// </summary>
        private object m_lckTmBusy = new object();
        /// <summary>
        /// Set while a timer tick is being processed. It is read and written only through IsTmBusy
        /// under m_lckTmBusy, and StopPolling spins on it to wait for a running tick to finish.
        /// </summary>
        private bool m_bTmBusy;
        /// <summary>
        /// Polling timer. It is null when the profile's update frequency is zero or less, and then
        /// StartPolling never turns polling on in this class.
        /// </summary>
        private System.Timers.Timer m_Timer;
        /// <summary>
        /// Raised by StopMeasure to break out of the ATR window loop and the distance wait loop in
        /// Measure; Measure clears it before each of those loops so an earlier stop does not end a
        /// new measurement.
        /// </summary>
        private bool m_bStoppedMeasure;
        /// <summary>
        /// Signed size of the last large horizontal jump seen by GetHAVA or SetHADirection;
        /// PowerSearchTarget turns a positive value into direction "1" and anything else into "-1".
        /// </summary>
        private double m_dAngleDir;
        /// <summary>
        /// Set by the timer tick when it stops a continuous measurement after losing lock, so
        /// DoRestartMeasure can start the measurement again once the target is locked; cleared on
        /// every restart attempt.
        /// </summary>
        private bool m_bRestartMeasure;
        /// <summary>
        /// True once a tick has recorded angles while LockedIn; DoFindTargetProc turns back to them
        /// for ReturnToLastLock, and they are dropped after each find, restart attempt or unlock.
        /// </summary>
        private bool m_bLastLockedAngles;
        private XDouble m_dLastLockedHA;
        private XDouble m_dLastLockedVA;

        /// <summary>
        /// Quoted authentication key appended to the keyed motor and search requests; when empty,
        /// the unkeyed request codes with the SequenceNumber suffix are used instead. Only
        /// CheckAuthentication sets it.
        /// </summary>
        private string m_sKey;
        /// <summary>
        /// Firmware version parts from CheckFirmwareVs, -99999 each when the reply could not be
        /// parsed; m_iF1 decides whether Zoom80 models keep their authentication key.
        /// </summary>
        private int m_iF1;
        private int m_iF2;
        private int m_iF3;

        /// <summary>
        /// Remembers an ATR state that SetReflectorType turned off for reflectorless or tape
        /// targets, so choosing a prism target again can restore it once.
        /// </summary>
        private TSaveATRState m_saveATR;
        /// <summary>
        /// Return code of the last reply that SendCommand could parse; LastResult maps it to a
        /// result value.
        /// </summary>
        private int m_iLastRC;
        /// <summary>
        /// When false, DoFindTarget skips its initial lock request and goes straight to the search
        /// chain; every find resets it to true.
        /// </summary>
        private bool m_bTryToLock;

        protected bool m_bAskNext;                              //true if sequence number is to be requested from the tps, fase if we use the old one
        protected int m_iLastSequenceNumber;                    //last sequence number returned from the tps; used for authentification

        /// <summary>
        /// Identifier arrays stored by SetAuthIdentifier and handed to the authentication library;
        /// the instrument ID decides which array is used.
        /// </summary>
        private int[] IDENTIFIER_ZOOM80;
        private int[] IDENTIFIER_ZOOM90;

        /// <summary>
        /// generator to get valid sequence numbers from the tps
        /// </summary>
        protected SequenceNumberGenerator m_seqNumberGenerator;
        /// <summary>
        /// Timer.Interval is in milliseconds, so UpdateFrequency acts as the poll period.
        /// m_dAngleDir starts at 1 so a power search with no observed movement turns in direction
        /// "1", and m_bTryToLock starts true so the first find tries a lock before searching.
        /// </summary>
        public TPS_ZalnoLixZoom80(Context context, InstrumentProfileTPS profile): base(context, profile)
        {
            //Polling
            if (profile.TPSSettings.UpdateFrequency > 0)
            {
                m_Timer = new System.Timers.Timer();
                m_Timer.Interval = profile.TPSSettings.UpdateFrequency;
                m_Timer.Elapsed += Timer_Elapsed;
            }
            else
                m_Timer = null;

            m_bStoppedMeasure = false;

            m_dAngleDir = 1;

            // The saved ATR state starts empty, so the first prism selection restores nothing.
            m_saveATR.IsValue = false;
            m_saveATR.Value = false;

            m_bAskNext = true;
            m_iLastSequenceNumber = 0;
            
            m_seqNumberGenerator = new SequenceNumberGenerator();

            m_iLastRC = 0;

            m_bLastLockedAngles = false;
            m_dLastLockedHA = new XDouble();
            m_dLastLockedVA = new XDouble();
			m_bTryToLock = true;
        }

        public override TPSResult LastResult
        {
            get
            {
                // Code 0 maps to OK and 8723 to SideCoverOpen; every other code, such as 8710 left
                // by a failed ATR aim, maps to GenericError.
                if (m_iLastRC == 0)
                    return TPSResult.OK;
                else if (m_iLastRC == 8723)
                        return TPSResult.SideCoverOpen;
                    else
                        return TPSResult.GenericError;
            }
            
        }

        public override void SetAuthIdentifier(int[] IDZoom80, int[] IDZoom90)
        {
            // These arrays need to be set before StartDeviceConnection runs CheckAuthentication,
            // which passes them to the authentication library.
            IDENTIFIER_ZOOM80 = IDZoom80;
            IDENTIFIER_ZOOM90 = IDZoom90;
        }

        /// <summary>
        /// Start the connection procedure with the TPS
        /// </summary>
        protected override void StartDeviceConnection()
        {
            // m_bConnecting stays true for the whole attempt and is cleared at the end whatever
            // the outcome.
            m_bConnecting = true;

            m_bOpenPort = OpenPort();

            if (m_bOpenPort == true)
            {
                //Zalnolix Zoom90(Bluetooth)와 BTLR(bluetooth)은 Firmware Version 확인하지 않음.
                if (m_tpsSettings.IDInstrument != TPSInstrument.ID_TPS_ZALNOLIX_ZOOM90 && m_tpsSettings.IDInstrument != TPSInstrument.ID_TPS_ZALNOLIX_ZOOM90_BTLR)
                {
                    // Firmware is read before authentication for these models because
                    // CheckAuthentication uses m_iF1 to decide whether a Zoom80 key is kept.
                    CheckFirmwareVs();
                }

                // The second CheckAuthentication call runs only when the first returns false,
                // giving one retry; after success the firmware version is read again for every
                // model.
                if (CheckAuthentication() == true || CheckAuthentication() == true)
                {
                    CheckFirmwareVs();

                    string sAnswer;
                    // Only a reply to this request completes the connection: capabilities are
                    // read, the connected event raised, the port timeout set to 2 and
                    // DeviceConnectionCompleted called, in that order.
                    if (m_port.SendCommand("%R1Q,11004" + SequenceNumber + ":" + Common.CR, out sAnswer) == true)
                    {
                        RequestTPSInfo();

                        m_bConnected = true;
                        TPSConnected("TPS ZalnoLix Zoom80");
                        m_port.TimeoutLength = 2;
                        DeviceConnectionCompleted();
                    }
                }
            }

            // Any failure on the way (port not opened, both authentication tries failed, no reply
            // to the last request) ends here with TPSNotFound.
            if (m_bConnected == false)
                TPSNotFound();

            m_bConnecting = false;

        }

        /// <summary>
        /// Disconnects from the TPS
        /// </summary>
        public override void DisconnectDevice()
        {
            base.DisconnectDevice();

            // Stops the timer directly after the base disconnect so no further tick fires on the
            // closed connection.
            if (m_Timer != null)
                m_Timer.Stop();

            m_bConnecting = false;
            m_bConnected = false;

        }
        /// <summary>
        /// Destroys the TPS object : it must be recreated before the next use
        /// </summary>
        /// <param name="bFinalDestroy"></param>
        public override void DisposeDevice(bool bFinalDestroy)
        {
            base.DisposeDevice(bFinalDestroy);
        }

        protected bool CheckAuthentication()
        {
            // Flow: request a challenge, compute a key from it with the model's identifier, send
            // key and challenge back, then decide whether the key is kept for keyed requests.
            // Returns false when the challenge request fails, the challenge is zero or missing, or
            // the answer request gets no parseable reply.
            bool bRC = false;
            int iRC;
            string[] sV;

            if (SendCommand("%R1Q,5105:" + Common.CR, out iRC, out sV) == true)
            {
                // The challenge is field 3 of the reply; a missing or empty field returns false.
                // Convert.ToInt32 throws on non-numeric text, and nothing here catches it.
                if (sV.Length > 3 && sV[3].Length > 0)
                {
                    int iRnd = Convert.ToInt32(sV[3]);
                    // A zero challenge returns false without touching m_sKey.
                    if (iRnd != 0)
                    {
                        string sKey = "";
                        // Zoom80 models use the Zoom80 identifier and Zoom90 models the Zoom90
                        // one; for any other instrument the key stays empty, which only the
                        // ID_TPS_ALRINOR_GEOCOM_1200 branch below accepts.
                        if (m_tpsSettings.IDInstrument == TPSInstrument.ID_TPS_ZALNOLIX_ZOOM80
                            || m_tpsSettings.IDInstrument == TPSInstrument.ID_TPS_ZALNOLIX_GEOCOM_ZOOM80BTLR)
                            sKey = AuthenticationLibrary.GetAuthenticationData(IDENTIFIER_ZOOM80, iRnd, m_seqNumberGenerator);
                        else if (m_tpsSettings.IDInstrument == TPSInstrument.ID_TPS_ZALNOLIX_ZOOM90
                            || m_tpsSettings.IDInstrument == TPSInstrument.ID_TPS_ZALNOLIX_ZOOM90_BTLR)
                            sKey = AuthenticationLibrary.GetAuthenticationData(IDENTIFIER_ZOOM90, iRnd, m_seqNumberGenerator);

                        if (sKey.Length > 0)
                        {
                            // The key goes out quoted, followed by the same challenge. SendCommand
                            // returns true for any parsed reply, so a reply with an error code
                            // still counts as success here.
                            if (SendCommand("%R1Q,5106:\"" + sKey + "\"," + iRnd.ToString() + Common.CR, out iRC, out sV) == true)
                            {
                                bRC = true;

                                // The quoted key is kept, then cleared again for Zoom80 models
                                // with firmware major below 2, for the 1200 model and for Zoom90
                                // models. Example: Zoom80 with m_iF1 = 1, or with -99999 from an
                                // unread version, ends with an empty key and unkeyed requests;
                                // m_iF1 = 2 keeps it.
                                m_sKey = "\"" + sKey + "\"";

                                if (m_tpsSettings.IDInstrument == TPSInstrument.ID_TPS_ZALNOLIX_ZOOM80
                                    || m_tpsSettings.IDInstrument == TPSInstrument.ID_TPS_ZALNOLIX_GEOCOM_ZOOM80BTLR)
                                {
                                    if (m_iF1 < 2)
                                        m_sKey = "";
                                }
                                else if (m_tpsSettings.IDInstrument == TPSInstrument.ID_TPS_ALRINOR_GEOCOM_1200)
                                {
                                    m_sKey = "";
                                }

                                else if (m_tpsSettings.IDInstrument == TPSInstrument.ID_TPS_ZALNOLIX_ZOOM90
                                    || m_tpsSettings.IDInstrument == TPSInstrument.ID_TPS_ZALNOLIX_ZOOM90_BTLR)
                                {
                                    m_sKey = "";
                                }
                            }
                            else
                            {
                                bRC = false;
                            }
                        }
                        else if (m_tpsSettings.IDInstrument == TPSInstrument.ID_TPS_ALRINOR_GEOCOM_1200)
                        {
                            m_sKey = "";
                            bRC = true;
                        }
                    }
                }
            }
            return bRC;
        }

        protected void CheckFirmwareVs()
        {
            // The -99999 sentinel stays when the reply fails or is malformed; it then shows in
            // GetReceiverInfo and makes a Zoom80 drop its key.
            m_iF1 = -99999;
            m_iF2 = -99999;
            m_iF3 = -99999;

            string sAnswer;
            if (m_port.SendCommand("%R1Q,5034" + SequenceNumber + ":" + Common.CR, out sAnswer) == true)
            {
                string[] sV = sAnswer.Split(',');
                // Only a reply of exactly six comma fields is parsed, taking fields 3 to 5; for
                // example fields ending in 3,1,0 give version 3.1.0.
                if (sV.Length == 6)
                {
                    m_iF1 = sV[3].StringToInt();
                    m_iF2 = sV[4].StringToInt();
                    m_iF3 = sV[5].StringToInt();
                }
            }
        }

        /// <summary>
        /// Request TPS informations for several commands
        /// </summary>
        protected virtual void RequestTPSInfo()
        {
            int iRC;
            string[] sValue;

            // Field 4 of the reply is a capability word tested bit by bit: 4 for motorized and
            // 2048 for power search. For example 2052 sets both. Robotic and joystick support
            // follow the motorized bit. Nothing changes when the request fails, returns a nonzero
            // code or has fewer than five fields.
            if (SendCommand("%R1Q,5035" + SequenceNumber + ":" + Common.CR, out iRC, out sValue)
                && iRC == 0
                && sValue.Length >= 5)
            {
                iRC = sValue[4].StringToInt();

                m_bMotorized = (iRC & 4) == 4;
                m_bRobotic = m_bMotorized;
                m_bPowerSearch = (iRC & 2048) == 2048;

                m_bATR = (iRC & 8) == 8;
                m_bATR = m_bMotorized;
                m_bJoystick = m_bMotorized;
            }
        }

        protected virtual String SequenceNumber
        {
            get
            {
                // The empty suffix means every request built with SequenceNumber goes out as a
                // bare code here; a subclass can override this to insert a sequence number after
                // the code.
                return ""; 
            }
        }

        public void AskNextSequenceNumber()
        {
            m_bAskNext = true; 
        }
                
        /// <summary>
        /// When the TPS sleeps, it sends "B"
        /// </summary>
        public override void m_port_OnSendOut()
        {
            AskNextSequenceNumber(); 
        }

        protected override void ConfigureTPS()
        {
            // Laser pointer, navigation light and reticle settings are cleared and the matching
            // requests below turn them off on every configuration.
            m_tpsSettings.TPSSettings.LaserPointer = false;
            m_tpsSettings.TPSSettings.NavLight = false;
            m_tpsSettings.TPSSettings.Reticle = false;

            // ATR is applied before the reflector because SetReflectorType saves or restores the
            // ATR state depending on the target.
            if (m_bATR == true)
            {
                SetATRState(m_tpsSettings.TPSSettings.ATRState);
                // With ATR on the reflector is forced to Prism, since SetReflectorType would turn
                // ATR off for reflectorless and tape targets.
                if (m_tpsSettings.TPSSettings.ATRState == true)
                    m_tpsSettings.TPSSettings.ReflectorType = TPSReflectorType.Prism;

                // Reads the instrument's current ATR visibility back into the settings.
                GetATRVisibility();
            }
            else
            {
                // Without ATR support the stored setting is forced off so the profile matches the
                // instrument.
                SetATRState(false);
                m_tpsSettings.TPSSettings.ATRState = false;
            }

            SetReflectorType(m_tpsSettings.TPSSettings.ReflectorType);

            SetEDMMode(m_tpsSettings.TPSSettings.EDMMode);

            SetLaserPointer(false);
            SetNavLight(false);
            SetReticle(false);
            SetLaserPlummetIntensity(m_tpsSettings.TPSSettings.LaserPlummetIntensity);

            ResetTemperaturePressureRefraction();

            // Search range and area are sent only to robotic instruments; the distance range is
            // enabled only when the search area is enabled too.
            if (m_bRobotic == true)
            {
                SetSearchDistanceRange(
                    m_tpsSettings.TPSSettings.SearchArea && m_tpsSettings.TPSSettings.SearchDistanceRange,
                    m_tpsSettings.TPSSettings.SearchAreaDistMin,
                    m_tpsSettings.TPSSettings.SearchAreaDistMax);

                SetSearchArea(
                    m_tpsSettings.TPSSettings.SearchArea,
                    m_tpsSettings.TPSSettings.SearchAreaXMin,
                    m_tpsSettings.TPSSettings.SearchAreaYMin,
                    m_tpsSettings.TPSSettings.SearchAreaXMax,
                    m_tpsSettings.TPSSettings.SearchAreaYMax);
           
            }

        }

        /// <summary>
        /// Sets the current EDM mode
        /// </summary>
        /// <param name="mode"></param>
        public override void SetEDMMode(TPSEDMMode mode)
        {
            // Acts only on a real change. For a prism target the reflector request is sent again,
            // because SetReflectorType picks its 2020 value from the EDM mode: 3 for Fast, 2
            // otherwise.
            if (mode != m_tpsSettings.TPSSettings.EDMMode)
            {
                base.SetEDMMode(mode);
                if (m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.Prism)
                    SetReflectorType(m_tpsSettings.TPSSettings.ReflectorType);
            }
        }

        /// <summary>
        /// Sets the current reflector type
        /// </summary>
        /// <param name="mode"></param>
        public override void SetReflectorType(TPSReflectorType mode)
        {
            base.SetReflectorType(mode);
 
            // Polling is paused and any pending exchange aborted, so the timer does not send on
            // the port while these configuration requests wait for replies; it is resumed at the
            // end only if it had been running.
            bool bPolling = PollingActive();
            if (bPolling == true)
            {
                StopPolling();
                m_port.Abort();
            }

            if (mode == TPSReflectorType.Prism)
            {
                // Restores an ATR state saved when a reflectorless or tape target turned it off,
                // then forgets the saved state so it is applied once only.
                if (m_saveATR.IsValue == true && m_saveATR.Value != m_tpsSettings.TPSSettings.ATRState)
                {
                    SetATRState(m_saveATR.Value);
                    m_saveATR.IsValue = false;
                    m_saveATR.Value = false;
                }

                if (m_tpsSettings.TPSSettings.EDMMode == TPSEDMMode.Fast)
                    SendConfigurationCommand("%R1Q,2020" + SequenceNumber + ":3" + Common.CR);
                else
                    SendConfigurationCommand("%R1Q,2020" + SequenceNumber + ":2" + Common.CR); // 정밀                
            }
            else if (mode == TPSReflectorType.ReflectorLess)
            {
                // ATR is turned off for reflectorless targets, keeping a note that it was on so a
                // later prism selection can turn it back on.
                if (m_tpsSettings.TPSSettings.ATRState == true)
                {
                    m_saveATR.IsValue = true;
                    m_saveATR.Value = m_tpsSettings.TPSSettings.ATRState;
                    SetATRState(false);
                }

                SendConfigurationCommand("%R1Q,2020" + SequenceNumber + ":5" + Common.CR);
            }
            else if (mode == TPSReflectorType.ReflectorLongRange)
            {
                // Long-range mode leaves the ATR state as it is.
                SendConfigurationCommand("%R1Q,2020" + SequenceNumber + ":4" + Common.CR);                   
            }
            else if (mode == TPSReflectorType.Tape)
            {
                // Tape targets treat ATR the same way as reflectorless ones.
                if (m_tpsSettings.TPSSettings.ATRState == true)
                {
                    m_saveATR.IsValue = true;
                    m_saveATR.Value = m_tpsSettings.TPSSettings.ATRState;
                    SetATRState(false);
                }
                SendConfigurationCommand("%R1Q,2020" + SequenceNumber + ":1" + Common.CR);
            }

            // The prism type goes after the reflector mode, since its branches depend on the
            // current reflector type.
            SetPrismType();
 
            if (bPolling == true)
                StartPolling();
        }

        private void SetPrismType()
        {
            string sCmd;

            // Prism and long-range targets select a 17008 value from the prism type; MiniPrism344
            // and Custom both select 9 and then write a custom constant, 34.4 for MiniPrism344 and
            // the profile's IR constant for Custom. Unlisted prism types select 0.
            if (m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.Prism
                || m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.ReflectorLongRange)
            {
                if (m_tpsSettings.TargetIR.PrismType == TPSPrismType.MiniPrism)
                    sCmd = "%R1Q,17008" + SequenceNumber + ":" + "1";
                else if (m_tpsSettings.TargetIR.PrismType == TPSPrismType.MiniPrism360)
                    sCmd = "%R1Q,17008" + SequenceNumber + ":" + "7";
                else if (m_tpsSettings.TargetIR.PrismType == TPSPrismType.Prism360)
                    sCmd = "%R1Q,17008" + SequenceNumber + ":" + "3";
                else if (m_tpsSettings.TargetIR.PrismType == TPSPrismType.MiniPrism344)
                    sCmd = "%R1Q,17008" + SequenceNumber + ":" + "9";
                else if (m_tpsSettings.TargetIR.PrismType == TPSPrismType.Custom)
                    sCmd = "%R1Q,17008" + SequenceNumber + ":" + "9";
                else
                    sCmd = "%R1Q,17008" + SequenceNumber + ":" + "0";

                SendConfigurationCommand(sCmd + Common.CR);

                if (m_tpsSettings.TargetIR.PrismType == TPSPrismType.MiniPrism344)
                    this.SetCustomPrismConstant(34.4);
                else if (m_tpsSettings.TargetIR.PrismType == TPSPrismType.Custom)
                    this.SetCustomPrismConstant(m_tpsSettings.TargetIR.PrismConstant);
            }
            else if (m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.ReflectorLess)
            {
                // Reflectorless and tape targets send 9 plus their own constant only when that
                // constant is nonzero; with a zero constant nothing is sent for them.
                if (m_tpsSettings.TargetRL.PrismConstant != 0)
                {
                    sCmd = "%R1Q,17008" + SequenceNumber + ":" + "9";
                    SendConfigurationCommand(sCmd + Common.CR);

                    this.SetCustomPrismConstant(m_tpsSettings.TargetRL.PrismConstant);
                }
            }
            else if (m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.Tape)
            {
                if (m_tpsSettings.TargetTape.PrismConstant != 0)
                {
                    sCmd = "%R1Q,17008" + SequenceNumber + ":" + "9";
                    SendConfigurationCommand(sCmd + Common.CR);

                    this.SetCustomPrismConstant(m_tpsSettings.TargetTape.PrismConstant);
                }
            }
        }

        public override void SetLaserPointer(bool bValue)
        {
            base.SetLaserPointer(bValue);

            // While LockedIn the pointer request is skipped entirely, and only the base setting
            // changes.
            if (m_currentLockStatus != TPSLockStatus.LockedIn)
            {
                bool bPolling = PollingActive();
                if (bPolling == true)
                {
                    StopPolling();
                    m_port.Abort();
                }

                if (bValue == true)
                    SendConfigurationCommand("%R1Q,1004" + SequenceNumber + ":1" + Common.CR);
                else
                    SendConfigurationCommand("%R1Q,1004" + SequenceNumber + ":0" + Common.CR);

                if (bPolling == true)
                    StartPolling();
            }
        }

        public override void SetNavLight(bool bValue)
        {
           base.SetNavLight(bValue);

            bool bPolling = PollingActive();
            if (bPolling == true)
            {
                StopPolling();
                m_port.Abort();
            }

            // On sends 3 and off sends 0, with polling paused around the request like the other
            // setters.
            if (bValue == true)
                SendConfigurationCommand("%R1Q,1059" + SequenceNumber + ":3" + Common.CR);
            else
                SendConfigurationCommand("%R1Q,1059" + SequenceNumber + ":0" + Common.CR);


            if (bPolling == true)
                StartPolling();
        }

        public override void SetReticle(bool bValue)
        {
            base.SetReticle(bValue);

            bool bPolling = PollingActive();
            if (bPolling == true)
            {
                StopPolling();
                m_port.Abort();
            }

            // On sends 10 and off sends 00.
            if (bValue == true)
                SendConfigurationCommand("%R1Q,1057" + SequenceNumber + ":10" + Common.CR);
            else
                SendConfigurationCommand("%R1Q,1057" + SequenceNumber + ":00" + Common.CR);

            if (bPolling == true)
                StartPolling();
        }

        public override void SetLaserPlummet(bool bValue)
        {
            // Unlike the nearby setters this does not pause polling, so with polling active
            // SendConfigurationCommand writes the request without waiting for a reply.
            if (bValue == true)
                SendConfigurationCommand("%R1Q,5043" + SequenceNumber + ":1" + Common.CR);
            else
                SendConfigurationCommand("%R1Q,5043" + SequenceNumber + ":0" + Common.CR);
        }

        public override void SetLaserPlummetIntensity(short iValue)
        {
            base.SetLaserPlummetIntensity(iValue);

            // The base call gets the raw level; the instrument gets a percentage: 0 becomes 25, 1
            // becomes 50, 2 becomes 75, and any other value, negatives included, becomes 100.
            if (iValue == 0)
                iValue = 25;
            else if (iValue == 1)
                iValue = 50;
            else if (iValue == 2)
                iValue = 75;
            else
                iValue = 100;

            SendConfigurationCommand("%R1Q,5040" + SequenceNumber + ":" + iValue.ToString() + Common.CR);
        }

        protected override bool SetHA(double dHorizAngle)
        {
            bool bRC = false;

            // Sets the horizontal angle and checks it by reading accurate angles back. It tries up
            // to three times and sleeps 100 ms only after a failed attempt, since success breaks
            // out first. It returns true only when the read-back is within tolerance.
            bool bPolling = PollingActive();
            if (bPolling == true)
            {
                StopPolling();
                m_port.Abort();
            }

            dHorizAngle = Utility.AdjustAngle(dHorizAngle, AngleType.GRADS400);

            // Tolerance of 5 arc seconds in radians, about 0.0000242.
            double dMinError = Utility.DegreesToRadians(5.0 / 3600);

            int iRC;
            string[] sV;
            for (int i = 0; i < 3; i++)
            {
                if (SendCommand("%R1Q,2113" + SequenceNumber + ":" + dHorizAngle.ToString("F9", StringConverter.nfs.nfi) + Common.CR, out iRC, out sV) == true
                    && iRC == 0)
                {
                    TPSMeasureResult res = TPSMeasureResult.CommunicationError;
                    // Two tries at an accurate angle read before this attempt counts as failed.
                    for (int j = 0; j < 2; j++)
                    {
                        res = GetHAVA(true);
                        if (res == TPSMeasureResult.OK)
                            break;
                    }
                    if (res == TPSMeasureResult.OK)
                    {
                        // Angles above π are shifted down by 2π before comparing, so values either
                        // side of zero compare as close: 6.28317 becomes about -0.000015, against
                        // a read-back of 0.000005 that gives a difference near 0.00002, inside the
                        // tolerance.
                        if (dHorizAngle > Math.PI)
                            dHorizAngle = dHorizAngle - 2 * Math.PI;

                        double dCurrHA = m_dCurrentHA.Value;
                        if (dCurrHA > Math.PI)
                            dCurrHA = dCurrHA - 2 * Math.PI;

                        if (Math.Abs(dHorizAngle - dCurrHA) <= dMinError)
                        {
                            bRC = true;
                            break;
                        }
                    }
                }

                System.Threading.Thread.Sleep(100);
            }

            if (bPolling == true)
                this.StartPolling();

            return bRC;
        }

        /// <summary>
        /// Returns true if the TPS supports the SwitchOff command
        /// </summary>
        public override bool SupportSwitchOFF
        {
            get
            {
                //returns true if the tps TPS support the SwitchOff command
                return true;
            }
        }
        /// <summary>
        /// Sets the TPS to sleep
        /// </summary>
        public override void SwitchOFF()
        {
            // Polling is stopped and not restarted, since the instrument is being put to sleep.
            StopPolling();
            m_port.Abort();

            SendConfigurationCommand("%R1Q,112" + SequenceNumber + ":0" + Common.CR);
        }

        /// <summary>
        /// Reset the temperature-pressure-refraction correction
        /// </summary>
        private void ResetTemperaturePressureRefraction()
        {
            String sRefraction = "0.000000658";
            String sTemperature = "12";
            String sTemperature2 = "8.264283605097269";
            String sPressure = "1013.25";
            // Fixed values are sent as they stand; nothing from the profile is used here.
            SendConfigurationCommand("%R1Q,2028" + SequenceNumber + ":" + sRefraction + "," + sPressure + "," + sTemperature + "," + sTemperature2 + Common.CR);

            SendConfigurationCommand("%R1Q,2030" + SequenceNumber + ":" + "0" + "," + "6378000" + "," + "0.13" + Common.CR);
        }

        /// <summary>
        /// Measures angle and optional distance
        /// </summary>
        /// <param name="bShowMsg">Show error message if true</param>
        /// <param name="dHorizAngle">Measured Horizontal Angle</param>
        /// <param name="dVertAngle">Measured Vertical Angle</param>
        /// <param name="dSlopeDist">Measured Distance. If null, the distance is not required</param>
        /// <returns></returns>
        protected override bool Measure(bool bMeasureDist, bool bShowMsg, out double dHorizAngle, out double dVertAngle, out XDouble dSlopeDist)
        {
            // Three paths. Without distance it takes one accurate angle read. In continuous EDM
            // mode it only starts the instrument's continuous distance, result stays
            // CommunicationError and the call returns false; later distances come from polling
            // through GetHAVA. Otherwise it may run an ATR aim, starts a single distance and polls
            // for it.
            int iRC = 0;
            TPSMeasureResult result = TPSMeasureResult.CommunicationError;
            dHorizAngle = 0;
            dVertAngle = 0;
            dSlopeDist.IsValue = false;
            dSlopeDist.Value = 0;

            bool bPolling = PollingActive();
            if (bPolling == true)
            {
                StopPolling();
                m_port.Abort();
            }

            // m_bIsMeasuring is set here and cleared by StopMeasure; GetHAVA relies on it to
            // choose the request that also carries a distance in continuous mode.
            this.m_bIsMeasuring = true;
            m_bRestartMeasure = false;

            try
            {

                if (bMeasureDist == true)
                {
                    string sAnswer;
                    if (this.m_tpsSettings.TPSSettings.EDMMode == TPSEDMMode.Continuous)
                    {
                        // Continuous distance uses parameter 10 for reflectorless targets and 8
                        // otherwise; the reply is not examined.
                        if (m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.ReflectorLess)
                        {
                            if (m_port.SendCommand("%R1Q,2008" + SequenceNumber + ":10,1" + Common.CR, out sAnswer) == true)
                            { }
                        }
                        else
                        {
                            if (m_port.SendCommand("%R1Q,2008" + SequenceNumber + ":8,1" + Common.CR, out sAnswer) == true)
                            { }
                        }
                    }
                    else
                    {
                        bool isValue;
                        int iRC1 = 0;

                        m_bStoppedMeasure = false;

                        //only for single EDM measurements: ATR before distance measurement
                        if (this.m_bATR == true
                            && this.m_tpsSettings.TPSSettings.ATRState == true
                            && m_currentLockStatus != TPSLockStatus.LockedIn
                            && m_tpsSettings.TPSSettings.ReflectorType != TPSReflectorType.ReflectorLess)
                        {
                            // A temporary timeout of 60 covers the aiming; ResetTimeout restores
                            // the normal one after the loop.
                            m_port.SetTimeoutTemporary(60);
                            double dWinAngle = 0.04;

                            string[] sV;
                            // Window and run count depend on the search mode. The default is three
                            // runs at 0.04, 0.08 and 0.16 (doubling each time), Fine is one run at
                            // 0.04 and UltraFine one run at 0.02. The loop ends early on code 0 or
                            // after StopMeasure.
                            int iRuns = 3;
                            if (m_tpsSettings.TPSSettings.ATRSearchingMode == TPSATRSearchingMode.Fine)
                                iRuns = 1;
                            else if (m_tpsSettings.TPSSettings.ATRSearchingMode == TPSATRSearchingMode.UltraFine)
                            {
                                dWinAngle = 0.02;
                                iRuns = 1;
                            }

                            for (int i = 0; i < iRuns; i++)
                            {
                                string sWinAngle = dWinAngle.ToString("F2", StringConverter.nfs.nfi);                                
                                // With a key the keyed request carries the key in place of the
                                // SequenceNumber suffix.
                                if (m_sKey.Length > 0)
                                    SendCommand("%R1Q,9109:" + sWinAngle + "," + sWinAngle + ",0," + m_sKey + Common.CR, out iRC1, out sV);
                                else
                                    SendCommand("%R1Q,9037" + SequenceNumber + ":" + sWinAngle + "," + sWinAngle + ",0" + Common.CR, out iRC1, out sV);

                                if (iRC1 == 0 || m_bStoppedMeasure == true)
                                    break;

                                dWinAngle *= 2;
                            }
                            m_port.ResetTimeout();
                        }
 
                        // A nonzero code from the last ATR run decides the error: 8710
                        // PrismNotFound, 8723 SideCoverOpen, anything else Timeout. iRC1 stays 0
                        // when no ATR run happened, so distance measuring goes ahead.
                        if (iRC1 != 0)
                        {
                            if (iRC1 == 8710)
                                result = TPSMeasureResult.PrismNotFound;
                            else if (iRC1 == 8723)
                                result = TPSMeasureResult.SideCoverOpen;
                            else
                                result = TPSMeasureResult.Timeout;

                            iRC = iRC1;
                        }
                        else
                        {
                            // The single distance start must get a reply before its result is
                            // polled; no reply gives Timeout.
                            if (m_port.SendCommand("%R1Q,2008" + SequenceNumber + ":1,1" + Common.CR, out sAnswer))
                            {
                                m_bStoppedMeasure = false;
                                // Polls up to 30 times for the result. Only the
                                // ID_TPS_ALRINOR_GEOCOM_1200 model sleeps a second before each
                                // poll; other models poll back to back.
                                for (int i = 0; i < 30; i++)
                                {
                                    if (m_tpsSettings.IDInstrument == TPSInstrument.ID_TPS_ALRINOR_GEOCOM_1200) //Geocom1200II Zoom20(Bluetooth)에서 distance 측정시 시간이 오래 걸려서 강제로 1초 sleep 시킴	-	2016.06.08	-!
                                        System.Threading.Thread.Sleep(1000);

                                    // A StopMeasure during the wait ends the loop as
                                    // CommunicationError with code 0.
                                    if (m_bStoppedMeasure == true)
                                    {
                                        result = TPSMeasureResult.CommunicationError;
                                        iRC = 0;
                                        break;
                                    }
                                    else
                                    {
                                        // The 1200 model reads a six-field reply with HA, VA and
                                        // distance in fields 3 to 5. If that request gets no
                                        // reply, the else-if below sends the eleven-field request
                                        // instead.
                                        if (m_tpsSettings.IDInstrument == TPSInstrument.ID_TPS_ALRINOR_GEOCOM_1200   //BEGIN_2016.09.18 버전 업 시 수정된 부분 반영
                                            && m_port.SendCommand("%R1Q,2108" + SequenceNumber + ":1000,1" + Common.CR, out sAnswer))
                                        {
                                            sAnswer = sAnswer.Trim();
                                            string[] sValue = sAnswer.Split(',');

                                            if (sValue.Length == 6)
                                            {
                                                int iResult = sValue[2].IndexOf(":");
                                                // The return code follows the colon in field 2.
                                                iRC = sValue[2].Substring(iResult + 1).StringToInt();
                                                if (iRC == 0)
                                                {
                                                    this.m_dCurrentHA.Value = sValue[3].StringToDouble(out isValue);
                                                    this.m_dCurrentHA.IsValue = !isValue;
                                                    this.m_dCurrentVA.Value = sValue[4].StringToDouble(out isValue);
                                                    this.m_dCurrentVA.IsValue = !isValue;
                                                    this.CheckVA();
                                                    this.m_currentAngleStatus = TPSMeasureResult.OK;

                                                    dSlopeDist.Value = sValue[5].StringToDouble(out isValue);
                                                    dSlopeDist.IsValue = !isValue;

                                                    dHorizAngle = this.m_dCurrentHA.Value;
                                                    dVertAngle = this.m_dCurrentVA.Value;

                                                    result = TPSMeasureResult.OK;

                                                    SendConfigurationCommand("%R1Q,11003" + SequenceNumber + ":" + Common.CR);

                                                    break;
                                                }
                                                else if (iRC == 1285) //not ready
                                                {
                                                    // Not ready: polling goes on, and on the thirtieth
                                                    // try the result becomes EDMError.
                                                    if (i == 29)
                                                        result = TPSMeasureResult.EDMError;
                                                    //keep on waiting
                                                }
                                                else if (iRC == 1292)  //measurement error, terminate mesaurment
                                                {
                                                    result = TPSMeasureResult.EDMError;
                                                    break;
                                                }
                                                else if (iRC == 1283 || iRC == 1288) //check for accuracy too low
                                                {
                                                    m_currentAngleStatus = TPSMeasureResult.LevelError;
                                                    result = TPSMeasureResult.LevelError;
                                                    break;
                                                }
                                                else
                                                    break;
                                            }
                                            else
                                                result = TPSMeasureResult.CommunicationError;
                                        }
                                        else if (m_port.SendCommand("%R1Q,2167" + SequenceNumber + ":1000,1" + Common.CR, out sAnswer))
                                        {
                                            sAnswer = sAnswer.Trim();
                                            string[] sValue = sAnswer.Split(',');

                                            // In the eleven-field reply HA and VA are fields 3 and
                                            // 4, the level readings fields 6 and 7 and the
                                            // distance field 9.
                                            if (sValue.Length == 11)
                                            {
                                                int iResult = sValue[2].IndexOf(":");
                                                iRC = sValue[2].Substring(iResult + 1).StringToInt();

                                                double dBubbleX = sValue[6].StringToDouble(out isValue);
                                                double dBubbleY = sValue[7].StringToDouble(out isValue);

                                                if (iRC == 0)
                                                {
                                                    // A good reading is turned into code 1283, and so
                                                    // into LevelError, when either level reading exceeds
                                                    // BubbleMaxLevelError in absolute value; with a
                                                    // maximum of 0.01, readings 0.004 and -0.012 fail on
                                                    // the second.
                                                    if (Math.Abs(dBubbleX) > m_tpsSettings.TPSSettings.BubbleMaxLevelError
                                                        || Math.Abs(dBubbleY) > m_tpsSettings.TPSSettings.BubbleMaxLevelError)
                                                        iRC = 1283;
                                                }

                                                if (iRC == 0)
                                                {
                                                    this.m_dCurrentHA.Value = sValue[3].StringToDouble(out isValue);
                                                    this.m_dCurrentHA.IsValue = !isValue;
                                                    this.m_dCurrentVA.Value = sValue[4].StringToDouble(out isValue);
                                                    this.m_dCurrentVA.IsValue = !isValue;
                                                    this.CheckVA();
                                                    this.m_currentAngleStatus = TPSMeasureResult.OK;

                                                    dSlopeDist.Value = sValue[9].StringToDouble(out isValue);
                                                    dSlopeDist.IsValue = !isValue;

                                                    dHorizAngle = this.m_dCurrentHA.Value;
                                                    dVertAngle = this.m_dCurrentVA.Value;

                                                    result = TPSMeasureResult.OK;

                                                    SendConfigurationCommand("%R1Q,11003" + SequenceNumber + ":" + Common.CR);

                                                    break;
                                                }
                                                else if (iRC == 1285) //not ready
                                                {
                                                    if (i == 29)
                                                        result = TPSMeasureResult.EDMError;
                                                    //keep on waiting
                                                }
                                                else if (iRC == 1292)  //measurement error, terminate mesaurment
                                                {
                                                    result = TPSMeasureResult.EDMError;
                                                    break;
                                                }
                                                else if (iRC == 1283 || iRC == 1288) //check for accuracy too low
                                                {
                                                    m_currentAngleStatus = TPSMeasureResult.LevelError;
                                                    result = TPSMeasureResult.LevelError;
                                                    break;
                                                }
                                                else
                                                    break;
                                            }
                                            else
                                                result = TPSMeasureResult.CommunicationError;
                                        }
                                        else
                                            result = TPSMeasureResult.Timeout;
                                    }
                                }
                            }
                            else
                                result = TPSMeasureResult.Timeout;
                        }


                    }
                }
                else
                {
                    // Angle-only measurement takes one accurate read and copies the current angles
                    // out on success.
                    result = GetHAVA(true);
                    if (result == TPSMeasureResult.OK)
                    {
                        dHorizAngle = m_dCurrentHA.Value;
                        dVertAngle = m_dCurrentVA.Value;
                    }
                }
            }
            catch
            {
                // Any exception during the exchange becomes CommunicationError, so polling is
                // still resumed below.
                result = TPSMeasureResult.CommunicationError;
            }

            if (bShowMsg == true && result != TPSMeasureResult.OK)
            {
                ShowMeasureError(result, iRC);
            }

            if (bPolling == true)
                StartPolling();

            return result == TPSMeasureResult.OK;
        }

        /// <summary>
        /// Stops distance measurment ; used for continuous measurement
        /// </summary>
        public override void StopMeasure()
        {
            // Aborts the exchange in progress first, then raises m_bStoppedMeasure for the loops
            // in Measure, then sends the stop; Zoom90 models wait for its reply and other models
            // send without waiting.
            m_port.Abort();
            m_bStoppedMeasure = true;

            if (m_tpsSettings.IDInstrument == TPSInstrument.ID_TPS_ZALNOLIX_ZOOM90  //Zoom90은 G8 Case2로 현 버전에서는 안됨.
                || m_tpsSettings.IDInstrument == TPSInstrument.ID_TPS_ZALNOLIX_ZOOM90_BTLR)
            {
                string sAnswer;
                m_port.SendCommand("%R1Q,2008" + SequenceNumber + ":0" + Common.CR, out sAnswer);
            }
            else
                m_port.SendCommand("%R1Q,2008" + SequenceNumber + ":0" + Common.CR);

            m_bIsMeasuring = false;
        }

        /// <summary>
        /// Requests for compensated horizontal and vertical angle  
        /// </summary>
        private TPSMeasureResult GetHAVA(bool bAccurate)
        {
            string sCmd;

            // Picks the request. While a continuous measurement runs and an inexact read is asked
            // for, it uses the request that also carries a distance: 2108 for the 1200 model, 2167
            // otherwise. An accurate read, or continuous level checking, uses 2003. Any other case
            // uses 2107.
            string sAnswer = "";

            if (m_tpsSettings.TPSSettings.EDMMode == TPSEDMMode.Continuous && this.m_bIsMeasuring == true && bAccurate == false)
            {
                if (m_tpsSettings.IDInstrument == TPSInstrument.ID_TPS_ALRINOR_GEOCOM_1200) //BEGIN_2016.09.18 버전 업 시 수정된 부분 반영
                    sCmd = "%R1Q,2108" + SequenceNumber + ":1000,1";
                else
                sCmd = "%R1Q,2167" + SequenceNumber + ":1000,1";
                

                bAccurate = false;
            }
            else if (bAccurate == true || this.m_tpsSettings.TPSSettings.CheckBubbleLevelContinuosly == true)
                sCmd = "%R1Q,2003" + SequenceNumber + ":1"; // Accurate
            else
                sCmd = "%R1Q,2107" + SequenceNumber + ":1";

            if (m_port.SendCommand(sCmd + Common.CR, out sAnswer))
            {
                sAnswer = sAnswer.Trim();
                string[] sValue = sAnswer.Split(',');

                // Replies of at least five fields are parsed; HA and VA are always fields 3 and 4,
                // and what follows depends on the reply length.
                if (sValue.Length >= 5)    //BEGIN_2017.09.05 수신 문자열 길이가 11일 경우 Error 발생.
                {
                    int iResult = sValue[2].IndexOf(":");
                    int iRC = sValue[2].Substring(iResult + 1).StringToInt();

                    // Level codes 1283 and 1288 count as OK while the lock is in Prediction and as
                    // LevelError otherwise; 1285 is OK, and 1284 is OK only for inexact reads.
                    if (iRC == 1283 || iRC == 1288)
                    { 
                        if (m_currentLockStatus == TPSLockStatus.Prediction)
                            this.m_currentAngleStatus = TPSMeasureResult.OK;
                        else
                        this.m_currentAngleStatus = TPSMeasureResult.LevelError;
                    }
                    else if (iRC == 0 || iRC == 1285)
                        this.m_currentAngleStatus = TPSMeasureResult.OK;
                    else if (iRC == 1284 && bAccurate == false) //Accuracy is too low
                    {
                        iRC = 0; //ignore this error
                        this.m_currentAngleStatus = TPSMeasureResult.OK;
                    }
                    else
                     this.m_currentAngleStatus = TPSMeasureResult.CommunicationError;

                    if (this.m_currentAngleStatus == TPSMeasureResult.OK)
                    {
                        bool bIsValue;
                        double dHA = sValue[3].StringToDouble(out bIsValue);

                        // A horizontal jump above 2π × 0.005, about 0.0314 rad, records the
                        // direction of movement for power search: a move from 1.00 to 1.05 stores
                        // +0.05, so the next PowerSearchTarget turns with "1".
                        if (m_dCurrentHA.IsValue && Math.Abs(dHA - m_dCurrentHA.Value) > Math.PI * 2 * 0.005)
                            m_dAngleDir = dHA - m_dCurrentHA.Value;

                        this.m_dCurrentHA.Value = dHA;
                        this.m_dCurrentHA.IsValue = !bIsValue;
                        this.m_dCurrentVA.Value = sValue[4].StringToDouble(out bIsValue);
                        this.m_dCurrentVA.IsValue = !bIsValue;
                        this.CheckVA();
                        this.m_currentAngleStatus = TPSMeasureResult.OK;

                            // Distance and extra level checks run only for code 0, so reads
                            // accepted on 1283, 1285 or 1288 keep the previous m_dLastSD.
                            if (iRC == 0)
                            {
                                // Eleven fields: level in 6 and 7, distance in 9. Twelve fields:
                                // level in 7 and 8, and no distance is taken. Six fields, for the
                                // 1200 model only: distance in 5.
                                if (sValue.Length == 11)
                                {
                                    double dX = sValue[6].StringToDouble(out bIsValue);
                                    double dY = sValue[7].StringToDouble(out bIsValue);

                                    if (Math.Abs(dX) > m_tpsSettings.TPSSettings.BubbleMaxLevelError
                                        || Math.Abs(dY) > m_tpsSettings.TPSSettings.BubbleMaxLevelError)
                                    {
                                        // Marking LevelError here also makes the block below clear
                                        // the angles just stored.
                                        this.m_currentAngleStatus = TPSMeasureResult.LevelError;
                                        m_dLastSD.Value = 0;
                                        m_dLastSD.IsValue = false;
                                    }
                                    else
                                    {
                                        m_dLastSD.Value = sValue[9].StringToDouble(out bIsValue);
                                        m_dLastSD.IsValue = !bIsValue;
                                    }
                                }
                                else if (sValue.Length == 12)
                                {
                                    double dX = sValue[7].StringToDouble(out bIsValue);
                                    double dY = sValue[8].StringToDouble(out bIsValue);

                                    if (Math.Abs(dX) > m_tpsSettings.TPSSettings.BubbleMaxLevelError
                                        || Math.Abs(dY) > m_tpsSettings.TPSSettings.BubbleMaxLevelError)
                                    {
                                        this.m_currentAngleStatus = TPSMeasureResult.LevelError;
                                    }
                                }
                                else if (sValue.Length == 6 && m_tpsSettings.IDInstrument == TPSInstrument.ID_TPS_ALRINOR_GEOCOM_1200)
                                {
                                    m_dLastSD.Value = sValue[5].StringToDouble(out bIsValue);
                                    m_dLastSD.IsValue = !bIsValue;
                                }
                            }
                      
                    }
                }
                else
                    this.m_currentAngleStatus = TPSMeasureResult.CommunicationError;
            }
            else if (bAccurate == true)
                this.m_currentAngleStatus = TPSMeasureResult.CommunicationError;

            // When the request got no reply, an inexact read keeps the previous status, so one
            // missed timer poll does not wipe values. Otherwise any non-OK status clears the
            // angles, the last distance in continuous mode, and the level readings while the level
            // is being polled.
            if (this.m_currentAngleStatus != TPSMeasureResult.OK)
            {
                this.m_dCurrentHA.Value = 0;
                this.m_dCurrentHA.IsValue = false;
                this.m_dCurrentVA.Value = 0;
                this.m_dCurrentVA.IsValue = false;

                if (m_tpsSettings.TPSSettings.EDMMode == TPSEDMMode.Continuous)
                {
                    m_dLastSD.Value = 0;
                    m_dLastSD.IsValue = false;
                }

                if (m_bPollingEBubble == true)
                {
                    m_dCurrentBubbleX.Value = 0;
                    m_dCurrentBubbleX.IsValue = false;
                    m_dCurrentBubbleY.Value = 0;
                    m_dCurrentBubbleY.IsValue = false;
                }
            }

            return m_currentAngleStatus;
        }

        /// <summary>
        /// Sets the angle measurement mode : 1 Dual; 0 Single
        /// </summary>
        public override void SetCompensator(short iCompensator)
        {
            base.SetCompensator(iCompensator);

            // Any nonzero value, not only 1, sends setting 1.
            if (iCompensator == 0)
                SendConfigurationCommand("%R1Q,2006" + SequenceNumber + ":0" + Common.CR);
            else
                SendConfigurationCommand("%R1Q,2006" + SequenceNumber + ":1" + Common.CR);
        }

        /// <summary>
        /// Reads compensator values 
        /// </summary>
        private TPSMeasureResult GetEBubble()
        {
            string sAnswer = "";

            TPSMeasureResult result = TPSMeasureResult.OK;
            // Uses the accurate angle request and needs at least eight fields; Y is read from
            // field 7 and X from field 8. Codes 1283 and 1290 give LevelError, 0 and 1284 give OK,
            // and any other code gives CommunicationError.
            if (m_port.SendCommand("%R1Q,2003" + SequenceNumber + ":1" + Common.CR, out sAnswer)) // "Accurate") può dare errore se la misura è in corso
            {
                sAnswer = sAnswer.Trim();
                string[] sValue = sAnswer.Split(',');

                if (sValue.Length >= 8)
                {
                    int iResult = sValue[2].IndexOf(":");
                    int iRC = sValue[2].Substring(iResult + 1).StringToInt();

                    if (iRC == 1283 || iRC == 1290)
                        result = TPSMeasureResult.LevelError;
                    else if (iRC == 0 || iRC == 1284)
                        result = TPSMeasureResult.OK;
                    else
                        result = TPSMeasureResult.CommunicationError;
                    if (result == TPSMeasureResult.OK)
                    {
                        bool bIsValue;
                        m_dCurrentBubbleY.Value = sValue[7].StringToDouble(out bIsValue);
                        m_dCurrentBubbleY.IsValue = !bIsValue;
                        m_dCurrentBubbleX.Value = sValue[8].StringToDouble(out bIsValue);
                        m_dCurrentBubbleX.IsValue = !bIsValue;
                    }
                }
                else
                    result = TPSMeasureResult.CommunicationError;
            }

            // On any failure both level readings are cleared so no stale level remains.
            if (result != TPSMeasureResult.OK)
            {
                m_dCurrentBubbleX.Value = 0;
                m_dCurrentBubbleX.IsValue = false;
                m_dCurrentBubbleY.Value = 0;
                m_dCurrentBubbleY.IsValue = false;
            }

            return m_currentAngleStatus;
        }

        /// <summary>
        /// Check ATR and autolock state : start the Target searching procedure 
        /// </summary>
        private void GetLockStatus()
        {
            int iRC;
            string[] sValue;
            string sAnswer;
            // Only motorized ATR instruments are asked. A four-field reply with code 0 maps field
            // 3: 1 to LockedIn, 2 to Prediction, 0 to LockedOut; any other value or a failed
            // request leaves CurrentLockStatus unchanged.
            if (m_bMotorized == true && m_bATR == true
                && SendCommand("%R1Q,6021" + SequenceNumber + ":" + Common.CR, out iRC, out sValue, out sAnswer) == true)
            {
                if (iRC == 0 && sValue.Length == 4)
                {
                    iRC = sValue[3].StringToInt();
                    if (iRC == 1)
                        CurrentLockStatus = TPSLockStatus.LockedIn;
                    else if (iRC == 2)
                        CurrentLockStatus = TPSLockStatus.Prediction;
                    else if (iRC == 0)
                        CurrentLockStatus = TPSLockStatus.LockedOut;
                }
            }
        }
        /// <summary>
        /// If the TPS support internal prism constant, we do not need to update it when we change the target
        /// </summary>
        /// <returns></returns>
        public override bool UseInternalPrismConstant()
        {
            return true;
        }
        /// <summary>
        /// Returns true if the TPS support RL measurement mode
        /// </summary>
        /// <returns></returns>
        public override bool SupportRL()
        {
            return true;
        }
        /// <summary>
        /// Returns true if the TPS support RL Long Range measurement mode
        /// </summary>
        /// <returns></returns>
        public override bool SupportRLLongRange()
        {
            return true;
        }
        /// <summary>
        /// Returns true if the TPS has laser pointer
        /// </summary>
        /// <returns></returns>
        public override bool SupportLaserPointer()
        {
            return true;
        }

        /// <summary>
        /// Returns true if the TPS support manually inputting prism constant
        /// </summary>
        /// <returns></returns>
        public override bool SupportCustomTargets()
        {
            return true;
        }

        /// <summary>
        /// Returns true if the TPS supports electronic level bubble 
        /// </summary>
        /// <returns></returns>
        public override bool SupportEBubble
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Returns true if the TPS has navigation light
        /// </summary>
        /// <returns></returns>
        public override bool SupportNavLight
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Returns a string list of the current TPS information
        /// </summary>
        /// <param name="lstInfo"></param>
        /// <returns></returns>
        public override bool GetReceiverInfo(List<string> lstInfo)
        {
            // Builds "label|value" lines: battery plus an empty spacer line when the level can be
            // read, instrument name with quotes removed, serial number, and the firmware version
            // cached at connection time. The firmware line is always added, so the result is true
            // whenever no exception occurs.
            lstInfo.Clear();
            bool bRC = false;

            bool bPolling = PollingActive();
            if (bPolling == true)
            {
                StopPolling();
                m_port.Abort();
            }

            try
            {
                if (GetPowerLevel() == true)
                {
                    lstInfo.Add("Battery|" + m_currentPowerLevel.ToString() + "%");
                    lstInfo.Add("");
                }

                int iRC;
                string[] sV;
                if (SendCommand("%R1Q,5004" + SequenceNumber + ":" + Common.CR, out iRC, out sV)
                    && iRC == 0
                    && sV.Length >= 4)
                {
                    lstInfo.Add("Instrum.Name|" + sV[3].Replace("\"", ""));
                }

                if (SendCommand("%R1Q,5003" + SequenceNumber + ":" + Common.CR, out iRC, out sV)
                    && iRC == 0
                    && sV.Length >= 4)
                {
                    lstInfo.Add("Serial Number|" + sV[3]);
                }

                lstInfo.Add("Firmware vers.|" + m_iF1.ToString() + "." + m_iF2.ToString() + "." + m_iF3.ToString());
                bRC = lstInfo.Count > 0;
            }
            finally
            {
                if (bPolling == true)
                    StartPolling();

                //this needs to be emptied, there may be extra data coming from the tps because of the previous commands
                m_sEndAnswer = "";
            }

            return bRC;
        }

        /// <summary>
        /// Returns the current face : 1 left, 2 right
        /// </summary>
        /// <returns></returns>
        public override int GetCurrentFace()
        {
            int iRC;
            bool bPolling = PollingActive();
            if (bPolling == true)
            {
                StopPolling();
                m_port.Abort();
            }

            string sAnswer;
            // A four-field reply with 0 in field 3 means face 1 and any other value face 2; a
            // failed or differently shaped reply falls back to the base class.
            if (m_port.SendCommand("%R1Q,2026" + SequenceNumber + ":" + Common.CR, out sAnswer))
            {
                string[] sValue = sAnswer.Split(',');
                if (sValue.Length == 4)
                {
                    int i = sValue[3].StringToInt();
                    if (i == 0)
                        iRC = 1;
                    else
                        iRC = 2;
                }
                else
                    iRC = base.GetCurrentFace();
            }
            else
                iRC = base.GetCurrentFace();

            if (bPolling == true)
                StartPolling();

            return iRC;
        }

        /// <summary>
        /// When true the Timer_Elapsed event is processing
        /// </summary>
        public bool IsTmBusy
        {
            get
            {
                // Getter and setter share m_lckTmBusy so the timer thread and a caller waiting in
                // StopPolling see a consistent flag.
                lock (m_lckTmBusy)
                {
                    return m_bTmBusy;
                }
            }
            set
            {
                lock (m_lckTmBusy)
                {
                    m_bTmBusy = value;
                }
            }
        }

        /// <summary>
        /// Start the tps polling to retrieve distances and angles
        /// </summary>
        public override void StartPolling()
        {
            base.StartPolling();

            // Turns the timer on only when it exists, has a positive interval and polling is not
            // already active; IsTmBusy is cleared so StopPolling's wait starts from a known state.
            if (m_Timer != null && m_Timer.Interval > 0 && this.m_bPollingActive == false)
            {
                WriteLog("StartPolling");
                IsTmBusy = false;
                this.m_bPollingActive = true;
                m_Timer.Enabled = true;
            }
        }

        /// <summary>
        /// Stop the tps polling to retrieve distances and angles
        /// </summary>
        public override void StopPolling()
        {
            // Waits in 20 ms steps until a running tick finishes, so after return no timer
            // callback is using the port. A caller that is itself the tick must clear IsTmBusy
            // first, as Timer_Elapsed does, or the wait never ends.
            if (this.m_bPollingActive == true)
            {
                WriteLog("StopPolling");
                this.m_bPollingActive = false;

                if (m_Timer != null)
                {
                    m_Timer.Stop();
                    m_Timer.Enabled = false; // in case enabled was not set to false already

                    while (IsTmBusy == true)
                        System.Threading.Thread.Sleep(20);
                }

                m_port.Abort();

            }

            base.StopPolling();
        }


        /// <summary>
        /// Timer event raised for polling
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Skips the tick while another is running, since System.Timers.Timer can raise Elapsed
            // on several thread-pool threads; the lock on this also serialises ticks that pass the
            // check at the same moment.
            if (IsTmBusy == false)
            {
                lock (this)
                {
                    IsTmBusy = true;
                    // While the level is being polled only the level is read; otherwise angles,
                    // lock status and, when requested, battery are read.
                    if (m_bPollingEBubble == true)
                    {
                        GetEBubble();
                    }
                    else
                    {

                        GetHAVA(false);

                        // The status before this tick's read lets the transition from Prediction
                        // to LockedOut be detected.
                        TPSLockStatus oldStatus = m_currentLockStatus;

                        GetLockStatus();

                        if (m_bCheckPowerLevel == true)
                            GetPowerLevel();

                        if (m_bMotorized == true && m_bATR == true)
                        {
                            // Angles seen while locked are kept for ReturnToLastLock.
                            if (m_currentLockStatus == TPSLockStatus.LockedIn)
                            {
                                m_bLastLockedAngles = true;
                                m_dLastLockedHA = m_dCurrentHA;
                                m_dLastLockedVA = m_dCurrentVA;
                            }

                            bool bStartCounter = false;
                            // Lost-lock timing traced: on the tick where Prediction turns into
                            // LockedOut with a search action, the counter becomes 500, and with
                            // fast power search the search starts at once. Without it, the next
                            // tick that still sees LockedOut finds the counter at 500, so the
                            // search starts then. Other actions reset the counter to 0 and never
                            // search.
                            if (oldStatus == TPSLockStatus.Prediction && m_currentLockStatus == TPSLockStatus.LockedOut)
                            {
                                if (m_tpsSettings.TPSSettings.ActionOnLost == TPSActionOnLost.Aim360Scout
                                    || m_tpsSettings.TPSSettings.ActionOnLost == TPSActionOnLost.ScoutOnly
                                    || m_tpsSettings.TPSSettings.ActionOnLost == TPSActionOnLost.ReturnToLastLock
                                    || m_tpsSettings.TPSSettings.ActionOnLost == TPSActionOnLost.UseGPSPosition)
                                {
                                    m_currentLockStatusTime = 500;
                                    bStartCounter = m_bFastPowerSearch;
                                }
                                else
                                    m_currentLockStatusTime = 0;
                            }
                            else if (m_currentLockStatus == TPSLockStatus.LockedOut && m_currentLockStatusTime > 0)
                            {
                                bStartCounter = true;
                            }
                            else
                                m_currentLockStatusTime = 0;

                            if (bStartCounter == true)
                            {
                                m_currentLockStatusTime += 500; //interval is used as half second
                                if (m_currentLockStatusTime > 0)
                                {
                                    m_currentLockStatusTime = 0;

                                    m_bRestartMeasure = false;
                                    // A running continuous measurement is stopped and flagged for
                                    // DoRestartMeasure, and the last distance is marked invalid.
                                    if (this.IsMeasuring == true
                                        && this.m_tpsSettings.TPSSettings.EDMMode == TPSEDMMode.Continuous)
                                    {
                                        StopMeasure();
                                        m_bRestartMeasure = true;

                                        m_dLastSD.IsValue = false;
                                    }

                                    if (m_bPollingActive == true)
                                    {
                                        // IsTmBusy is cleared before StopPolling because
                                        // StopPolling waits for it, and this code runs inside the
                                        // tick.
                                        IsTmBusy = false;
                                        StopPolling();
                                    }

                                    // For the scout actions, fast power search makes DoFindTarget
                                    // skip its first lock request.
                                    if(m_tpsSettings.TPSSettings.ActionOnLost == TPSActionOnLost.Aim360Scout
                                        || m_tpsSettings.TPSSettings.ActionOnLost == TPSActionOnLost.ScoutOnly)
                                        m_bTryToLock = !m_bFastPowerSearch;
                                    else
                                        m_bTryToLock = true;

                                    // The search runs inside this tick while the lock on this is
                                    // still held.
                                    DoFindTargetProc();							
                                }
                            }
                        }
                    }

                    IsTmBusy = false;
                }
            }

        }

        internal override void DoFindTargetProc()
        {
            // ReturnToLastLock turns back to the last locked angles when any were recorded and
            // restarts polling; every other action goes through FindTarget. Either way the stored
            // angles are dropped afterwards.
            if (m_tpsSettings.TPSSettings.ActionOnLost == TPSActionOnLost.ReturnToLastLock)
            {
                if (m_bLastLockedAngles == true)
                    PositioningAbsolute(m_dLastLockedHA.Value, m_dLastLockedVA.Value);

                this.StartPolling();
            }
            else
                FindTarget(true, null);

            m_bLastLockedAngles = false;
        }

        internal override void DoRestartMeasure()
        {
            m_bLastLockedAngles = false;

            // Restarts only when the tick flagged it and the target is locked again; the flag is
            // cleared either way, so at most one restart attempt follows each loss. It uses the
            // same parameters as Measure's continuous start.
            if (m_currentLockStatus == TPSLockStatus.LockedIn && m_bRestartMeasure == true)
            {
                m_bIsMeasuring = true;
                string sAnswer;
                if (m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.ReflectorLess)
                {
                    if (m_port.SendCommand("%R1Q,2008" + SequenceNumber + ":10,1" + Common.CR, out sAnswer) == true)
                    { }
                }
                else
                {
                    m_port.SendCommand("%R1Q,2008" + SequenceNumber + ":8,1" + Common.CR, out sAnswer);
                }
            }

            m_bRestartMeasure = false;
        }

        /// <summary>
        /// Update current battery level
        /// </summary>
        private bool GetPowerLevel()
        {
            bool bRC = false;
            // 255 marks the level unknown until a valid reply arrives, and GetBatteryLevels tests
            // for it. Codes 0, 16 and 18 are accepted when field 3 exists. The byte cast wraps
            // larger values, so 300 becomes 44.
            m_currentPowerLevel = 255;

            string sAnswer;
            if (m_port.SendCommand("%R1Q,5039" + SequenceNumber + ":" + Common.CR, out sAnswer))
            {
                sAnswer = sAnswer.Trim();
                string[] sValue = sAnswer.Split(',');

                if (sValue.Length >= 3)
                {
                    int iResult = sValue[2].IndexOf(":");
                    int iRC = sValue[2].Substring(iResult + 1).StringToInt();

                    if (iRC == 0 || iRC == 16 || iRC == 18)
                    {
                        if (sValue.Length > 3)
                        {
                            m_currentPowerLevel = (byte)sValue[3].StringToInt();
                            // Success clears m_bCheckPowerLevel so the timer stops asking for
                            // battery on every tick.
                            m_bCheckPowerLevel = false;
                            bRC = true;
                        }
                    }
                }
            }

            return bRC;
        }

        /// <summary>
        /// Returns the current levels of battery 
        /// </summary>
        /// <param name="iPrevBatteryLifePercent"></param>
        /// <returns></returns>
        public override bool GetBatteryLevels(out byte iPrevBatteryLifePercent)
        {
            if (m_currentPowerLevel != 255)
            {
                iPrevBatteryLifePercent = m_currentPowerLevel;
                return true;
            }

            iPrevBatteryLifePercent = 0;
            return false;
        }

        /// <summary>
        /// Send a configuration command to the instrument, using the asynchronous method if possible
        /// </summary>
        /// <param name="sCommand"></param>
        /// <returns></returns>
        private bool SendConfigurationCommand(string sCommand)
        {
            // While polling is active the request is written without waiting and true is returned
            // whatever happens; otherwise it waits for a reply and returns whether one came.
            // Callers that need a real reply pause polling first.
            if (m_bPollingActive)
            {
                m_port.SendCommand(sCommand);
                return true;
            }
            else
            {
                string sAnswer;
                return m_port.SendCommand(sCommand, out sAnswer);
            }
        }


        /// <summary>
        /// Sets the prism constant, if the prism position are not set to internal or is ReflectorLess type
        /// </summary>
        /// <param name="dK"></param>
        private void SetCustomPrismConstant(double dK)
        {

            // The constant is divided by 1000 and written with four decimals, so 34.4 becomes
            // 0.0344 and -17.5 becomes -0.0175, then slot 9 is selected with 17030. All three
            // reflector branches send the same pair; any other reflector type sends nothing.
            if (m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.Prism
                || m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.ReflectorLongRange)
            {
                SendConfigurationCommand("%R1Q,17032" + SequenceNumber + ":\"USER_EXTSW\"," + (dK / 1000).ToString("F4", StringConverter.nfs.nfi) + ",1,\"USER_EXTSW\"" + Common.CR);

                SendConfigurationCommand("%R1Q,17030" + SequenceNumber + ":9,\"USER_EXTSW\"" + Common.CR);
            }
            else if (m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.ReflectorLess)
            {
                SendConfigurationCommand("%R1Q,17032" + SequenceNumber + ":\"USER_EXTSW\"," + (dK / 1000).ToString("F4", StringConverter.nfs.nfi) + ",1,\"USER_EXTSW\"" + Common.CR);

                SendConfigurationCommand("%R1Q,17030" + SequenceNumber + ":9,\"USER_EXTSW\"" + Common.CR);
            }
            else if (m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.Tape)
            {
                SendConfigurationCommand("%R1Q,17032" + SequenceNumber + ":\"USER_EXTSW\"," + (dK / 1000).ToString("F4", StringConverter.nfs.nfi) + ",1,\"USER_EXTSW\"" + Common.CR);

                SendConfigurationCommand("%R1Q,17030" + SequenceNumber + ":9,\"USER_EXTSW\"" + Common.CR);
            }
        }

        protected bool SendCommand(string sCommand, out int iRC, out string[] sValue)
        {
            // Clears m_bStopOperation before every send through this overload, so a stop flag seen
            // afterwards was raised during or after this exchange.
            m_bStopOperation = false;

            string sAnswer = "";
            return SendCommand(sCommand, out iRC, out sValue, out sAnswer);
        }

        private bool SendCommand(string sCommand, out int iRC, out string[] sValue, out string sAnswer)
        {
            // Splits the reply on commas and takes the code after the colon of field 2; a field 2
            // of "0:0" gives code 0. Fewer than three fields count as no reply, returning false
            // with code -1. Any parsed code, errors included, returns true, so callers test iRC
            // themselves.
            bool bRC = false;
            iRC = -1;
            sAnswer = "";
            sValue = null;
            if (m_port.SendCommand(sCommand, out sAnswer))
            {
                sAnswer = sAnswer.Trim();
                sValue = sAnswer.Split(',');
                if (sValue.Length >= 3)
                {
                    int iResult = sValue[2].IndexOf(":");
                    iRC = sValue[2].Substring(iResult + 1).StringToInt();

                    // Codes 32 and 27 on Zoom90 models start a new authentication, except when the
                    // request was the challenge request itself, which would otherwise call
                    // CheckAuthentication from inside it; the original request is not resent and
                    // its code is still returned.
                    if (iRC == 32 || iRC == 27)
                    {
                        if (m_tpsSettings.IDInstrument == TPSInstrument.ID_TPS_ZALNOLIX_ZOOM90 || m_tpsSettings.IDInstrument == TPSInstrument.ID_TPS_ZALNOLIX_ZOOM90_BTLR)
                        {
                            if (sCommand.IndexOf("%R1Q,5105:") < 0)
                                CheckAuthentication();
                        }
                    }
                    m_iLastRC = iRC;
                    bRC = true;
                }
            }
            return bRC;
        }

        /// <summary>
        /// Sets ATR on or off
        /// </summary>
        /// <param name="bOn"></param>
        public override void SetATRState(bool bOn)
        {
            base.SetATRState(bOn);

            // Sent only when ATR is supported; the base setting is updated either way.
            if (this.m_bATR == true)
            {
                if (bOn == true)
                    SendConfigurationCommand("%R1Q,18005" + SequenceNumber + ":1" + Common.CR);
                else
                    SendConfigurationCommand("%R1Q,18005" + SequenceNumber + ":0" + Common.CR);
            }
        }

        /// <summary>
        /// Store the current toggled state of the ATR lock
        /// </summary>
        private struct TSaveATRState
        {
            /// <summary>
            /// IsValue marks that a state was saved; Value holds the saved ATR state.
            /// </summary>
            public bool IsValue;
            public bool Value;
        }


        /// <summary>
        /// Get the current Visibility mode of the ATR lock
        /// </summary>
        private void GetATRVisibility()
        {
            if (m_bATR)
            {
                int iRC;
                string[] sValue;
                if (SendCommand("%R1Q,17034" + SequenceNumber + ":" + Common.CR, out iRC, out sValue)
                    && iRC == 0
                    && sValue.Length > 3)
                {
                    // Field 3 is compared as text: 4 HighAlways, 3 High, 2 LowAlways, 1 Low,
                    // anything else Normal.
                    if (sValue[3] == "4")
                        m_tpsSettings.TPSSettings.ATRVisibility = TPSATRVisibility.HighAlways;
                    else if (sValue[3] == "3")
                        m_tpsSettings.TPSSettings.ATRVisibility = TPSATRVisibility.High;
                    else if (sValue[3] == "2")
                        m_tpsSettings.TPSSettings.ATRVisibility = TPSATRVisibility.LowAlways;
                    else if (sValue[3] == "1")
                        m_tpsSettings.TPSSettings.ATRVisibility = TPSATRVisibility.Low;
                    else m_tpsSettings.TPSSettings.ATRVisibility = TPSATRVisibility.Normal;
                }
            }
        }

        /// <summary>
        /// Sets ATR visibility modes
        /// </summary>
        /// <param name="visibility"></param>
        public override void SetATRVisibility(TPSATRVisibility visibility)
        {
            base.SetATRVisibility(visibility);

            if (this.m_bATR == true)
            {
                // Codes 4 to 0 mirror the mapping GetATRVisibility reads back.
                if (visibility == TPSATRVisibility.HighAlways)
                    SendConfigurationCommand("%R1Q,17035" + SequenceNumber + ":4" + Common.CR);
                else if (visibility == TPSATRVisibility.High)
                    SendConfigurationCommand("%R1Q,17035" + SequenceNumber + ":3" + Common.CR);
                else if (visibility == TPSATRVisibility.LowAlways)
                    SendConfigurationCommand("%R1Q,17035" + SequenceNumber + ":2" + Common.CR);
                else if (visibility == TPSATRVisibility.Low)
                    SendConfigurationCommand("%R1Q,17035" + SequenceNumber + ":1" + Common.CR);
                else
                    SendConfigurationCommand("%R1Q,17035" + SequenceNumber + ":0" + Common.CR);

                // Reads the mode back so the stored setting shows what the instrument now reports.
                GetATRVisibility();
            }
        }

        /// <summary>
        /// Sets the searchable area limits for power-search
        /// </summary>
        /// <param name="bEnabled"></param>
        /// <param name="dXMin"></param>
        /// <param name="dYMin"></param>
        /// <param name="dXMax"></param>
        /// <param name="dYMax"></param>
        public override void SetSearchArea(bool bEnabled, float dXMin, float dYMin, float dXMax, float dYMax)
        {
            base.SetSearchArea(bEnabled, dXMin, dYMin, dXMax, dYMax);

            if (this.m_bRobotic == true)
            {
                // The area is sent as centre and size: XMin 1.0 and XMax 1.4 give centre 1.2 and
                // width AdjustAngle(0.4). The vertical size uses the absolute difference, while
                // the horizontal size keeps its sign before AdjustAngle.
                double dXC = (dXMax + dXMin) / 2;
                double dYC = (dYMax + dYMin) / 2;
                double dRangeX = Utility.AdjustAngle(dXMax - dXMin, AngleType.GRADS400);
                double dRangeY = Utility.AdjustAngle(Math.Abs(dYMax - dYMin), AngleType.GRADS400);

                string sSearch;

                if (bEnabled == true)
                    sSearch = "1";
                else
                    sSearch = "0";

                SendConfigurationCommand("%R1Q,9043" + SequenceNumber + ":" + dXC.ToString("F6", StringConverter.nfs.nfi) + "," + dYC.ToString("F6", StringConverter.nfs.nfi)
                                        + "," + dRangeX.ToString("F6", StringConverter.nfs.nfi) + "," + dRangeY.ToString("F6", StringConverter.nfs.nfi)
                                        + "," + sSearch + Common.CR);
            }
        }

        /// <summary>
        /// Sets the searchable distance range for power-search
        /// </summary>
        /// <param name="bEnabled"></param>
        /// <param name="dDistMin"></param>
        /// <param name="dDistMax"></param>
        public override void SetSearchDistanceRange(bool bEnabled, float dDistMin, float dDistMax)
        {
            base.SetSearchDistanceRange(bEnabled, dDistMin, dDistMax);

            if (this.m_bRobotic == true)
            {
                // Limits traced: min 395 and max 5 are swapped; max is capped at 400; the range is
                // widened to at least 10 by lowering min; min is floored at 0. For example, min
                // 300 and max 305 give 295..305, and min 2 and max 8 give 0..8.
                if (dDistMax < dDistMin)
                    Utility.Swap(ref dDistMin, ref dDistMax);

                if (dDistMax > 400)
                    dDistMax = 400;

                if (dDistMax - 10 < dDistMin)
                    dDistMin = dDistMax - 10;

                if (dDistMin < 0)
                    dDistMin = 0;

                // The base is called again with the corrected range so the stored profile matches
                // what is sent.
                base.SetSearchDistanceRange(bEnabled, dDistMin, dDistMax);

                if (bEnabled == true)
                {
                    // The range is set before the range check is turned on; disabling only turns
                    // the check off.
                    SendConfigurationCommand("%R1Q,9047" + SequenceNumber + ":" + dDistMin.ToString("F0") + "," + dDistMax.ToString("F0") + Common.CR);
                    SendConfigurationCommand("%R1Q,9048" + SequenceNumber + ":1" + Common.CR);
                }
                else
                    SendConfigurationCommand("%R1Q,9048" + SequenceNumber + ":0" + Common.CR);
            }
        }

        /// <summary>
        /// Start target pursuit
        /// </summary>
        public override void StartRotation()
        {
            if (m_bMotorized == true)
            {
                SendConfigurationCommand("%R1Q,6001" + SequenceNumber + ":1" + Common.CR);
                //rotation is not reported to the TPS ; it will be reported by tm polling process
            }
        }

        /// <summary>
        /// Stops target pursuit
        /// </summary>
        public override bool StopRotation()
        {
            bool bRC = base.StopRotation();

            if (m_bMotorized == true)
            {
                int iRC;
                string[] sV;
                // Success depends on the stop request's code; the following 6001:2 request does
                // not affect the result.
                if (SendCommand("%R1Q,6002" + SequenceNumber + ":1" + Common.CR, out iRC, out sV))
                {
                    bRC = iRC == 0;

                    SendConfigurationCommand("%R1Q,6001" + SequenceNumber + ":2" + Common.CR);
                }
                else
                    bRC = false;

            }

            return bRC;
        }

        /// <summary>
        /// Unlock and stop the target : prism is set to manual
        /// </summary>
        public override bool UnlockTarget()
        {
            if (m_bMotorized == true)
            {
                // Polling is paused so the unlock and ATR requests get their replies.
                bool bPolling = this.PollingActive();
                if (bPolling == true)
                {
                    StopPolling();
                    m_port.Abort();
                }

                // The lock is released, the stored ATR setting sent again and the lock status set
                // to LockedOut locally without asking the instrument.
                SendConfigurationCommand("%R1Q,18007" + SequenceNumber + ":0" + Common.CR);                  

                this.SetATRState(m_tpsSettings.TPSSettings.ATRState);

                this.CurrentLockStatus = TPSLockStatus.LockedOut;

                if (bPolling == true)
                    StartPolling();

                m_bLastLockedAngles = false;

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Search for target, using the current power-search and ATR options
        /// </summary>
        /// <returns></returns>
        internal override void DoFindTarget()
        {
            if (m_bRobotic == true)
            {
                // Any measurement and rotation are stopped before searching. After the 18007:1
                // request the ATR setting is cleared in the profile.
                this.StopMeasure();
                this.StopRotation();

                SendConfigurationCommand("%R1Q,18007" + SequenceNumber + ":1" + Common.CR);
                m_tpsSettings.TPSSettings.ATRState = false;

                GetLockStatus();
                // Searching starts only when the instrument does not already report LockedIn.
                if (this.CurrentLockStatus != TPSLockStatus.LockedIn)
                {
                    // A temporary timeout of 120 covers the long search requests and is restored
                    // at the end.
                    m_port.SetTimeoutTemporary(120);

                    int iRC;
                    string[] sV;

                    bool bSearch;

                    if (m_bTryToLock)
                    {
                        string sCmd;
                        if (m_sKey.Length > 0)
                            sCmd = "%R1Q,9111:" + m_sKey;
                        else
                            sCmd = "%R1Q,9013" + SequenceNumber + ":";

                        bSearch = SendCommand(sCmd + Common.CR, out iRC, out sV);
                    }
                    else
                    {
                        // Skipping the lock request fakes code 512 so the search chain below runs;
                        // the flag is reset for the next find.
                        bSearch = true;
                        iRC = 512;
                        sV = new string[0];
                        m_bTryToLock = true;
                    }

                    if (bSearch == true)
                    {
                        if (iRC == 517    // Target was not locked inside search area
                            || iRC == 3  //prism not found
                            || iRC == 512)  //an error occured: MOT_RC_NOT_READY
                        {
                            bool bRetVal;
                            // With power search, Aim360Scout first tries one small ATR window,
                            // then the area search when an area is set, then the 360 search; other
                            // actions skip the window step. Without power search the three-step
                            // window search runs. A raised stop flag skips the power searches.
                            if (IsPowerSearch)
                            {
                                if (TPSProfile.TPSSettings.ActionOnLost == TPSActionOnLost.Aim360Scout)
                                {
                                    bRetVal = SearchTarget(false);
                                    if (bRetVal)
                                    { }   //partita la search
                                    else if (!m_bStopOperation)
                                    {
                                        if (TPSProfile.TPSSettings.SearchArea)
                                        {
                                            bRetVal = PowerSearchAreaTarget();
                                            if (!bRetVal)
                                                bRetVal = PowerSearchTarget();
                                        }
                                        else
                                            bRetVal = PowerSearchTarget();
                                    }
                                    else
                                        bRetVal = false;
                                }
                                else if (!m_bStopOperation)
                                {
                                    if (TPSProfile.TPSSettings.SearchArea)
                                    {
                                        bRetVal = PowerSearchAreaTarget();
                                        if (!bRetVal)
                                            bRetVal = PowerSearchTarget();
                                    }
                                    else
                                        bRetVal = PowerSearchTarget();
                                }
                                else
                                    bRetVal = false;
                            }
                            else
                                bRetVal = SearchTarget(true);

                            // A found target gets a short lock attempt; otherwise PrismNotFound is
                            // raised.
                            if (bRetVal == true)
                                TryToLock();
                            else
                                PrismNotFound();
                        }
                        else if (iRC == 0)
                        {
                            // Code 0 from the lock request refreshes the lock status.
                            GetLockStatus();
                        }
                    }

                    m_port.ResetTimeout();
                }
            }
            // Reset here too so a skipped lock applies to one find only.
            m_bTryToLock = true;
        }

        /// <summary>
        /// Method called when DoFindTarget completes
        /// </summary>
        internal override void DoFindTargetCompleted()
        {
            base.DoFindTargetCompleted();

            m_bTryToLock = true;
        }

        /// <summary>
        /// Lock the target if it is in searching area
        /// </summary>
        internal override void TryToLock()
        {
            SendConfigurationCommand("%R1Q,18007" + SequenceNumber + ":1" + Common.CR);   
            m_tpsSettings.TPSSettings.ATRState = false;

            // A timeout of only 5 is used, since the target is expected in view; the lock
            // request's code is ignored, and the lock status read afterwards is what counts.
            m_port.SetTimeoutTemporary(5);

            int iRC;
            string[] sV;

            string sCmd;
            if (m_sKey.Length > 0)
                sCmd = "%R1Q,9111:" + m_sKey;
            else
                sCmd = "%R1Q,9013" + SequenceNumber + ":";

            SendCommand(sCmd + Common.CR, out iRC, out sV);

            m_port.ResetTimeout();

            GetLockStatus();
        }

        /// <summary>
        /// Search for target inside search area
        /// </summary>
        /// <returns></returns>
        private bool PowerSearchAreaTarget()
        {
            bool bRC = false;
            if (this.m_bPowerSearch == true)
            {
                // Returns true only when the area search answers code 0; without power search
                // support nothing is sent and false is returned.
                this.m_port.SetTimeoutTemporary(120);

                int iRC;
                string[] sV;
                if (SendCommand("%R1Q,9052" + SequenceNumber + ":" + Common.CR, out iRC, out sV))
                {
                    bRC = iRC == 0;
                }

                this.m_port.ResetTimeout();
            }
            return bRC;
        }
        /// <summary>
        /// Search for target 360°
        /// </summary>
        /// <returns></returns>
        private bool PowerSearchTarget()
        {
            bool bRC = false;
            if (this.m_bPowerSearch == true)
            {
                int iRC;
                string[] sV;

                string sDir;
                // Turns in the direction of the last observed horizontal movement, so the search
                // follows a target that moved away.
                if (m_dAngleDir > 0)
                    sDir = "1";
                else
                    sDir = "-1";

                m_port.SetTimeoutTemporary(120);

                string sCmd;

                bool IsSearching = true;
                bool IsChecked = false;

                // The loop repeats while a lock is found but DoCheckFixedTarget asks to keep
                // searching. The loop ends on a real target, on no fixed-target check, or on a
                // failed send, with or without a stop request.
                while (IsSearching && !IsChecked)
                {
                    if (m_sKey.Length > 0)
                        sCmd = "%R1Q,9112:" + sDir + ",1," + m_sKey;
                    else
                        sCmd = "%R1Q,9051" + SequenceNumber + ":" + sDir + ",1";

                    if (SendCommand(sCmd + Common.CR, out iRC, out sV))
                    {
                        bRC = iRC == 0;

                        // A nonzero code still counts as found when the instrument reports
                        // LockedIn afterwards.
                        if (!bRC)
                        {
                            GetLockStatus();
                            if (this.CurrentLockStatus == TPSLockStatus.LockedIn)
                                bRC = true;
                        }

                        // With fixed-target checking on, the found target's accurate HA goes to
                        // DoCheckFixedTarget; a false answer makes the target the result, a true
                        // answer repeats the search in the same direction.
                        if (bRC == true && this.DoIsCheckFixedTarget() == true)
                        {
                            bRC = false;
                            GetHAVA(true);
                            IsSearching = this.DoCheckFixedTarget(m_dCurrentHA);
                            if (IsSearching == false)
                                bRC = true;
                        }
                        else
                        {
                            IsSearching = false;
                            IsChecked = true;
                        }

                    }
                    else
                    {
                        // No reply: the lock status is refreshed, PrismNotFound raised and false
                        // returned.
                        GetLockStatus();
                        PrismNotFound();
                        IsSearching = false;
                        IsChecked = true;
                    }
                }

                m_port.ResetTimeout();
            }

            return bRC;
        }
        /// <summary>
        /// Search target with fixed spatial window. Deprecated.
        /// We now use: PowerSearchTarget
        /// </summary>
        /// <param name="bMultiple"></param>
        /// <returns></returns>
        private bool SearchTarget(bool bMultiple)
        {
            // Tries a window of 0.07 by 0.07, and when bMultiple is set widens to 0.14 by 0.07 and
            // then 0.28 by 0.14, stopping at the first success.
            bool bRC = SearchTarget(0.07f, 0.07f);
            if (!bRC && bMultiple)
            {
                bRC = SearchTarget(0.14f, 0.07f);
                if (!bRC)
                    bRC = SearchTarget(0.28f, 0.14f);
            }

            return bRC;
        }
        /// <summary>
        /// Search target with fixed spatial window. Deprecated.
        /// We now use: PowerSearchTarget
        /// </summary>
        /// <param name="dSearchWinAngleHA"></param>
        /// <param name="dSearchWinAngleVA"></param>
        /// <returns></returns>
        private bool SearchTarget(double dSearchWinAngleHA, double dSearchWinAngleVA)
        {
            bool bRC = false;
            if (this.m_bMotorized == true && this.m_bATR == true)
            {
                m_port.SetTimeoutTemporary(120);

                int iRC;
                string[] sV;

                // Only motorized ATR instruments search; the windows are written with three
                // decimals by StringConverter, and success means code 0.
                string sSHA = StringConverter.AngleToString(dSearchWinAngleHA, AngleType.GRADS400, AngleDirection.Simple, 3, false, false);
                string sSVA = StringConverter.AngleToString(dSearchWinAngleVA, AngleType.GRADS400, AngleDirection.Simple, 3, false, false);

                //GeoCOM 문서에 angle은 [mgon]으로 되어 있는데도 불구하고 mgon의 1/100단위(00.00)로 보냄.
                //따라서, AngleTypeDecimal 값 필드의 단위는 (gon/100)임.-2016.05.03-!
                string sCmd;
                if (m_sKey.Length > 0)
                {
                    sCmd = string.Format("%R1Q,9110:{0},{1},0," + m_sKey, sSHA, sSVA);
                }
                else
                {
                    sCmd = string.Format("%R1Q,9029" + SequenceNumber + ":{0},{1},0", sSHA, sSVA);
                }

                if (SendCommand(sCmd + Common.CR, out iRC, out sV))
                {
                    bRC = iRC == 0;
                }
                m_port.ResetTimeout();
            }
            return bRC;
        }

        /// <summary>
        /// TPS Reset, search for target inside search area and lock it
        /// </summary>
        internal override void DoPowerSearchArea()
        {
            if (this.m_bPowerSearch == true)
            {
                this.m_port.SetTimeoutTemporary(120);

                int iRC;
                string[] sV;
                if (SendCommand("%R1Q,9052" + SequenceNumber + ":" + Common.CR, out iRC, out sV))
                {
                    // Code 8723 skips the lock attempt; any other code, including no target found,
                    // goes on to the lock request and a lock status read.
                    if (iRC != 8723) //COVER OPEN
                    {                        
                        SendConfigurationCommand("%R1Q,18007" + SequenceNumber + ":1" + Common.CR);   
                        m_tpsSettings.TPSSettings.ATRState = false;

                        string sCmd;
                        if (m_sKey.Length > 0)
                            sCmd = "%R1Q,9111:" + m_sKey;
                        else
                            sCmd = "%R1Q,9013" + SequenceNumber + ":";

                        SendCommand(sCmd + Common.CR, out iRC, out sV);

                        GetLockStatus();
                    }
                }
                else
                {
                    this.PrismNotFound();
                }


                this.m_port.ResetTimeout();
            }
        }

        /// <summary>
        /// Search for target in front of the TPS
        /// </summary>
        internal override void DoPowerSearchLeft()
        {
            if (this.m_bPowerSearch == true)
            {
                int iRC;
                string[] sV;

                string sDir;
                // With remote control the direction is mirrored, so left sends "1" instead of
                // "-1"; DoPowerSearchRight uses the opposite pair.
                if (this.TPSProfile.TPSSettings.RemoteControl)
                    sDir = "1";
                else
                    sDir = "-1";

                m_port.SetTimeoutTemporary(120);

                string sCmd;

                bool bSearch = true;
                bool bStop = false;
                // Each pass searches, then tries to lock. The loop ends on code 8723, on a failed
                // request, or when the result is not LockedIn or not subject to the fixed-target
                // check. It repeats only while DoCheckFixedTarget returns true for the locked HA.
                while (bSearch && !bStop)
                {
                    if (m_sKey.Length > 0)
                        sCmd = "%R1Q,9112:" + sDir + ",1," + m_sKey;
                    else
                        sCmd = "%R1Q,9051" + SequenceNumber + ":" + sDir + ",1";

                    if (SendCommand(sCmd + Common.CR, out iRC, out sV))
                    {
                        if (iRC == 8723)    //side cover Open
                            bStop = true;
                        else
                        {
                            SendConfigurationCommand("%R1Q,18007" + SequenceNumber + ":1" + Common.CR);
                            m_tpsSettings.TPSSettings.ATRState = false;

                            string sTryCommand = "";
                            if (m_sKey.Length > 0)
                                sTryCommand = "%R1Q,9111:" + m_sKey;
                            else
                                sTryCommand = "%R1Q,9013" + SequenceNumber + ":";

                            SendCommand(sTryCommand + Common.CR, out iRC, out sV);
                            GetLockStatus();

                            if (this.CurrentLockStatus == TPSLockStatus.LockedIn && this.DoIsCheckFixedTarget() == true)
                            {
                                GetHAVA(true);
                                bSearch = this.DoCheckFixedTarget(m_dCurrentHA);
                            }
                            else
                            {
                                bSearch = false;
                                bStop = true;
                            }
                        }
                    }
                    else
                    {
                        this.GetLockStatus();
                        this.PrismNotFound();
                        bSearch = false;
                        bStop = true;
                    }
                }

                m_port.ResetTimeout();
            }
        }

        /// <summary>
        /// Search for target on the right of TPS
        /// </summary>
        internal override void DoPowerSearchRight()
        {
            if (this.m_bPowerSearch == true)
            {
                int iRC;
                string[] sV;

                string sDir;
                // Same loop as DoPowerSearchLeft, with the directions swapped.
                if (this.TPSProfile.TPSSettings.RemoteControl)
                    sDir = "-1";
                else
                    sDir = "1";

                m_port.SetTimeoutTemporary(120);

                string sCmd;

                bool bSearch = true;
                bool bStop = false;
                while (bSearch && !bStop)
                {
                    if (m_sKey.Length > 0)
                        sCmd = "%R1Q,9112:" + sDir + ",1," + m_sKey;
                    else
                        sCmd = "%R1Q,9051" + SequenceNumber + ":" + sDir + ",1";

                    if (SendCommand(sCmd + Common.CR, out iRC, out sV))
                    {
                        if (iRC == 8723)  //Side cover open
                            bStop = true;
                        else
                        {
                            SendConfigurationCommand("%R1Q,18007" + SequenceNumber + ":1" + Common.CR);
                            m_tpsSettings.TPSSettings.ATRState = false;

                            string sTryCommand = "";
                            if (m_sKey.Length > 0)
                                sTryCommand = "%R1Q,9111:" + m_sKey;
                            else
                                sTryCommand = "%R1Q,9013" + SequenceNumber + ":";

                            SendCommand(sTryCommand + Common.CR, out iRC, out sV);
                            GetLockStatus();

                            if (this.CurrentLockStatus == TPSLockStatus.LockedIn && this.DoIsCheckFixedTarget() == true)
                            {
                                GetHAVA(true);
                                bSearch = this.DoCheckFixedTarget(m_dCurrentHA);
                            }
                            else
                            {
                                bSearch = false;
                                bStop = true;
                            }
                        }
                    }
                    else
                    {
                        this.GetLockStatus();
                        this.PrismNotFound();
                        bSearch = false;
                        bStop = true;
                    }
                }
                m_port.ResetTimeout();
            }
        }

        /// <summary>
        /// Moves the TPS relatively to the current position
        /// </summary>
        /// <param name="dDeltaHA"></param>
        /// <param name="dDeltaVA"></param>
        /// <returns></returns>
        public override bool PositioningRelative(double dDeltaHA, double dDeltaVA)
        {
            bool bRC = base.PositioningRelative(dDeltaHA, dDeltaVA);
            if (this.m_bMotorized == true)
            {
                // The target is computed from freshly read accurate angles; without them nothing
                // is sent and the base result is returned.
                if (GetHAVA(true) == TPSMeasureResult.OK)
                {
                    int iRC;
                    string[] sV;

                    int iDir = 1;
                    // With remote control the horizontal delta is negated: current HA 1.0 and
                    // delta 0.1 aim at 0.9 instead of 1.1.
                    if (this.TPSProfile.TPSSettings.RemoteControl)
                        iDir = -1;

                    string sCmdH = Utility.AdjustAngle(this.m_dCurrentHA.Value + dDeltaHA * iDir, AngleType.GRADS400).ToString("F6", StringConverter.nfs.nfi);
                    string sCmdV = Utility.AdjustAngle(this.m_dCurrentVA.Value + dDeltaVA, AngleType.GRADS400).ToString("F6", StringConverter.nfs.nfi);

                    m_port.SetTimeoutTemporary(60);

                    string sCmd;
                    // The keyed request has an extra empty field before the key.
                    if (m_sKey.Length > 0)
                        sCmd = "%R1Q,9108:" + sCmdH + "," + sCmdV + ",1,0,," + m_sKey;
                    else
                        sCmd = "%R1Q,9027" + SequenceNumber + ":" + sCmdH + "," + sCmdV + ",1,0";

                    if (SendCommand(sCmd + Common.CR, out iRC, out sV))
                    {
                        // Code 8723 fails and otherwise success means code 0; with no reply the
                        // base result stands.
                        if (iRC == 8723) //side cover open
                            bRC = false;
                        else
                            bRC = iRC == 0;
                    }

                    m_port.ResetTimeout();
                }
            }
            return bRC;
        }

        /// <summary>
        /// Set telescope position to an absolute position
        /// </summary>
        /// <param name="dHA"></param>
        /// <param name="dVA"></param>
        public override bool PositioningAbsolute(double dHA, double dVA)
        {
            bool bRC = base.PositioningAbsolute(dHA, dVA);
            if (this.m_bMotorized == true)
            {
                int iRC;
                string[] sV;

                // Both angles go through AdjustAngle and six decimals; the keyed or unkeyed
                // request is chosen as in PositioningRelative.
                string sCmdH = Utility.AdjustAngle(dHA, AngleType.GRADS400).ToString("F6", StringConverter.nfs.nfi);
                string sCmdV = Utility.AdjustAngle(dVA, AngleType.GRADS400).ToString("F6", StringConverter.nfs.nfi);

                m_port.SetTimeoutTemporary(60);

                string sCmd;
                if (m_sKey.Length > 0)
                    sCmd = "%R1Q,9108:" + sCmdH + "," + sCmdV + ",1,0,," + m_sKey;
                else
                    sCmd = "%R1Q,9027" + SequenceNumber + ":" + sCmdH + "," + sCmdV + ",1,0";

                if (SendCommand(sCmd + Common.CR, out iRC, out sV))
                {
                    if (iRC == 8723) //cover open
                        bRC = false;
                    else
                        bRC = iRC == 0;
                }

                m_port.ResetTimeout();
            }

            return bRC;
        }

        /// <summary>
        /// Set telescope HA to an absolute position, keeping the current VA
        /// </summary>
        /// <param name="dHA"></param>
        public override bool PositioningAbsolute(double dHA)
        {
            bool bRC = base.PositioningAbsolute(dHA);
            if (this.m_bMotorized == true)
            {
                int iRC;
                string[] sV;

                string sCmdH = Utility.AdjustAngle(dHA, AngleType.GRADS400).ToString("F6", StringConverter.nfs.nfi);

                string sCmdV;
                // Keeps the current VA when it is known and otherwise aims at π/2.
                if (m_dCurrentVA.IsValue)
                    sCmdV = Utility.AdjustAngle(m_dCurrentVA.Value, AngleType.GRADS400).ToString("F6", StringConverter.nfs.nfi);
                else
                    sCmdV = Utility.AdjustAngle(Math.PI / 2, AngleType.GRADS400).ToString("F6", StringConverter.nfs.nfi);

                m_port.SetTimeoutTemporary(60);

                string sCmd;
                if (m_sKey.Length > 0)
                    sCmd = "%R1Q,9108:" + sCmdH + "," + sCmdV + ",1,0,," + m_sKey;
                else
                    sCmd = "%R1Q,9027" + SequenceNumber + ":" + sCmdH + "," + sCmdV + ",1,0";

                if (SendCommand(sCmd + Common.CR, out iRC, out sV))
                {
                    if (iRC == 8723) //cover open
                        bRC = false;
                    else
                        bRC = iRC == 0;
                }


                m_port.ResetTimeout();
            }

            return bRC;
        }

        /// <summary>
        /// Selects face 1 or face 2
        /// </summary>
        /// <returns></returns>
        public override bool ChangeFace()
        {
            bool bRC = base.ChangeFace();
            if (this.m_bMotorized == true)
            {
                bool bPolling = PollingActive();
                if (bPolling == true)
                {
                    StopPolling();
                    m_port.Abort();
                }

                m_port.SetTimeoutTemporary(60);

                int iRC;
                string[] sV;
                // All-zero parameters with a temporary timeout of 60; code 8723 fails and
                // otherwise success means code 0.
                if (SendCommand("%R1Q,9028" + SequenceNumber + ":0,0,0" + Common.CR, out iRC, out sV))
                {
                    if (iRC == 8723)
                        bRC = false;
                    else
                        bRC = iRC == 0;
                }

                m_port.ResetTimeout();

                if (bPolling == true)
                    StartPolling();
            }

            return bRC;
        }

        /// <summary>
        /// Sets the rotation speed
        /// </summary>
        /// <param name="dSpeed">Value must be between -5 and 5</param>
        /// <param name="iDirH">-1 left; 1 right; 0 no direction</param>
        /// <param name="iDirV">-1 up; 1 down; 0 no direction</param>
        public override void SetSpeed(double dSpeed, int iDirH, int iDirV)
        {
            if (m_bMotorized == true)
            {
                // Remote control mirrors the horizontal direction. Only the sign of each direction
                // is used: speed 0.5 with iDirH 3 and iDirV 0 sends 0.50,0.00, or -0.50,0.00 under
                // remote control. The reply code is ignored.
                if (this.TPSProfile.TPSSettings.RemoteControl == true)
                    iDirH = -iDirH;

                int iRC;               
                string[] sV;
                string sR = (dSpeed * Math.Sign(iDirH)).ToString("F2", StringConverter.nfs.nfi) + "," + (dSpeed * Math.Sign(iDirV)).ToString("F2", StringConverter.nfs.nfi);
                SendCommand("%R1Q,6004" + SequenceNumber + ":" + sR + Common.CR, out iRC, out sV);
            }
        }

        /// <summary>
        /// Sets the rotation speed
        /// </summary>
        /// <param name="speed"></param>
        /// <param name="iDirH">-1 left; 1 right; 0 no direction</param>
        /// <param name="iDirV">-1 up; 1 down; 0 no direction</param>
        public override void SetSpeed(TPSRotationSpeed speed, int iDirH, int iDirV)
        {
            if (m_bMotorized == true)
            {
                int iRC;
                string[] sV;
                double dV;
                // Fixed speeds: Medium 0.3, High 0.5, VeryHigh 0.7, and anything else 0.1.
                if (speed == TPSRotationSpeed.Medium)
                    dV = .3;
                else if (speed == TPSRotationSpeed.High)
                    dV = .5;
                else if (speed == TPSRotationSpeed.VeryHigh)
                    dV = .7;
                else //low
                    dV = .1;

                if (this.TPSProfile.TPSSettings.RemoteControl == true)
                    iDirH = -iDirH;

                string sR = (dV * Math.Sign(iDirH)).ToString("F2", StringConverter.nfs.nfi) + "," + (dV * Math.Sign(iDirV)).ToString("F2", StringConverter.nfs.nfi);
                SendCommand("%R1Q,6004" + SequenceNumber + ":" + sR + Common.CR, out iRC, out sV);
            }
        }

        /// <summary>
        /// Cancels all current operation
        /// </summary>
        public override void StopOperation()
        {
            // The stop flag is raised only for motorized instruments, and the next send through
            // the three-output SendCommand clears it again. Abort2 runs first, then a bare "c"
            // line is written without waiting for a reply.
            this.m_bStopOperation = false;
            if (m_bMotorized == true)
            {
                m_bStopOperation = true;
                m_port.Abort2();

                m_port.SendCommand("c" + Common.CR);
            }
        }

        protected override void SearchPrism_GPSQualityNotFixed(bool bGoodAccuracy, bool bGoodDistance, double dSearchWinAngleHA, double dSearchWinAngleVA)
        {
            bool bIsTargetFound = false;

            // Good accuracy and distance use the given window search; otherwise power search is
            // used when available, falling back to the window search.
            if (bGoodAccuracy & bGoodDistance)
                bIsTargetFound = this.SearchTarget(dSearchWinAngleHA, dSearchWinAngleVA);
            else
            {
                if (this.IsPowerSearch)
                    bIsTargetFound = this.PowerSearchTarget();
                else
                    bIsTargetFound = this.SearchTarget(dSearchWinAngleHA, dSearchWinAngleVA);
            }

            if (bIsTargetFound == true)
                TryToLock();
            else
            {
               PrismNotFound();
            }
        }

        protected override double SetHADirection(double dHA)
        {
            double dHADir = 0;
            // Returns 1 or -1 and records the difference when dHA is more than 2π × 0.005, about
            // 0.0314, from the current HA; current 2.0 and target 1.9 give -1. Smaller differences
            // or an unknown HA return 0 and leave m_dAngleDir unchanged.
            if (this.m_dCurrentHA.IsValue && (Math.Abs(dHA - m_dCurrentHA.Value) > Math.PI * 2 * 0.005))
            {
                m_dAngleDir = dHA - m_dCurrentHA.Value;
                if (m_dAngleDir > 0)
                    dHADir = 1;
                else
                    dHADir = -1;
            }

            return dHADir;
        }

        public override bool SupportReadWriteStationSetup()
        {
            return true;
        }

        public override bool ReadStationSetup(out double dX, out double dY, out double dZ, out double dIH)
        {
            dX = 0;
            dY = 0;
            dZ = 0;
            dIH = 0;
            bool bRC = false;

            string sAnswer;
            // A seven-field reply gives X, Y, Z and instrument height in fields 3 to 6; any other
            // shape returns false with zeros.
            if (m_port.SendCommand("%R1Q,2009" + SequenceNumber + ":" + Common.CR, out sAnswer))
            {
                string[] sValue = sAnswer.Split(',');
                if (sValue.Length == 7)
                {
                    dX = sValue[3].StringToDouble();
                    dY = sValue[4].StringToDouble();
                    dZ = sValue[5].StringToDouble();
                    dIH = sValue[6].StringToDouble();
                    bRC = true;
                }
            }

            return bRC;
        }

        public override bool WriteStationSetup(double dX, double dY, double dZ, double dIH)
        {
            bool bPolling = PollingActive();
            if (bPolling == true)
            {
                StopPolling();
                m_port.Abort();
            }

            // Polling was stopped above, so SendConfigurationCommand waits for the reply and the
            // result reflects it.
            bool bRC = SendConfigurationCommand("%R1Q,2010" + SequenceNumber + ":" + dX.ToString("F4", StringConverter.nfs.nfi) + "," + dY.ToString("F4", StringConverter.nfs.nfi) + "," + dZ.ToString("F4", StringConverter.nfs.nfi) + "," + dIH.ToString("F4", StringConverter.nfs.nfi) + Common.CR);

            if (bPolling == true)
                StartPolling();

            return bRC;
        }
    }
}
