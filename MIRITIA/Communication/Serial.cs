/*
 * Abstract base for a byte-stream port that turns writes into request and answer exchanges over a
 * subclass's transport. A waiting send sets the busy and waiting flags, calls the subclass's
 * WriteData, starts a timer and polls every 100 ms. The wait ends when ProcessDataReceived has
 * gathered a complete answer, when the timer fires, when Abort2 raises the abort flag, or when
 * Connected turns false. Data that arrives while no send is busy goes to OnReceivedData instead.
 * Flags shared between the caller, receive and timer threads each sit behind their own lock, and
 * all traffic can be logged with timestamps to a file opened in the constructor.
 */
using System;
using System.IO;
using System.Timers;
using System.Text;
using System.ComponentModel;

using Android.Content;
using Android.OS;
using Java.Lang;

using MIRITIA.Core;
using StringConverter = MIRITIA.Core.StringConverter;
using MIRITIA.CoreAndroid;

namespace MIRITIA.Communication
{
    /// <summary>
    /// Subclasses supply the transport through WriteData, Open, Close, Port and IsOpen.
    /// ProcessDataReceived is the only place the answer buffer is filled, so received chunks are
    /// expected to be passed to it.
    /// </summary>
    public abstract class Serial
    {
        #region Const
        /// <summary>
        /// Starting capacity of the answer buffer, which ProcessDataReceived enlarges when an
        /// answer outgrows it.
        /// </summary>
        private const int BUFFER_SIZE = 1024;
        #endregion

        #region Constructor
        public Serial(Context context)
        {
            m_context = context;
            // OpenLogFile also sets m_dtStart, the reference time for every log timestamp.
            OpenLogFile();
            m_IsOpen = false;
            m_bConnected = false;
            m_bDisposed = false;
            m_iInputLength = 0;
            m_bSendBusy = false;
            m_bWaitingAnswer = false;
            m_bAbort = false;
            m_btInput = new byte[BUFFER_SIZE];
            m_bTimeout = false;

            m_iTimeout = 5; // default: 5 seconds
            m_iSavedTimeout = 0;
            m_tmTimeout = new System.Timers.Timer();
            // Seconds are converted to the timer's milliseconds, so the default gives 5000 ms.
            m_tmTimeout.Interval = m_iTimeout * 1000;
            m_tmTimeout.Enabled = false;
            m_tmTimeout.Elapsed += new ElapsedEventHandler(this.tmTimeout_Tick);

            OnReceivedData = null;
            OnTimeout = null;
            OnCheckEndReceive = null;
            OnSendOut = null;
        }

        /// <summary>
        /// The m_bDisposed guard makes a second call do nothing. After disposal the timer is null:
        /// StopTimeout still works because it checks for null, while StartTimeout and the
        /// TimeoutLength setter use the timer directly.
        /// </summary>
        public virtual void Dispose(bool bFinalDispose)
        {
            if (!m_bDisposed)
            {
                if (m_swLogFile != null)
                {
                    m_swLogFile.Close();
                }
                m_tmTimeout.Dispose();
                m_tmTimeout = null;
                m_bDisposed = true;
            }
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// The handler gets the whole answer gathered so far and returns true once it is complete;
        /// with no handler attached, the first chunk counts as the complete answer.
        /// </summary>
        public delegate bool EventHandler_OnCheckEndReceive(byte[] data, int iLength);
        public event EventHandler_OnCheckEndReceive OnCheckEndReceive;
        
        /// <summary>
        /// Raised with the single received chunk only, not the gathered buffer.
        /// </summary>
        public delegate void EventHandler_OnReceivedData(byte[] data, int iLength);
        public event EventHandler_OnReceivedData OnReceivedData;

        /// <summary>
        /// Raised from the timer's thread through DoOnTimeOut.
        /// </summary>
        public delegate void EventHandler_OnTimeout();
        public event EventHandler_OnTimeout OnTimeout;

        /// <summary>
        /// Raised through SendOutCallback, which subclasses call.
        /// </summary>
        public delegate void EventHandler_OnSendOut();
        public event EventHandler_OnSendOut OnSendOut;

        public virtual event EventHandler OnConnectionLost;
        #endregion

        #region Protected fields
        protected const string TAG = "Serial";
        protected const bool Debug = false; 

        protected bool m_IsOpen;
        /// <summary>
        /// Kept volatile and also guarded by m_lckConnected through the Connected property.
        /// </summary>
        protected volatile bool m_bConnected;
        protected bool m_bDisposed;
        protected bool m_bSendBusy;
        protected bool m_bWaitingAnswer;

        /// <summary>
        /// Count of valid bytes at the start of m_btInput for the answer being gathered.
        /// </summary>
        protected int m_iInputLength;

        /// <summary>
        /// ProcessDataReceived may replace this with a larger array, so a reference to it can go
        /// stale.
        /// </summary>
        protected byte[] m_btInput;

        /// <summary>
        /// Each flag property takes its own lock, so the loop conditions that test several flags
        /// read them one at a time rather than as one atomic step.
        /// </summary>
        private object m_lckConnected = new object();
        private object m_lckSendBusy = new object();
        private object m_lckWaitingAnswer = new object();
        private object m_lckAbort = new object();
        private object m_lckTimeout = new object();
        protected Context m_context; 
        #endregion

        #region Private fields
        private bool m_bAbort;
        private bool m_bTimeout;

        // timeout
        private int m_iTimeout;
        /// <summary>
        /// Zero means no timeout is saved; SetTimeoutTemporary and ResetTimeout use this.
        /// </summary>
        private int m_iSavedTimeout;
        private System.Timers.Timer m_tmTimeout;

        private DateTime m_dtStart;
        private StreamWriter m_swLogFile;

        /// <summary>
        /// Stored and returned through AutoReconnect; nothing else in this class reads it.
        /// </summary>
        protected bool m_bAutoReconnect = false; 
        #endregion

        #region Abstract methods		
        /// <summary>
        /// Write data to the port.
        /// </summary>
        /// <param name="sendData">Data to send.</param>
        /// <param name="bWaitResponse">Should the caller expect a response?</param>
        public abstract void WriteData(byte[] sendData, bool bWaitResponse);

        public abstract bool Open(CommSettings comm);

        /// <summary>
        /// Close port and stop all threads
        /// </summary>
        public abstract void Close();

        /// <summary>
        /// Get port and device properties
        /// </summary>
        public abstract PortType Port { get; }
        public abstract bool IsOpen { get; } 
        #endregion

        #region Property
        public bool AutoReconnect
        {
            get
            {
                return m_bAutoReconnect;
            }
            set
            {
                m_bAutoReconnect = value;
            }
        }

        /// <summary>
        /// Raised by Abort2 to end a wait; SendData clears it after its wait ends and Abort clears
        /// it on exit.
        /// </summary>
        public bool IsAbort
        {
            get
            {
                lock (m_lckAbort)
                {
                    return m_bAbort;
                }
            }

            set
            {
                lock (m_lckAbort)
                {
                    m_bAbort = value;
                }

            }
        }

        /// <summary>
        /// Set by the timer tick and cleared by StopTimeout, which StartTimeout calls first.
        /// </summary>
        public bool IsTimeout
        {
            get
            {
                lock (m_lckTimeout)
                {
                    return m_bTimeout;
                }
            }

            set
            {
                lock (m_lckTimeout)
                {
                    m_bTimeout = value;
                }

            }
        }

        /// <summary>
        /// This field will be True once a command has been send and until a response arrives
        /// </summary>
        public bool IsWaitingAnswer
        {
            set
			{
                lock (m_lckWaitingAnswer)
                {
                    m_bWaitingAnswer = value;
                }
			}

            get 
            {
                lock (m_lckWaitingAnswer)
                {
                    return m_bWaitingAnswer;
                }
            }
        }

        /// <summary>
        /// This field will be True once a command has been send and until a response arrives. That means that no other command can be send until the uCAN responds.
        /// </summary>
        public bool IsBusy
		{
            set
			{
                lock (m_lckSendBusy)
                {
                    m_bSendBusy = value;
                }
			}

            get 
            {
                lock (m_lckSendBusy)
                {
                    return m_bSendBusy;
                }
            }
		}

        /// <summary>
        /// Indicates if the unit is already connected
        /// </summary>
        public bool Connected
        {
            set
            {
                lock (m_lckConnected)
                {
                    m_bConnected = value;
                }
            }

            get
            {
                lock (m_lckConnected)
                {
                    return m_bConnected;
                }
            }
        }
        #endregion

        #region Abort
        /// <summary>
        /// Sets no flag itself: it blocks, polling every 50 ms, until a pending exchange ends by
        /// answer, timeout or abort flag. Thread resolves to Java.Lang.Thread here, so an interrupt
        /// during the sleep throws and the catch ends the wait early.
        /// </summary>
        public void Abort()
        {
            if (IsWaitingAnswer && Connected)
            {
                // Not finished and not aborted. We should abort
                WriteLogFile("Abort IN");

                while (IsWaitingAnswer && !IsTimeout && !IsAbort)
                {
                    try
                    {
                        Thread.Sleep(50);
                    }
                    catch
                    {
                        break;
                    }
                }

                WriteLogFile("Abort OUT");
            }

            // Both flags are cleared even when nothing was pending, so a following waiting send is
            // accepted.
            IsAbort = false;
            IsBusy = false;
        }

        /// <summary>
        /// Only raises the flag; SendData's loop notices within about 100 ms, stops the timer and
        /// clears the flag.
        /// </summary>
        public void Abort2()
        {
            IsAbort = true;
        }
        #endregion

        #region Send/Receive
        /// <summary>
        /// Send a command and waits for an answer
        /// </summary>
        /// <param name="sData">Command to send</param>
        /// <returns></returns>
        public bool SendCommand(string sData)
        {
            WriteLogFile("TX: " + sData);

            byte[] data = null;
            // A send without a wait, so data stays null.
            return SendData(StringConverter.StringToByteArray(sData), ref data, false);
        }

        public bool SendCommand(string sData, out string sAnswer)
        {
            WriteLogFile("TX: " + sData);

            byte[] data = null;
            if (SendData(StringConverter.StringToByteArray(sData), ref data, true))
            {
                // Success means the wait ended with the answer complete, and the gathered bytes
                // are turned back into text.
                sAnswer = StringConverter.ByteArrayToString(data, data.Length);
                return true;
            }
            else
            {
                sAnswer = "";
                return false;
            }
        }

        public bool SendCommand(string sData, out string sAnswer, out byte[] bufferData)
        {
            WriteLogFile("TX: " + sData);

            byte[] data = null;
            if (SendData(StringConverter.StringToByteArray(sData), ref data, true))
            {
                sAnswer = StringConverter.ByteArrayToString(data, data.Length);
                bufferData = new byte[data.Length];
                Buffer.BlockCopy(data, 0, bufferData, 0, data.Length);
                return true;
            }
            else
            {
                sAnswer = "";
                // On failure the caller gets an empty array rather than null, so Length is always
                // readable.
                bufferData = new byte[0];
                return false;
            }
        }

        /// <summary>
        /// Send data directly to a port without doing any anything more.
        /// </summary>
        /// <param name="sendData">Data to send</param>
        public void SendDataDirect(byte[] sendData)
        {
            // Skips logging, flags and the timer entirely, so no exchange state changes.
            this.WriteData(sendData, false);
        }

        /// <summary>
        /// Sends data without doing anything more. No response needed.
        /// </summary>
        /// <param name="sendData"></param>
        public bool SendData(byte[] sendData)
        {
            byte[] data = null;
            return SendData(sendData, ref data, false);
        }

        /// <summary>
        /// Send data to the port and wait for a response.
        /// </summary>
        /// <param name="sendData">Data to send.</param>
        /// <param name="receivedData"></param>        
        public bool SendData(byte[] sendData, ref byte[] receivedData)
        {
            return SendData(sendData, ref receivedData, true);
        }

        /// <summary>
        /// Send data to the port and wait for a response.
        /// </summary>
        /// <param name="sendData">Data to send.</param>
        /// <param name="receivedData">Answer received</param>
        /// <param name="bWaitResponse">Wait for a response?</param>
        private bool SendData(byte[] sendData, ref byte[] receivedData, bool bWaitResponse)
        {
            // Without a wait, the result is true unless WriteData throws a SystemException. With a
            // wait, it is false if another waiting send holds IsBusy, and otherwise true only when
            // the answer completed before a timeout, an abort or loss of Connected.
            bool bRet = false;

            if (!bWaitResponse)
            {
                try
                {
                    // IsBusy is cleared before the write so that any reply to a send without a
                    // wait is passed to OnReceivedData instead of being gathered as an answer.
                    // While another thread waits for an answer, IsBusy and the input are left
                    // to that wait.
                    if (!IsWaitingAnswer)
                        IsBusy = false;
                    WriteData(sendData, false);
                    if (!IsBusy)
                        m_iInputLength = 0;
                    bRet = true;
                }
                catch (SystemException ex)
                {
                    // Clears all exchange state so a later waiting send is not refused, then
                    // returns false.
                    WriteLogFile("Error - SendData: " + ex.Message);

                    // Safety timeout is done and specified here, since a SystemException should indicate that the Serialport is "dead"  
                    StopTimeout();
                    IsWaitingAnswer = false;
                    m_iInputLength = 0;
                    IsBusy = false;
                }
            }
            else
            {
                // A second waiting send while one is in progress is refused and returns false
                // without writing.
                if (!IsBusy)
                {
                    // Let's go!
                    IsBusy = true;

                    try
                    {
                        // The input length is reset before the wait starts, so a reply chunk
                        // handled while WriteData is still running is kept.
                        m_iInputLength = 0;
                        IsWaitingAnswer = true;
                        // The timer starts only after WriteData returns, so time spent writing
                        // does not count toward the timeout.
                        WriteData(sendData, IsWaitingAnswer);
                        StartTimeout();

                        // With the default 5 s timeout this polls about 50 times before the timer
                        // ends the loop. If Connected is false the loop never runs, and the send
                        // fails unless the answer already completed during WriteData.
                        while (IsWaitingAnswer && Connected && !IsTimeout && !IsAbort)
                        {
                            SystemClock.Sleep(100);
                        }

                        // The abort flag is cleared so the next send is not cut short at once;
                        // StopTimeout also clears IsTimeout.
                        if (IsTimeout || IsAbort)
                        {
                            StopTimeout();
                            IsAbort = false;
                        }

                        // Tested after the timeout handling, so an answer completed in the same
                        // moment the timer fired still counts as success.
                        if (!IsWaitingAnswer)
                        {
                            try
                            {
                                // Copies only the m_iInputLength valid bytes; the buffer itself
                                // may be larger.
                                receivedData = new byte[m_iInputLength];
                                Buffer.BlockCopy(m_btInput, 0, receivedData, 0, m_iInputLength);
                            }
                            catch (System.Exception err)
                            {
                                WriteLogFile("SendData ERROR:" + err.Message);
                            }

                            IsBusy = false;
                            bRet = true;
                        }

                        // IsWaitingAnswer is cleared here while IsBusy stays set until the finally
                        // block, so a chunk arriving in between is dropped by ProcessDataReceived.
                        // Chunks after that go to OnReceivedData.
                        StopTimeout();
                        IsWaitingAnswer = false;
                        m_iInputLength = 0;
                    }
                    catch (Java.Lang.SecurityException)
                    {
                        // Returns false; any other exception still propagates, but only after the
                        // finally block clears IsBusy.
                        StopTimeout();
                        IsWaitingAnswer = false;
                        m_iInputLength = 0;
                    }
                    finally
                    {
                        // Clears IsBusy on every exit path, so a thrown exception cannot leave
                        // later waiting sends refused.
                        IsBusy = false;
                    }
                }
                else
                {
                    WriteLogFile("Error - SendData: REFUSED!");
                }
            }

            return bRet;
		}

        /// <summary>
        /// Method for waiting for answer. Not used in this version
        /// </summary>
        /// <param name="sAnswer"></param>
        /// <returns></returns>
        public bool WaitAnswer(out string sAnswer)
        {
            // Always reports no answer with an empty string.
            sAnswer = "";
            return false;
        }
        #endregion

        #region Process answer
        /// <summary>
        /// Checks if all data has been received
        /// </summary>
        /// <param name="receivedData"></param>
        /// <param name="iLength"></param>
        public void ProcessDataReceived(byte[] receivedData, int iLength)
        {
            // Every chunk is logged before routing, including ones that end up dropped.
            WriteLogFile("RX: ", receivedData, iLength);

            // There are three routes: busy and waiting appends to the answer, busy but not waiting
            // drops the chunk, and not busy hands it to OnReceivedData.
            if (IsBusy)
            {
                // We are busy, we are waiting for a response
                if (IsWaitingAnswer)
                {
                    try
                    {
                        // Example: with a 1024-byte buffer holding 1000 bytes, a 100-byte chunk
                        // gives 1100 > 1024, so a 2200-byte buffer is made and the old contents
                        // are copied in first.
                        if ((m_iInputLength + iLength) > m_btInput.Length)
                        {
                            byte[] tmp = (byte[])m_btInput.Clone();
                            m_btInput = new byte[(m_iInputLength + iLength) * 2];
                            tmp.CopyTo(m_btInput, 0);
                        }

                        Buffer.BlockCopy(receivedData, 0, m_btInput, m_iInputLength, iLength);
                        m_iInputLength += iLength;

                        if (OnCheckEndReceive != null)
                        {
                            // Runs on the thread that delivered the chunk; a false return keeps
                            // SendData waiting for more chunks.
                            IsWaitingAnswer = !OnCheckEndReceive(m_btInput, m_iInputLength);
                        }
                        else
                        {
                            IsWaitingAnswer = false;
                        }
                    }
                    catch (System.Exception err)
                    {
                        // After an exception, IsWaitingAnswer stays true, so the waiting send
                        // normally runs on until the timeout.
                        WriteLogFile("ProcessDataReceived ERROR:" + err.Message);
                    }
                } // else We don't want any answer. Just ignore it
            }
            else
            {
                // We are receiving something, but no one is waiting for it.
                if (OnReceivedData != null)
                {
                    OnReceivedData(receivedData, iLength);
                }

                // Resets the count so a later waiting send starts from an empty buffer.
                m_iInputLength = 0;
            }
        }

        /// <summary>
        /// For subclasses to call once data has gone out, which raises OnSendOut if it has
        /// subscribers.
        /// </summary>
        protected void SendOutCallback()
        {
            if (OnSendOut != null)
            {
                OnSendOut();
            }
        }
        #endregion

        #region Timeout
        public void StartTimeout()
        {
            // Stopping first restarts the full interval and clears any IsTimeout left from an
            // earlier wait.
            StopTimeout();
            m_tmTimeout.Start();
        }

        public void StopTimeout()
        {
            IsTimeout = false;
            if (m_tmTimeout != null)
            {
                m_tmTimeout.Stop();
            }
        }

        /// <summary>
        /// Runs on a timer thread. System.Timers.Timer repeats by default, so until StopTimeout is
        /// called it logs and raises OnTimeout again on each interval.
        /// </summary>
        private void tmTimeout_Tick(object sender, System.EventArgs e)
        {
            WriteLogFile("TIMEOUT!");

            IsTimeout = true;

            DoOnTimeOut();
        }

        /// <summary>
        /// Virtual so a subclass can add its own timeout handling; the base only raises OnTimeout.
        /// </summary>
        protected virtual void DoOnTimeOut()
        {
            // Attach user callback if defined
            if (OnTimeout != null)
            {
                OnTimeout();
            }
        }

        /// <summary>
        /// In seconds; values of zero or below are ignored, and a value of 8 sets the timer
        /// interval to 8000 ms.
        /// </summary>
        public int TimeoutLength
        {
            get
            {
                return m_iTimeout;
            }
            set
            {
                if (value > 0)
                {
                    m_iTimeout = value;
                    m_tmTimeout.Interval = m_iTimeout * 1000;
                }
            }
        }

        /// <summary>
        /// Only the first temporary change saves the original value. Example: from 5, calling it
        /// with 20 saves 5, calling it with 30 keeps 5 saved, and ResetTimeout then restores 5.
        /// </summary>
        public void SetTimeoutTemporary(int iTimeout)
        {
            if (iTimeout > 0)
            {
                if (m_iSavedTimeout == 0)
                {
                    m_iSavedTimeout = TimeoutLength;
                }
                TimeoutLength = iTimeout;
            }
        }

        public void ResetTimeout()
        {
            // Does nothing when no temporary timeout is in effect.
            if (m_iSavedTimeout > 0)
            {
                TimeoutLength = m_iSavedTimeout;
                m_iSavedTimeout = 0;
            }
        }

        #endregion

        #region Log
        private void OpenLogFile()
        {
            // Logging stays off when LogManager is inactive, the SD card is not mounted, or
            // creating the file throws.
            if (LogManager.Active)
            {
                m_swLogFile = null;
                m_dtStart = DateTime.Now;

                try
                {
                    if (FileUtils.IsSDCardMounted())
                    {
                        // Open log file
                        var sPath = LogManager.LogPath;
                        // The file is named COMLOG- followed by the date and time as
                        // yyyyMMdd_HHmmss, and passing false as the append flag makes it a new
                        // file each time.
                        m_swLogFile = new StreamWriter(sPath + "COMLOG-" + DateTime.Now.Year.ToString() +
                                                      DateTime.Now.Month.ToString().PadLeft(2, '0') + DateTime.Now.Day.ToString().PadLeft(2, '0') + "_" +
                                                      DateTime.Now.Hour.ToString().PadLeft(2, '0') + DateTime.Now.Minute.ToString().PadLeft(2, '0') + DateTime.Now.Second.ToString().PadLeft(2, '0') + ".txt", false);
                    }
                }
                catch
                {
                    m_swLogFile = null;
                }
            }
        }

        public void WriteLogFile(string sPrefix, byte[] data, int iL)
        {
			// Encoding.ASCII turns bytes above 127 into '?', so the log shows raw binary only
			// approximately.
			WriteLogFile(sPrefix + Encoding.ASCII.GetString(data, 0, iL));
        }

        public void WriteLogFile(string sMsg)
        {
            if (LogManager.Active && m_swLogFile != null)
            {
				// Find control chars
				string s = "";
				// Characters below a space are written as their code in angle brackets, so CR LF
				// becomes <13><10>.
				for (int i = 0; i < sMsg.Length; i++)
                {
					if (sMsg[i] < ' ')
					{
						s = s + "<" + ((int)sMsg[i]).ToString() + ">";
					}
					else
					{
						s = s + sMsg[i];
					}
				}

				var ts = DateTime.Now.Subtract(m_dtStart);
				
				// Prefixes seconds since the log was opened, with three decimals and zero-padded
				// to eight characters, so 1.5 s is written as 0001.500.
				m_swLogFile.WriteLine((ts.TotalMilliseconds / 1000.0).ToString("F3").PadLeft(8, '0') + " - " + s);
				// Flushing after each line keeps the file complete up to the last entry if the
				// process stops.
				m_swLogFile.Flush();
            }
        }
        #endregion

        #region Reconnect
		/// <summary>
		/// The base reports that no reconnect happened; subclasses that can reconnect override
		/// this.
		/// </summary>
		public virtual bool Reconnect()
		{
			return false;
		}

		/// <summary>
		/// Does nothing by default, for subclasses that override Reconnect to cancel an attempt in
		/// progress.
		/// </summary>
		public virtual void AbortReconnect()
		{

		}
		#endregion
	}
}
