/*
 * Adapts the ZalnoLix Zoom80 driver for one controller model, which reaches the instrument through
 * a module driven by AT commands. On that model, opening the port rewrites the stored connection
 * settings to a fixed internal serial device at 57600 baud. Connecting then enters AT mode,
 * configures the module, bonds and connects to the stored address, leaves AT mode and runs the
 * instrument handshake. Disconnecting sends an unbond request before the base disconnect. Other
 * controller models use the inherited behaviour unchanged.
 */
using System;


using MIRITIA.Core;
using MIRITIA.CoreAndroid;
using MIRITIA.Communication;
using MIRITIA.Topo;

using Android.Content;
using Android.Views;

namespace MIRITIA.Instruments.TPS
{
	public class TPS_ZalnoLixZoom80BTLR : TPS_ZalnoLixZoom80
	{
		public TPS_ZalnoLixZoom80BTLR(Context context, InstrumentProfileTPS profile)
			: base(context, profile)
		{
		}

		/// <summary>
		/// The rewrite changes m_tpsSettings itself, so the stored address keeps its colons removed
		/// after this call.
		/// </summary>
		protected override bool OpenPort()
		{
			if (CoreAndroid.Device.ControllerModel == ControllerModel.NautizX8BTLR)
			{//Controller model NautizX8BTLR
				m_tpsSettings.ComSettings.BTAddress = m_tpsSettings.ComSettings.BTAddress.Replace(":", "");
				m_tpsSettings.ComSettings.PortType = PortType.Internal;
				m_tpsSettings.ComSettings.COMPort = "/dev/ttyO0";
				m_tpsSettings.ComSettings.BaudRate = 57600;
				return base.OpenPort();
			}
			else
			{//Other controller models
				return base.OpenPort();
			}
		}

		/// <summary>
		/// On that controller, reconnecting reruns the full AT setup and reports the resulting
		/// m_bConnected.
		/// </summary>
		public override bool Reconnect()
		{
			if (CoreAndroid.Device.ControllerModel == ControllerModel.NautizX8BTLR)
			{//Controller model NautizX8BTLR
				StartDeviceConnectionNautizX8();
				return m_bConnected;
			}
			else
			{
				return base.Reconnect();
			}
		}

		protected override void StartDeviceConnection()
		{
			if (CoreAndroid.Device.ControllerModel == ControllerModel.NautizX8BTLR)
			{//Controller model NautizX8BTLR
				StartDeviceConnectionNautizX8();
			}
			else
			{
				base.StartDeviceConnection();
			}
		}

		public override void DisconnectDevice()
		{
			if (CoreAndroid.Device.ControllerModel == ControllerModel.NautizX8BTLR)
			{//Controller model NautizX8BTLR
				DisconnectDeviceNautizX8();
			}
			base.DisconnectDevice();
		}

		#region Methods for Niktizx8 BTLR
		/// <summary>
		/// Enters AT mode, sends the unbond request for the stored address and waits 600 ms; it
		/// does nothing when m_port is null.
		/// </summary>
		public void DisconnectDeviceNautizX8()
		{
			if (m_port != null)
			{
				ChangeModeNautizX8(true);
				m_port.SendCommand("AT*AGUB=" + m_tpsSettings.ComSettings.BTAddress + Common.CR);
				Android.OS.SystemClock.Sleep(600);
			}
		}

		/// <summary>
		/// Each step runs only if the previous one succeeded. Authentication is tried twice when
		/// the first attempt fails. The two Zoom90 IDs skip the firmware check before
		/// authentication, and every instrument runs it after. TPSNotFound is raised if any step
		/// fails.
		/// </summary>
		private void StartDeviceConnectionNautizX8()
		{
			m_bConnecting = true;
			m_bConnected = false;
			m_bOpenPort = OpenPort();
			if (m_bOpenPort)
			{
				if (ConfigureBTLRNautizX8())
				{
					if (BondAndConnectNautizX8(m_tpsSettings.ComSettings.BTAddress))
					{
						ChangeModeNautizX8(false);

						if ((m_tpsSettings.IDInstrument != TPSInstrument.ID_TPS_ZALNOLIX_ZOOM90)
							&& (m_tpsSettings.IDInstrument != TPSInstrument.ID_TPS_ZALNOLIX_ZOOM90_BTLR))
						{
							CheckFirmwareVs();
						}

						bool bFound = CheckAuthentication();

						if (!bFound)
						{//Retry in case of radio link is still not established
							bFound = CheckAuthentication();
						}

						if (bFound)
						{
							CheckFirmwareVs();

							string sAns;
							if (m_port.SendCommand("%R1Q,11004" + SequenceNumber + ":" + Common.CR, out sAns))
							{
								RequestTPSInfo();

								m_bConnected = true;

								TPSConnected("TPS ZalnoLix Zoom80");
								m_port.TimeoutLength = 2;

								DeviceConnectionCompleted();
							}
						}
					}
				}
			}
			if (!m_bConnected)
			{
				TPSNotFound();
			}
			m_bConnecting = false;
		}

		private bool ConfigureBTLRNautizX8()
		{
			try
			{
				ChangeModeNautizX8(true);

				// m_sEndAnswer is held at OK plus CR only for this AT command and is set back to
				// CR before later commands.
				m_sEndAnswer = "OK" + Common.CR;
				string sAns;
				m_port.SendCommand("AT*AGSM=1,1" + Common.CR, out sAns);
				m_sEndAnswer = Common.CR;

				Android.OS.SystemClock.Sleep(1100);

				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Connects only if the bond reply contains OK, and sends the connect request once more if
		/// the first gets no reply. Any exception gives false, and the finally block always
		/// restores the timeout and m_sEndAnswer.
		/// </summary>
		private bool BondAndConnectNautizX8(string sAddress)
		{
			bool bRes = false;
			string sAns;
			try
			{
				m_port.SetTimeoutTemporary(10);

				m_sEndAnswer = "OK" + Common.CR;
				if (m_port.SendCommand("AT*AGB=" + sAddress + ",0" + Common.CR, out sAns))
				{
					if (sAns.IndexOf("OK") >= 0)
					{
						bRes = true;
					}

					Android.OS.SystemClock.Sleep(600);
				}

				if (bRes)
				{
					bRes = false;
					if (m_port.SendCommand(string.Format("AT*ADCP={0},{1},{2},{3}" + Common.CR, sAddress, 0, 0, 0), out sAns))
					{
						if (sAns.IndexOf("OK") >= 0)
						{
							bRes = true;
						}

						Android.OS.SystemClock.Sleep(600);
					}
					else
					{
						if (m_port.SendCommand(string.Format("AT*ADCP={0},{1},{2},{3}" + Common.CR, sAddress, 0, 0, 0), out sAns))
						{
							if (sAns.IndexOf("OK") >= 0)
							{
								bRes = true;
							}

							Android.OS.SystemClock.Sleep(600);
						}
					}
				}
			}
			catch
			{
				bRes = false;
			}
			finally
			{
				m_port.ResetTimeout();
				m_sEndAnswer = Common.CR;
			}

			return bRes;
		}

		/// <summary>
		/// Entering AT mode sends the escape string between two 1.1 s pauses. Leaving it sends a
		/// command with a temporary timeout of 10 and then waits 600 ms.
		/// </summary>
		private void ChangeModeNautizX8(bool AT_Mode)
		{
			if (AT_Mode)
			{
				Android.OS.SystemClock.Sleep(1100);
				m_port.SendCommand("///");
				Android.OS.SystemClock.Sleep(1100);
			}
			else
			{
				m_port.SetTimeoutTemporary(10);

				m_sEndAnswer = "OK" + Common.CR;
				string sAns;
				m_port.SendCommand("AT*ADDM" + Common.CR, out sAns);
				m_sEndAnswer = Common.CR;

				Android.OS.SystemClock.Sleep(600);
			}
		}
		#endregion
	}
}
