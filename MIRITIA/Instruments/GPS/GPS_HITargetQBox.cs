/*
 * Drives a satellite positioning receiver over a serial port with two command formats: binary
 * frames built by ConstructCommand (a "$$" head, two-byte little-endian payload length, payload,
 * XOR checksum, CR LF) and plain text log commands. StartPolling configures the receiver once
 * through StartLogNMEA, which sends the $$SV and $$MH frames and then schedules each log message.
 * When RTK corrections come from an external GPRS link, it can also open an NTRIP connection.
 * NTRIP corrections are wrapped in $$GI frames and written back to the receiver, and the caster is
 * fed the parser's last GGA sentence. DisconnectDevice undoes the setup in reverse order before
 * the base disconnect runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MIRITIA.Communication;
using MIRITIA.Communication.Serial;
using MIRITIA.Core;

namespace MIRITIA.Instruments.GPS
{
    /// <summary>
    /// Adds no members; its constructor forwards its arguments to GPS_Zenith35 and fixes that
    /// base's fifth constructor argument to false.
    /// </summary>
    public class GPS_Zenith35PRO : GPS_Zenith35
    {
        public GPS_Zenith35PRO(Android.Content.Context context, InstrumentProfileGPS profile, BubblePosition bubblePos, bool autoPolling)
            : base(context, profile, bubblePos, autoPolling, false)
        {
        }
    }

    public class GPS_HITargetQBox : GPS_Nmea
    {
        /// <summary>
        /// Set once StartLogNMEA has sent its full setup and cleared by StopLogNMEA; it stops the
        /// setup from being resent.
        /// </summary>
        protected bool bLoggingNMEA;
        /// <summary>
        /// True only while StartLogNMEA is sending its command sequence.
        /// </summary>
        protected bool m_bConfiguring;

        public GPS_HITargetQBox(Android.Content.Context context, InstrumentProfileGPS profile, BubblePosition bubblePos, bool autoPolling)
            : base(context, profile, bubblePos, autoPolling)
        {
            bLoggingNMEA = false;
            m_bConfiguring = false;
        }

        /// <summary>
        /// After the base connection setup, the m_Port_OnCheckEndReceive handler is detached from
        /// the port's OnCheckEndReceive event.
        /// </summary>
        protected override void StartDeviceConnection()
        {
            base.StartDeviceConnection();
            if (m_Port != null)
                m_Port.OnCheckEndReceive -= (EventHandler_OnCheckEndReceive)(m_Port_OnCheckEndReceive);
        }

        /// <summary>
        /// Polling stops first, then UNLOGALL (only when bStopLog) and the $$MH off frame are
        /// written, and only then does the base disconnect run.
        /// </summary>
        public override void DisconnectDevice(bool bStopLog)
        {
            StopPolling();
            if (bStopLog)
            {
                StopLogNMEA();
            }
            SetAutoRequestMode(false);
            base.DisconnectDevice(bStopLog);
        }

        /// <summary>
        /// Writes a 9-byte $$SV frame with an empty payload, then blocks the calling thread for 200
        /// ms before the next command can be written.
        /// </summary>
        private void SendSvCommand()
        {
            byte[] _sendbytes = this.ConstructCommand("$$SV", new byte[0]);
            if (m_Port != null)
                m_Port.SendData(_sendbytes);
            System.Threading.Thread.Sleep(200);
        }

        /// <summary>
        /// The payload is the single byte 1 for on or 0 for off, giving a 10-byte $$MH frame; the
        /// method also waits 200 ms after writing.
        /// </summary>
        private void SetAutoRequestMode(bool isAuto)
        {
            byte[] _data = new byte[] { (byte)(isAuto ? 1 : 0) };
            byte[] _sendbytes = this.ConstructCommand("$$MH", _data);
            if (m_Port != null)
                m_Port.SendData(_sendbytes);
            System.Threading.Thread.Sleep(200);
        }

        /// <summary>
        /// Layout for a 4-character head and n payload bytes: head at 0-3, n as low and high bytes
        /// at 4-5, payload from 6, checksum at n+6, CR at n+7 and LF at n+8, for n+9 bytes in all.
        /// The fixed offsets only line up for a 4-byte head.
        /// </summary>
        private byte[] ConstructCommand(string strHead, byte[] data)
        {
            byte[] _command = new byte[data.Length + 9];
            byte[] _head = System.Text.Encoding.ASCII.GetBytes(strHead);

            Array.Copy(_head, _command, _head.Length);

            if (data.Length != 0)
            {
                _command[_head.Length] = (byte)(data.Length % 256);
                _command[_head.Length + 1] = (byte)(data.Length / 256);

                Array.Copy(data, 0, _command, _head.Length + 2, data.Length);
            }
            else
            {
                _command[_head.Length] = _command[_head.Length + 1] = 0x00;
            }

            // Must follow the length bytes, because MakeChecksum reads them back to find the
            // checksum slot.
            this.MakeChecksum(_command);
            _command[data.Length + 7] = 0x0d;
            _command[data.Length + 8] = 0x0a;

            return _command;
        }

        /// <summary>
        /// XORs the bytes from index 2 up to, but not including, the checksum slot, so both '$'
        /// bytes are left out. For "$$MH" with payload {1}: 'M' ^ 'H' ^ 0x01 ^ 0x00 ^ 0x01 = 0x05.
        /// </summary>
        private Byte GetChecksum(byte[] buf)
        {
            Byte checksum = 0;
            ushort uCmdLength = (ushort)(GetCommandLength(buf, 0) - 1);
            if (uCmdLength - 1 < 0 || uCmdLength - 1 > buf.Length)
                return 0;
            for (int i = (int)(2); i < uCmdLength; i++)
            {
                checksum ^= (byte)buf[i];
            }
            return checksum;
        }
        /// <summary>
        /// Writes the checksum at index n+6 (stored length plus 7, minus 1) and returns n+7. It
        /// returns 0 without writing when the stored length plus 6 exceeds buf.Length.
        /// </summary>
        private ushort MakeChecksum(byte[] buf)
        {
            ushort uCmdLength = GetCommandLength(buf, 0);

            if (uCmdLength - 1 < 0 || uCmdLength - 1 > buf.Length)
                return 0;

            buf[uCmdLength - 1] = this.GetChecksum(buf);

            return uCmdLength;
        }
        /// <summary>
        /// Length without CR LF: the little-endian payload length from bytes start+4 and start+5,
        /// plus 7. Example: bytes 0x2C, 0x01 give 300 + 7 = 307.
        /// </summary>
        private ushort GetCommandLength(byte[] buf, int start)
        {
            ushort uLength = (ushort)(buf[start + 4] + buf[start + 5] * 256 + 7);
            return uLength;
        }
        private ushort GetCommandLength(List<byte> buf, int start)
        {
            ushort uLength = (ushort)(buf[start + 4] + buf[start + 5] * 256 + 7);
            return uLength;
        }

        /// <summary>
        /// base.StartPolling runs first. Here, the active flag is set only when the device is
        /// connected and not yet polling, which also clears the timeout flag and activates GPSPort
        /// listeners.
        /// </summary>
        public override void StartPolling(GPSPollingRequest polReq)
        {
            base.StartPolling(polReq);
            if (m_bConnected && !m_bPollingActive)
            {
                m_bTimeout = false;
                m_bPollingActive = true;

                if (m_Port != null && m_Port is GPSPort)
                {
                    ((GPSPort)m_Port).ActivateGPSListeners();
                }
            }
            try
            {
                // StartLogNMEA returns at once once logging is configured, so repeated starts do
                // not resend the setup. The NTRIP link is opened only when none exists yet.
                if (m_bConnected && m_Port != null && m_bOpenPort)
                {
                    // Start Logging
                    this.StartLogNMEA(GPSPollingRequest.prStandard);

                    if (GPSProfile.RTKSettings.RTKDevice == RTKDevice.rtkGPRSExternal && m_ntrip == null)
                    {
                        ConnectGPRS();
                    }
                    m_bPollingActive = true;
                }
            }
            catch (System.Exception )
            {
                // Any failure here drops both the connection and polling flags.
                m_bConnected = false;
                m_bPollingActive = false;
            }
            // The port timeout starts whether the setup above ran, was skipped or failed.
            if (m_Port != null)
                m_Port.StartTimeout();
        }
        public override void StopPolling()
        {
            try
            {
                // The polling flag is cleared only for an open, connected port that has not timed
                // out; base.StopPolling is still called afterwards.
                if (m_Port != null && m_bOpenPort && !m_bTimeout && m_bConnected)
                {
                    m_bPollingActive = false;
                }
            }
            catch (System.Exception )
            {
                m_bConnected = false;
                m_bPollingActive = false;
            }
            base.StopPolling();
        }

        private void StartLogNMEA(GPSPollingRequest polReq)
        {
            if (m_Port == null)
                return;

            // bLoggingNMEA is set only after the whole sequence is sent, so a call that found the
            // port closed leaves it false and a later call repeats the full setup.
            if (!bLoggingNMEA)
            {
                m_bConfiguring = true;

                try
                {
                    if (m_bConnected && m_Port != null && m_bOpenPort)
                    {
                        this.SendSvCommand();

                        this.SetAutoRequestMode(true);

                        // UNLOGALL clears earlier logs; each message is then scheduled at a period
                        // of 1 and followed by saveconfig.
                        m_Port.SendCommand("UNLOGALL" + Common.CR);

                        m_Port.SendCommand(string.Format("log refstationb ontime {0}", 1) + Common.CR);
                        m_Port.SendCommand("saveconfig" + Common.CR);
                        m_Port.SendCommand(string.Format("log gpgsa ontime {0}", 1) + Common.CR);
                        m_Port.SendCommand("saveconfig" + Common.CR);
                        m_Port.SendCommand(string.Format("log gpgsv ontime {0}", 1) + Common.CR);
                        m_Port.SendCommand("saveconfig" + Common.CR);
                        m_Port.SendCommand(string.Format("log gpgga ontime {0}", 1) + Common.CR);
                        m_Port.SendCommand("saveconfig" + Common.CR);
                        m_Port.SendCommand(string.Format("log gpgst ontime {0}", 1) + Common.CR);
                        m_Port.SendCommand("saveconfig" + Common.CR);
                        m_Port.SendCommand(string.Format("log bestposb ontime {0}", 1) + Common.CR);
                        m_Port.SendCommand("saveconfig" + Common.CR);
                        m_Port.SendCommand(string.Format("log gprmc ontime {0}", 1) + Common.CR);
                        m_Port.SendCommand("saveconfig" + Common.CR);
                        m_Port.SendCommand(string.Format("log gpzda ontime {0}", 1) + Common.CR);
                        m_Port.SendCommand("saveconfig" + Common.CR);
                        m_Port.SendCommand(string.Format("log TrackStatb ontime {0}", 1) + Common.CR);
                        m_Port.SendCommand("saveconfig" + Common.CR);

                        // StartPolling, this method's only caller here, passes prStandard.
                        this.m_pollRequest = polReq;
                        this.bLoggingNMEA = true;
                    }
                }
                catch (System.Exception)
                {
                    // Once m_bConnected is cleared, later StartLogNMEA calls send nothing.
                    m_bConnected = false;
                }
                finally
                {
                    m_bConfiguring = false;
                }
            }
        }

        /// <summary>
        /// Does nothing while disconnected, so bLoggingNMEA then stays true.
        /// </summary>
        private void StopLogNMEA()
        {
            if (m_bConnected)
            {
                if (m_Port != null)
                    m_Port.SendCommand("UNLOGALL" + Common.CR);

                this.bLoggingNMEA = false;
            }
        }

        /// <summary>
        /// Any existing NTRIP stream is stopped before a new one opens with the parser's last GGA
        /// sentence; other RTK settings return false without acting.
        /// </summary>
        public override bool ConnectGPRS()
        {
            if (GPSProfile.RTKSettings.RTKDevice == RTKDevice.rtkGPRSExternal)
            {
                DisconnectGPRS();

                string sGGA = m_nmeaparser.LastGGA;
                return OpenNTRIPConnection(sGGA);
            }
            return false;
        }
        public override void DisconnectGPRS()
        {
            if (GPSProfile.RTKSettings.RTKDevice == RTKDevice.rtkGPRSExternal)
            {
                StopReceiveNTRIPCorrections();
            }
        }
        public override bool IsConnectedGPRS()
        {
            return (GPSProfile.RTKSettings.RTKDevice == RTKDevice.rtkGPRSExternal &&
                IsReceivingNTRIPCorrections());
        }

        /// <summary>
        /// A non-empty block gets the byte 2 in front and is framed as $$GI. For 100 bytes the
        /// payload is 101 bytes and the frame 110, with length bytes 101 and 0.
        /// </summary>
        protected override void ntrip_OnCorrections(byte[] buffer)
        {
            if (buffer.Length != 0)
            {
                byte[] _data = new byte[buffer.Length + 1];
                _data[0] = (byte)2;
                buffer.CopyTo(_data, 1);
                byte[] _sendbytes = this.ConstructCommand("$$GI", _data);
                if (m_Port != null)
                {
                    m_Port.SendData(_sendbytes);
                    m_Port.SendCommand(string.Empty);
                }
            }
        }
        protected override string ntrip_OnRequestGGA()
        {
            return m_nmeaparser.LastGGA;
        }
        protected override void ntrip_OnReconnecting()
        {
            GPSReconnecting();
        }
        /// <summary>
        /// The list and the last error are cleared first, so old entries are gone even when nothing
        /// is downloaded. The result is true only if at least one mountpoint was added.
        /// </summary>
        public override bool GetMountpointList(bool bFullSetup, List<Mountpoint> lst, bool bFastMode)
        {
            lst.Clear();
            m_sLastErrorMessage = "";
            if (GPSProfile.RTKSettings.RTKDevice == RTKDevice.rtkGPRSExternal)
            {
                DownloadNTRIPMountpointsList(lst);
            }
            return lst.Count > 0;
        }
    }
}
