/*
 * Drives a total station over a serial port with a minimal protocol. Connecting only opens the
 * port; no command is sent to confirm that an instrument answers. With distance, Measure sends a
 * NUL and then DC1, and parses a space-separated reply holding slope distance, vertical angle and
 * horizontal angle. Without distance, angles come from GetHAVA, which parses the reply to the NUL
 * command alone. Both paths store the angles in the shared m_dCurrentHA and m_dCurrentVA fields
 * before copying them to the out parameters.
 */
using System;
using Android.Content;
using MIRITIA.Core;

namespace MIRITIA.Instruments.TPS
{
  public class TPS_SokkiaBasic : TPSInstrument
  {
    public TPS_SokkiaBasic(Context context, InstrumentProfileTPS profile) : base(context, profile)
    {
    }

    /// <summary>
    /// Success depends only on OpenPort, so any port that opens counts as connected. The shorter
    /// timeout is set before DeviceConnectionCompleted runs.
    /// </summary>
    protected override void StartDeviceConnection()
    {
      m_bConnecting = true;
      m_bOpenPort = OpenPort();
      if (m_bOpenPort)
      {
        m_bConnected = true;
        TPSConnected("TPS Sokkia Basic");

        m_port.TimeoutLength = 2;

        DeviceConnectionCompleted();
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
      // The stored flags are cleared first so the profile matches the off state that the three
      // setters below push. Reflector type and EDM mode are reapplied from the stored settings.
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

    public override void SetReflectorType(TPSReflectorType mode)
    {
      base.SetReflectorType(mode);
    }

    public override void SetLaserPointer(bool bValue)
    {
      base.SetLaserPointer(bValue);
    }

    /// <summary>
    /// Laser plummet requests are ignored.
    /// </summary>
    public override void SetLaserPlummet(bool bValue)
    {
    }

    /// <summary>
    /// Setting the horizontal angle is not supported, so this always reports failure.
    /// </summary>
    protected override bool SetHA(double dHorizAngle)
    {
      return false;
    }

    /// <summary>
    /// Outputs are zeroed first, so any failure returns zero angles and an invalid distance. nErr
    /// is never changed and stays 0.
    /// </summary>
    protected override bool Measure(bool bMeasureDist, bool bShowMsg, out double dHorizAngle, out double dVertAngle, out XDouble dSlopeDist)
    {
      int nErr = 0;
      string sAnswer;
      TPSMeasureResult result = TPSMeasureResult.CommunicationError;
      dHorizAngle = 0.0;
      dVertAngle = 0.0;
      dSlopeDist.IsValue = false;
      dSlopeDist.Value = 0.0;
      try
      {
        if (bMeasureDist)
        {
          // Send command to start EDM mode measurement
          {
            // The reply to the NUL command is read and discarded before the timeout is raised for
            // DC1.
            m_port.SendCommand("\0", out sAnswer);
            // The raised timeout covers only the DC1 exchange; ResetTimeout restores it
            // afterwards.
            m_port.SetTimeoutTemporary(30);

            if (m_port.SendCommand(Common.DC1, out sAnswer))
            {
              sAnswer = sAnswer.Trim();
              bool bValue;
              // Token 0 is slope distance, token 1 the vertical angle and token 2 the horizontal
              // angle. Example: "12345 900000 1800000" gives 12.345 and, as AngleType.Dd, 90.0 and
              // 180.0, which become pi/2 and pi radians.
              string[] tokens = sAnswer.Split(' ');
              // More than three tokens is accepted, but fewer is a communication error. Splitting
              // on single spaces means doubled spaces yield empty tokens that count.
              if (tokens.Length >= 3)
              {
                // An "E" in the distance token is an EDM error and one in the vertical token a
                // level error. The distance check runs first.
                if (tokens[0].IndexOf("E") >= 0)
                  result = TPSMeasureResult.EDMError;
                else if (tokens[1].IndexOf("E") >= 0)
                  result = TPSMeasureResult.LevelError;
                else
                {
                  // No warning or error detected
                  m_dCurrentHA.Value = Utility.AngleTypeToRadians(StringConverter.StringToDouble(tokens[2], out bValue) / 10000.0d, AngleType.Dd);
                  // IsValue takes the negation of StringToDouble's out flag, so an unparsable
                  // token still gives an OK result but marks that value invalid.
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
          // Only angles are read here, so dSlopeDist stays invalid.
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
        // Any exception in either path is reported as a communication error.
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
    /// Requires exactly three tokens, stricter than Measure. Only the vertical-angle token is
    /// checked for "E". On failure the current angles keep their previous values, and the status is
    /// stored in m_currentAngleStatus as well as returned.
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
          if (tokens[1].IndexOf("E") >= 0)
            m_currentAngleStatus = TPSMeasureResult.LevelError;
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
    /// Reports the internal prism constant as in use and every other optional feature as
    /// unsupported.
    /// </summary>
    public override bool UseInternalPrismConstant()
    {
      return true;
    }

    public override bool SupportRL()
    {
      return false;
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

    public override bool SupportEBubble => false;
  }
}
