/*
 * Drives a total station over m_port with comma-separated text commands, and reads each reply's
 * return code from the text after ':' in its third field. Connecting probes the instrument and
 * reads its series and firmware into fields that later decide which reflector and prism commands
 * are sent. A System.Timers.Timer, created only when UpdateFrequency is positive, polls either
 * angles or bubble values on a pool thread. Only one thread may use the port at a time, so most
 * methods that wait for replies first stop polling and abort the port, then restart polling.
 * Measure and StopMeasure share m_bStoppedMeasure so that a stop request ends Measure's search and
 * retry loops.
 */
namespace MIRITIA.Instruments.TPS
{
  using System;
  using System.Collections.Generic;
  using System.Threading;
  using Android.Content;
  using MIRITIA.Core;
  using MIRITIA.Topo;

  public class TPS_AlrinorGeoCOM : TPSInstrument
  {
    /// <summary>
    /// Polling timer; it stays null when UpdateFrequency is not positive, and StartPolling,
    /// StopPolling and DisconnectDevice all check for that.
    /// </summary>
    private System.Timers.Timer m_Timer;
    /// <summary>
    /// Set by StopMeasure and read inside Measure's target search and distance retry loops to end
    /// them early; Measure clears it just before its retry loop.
    /// </summary>
    private bool m_bStoppedMeasure;

    /// <summary>
    /// When true, SetCustomPrismConstant sends nothing; the constructor sets it false.
    /// </summary>
    protected bool m_bFlexLinePlus;
    /// <summary>
    /// Firmware version parts filled by CheckFirmwareVs; 99999 marks a part that could not be read,
    /// which makes the reflectorless firmware test in SetPrismType fail.
    /// </summary>
    private int m_iF1, m_iF2, m_iF3;
    /// <summary>
    /// Set by CheckFirmwareVs from the instrument name reply; when true, SetPrismType never writes
    /// the default 34.4 reflectorless constant.
    /// </summary>
    private bool m_bZoom25_50;
    /// <summary>
    /// Set by RequestTPSInfo; it selects which prism-mode code SetReflectorType sends for each EDM
    /// mode.
    /// </summary>
    private bool m_bTPS1100;

    public TPS_AlrinorGeoCOM(Context context, InstrumentProfileTPS profile) : base(context, profile)
    {
      if (profile.TPSSettings.UpdateFrequency > 0)
      {
        // Create a timer to poll the TPS while in Polling mode
        m_Timer = new System.Timers.Timer();
        // System.Timers.Timer takes Interval in milliseconds, so UpdateFrequency is used as a
        // period in ms, and Elapsed runs on a thread-pool thread.
        m_Timer.Interval = profile.TPSSettings.UpdateFrequency;
        m_Timer.Elapsed += Timer_Elapsed;
      }
      else
        m_Timer = null;
      m_bStoppedMeasure = false;
      m_bFlexLinePlus = false;
      // Passive mode lets GetHAVA hand replies that contain '*' to ReadMeasureData before normal
      // parsing.
      m_tpsSettings.TPSSettings.PassiveMode = true;
      m_bTPS1100 = false;
      m_bZoom25_50 = false;
    }

    //-----------------------------------------------------------------------------------
    // Connection
    //-----------------------------------------------------------------------------------

    protected override void StartDeviceConnection()
    {
      string sError;

      m_bConnecting = true;
      m_bOpenPort = OpenPort();
      // The device counts as found only if the port opens and this probe command gets a reply;
      // this is the only place m_bConnected is set true.
      if (m_bOpenPort && m_port.SendCommand("%R1Q,11004:" + Common.CR, out sError))
      {
        // RequestTPSInfo and CheckFirmwareVs fill m_bTPS1100, m_bZoom25_50 and the firmware parts
        // during connection, before TPSConnected is called.
        RequestTPSInfo();
        m_bConnected = true;
        CheckFirmwareVs();
        TPSConnected("TPS Alrinor GeoCOM");
        // The timeout is changed only after the setup commands, so those commands run with the
        // port's earlier timeout.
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
      if (m_Timer != null)
        m_Timer.Stop();
      m_bConnecting = false;
      m_bConnected = false;
    }

    public override void DisposeDevice(bool bFinalDestroy)
    {
      base.DisposeDevice(bFinalDestroy);
    }

    private void CheckFirmwareVs()
    {
      string sError;
      string[] sParts;

      // The 99999 defaults mean that a missing or malformed reply leaves the version treated as
      // higher than any threshold in SetPrismType.
      m_iF1 = 99999;
      m_iF2 = 99999;
      m_iF3 = 99999;
      if (m_port.SendCommand("%R1Q,5004:" + Common.CR, out sError))
      {
        // With exactly four fields the fourth is the quoted name, so the test includes the leading
        // quote, and ToUpper makes it case-insensitive.
        sParts = sError.Split(',');
        if (sParts.Length == 4)
          m_bZoom25_50 = sParts[3].ToUpper().StartsWith("\"ZOOM25") || sParts[3].ToUpper().StartsWith("\"ZOOM50");
      }
      if (m_port.SendCommand("%R1Q,5034:" + Common.CR, out sError))
      {
        sParts = sError.Split(',');
        // Six fields are needed: prefix, two header fields and three version numbers. For example,
        // a reply ending ,2,0,45 gives 2, 0 and 45.
        if (sParts.Length == 6)
        {
          m_iF1 = StringConverter.StringToInt(sParts[3]);
          m_iF2 = StringConverter.StringToInt(sParts[4]);
          m_iF3 = StringConverter.StringToInt(sParts[5]);
        }
      }
    }

    protected void RequestTPSInfo()
    {
      int iRC;
      string[] sParts;

      iRC = 0;
      // The helper SendCommand supplies the return code; at least five fields are required before
      // index 3 is read as the series value.
      if (SendCommand("%R1Q,5035:" + Common.CR, out iRC, out sParts) && iRC == 0 && sParts.Length >= 5)
      {
        iRC = StringConverter.StringToInt(sParts[3]);
        // A value of 8 or less sets m_bTPS1100. A larger value or a failed request leaves it
        // false.
        if (iRC <= 8) // Is a TPSxxxx series?
          m_bTPS1100 = true;
      }
    }

    protected override void ConfigureTPS()
    {
      // The stored flags are cleared before the commands are sent, so the settings and the
      // instrument agree.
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
    { // Change the mode in the TPS and update the type reflector (the mode affects the constant values)
      // Nothing is sent if the mode is unchanged. Only the prism reflector is re-sent, because its
      // code in SetReflectorType is the only one that depends on EDM mode.
      if (mode != m_tpsSettings.TPSSettings.EDMMode)
      {
        base.SetEDMMode(mode); // this changes the reflector mode automatically

        if (m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.Prism)
          SetReflectorType(m_tpsSettings.TPSSettings.ReflectorType);
      }
    }

    public override void SetReflectorType(TPSReflectorType mode)
    {
      base.SetReflectorType(mode); // this changes the reflector mode automatically
      // StopPolling also clears m_bPollingActive, so each SendConfigurationCommand below waits for
      // its reply; polling is restarted at the end.
      bool bPolling = PollingActive();
      if (bPolling)
      {
        StopPolling();
        m_port.Abort();
      }

      // This branch tests the parameter, while SetPrismType reads the stored ReflectorType. For
      // Prism, a TPS1100-series instrument gets code 2 in Fast mode and 0 otherwise; other
      // instruments get 3 in Fast mode and 2 otherwise.
      if (mode == TPSReflectorType.Prism)
      {
        if (m_bTPS1100)
        {
          if (m_tpsSettings.TPSSettings.EDMMode == TPSEDMMode.Fast)
            SendConfigurationCommand("%R1Q,2020:2" + Common.CR);// AUT_PRISM
          else
            SendConfigurationCommand("%R1Q,2020:0" + Common.CR);// AUT_PRECISE
        }
        else
        {
          if (m_tpsSettings.TPSSettings.EDMMode == TPSEDMMode.Fast)
            SendConfigurationCommand("%R1Q,2020:3" + Common.CR);// AUT_NORMAL
          else
            SendConfigurationCommand("%R1Q,2020:2" + Common.CR);// AUT_PRISM
        }
      }
      else if (mode == TPSReflectorType.ReflectorLess) // Run code even if its already configured in RLESS mode
        SendConfigurationCommand("%R1Q,2020:5" + Common.CR);// AUT_PRISM_NOT
      else if (mode == TPSReflectorType.ReflectorLongRange)
        SendConfigurationCommand("SET/161/6" + Common.CR); // Long range reflectorless
      else if (mode == TPSReflectorType.Tape)
        SendConfigurationCommand("%R1Q,2020:1" + Common.CR);// AUT_TAPE

      // Set prism type
      SetPrismType();

      if (bPolling)
        StartPolling();
    } 

    private void SetPrismType()
    {
      string sCommand;

      // Prism and long-range reflectorless share the prism table; any type not matched below falls
      // to code 0.
      if (m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.Prism ||
        m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.ReflectorLongRange)
      {
        if (m_tpsSettings.TargetIR.PrismType == TPSPrismType.MiniPrism)
          sCommand = "%R1Q,17008:1";// GRZ4_RT360
        else if (m_tpsSettings.TargetIR.PrismType == TPSPrismType.MiniPrism360)
          sCommand = @"%R1Q,17008:7";// GRZ121_RT360
        else if (m_tpsSettings.TargetIR.PrismType == TPSPrismType.Prism360)
          sCommand = "%R1Q,17008:3";// GPR1_RT360
        else if (m_tpsSettings.TargetIR.PrismType == TPSPrismType.MiniPrism344)
          sCommand = "%R1Q,17008:9";// USER1
        else if (m_tpsSettings.TargetIR.PrismType == TPSPrismType.Custom)
          sCommand = "%R1Q,17008:9";// USER1
        else // Standard prism (also fro Long rage)
          sCommand = "%R1Q,17008:0";// GRZ122_RT360
        SendConfigurationCommand(sCommand + Common.CR);

        // MiniPrism344 and Custom both select the user slot above and then write its constant:
        // 34.4 for MiniPrism344, or the target's own constant for Custom.
        if (m_tpsSettings.TargetIR.PrismType == TPSPrismType.MiniPrism344)
          SetCustomPrismConstant(34.4);
        else if (m_tpsSettings.TargetIR.PrismType == TPSPrismType.Custom)
          SetCustomPrismConstant(m_tpsSettings.TargetIR.PrismConstant);
      }
      else if (m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.ReflectorLess)
      {
        // A nonzero reflectorless constant always goes into the user slot; zero leads to the
        // firmware test.
        if (m_tpsSettings.TargetRL.PrismConstant != 0)
        {
          sCommand = "%R1Q,17008:9";// USER1
          SendConfigurationCommand(sCommand + Common.CR);
          SetCustomPrismConstant(m_tpsSettings.TargetRL.PrismConstant);
        }
        else // Set 34.4 only without zoom 25/50 and with firmware up to 2.0.45
        {
          // Traced: firmware 2.0.45 gives F1=2, F2=0, F3=45 and passes every clause, so 34.4 is
          // written. 2.0.46 fails the last clause, 2.1.0 fails the F2 clause, and 1.9.x passes. An
          // unread version (99999) fails F1<=2.
          if (!m_bZoom25_50 && m_iF1 <= 2 && (m_iF1 != 2 || m_iF2 <= 0) && (m_iF1 != 2 || m_iF2 != 0 || m_iF3 < 46))
          {
            sCommand = "%R1Q,17008:9";// USER1
            SendConfigurationCommand(sCommand + Common.CR);
            SetCustomPrismConstant(34.4);
          }
        }
      }
      else if (m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.Tape)
      {
        // For tape, a nonzero constant uses the user slot; zero sends a separate command carrying
        // the quoted name None.
        if (m_tpsSettings.TargetTape.PrismConstant != 0)
        {
          sCommand = "%R1Q,17008:9";// USER1
          SendConfigurationCommand(sCommand + Common.CR);
          SetCustomPrismConstant(m_tpsSettings.TargetTape.PrismConstant);
        }
        else // Set no prism type
        {
          sCommand = "%R1Q,17030:2,\"None\"";
          SendConfigurationCommand(sCommand + Common.CR);
        }
      }
    }

    public override void SetLaserPointer(bool bValue)
    {
      base.SetLaserPointer(bValue);
      // This uses the same pause, abort and restart pattern as SetReflectorType, so the command's
      // reply is awaited.
      bool bPolling = PollingActive();
      if (bPolling)
      {
        StopPolling();
        m_port.Abort();
      }
      if (bValue)
        SendConfigurationCommand("%R1Q,1004:1" + Common.CR);// CSL_ON
      else
        SendConfigurationCommand("%R1Q,1004:0" + Common.CR);// CSL_OFF
      if (bPolling)
        StartPolling();
    }

    public override void SetNavLight(bool bValue)
    {
      base.SetNavLight(bValue);
      bool bPolling = PollingActive();
      if (bPolling)
      {
        StopPolling();
        m_port.Abort();
      }
      if (bValue)
        SendConfigurationCommand("%R1Q,1059:3" + Common.CR);// ON_LSEARCH
      else
        SendConfigurationCommand("%R1Q,1059:0" + Common.CR);// OFF_LSEARCH
      if (bPolling)
        StartPolling();
    }

    public override void SetLaserPlummet(bool bValue)
    {
      // Polling is not paused here; while polling is active, SendConfigurationCommand sends
      // without waiting for a reply.
      if (bValue)
        SendConfigurationCommand("SET/102/1" + Common.CR);
      else
        SendConfigurationCommand("SET/102/0" + Common.CR);
    }

    protected override bool SetHA(double dHorizAngle)
    {
      string[] sValues;
      bool bResult;
      double dDefTol;
      int iRC;

      bool bPolling = PollingActive();
      if (bPolling)
      {
        StopPolling();
        m_port.Abort();
      }

      // Try 3 times
      bResult = false;
      // The target goes through AdjustAngle and is then formatted with nine decimals for the set
      // command.
      dHorizAngle = Utility.AdjustAngle(dHorizAngle, AngleType.Radians);
      // 5 arc-seconds is 5/3600 degrees, about 0.0000242 rad.
      dDefTol = Utility.DegreesToRadians(5.0 / 3600.0); // Tolerance
      // Each of up to three attempts sends the set command, reads precise angles back with
      // GetHAVA(true) and compares them. The loop breaks at the first match and sleeps 100 ms only
      // after a failed try.
      for(int i = 0; i < 3; i++)
      {
        if (SendCommand("%R1Q,2113:" + dHorizAngle.ToString("F9",StringConverter.nfs.nfi) + Common.CR, out iRC, out sValues) && iRC == 0)
          if (GetHAVA(true) == TPSMeasureResult.OK)
          {
            // Angles above π are shifted down by 2π so that readings near zero compare correctly.
            // Target 6.28317 rad becomes -0.0000153, a reading of 0.0000050 stays as it is, and
            // their difference of 0.0000203 is within tolerance. The target is shifted at most
            // once, since it is then below π.
            if(dHorizAngle > Math.PI)
              dHorizAngle -= 2.0*Math.PI;
            double dTmp = m_dCurrentHA.Value;
            if (dTmp > Math.PI)
              dTmp -= 2.0 * Math.PI;

            if (Math.Abs(dHorizAngle - dTmp) <= dDefTol)
            {
              bResult = true;
              break;
            }
          }
        Thread.Sleep(100);
      }

      if (bPolling)
        StartPolling();
      return bResult;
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

    public override bool SupportNavLight
    {
      get
      {
        return true;
      }
    }

    public override void SwitchOFF()
    {
      // Polling is not restarted after this command.
      StopPolling();
      m_port.Abort();
      SendConfigurationCommand("%R1Q,112:0" + Common.CR);
    }

    protected override bool Measure(bool bMeasureDist, bool bShowMsg, out double dHorizAngle, out double dVertAngle, out XDouble dSlopeDist)
    {
      string sResponse;
      TPSMeasureResult eRet;
      int iRC, iPos;
      string[] sValues;
      bool ok;

      // The outputs and eRet are preset, so any path that changes nothing reports
      // CommunicationError with zero angles and no distance.
      iRC = 0;
      eRet = TPSMeasureResult.CommunicationError;
      dHorizAngle = 0.0;
      dVertAngle = 0.0;
      dSlopeDist.IsValue = false;
      dSlopeDist.Value = 0.0;

      // Stop polling for the time of the command (polling runs on different thread and only one thread may have opened the port at a time)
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
          // Continuous mode only sends the tracking command here. Its reply is not checked and no
          // angles or distance are read in this call, so eRet keeps its preset value.
          if (m_tpsSettings.TPSSettings.EDMMode == TPSEDMMode.Continuous)
          {
            string sCommand;
            
            // Set tracking mode
            if (m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.ReflectorLess ||
              m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.Tape)
              sCommand = "%R1Q,2008:10,1";// TAPE_DIRECT
            else
              sCommand = "%R1Q,2008:8,1";// IR_STANDARD
          
            m_port.SendCommand(sCommand + Common.CR, out sResponse);
          }
          else
          {
            int iSearchRC = 0;
            // Target search runs only when the instrument has ATR, ATR is enabled in the settings,
            // and the reflector is not reflectorless.
            if (m_bATR && m_tpsSettings.TPSSettings.ATRState && m_tpsSettings.TPSSettings.ReflectorType != TPSReflectorType.ReflectorLess)
            { // Search the target

              m_port.SetTimeoutTemporary(60); // Set a long timeout for this command, 20-60 secs
              // Three tries use tolerance strings 0.04, 0.08 and 0.16, stopping at the first zero
              // return code or when StopMeasure has set the flag. A failed search does not prevent
              // the distance measurement below.
              double dTol = 0.04; // Try looking with fault tolerance from 0.04gon, doubling it each time
              for (int i = 0; i < 3; i++)
              {
                string sTol = dTol.ToString("F2", StringConverter.nfs.nfi);
                SendCommand("%R1Q,9037:" + sTol + "," + sTol + ",0" + Common.CR, out iSearchRC, out sValues);
                if (iSearchRC == 0 || m_bStoppedMeasure)
                  break;
                dTol *= 2.0;
              }
              // The normal timeout is restored whether or not the search succeeded.
              m_port.ResetTimeout();
            }

            if (m_port.SendCommand("%R1Q,2008:1,1" + Common.CR, out sResponse))// IR_STANDARD
            {
              // The flag is cleared here, so a stop requested during the target search does not
              // carry into the retry loop.
              m_bStoppedMeasure = false;
              // Up to 30 reads are made. Code 1285 is retried and becomes EDMError only on the
              // last read (j = 29). Codes 0, 1292, 1283/1288 and any other code end the loop. A
              // reply without six fields, or no reply at all, records the error and tries again.
              for (int j = 0; j < 30; ++j)
              {
                if (m_bStoppedMeasure)
                {
                  eRet = TPSMeasureResult.CommunicationError;
                  iRC = 0;
                  break;
                }
                
                if (m_port.SendCommand("%R1Q,2108:1000,1" + Common.CR, out sResponse))// IR_STANDARD
                {
                  sResponse = sResponse.Trim();
                  sValues = sResponse.Split(',');
                  // Expected response (lang=0):
                  // %R1P,0,0:RC
                  // e.g. %R1P,0,0:0,84.9385124,98.0598486,2.520
                  if (sValues.Length == 6)
                  { // Get return code. Fron the TPS it may not return just 0:
                    // In the sample reply, field 2 is "0:0", and the text after ':' gives RC 0.
                    // Without a ':', IndexOf returns -1 and the whole field is parsed.
                    iPos = sValues[2].IndexOf(":");
                    iRC = StringConverter.StringToInt(sValues[2].Substring(iPos + 1));
                    if (iRC == 0) // Measure OK?
                    {
                      // Index 3 is stored as the horizontal angle and index 4 as the vertical.
                      // CheckVA runs on the cached vertical angle before the outputs are copied
                      // from the cached values.
                      m_dCurrentHA.Value = StringConverter.StringToDouble(sValues[3], out ok);
                      m_dCurrentHA.IsValue = !ok;
                      m_dCurrentVA.Value = StringConverter.StringToDouble(sValues[4], out ok);
                      m_dCurrentVA.IsValue = !ok;
                      CheckVA();
                      m_currentAngleStatus = TPSMeasureResult.OK;
                      dSlopeDist.Value = StringConverter.StringToDouble(sValues[5], out ok);
                      dSlopeDist.IsValue = !ok;
                      dHorizAngle = m_dCurrentHA.Value;
                      dVertAngle = m_dCurrentVA.Value;
                      eRet = TPSMeasureResult.OK;
                      // After a good measurement, a beep command is sent without awaiting a reply.
                      m_port.SendCommand("BEEP/2" + Common.CR);
                      break;
                    }
                    else if (iRC == 1285) // Couldn't measure, try again (unless it's the last try)?
                    {
                      if (j == 30 - 1)
                        eRet = TPSMeasureResult.EDMError;
                    }
                    else if (iRC == 1292) // Dist not allowed for this type of target?
                    {
                      eRet = TPSMeasureResult.EDMError;
                      break;
                    }
                    else if (iRC == 1283 || iRC == 1288) // Not ready
                    {
                      m_currentAngleStatus = TPSMeasureResult.LevelError;
                      eRet = TPSMeasureResult.LevelError;
                      break;
                    }
                    else // Message not understood
                      break;
                  }
                  else
                    eRet = TPSMeasureResult.CommunicationError;
                }
                else
                  eRet = TPSMeasureResult.Timeout;
              }
            }
            else
              eRet = TPSMeasureResult.Timeout;
          }
        }
        else // Read angles
        {
          eRet = GetHAVA(true);
          if (eRet == TPSMeasureResult.OK)
          {
            dHorizAngle = m_dCurrentHA.Value;
            dVertAngle = m_dCurrentVA.Value;
          }
        }
      }
      catch
      {
        // Any exception becomes CommunicationError, so execution still reaches the polling restart
        // below.
        eRet = TPSMeasureResult.CommunicationError;
      }

      // iRC holds the last return code parsed, or 0 when none was parsed or the measurement was
      // stopped.
      if (bShowMsg && eRet != TPSMeasureResult.OK)
        ShowMeasureError(eRet, iRC);

      if (bPolling)
        StartPolling();

      return eRet == TPSMeasureResult.OK;
    }

    public override void StopMeasure()
    {
      // Abort is called before the stop command is sent. The flag then ends Measure's loops at
      // their next check.
      m_port.Abort();
      m_port.SendCommand("%R1Q,2008:0" + Common.CR);// STOP
      m_bStoppedMeasure = true;
      m_bIsMeasuring = false;
    }

    protected TPSMeasureResult GetHAVA(bool bAccurate)
    {
      // When the port is busy, nothing is sent, the cached angles stay as they are, and the
      // previous status is returned.
      if (!m_port.IsBusy)
      {
        string sResponse = "";
        string sCommand;
        // There are three command choices. A combined read is used in Continuous mode while
        // measuring and not accurate, a precise read when bAccurate is true, and a fast read
        // otherwise. Timer ticks pass false; SetHA and angle-only Measure pass true.
        if (m_tpsSettings.TPSSettings.EDMMode == TPSEDMMode.Continuous && m_bIsMeasuring && !bAccurate)
          // Use EDM if available, else this comds returns VA only == -4
          sCommand = "%R1Q,2108:1000,1";
        else if (bAccurate)
          sCommand = "%R1Q,2003:1"; // Return precise angle
        else
          sCommand = "%R1Q,2107:1"; // Returns fast measurements VA
        if (m_port.SendCommand(sCommand + Common.CR, out sResponse))
        {
          bool bParse = true;
          sResponse = sResponse.Trim();
          // In passive mode, a reply containing '*' goes to ReadMeasureData, and it is parsed
          // below as a normal reply only if that returns false.
          if (m_tpsSettings.TPSSettings.PassiveMode && sResponse.IndexOf('*') >= 0 && ReadMeasureData(sResponse))
          {
            m_currentAngleStatus = TPSMeasureResult.OK;
            bParse = false;
          }
          if (bParse)
          {
            sResponse = sResponse.Trim();
            string[] sValues = sResponse.Split(',');
            if (sValues.Length >= 5)
            { // Expected response (lang=0):
              // %R1P,0,0:RC,VA,HA,DIST,COUNT
              // e.g. %R1P,0,0:0,84.9385124,98.0598486,2.520 // DIST only comes when EDM mode is long range?
              // Is it OK?
              int iPos = sValues[2].IndexOf(":"); // Get return code. Fron the TPS it may not return just 0:

              int iRC = StringConverter.StringToInt(sValues[2].Substring(iPos + 1));
              // 1283 and 1288 give LevelError. 1284 is accepted only for fast reads, so SetHA's
              // precise check rejects it, while 0 and 1285 are accepted for both kinds of read.
              // Any other code is CommunicationError.
              if (iRC == 1283 || iRC == 1288)  // TPS_ANG_OFFPOS, TPS_ANG_STRONGFIELD (“Measure after settling time”)
                m_currentAngleStatus = TPSMeasureResult.LevelError;          
              else if ((iRC == 0) || (iRC == 1284 && !bAccurate) || (iRC == 1285)) // TPS_ANG_ONLINE, TPS_ANG_MAXSTABIL, TPS_ANG_RESERR
              // With Sro1200 0x504 is received and gives a valid angle with accurace 0.4 / 0.1 secs
              // With TPS1200 0x505 is received and gives the angle with 1.0/0.25 secs
              { // Measure OK
                m_currentAngleStatus = TPSMeasureResult.OK;
              }
              else
                m_currentAngleStatus = TPSMeasureResult.CommunicationError;

              if (m_currentAngleStatus == TPSMeasureResult.OK)
              {
                bool bOK;
                m_dCurrentHA.Value = StringConverter.StringToDouble(sValues[3], out bOK);
                m_dCurrentHA.IsValue = !bOK;
                m_dCurrentVA.Value = StringConverter.StringToDouble(sValues[4], out bOK);
                m_dCurrentVA.IsValue = !bOK;
                CheckVA();
                m_currentAngleStatus = TPSMeasureResult.OK;

                // A sixth field is stored as the last slope distance.
                if (sValues.Length == 6)
                {
                  m_dLastSD.Value = StringConverter.StringToDouble(sValues[5], out bOK);
                  m_dLastSD.IsValue = !bOK;
                }
              }
            }
            else
              m_currentAngleStatus = TPSMeasureResult.CommunicationError;
          }
        }
        else
          m_currentAngleStatus = TPSMeasureResult.Timeout;

        // On any failure the cached angles are zeroed. The last distance is cleared only in
        // Continuous mode, so in other modes a distance from an earlier read survives.
        if (m_currentAngleStatus != TPSMeasureResult.OK)
        {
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

    private TPSMeasureResult GetEBubble()
    {
      string sError = "";
      TPSMeasureResult eRet = TPSMeasureResult.OK;
      if (m_port.SendCommand("%R1Q,2003:1" + Common.CR, out sError))
      {
        sError = sError.Trim();
        string[] sValues = sError.Split(',');
        // The precise reply must have at least nine fields; indices 7 and 8 are stored as bubble Y
        // and X.
        if (sValues.Length >= 9)
        { // Get return code. Fron the TPS it may not return just 0:
          int iPos = sValues[2].IndexOf(":");
          int iRC = StringConverter.StringToInt(sValues[2].Substring(iPos + 1));
          // Codes 1283 and 1290 give LevelError, 0 and 1284 give OK, and all others give
          // CommunicationError.
          if (iRC == 1283 || iRC == 1290)  // TPS_ANG_OFFPOS, TSP_DATA_NOTVALID
            eRet = TPSMeasureResult.LevelError;
          else if (iRC == 0 || iRC == 1284) // TPS_ANG_ONLINE, TPS_ANG_MAXSTABIL
          { // Measure OK
            eRet = TPSMeasureResult.OK;
          }
          else
            eRet = TPSMeasureResult.CommunicationError;

          if (eRet == TPSMeasureResult.OK)
          {
            bool bOK;
            m_dCurrentBubbleY.Value = StringConverter.StringToDouble(sValues[7], out bOK);
            m_dCurrentBubbleY.IsValue = !bOK;
            m_dCurrentBubbleX.Value = StringConverter.StringToDouble(sValues[8], out bOK);
            m_dCurrentBubbleX.IsValue = !bOK;
          }
        }
        else
          eRet = TPSMeasureResult.CommunicationError;
      }

      // Values are zeroed when a reply is parsed but not accepted. With no reply at all, eRet
      // keeps its preset OK and the old values stay.
      if (eRet != TPSMeasureResult.OK)
      {
        m_dCurrentBubbleX.Value = 0;
        m_dCurrentBubbleX.IsValue = false;
        m_dCurrentBubbleY.Value = 0;
        m_dCurrentBubbleY.IsValue = false;
      }

      return m_currentAngleStatus;
    }

    protected override bool ReadPassiveMeasureData(string sData, out double dHA, out double dVA, out XDouble dSD)
    {
      bool bHA = false, bVA = false;

      dHA = 0;
      dVA = 0;
      dSD.IsValue = false;
      dSD.Value = 0;
      // Words are split on spaces, and each word longer than two characters is keyed by its first
      // two characters: 21 horizontal, 22 vertical, 31 slope distance. Other words are ignored,
      // and a repeated key overwrites the earlier value.
      string[] sParts = sData.Split(' ');
      for (int i = 0; i < sParts.Length; i++)
      {
        if (sParts[i].Length > 2)
        {
          if (sParts[i].Substring(0, 2) == "21")
          { // Hz
            dHA = Utils.ReadGSIValue(sParts[i]);
            bHA = true;
          }
          else if (sParts[i].Substring(0, 2) == "22")
          { // V
            dVA = Utils.ReadGSIValue(sParts[i]);
            bVA = true;
          }
          else if (sParts[i].Substring(0, 2) == "31")
          { // Dist
            dSD.Value = Utils.ReadGSIValue(sParts[i]);
            dSD.IsValue = true;
          }
        }
      }

      // True only when all three were found. A block with angles but no distance returns false
      // even though dHA and dVA are filled.
      return bHA && bVA && dSD.IsValue;
    }

    public override bool UseInternalPrismConstant()
    {
      return true; // Prism constant handled by the instrument
    }

    public override bool SupportRL()
    {
      return true;
    }

    public override bool SupportRLLongRange()
    {
      return true;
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
      bool bPolling = PollingActive();
      if (bPolling)
      {
        StopPolling();
        m_port.Abort();
      }

      string sError = "";
      bool bResult = false;

      // 255 marks the level as unknown; GetBatteryLevels treats any other value as valid.
      m_currentPowerLevel = 255; // Not available                   
      if (m_port.SendCommand("%R1Q,5039:" + Common.CR, out sError))
      {
        sError = sError.Trim();
        string[] sValues = sError.Split(',');
        if (sValues.Length >= 3)
        {
          // Get return code. Fron the TPS it may not return just 0:
          int iPos = sValues[2].IndexOf(":");
          int iRC = StringConverter.StringToInt(sValues[2].Substring(iPos + 1));
          // Return codes 0, 0x10 and 0x12 are accepted, and the level is taken from index 3 only
          // if that field exists.
          if (iRC == 0 || iRC == 0x10 || iRC == 0x12)
          {
            if (sValues.Length > 3)
            {
              m_currentPowerLevel = (byte)StringConverter.StringToInt(sValues[3]);
              // Success stops the timer from re-reading the level on each tick.
              m_bCheckPowerLevel = false; // Dont check anymore
              bResult = true;
            }
          }
        }
      }

      if (bPolling)
        StartPolling();

      return bResult;
    }

    public override bool GetBatteryLevels(out byte iPrevBatteryLifePercent)
    {
      // This asks for a fresh read on the next timer tick and returns the cached level at once. It
      // returns false while the cached level is still 255.
      m_bCheckPowerLevel = true;
      if (m_currentPowerLevel != 255)
      {
        iPrevBatteryLifePercent = (byte)m_currentPowerLevel;
        return true;
      }
      iPrevBatteryLifePercent = 0;
      return false;
    }

    public override bool GetReceiverInfo(List<string> lstInfo)
    {
      int iRC;
      string[] sParts;
      bool bResult = false;

      // The list is cleared first, so a false result means no line was added.
      lstInfo.Clear();
      bool bPolling = PollingActive();
      if (bPolling)
      {
        StopPolling();
        m_port.Abort();
      }

      try
      {
        // The finally block restarts polling even if a command throws.
        if (GetPowerLevel())
        {
          // Entries use the "label|value" form, and a blank entry follows the battery line.
          lstInfo.Add("Battery|" + m_currentPowerLevel.ToString() + "%");
          lstInfo.Add("");
        }

        if (SendCommand("%R1Q,5004:" + Common.CR, out iRC, out sParts) && iRC == 0 && sParts.Length >= 4)
          lstInfo.Add("Instrum.Name|" + sParts[3].Replace("\"", ""));
        if (SendCommand("%R1Q,5003:" + Common.CR, out iRC, out sParts) && iRC == 0 && sParts.Length >= 4)
          lstInfo.Add("Serial Number|" + sParts[3]);
        // The three version fields are joined with dots, e.g. 2.0.45.
        if (SendCommand("%R1Q,5034:" + Common.CR, out iRC, out sParts) && iRC == 0 && sParts.Length >= 6)
          lstInfo.Add("Firmware vers.|" + sParts[3] + "." + sParts[4] + "." + sParts[5]);
        bResult = lstInfo.Count > 0;
      }
      finally
      {
        if (bPolling)
          StartPolling();
      }

      return bResult;
    }

    public override void StartPolling()
    {
      base.StartPolling();
      // Timer polling is enabled only when a timer exists with a positive interval; otherwise only
      // base.StartPolling runs.
      if (m_Timer != null && m_Timer.Interval > 0)
      {
        m_bPollingActive = true;
        m_Timer.Enabled = true;
      }
    }

    public override void StopPolling()
    {
      // m_bPollingActive is cleared before the timer is disabled, so commands sent from here on
      // wait for their replies.
      m_bPollingActive = false;
      if (m_Timer != null)
        m_Timer.Enabled = false;
      base.StopPolling();
    }

    private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
      // Each tick reads either bubble values or fast angles, never both, and also reads the
      // battery level while m_bCheckPowerLevel is set.
      if (m_bPollingEBubble)
        GetEBubble();
      else
        GetHAVA(false);

      // If TSP power level not available, keep checking it
      if (m_bCheckPowerLevel)
        GetPowerLevel();
    }

    protected void SendConfigurationCommand(string sCommand)
    { // When polling is on, the response is not awaited, otherwise it's a race condition with the polling command
      // StopPolling clears m_bPollingActive, so setters that pause polling first always take the
      // waiting branch.
      if (m_bPollingActive)
        m_port.SendCommand(sCommand);
      else
      {
        string sResponse;
        m_port.SendCommand(sCommand, out sResponse);
      }
    }

    private void SetCustomPrismConstant(double dK)
    {
      if (!m_bFlexLinePlus)
      {
        // The constant is sent as a sign plus ten times its value, left-padded to eight
        // characters, with a trailing space. For example, 34.4 gives PUT/58..16+00000344 and -17.5
        // gives PUT/58..16-00000175.
        string sCommand = "PUT/58..16";
        if (dK > 0)
          sCommand += "+";
        else
          sCommand += "-";
        sCommand += (Math.Abs(dK) * 10.0).ToString(StringConverter.nfs.nfi).PadLeft(8, '0');
        sCommand += " ";
        SendConfigurationCommand(sCommand + Common.CR);
      }
    }

    protected bool SendCommand(string sCommand, out int iRC, out string[] sValue)
    {
      bool bResult = false;

      // iRC stays -1 and the result false when no reply arrives or the reply has fewer than three
      // fields; sValue is null only when no reply arrives. A true result means only that a code
      // was parsed, so callers also test iRC == 0.
      iRC = -1;
      sValue = null;
      string sResponse;
      if(m_port.SendCommand(sCommand, out sResponse))
      {
        sResponse = sResponse.Trim();
        sValue = sResponse.Split(',');
        if (sValue.Length >= 3)
        { // Get return code. Fron the TPS it may not return just 0:
          int iPos = sValue[2].IndexOf(":");
          iRC = StringConverter.StringToInt(sValue[2].Substring(iPos + 1));
          bResult = true;
        }
      }
      return bResult;
    }
  }
}
