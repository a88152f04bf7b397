/*
 * Drives a total station over m_port with short text commands ending in ETX, covering connection,
 * configuration, angle and distance reads, and timed angle polling. Measure and GetHAVA share
 * lckAllowMeasure, so a manual measurement and a timer tick never interleave commands; Measure
 * also stops polling and aborts the port first, then restarts polling at the end. m_iWaitingAnswer
 * tells m_port_OnCheckEndReceive how many ETX-terminated frames complete the current reply.
 * m_bCommandChange records that Measure sent a distance command, so the next GetHAVA resends its
 * own setup command before reading angles. Parsed angles land in the shared m_dCurrentHA and
 * m_dCurrentVA fields.
 */
using System;
using MIRITIA.Core;
using Android.Content;
using System.Threading;

namespace MIRITIA.Instruments.TPS
{
    public class TPS_ZalnoLixZoom10 : TPSInstrument
    {
        #region Private Fields

        /// <summary>
        /// Null when the profile's UpdateFrequency is zero or less; StartPolling and StopPolling
        /// both check for that.
        /// </summary>
        private System.Timers.Timer m_Timer;
        /// <summary>
        /// Distance command that Measure sends before each distance read. SetEDMMode picks it, and
        /// the constructor starts with the same command Single mode uses.
        /// </summary>
        private string m_sCurrEDMCommand;
        /// <summary>
        /// True at start and after every distance command. GetHAVA sends its setup command while
        /// this is true and clears it only when that send succeeds, so a failed send is retried on
        /// the next call.
        /// </summary>
        private bool m_bCommandChange;
        /// <summary>0=no answer, 1=wait <%>, 2=wait full answer</summary>
        protected int m_iWaitingAnswer;
        /// <summary>
        /// Guards all command exchanges for measurements. The lock is reentrant, so Measure's call
        /// to GetHAVA while holding it does not block.
        /// </summary>
        private readonly object lckAllowMeasure;

        #endregion

        #region Construction and destruction

        public TPS_ZalnoLixZoom10(Context context, InstrumentProfileTPS profile)
            : base(context, profile)
        {
            // A timer exists only for a positive UpdateFrequency, which becomes the interval in
            // milliseconds; e.g. 500 gives two angle reads per second once polling starts.
            if (profile.TPSSettings.UpdateFrequency > 0)
            {
                m_Timer = new System.Timers.Timer();
                m_Timer.Interval = profile.TPSSettings.UpdateFrequency;
                m_Timer.Elapsed += new System.Timers.ElapsedEventHandler(Timer_Elapsed);
            }
            else
                m_Timer = null;

            // m_port_OnCheckEndReceive counts reply frames by this character.
            m_sEndAnswer = "\x03";		// ETX
            m_iWaitingAnswer = 0;
            lckAllowMeasure = new object();
            // Starts true so the very first GetHAVA sends its setup command before reading angles.
            m_bCommandChange = true;
            m_sCurrEDMCommand = "Z34093";
        }

        #endregion

        #region Override Methods

        protected override void StartDeviceConnection()
        {
            // An open port alone counts as connected here; no command is exchanged with the
            // instrument before DeviceConnectionCompleted runs.
            m_bConnecting = true;

            m_bOpenPort = OpenPort();
            if (m_bOpenPort == true)
            {
                m_bConnected = true;
                TPSConnected("Zoom10");

                // Set standard timeout
                m_port.TimeoutLength = 2;

                DeviceConnectionCompleted();
            }

            // Also reached when OpenPort fails, so a failed open reports TPSNotFound and still
            // clears m_bConnecting below.
            if (m_bConnected == false)
                TPSNotFound();

            m_bConnecting = false;
        }

        public override void DisconnectDevice()
        {
            // Base runs first; both flags are then cleared so a later StartDeviceConnection starts
            // from a disconnected state.
            base.DisconnectDevice();

            m_bConnecting = false;
            m_bConnected = false;
        }

        public override void DisposeDevice(bool bFinalDestroy)
        {
            base.DisposeDevice(bFinalDestroy);
        }

        protected override void ConfigureTPS()
        {
            // The three profile flags are cleared and the matching setters are called with false,
            // while reflector type and EDM mode are reapplied from the profile.
            m_tpsSettings.TPSSettings.LaserPointer = false;
            m_tpsSettings.TPSSettings.NavLight = false;
            m_tpsSettings.TPSSettings.Reticle = false;
            SetReflectorType(m_tpsSettings.TPSSettings.ReflectorType);
            SetEDMMode(m_tpsSettings.TPSSettings.EDMMode);
            SetLaserPointer(false);
            SetNavLight(false);
            SetReticle(false);
        }

        public override void SetEDMMode(TPSEDMMode mode)
        {
            // Single and Fast select the same command, and any other mode keeps the previous one;
            // the base call runs whatever the mode.
            if (mode == TPSEDMMode.Single)
                m_sCurrEDMCommand = "Z34093";
            else if (mode == TPSEDMMode.Continuous)
                m_sCurrEDMCommand = "Z31088";
            else if (mode == TPSEDMMode.Fast)
                m_sCurrEDMCommand = "Z34093";

            base.SetEDMMode(mode);
        }

        public override void SetReflectorType(TPSReflectorType mode)
        {
            // Only Prism and ReflectorLess send a command; any other type, such as long range,
            // updates base state but sends nothing to the instrument.
            base.SetReflectorType(mode);

            if (mode == TPSReflectorType.Prism)
                m_port.SendCommand("ZB0040\x03");
            if (mode == TPSReflectorType.ReflectorLess) 
                m_port.SendCommand("ZB1041\x03");
        }

        public override void SetLaserPointer(bool bValue)
        {
            base.SetLaserPointer(bValue);

            // Each state has its own fixed command, sent with the overload that takes no answer
            // parameter.
            if (bValue)
                m_port.SendCommand("ZA0044\x03");
            else
                m_port.SendCommand("ZA0045\x03");
        }

        public override void SetLaserPlummet(bool bValue)
        {
        }

        /// <summary>
        /// Sends the angle as "J+" plus DDDMMSS plus "d", followed by the CalcBCC checksum and ETX;
        /// e.g. 45° 30' 15" becomes "J+0453015d". With m_iWaitingAnswer at 1 a single ETX frame
        /// completes the reply, and finally restores 0 even if the send throws.
        /// </summary>
        protected override bool SetHA(double dHorizAngle)
        {
            string sAnswer;
            bool bSuccess = false;

            try
            {
                m_iWaitingAnswer = 1;  // In attesa del %
                double dDegrees = 0.0;
                double dMinutes = 0.0;
                double dSeconds = 0.0;
                Utility.RadiansToDMS(dHorizAngle, 0, out dDegrees, out dMinutes, out dSeconds);
                string sAngle = dDegrees.ToString().PadLeft(3, '0') + dMinutes.ToString().PadLeft(2, '0') + dSeconds.ToString().PadLeft(2, '0');
                string sCommand = "J+" + sAngle + "d";
                string sCheckSum = CalcBCC(sCommand);
                if (m_port.SendCommand(sCommand + sCheckSum + "\x03", out sAnswer) == true)
                    bSuccess = true;
                else
                    bSuccess = false;
            }
            finally
            {
                m_iWaitingAnswer = 0;
            }
            return bSuccess;
        }

        // Calculate BCC on command
        protected string CalcBCC(string sCommand)
        {
            // XORs the character codes and prints the result in decimal padded to three digits;
            // e.g. "AB" gives 65 ^ 66 = 3, so "003". For characters below 256 the result stays
            // within 0..255 and fits in three digits.
            int iChk = 0;
            for (int i = 0; i < sCommand.Length; i++)
                iChk = iChk ^ ((int) sCommand[i]);

            return iChk.ToString().PadLeft(3, '0');
        }

        // check if a full command was received
        public override bool m_port_OnCheckEndReceive(byte[] data, int iLength)
        {
            // Counts ETX characters by cutting the text after each one found; e.g. "a\x03b\x03c"
            // gives 2.
            string sAnswer = StringConverter.ByteArrayToString(data, iLength);
            int iCount = 0;
            int iPos = sAnswer.IndexOf(m_sEndAnswer);
            while (iPos >= 0)
            {
                iCount++;
                sAnswer = sAnswer.Substring(iPos + m_sEndAnswer.Length);
                iPos = sAnswer.IndexOf(m_sEndAnswer);
            }

            // A reply never ends before at least one ETX has arrived.
            if (iCount == 0)
                return false;

            // With m_iWaitingAnswer at 2, one ETX returns false and a second returns true; with 0,
            // the first ETX completes the reply.
            if (m_iWaitingAnswer > 0)
            {
                if (m_iWaitingAnswer - iCount <= 0)
                    return true;
                else
                    return false;
            }
            else
                return true;
        }

        // Read measure and store slope distance, horizontal and vertical angles
        protected override bool Measure(bool bMeasureDist, bool bShowMsg, out double dHorizAngle, out double dVertAngle, out XDouble dSlopeDist)
        {
            // Stays 0 unless the answer frame is too short or starts with the wrong character, in
            // which case it becomes -1 for ShowMeasureError.
            int iError = 0;
            string sAnswer;

            TPSMeasureResult execResult = TPSMeasureResult.CommunicationError;

            // Outputs start at zero with no distance, so every failure path returns these values.
            dHorizAngle = 0.0;
            dVertAngle = 0.0;
            dSlopeDist.IsValue = false;
            dSlopeDist.Value = 0.0;

            // Polling is stopped and the port aborted so no timer read is in progress on the port;
            // polling restarts at the end only if it was active here.
            bool bActive = PollingActive();
            if (bActive == true)
            {
                StopPolling();
                m_port.Abort();
            }

            // Mandatory lock, so we don't mix commands
            lock (lckAllowMeasure)
            {
                try
                {
                    // The timeout is widened to 5 for this measurement and reset again after a
                    // successful distance command.
                    m_port.ResetTimeout();
                    m_port.SetTimeoutTemporary(5);

                    if (bMeasureDist == true)
                    {
                        // Set before the distance command, so the next GetHAVA resends its setup
                        // command even if this measurement fails.
                        m_bCommandChange = true;
                        // An empty command skips to Timeout without touching the port.
                        if ((m_sCurrEDMCommand != string.Empty) && (m_port.SendCommand(m_sCurrEDMCommand + "\x03", out sAnswer) == true))
                        {
                            // The read reply counts as complete only after two ETX frames.
                            m_iWaitingAnswer = 2; // Waiting a complete answer
                            if (m_port.SendCommand("C067\x03", out sAnswer) == true)
                            {
                                m_port.SendCommand("\x06" + "006\x03"); // ACK allow to send next measure asynchronously

                                // Everything before '?' is dropped, so the indexes below count
                                // from the '?'; without a '?' the result is Timeout.
                                int iNextPos = sAnswer.IndexOf("?");
                                if (iNextPos >= 0)
                                {
                                    sAnswer = sAnswer.Substring(iNextPos);

                                    // Check if an answer is valid
                                    const int iLengthU = 10;
                                    const int iLengthDist = 8;
                                    const int iPosUnit = 26;
                                    const int iLengthAngle = 7;
                                    const int iPosHAngleDelta = 19;
                                    const int iPosVAngleDelta = 11;
                                    const int iSecondDecimal = 0;

                                    const double dConvToM = 1000.0;
                                    const double dConvToAngle = 10000.0;

                                    // Frame layout from the '?': distance digits at 2..9, distance
                                    // unit at 10, vertical angle at 11..17, horizontal angle at
                                    // 19..25 and angle unit at 26. The 49-character check comes
                                    // before any index is read.
                                    if (sAnswer.Length >= 49)
                                    {
                                        if ((sAnswer[0] == '?') || (sAnswer[0] == '('))
                                        {

                                            // Distance digits are thousandths: "00012345" gives
                                            // 12345 / 1000 = 12.345 m. With 'f' the same division
                                            // gives feet, which FeetToMeter converts; any other
                                            // unit leaves no distance and the result is
                                            // CommunicationError.
                                            if (sAnswer[iLengthU] == 'm')
                                            {
                                                dSlopeDist.Value = StringConverter.StringToDouble(sAnswer.Substring(2, iLengthDist));
                                                dSlopeDist.Value = dSlopeDist.Value / dConvToM;  // Distance in meters now
                                                dSlopeDist.IsValue = true;
                                            }
                                            else if (sAnswer[iLengthU] == 'f')
                                            {
                                                dSlopeDist.Value = StringConverter.StringToDouble(sAnswer.Substring(2, iLengthDist));
                                                dSlopeDist.Value = StringConverter.FeetToMeter(dSlopeDist.Value / dConvToM); // Distance in meters now
                                                dSlopeDist.IsValue = true;
                                            }

                                            if (dSlopeDist.IsValue == true)
                                            {
                                                // Gon frames carry seven digits in ten-thousandths:
                                                // "1000000" is 1000000 / 10000 = 100.0000 gon before
                                                // conversion to radians.
                                                if (sAnswer[iPosUnit] == 'g')
                                                {
                                                    m_dCurrentVA.Value = StringConverter.StringToDouble(sAnswer.Substring(iPosVAngleDelta, iLengthAngle));
                                                    m_dCurrentVA.Value = Utility.AngleTypeToRadians(m_dCurrentVA.Value / dConvToAngle, AngleType.Gon);
                                                    m_dCurrentVA.IsValue = true;
                                                    m_dCurrentHA.Value = StringConverter.StringToDouble(sAnswer.Substring(iPosHAngleDelta, iLengthAngle));
                                                    m_dCurrentHA.Value = Utility.AngleTypeToRadians(m_dCurrentHA.Value / dConvToAngle, AngleType.Gon);
                                                    m_dCurrentHA.IsValue = true;

                                                    // The angles also stay in m_dCurrentHA and
                                                    // m_dCurrentVA for other readers.
                                                    dHorizAngle = m_dCurrentHA.Value;
                                                    dVertAngle = m_dCurrentVA.Value;

                                                    execResult = TPSMeasureResult.OK;
                                                }
                                                else if (sAnswer[iPosUnit] == 'd')
                                                {
                                                    // Degree frames are DDDMMSS: "0901530" gives 90 +
                                                    // 15/60 + 30/3600 = 90.258333°. iSecondDecimal 0
                                                    // keeps the seconds at two digits.
                                                    double tempF = StringConverter.StringToDouble(sAnswer.Substring(iPosVAngleDelta, 3));
                                                    double tempP = StringConverter.StringToDouble(sAnswer.Substring(iPosVAngleDelta + 3, 2));
                                                    double tempS = StringConverter.StringToDouble(sAnswer.Substring(iPosVAngleDelta + 3 + 2, 2 + iSecondDecimal));
                                                    m_dCurrentVA.Value = Utility.DegreesToRadians(tempF + tempP / 60.0 + tempS / 3600.0);
                                                    m_dCurrentVA.IsValue = true;
                                                    tempF = StringConverter.StringToDouble(sAnswer.Substring(iPosHAngleDelta, 3));
                                                    tempP = StringConverter.StringToDouble(sAnswer.Substring(iPosHAngleDelta + 3, 2));
                                                    tempS = StringConverter.StringToDouble(sAnswer.Substring(iPosHAngleDelta + 3 + 2, 2 + iSecondDecimal));
                                                    m_dCurrentHA.Value = Utility.DegreesToRadians(tempF + tempP / 60.0 + tempS / 3600.0);
                                                    m_dCurrentHA.IsValue = true;

                                                    dHorizAngle = m_dCurrentHA.Value;
                                                    dVertAngle = m_dCurrentVA.Value;

                                                    execResult = TPSMeasureResult.OK;
                                                }
                                                else
                                                    execResult = TPSMeasureResult.CommunicationError;
                                            }
                                            else
                                                execResult = TPSMeasureResult.CommunicationError;
                                        }
                                        else
                                        {
                                            // -1 marks a malformed frame, unlike the Timeout
                                            // paths, which leave iError at 0.
                                            iError = -1;
                                            execResult = TPSMeasureResult.CommunicationError;
                                        }
                                    }
                                    else
                                    {
                                        iError = -1;
                                        execResult = TPSMeasureResult.CommunicationError;
                                    }
                                }
                                else
                                    execResult = TPSMeasureResult.Timeout;
                            }
                            else
                                execResult = TPSMeasureResult.Timeout;

                            // Runs only after the distance command succeeded, restoring the
                            // timeout widened above.
                            m_port.ResetTimeout();
                        }
                        else
                            execResult = TPSMeasureResult.Timeout;
                    }
                    else
                    {
                        // Angle-only path: GetHAVA reenters the same lock and fills the current
                        // angles; the outputs are copied only on OK.
                        execResult = GetHAVA(true);
                        if (execResult == TPSMeasureResult.OK)
                        {
                            dHorizAngle = m_dCurrentHA.Value;
                            dVertAngle = m_dCurrentVA.Value;
                        }
                    }
                }
                catch
                {
                    // Any exception thrown while talking to the port or parsing becomes
                    // CommunicationError.
                    execResult = TPSMeasureResult.CommunicationError;
                }
                finally
                {
                    // Cleared in finally so later replies are judged complete at the first ETX
                    // again.
                    m_iWaitingAnswer = 0;
                }

                // Show message box error
                if (execResult != TPSMeasureResult.OK)
                    ShowMeasureError(execResult, iError);

                // Polling restarts while the lock is still held, after any error message, and only
                // if this call stopped it.
                if (bActive == true)
                    StartPolling();

                return (execResult == TPSMeasureResult.OK);
            }


        }

        protected override void ReadContinuosMeasureData(string sData)
        {
            // Parses the same frame layout as Measure's distance branch but writes to m_dLastSD
            // and the current angles and reports no result. A frame without '?', shorter than 49
            // characters or with an unknown unit leaves the values it would set untouched.
            string sBuf = sData;
            int iNextPos = sBuf.IndexOf("?");
            if (iNextPos >= 0)
            {
                sBuf = sBuf.Substring(iNextPos);

                // Check if an answer is valid
                const int iLengthU = 10;
                const int iLengthDist = 8;
                const int iPosUnit = 26;
                const int iLengthAngle = 7;
                const int iPosHAngleDelta = 19;
                const int iPosVAngleDelta = 11;
                const int iSecondDecimal = 0;

                const double dConvToM = 1000.0;
                const double dConvToAngle = 10000.0;

                if (sBuf.Length >= 49)
                {
                    if ((sBuf[0] == '?') || (sBuf[0] == '('))
                    {

                        if (sBuf[iLengthU] == 'm')
                        {
                            m_dLastSD.Value = StringConverter.StringToDouble(sBuf.Substring(2, iLengthDist));
                            m_dLastSD.Value = m_dLastSD.Value / dConvToM;  // Distance in meters now
                            m_dLastSD.IsValue = true;
                        }
                        else if (sBuf[iLengthU] == 'f')
                        {
                            m_dLastSD.Value = StringConverter.StringToDouble(sBuf.Substring(2, iLengthDist));
                            m_dLastSD.Value = StringConverter.FeetToMeter(m_dLastSD.Value / dConvToM); // Distance in meters now
                            m_dLastSD.IsValue = true;
                        }

                        // Angles are parsed only when m_dLastSD.IsValue is true at this point.
                        if (m_dLastSD.IsValue == true)
                        {
                            if (sBuf[iPosUnit] == 'g')
                            {
                                m_dCurrentVA.Value = StringConverter.StringToDouble(sBuf.Substring(iPosVAngleDelta, iLengthAngle));
                                m_dCurrentVA.Value = Utility.AngleTypeToRadians(m_dCurrentVA.Value / dConvToAngle, AngleType.Gon);
                                m_dCurrentVA.IsValue = true;
                                m_dCurrentHA.Value = StringConverter.StringToDouble(sBuf.Substring(iPosHAngleDelta, iLengthAngle));
                                m_dCurrentHA.Value = Utility.AngleTypeToRadians(m_dCurrentHA.Value / dConvToAngle, AngleType.Gon);
                                m_dCurrentHA.IsValue = true;

                            }
                            else if (sBuf[iPosUnit] == 'd')
                            {
                                double tempF = StringConverter.StringToDouble(sBuf.Substring(iPosVAngleDelta, 3));
                                double tempP = StringConverter.StringToDouble(sBuf.Substring(iPosVAngleDelta + 3, 2));
                                double tempS = StringConverter.StringToDouble(sBuf.Substring(iPosVAngleDelta + 3 + 2, 2 + iSecondDecimal));
                                m_dCurrentVA.Value = Utility.DegreesToRadians(tempF + tempP / 60.0 + tempS / 3600.0);
                                m_dCurrentVA.IsValue = true;
                                tempF = StringConverter.StringToDouble(sBuf.Substring(iPosHAngleDelta, 3));
                                tempP = StringConverter.StringToDouble(sBuf.Substring(iPosHAngleDelta + 3, 2));
                                tempS = StringConverter.StringToDouble(sBuf.Substring(iPosHAngleDelta + 3 + 2, 2 + iSecondDecimal));
                                m_dCurrentHA.Value = Utility.DegreesToRadians(tempF + tempP / 60.0 + tempS / 3600.0);
                                m_dCurrentHA.IsValue = true;
                            }
                        }
                    }
                }
            }
        }

        public override void StopMeasure()
        {
            string sAnswer = "";

            // Abort2 runs before the stop command; the answer to that command is read into sAnswer
            // and not examined.
            m_port.Abort2();

            m_port.SendCommand("N078\x03", out sAnswer);

            // Clearing this flag lets GetHAVA use the port again instead of returning OK at once.
            m_bIsMeasuring = false;    // risultato di una misura longrange effettuta, senza dati disponibili al termine
        }

        private TPSMeasureResult GetHAVA(bool bAccurate)
        {
            // While a measurement runs, returns OK immediately with the angles unchanged and no
            // port traffic.
            if (m_bIsMeasuring == true)
                return TPSMeasureResult.OK;

            string sAnswer;
            bool bSuccess = false;

            lock (lckAllowMeasure)
            {
                if (m_bCommandChange == true)
                {
                    // Sent only after a distance command or a failed earlier attempt; success
                    // clears m_bCommandChange, so later calls go straight to the read.
                    bSuccess = m_port.SendCommand("Z10091\x03", out sAnswer);
                    m_bCommandChange = (bSuccess == false);
                }

                if (m_bCommandChange == false)
                {
                    // Every outcome below is stored in m_currentAngleStatus, which is also
                    // returned, so a timer tick leaves its result there for other readers.
                    if (m_port.SendCommand("C067\x03", out sAnswer) == true)
                    {
                        // Text up to and including the 5-character ACK frame is skipped, so any
                        // ACK echo is dropped before the '<' angle frame.
                        int iNext = sAnswer.IndexOf("\x06" + "006\x03");
                        if (iNext >= 0)
                            sAnswer = sAnswer.Substring(iNext + 5);

                        // Angle frame layout after the ACK is dropped: '<' at 0, vertical angle at
                        // 1..7, horizontal at 9..15, unit at 21. At least 26 characters are
                        // needed; a short frame or a wrong first character gives Timeout, while an
                        // unknown unit gives CommunicationError.
                        if (sAnswer.Length >= 26)
                        {
                            if (sAnswer[0] == '<')
                            {
                                const int iPosUAngle = 21;
                                const int iLengthAngle = 7;
                                const int iPosHAngleDelta = 9;
                                const int iPosVAngleDelta = 1;
                                const int iSecondDecimal = 0;

                                const double dConvToAngle = 10000.0;

                                // Same ten-thousandths gon format as in Measure, e.g. "1000000" is
                                // 100 gon.
                                if (sAnswer[iPosUAngle] == 'g')
                                {
                                    m_dCurrentVA.Value = StringConverter.StringToDouble(sAnswer.Substring(iPosVAngleDelta, iLengthAngle));
                                    m_dCurrentVA.Value = Utility.AngleTypeToRadians(m_dCurrentVA.Value / dConvToAngle, AngleType.Gon);
                                    m_dCurrentVA.IsValue = true;
                                    m_dCurrentHA.Value = StringConverter.StringToDouble(sAnswer.Substring(iPosHAngleDelta, iLengthAngle));
                                    m_dCurrentHA.Value = Utility.AngleTypeToRadians(m_dCurrentHA.Value / dConvToAngle, AngleType.Gon);
                                    m_dCurrentHA.IsValue = true;

                                    m_currentAngleStatus = TPSMeasureResult.OK;
                                }
                                else if (sAnswer[iPosUAngle] == 'd')
                                {
                                    // Same DDDMMSS layout as in Measure, read from positions 1 and
                                    // 9 of this shorter frame.
                                    double tempF = StringConverter.StringToDouble(sAnswer.Substring(iPosVAngleDelta, 3));
                                    double tempP = StringConverter.StringToDouble(sAnswer.Substring(iPosVAngleDelta + 3, 2));
                                    double tempS = StringConverter.StringToDouble(sAnswer.Substring(iPosVAngleDelta + 3 + 2, 2 + iSecondDecimal));
                                    m_dCurrentVA.Value = Utility.DegreesToRadians(tempF + tempP / 60.0 + tempS / 3600.0);
                                    m_dCurrentVA.IsValue = true;
                                    tempF = StringConverter.StringToDouble(sAnswer.Substring(iPosHAngleDelta, 3));
                                    tempP = StringConverter.StringToDouble(sAnswer.Substring(iPosHAngleDelta + 3, 2));
                                    tempS = StringConverter.StringToDouble(sAnswer.Substring(iPosHAngleDelta + 3 + 2, 2 + iSecondDecimal));
                                    m_dCurrentHA.Value = Utility.DegreesToRadians(tempF + tempP / 60.0 + tempS / 3600.0);
                                    m_dCurrentHA.IsValue = true;

                                    m_currentAngleStatus = TPSMeasureResult.OK;
                                }
                                else
                                    m_currentAngleStatus = TPSMeasureResult.CommunicationError;
                            }
                            else
                                m_currentAngleStatus = TPSMeasureResult.Timeout;
                        }
                        else
                            m_currentAngleStatus = TPSMeasureResult.Timeout;
                    }
                    else
                        m_currentAngleStatus = TPSMeasureResult.Timeout;
                }
                else
                    m_currentAngleStatus = TPSMeasureResult.Timeout;

                return m_currentAngleStatus;
            }
        }

        /// <summary>
        /// These capability answers are fixed for this model; SupportRLLongRange returning false
        /// matches SetReflectorType sending no long-range command.
        /// </summary>
        public override bool UseInternalPrismConstant() { return true; }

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
            return false;
        }

        // Override Polling methods
        public override void StartPolling()
        {
            // Base runs first; the timer is enabled only when it exists with a positive interval,
            // otherwise m_bPollingActive stays as the base left it.
            base.StartPolling();
            if (m_Timer != null && m_Timer.Interval > 0.0)
            {
                m_bPollingActive = true;
                m_Timer.Enabled = true;
            }
        }

        public override void StopPolling()
        {
            // Flag and timer are cleared before the base call, the reverse of StartPolling's
            // order.
            m_bPollingActive = false;
            if (m_Timer != null)
                m_Timer.Enabled = false;

            base.StopPolling();
        }
        #endregion

        #region Private

        //Periodically generates data via polling
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // System.Timers.Timer raises this on a thread-pool thread and ticks can overlap; the
            // lock inside GetHAVA serializes them with Measure. The status is left in
            // m_currentAngleStatus rather than returned.
            GetHAVA(false);
        }

        #endregion

    }
}
