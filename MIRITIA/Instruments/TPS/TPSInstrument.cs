/*
 * Abstract base for an Android total-station driver. It holds the connection and capability flags,
 * opens one of several port kinds chosen by the profile, and routes received bytes to measurement
 * parsers. It averages repeated readings with distance corrections, tracks prism lock state and
 * raises events, and runs GPS-assisted prism search loops. Subclasses supply the device protocol
 * through abstract and virtual hooks: ConnectDevice hands off to StartDeviceConnection, and
 * DeviceConnectionCompleted then runs ConfigureTPS. Most base setters only write into the shared
 * profile settings, which the measurement and search code read back.
 */
using System;
using System.Threading;

using Android.App;
using Android.Content;
using Android.OS;
using Jav = Java.Lang;
using MIRITIA.Communication;
using MIRITIA.Topo.TPS;
using MIRITIA.Core;
using System.Collections.Generic;
using MIRITIA.Instruments;
using MIRITIA.Instruments.GPS;
using MIRITIA.Components.UI;
using MIRITIA.Components;
using Zenith_Manager_Android.GPS;
using Utils = MIRITIA.Topo.TPS.Utils;

namespace MIRITIA.Instruments.TPS
{
    /// <summary>
    /// Most virtual members here either do nothing, return a fixed value, or only record the
    /// requested setting in the profile. Device behaviour comes from the subclass overrides.
    /// </summary>
    public abstract class TPSInstrument
    {
        /// <summary>
        /// Numeric model identifiers. They are static but not readonly, so any code can reassign
        /// them.
        /// </summary>
        public static int ID_TPS_ZALNOLIX_ZOOM80 = 113;
        public static int ID_TPS_ALRINOR_GEOCOM_1200 = 114;
        public static int ID_TPS_ZALNOLIX_GEOCOM_ZOOM80BTLR = 125;
        public static int ID_TPS_ZALNOLIX_ZOOM90 = 138;
        public static int ID_TPS_ZALNOLIX_ZOOM90_BTLR = 139;


        /// <summary>
        /// Optional loader for the message table. SetStrings calls it only while strList is still
        /// null, so assigning it after the first instrument is built has no effect.
        /// </summary>
        [
            Obsolete("This function is obsolete; use local language not this.", false)
        ]
        public static OnLanguageStringsEventHandler? ProcLanguageLoadStrings;
        /// <summary>
        /// Message table indexed by position and shared by all instances. Entries 0 to 3 build
        /// measurement errors, 12 and 13 build prism and cover errors, 14 and 15 are the search
        /// dialog caption, and 16 and 17 are GPS search toasts.
        /// </summary>
        public static string[] strList;

        protected Context m_context;
        protected bool m_bPollingActive;
        protected bool m_bConnected;
        protected bool m_bOpenPort;
        protected bool m_bConnecting;
        private bool m_bConfigure;
        /// <summary>
        /// ReadTPSData sets this flag and leaves it set afterwards in EDM modes other than Fast and
        /// Normal. Later port data then keeps going to ReadContinuosMeasureData instead of the
        /// passive parser.
        /// </summary>
        protected bool m_bIsMeasuring;
        protected InstrumentProfileTPS m_tpsSettings;
        /// <summary>
        /// Null until OpenPort runs and again after DisposeDevice. IsConnected (when connected),
        /// Reconnect, AbortReconnect and WriteLog dereference it without a check, so they need a
        /// port in place.
        /// </summary>
        protected Serial m_port;
        /// <summary>
        /// Terminator that m_port_OnCheckEndReceive looks for to mark a complete reply. An empty
        /// value makes every received chunk count as complete.
        /// </summary>
        protected string m_sEndAnswer;
        protected bool m_bRobotic;
        protected bool m_bPowerSearch;
        protected bool m_bMotorized;
        protected bool m_bATR;
        protected bool m_bJoystick;
        /// <summary>
        /// The GPS search loops and DoSearchByGPS check this flag to stop early. LockPrismByGPS
        /// clears it at start and reports success if it ends up set.
        /// </summary>
        protected bool m_bStopOperation;
        protected bool m_bFastPowerSearch;

        //Electronic level
        protected bool m_bPollingEBubble;
        /// <summary>
        /// XDouble is a struct, since ReadPassiveMeasureData assigns the fields of an out parameter
        /// one by one. These fields therefore hold their own values, and the Current getters hand
        /// out copies.
        /// </summary>
        protected XDouble m_dCurrentBubbleX;
        protected XDouble m_dCurrentBubbleY;

        //Prism
        private float dPrismConstant;

        //Angle and distance
        protected XDouble m_dCurrentHA;
        /// <summary>
        /// CheckVA and GetCurrentFace treat the vertical angle as radians. Two pi minus VA inverts
        /// it, and a VA above pi means face 2.
        /// </summary>
        protected XDouble m_dCurrentVA;
        protected XDouble m_dLastSD;

        //chequeo de errores
        protected TPSMeasureResult m_currentAngleStatus;
        /// <summary>
        /// Change this only through CurrentLockStatus so that OnLock and OnUnlock fire. FindTarget,
        /// LockPrism and the power searches report success by reading it after their hook runs.
        /// </summary>
        protected TPSLockStatus m_currentLockStatus;
        protected int m_currentLockStatusTime;
        protected bool m_bCheckPowerLevel;
        protected byte m_currentPowerLevel;

        private bool m_bMainInstrument;
        private bool m_bUseGPSforFindTarget;

        //smart pole scan
        protected Activity m_ActivityLockPrismByGPS;

        /// <summary>
        /// Protocol hooks each subclass must supply. ReadTPSData calls Measure once per repetition
        /// and stops at the first false, SetHorizontalAngle calls SetHA, and ConnectDevice calls
        /// StartDeviceConnection.
        /// </summary>
        protected abstract void ConfigureTPS();
        protected abstract bool Measure(bool bMeasureDist, bool bShowMsg,
            out double dHorizAngle, out double dVertAngle, out XDouble dSlopeDist);
        protected abstract bool SetHA(double dHorizAngle);
        public abstract void StopMeasure();
        public abstract bool UseInternalPrismConstant();
        public abstract bool SupportRL();
        public abstract bool SupportRLLongRange();
        public abstract bool SupportLaserPointer();
        public abstract bool SupportCustomTargets();
        protected abstract void StartDeviceConnection();

        // - Events
        public event OnTPSConnectedEventHandler? OnTPSConnected;
        /// <summary>
        /// Raised with parsed angles and distance when the port delivers data outside a measurement
        /// while passive mode is on. Without a subscriber, incoming data is not parsed at all.
        /// </summary>
        public event OnTPSPassiveMeasureDataEventHandler? OnTPSPassiveMeasureData;
        public event OnTPSEventHandler? OnTPSDisconnected;
        public event OnTPSEventHandler? OnTPSNotFound;
        public event OnTPSEventHandler? OnLock;
        public event OnTPSEventHandler? OnUnlock;
        public event OnTPSEventHandler? OnPrismNotFound;
        public event OnTPSErrorEventHandler? OnTPSError;
        public event OnTPSProgressEventHandler? OnTPSProgress;
        public event OnTPSSearchPrismHandler? OnTPSSearchingPrism;
        public event OnTPSSmartPoleEventHandler? OnSmartPole;
        public event OnTPSSmartLocalizationEventHandler? OnSmartLocalization;
        public event OnTPSIsCheckFixedTargetEventHandler? OnIsCheckFixedTarget;
        public event OnTPSCheckFixedTargetEventHandler? OnCheckFixedTarget;

        /// <summary>
        /// SetStrings runs first so the shared message table exists before any error or dialog can
        /// use it. All capability flags start false, so IsMotorized, IsRobotic and the like report
        /// false until a subclass sets them.
        /// </summary>
        public TPSInstrument(Context context, InstrumentProfileTPS profile)
        {
            SetStrings();
            m_context = context;
            m_tpsSettings = profile;
            dPrismConstant = 0;
            //
            //Flags
            //
            m_bConnected = false;
            m_bOpenPort = false;
            m_bConnecting = false;
            m_bConfigure = false;
            m_bIsMeasuring = false;
            m_bPollingActive = false;
            m_bRobotic = false;
            m_bPowerSearch = false;
            m_bMotorized = false;
            m_bATR = false;
            m_bJoystick = false;
            m_bStopOperation = false;
            m_bFastPowerSearch = false;
            m_bPollingEBubble = false;
            m_dCurrentBubbleX = new XDouble();
            m_dCurrentBubbleY = new XDouble();
            m_bCheckPowerLevel = true;
            m_currentPowerLevel = 255;
            //
            //Angle and distance
            //
            m_dCurrentHA = new XDouble();
            m_dCurrentVA = new XDouble();
            m_dLastSD = new XDouble();
            //
            //chequeo de errores
            m_currentAngleStatus = TPSMeasureResult.OK;
            m_currentLockStatus = TPSLockStatus.Unknown;
            m_currentLockStatusTime = 0;
            //
            m_port = null!;
            OnTPSPassiveMeasureData = null;
            m_sEndAnswer = Common.CR;
            m_bMainInstrument = false;
            m_bUseGPSforFindTarget = false;
            m_ActivityLockPrismByGPS = null!;
            OnSmartPole = null;
            OnSmartLocalization = null;
            OnCheckFixedTarget = null;
            OnIsCheckFixedTarget = null;
        }
        /// <summary>
        /// Runs on the finalizer thread at collection time. If still connected, it switches off the
        /// laser pointer, light and reticle through DisconnectDevice, then closes and disposes the
        /// port.
        /// </summary>
        ~TPSInstrument()
        {
            DisconnectDevice();
            DisposeDevice(false);
        }
        public bool MainInstrument
        {
            get { return m_bMainInstrument; }
            set { m_bMainInstrument = value; }
        }

        public bool UseGPSforFindPrism
        {
            get { return m_bUseGPSforFindTarget; }
            set { m_bUseGPSforFindTarget = value; }
        }
        public bool FastPowerSearch
        {
            set { m_bFastPowerSearch = value; }
        }

        /// <summary>
        /// Clearing m_port after disposal makes repeated calls do nothing and makes PortType report
        /// unknown. bFinalDestroy is passed straight to the port's own Dispose.
        /// </summary>
        public virtual void DisposeDevice(bool bFinalDestroy)
        {
            if (m_port != null)
            {
                m_port.Close();
                m_port.Dispose(bFinalDestroy);
                m_port = null!;
                m_bOpenPort = false;
            }
        }
        public virtual void SetAuthIdentifier(int[] IDZoom80, int[] IDZoom90)
        {
        }

#pragma warning disable 612
        internal static void SetStrings()
        {
            if (strList is null)
            {
                if (ProcLanguageLoadStrings is not null)
                {
                    strList = ProcLanguageLoadStrings();
                }
                else
                {
                    strList = new string[18]
                    {
                        "Impossible to measure distance.",
                        "Inaccurate aiming or incorrect target.",
                        "Instrument out of level.",
                        "Missing answer from TPS.",
                        "Reflectorless",
                        "Tape",
                        "Custom",
                        "Mini",
                        "Circular",
                        "Auto target",
                        "Target locked",
                        "Manual aiming",
                        "Prism not found.",
                        "Close the side cover.",
                        "strList[14]",
                        "strList[15]",
                        "strList[16]",
                        "strList[17]"
                };
                }

            }
        }
#pragma warning restore 612

        /// <summary>
        /// Picks the port class from the profile's port type, opens it with the profile's COM
        /// settings and returns the open result. A port that is already open is closed first. Both
        /// USB types also need USBPort.AllowUSBConnection, otherwise the result is false.
        /// </summary>
        protected virtual bool OpenPort()
        {
            bool bOk = false;

            if (m_port != null && m_port.IsOpen)
            {
                m_port.Close();
            }

            // A port type not listed here leaves m_port as it was and returns false.
            switch (TPSProfile.ComSettings.PortType)
            {
                case PortType.PORT_TYPE_BLUETOOTH:
                    m_port = new Bluetooth(m_context);
                    bOk = m_port.Open(TPSProfile.ComSettings);
                    break;
                case PortType.PORT_TYPE_GPS:
                    m_port = new GPSPort(m_context, null!);
                    bOk = m_port.Open(TPSProfile.ComSettings);
                    break;
                case PortType.PORT_TYPE_COMPASS:
                    m_port = new CompassPort(m_context);
                    bOk = m_port.Open(TPSProfile.ComSettings);
                    break;
                case PortType.PORT_TYPE_FILE:
                    m_port = new FileSimulation(m_context);
                    bOk = m_port.Open(TPSProfile.ComSettings);
                    break;
                case PortType.PORT_TYPE_MIRITIA:
                    m_port = new SerialCOMPort(m_context);
                    bOk = m_port.Open(TPSProfile.ComSettings);
                    break;
                case PortType.PORT_TYPE_USB:
                case PortType.PORT_TYPE_USB_OTGTOPCONHIPER:
                    if (USBPort.AllowUSBConnection)
                    {
                        m_port = new USBPort(m_context);
                        bOk = m_port.Open(TPSProfile.ComSettings);
                    }
                    else
                    {
                        bOk = false;
                    }
                    break;
            }

            // Handlers are attached whenever a port object exists, even when Open failed, so
            // callers must act on the returned flag.
            if (m_port != null)
            {
                m_port.OnReceivedData += new Serial.EventHandler_OnReceivedData(m_port_OnReceivedData);
                m_port.OnCheckEndReceive += new Serial.EventHandler_OnCheckEndReceive(m_port_OnCheckEndReceive);
                m_port.OnTimeout += new Serial.EventHandler_OnTimeout(m_port_OnTimeout);
                m_port.OnSendOut += new Serial.EventHandler_OnSendOut(m_port_OnSendOut);
            }

            return bOk;
        }

        /// <summary>
        /// Only records whether configuration is wanted and hands off to the subclass.
        /// Configuration itself happens later, when DeviceConnectionCompleted reads the flag.
        /// </summary>
        public void ConnectDevice(bool bConfigure)
        {
            m_bConfigure = bConfigure;
            StartDeviceConnection();
        }

        /// <summary>
        /// Calls ConfigureTPS only if m_bConnected is already true and ConnectDevice asked for
        /// configuration. The request is cleared either way, so a second completion call does not
        /// configure again until ConnectDevice runs again.
        /// </summary>
        public void DeviceConnectionCompleted()
        {
            // Configure TPS if connection is successful
            if (m_bConnected && m_bConfigure)
            {
                ConfigureTPS();
            }

            m_bConfigure = false;
        }

        //***************************************************************************
        // Close device
        //***************************************************************************
        public virtual void DisconnectDevice()
        {
            m_bPollingActive = false;
            // While still connected, the laser pointer, navigation light and reticle are switched
            // off in the profile and through the virtual setters. This comes before Close so that
            // overrides sending device commands still have an open port.
            if (m_port != null && m_bConnected)
            {
                //todos los TPS
                m_tpsSettings.TPSSettings.LaserPointer = false;
                SetLaserPointer(false);
                m_tpsSettings.TPSSettings.NavLight = false;
                SetNavLight(false);
                m_tpsSettings.TPSSettings.Reticle = false;
                SetReticle(false);
            }
            if (m_port != null)
            {
                m_port.Close();

                // Removing with a newly created delegate works because delegates for the same
                // method and target compare equal.
                m_port.OnReceivedData -= new Serial.EventHandler_OnReceivedData(m_port_OnReceivedData);
                m_port.OnCheckEndReceive -= new Serial.EventHandler_OnCheckEndReceive(m_port_OnCheckEndReceive);
                m_port.OnTimeout -= new Serial.EventHandler_OnTimeout(m_port_OnTimeout);
            }
            m_bOpenPort = false;
        }

        /// <summary>
        /// Raises OnTPSConnected only when m_bConnected is already true. Calling it before the flag
        /// is set raises nothing.
        /// </summary>
        public void TPSConnected(string sReceiver)
        {
            if (m_bConnected && OnTPSConnected is not null)
            {
                OnTPSConnected(this, sReceiver);
            }
        }
        /// <summary>
        /// Requires m_bConnected to still be true, so it must be called before the flag is cleared
        /// or no event goes out.
        /// </summary>
        public void TPSDisconnected()
        {
            if (m_bConnected && OnTPSDisconnected is not null)
            {
                OnTPSDisconnected(this);
            }
        }
        internal void TPSNotFound()
        {
            if (OnTPSNotFound is not null)
            {
                OnTPSNotFound(this);
            }
        }
        internal void PrismNotFound()
        {
            if (OnPrismNotFound is not null)
            {
                OnPrismNotFound(this);
            }
        }
        /// <summary>
        /// The instance flag and the port's own state must both agree. m_port must be set whenever
        /// m_bConnected is true, because it is dereferenced without a check.
        /// </summary>
        public virtual bool IsConnected
        {
            get { return m_bConnected && m_port.Connected; }
        }
        public bool Connecting
        {
            get { return m_bConnecting; }
        }
        /// <summary>
        /// Reports PORT_TYPE_UNKNOWN before OpenPort and after DisposeDevice.
        /// </summary>
        public PortType PortType
        {
            get
            {
                if (m_port is not null)
                {
                    return m_port.Port;
                }
                return PortType.PORT_TYPE_UNKNOWN;
            }
        }

        //***************************************************************************
        // Port Events
        //***************************************************************************
        public virtual void m_port_OnSendOut()
        {
        }

        public virtual void m_port_OnTimeout()
        {
        }

        /// <summary>
        /// Delegates to the port, so it needs a port created by OpenPort.
        /// </summary>
        public virtual bool Reconnect()
        {
            return m_port.Reconnect();
        }

        public virtual void AbortReconnect()
        {
            m_port.AbortReconnect();
        }

        /// <summary>
        /// Routes each received chunk. During a measurement it goes to ReadContinuosMeasureData.
        /// Otherwise, in passive mode with a subscriber, it is parsed and forwarded only when the
        /// parser succeeds. With neither condition the data is dropped.
        /// </summary>
        public virtual void m_port_OnReceivedData(byte[] data, int iLength)
        {
            if (m_bIsMeasuring)
            {
                string sAnswer = StringConverter.ByteArrayToString(data, iLength);
                ReadContinuosMeasureData(sAnswer);
            }
            else if (m_tpsSettings.TPSSettings.PassiveMode && OnTPSPassiveMeasureData is not null)
            {
                string sAnswer = StringConverter.ByteArrayToString(data, iLength);
                if (ReadPassiveMeasureData(sAnswer, out double dHA,
                    out double dVA, out XDouble dSD))
                {
                    OnTPSPassiveMeasureData(dHA, dVA, dSD);
                }
            }
        }
        /// <summary>
        /// Runs the same passive parse as the port handler but also stores the angles and distance
        /// as current values before raising the event. It returns false and changes nothing when
        /// passive mode is off, nobody subscribes, or parsing fails.
        /// </summary>
        protected bool ReadMeasureData(string sAnswer)
        {
            double dHA, dVA;
            XDouble dSD;
            if (m_tpsSettings.TPSSettings.PassiveMode && OnTPSPassiveMeasureData is not null)
            {
                if(ReadPassiveMeasureData(sAnswer, out dHA, out dVA, out dSD))
                {
                    m_dCurrentHA.IsValue = true;
                    m_dCurrentHA.Value = dHA;
                    m_dCurrentVA.IsValue = true;
                    m_dCurrentVA.Value = dVA;
                    m_dLastSD = dSD;

                    OnTPSPassiveMeasureData(dHA, dVA, dSD);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The default parser accepts nothing, so passive data is ignored until a subclass
        /// overrides it.
        /// </summary>
        protected virtual bool ReadPassiveMeasureData(string sData,
            out double dHA, out double dVA, out XDouble dSD)
        {
            dHA = 0;
            dVA = 0;
            dSD.IsValue = false;
            dSD.Value = 0;
            return false;
        }
        protected virtual void ReadContinuosMeasureData(string sData)
        {
        }

        /// <summary>
        /// Decides whether the buffered bytes form a complete answer: true once the terminator
        /// appears anywhere in the converted text. With CR as terminator, a chunk without CR
        /// returns false and receiving continues.
        /// </summary>
        public virtual bool m_port_OnCheckEndReceive(byte[] data, int iLength)
        {
            if (m_sEndAnswer.Length > 0)
            {
                if (StringConverter.ByteArrayToString(data, iLength).IndexOf(m_sEndAnswer) >= 0)
                {
                    return true;
                }
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Needs a port in place; the note goes to the port's log file.
        /// </summary>
        public void WriteLog(string sNote)
        {
            m_port.WriteLogFile("-->" + sNote);
        }

        //***************************************************************************
        // Polling functions
        //***************************************************************************
        public virtual void StartPolling()
        {
        }
        public virtual void StopPolling()
        {
        }
        public virtual bool PollingActive()
        {
            return m_bPollingActive;
        }

        /// <summary>
        /// Takes iMeasures readings through Measure and averages the angles and, when asked, the
        /// corrected distance. For example, three readings of HA 1.0, 1.2 and 1.1 store 1.1 in
        /// m_dCurrentHA. The out values are those of the last single reading, not the averages; the
        /// averages go only to the current fields.
        /// </summary>
        public bool ReadTPSData(bool bMeasureDist, bool bShowMsg, int iMeasures,
            out double dHorizAngle, out double dVertAngle, out XDouble dSlopeDist)
        {
            bool bReturn = false;
            double dAuxHorizAngle = 0;
            double dAuxVertAngle = 0;
            double dAuxSlopeDist = 0;

            // Outputs and the last distance are reset first, so a failed measurement leaves no
            // earlier distance marked valid.
            dHorizAngle = 0;
            dVertAngle = 0;
            dSlopeDist.Value = 0;
            dSlopeDist.IsValue = false;
            m_dLastSD.IsValue = false;
            m_dLastSD.Value = 0;

            // Continuous EDM mode always uses exactly one reading, whatever the caller asked.
            if (m_tpsSettings.TPSSettings.EDMMode == TPSEDMMode.Continuous)
            {
                iMeasures = 1;
            }

            // While this flag is set, port data is routed to ReadContinuosMeasureData. The finally
            // block clears it only for Fast and Normal modes.
            m_bIsMeasuring = true;
            try
            {
                // If iMeasures is 0 or less, the loop never runs and the method returns false. A
                // failed reading before the last pass leaves the loop, so no average is stored and
                // the result stays false.
                for (int i = 0; i < iMeasures; i++)
                {
                    if (Measure(bMeasureDist, bShowMsg, out dHorizAngle, out dVertAngle, out dSlopeDist) == false)
                    {
                        break;
                    }
                    dAuxHorizAngle = dAuxHorizAngle + dHorizAngle;
                    dAuxVertAngle = dAuxVertAngle + dVertAngle;

                    if (bMeasureDist)
                    {
                        // The atmospheric factor scales the raw distance: with a correction of
                        // 0.00002, a distance of 100 becomes 100.002. The prism constant is added
                        // after that scaling.
                        if (m_tpsSettings.TPSSettings.AtmosphericCorrection)
                        {
                            dSlopeDist.Value = dSlopeDist.Value * (1 + Utils.CalcAtmosphereCorrection(m_tpsSettings.TPSSettings.Temperature, m_tpsSettings.TPSSettings.Pressure, 0));
                        }
                        if (!UseInternalPrismConstant())
                        {
                            dSlopeDist.Value = dSlopeDist.Value + dPrismConstant / 1000;
                        }
                        dAuxSlopeDist = dAuxSlopeDist + dSlopeDist.Value;
                    }

                    // Averages are stored only on the last pass. Dividing by iMeasures matches the
                    // number of summed readings, because any earlier failure has already left the
                    // loop.
                    if (i == (iMeasures - 1))
                    {
                        m_dCurrentHA.IsValue = true;
                        m_dCurrentHA.Value = dAuxHorizAngle / iMeasures;
                        m_dCurrentVA.IsValue = true;
                        m_dCurrentVA.Value = dAuxVertAngle / iMeasures;
                        m_currentAngleStatus = TPSMeasureResult.OK;

                        if (bMeasureDist)
                        {
                            m_dLastSD.IsValue = true;
                            m_dLastSD.Value = dAuxSlopeDist / iMeasures;
                            // An averaged distance of 0.01 or less counts as no distance. It is
                            // marked invalid and the method returns false, while the averaged
                            // angles stay stored.
                            if (m_dLastSD.Value <= 0.01)
                            {
                                m_dLastSD.IsValue = false;
                            }
                            else
                            {
                                bReturn = true;
                            }
                        }
                        else
                        {
                            bReturn = true;
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {

                // Any exception from Measure or the corrections ends the loop without being
                // rethrown, leaving the result as already set, and this block still runs. Fast and
                // Normal modes clear the measuring flag; other modes keep it set so continuous
                // data keeps flowing.
                if (m_tpsSettings.TPSSettings.EDMMode == TPSEDMMode.Fast || m_tpsSettings.TPSSettings.EDMMode == TPSEDMMode.Normal)
                {
                    m_bIsMeasuring = false;
                }

                //llamada a actualizar   
                bool bTarget = (m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.Prism ||
                                m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.ReflectorLongRange);
                // Smart localization is told only after a successful distance reading to a prism
                // or long-range reflector while remote control is on. It receives the last single
                // reading rather than the averages.
                if (bReturn && bMeasureDist && bTarget && OnSmartLocalization is not null)
                {
                    if (TPSProfile.TPSSettings.RemoteControl)
                    {
                        OnSmartLocalization(dHorizAngle, dVertAngle, dSlopeDist.Value);
                    }
                }
            }
            return bReturn;
        }

        public bool IsMeasuring
        {
            get { return m_bIsMeasuring; }
        }

        public bool ResetHorizontalAngle()
        {
            return SetHorizontalAngle(0);
        }
        /// <summary>
        /// The stored HA changes only when the device hook accepted the new value.
        /// </summary>
        public bool SetHorizontalAngle(double dHA)
        {
            if (SetHA(dHA) == false)
            {
                return false;
            }

            m_dCurrentHA.IsValue = true;
            m_dCurrentHA.Value = dHA;
            return true;
        }

        /// <summary>
        /// Mirrors the vertical angle when the profile marks it as inverted: 1.5 becomes 2π − 1.5,
        /// about 4.783. Calling it twice restores the original, so it must run only once per new
        /// reading.
        /// </summary>
        protected void CheckVA()
        {
            if (m_tpsSettings.TPSSettings.InvertVA == true)
            {
                m_dCurrentVA.Value = (Math.PI * 2) - m_dCurrentVA.Value;
            }
        }

        /// <summary>
        /// Returns a copy of the struct, so changing the returned value does not affect the stored
        /// angle.
        /// </summary>
        public XDouble CurrentHA
        {
            get
            {
                return m_dCurrentHA;
            }
        }

        public XDouble CurrentVA
        {
            get
            {
                return m_dCurrentVA;
            }
        }

        public XDouble CurrentBubbleX
        {
            get
            {
                return m_dCurrentBubbleX;
            }
        }

        public XDouble CurrentBubbleY
        {
            get
            {
                return m_dCurrentBubbleY;
            }
        }

        public XDouble LastSD
        {
            get
            {
                return m_dLastSD;
            }
        }

        public TPSMeasureResult CurrentStatus
        {
            get { return m_currentAngleStatus; }
        }

        /// <summary>
        /// The new value is stored only after the Lock or Unlock handler returns, so a handler that
        /// reads CurrentLockStatus still sees the previous state.
        /// </summary>
        public TPSLockStatus CurrentLockStatus
        {
            get
            {
                return m_currentLockStatus;
            }
            // Lock and unlock events fire only on a change into or out of LockedIn. Setting the
            // same value again raises nothing.
            set
            {
                if (m_currentLockStatus != value)
                {
                    if (m_currentLockStatus == TPSLockStatus.LockedIn)
                    {
                        OnUnlock?.Invoke(this);
                    }
                    else if (value == TPSLockStatus.LockedIn)
                    {
                        OnLock?.Invoke(this);
                    }
                    m_currentLockStatus = value;
                }
            }
        }

        /// <summary>
        /// A VA above pi means face 2: 3.5 gives 2, while exactly pi gives 1. It uses the stored
        /// value even when that value is not marked valid.
        /// </summary>
        public virtual int GetCurrentFace()
        {
            if (m_dCurrentVA.Value > Math.PI)
            {
                return 2;
            }
            return 1;
        }

        /// <summary>
        /// Turns a result code into a message built from strList and raises OnTPSError. Every
        /// message except the prism and cover ones starts with entry 0, and a reflectorless EDM
        /// error adds nothing more. Communication, prism and cover errors with return code 0, and
        /// any other result, raise nothing.
        /// </summary>
        protected void ShowMeasureError(TPSMeasureResult result, int iReturnCode)
        {
            if (OnTPSError is not null)
            {
                if (result == TPSMeasureResult.EDMError)
                {
                    if (m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.ReflectorLess)
                    {
#pragma warning disable 612
                        OnTPSError(strList[0]);
#pragma warning restore 612
                    }
                    else
                    {
#pragma warning disable 612
                        OnTPSError(strList[0] + Common.CRCR + strList[1]);
#pragma warning restore 612
                    }
                }
                else if (result == TPSMeasureResult.LevelError)
                {
#pragma warning disable 612
                    OnTPSError(strList[0] + Common.CRCR + strList[2]);
#pragma warning restore 612
                }
                else if (result == TPSMeasureResult.Timeout)
                {
#pragma warning disable 612
                    OnTPSError(strList[0] + Common.CRCR + strList[3]);
#pragma warning restore 612
                }
                else if (result == TPSMeasureResult.CommunicationError && iReturnCode != 0)
                {
                    // The numeric code is appended as text. Code 5 gives entry 0, then
                    // Common.CRCR, then "5".
                    OnTPSError(strList[0] + Common.CRCR + iReturnCode.ToString());
                }
                else if (result == TPSMeasureResult.PrismNotFound && iReturnCode != 0)
                {
#pragma warning disable 612
                    OnTPSError(strList[12] + Common.CRCR + iReturnCode.ToString());
#pragma warning restore 612
                }
                else if (result == TPSMeasureResult.SideCoverOpen && iReturnCode != 0)
                {
#pragma warning disable 612
                    OnTPSError(strList[13] + Common.CRCR + iReturnCode.ToString());
#pragma warning restore 612
                }
            }
        }

        public virtual TPSResult LastResult
        {
            get { return TPSResult.OK; }
        }

        internal void SetProgress(int iProgress)
        {
            if (OnTPSProgress is not null)
            {
                OnTPSProgress(this, iProgress);
            }
        }

        //***************************************************************************
        // Electronic level
        //***************************************************************************
        public virtual bool PollingEBubble
        {
            get { return m_bPollingEBubble; }
            set
            {
                m_bPollingEBubble = value;
            }
        }

        //***************************************************************************
        // Compensator
        //***************************************************************************
        public virtual void SetCompensator(short iCompensator)
        {
            // Base setters like this one only update the profile settings; nothing reaches the
            // device unless an override sends it.
            m_tpsSettings.TPSSettings.Compensator = iCompensator;
        }

        //***************************************************************************
        // Laser plummet
        //***************************************************************************
        public virtual void SetLaserPlummetIntensity(short iIntensity)
        {
            m_tpsSettings.TPSSettings.LaserPlummetIntensity = iIntensity;
        }

        public virtual bool SupportEBubble
        {
            get { return false; }
        }

        public virtual bool SupportSwitchOFF
        {
            get { return false; }
        }

        public virtual bool SupportNavLight
        {
            get { return false; }
        }

        public virtual void SwitchOFF()
        {
        }

        /// <summary>
        /// Default reports no battery data: the output is 0 and the result is false.
        /// </summary>
        public virtual bool GetBatteryLevels(out byte iPrevBatteryLifePercent)
        {
            iPrevBatteryLifePercent = 0;
            return false;
        }

        public InstrumentProfileTPS TPSProfile
        {
            get { return m_tpsSettings; }
        }
        public virtual TPSEDMMode GetEDMMode()
        {
            return m_tpsSettings.TPSSettings.EDMMode;
        }
        public virtual void SetEDMMode(TPSEDMMode mode)
        {
            m_tpsSettings.TPSSettings.EDMMode = mode;
        }

        public virtual void SetLaserPointer(bool bValue)
        {
            m_tpsSettings.TPSSettings.LaserPointer = bValue;
        }
        public virtual void SetNavLight(bool bValue)
        {
            m_tpsSettings.TPSSettings.NavLight = bValue;
        }

        public virtual void SetReticle(bool bValue)
        {
            m_tpsSettings.TPSSettings.Reticle = bValue;
        }

        public virtual TPSReflectorType GetReflectorType()
        {
            return m_tpsSettings.TPSSettings.ReflectorType;
        }
        public virtual void SetReflectorType(TPSReflectorType mode)
        {
            m_tpsSettings.TPSSettings.ReflectorType = mode;
        }

        public virtual void SetLaserPlummet(bool bValue)
        {
        }

        /// <summary>
        /// Empties the caller's list even though nothing is added; false means no information is
        /// available.
        /// </summary>
        public virtual bool GetReceiverInfo(List<string> lstInfo)
        {
            lstInfo.Clear();
            return false;
        }
        public bool IsMotorized
        {
            get
            {
                return m_bMotorized;
            }
        }
        public bool IsRobotic
        {
            get
            {
                return m_bRobotic;
            }
        }
        public bool IsPowerSearch
        {
            get
            {
                return m_bPowerSearch;
            }
        }
        public bool IsATR
        {
            get
            {
                return m_bATR;
            }
        }
        public bool IsJoystick
        {
            get
            {
                return m_bJoystick;
            }
        }

        public virtual bool SupportReadWriteStationSetup()
        {
            return false;
        }
        /// <summary>
        /// Default for instruments without stored station data: all outputs are zero and the result
        /// is false. Check SupportReadWriteStationSetup before relying on it.
        /// </summary>
        public virtual bool ReadStationSetup(out double dX, out double dY,
            out double dZ, out double dIH)
        {
            dX = 0;
            dY = 0;
            dZ = 0;
            dIH = 0;
            return false;
        }
        public virtual bool WriteStationSetup(double dX, double dY, double dZ, double dIH)
        {
            return false;
        }

        public virtual bool GetATRState()
        {
            return m_tpsSettings.TPSSettings.ATRState;
        }

        public virtual void SetATRState(bool bOn)
        {
            m_tpsSettings.TPSSettings.ATRState = bOn;
        }

        public virtual void SetATRVisibility(TPSATRVisibility visibility)
        {
            m_tpsSettings.TPSSettings.ATRVisibility = visibility;
        }

        public virtual bool UnlockTarget()
        {
            return false;
        }

        /// <summary>
        /// Stores the activity for GPS toasts, then on the UI thread opens a waiting dialog whose
        /// work runs DoSearchPrism. Completion clears the activity, and cancelling calls
        /// StopOperation. The caption is entry 15 with GPS search and entry 14 otherwise.
        /// </summary>
        public void ShowFinTargetDialog(Activity activity, string sTitle)
        {
            m_ActivityLockPrismByGPS = activity;
            activity.RunOnUiThread(
                () =>
                {
                    string sCaption;
                    if (UseGPSforFindPrism)
                    {
#pragma warning disable 612
                        sCaption = strList[15];
#pragma warning restore 612
                    }
                    else
                    {
#pragma warning disable 612
                        sCaption = strList[14];
#pragma warning restore 612
                    }
#pragma warning disable 612
                    new WaitingDialogTask(activity, sTitle, sCaption, true,
                        DoSearchPrism, DoSearchPrismComplete, DoSearchPrismCanceled).Execute("");
#pragma warning restore 612
                }
            );
        }

        /// <summary>
        /// Passes false so the search runs here instead of raising OnTPSSearchingPrism again. It
        /// always reports success to the dialog.
        /// </summary>
        bool DoSearchPrism(WaitingDialogTaskUpdateMessage UpdateMessageProc,
            object extendedParam, params Jav.String[] @params)
        {
            FindTarget(false, m_ActivityLockPrismByGPS);
            return true;
        }
        void DoSearchPrismComplete(Context context, bool bResult,
            object? extendedParam = null)
        {
            m_ActivityLockPrismByGPS = null!;
        }
        void DoSearchPrismCanceled()
        {
            StopOperation();
        }

        /// <summary>
        /// With bWaitingDialog and a subscriber, it only raises OnTPSSearchingPrism and returns the
        /// current lock state without searching. Otherwise it searches by GPS or through the
        /// subclass hook, then runs the completion hook, restarts measuring and restarts polling,
        /// in that order.
        /// </summary>
        public bool FindTarget(bool bWaitingDialog, Activity activity = null!)
        {
            if (bWaitingDialog && OnTPSSearchingPrism is not null)
            {
                OnTPSSearchingPrism();
            }
            else
            {
                m_ActivityLockPrismByGPS = activity;
                if (UseGPSforFindPrism)
                {
                    // LockPrismByGPS clears m_ActivityLockPrismByGPS again before it returns.
                    LockPrismByGPS(true, m_ActivityLockPrismByGPS);
                }
                else
                {
                    DoFindTarget();
                }
                DoFindTargetCompleted();
                DoRestartMeasure();
                StartPolling();
            }
            return (CurrentLockStatus == TPSLockStatus.LockedIn);
        }

        internal virtual void DoFindTarget()
        {
        }

        internal virtual void DoFindTargetCompleted()
        {
        }

        /// <summary>
        /// The base TryToLock does nothing, so the result reflects whatever lock state has been set
        /// through CurrentLockStatus.
        /// </summary>
        public bool LockPrism()
        {
            TryToLock();
            return (CurrentLockStatus == TPSLockStatus.LockedIn);
        }

        internal virtual void TryToLock()
        {
        }

        /// <summary>
        /// Same pattern as LockPrism: run the hook, then read the lock state.
        /// </summary>
        public bool PowerSearchLeft()
        {
            DoPowerSearchLeft();
            return (CurrentLockStatus == TPSLockStatus.LockedIn);
        }

        internal virtual void DoPowerSearchLeft()
        {
        }

        public bool PowerSearchRight()
        {
            DoPowerSearchRight();
            return (CurrentLockStatus == TPSLockStatus.LockedIn);
        }

        internal virtual void DoPowerSearchRight()
        {
        }

        public bool PowerSearchArea()
        {
            DoPowerSearchArea();
            return (CurrentLockStatus == TPSLockStatus.LockedIn);
        }

        internal virtual void DoPowerSearchArea()
        {
        }

        public virtual void SetSearchDistanceRange(bool bEnabled, float dDistMin, float dDistMax)
        {
            m_tpsSettings.TPSSettings.SearchDistanceRange = bEnabled;
            m_tpsSettings.TPSSettings.SearchAreaDistMin = dDistMin;
            m_tpsSettings.TPSSettings.SearchAreaDistMax = dDistMax;
        }

        /// <summary>
        /// An enabled request with all four bounds at zero is stored as disabled. The bounds are
        /// stored as given either way, so (true, 0, 0, 0, 0) leaves SearchArea false.
        /// </summary>
        public virtual void SetSearchArea(bool bEnabled, float dXMin, float dYMin, float dXMax, float dYMax)
        {
            if (bEnabled && dXMin == 0 && dYMin == 0 && dXMax == 0 && dYMax == 0)
            {
                bEnabled = false;
            }
            m_tpsSettings.TPSSettings.SearchArea = bEnabled;
            m_tpsSettings.TPSSettings.SearchAreaXMin = dXMin;
            m_tpsSettings.TPSSettings.SearchAreaYMin = dYMin;
            m_tpsSettings.TPSSettings.SearchAreaXMax = dXMax;
            m_tpsSettings.TPSSettings.SearchAreaYMax = dYMax;
        }

        /// <summary>
        /// The base positioning methods return false and move nothing. DoSearchByGPS calls them, so
        /// GPS search needs overrides to turn the instrument.
        /// </summary>
        public virtual bool PositioningRelative(double dDeltaHA, double dDeltaVA)
        {
            return false;
        }

        public virtual bool PositioningAbsolute(double dHA, double dVA)
        {
            return false;
        }
        public virtual bool PositioningAbsolute(double dHA)
        {
            return false;
        }

        public virtual bool ChangeFace()
        {
            return false;
        }

        public virtual void StartRotation()
        {
        }

        /// <summary>
        /// Default reports the rotation as stopped.
        /// </summary>
        public virtual bool StopRotation()
        {
            return true;
        }

        public virtual void SetSpeed(TPSRotationSpeed speed, int iDirH, int iDirV)
        {
        }

        public virtual void SetSpeed(double dSpeed, int iDirH, int iDirV)
        {
        }

        public virtual void StopOperation()
        {
        }

        internal virtual void DoFindTargetProc()
        {
        }

        internal virtual void DoRestartMeasure()
        {
        }

        /// <summary>
        /// Returns false when nobody subscribes.
        /// </summary>
        internal bool DoIsCheckFixedTarget()
        {
            if (OnIsCheckFixedTarget is not null)
            {
                return OnIsCheckFixedTarget();
            }
            return false;
        }

        /// <summary>
        /// Returns false when no handler is attached or the angle is not marked valid; otherwise
        /// the handler decides.
        /// </summary>
        internal bool DoCheckFixedTarget(XDouble dHA)
        {
            if (OnCheckFixedTarget is not null)
            {
                if (dHA.IsValue)
                {
                    return OnCheckFixedTarget(dHA.Value);
                }
            }
            return false;
        }

        /// <summary>
        /// Clears the stop flag, runs the smart-pole search if a pole provider is subscribed, then
        /// drops the activity. Returns true when locked or when the search was stopped, so a
        /// cancelled search also reads as finished.
        /// </summary>
        public bool LockPrismByGPS(bool bWaitingDialog, Activity activity = null!)
        {
            m_ActivityLockPrismByGPS = activity;
            m_bStopOperation = false;

            //get Smartpole value
            if (OnSmartPole is not null)
            {
                DoGetSmartPoleGPSPosition(bWaitingDialog);
            }

            m_ActivityLockPrismByGPS = null!;
            return (CurrentLockStatus == TPSLockStatus.LockedIn) || m_bStopOperation;
        }

        /// <summary>
        /// Asks the pole once for its position, fix quality and search window; a false answer from
        /// the provider ends here. bUseExternalGPS selects the walk-and-stop loop. Otherwise the
        /// waiting dialog selects the XPole loop, and without a dialog a single direct search runs.
        /// </summary>
        private void DoGetSmartPoleGPSPosition(bool bWaitingDialog)
        {
            double dHAgps;
            double dVAgps;
            XYZPoint posGPS;
            GPSFixQuality quality;
            bool bGoodAccuracy;
            bool bUseExternalGPS;
            bool bGoodDistance;
            double dSearchWinAngleHA;
            double dSearchWinAngleVA;

            if (OnSmartPole is not null)
            {
                if (OnSmartPole(out dHAgps, out dVAgps, out posGPS, out quality, out bGoodAccuracy,
                    out bUseExternalGPS, out bGoodDistance, out dSearchWinAngleHA, out dSearchWinAngleVA))
                {
                    if (bUseExternalGPS)
                    {
                        DoSearchPrismWith_InternalGPS(bWaitingDialog, posGPS);
                    }
                    else
                    {
                        if (bWaitingDialog)
                        {
                            DoSearchPrismWith_XPole(posGPS);
                        }
                        else
                        {
                            DoSearchByGPS(quality, bGoodAccuracy, bGoodDistance,
                                            dHAgps, dVAgps,
                                            dSearchWinAngleHA, dSearchWinAngleVA);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Polls the pole once per second and searches only while it stays put. With an RTK fixed
        /// fix, the 3D move since the last sample must be at most 0.2; with good accuracy, the 2D
        /// move; with neither, it searches anyway. For example, (10, 5) then (10.1, 5.1) is a move
        /// of about 0.141, so a search runs.
        /// </summary>
        private void DoSearchPrismWith_XPole(XYZPoint pos1)
        {
            double dHAgps;
            double dVAgps;
            XYZPoint posGPS;
            GPSFixQuality quality;
            bool bGoodAccuracy;
            bool bUseExternalGPS;
            bool bGoodDistance;
            double dSearchWinAngleHA;
            double dSearchWinAngleVA;
            bool bBreak;

            do
            {
                Thread.Sleep(1000);
                if (OnSmartPole is not null)
                {
                    if (OnSmartPole(out dHAgps, out dVAgps, out posGPS, out quality, out bGoodAccuracy,
                        out bUseExternalGPS, out bGoodDistance, out dSearchWinAngleHA, out dSearchWinAngleVA))
                    {
                        if (quality == GPSFixQuality.fqRTKFixed)
                        {
                            bUseExternalGPS = Maths.Distance3D(pos1, posGPS) <= 0.2f;
                        }
                        else if (bGoodAccuracy)
                        {
                            bUseExternalGPS = Maths.Distance2D(pos1, posGPS) <= 0.2f;
                        }
                        else
                        {
                            bUseExternalGPS = true;
                        }
                        if (bUseExternalGPS)
                        {
                            DoSearchByGPS(quality, bGoodAccuracy, bGoodDistance,
                                            dHAgps, dVAgps,
                                            dSearchWinAngleHA, dSearchWinAngleVA);
                        }
                        // With good accuracy the loop repeats until locked; without it, one pass
                        // ends the loop. A stop request, a failed query or a removed provider also
                        // end it.
                        if (bGoodAccuracy)
                        {
                            bBreak = CurrentLockStatus == TPSLockStatus.LockedIn;
                        }
                        else
                        {
                            bBreak = true;
                        }
                        // The reference moves to each new sample, so stillness is judged between
                        // consecutive samples one second apart.
                        pos1 = posGPS;
                    }
                    else
                    {
                        bBreak = true;
                    }
                }
                else
                {
                    bBreak = true;
                }
            }
            while (!m_bStopOperation && !bBreak);
        }
        /// <summary>
        /// Shows toast entry 16. With a waiting dialog, it then waits until the pole stays within
        /// SearchPrismGPSHardwareWalkStop of its reference for three readings in a row, and
        /// searches once. Without a dialog it searches on the first reading.
        /// </summary>
        private void DoSearchPrismWith_InternalGPS(bool bWaitingDialog, XYZPoint pos1)
        {
            if (m_ActivityLockPrismByGPS is not null)
            {
                m_ActivityLockPrismByGPS.RunOnUiThread(() =>
                    {
#pragma warning disable 612
                        Toast.MakeText(m_ActivityLockPrismByGPS, strList[16], Android.Widget.ToastLength.Long).Show();
#pragma warning restore 612
                    }
                );
            }

            double dHAgps;
            double dVAgps;
            XYZPoint posGPS;
            GPSFixQuality quality;
            bool bGoodAccuracy;
            bool bUseExternalGPS;
            bool bGoodDistance;
            double dSearchWinAngleHA;
            double dSearchWinAngleVA;
            bool bBreak = false;
            int iGoodCount = 0;

            do
            {
                if (OnSmartPole is not null)
                {
                    if (OnSmartPole(out dHAgps, out dVAgps, out posGPS, out quality, out bGoodAccuracy,
                        out bUseExternalGPS, out bGoodDistance, out dSearchWinAngleHA, out dSearchWinAngleVA))
                    {
                        if (bWaitingDialog)
                        {
                            bBreak = Maths.Distance2D(pos1, posGPS) <=
#pragma warning disable 612
                                TPSProfile.TPSSettings.SearchPrismGPSHardwareWalkStop;
#pragma warning restore 612
                            if (bBreak)
                            {
                                // Two close readings are not enough: counts 1 and 2 reset bBreak,
                                // and count 3 lets the search run. A move beyond the limit
                                // restarts the count from the new position.
                                iGoodCount++;
                                if (iGoodCount <= 2)
                                {
                                    bBreak = false;
                                }
                            }
                            else
                            {
                                iGoodCount = 0;
                                pos1 = posGPS;
                            }
                        }
                        else
                        {
                            bBreak = true;
                        }
                        if (bBreak)
                        {
                            DoSearchByGPS(quality, bGoodAccuracy, bGoodDistance,
                                            dHAgps, dVAgps,
                                            dSearchWinAngleHA, dSearchWinAngleVA);
                        }
                        else
                        {
                            // Sleeps only while still waiting; once a search runs, the loop ends.
                            Thread.Sleep(1000);
                        }
                    }
                    else
                    {
                        bBreak = true;
                    }
                }
                else
                {
                    bBreak = true;
                }
            }
            while (!m_bStopOperation && !bBreak);
        }

        /// <summary>
        /// With an RTK fixed fix and no stop request, it turns to both GPS angles and tries to
        /// lock. Otherwise it shows toast entry 17 and, unless stopped, sets the HA direction. It
        /// turns horizontally when there is no power search, or when accuracy and distance are both
        /// good, then hands over to the subclass window search.
        /// </summary>
        private void DoSearchByGPS(GPSFixQuality quality,
                                    bool bGoodAccuracy,
                                    bool bGoodDistance,
                                    double dHAgps,
                                    double dVAgps,
                                    double dSearchWinAngleHA,
                                    double dSearchWinAngleVA)
        {
            // A stop request combined with a fixed fix also lands in the other branch, which then
            // only shows the toast.
            if (!m_bStopOperation && quality == GPSFixQuality.fqRTKFixed)
            {
                PositioningAbsolute(dHAgps, dVAgps);
                TryToLock();
            }
            else
            {
                if (m_ActivityLockPrismByGPS is not null)
                {
                    m_ActivityLockPrismByGPS.RunOnUiThread(() =>
                    {
#pragma warning disable 612
                        Toast.MakeText(m_ActivityLockPrismByGPS, strList[17], Android.Widget.ToastLength.Long).Show();
#pragma warning restore 612
                    }
                    );
                }
                if (!m_bStopOperation)
                {
                    SetHADirection(dHAgps);
                    if ((IsPowerSearch && bGoodAccuracy && bGoodDistance) || !IsPowerSearch)
                    {
                        PositioningAbsolute(dHAgps);
                    }
                    SearchPrism_GPSQualityNotFixed(bGoodAccuracy, bGoodDistance, dSearchWinAngleHA, dSearchWinAngleVA);
                }
            }
        }

        /// <summary>
        /// Base returns 0, and DoSearchByGPS ignores the returned value.
        /// </summary>
        protected virtual double SetHADirection(double dHA)
        {
            return 0;
        }

        protected virtual void SearchPrism_GPSQualityNotFixed(bool bGoodAccuracy, bool bGoodDistance, double dSearchWinAngleHA, double dSearchWinAngleVA)
        {
        }
    }
}
