/*
 * Drives a motorized total station whose replies end in ">" and whose profile is forced into
 * passive mode. Replies are CR-separated lines: a status line "0" or "3" followed by tagged fields
 * 7= (HA), 8= (VA) and 9= (SD), with angles in gons. ReadHAVASD parses them for Measure, GetHAVA
 * and ReadPassiveMeasureData. When UpdateFrequency is positive, a timer polls angles through
 * GetHAVA. SetHA, Measure, the positioning methods and ChangeFace each stop polling and abort the
 * port first, and restart polling afterwards only if it was active. Positioning writes target HA
 * and VA with WG,27 and WG,26, then triggers WS=PH01V01 under a raised timeout.
 */
using System;
using System.Threading;
using Android.Content;
using MIRITIA.Core;

namespace MIRITIA.Instruments.TPS
{
  public class TPS_Trimble5600 : TPSInstrument
  {
    /// <summary>
    /// Null when UpdateFrequency is zero or negative; StartPolling then never enables polling.
    /// </summary>
    private System.Timers.Timer m_Timer;
    /// <summary>
    /// Set by StopMeasure and checked on each pass of Measure's polling loop, which ends that loop
    /// early.
    /// </summary>
    private bool m_bStoppedMeasure;

    public TPS_Trimble5600(Context context, InstrumentProfileTPS profile) : base(context, profile)
    {
      if (profile.TPSSettings.UpdateFrequency > 0)
      {
        m_Timer = new System.Timers.Timer();
        // The interval is the profile value in milliseconds, as System.Timers.Timer uses. The
        // timer is only created here; StartPolling enables it.
        m_Timer.Interval = profile.TPSSettings.UpdateFrequency;
        m_Timer.Elapsed += Timer_Elapsed;
      }
      else
        m_Timer = null;

      m_sEndAnswer = ">";
      m_bStoppedMeasure = false;

      // Passive mode is forced on whatever the profile held.
      m_tpsSettings.TPSSettings.PassiveMode = true;

      m_bMotorized = true;
    }

    protected override void StartDeviceConnection()
    {
      m_bConnecting = true;
      m_bOpenPort = OpenPort();
      if (m_bOpenPort)
      {
        string sAnswer;
        // A reply to a bare CR is required before the instrument counts as connected.
        if (m_port.SendCommand(Common.CR, out sAnswer))
        {
          m_bConnected = true;
          TPSConnected("TPS Trimble 5600");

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
      if (m_Timer != null)
        m_Timer.Stop();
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

    public override void SetReflectorType(TPSReflectorType mode)
    {
      base.SetReflectorType(mode);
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
      bool bSet;
      string sAnswer;

      // Polling is paused so timer reads cannot interleave with this command on the port.
      bool bLockOnMessage = PollingActive();
      if (bLockOnMessage)
      {
        StopPolling();
        m_port.Abort();
      }

      // The angle is converted from radians to gons (times 200 / pi) after AdjustAngle. Example:
      // pi/2 gives "100.0000".
      dHorizAngle = Utility.AdjustAngle(dHorizAngle, AngleType.Cc);
      // Success only means a reply arrived; its content is not checked.
      if (m_port.SendCommand("WG,21=" + (dHorizAngle * 200.0 / System.Math.PI).ToString("F4", StringConverter.nfs.nfi) + Common.CR, out sAnswer))
        bSet = true;
      else
        bSet = false;
      if (bLockOnMessage)
        StartPolling();
      return bSet;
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
      XDouble dHA, dVA, dSD;

      bool bPolling = PollingActive();
      if (bPolling)
      {
        StopPolling();
        m_port.Abort();
      }

      try
      {
        if (bMeasureDist)
        {
          // Send command to start EDM mode measurement
          if (m_port.SendCommand("TG" + Common.CR, out sAnswer))
          {
            m_bStoppedMeasure = false;
            // Polls RG up to 30 times, sleeping 1 s after each reply that lacks any of HA, VA or
            // SD. A timed-out RG is retried without sleeping. If all passes fail, the result stays
            // CommunicationError.
            for (int i = 0; i < 30; i++)
            {
              if (m_bStoppedMeasure)
              {
                result = TPSMeasureResult.CommunicationError;
                nErr = 0;
                break;
              }
              // Ask for answer
              if (m_port.SendCommand("RG" + Common.CR, out sAnswer))
              {
                // All three values must be valid, not just a parsed reply.
                if (ReadHAVASD(sAnswer, true, out dHA, out dVA, out dSD) && dHA.IsValue && dVA.IsValue && dSD.IsValue)
                {
                  dHorizAngle = dHA.Value;
                  dVertAngle = dVA.Value;
                  // The distance is taken unscaled from the 9= field.
                  dSlopeDist = dSD;
                  result = TPSMeasureResult.OK;
                  break;
                }
                Thread.Sleep(1000);
              }
            }
            // Clearing the flag again keeps a stop during this measurement from ending the next
            // one.
            m_bStoppedMeasure = false;
          }
          else
            result = TPSMeasureResult.Timeout;
          m_port.ResetTimeout();
        }
        else
        {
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

      // Polling resumes only after any error message has been shown.
      if (bPolling)
        StartPolling();

      return result == TPSMeasureResult.OK;
    }

    public override void StopMeasure()
    {
      m_port.Abort2(); // Important so that the waiting thread is unlocked

      // Send command to stop EDM mode measurement
      m_port.SendCommand("TG" + Common.CR);
      // The stop is signalled by resending TG, the command Measure starts with, and by setting the
      // flag that Measure's loop checks.
      m_bStoppedMeasure = true;
      m_bIsMeasuring = false;
    }

    /// <summary>
    /// Returns a parsed reply as OK only if both angles are valid. When HA or VA is missing, the
    /// call fails. On failure both angles are cleared, and the last SD
    /// is cleared too in continuous EDM mode.
    /// </summary>
    private TPSMeasureResult GetHAVA(bool bAccurate)
    {
      string sAnswer;
      // A reply that fails to parse is reported as LevelError, not CommunicationError. The whole
      // parsed structs replace the current angles, validity flags included.
      if (m_port.SendCommand("RG" + Common.CR, out sAnswer))
      {
        XDouble dHA, dVA, dSD;
        if (ReadHAVASD(sAnswer, false, out dHA, out dVA, out dSD))
        {
          m_dCurrentHA = dHA;
          m_dCurrentVA = dVA;
          if (m_dCurrentHA.IsValue && m_dCurrentVA.IsValue)
            m_currentAngleStatus = TPSMeasureResult.OK;
          else
            m_currentAngleStatus = TPSMeasureResult.LevelError;
        }
        else
          m_currentAngleStatus = TPSMeasureResult.LevelError;
      }
      else
        m_currentAngleStatus = TPSMeasureResult.Timeout;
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
      return m_currentAngleStatus;
    }

    /// <summary>
    /// Returns true for any reply of at least three CR-separated lines whose first line is "0" or
    /// "3", even when no tagged field parsed. Callers must check IsValue on each field. The 7= and
    /// 8= fields are read in gons, the unit the driver writes.
    /// </summary>
    private bool ReadHAVASD(string sAnswer, bool bDist, out XDouble dHA, out XDouble dVA, out XDouble dSD)
    {
      bool bRet = false;
      dHA.IsValue = false;
      dHA.Value = 0.0;
      dVA.IsValue = false;
      dVA.Value = 0.0;
      dSD.IsValue = false;
      dSD.Value = 0.0;
      sAnswer = sAnswer.Trim();
      bool bValue;
      int nInd;
      string s;
      // Example: "0\r7=100.0000\r8=95.5\r9=12.345" splits into four lines. HA is 100 gon (pi/2
      // radians), VA is 95.5 gon, and SD is 12.345.
      string[] tokens = sAnswer.Split(Common.CR.ToCharArray());
      if (tokens.Length >= 3)
      {
        if (tokens[0] == "0" || tokens[0] == "3")
        {
          for (int i = 0; i < tokens.Length; i++)
          {
            if (tokens[i].IndexOf("7=") >= 0)
            {
              nInd = tokens[i].IndexOf("7=");
              s = tokens[i].Substring(nInd + 2);
              // A tag with nothing after "=" leaves that field invalid.
              if (s.Length > 0)
              {
                dHA.Value = Utility.AngleTypeToRadians(StringConverter.StringToDouble(s, out bValue), AngleType.Gon);
                dHA.IsValue = !bValue;
              }
            }
            else
              if (tokens[i].IndexOf("8=") >= 0)
            {
              nInd = tokens[i].IndexOf("8=");
              s = tokens[i].Substring(nInd + 2);
              if (s.Length > 0)
              {
                dVA.Value = Utility.AngleTypeToRadians(StringConverter.StringToDouble(s, out bValue), AngleType.Gon);
                dVA.IsValue = !bValue;
              }
            }
            else
              if (tokens[i].IndexOf("9=") >= 0)
            {
              nInd = tokens[i].IndexOf("9=");
              s = tokens[i].Substring(nInd + 2);
              if (s.Length > 0)
              {
                // The distance is kept as read, with no unit conversion.
                dSD.Value = StringConverter.StringToDouble(s, out bValue);
                dSD.IsValue = !bValue;
              }
            }
          }
          bRet = true;
        }
      }
      return bRet;
    }

    /// <summary>
    /// Succeeds only when all three values are valid; otherwise the outputs stay zero and invalid.
    /// </summary>
    protected override bool ReadPassiveMeasureData(string sData, out double dHA, out double dVA, out XDouble dSD)
    {
      dHA = 0.0;
      dVA = 0.0;
      dSD.IsValue = false;
      dSD.Value = 0.0;
      XDouble dHA1, dVA1, dSD1;
      if (ReadHAVASD(sData, true, out dHA1, out dVA1, out dSD1))
        if (dHA1.IsValue && dVA1.IsValue && dSD1.IsValue)
        {
          dHA = dHA1.Value;
          dVA = dVA1.Value;
          dSD = dSD1;
          return true;
        }
      return false;
    }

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

    /// <summary>
    /// The flag is set only when a timer with a positive interval exists, so without a timer
    /// polling is never marked active here.
    /// </summary>
    public override void StartPolling()
    {
      base.StartPolling();
      if (m_Timer != null && m_Timer.Interval > 0)
      {
        m_bPollingActive = true;
        m_Timer.Enabled = true;
      }
    }

    /// <summary>
    /// The order is the reverse of StartPolling: the flag and timer are cleared before the base
    /// call.
    /// </summary>
    public override void StopPolling()
    {
      m_bPollingActive = false;
      if (m_Timer != null)
        m_Timer.Enabled = false;
      base.StopPolling();
    }

    /// <summary>
    /// Runs on a System.Timers thread-pool thread. The result is discarded; GetHAVA updates the
    /// shared current angles and status.
    /// </summary>
    private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
      // A tick that arrives while the port still waits for an answer is skipped.
      if (!m_port.IsBusy)
        GetHAVA(false);
    }

    #region Positioning
    public override bool PositioningRelative(double dDeltaHA, double dDeltaVA)
    {
      bool bLockOnMessage = PollingActive();
      if (bLockOnMessage)
      {
        StopPolling();
        m_port.Abort();
      }

      // With one iteration the delta is applied exactly once.
      const int nIterations = 1;
      // The return value comes from the base call, whatever happens with the device commands
      // below.
      bool bSet = base.PositioningRelative(dDeltaHA, dDeltaVA);

      if (m_bMotorized && GetHAVA(true) == TPSMeasureResult.OK)
      {
        // Example: current HA 1.0 rad plus delta 0.5 gives 1.5 rad, about "95.4930" gon.
        double d = Utility.AdjustAngle(m_dCurrentHA.Value + dDeltaHA * nIterations, AngleType.Cc) * 200.0 / Math.PI;
        string HA = d.ToString("F4", StringConverter.nfs.nfi);
        d = Utility.AdjustAngle(m_dCurrentVA.Value + dDeltaVA * nIterations, AngleType.Cc) * 200.0 / Math.PI;
        string VA = d.ToString("F4", StringConverter.nfs.nfi);
        string sAnswer;
        // VA is written only if the HA write got a reply, and the move starts only after both.
        if (m_port.SendCommand("WG,27=" + HA + Common.CR, out sAnswer))
          if (m_port.SendCommand("WG,26=" + VA + Common.CR, out sAnswer))
          {
            // The move command gets a longer timeout, and its reply is not checked.
            m_port.SetTimeoutTemporary(30);
            m_port.SendCommand("WS=PH01V01" + Common.CR, out sAnswer);
            m_port.ResetTimeout();
          }
      }

      if (bLockOnMessage)
        StartPolling();

      return bSet;
    }

    public override bool PositioningAbsolute(double dHA, double dVA)
    {
      bool bLockOnMessage = PollingActive();
      if (bLockOnMessage)
      {
        StopPolling();
        m_port.Abort();
      }

      bool bSet = base.PositioningAbsolute(dHA, dVA);

      if (m_bMotorized)
      {
        // Absolute targets are converted directly, without the AdjustAngle step used for relative
        // moves.
        string sHA = (dHA * 200.0 / Math.PI).ToString("F4", StringConverter.nfs.nfi);
        string sVA = (dVA * 200.0 / Math.PI).ToString("F4", StringConverter.nfs.nfi);
        string sAnswer;
        if (m_port.SendCommand("WG,27=" + sHA + Common.CR, out sAnswer))
          if (m_port.SendCommand("WG,26=" + sVA + Common.CR, out sAnswer))
          {
            m_port.SetTimeoutTemporary(30);
            m_port.SendCommand("WS=PH01V01" + Common.CR, out sAnswer);
            m_port.ResetTimeout();
          }
      }

      if (bLockOnMessage)
        StartPolling();

      return bSet;
    }

    public override bool PositioningAbsolute(double dHA)
    {
      bool bLockOnMessage = PollingActive();
      if (bLockOnMessage)
      {
        StopPolling();
        m_port.Abort();
      }
      bool bSet = base.PositioningAbsolute(dHA);

      if (m_bMotorized)
      {
        string sHA = (dHA * 200.0 / Math.PI).ToString("F4", StringConverter.nfs.nfi);
        // VA keeps the last stored value, which is 0.0 after a failed GetHAVA.
        string sVA = (m_dCurrentVA.Value * 200.0 / Math.PI).ToString("F4", StringConverter.nfs.nfi);
        string sAnswer;
        if (m_port.SendCommand("WG,27=" + sHA + Common.CR, out sAnswer))
          if (m_port.SendCommand("WG,26=" + sVA + Common.CR, out sAnswer))
          {
            m_port.SetTimeoutTemporary(30);
            m_port.SendCommand("WS=PH01V01" + Common.CR, out sAnswer);
            m_port.ResetTimeout();
          }
      }

      if (bLockOnMessage)
        StartPolling();

      return bSet;
    }

    public override bool ChangeFace()
    {
      bool bLockOnMessage = PollingActive();
      if (bLockOnMessage)
      {
        StopPolling();
        m_port.Abort();
      }

      bool bSet = base.ChangeFace();

      // The face change is sent only after a fresh angle read succeeds.
      if (m_bMotorized && GetHAVA(true) == TPSMeasureResult.OK)
      {
        // Face change turns HA by pi (200 gon) and sets VA to a full turn minus VA, from the freshly
        // read position.
        double d = Utility.AdjustAngle(m_dCurrentHA.Value + Math.PI, AngleType.Cc) * 200 / Math.PI;
        string HA = d.ToString("F4", StringConverter.nfs.nfi);
        // Example: VA 1.5 rad gives 2 pi minus 1.5, about 4.7832 rad, sent as "304.5070" gon.
        d = Utility.AdjustAngle(2.0 * Math.PI - m_dCurrentVA.Value, AngleType.Cc) * 200 / Math.PI;
        string VA = d.ToString("F4", StringConverter.nfs.nfi);
        string sAnswer;
        if (m_port.SendCommand("WG,27=" + HA + Common.CR, out sAnswer))
          if (m_port.SendCommand("WG,26=" + VA + Common.CR, out sAnswer))
          {
            m_port.SetTimeoutTemporary(30);
            m_port.SendCommand("WS=PH01V01" + Common.CR, out sAnswer);
            m_port.ResetTimeout();
          }
      }

      if (bLockOnMessage)
        StartPolling();

      return bSet;
    }
    #endregion
  }
}
