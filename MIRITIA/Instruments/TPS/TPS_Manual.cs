using System;
using System.Timers;
using Android.Content;

using MIRITIA.Core;
using MIRITIA.Communication;

namespace MIRITIA.Instruments.TPS
{
	/// <summary>
	/// TPS manuale
	/// </summary>
	public class TPS_Manual : TPSInstrument
	{
		#region VAR

		Timer m_Timer;

		#endregion

		#region EVENT

		public event OnTPSReadMeasureEventHandler OnTPSReadMeasure;

		#endregion

		#region CONSTRUCTOR

		/// <summary>
		/// The timer ticks every second while polling to simulate a turning instrument; all robotic
		/// capabilities are declared so every feature can be exercised without hardware.
		/// </summary>
		public TPS_Manual(Context context, InstrumentProfileTPS profile) : base(context, profile)
		{
			m_Timer = new Timer();
			m_Timer.Interval = 1000;
			m_Timer.Elapsed += Timer_Elapsed;

			m_bRobotic = true;
			m_bMotorized = true;
			m_bATR = true;
			m_bJoystick = true;
			m_bPowerSearch = true;
			m_dMeasuredSD = new XDouble();
		}

		#endregion


		#region PROPERTY

		public override bool IsConnected
		{
			get
			{
				// Always true, independent of m_bConnected, so calls made before
				// StartDeviceConnection still see a connected device.
				return true; // nel caso dovesse chiamare solo questo metodo senza lo StartDeviceConnection
			}
		}

		#endregion

		#region METODI
		/// <summary>
		/// Connection succeeds immediately; m_bConnecting is set around the callbacks so code they
		/// trigger sees the connecting state.
		/// </summary>
		protected override void StartDeviceConnection()
		{
			m_bConnecting = true;
			m_bConnected = true;
			TPSConnected("TPS Manual");
			DeviceConnectionCompleted();
			m_bConnecting = false;
		}

		/// <summary>
		/// disconnette il DataLogger dall'applicazione, che puo chiudersi tranquillamente
		/// </summary>
		public override void DisconnectDevice()
		{
			base.DisconnectDevice();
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
		}

		public override void SetEDMMode(TPSEDMMode mode)
		{
			base.SetEDMMode(mode);
		}

		public override void SetLaserPointer(bool bValue)
		{
			base.SetLaserPointer(bValue);
		}

		public override void SetReflectorType(TPSReflectorType mode)
		{
			base.SetReflectorType(mode);
		}

		/// <summary>
		/// The out angles are fixed, and the simulated reading goes only to OnTPSReadMeasure with
		/// the current angles and the distance set via SetMeasuredSD. It always returns false, so
		/// callers must take the result from the event rather than the out values.
		/// </summary>
		protected override bool Measure(bool bMeasureDist, bool bShowMsg, out double dHorizAngle, out double dVertAngle, out XDouble dSlopeDist)
		{
			dHorizAngle = 0;
			dVertAngle = Math.PI / 2;
			dSlopeDist.IsValue = false;
			dSlopeDist.Value = 0;
			if (OnTPSReadMeasure != null)
				OnTPSReadMeasure(true, true, bMeasureDist, m_dCurrentHA.Value, m_dCurrentVA.Value, m_dMeasuredSD);
			StopMeasure();
			return false;
		}

		public override void StopMeasure()
		{
			m_bIsMeasuring = false;
		}

		protected override bool SetHA(double dHorizAngle)
		{
			return true;
		}

		public override void StartPolling()
		{
			base.StartPolling();
			// With a non-positive interval polling stays off and m_bPollingActive is not set.
			if (m_Timer.Interval > 0)
			{
				m_bPollingActive = true;
				m_Timer.Start();
			}
		}

		public override void StopPolling()
		{
			// The flag is cleared and the timer stopped before the base call so no further tick
			// updates the angles during shutdown.
			m_bPollingActive = false;
			m_Timer.Stop();
			base.StopPolling();
		}

		public override bool UseInternalPrismConstant()
		{
			return false;
		}

		/// <summary>
		/// verifica se lo strumento supporta le misure senza prisma
		/// </summary>
		public override bool SupportRL()
		{
			return true;
		}

		/// <summary>
		/// verifica se lo strumento supporta le misure senza prisma a lungo raggio
		/// </summary>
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

		/// <summary>
		/// lo strumento supporta la gestione manuale dell'emulation della Live Bubble?
		/// </summary>
		public override bool SupportEBubble
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Each tick advances HA by PI/200 rad (1 gon, 0.9°) and normalises it; VA is set to PI/2
		/// (horizontal) only the first time it is missing. Runs on a timer thread.
		/// </summary>
		private void Timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			m_dCurrentHA.IsValue = true;
			m_dCurrentHA.Value = Utility.AdjustAngle(m_dCurrentHA.Value + Math.PI / 200, AngleType.Sexagesimal);
			if (!m_dCurrentVA.IsValue)
			{
				m_dCurrentVA.IsValue = true;
				m_dCurrentVA.Value = Math.PI / 2;
			}
			m_currentAngleStatus = TPSMeasureResult.OK;
		}
		/// <summary>
		/// movimentazione TPS in modalità relativa
		/// </summary>
		/// <param name="dDeltaHA"></param>
		/// <param name="dDeltaVA"></param>
		public override bool PositioningRelative(double dDeltaHA, double dDeltaVA)
		{
			base.PositioningRelative(dDeltaHA, dDeltaVA);
			// Relative moves change only angles that already hold a value; unset angles stay unset
			// and are not normalised.
			if (m_dCurrentHA.IsValue)
			{
				m_dCurrentHA.Value += dDeltaHA;
			}
			if (m_dCurrentVA.IsValue)
			{
				m_dCurrentVA.Value += dDeltaVA;
			}
			return true;
		}
		/// <summary>
		/// movimentazione TPS in modalità assoluta
		/// </summary>
		/// <param name="dHA"></param>
		/// <param name="dVA"></param>
		public override bool PositioningAbsolute(double dHA, double dVA)
		{
			// Absolute moves mark both angles valid and store them as given, without
			// normalisation.
			base.PositioningAbsolute(dHA, dVA);
			m_dCurrentHA.IsValue = true;
			m_dCurrentHA.Value = dHA;
			m_dCurrentVA.IsValue = true;
			m_dCurrentVA.Value = dVA;
			return true;
		}
		/// <summary>
		/// movimentazione TPS in modalità assoluta solo su HA
		/// </summary>
		/// <param name="dHA"></param>
		public override bool PositioningAbsolute(double dHA)
		{
			base.PositioningAbsolute(dHA);
			m_dCurrentHA.IsValue = true;
			m_dCurrentHA.Value = dHA;
			return true;
		}

		XDouble m_dMeasuredSD;
		/// <summary>
		/// Keeps the reference passed in; it is reported by the next Measure call.
		/// </summary>
		public void SetMeasuredSD(XDouble dSD)
		{
			m_dMeasuredSD = dSD;
		}

		#endregion
	}
}
