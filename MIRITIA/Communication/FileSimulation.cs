/*
 * Replays an Android asset file as if it were serial input. Open resets the state, opens the asset
 * named by comm.FileSimulator and starts a 250 ms timer. On each tick, one line is read, a CR is
 * appended, and the result goes to ProcessDataReceived as bytes. At end of file, the asset is
 * reopened so playback loops. Close stops the timer and releases the reader, and WriteData
 * discards outgoing data.
 */
using System;
using System.IO;
using System.Timers;
using System.ComponentModel;

using Android.Content;

using MIRITIA.Core;
using StringConverter = MIRITIA.Core.StringConverter;

namespace MIRITIA.Communication
{
    public class FileSimulation: Serial
    {
        private string                  m_FileName;
        /// <summary>
        /// Tick interval in milliseconds, as used by Timer.Interval; Open sets it to 250.
        /// </summary>
        private int                     m_ReadFeq;
        private StreamReader            m_srFile = null;
        private System.Timers.Timer     m_Timer = null;


        #region Public methods

        public FileSimulation(Context context): base(context)
        {
            m_IsOpen = false;
            m_bConnected = false;
            IsWaitingAnswer = false;
            m_FileName = "";
            m_ReadFeq = 0;
            m_srFile = null;
            // The single timer is reused across every Open and Close; only Dispose releases it.
            m_Timer = new System.Timers.Timer();
            m_bDisposed = false;
        }

        ~FileSimulation()
        {
            Dispose(false);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="bFinalDispose"></param>
        public override void Dispose(Boolean bFinalDispose)
        {
            // Guard so that later calls, including the finalizer's after an explicit Dispose, do
            // nothing.
            if (!m_bDisposed)
            {
                m_IsOpen = false;

                Close();

                m_Timer.Dispose();

                m_bDisposed = true;
            }
        }

        /// <summary>
        /// Open simulation file
        /// </summary>
        /// <returns></returns>
        public override bool Open(CommSettings comm)
        {
            bool bRet = false;

            //  close previous if was open
            Close();

            m_FileName = comm.FileSimulator;
            m_ReadFeq = 250;
            m_Timer.Interval = m_ReadFeq;

            try
            {
                // If the asset cannot be opened, the catch returns false with the timer not
                // started and m_IsOpen false.
                m_srFile = new StreamReader(m_context.Assets.Open(m_FileName));
                m_IsOpen = true;
                // Removing before adding keeps one handler attached when Open runs again, so each
                // tick reads one line rather than one per earlier Open.
                m_Timer.Elapsed -= Timer_Elapsed;
                m_Timer.Elapsed += Timer_Elapsed;
                m_Timer.Start();
                bRet = true;

                m_bConnected = true;
            }
            catch
            {
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// Close connection
        /// </summary>
        public override void Close()
        {
            m_IsOpen = false;
            m_bConnected = false;
            IsWaitingAnswer = false;
            m_Timer.Stop();
            if (m_srFile != null)
            {
                m_srFile.Close();
                m_srFile.Dispose();
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Timer to simulate the reception with the given frequency(m_ReadFeq)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Any exception in a tick is swallowed, so later ticks still fire.
            try
            {
                String line = m_srFile.ReadLine();
                if (line != null)
                {
                    line += StringConverter.CR;
                    // The length includes the appended CR, so "ABC" is passed with length 4.
                    ProcessDataReceived(StringConverter.StringToByteArray(line), line.Length);
                }
                else
                {
                    // Restart from the top of the file; if the file is empty, the null line plus
                    // CR sends a lone CR.
                    m_srFile.Close();
                    m_srFile = new StreamReader(m_context.Assets.Open(m_FileName));
                    line = m_srFile.ReadLine();
                    line += StringConverter.CR;
                    ProcessDataReceived(StringConverter.StringToByteArray(line), line.Length);
                }
            }
            catch
            {

            }
        }
        #endregion

        #region Public virtual methods
        /// <summary>
        /// Writes are ignored; the simulation has no peer.
        /// </summary>
        public override void WriteData(byte[] sendData, bool bWaitResponse)
        {
        }

        #endregion

        #region Public properties

        public override bool IsOpen
        {
            get { return m_IsOpen; }
        }

        /// <summary>
        /// Port type
        /// </summary>
        public override PortType Port
        {
            get { return PortType.File; }
        }
        #endregion
    }
}
