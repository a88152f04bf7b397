/*
 * Adds motor control on top of the GeoCOM driver: ATR on and off, starting and stopping rotation,
 * turning to absolute or relative angles, changing face, reading the face, and joystick-style
 * speed. The constructor enables the motor, joystick, ATR, robotic and power-search flags.
 * Rotation, positioning, face-change and speed requests are sent only when m_bMotorized is set;
 * otherwise the base result is returned. Target angles pass through AdjustAngle and are formatted
 * with six decimals, and the positioning call is wrapped in a temporary timeout that is reset
 * afterwards. When the profile's RemoteControl setting is on, horizontal directions are negated.
 */
using System;


using MIRITIA.Core;
using MIRITIA.Communication;

using Android.Content;
using Android.Views;

using MIRITIA.Topo;

namespace MIRITIA.Instruments.TPS
{
	public class TPS_AlrinorGeoCOMAuto : TPS_AlrinorGeoCOM
	{
		public TPS_AlrinorGeoCOMAuto(Context context, InstrumentProfileTPS profile)
			: base(context, profile)
		{
			m_bMotorized = true;
			m_bJoystick = true;
			m_bATR = true;
			m_bRobotic = true;
			m_bPowerSearch = true;
		}

		#region TPS configuration
		/// <summary>
		/// With ATR on, the reflector type is forced to Prism after the base configuration. Without
		/// the ATR flag, ATR is switched off and the stored state is cleared.
		/// </summary>
		protected override void ConfigureTPS()
		{
			base.ConfigureTPS();

			if (m_bATR)
			{
				SetATRState(m_tpsSettings.TPSSettings.ATRState);
				if (m_tpsSettings.TPSSettings.ATRState)
				{
					m_tpsSettings.TPSSettings.ReflectorType = TPSReflectorType.Prism;
				}
			}
			else
			{
				SetATRState(false);
				m_tpsSettings.TPSSettings.ATRState = false;
			}
		}
		#endregion

		#region Current work mode
		public override void SetATRState(bool bOn)
		{
			base.SetATRState(bOn);

			if (m_bATR)
			{
				if (bOn)
				{
					SendConfigurationCommand("%R1Q,9018:1" + Common.CR);
				}
				else
				{
					SendConfigurationCommand("%R1Q,9018:0" + Common.CR);
				}
			}
		}
		#endregion

		#region Motorizzation functions
		public override void StartRotation()
		{
			if (m_bMotorized)
			{
				SendConfigurationCommand("%R1Q,6001:1" + Common.CR);
			}
		}

		/// <summary>
		/// Success comes from an instrument return code of 0, and the follow-up command is sent
		/// only once that reply has arrived. No reply gives false.
		/// </summary>
		public override bool StopRotation()
		{
			bool bRes = base.StopRotation();
			if (m_bMotorized)
			{
				int iRes;
				string[] asRet;

				if (SendCommand("%R1Q,6002:1" + Common.CR, out iRes, out asRet))
				{
					bRes = (iRes == 0);
					SendConfigurationCommand("%R1Q,6001:2" + Common.CR);
				}
				else
				{
					bRes = false;
				}
			}
			return bRes;
		}

		/// <summary>
		/// Reads the current angles first and adds the deltas to them; if that read fails, nothing
		/// is sent and the base result is returned. For example, with a current HA of 1.0, a delta
		/// of 0.2 and RemoteControl on, the target is 0.8 before AdjustAngle.
		/// </summary>
		public override bool PositioningRelative(double dDeltaHA, double dDeltaVA)
		{
			bool bRes = base.PositioningRelative(dDeltaHA, dDeltaVA);
			if (m_bMotorized)
			{
				if (GetHAVA(true) == TPSMeasureResult.OK)
				{
					int iRes;
					string[] asRet;

					int iSign = 1;
					if (TPSProfile.TPSSettings.RemoteControl)
					{//We need to invert rotation sign
						iSign = -1;
					}

					string sHA = (Utility.AdjustAngle(m_dCurrentHA.Value + (dDeltaHA * iSign), AngleType.Gon)).ToString("F6", StringConverter.nfs.nfi);
					string sVA = (Utility.AdjustAngle(m_dCurrentVA.Value + dDeltaVA, AngleType.Gon)).ToString("F6", StringConverter.nfs.nfi);
					m_port.SetTimeoutTemporary(30);
					if (SendCommand("%R1Q,9027:" + sHA + "," + sVA + ",1,0" + Common.CR, out iRes, out asRet))
					{
						bRes = (iRes == 0);
					}
					m_port.ResetTimeout();
				}
			}
			return bRes;
		}

		public override bool PositioningAbsolute(double dHA, double dVA)
		{
			bool bRes = base.PositioningAbsolute(dHA, dVA);
			if (m_bMotorized)
			{
				int iRes;
				string[] asRet;

				string sHA = (Utility.AdjustAngle(dHA, AngleType.Gon)).ToString("F6", StringConverter.nfs.nfi);
				string sVA = (Utility.AdjustAngle(dVA, AngleType.Gon)).ToString("F6", StringConverter.nfs.nfi);
				m_port.SetTimeoutTemporary(30);
				if (SendCommand("%R1Q,9027:" + sHA + "," + sVA + ",1,0" + Common.CR, out iRes, out asRet))
				{
					bRes = (iRes == 0);
				}
				m_port.ResetTimeout();
			}
			return bRes;
		}

		/// <summary>
		/// Keeps the current vertical angle when one is known, otherwise uses π/2.
		/// </summary>
		public override bool PositioningAbsolute(double dHA)
		{
			bool bRes = base.PositioningAbsolute(dHA);
			if (m_bMotorized)
			{
				int iRes;
				string[] asRet;

				string sHA = (Utility.AdjustAngle(dHA, AngleType.Gon)).ToString("F6", StringConverter.nfs.nfi);
				string sVA;
				if (m_dCurrentVA.IsValue)
				{
					sVA = (Utility.AdjustAngle(m_dCurrentVA.Value, AngleType.Gon)).ToString("F6", StringConverter.nfs.nfi);
				}
				else
				{
					sVA = (Utility.AdjustAngle(System.Math.PI / 2.0f, AngleType.Gon)).ToString("F6", StringConverter.nfs.nfi);
				}
				m_port.SetTimeoutTemporary(30);
				if (SendCommand("%R1Q,9027:" + sHA + "," + sVA + ",1,0" + Common.CR, out iRes, out asRet))
				{
					bRes = (iRes == 0);
				}
				m_port.ResetTimeout();
			}
			return bRes;
		}

		/// <summary>
		/// Polling is paused for the face change, which gets a temporary timeout of 60, and is
		/// restarted afterwards.
		/// </summary>
		public override bool ChangeFace()
		{
			bool bRes = base.ChangeFace();
			if (m_bMotorized)
			{
				bool bPolling = PollingActive();
				if (bPolling)
				{
					StopPolling();
					m_port.Abort();
				}

				m_port.SetTimeoutTemporary(60);
				int iRes;
				string[] asRet;
				if (SendCommand("%R1Q,9028:0,0,0" + Common.CR, out iRes, out asRet))
				{
					bRes = (iRes == 0);
				}
				m_port.ResetTimeout();

				if (bPolling)
				{
					StartPolling();
				}
			}
			return bRes;
		}

		/// <summary>
		/// Runs even without m_bMotorized. A reply of exactly four comma-separated fields gives
		/// face 1 when the last field is 0 and face 2 otherwise. Any other reply, or no reply,
		/// falls back to the base value.
		/// </summary>
		public override int GetCurrentFace()
		{
			bool bPolling = PollingActive();
			if (bPolling)
			{
				StopPolling();
				m_port.Abort();
			}

			int iRes;

			string sAns;
			if (m_port.SendCommand("%R1Q,2026:" + Common.CR, out sAns))
			{
				string[] asRes = sAns.Split(',');
				if (asRes.Length == 4)
				{
					if (StringConverter.StringToInt(asRes[3]) == 0)
					{
						iRes = 1;
					}
					else
					{
						iRes = 2;
					}
				}
				else
				{
					iRes = base.GetCurrentFace();
				}
			}
			else
			{
				iRes = base.GetCurrentFace();
			}

			if (bPolling)
			{
				StartPolling();
			}
			return iRes;
		}
		#endregion

		#region Joystick motorizzation
		/// <summary>
		/// Only the sign of each direction is used, multiplied by dSpeed and formatted with two
		/// decimals. For example, dSpeed 0.4 with iDirH -3 and RemoteControl on, and iDirV 0, gives
		/// 0.40 and 0.00. The reply is ignored.
		/// </summary>
		public override void SetSpeed(double dSpeed, int iDirH, int iDirV)
		{
			if (m_bMotorized)
			{
				int iSign = 1;
				if (TPSProfile.TPSSettings.RemoteControl)
				{//We need to invert rotation sign
					iSign = -1;
				}
				iDirH *= iSign;

				int iRes;
				string[] asRet;

				string sSpeedH = (dSpeed * System.Math.Sign(iDirH)).ToString("F2", StringConverter.nfs.nfi);
				string sSpeedV = (dSpeed * System.Math.Sign(iDirV)).ToString("F2", StringConverter.nfs.nfi);
				SendCommand("%R1Q,6004:" + sSpeedH + "," + sSpeedV + Common.CR, out iRes, out asRet);
			}
		}

		/// <summary>
		/// Maps Medium to 0.4, High to 0.7 and every other value to 0.1, then builds the same
		/// request as the numeric overload.
		/// </summary>
		public override void SetSpeed(TPSRotationSpeed speed, int iDirH, int iDirV)
		{
			if (m_bMotorized)
			{
				int iRes;
				string[] asRet;

				double dSpeed;
				if (speed == TPSRotationSpeed.Medium)
				{
					dSpeed = 0.4;
				}
				else if (speed == TPSRotationSpeed.High)
				{
					dSpeed = 0.7;
				}
				else
				{
					dSpeed = 0.1;
				}

				int iSign = 1;
				if (TPSProfile.TPSSettings.RemoteControl)
				{//We need to invert rotation sign
					iSign = -1;
				}
				iDirH *= iSign;

				string sSpeedH = (dSpeed * System.Math.Sign(iDirH)).ToString("F2", StringConverter.nfs.nfi);
				string sSpeedV = (dSpeed * System.Math.Sign(iDirV)).ToString("F2", StringConverter.nfs.nfi);
				SendCommand("%R1Q,6004:" + sSpeedH + "," + sSpeedV + Common.CR, out iRes, out asRet);
			}
		}
		#endregion
	}
}
