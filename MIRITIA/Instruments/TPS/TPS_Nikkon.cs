/*
 * Runs a total station through a port that reads back counted replies: it opens the link, sends
 * fixed request strings and turns the angle and distance fields of each reply into radians and
 * scaled numbers. Before each SendCommand the code sets m_iWaitingAnswers, and
 * m_port_OnCheckEndReceive reads it to decide when enough reply has arrived. SetHA builds a framed
 * command whose check character comes from CalcBCCNikon. Measure either runs the distance sequence
 * (REQ_DNX, then REQ_MEASURE, then StopMeasure) or falls back to GetHAVA. Both paths store the
 * angles in the shared m_dCurrentHA, m_dCurrentVA and m_currentAngleStatus fields.
 */
using Android.Content;
using System;
using MIRITIA.Core;

namespace MIRITIA.Instruments.TPS
{
    public class TPS_Nikkon : TPSInstrument
    {
        //BCC -> sommatoria caratteri, modulo 64, poi sommare 32 al risultato (sommatoria si fa a partire dal secondo carattere)

        int m_iWaitingAnswers;

        /// <summary>
        /// Each request ends with Common.CR and is sent exactly as stored, with no check character.
        /// StartDeviceConnection, SetReflectorType, Measure, StopMeasure and GetHAVA use these
        /// fields.
        /// </summary>
        string REQ_HA = "" + Common.CR;
        string REQ_VA = "" + Common.CR;
        string REQ_DNX = "" + Common.CR;
        string REQ_MEASURE = "" + Common.CR;
        string REQ_PRISM = "" + Common.CR;
        string REQ_RL = "" + Common.CR;
        string REQ_STOP = "" + Common.CR;
        string REQ_CONN = "" + Common.CR;

        public TPS_Nikkon(Context context, InstrumentProfileTPS profile)
            : base(context, profile)
        {
            // Until a command sets another count, a reply is complete after one end marker.
            m_iWaitingAnswers = 1;
        }

        protected override void StartDeviceConnection()
        {
            m_bConnecting = true;
            m_bOpenPort = OpenPort();
            if (m_bOpenPort == true)
            {
                // The connection request is read until two end markers arrive. If that fails, the
                // device is reported as not found.
                m_iWaitingAnswers = 2;
                string sReadData;
                if (m_port.SendCommand(REQ_CONN, out sReadData) == true)
                {
                    m_bConnected = true;
                    TPSConnected("TPS Nikkon");

                    //Upload impostazioni commessa
                    m_port.TimeoutLength = 2;
                    DeviceConnectionCompleted();
                }
            }
            // This point is reached both when the port did not open and when the connection
            // request got no complete reply.
            if (m_bConnected == false)
                TPSNotFound();

            m_bConnecting = false;
        }

        public override void DisconnectDevice()
        {
            base.DisconnectDevice();
            m_bConnecting = false;
            m_bConnected = false;
        }

        public override void DisposeDevice(bool bFinalDestroy)
        {
            base.DisposeDevice(bFinalDestroy);
        }

        /// <summary>
        /// Clears the pointer, light and reticle flags in the settings, pushes the stored reflector
        /// type and EDM mode to the instrument, and then switches those three features off
        /// explicitly.
        /// </summary>
        protected override void ConfigureTPS()
        {
            //Spegniamo tutto
            m_tpsSettings.TPSSettings.LaserPointer = false;
            m_tpsSettings.TPSSettings.NavLight = false;
            m_tpsSettings.TPSSettings.Reticle = false;

            //Carichiamo impostazioni da commessa
            SetReflectorType(m_tpsSettings.TPSSettings.ReflectorType);
            SetEDMMode(m_tpsSettings.TPSSettings.EDMMode);

            SetLaserPointer(false);
            SetNavLight(false);
            SetReticle(false);
        }

        public override void SetEDMMode(TPSEDMMode mode)
        {
            base.SetEDMMode(mode);
        }

        public override void SetReflectorType(TPSReflectorType mode)
        {
            base.SetReflectorType(mode);
            // Only reflectorless mode sends REQ_RL. Every other reflector type, tape included,
            // sends REQ_PRISM.
            if (mode == TPSReflectorType.ReflectorLess)
                m_port.SendCommand(REQ_RL);
            else
                m_port.SendCommand(REQ_PRISM);
        }

        public override void SetLaserPointer(bool bValue)
        {
            base.SetLaserPointer(bValue);
        }

        /// <summary>
        /// Accepted and ignored: nothing is sent for the laser plummet.
        /// </summary>
        public override void SetLaserPlummet(bool bValue)
        {
        }

        protected override bool SetHA(double dHorizAngle)
        {
            // The angle comes in as radians and goes out in ten-thousandths of a gon. Example: π/2
            // rad becomes 100 gon, then 1000000, which formats as "1000000". A value of 0.5 gon
            // becomes 5000 and is padded to "0005000".
            dHorizAngle = dHorizAngle * 200.0d / Math.PI; //Conversione da radianti a gradi centesimali
            dHorizAngle *= 10000d;
            // The check character is computed over this inner part only: "RT", STX, "!HAN", the
            // seven digits and ETX. SOH, the check character, EOT and CR are added afterwards.
            string sSequence = "RT" + Common.STX.ToString() + "!HAN" + dHorizAngle.ToString("F0").PadLeft(7, '0') + Common.ETX.ToString();
            int iBCC = CalcBCCNikon(sSequence);
            sSequence = Common.SOH.ToString() + sSequence + ((char)iBCC).ToString() + Common.EOT.ToString() + Common.CR;
            // The set command expects a single terminated reply.
            m_iWaitingAnswers = 1;
            string sReadData;
            return m_port.SendCommand(sSequence, out sReadData);
        }

        /// <summary>
        /// The distance path sends REQ_DNX (one reply), then REQ_MEASURE (two replies) with a
        /// 30-second timeout. The HA, VA and SD fields of the measure reply must all parse, or the
        /// result is EDMError. Any exception, such as a Substring past the end of a short reply,
        /// becomes CommunicationError.
        /// </summary>
        protected override bool Measure(bool bMeasureDist, bool bShowMsg, out double dHorizAngle, out double dVertAngle, out XDouble dSlopeDist)
        {
            int iError = 0;

            TPSMeasureResult measureResult = TPSMeasureResult.CommunicationError;

            dHorizAngle = 0;
            dVertAngle = 0;
            dSlopeDist.IsValue = false;
            dSlopeDist.Value = 0;

            XDouble dHA = new XDouble();
            XDouble dVA = new XDouble();
            XDouble dSD = new XDouble();

            try
            {
                if (bMeasureDist)
                {
                    m_iWaitingAnswers = 1;
                    string sReadData;
                    if (m_port.SendCommand(REQ_DNX, out sReadData))
                    {
                        m_iWaitingAnswers = 2;
                        m_port.SetTimeoutTemporary(30);
                        // Marks a measurement as running so that a StopMeasure call from elsewhere
                        // also aborts the pending read.
                        m_bIsMeasuring = true;

                        if (m_port.SendCommand(REQ_MEASURE, out sReadData))
                        {
                            int iIndex = sReadData.IndexOf("HA");
                            if(iIndex >= 0)
                            {
                                // Skips the two-letter tag and one more character, then takes nine
                                // characters. Example: "012345678" divided by 100000 gives
                                // 123.45678 gon, which is then converted to radians.
                                string sVal = sReadData.Substring(iIndex + 3, 9);
                                bool bParsingError;
                                dHA.Value = Utility.AngleTypeToRadians(StringConverter.StringToDouble(sVal, out bParsingError) / 100000.0d, AngleType.Gon);
                                dHA.IsValue = (bParsingError == false);
                            }
                            iIndex = sReadData.IndexOf("VA");
                            if (iIndex >= 0)
                            {
                                string sVal = sReadData.Substring(iIndex + 3, 9);
                                bool bParsingError;
                                dVA.Value = Utility.AngleTypeToRadians(StringConverter.StringToDouble(sVal, out bParsingError) / 100000.0d, AngleType.Gon);
                                dVA.IsValue = (bParsingError == false);
                            }
                            iIndex = sReadData.IndexOf("SD");
                            if (iIndex >= 0)
                            {
                                string sVal = sReadData.Substring(iIndex + 3, 9);
                                bool bParsingError;
                                // The distance uses a divisor of 10000, not 100000. Example:
                                // "000123456" gives 12.3456.
                                dSD.Value = StringConverter.StringToDouble(sVal, out bParsingError) / 10000.0d;
                                dSD.IsValue = (bParsingError == false);
                            }
                            // The caller's outputs and the cached current angles change only when
                            // all three fields parsed.
                            if (dHA.IsValue && dVA.IsValue && dSD.IsValue)
                            {
                                dHorizAngle = dHA.Value;
                                dVertAngle = dVA.Value;
                                dSlopeDist = dSD;
                                m_dCurrentHA = dHA;
                                m_dCurrentVA = dVA;
                                m_currentAngleStatus = TPSMeasureResult.OK;
                                measureResult = TPSMeasureResult.OK;
                            }
                            else
                            {
                                measureResult = TPSMeasureResult.EDMError;
                            }
                            // The flag is cleared first, so this StopMeasure call only sends
                            // REQ_STOP and skips Abort2.
                            m_bIsMeasuring = false;
                            StopMeasure();
                        }
                        else
                        {
                            measureResult = TPSMeasureResult.Timeout;
                        }
                        // Restores the normal timeout after a successful REQ_DNX, whether or not
                        // the measure request succeeded.
                        m_port.ResetTimeout();
                    }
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
            finally
            {
                m_bIsMeasuring = false;
            }

            if (measureResult != TPSMeasureResult.OK)
                ShowMeasureError(measureResult, iError);

            return measureResult == TPSMeasureResult.OK;
        }

        public override void StopMeasure()
        {
            // REQ_STOP is always sent. The port read is aborted only if a measurement is in
            // progress.
            m_port.SendCommand(REQ_STOP);
            if (m_bIsMeasuring == true)
            {
                m_port.Abort2();
                m_bIsMeasuring = false;
            }
        }

        /// <summary>
        /// Reads HA and then VA with separate requests. Each is parsed like the fields in Measure
        /// and converted from gon to radians. The status is OK only when both parsed. A failed
        /// first send gives Timeout, and every other failure gives CommunicationError. This method
        /// has no try block of its own, so it relies on its caller to catch a Substring that runs
        /// past a short reply.
        /// </summary>
        private TPSMeasureResult GetHAVA(bool bAccurate)
        {
            // Both angle requests are read until two end markers arrive.
            m_iWaitingAnswers = 2;

            string sReadData;
            if (m_port.SendCommand(REQ_HA, out sReadData))
            {
                sReadData = sReadData.Trim();
                int iIndex = sReadData.IndexOf("HA");
                if (iIndex >= 0)
                {
                    string sVal = sReadData.Substring(iIndex + 3, 9);
                    bool bParsingError;
                    m_dCurrentHA.Value = Utility.AngleTypeToRadians(StringConverter.StringToDouble(sVal, out bParsingError) / 100000.0d, AngleType.Gon);
                    m_dCurrentHA.IsValue = (bParsingError == false);

                    if (m_port.SendCommand(REQ_VA, out sReadData))
                    {
                        iIndex = sReadData.IndexOf("VA");
                        if (iIndex >= 0)
                        {
                            sVal = sReadData.Substring(iIndex + 3, 9);
                            bool bParsingError2;
                            m_dCurrentVA.Value = Utility.AngleTypeToRadians(StringConverter.StringToDouble(sVal, out bParsingError2) / 100000.0d, AngleType.Gon);
                            m_dCurrentVA.IsValue = (bParsingError2 == false);
                            if (m_dCurrentHA.IsValue && m_dCurrentVA.IsValue)
                                m_currentAngleStatus = TPSMeasureResult.OK;
                            else
                                m_currentAngleStatus = TPSMeasureResult.CommunicationError;
                        }
                        else
                        {
                            m_currentAngleStatus = TPSMeasureResult.CommunicationError;
                        }
                    }
                    else
                    {
                        m_currentAngleStatus = TPSMeasureResult.CommunicationError;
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
            return false;
        }

        public override bool SupportCustomTargets()
        {
            return false;
        }

        /// <summary>
        /// Counts the occurrences of m_sEndAnswer in the bytes received so far. The read is
        /// complete only when the count equals m_iWaitingAnswers exactly. Example: with 2 expected,
        /// one marker returns false and two return true.
        /// </summary>
        public override bool m_port_OnCheckEndReceive(byte[] data, int iLength)
        {
            if (m_sEndAnswer.Length > 0)
            {
                string sReceivedData = StringConverter.ByteArrayToString(data, iLength);

                int iAnswersCount = 0;
                int iPos = sReceivedData.IndexOf(m_sEndAnswer);
                while (iPos >= 0)
                {
                    iAnswersCount++;
                    sReceivedData = sReceivedData.Substring(iPos + m_sEndAnswer.Length);
                    iPos = sReceivedData.IndexOf(m_sEndAnswer);
                }
                if (iAnswersCount == m_iWaitingAnswers)
                    return true;

                return false;
            }
            // With no end marker configured, any received data counts as a complete reply.
            return true;
        }

        /// <summary>
        /// Sums the code of every character in the command, takes the sum modulo 64 and adds 32, so
        /// the result always lies between 32 and 95. Example: "AB" gives 65+66=131, then 131%64=3,
        /// then 35, which is '#'.
        /// </summary>
        private int CalcBCCNikon(string sCommand)
        {
            int iBcc = 0;
            for (int i = 0; i < sCommand.Length; i++)
            {
                iBcc += (int)sCommand[i];
            }
            iBcc %= 64;
            iBcc += 32;
            return iBcc;
        }
    }
}
