/*
 * Drives a total station over a CR-terminated text protocol. It handles connection setup,
 * instrument configuration, one-shot measurements and timer-driven polling of angles and distance.
 * Configuration setters go through SendConfigurationCommand, which reads the reply only when
 * polling is off. Measure and SetHA pause polling and abort the port before their request, then
 * restart polling afterwards, so a timer tick and the request never use the port at the same time.
 * The timer handler and Measure both write the shared m_dCurrentHA, m_dCurrentVA, m_dLastSD and
 * m_currentAngleStatus fields, which hold the instrument's current state.
 */
using System;

using System.Threading;

using MIRITIA.Core;

using MIRITIA.Communication;

using Android.Content;

using MIRITIA.Topo;

using Android.OS;

namespace MIRITIA.Instruments.TPS
{
	public class TPS_AlrinorGSIOnLine : TPSInstrument
	{
		/// <summary>
		/// Created only when the profile gives a positive update frequency, which becomes the
		/// interval in milliseconds; while it is null, polling never starts.
		/// </summary>
		private System.Timers.Timer m_Timer = null;
		/// <summary>
		/// Set to 1 while a tick is being handled. System.Timers.Timer raises Elapsed on pool
		/// threads, so a tick that overlaps a running one is dropped rather than run alongside it.
		/// </summary>
		private int m_iPollBusy = 0;

		#region Construction, destruction and connection to TPS
		public TPS_AlrinorGSIOnLine(Context context, InstrumentProfileTPS profile)
			: base(context, profile)
		{
			if (profile.TPSSettings.UpdateFrequency > 0)
			{
				m_Timer = new System.Timers.Timer();
				m_Timer.Interval = profile.TPSSettings.UpdateFrequency;
				m_Timer.Elapsed += new System.Timers.ElapsedEventHandler(Timer_Elapsed);
			}
			else
			{
				m_Timer = null;
			}
		}
		#endregion

		#region TPS GSI OnLine specific implementation
		/// <summary>
		/// Opens the port and sends the first configuration command. Only when that command gets a
		/// reply does it beep, mark the instrument connected, shorten the port timeout to 2 and
		/// report completion. TPSNotFound is raised whenever m_bConnected is still false at the
		/// end, whether the port failed to open or no reply came.
		/// </summary>
		protected override void StartDeviceConnection()
		{
			m_bConnecting = true;

			m_bOpenPort = OpenPort();
			if (m_bOpenPort)
			{
				string sAns;

				if (m_port.SendCommand("CONF/181" + Common.CR, out sAns))
				{
					m_port.SendCommand("BEEP/2" + Common.CR);

					m_bConnected = true;

					TPSConnected("TPS GSI OnLine");
					// The shorter timeout is set only after the handshake, so the first reply is
					// awaited with the port's initial timeout.
					m_port.TimeoutLength = 2;

					DeviceConnectionCompleted();
				}
			}
			if (!m_bConnected)
			{
				TPSNotFound();
			}

			m_bConnecting = false;
		}

		public override void DisconnectDevice()
		{
			base.DisconnectDevice();
			// Stopping the timer keeps ticks from sending on the port after the disconnect.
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

		/// <summary>
		/// Records laser pointer, navigation light and reticle as off in the settings. It then
		/// sends the reflector type, the EDM mode and the three off states to the instrument in
		/// that order.
		/// </summary>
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

		/// <summary>
		/// While polling is active, the command is sent without reading a reply; otherwise it waits
		/// for the reply and discards it.
		/// </summary>
		private void SendConfigurationCommand(string sCommand)
		{
			if (m_bPollingActive)
			{
				m_port.SendCommand(sCommand);
			}
			else
			{
				string sAns;
				m_port.SendCommand(sCommand, out sAns);
			}
		}
		#endregion

		#region Misc functions
		/// <summary>
		/// Long mode sends the reflector type again, and with it the prism selection and constant,
		/// after the base has handled the mode.
		/// </summary>
		public override void SetEDMMode(TPSEDMMode mode)
		{
			base.SetEDMMode(mode);

			if (mode == TPSEDMMode.Long)
			{
				SetReflectorType(m_tpsSettings.TPSSettings.ReflectorType);
			}
		}

		public override void SetLaserPointer(bool bValue)
		{
			base.SetLaserPointer(bValue);

			if (bValue)
			{
				SendConfigurationCommand("SET/36/1" + Common.CR);
			}
			else
			{
				SendConfigurationCommand("SET/36/0" + Common.CR);
			}
		}

		/// <summary>
		/// Each of the four reflector types has its own SET/161 value, and any other type sends
		/// nothing here. SetPrismType then follows; it reads the type stored in m_tpsSettings, not
		/// the mode argument.
		/// </summary>
		public override void SetReflectorType(TPSReflectorType mode)
		{
			base.SetReflectorType(mode);
			if (mode == TPSReflectorType.Prism)
			{
				SendConfigurationCommand("SET/161/0" + Common.CR);
			}
			else if (mode == TPSReflectorType.ReflectorLess)
			{
				SendConfigurationCommand("SET/161/7" + Common.CR);
			}
			else if (mode == TPSReflectorType.ReflectorLongRange)
			{
				SendConfigurationCommand("SET/161/6" + Common.CR);
			}
			else if (mode == TPSReflectorType.Tape)
			{
				SendConfigurationCommand("SET/161/10" + Common.CR);
			}

			SetPrismType();
		}

		/// <summary>
		/// Prism and long-range reflectors send a prism selection; MiniPrism344 and Custom also
		/// send an explicit constant. Reflectorless always sends a constant, and tape sends one
		/// only for a custom target. Any prism type not listed falls into the final branch.
		/// </summary>
		private void SetPrismType()
		{
			if (m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.Prism ||
				m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.ReflectorLongRange)
			{
				string sCommand;

				if (m_tpsSettings.TargetIR.PrismType == TPSPrismType.MiniPrism)
				{
					sCommand = "SET/130/2";
				}
				else if (m_tpsSettings.TargetIR.PrismType == TPSPrismType.MiniPrism360)
				{
					sCommand = "SET/130/7";
				}
				else if (m_tpsSettings.TargetIR.PrismType == TPSPrismType.Prism360)
				{
					sCommand = "SET/130/3";
				}
				else if (m_tpsSettings.TargetIR.PrismType == TPSPrismType.MiniPrism344)
				{
					sCommand = "SET/130/0";
				}
				else if (m_tpsSettings.TargetIR.PrismType == TPSPrismType.Custom)
				{
					// Custom sends the same selection as MiniPrism344; its actual value follows
					// through SetCustomPrismConstant.
					sCommand = "SET/130/0";
				}
				else 
				{//Prism360360
					sCommand = "SET/130/1";
				}
				SendConfigurationCommand(sCommand + Common.CR);

				if (m_tpsSettings.TargetIR.PrismType == TPSPrismType.MiniPrism344)
				{
					SetCustomPrismConstant(34.4);
				}
				else if (m_tpsSettings.TargetIR.PrismType == TPSPrismType.Custom)
				{
					SetCustomPrismConstant(m_tpsSettings.TargetIR.PrismConstant);
				}
			}
			else if (m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.ReflectorLess)
			{
				// A reflectorless constant of zero is taken as unset and replaced by 34.4.
				if (m_tpsSettings.TargetRL.PrismConstant != 0)
				{
					SetCustomPrismConstant(m_tpsSettings.TargetRL.PrismConstant);
				}
				else
				{
					SetCustomPrismConstant(34.4);
				}
			}
			else if (m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.Tape)
			{
				if (m_tpsSettings.TargetTape.PrismType == TPSPrismType.Custom)
				{
					SetCustomPrismConstant(m_tpsSettings.TargetTape.PrismConstant);
				}
			}
		}

		/// <summary>
		/// Builds the constant as a sign, then ten times its magnitude zero-padded to eight
		/// characters, then a space. For 34.4 the value part is +00000344. Zero and negative values
		/// both get a minus sign. The product uses the default ToString, so a non-whole product
		/// such as 12.5 (from 1.25) keeps its decimal part: +000012.5.
		/// </summary>
		private void SetCustomPrismConstant(double dK)
		{
			string sCommand = "PUT/58..16";
			if (dK > 0)
			{
				sCommand += "+";
			}
			else
			{
				sCommand += "-";
			}
			sCommand += ((System.Math.Abs(dK) * 10).ToString()).PadLeft(8, '0');
			sCommand += " ";

			SendConfigurationCommand(sCommand + Common.CR);
		}


		public override void SetLaserPlummet(bool bValue)
		{
			if (bValue)
			{
				SendConfigurationCommand("SET/102/1" + Common.CR);
			}
			else
			{
				SendConfigurationCommand("SET/102/0" + Common.CR);
			}
		}

		/// <summary>
		/// Converts the angle to gon in units of 0.00001, rounds to whole units and zero-pads to
		/// eight digits; Math.Abs means the sign is always plus. If the adjusted angle is π/2, 100
		/// gon gives 10000000, so the command is PUT/21..12+10000000 followed by a space. Polling
		/// is paused around the write, and there is a 500 ms pause before it restarts. The method
		/// always returns true.
		/// </summary>
		protected override bool SetHA(double dHorizAngle)
		{
			bool bPolling = PollingActive();
			if (bPolling)
			{
				StopPolling();
				m_port.Abort();
			}

			string sCommand = "PUT/21..12+";

			dHorizAngle = Utility.AdjustAngle(dHorizAngle, AngleType.Gon);
			sCommand += (System.Math.Abs((dHorizAngle * 200.0 / System.Math.PI) * 100000)).ToString("F0").PadLeft(8, '0');
			sCommand += " ";

			SendConfigurationCommand(sCommand + Common.CR);

			System.Threading.Thread.Sleep(500);

			if (bPolling)
			{
				StartPolling();
			}

			return true;
		}

		/// <summary>
		/// Tries at most twice: every path that gets a reply leaves the loop, so only a missing
		/// reply leads to a second attempt. A distance reply is read as three 23-character GSI
		/// words at offsets 1, 25 and 49, for slope distance, horizontal angle and vertical angle.
		/// An angle-only reply is read as two words at offsets 1 and 25. The two known error codes
		/// map to EDMError and LevelError, and any other reply maps to CommunicationError.
		/// </summary>
		protected override bool Measure(bool bMeasureDist, bool bShowMsg, out double dHorizAngle, out double dVertAngle, out XDouble dSlopeDist)
		{
			TPSMeasureResult eRes = TPSMeasureResult.OK;
			dHorizAngle = 0.0;
			dVertAngle = 0.0;

			dSlopeDist.IsValue = false;
			dSlopeDist.Value = 0.0;

			// Polling is restarted at the end on every path, including after an exception caught
			// below.
			bool bPolling = PollingActive();
			if (bPolling)
			{
				StopPolling();
				m_port.Abort();
			}

			try
			{
				for (int iIndex = 0; iIndex < 2; ++iIndex)
				{
					string sAns = "";

					if (bMeasureDist)
					{
						if (m_tpsSettings.TPSSettings.EDMMode == TPSEDMMode.Continuous)
						{
							if (m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.Prism ||
								m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.ReflectorLongRange)
							{
								SendConfigurationCommand("SET/161/5" + Common.CR);
							}
							else if (m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.ReflectorLess)
							{
								SendConfigurationCommand("SET/161/9" + Common.CR);
							}
							else if (m_tpsSettings.TPSSettings.ReflectorType == TPSReflectorType.Tape)
							{
								SendConfigurationCommand("SET/161/5" + Common.CR);
							}

							// In continuous mode the reply is read but not parsed: the readings come
							// through polling, so this start is not reported as a measurement.
							if (m_port.SendCommand("GET/M/WI31/WI21/WI22" + Common.CR, out sAns))
							{
							}
							eRes = TPSMeasureResult.CommunicationError;
							break;
						}
						else
						{
							// The distance request gets a longer temporary timeout of 30.
							m_port.SetTimeoutTemporary(30);
							if (m_port.SendCommand("GET/M/WI31/WI21/WI22" + Common.CR, out sAns))
							{
								sAns = sAns.Trim();
								// The check only ensures 24 characters. A reply too short for all
								// three words throws in Substring and ends as CommunicationError
								// through the catch.
								if (sAns.Length >= 24 && sAns.Substring(0, 3) == "*31")
								{
									dSlopeDist.IsValue = true;
									dSlopeDist.Value = Utils.ReadGSIValue(sAns.Substring(1, 23));

									m_dCurrentHA.IsValue = true;
									m_dCurrentHA.Value = Utils.ReadGSIValue(sAns.Substring(25, 23));

									m_dCurrentVA.IsValue = true;
									m_dCurrentVA.Value = Utils.ReadGSIValue(sAns.Substring(49, 23));
									CheckVA();

									dHorizAngle = m_dCurrentHA.Value;
									dVertAngle = m_dCurrentVA.Value;
									m_currentAngleStatus = TPSMeasureResult.OK;
									eRes = TPSMeasureResult.OK;
									break;
								}
								else if (sAns == "@E139")
								{
									eRes = TPSMeasureResult.EDMError;
									break;
								}
								else if (sAns == "@E158")
								{
									m_currentAngleStatus = TPSMeasureResult.LevelError;
									eRes = TPSMeasureResult.LevelError;
									break;
								}
								else
								{
									eRes = TPSMeasureResult.CommunicationError;
									break;
								}
							}
							else 
							{
								m_dCurrentHA.IsValue = false;
								m_dCurrentHA.Value = 0;
								m_dCurrentVA.IsValue = false;
								m_dCurrentVA.Value = 0;
								
								eRes = TPSMeasureResult.Timeout;

								// Only after the first timeout is the port aborted before the
								// retry; the timeout is reset after each timeout.
								if (iIndex == 0)
								{
									m_port.Abort();
								}
								m_port.ResetTimeout();
							}
						}
					}
					else
					{
						if (m_port.SendCommand("GET/I/WI21/WI22" + Common.CR, out sAns))
						{
							if (sAns.Length >= 24 && sAns.Substring(0, 3) == "*21")
							{
								m_dCurrentHA.IsValue = true;
								m_dCurrentHA.Value = Utils.ReadGSIValue(sAns.Substring(1, 23));

								m_dCurrentVA.IsValue = true;
								m_dCurrentVA.Value = Utils.ReadGSIValue(sAns.Substring(25, 23));
								CheckVA();

								dHorizAngle = m_dCurrentHA.Value;
								dVertAngle = m_dCurrentVA.Value;
								m_currentAngleStatus = TPSMeasureResult.OK;
								eRes = TPSMeasureResult.OK;
								break;
							}
							else
							{
								// Any reply that doesn't begin with the horizontal-angle word is
								// treated as a level error here.
								m_currentAngleStatus = TPSMeasureResult.LevelError;
								eRes = TPSMeasureResult.LevelError;
								break;
							}
						}
						else
						{
							m_dCurrentHA.IsValue = false;
							m_dCurrentHA.Value = 0;
							m_dCurrentVA.IsValue = false;
							m_dCurrentVA.Value = 0;
							eRes = TPSMeasureResult.Timeout;
						}
					}
				}
			}
			catch
			{
				eRes = TPSMeasureResult.CommunicationError;
			}

			if (bShowMsg)
			{
				if (eRes != TPSMeasureResult.OK)
				{
					ShowMeasureError(eRes, 0);
				}
			}

			if (bPolling)
			{
				StartPolling();
			}

			return (eRes == TPSMeasureResult.OK);
		}

		public override void StopMeasure()
		{
			SendConfigurationCommand("SET/160/0" + Common.CR);
			m_bIsMeasuring = false;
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
		#endregion

		#region Timer
		/// <summary>
		/// m_bPollingActive is set only when a timer with a positive interval exists. Without one,
		/// SendConfigurationCommand keeps waiting for replies.
		/// </summary>
		public override void StartPolling()
		{
			base.StartPolling();

			if (m_Timer != null && m_Timer.Interval > 0)
			{
				m_bPollingActive = true;
                m_Timer.Start();
			}
		}

		/// <summary>
		/// The flag is cleared before the timer stops, so commands sent from this point on wait for
		/// their replies.
		/// </summary>
		public override void StopPolling()
		{
			m_bPollingActive = false;
			if (m_Timer != null)
			{
				m_Timer.Stop();
			}
			base.StopPolling();
		}

		/// <summary>
		/// Each tick requests the angles, plus the distance word while a continuous-EDM measurement
		/// is running, and refreshes the shared current values. Any status other than OK clears
		/// both angles, and in continuous mode the last distance as well. A reply that is neither
		/// angles nor the level-error code leaves m_currentAngleStatus at its previous value.
		/// </summary>
		private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// A tick that arrives while the previous poll is still running is skipped.
			if (Interlocked.CompareExchange(ref m_iPollBusy, 1, 0) != 0)
			{
				return;
			}
			try
			{
			string sCommand;
			string sAns = "";

			if (m_tpsSettings.TPSSettings.EDMMode == TPSEDMMode.Continuous && m_bIsMeasuring)
			{
				sCommand = "GET/I/WI21/WI22/WI31";
			}
			else
			{
				sCommand = "GET/I/WI21/WI22";
			}

			if (m_port.SendCommand(sCommand + Common.CR, out sAns))
			{
				sAns = sAns.Trim();
				
				if (sAns.Length >= 24 && sAns.Substring(0, 3) == "*21")
				{//Angles
					m_dCurrentHA.IsValue = true;
					m_dCurrentHA.Value = Utils.ReadGSIValue(sAns.Substring(1, 23));

					m_dCurrentVA.IsValue = true;
					m_dCurrentVA.Value = Utils.ReadGSIValue(sAns.Substring(25, 23));
					CheckVA();

					m_currentAngleStatus = TPSMeasureResult.OK;

					if (m_bIsMeasuring)
					{//Measured distance
						if (sAns.Length >= 49)
						{
							m_dLastSD.Value = Utils.ReadGSIValue(sAns.Substring(49, 23));
							m_dLastSD.IsValue = true;
						}
					}
					m_currentAngleStatus = TPSMeasureResult.OK;
				}
				else if (sAns == "@E158")
				{
					m_currentAngleStatus = TPSMeasureResult.LevelError;
				}
			}
			else
			{//No answer from the instrument
				m_currentAngleStatus = TPSMeasureResult.Timeout;
			}

			if (m_currentAngleStatus != TPSMeasureResult.OK)
			{//Problem in interpreting the answer: that is angles and distance values are not available
				m_dCurrentHA.Value = 0;
				m_dCurrentHA.IsValue = false;
				m_dCurrentVA.Value = 0;
				m_dCurrentVA.IsValue = false;
				if (m_tpsSettings.TPSSettings.EDMMode == TPSEDMMode.Continuous)
				{
					m_dLastSD.Value = 0;
					m_dLastSD.IsValue = false;;
				}
			}
			}
			finally
			{
				Interlocked.Exchange(ref m_iPollBusy, 0);
			}
		}
		#endregion
	}
}
