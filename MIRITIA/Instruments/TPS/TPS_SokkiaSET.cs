/*
 * Drives a total station with a richer command set. Connecting requires a reply to "A" and then
 * sends "%". Reflector type is sent as a "/C" code, and SetHA writes a horizontal angle. For
 * distance, continuous EDM mode starts a stream with "Xb" and DC1, and the records are later
 * parsed by ReadContinuosMeasureData into the shared current-angle and last-distance fields. Other
 * modes send "Xa" and read one DC1 reply. All replies share one format of three space-separated
 * tokens (distance, vertical angle, horizontal angle), with E-codes classed as level or EDM
 * errors.
 */
using System;
using Android.Content;
using MIRITIA.Core;

namespace MIRITIA.Instruments.TPS
{
  public class TPS_SokkiaSET : TPSInstrument
  {
    /// <summary>
    /// Holds stream text received after the last CR, carried to the next ReadContinuosMeasureData
    /// call. Each Measure call clears it.
    /// </summary>
    private string m_sPrevMeasureData;

    public TPS_SokkiaSET(Context context, InstrumentProfileTPS profile) : base(context, profile)
    {
      m_sPrevMeasureData = "";
    }

    protected override void StartDeviceConnection()
    {
      m_bConnecting = true;
      m_bOpenPort = OpenPort();
      if (m_bOpenPort)
      {
        string sAnswer;
        // Only a reply to "A" counts as finding the instrument; the reply to "%" is not read.
        if (m_port.SendCommand("A" + Common.CR, out sAnswer))
        {
          m_port.SendCommand("%" + Common.CR);
          m_bConnected = true;
          TPSConnected("TPS Sokkia SET");

          m_port.TimeoutLength = 2;

          DeviceConnectionCompleted();
        }
      }
      if (!m_bConnected)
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

    protected override void ConfigureTPS()
    {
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
      base.SetEDMMode(mode);
    }

    /// <summary>
    /// The base call records the mode before the code is sent: Prism 0, Tape 1, ReflectorLess 2.
    /// Any other type sends nothing.
    /// </summary>
    public override void SetReflectorType(TPSReflectorType mode)
    {
      base.SetReflectorType(mode);

      if (mode == TPSReflectorType.Prism)
        m_port.SendCommand("/C 0" + Common.CR);
      else if (mode == TPSReflectorType.ReflectorLess)
        m_port.SendCommand("/C 2" + Common.CR);
      else if (mode == TPSReflectorType.Tape)
        m_port.SendCommand("/C 1" + Common.CR);
    }

    public override void SetLaserPointer(bool bValue)
    {
      base.SetLaserPointer(bValue);
    }

    public override void SetLaserPlummet(bool bValue)
    {
    }

    protected override bool SetHA(double dHorizAngle)
    {
      // The angle is sent in degrees, the unit its replies are read in. No reply is read, and the
      // fixed 500 ms pause gives the instrument time to apply it; the method always reports success.
      m_port.SendCommand("/Dc " + Utility.RadiansToAngleType(dHorizAngle, AngleType.Dd).ToString("F4", StringConverter.nfs.nfi) + Common.CR);
      System.Threading.Thread.Sleep(500);
      return true;
    }

    protected override bool Measure(bool bMeasureDist, bool bShowMsg, out double dHorizAngle, out double dVertAngle, out XDouble dSlopeDist)
    {
      int nErr = 0;
      string sAnswer;
      TPSMeasureResult result = TPSMeasureResult.CommunicationError;
      dHorizAngle = 0.0;
      dVertAngle = 0.0;
      dSlopeDist.IsValue = false;
      dSlopeDist.Value = 0.0;
      // Clearing the buffer stops leftover partial stream text from an earlier run joining the
      // first record of this one.
      m_sPrevMeasureData = "";
      try
      {
        if (bMeasureDist)
        {
          // This branch only starts the stream and leaves result at CommunicationError, so Measure
          // returns false here (and shows that error if bShowMsg). The data arrives through
          // ReadContinuosMeasureData.
          if (m_tpsSettings.TPSSettings.EDMMode == TPSEDMMode.Continuous)
          {
            m_port.SendCommand("Xb" + Common.CR);
            System.Threading.Thread.Sleep(200);
            m_port.SendCommand(Common.DC1);
          }
          else
          // Send command to start EDM mode measurement
          {
            // m_sEndAnswer is set to the ASCII ACK character for the Xa exchange only and restored
            // before DC1, so the DC1 reply is read with the usual value.
            string s = m_sEndAnswer;
            m_sEndAnswer = ((char)6).ToString();
            m_port.SendCommand("Xa" + Common.CR, out sAnswer);
            m_sEndAnswer = s;
            m_port.SetTimeoutTemporary(30);
            if (m_port.SendCommand(Common.DC1, out sAnswer))
            {
              sAnswer = sAnswer.Trim();
              bool bValue;
              string[] tokens = sAnswer.Split(' ');
              // Exactly three tokens are required; any other count is a communication error.
              if (tokens.Length == 3)
              {
                // Any "E" in the whole reply triggers classification. E114 to E117 are level
                // errors and are checked first. E200, E092 and E096 are EDM errors, and any other
                // code is a communication error.
                if (sAnswer.IndexOf("E") >= 0)
                {
                  if (sAnswer.IndexOf("E114") >= 0 || sAnswer.IndexOf("E115") >= 0 || sAnswer.IndexOf("E116") >= 0 || sAnswer.IndexOf("E117") >= 0)
                    result = TPSMeasureResult.LevelError;
                  else
                    if (sAnswer.IndexOf("E200") >= 0 || sAnswer.IndexOf("E092") >= 0 || sAnswer.IndexOf("E096") >= 0)
                    result = TPSMeasureResult.EDMError;
                  else
                    result = TPSMeasureResult.CommunicationError;
                }
                else
                {
                  // Example: "12345 900000 1800000" gives slope distance 12.345 and, as
                  // AngleType.Dd, vertical 90.0 and horizontal 180.0, returned in radians.
                  m_dCurrentHA.Value = Utility.AngleTypeToRadians(StringConverter.StringToDouble(tokens[2], out bValue) / 10000.0d, AngleType.Dd);
                  m_dCurrentHA.IsValue = !bValue;
                  m_dCurrentVA.Value = Utility.AngleTypeToRadians(StringConverter.StringToDouble(tokens[1], out bValue) / 10000.0d, AngleType.Dd);
                  m_dCurrentVA.IsValue = !bValue;
                  dSlopeDist.Value = StringConverter.StringToDouble(tokens[0], out bValue) / 1000.0d;
                  dSlopeDist.IsValue = !bValue;
                  dHorizAngle = m_dCurrentHA.Value;
                  dVertAngle = m_dCurrentVA.Value;
                  result = TPSMeasureResult.OK;
                }
              }
              else
                result = TPSMeasureResult.CommunicationError;
            }
            else
              result = TPSMeasureResult.Timeout;
            m_port.ResetTimeout();
          }
        }
        else
        { // Just grab Horiz Angle and Vert Angle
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
        result = TPSMeasureResult.CommunicationError;
      }
      if (bShowMsg && result != TPSMeasureResult.OK)
        ShowMeasureError(result, nErr);
      return result == TPSMeasureResult.OK;
    }

    public override void StopMeasure()
    {
      m_port.Abort2(); // Important so that the waiting thread is unlocked

      // Send command to stop EDM mode measurement
      m_port.SendCommand(Common.DC2);
      m_bIsMeasuring = false;
    }

    /// <summary>
    /// Parses the reply to a NUL command like Measure does, but only level codes are recognised.
    /// EDM codes fall through to communication error, and the current angles are not cleared on
    /// failure.
    /// </summary>
    private TPSMeasureResult GetHAVA(bool bAccurate)
    {
      string sAnswer;
      if (m_port.SendCommand("\0", out sAnswer))
      {
        sAnswer = sAnswer.Trim();
        bool bValue;
        string[] tokens = sAnswer.Split(' ');
        if (tokens.Length == 3)
        {
          if (sAnswer.IndexOf("E") >= 0)
          {
            if (sAnswer.IndexOf("E114") >= 0 || sAnswer.IndexOf("E115") >= 0 || sAnswer.IndexOf("E116") >= 0 || sAnswer.IndexOf("E117") >= 0)
              m_currentAngleStatus = TPSMeasureResult.LevelError;
            else
              m_currentAngleStatus = TPSMeasureResult.CommunicationError;
          }
          else
          {
            m_dCurrentHA.Value = Utility.AngleTypeToRadians(StringConverter.StringToDouble(tokens[2], out bValue) / 10000.0d, AngleType.Dd);
            m_dCurrentHA.IsValue = !bValue;
            m_dCurrentVA.Value = Utility.AngleTypeToRadians(StringConverter.StringToDouble(tokens[1], out bValue) / 10000.0d, AngleType.Dd);
            m_dCurrentVA.IsValue = !bValue;
            m_currentAngleStatus = TPSMeasureResult.OK;
          }
        }
        else
          m_currentAngleStatus = TPSMeasureResult.CommunicationError;
      }
      else
        m_currentAngleStatus = TPSMeasureResult.Timeout;

      return m_currentAngleStatus;
    }

    /// <summary>
    /// Gathers stream fragments until a CR arrives, then parses one record. Text after the first CR
    /// in the buffer is kept for the next record.
    /// </summary>
    protected override void ReadContinuosMeasureData(string sData)
    {
      // Example: "123" then "45 900000 1800000\r1" parses the record "12345 900000 1800000" and
      // keeps "1" buffered. Only one record is parsed per call, even if the buffer holds several
      // CRs.
      m_sPrevMeasureData += sData;
      int nInd = m_sPrevMeasureData.IndexOf(Common.CR);
      if (nInd >= 0)
      {
        sData = m_sPrevMeasureData.Substring(0, nInd).Trim();
        m_sPrevMeasureData = m_sPrevMeasureData.Substring(nInd + Common.CR.Length);
        bool bValue;
        string[] tokens = sData.Split(' ');
        if (tokens.Length == 3)
        {
          if (sData.IndexOf("E") >= 0)
          {
            if (sData.IndexOf("E114") >= 0 || sData.IndexOf("E115") >= 0 || sData.IndexOf("E116") >= 0 || sData.IndexOf("E117") >= 0)
              m_currentAngleStatus = TPSMeasureResult.LevelError;
            else
              if (sData.IndexOf("E200") >= 0 || sData.IndexOf("E092") >= 0 || sData.IndexOf("E096") >= 0)
              m_currentAngleStatus = TPSMeasureResult.EDMError;
            else
              m_currentAngleStatus = TPSMeasureResult.CommunicationError;
          }
          else
          {
            m_dCurrentHA.Value = Utility.AngleTypeToRadians(StringConverter.StringToDouble(tokens[2], out bValue) / 10000.0d, AngleType.Dd);
            m_dCurrentHA.IsValue = !bValue;
            m_dCurrentVA.Value = Utility.AngleTypeToRadians(StringConverter.StringToDouble(tokens[1], out bValue) / 10000.0d, AngleType.Dd);
            m_dCurrentVA.IsValue = !bValue;
            // The stream distance goes to m_dLastSD, not to an out parameter.
            m_dLastSD.Value = StringConverter.StringToDouble(tokens[0], out bValue) / 1000.0d;
            m_dLastSD.IsValue = !bValue;
            m_currentAngleStatus = TPSMeasureResult.OK;
          }
        }
        else
          m_currentAngleStatus = TPSMeasureResult.CommunicationError;
        // On any failure both angles are invalidated. The last distance is cleared only in
        // continuous EDM mode.
        if (m_currentAngleStatus != TPSMeasureResult.OK)
        {
          m_dCurrentHA.Value = 0.0;
          m_dCurrentHA.IsValue = false;
          m_dCurrentVA.Value = 0.0;
          m_dCurrentVA.IsValue = false;
          if (m_tpsSettings.TPSSettings.EDMMode == TPSEDMMode.Continuous)
          {
            m_dLastSD.Value = 0.0;
            m_dLastSD.IsValue = false;
          }
        }
      }
    }

    /// <summary>
    /// Reflectorless is the only optional feature reported as supported here.
    /// </summary>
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
  }
}
