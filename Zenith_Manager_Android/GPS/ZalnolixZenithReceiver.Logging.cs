/*
 * Drives data logging on a GNSS receiver by building text commands from platform language tags and
 * sending them with SendSetting or SendQuery, then reading the comma-separated replies by field
 * position. It covers continuous file logging, point occupations, listing and deleting stored
 * files, chunked file download, card presence and memory queries, and power-off. Most command
 * sequences are bracketed by RequestModesON and RequestModesOFF, and OFF is only sent when ON
 * returned true. logFileName carries the active file name between calls. m_bAbort,
 * downloadPollingPaused and the swapped port end-receive handler carry state through downloads and
 * memory queries.
 */
using System;
using MIRITIA.Core;
using static MIRITIA.Communication.Serial;
using System.Collections;
using Zenith_manager_Android.Profile;
using System.IO;
using MIRITIA.Instruments.GPS;
using TNetworkMode = Zenith_manager_Android.Profile.NetworkMode;

namespace Zenith_Manager_Android.GPS
{
    public partial class ZalnolixZenithReceiver : GPS_Nmea
    {
        #region protected methods
        /// <summary>
        /// Ends continuous logging in a fixed order: it resolves the file name, asks for RINEX
        /// conversion when the profile uses a RINEX type, sends the stream-stop command, then
        /// restores navigation subscription and port settings. It always finishes with the base
        /// class and clears logFileName, even when no name could be found.
        /// </summary>
        public override void StopFileLogging()
        {
            // If no name was kept from the start of logging, the receiver is queried for it; an
            // empty result skips every receiver command below.
            if (logFileName.Length == 0)
            {
                logFileName = GetLogFileName();
            }
            if (logFileName.Length > 0)
            {
                bool bFlag = RequestModesON();
                if (m_gpsProfile.GPSSettings.PPFileType == TPPFileType.Rinex2 ||
                    m_gpsProfile.GPSSettings.PPFileType == TPPFileType.Rinex3 ||
                    m_gpsProfile.GPSSettings.PPFileType == TPPFileType.Rinex304)
                {
                    // Files-per-day value: Rinex2 keeps the lngZero tag, Rinex3 uses lngOne, and
                    // Rinex304 uses its own tag only on the two listed models, falling back to
                    // lngZero on the others.
                    string sMaxFilesPerDay = Utils.GetPlatformLanguageTag(TLngTags.lngZero);
                    //Maximum files supported             
                    if (m_gpsProfile.GPSSettings.PPFileType == TPPFileType.Rinex3)
                    {
                        sMaxFilesPerDay = Utils.GetPlatformLanguageTag(TLngTags.lngOne);
                    }
                    else if (m_gpsProfile.GPSSettings.PPFileType == TPPFileType.Rinex304)
                    {
                        if (m_GNSSModel == GNSSModel.ZalnolixZenith16 ||
                            m_GNSSModel == GNSSModel.ZalnolixZenith40)
                        {
                            sMaxFilesPerDay = Utils.GetPlatformLanguageTag(TLngTags.lngRI304MaxFilesPerDay);
                        }
                    }

                    // The file name appears twice in the conversion command, separated by the
                    // comma tag.
                    SendSetting(Utils.GetPlatformLanguageTag(TLngTags.lngRIConvert) +
                                sMaxFilesPerDay +
                                Utils.GetPlatformLanguageTag(TLngTags.lngRIName) + logFileName +
                                Utils.GetPlatformLanguageTag(TLngTags.lngComma) + logFileName +
                                Utils.GetPlatformLanguageTag(TLngTags.lngDoubleQuotationMark));
                }

                bool bMDBFlag = SendSetting(Utils.GetPlatformLanguageTag(TLngTags.lngStreamStopRinex) + logFileName + Utils.GetPlatformLanguageTag(TLngTags.lngStreamStopRinex2));


                if (m_gpsProfile.GPSSettings.PPFileType == TPPFileType.Rinex2 ||
                    m_gpsProfile.GPSSettings.PPFileType == TPPFileType.Rinex3 ||
                    m_gpsProfile.GPSSettings.PPFileType == TPPFileType.Rinex304)
                {
                    // Resetting this parser flag and resubscribing navigation only happen for
                    // RINEX output, after the stream has been stopped.
                    m_nmeaparser.AlrinorPOSPositionGround = false;
                    bool bSubscribeNavFlag = SendSetting(Utils.GetPlatformLanguageTag(TLngTags.lngSubscribeNavBase));
                    SendSetting(Utils.GetPlatformLanguageTag(TLngTags.lngNtripPortSet));
                }

                if (bFlag)
                {
                    RequestModesOFF();
                }
            }
            base.StopFileLogging();
            logFileName = "";
        }

        /// <summary>
        /// Only runs receiver commands if the base class accepts the occupation; otherwise it
        /// returns false with nothing sent.
        /// </summary>
        public override bool StartPointLogging(string sPointName, short iOccTime, double dAntennaHeight)
        {

            if (base.StartPointLogging(sPointName, iOccTime, dAntennaHeight))
            {
                bool bOK = false;
                bool bFlag = RequestModesON();
                try
                {
                    // For RINEX output, the marker name and antenna height go to the receiver
                    // before the start command, so they precede the occupation's data.
                    if ((m_gpsProfile.GPSSettings.PPFileType == TPPFileType.Rinex2 ||
                         m_gpsProfile.GPSSettings.PPFileType == TPPFileType.Rinex3 ||
                         m_gpsProfile.GPSSettings.PPFileType == TPPFileType.Rinex304))
                    {
                        SendSetting(Utils.GetPlatformLanguageTag(TLngTags.lngPntMarker) +
                                               sPointName);
                        // The height is formatted with the tag-supplied format string and the
                        // shared number format, so the decimal separator does not follow the
                        // device locale.
                        SendSetting(Utils.GetPlatformLanguageTag(TLngTags.lngPntHt) +
                            dAntennaHeight.ToString(Utils.GetPlatformLanguageTag(TLngTags.lngStringConvertFormat), StringConverter.nfs.nfi) +
                            Utils.GetPlatformLanguageTag(TLngTags.lngDoubleQuotationMark));
                    }
                    // Only this start command decides the return value; failures of the marker or
                    // height commands are not reported.
                    bOK = SendSetting(Utils.GetPlatformLanguageTag(TLngTags.lngPntLogStart));
                }
                finally
                {
                    if (bFlag)
                    {
                        RequestModesOFF();
                    }
                }
                return bOK;
            }
            return false;
        }

        /// <summary>
        /// Ends an occupation by sending the point name and antenna height with the end command
        /// under a temporary timeout, then lets the base class finish.
        /// </summary>
        public override void StopPointLogging(string sPointName, double dAntennaHeight)
        {
            bool bFlag = RequestModesON();
            try
            {
                // Names longer than 16 characters are cut to their first 16, e.g. a 20-character
                // name keeps characters 0 to 15; the cut name is also what the base class
                // receives.
                if (sPointName.Length > 16)
                {
                    sPointName = sPointName.Substring(0, 16);
                }

                // The end command gets its own timeout, which ResetTimeout restores straight after
                // the send.
                SetTimeoutTemporary(10);
                bool bOk = SendSetting(Utils.GetPlatformLanguageTag(TLngTags.lngPntLogEnd) +
                                        sPointName + Utils.GetPlatformLanguageTag(TLngTags.lngComma) +
                                        dAntennaHeight.ToString(Utils.GetPlatformLanguageTag(TLngTags.lngStringConvertFormat), StringConverter.nfs.nfi)
                                        + Utils.GetPlatformLanguageTag(TLngTags.lngDoubleQuotationMark));
                ResetTimeout();
            }
            finally
            {
                if (bFlag)
                {
                    RequestModesOFF();
                }
            }
            base.StopPointLogging(sPointName, dAntennaHeight);
        }

        #endregion

        /// <summary>
        /// Sends the stop command and always calls the base class, whatever the receiver answered.
        /// </summary>
        public override void AbortPointLogging()
        {
            bool bFlag = SendSetting(Utils.GetPlatformLanguageTag(TLngTags.lngPntLogStop));
            base.AbortPointLogging();
        }

        /// <summary>
        /// Returns the eighth field of the log query reply when the reply has at least ten
        /// comma-separated fields, and an empty string on a failed query or a shorter reply.
        /// </summary>
        public override string GetLogFileName()
        {
            string sResponse;
            string sLogFile = "";
            if (SendQuery(Utils.GetPlatformLanguageTag(TLngTags.lngQueryLog), out sResponse))
            {
                string[] sArray = sResponse.Split(new char[] { ',' });
                if (sArray.Length >= 10)
                {
                    sLogFile = sArray[7];
                }
            }
            return sLogFile;
        }

        /// <summary>
        /// Logging is reported when the third field of the log query reply differs from the lngZero
        /// tag; a failed query reports false.
        /// </summary>
        public override bool IsLoggingData()
        {
            bool bLogging = false;
            string sResponse;
            if (SendQuery(Utils.GetPlatformLanguageTag(TLngTags.lngQueryLog), out sResponse))
            {
                string[] sArray = sResponse.Split(new char[] { ',' });
                if (sArray[2] != Utils.GetPlatformLanguageTag(TLngTags.lngZero))
                {
                    bLogging = true;
                }
            }
            return bLogging;
        }

        public override bool IsFileLogging
        {
            get { return m_bFileLogging; }
        }

        public override bool IsPointLogging
        {
            get { return m_bPointLogging; }
        }

        /// <summary>
        /// Fills lst from a paged listing: the first request uses the lngZero group tag and every
        /// later one the lngOne tag, until the reply marks the last group, has three fields or
        /// fewer, or the query fails.
        /// </summary>
        public override void GetLogFilesList(ArrayList lst, bool bRinex)
        {
            lst.Clear();
            string sType;
            if (bRinex)
            {
                sType = Utils.GetPlatformLanguageTag(TLngTags.lngRinexData);
            }
            else
            {
                sType = Utils.GetPlatformLanguageTag(TLngTags.lngContDataType);
            }
            LogFileData lFData;
            string sResponse;
            string sGroup = Utils.GetPlatformLanguageTag(TLngTags.lngZero);
            bool bLastGroup = false;
            while (!bLastGroup)
            {
                if (SendQuery(Utils.GetPlatformLanguageTag(TLngTags.lngPttList) +
                              sType + Utils.GetPlatformLanguageTag(TLngTags.lngComma) + sGroup, out sResponse))
                {
                    // Fields 0 to 3 are a header with the file count in field 3; each file then
                    // takes five fields, of which the first is skipped. With two files at least 14
                    // fields are needed, and file 1's name sits at 4 + 5 + 1 = 10.
                    string[] arrData = sResponse.Split(new char[] { ',' });
                    if (arrData.Length > 3)
                    {
                        int iFileCount = StringConverter.StringToInt(arrData[3]);
                        // If the reply is shorter than the count requires, that group adds no
                        // files, but paging still continues.
                        if (arrData.Length >= (4 + (iFileCount * 5)))
                        {
                            for (int i = 0; i < iFileCount; i++)
                            {
                                lFData = new LogFileData();
                                lFData.FileName = arrData[4 + (i * 5) + 1];
                                lFData.FileSize = arrData[4 + (i * 5) + 2];
                                // A date field longer than six characters is shown as its first
                                // two and next two characters, e.g. "AABBCCCC" becomes "AA/BB";
                                // shorter values are copied as they are.
                                if (arrData[4 + (i * 5) + 3].Length > 6)
                                {
                                    lFData.FileDateTime = arrData[4 + (i * 5) + 3].Substring(0, 2) + '/' + arrData[4 + (i * 5) + 3].Substring(2, 2);
                                }
                                else
                                {
                                    lFData.FileDateTime = arrData[4 + (i * 5) + 3];
                                }
                                // The time format is chosen by the length of the date field, not
                                // the time field: with a long date, "hhmmss" becomes "hh:mm:ss".
                                if (arrData[4 + (i * 5) + 3].Length > 6)
                                {
                                    lFData.FileDateTime += " " + arrData[4 + (i * 5) + 4].Substring(0, 2) + ":" +
                                                                 arrData[4 + (i * 5) + 4].Substring(2, 2) + ":" +
                                                                 arrData[4 + (i * 5) + 4].Substring(4, 2);
                                }
                                else
                                {
                                    lFData.FileDateTime += " " + arrData[4 + (i * 5) + 4];
                                }
                                int iPos = lst.Add(lFData);
                            }
                        }
                        // The third header field equal to the lngOne tag marks the final group.
                        bLastGroup = (arrData[2] == Utils.GetPlatformLanguageTag(TLngTags.lngOne));
                    }
                    else
                    {
                        bLastGroup = true;
                    }
                    sGroup = Utils.GetPlatformLanguageTag(TLngTags.lngOne);
                }
                else
                {
                    bLastGroup = true;
                }
            }
        }

        /// <summary>
        /// A card counts as present when bit 0x10 of the media flag field is set, e.g. flag 0x12
        /// gives true and 0x02 gives false; replies with fewer than three fields give false.
        /// </summary>
        public override bool IsSDCardPresent()
        {
            string sResponse;
            if (SendQuery(Utils.GetPlatformLanguageTag(TLngTags.lngMedia), out sResponse))
            {
                //!OK,!MEDIA,17*256+2,SYS_CPU_CARD,SYS_CPU_CARD_CYC_SIZE,SYS_CPU_CARD_CYC_FREE*
                string[] sArray = sResponse.Split(new char[] { ',' });
                if (sArray.Length >= 3)
                {
                    int iFlag = Convert.ToInt32(sArray[2]);
                    return (0x10 == (iFlag & 0x10));
                }
                else return false;
            }
            else return false;
        }

        /// <summary>
        /// Deletion of a RINEX or continuous-data file, with the result of the receiver command as
        /// the return value.
        /// </summary>
        public override bool DeleteLogFile(string sLogFile, bool bRinex)
        {
            string sType;
            if (bRinex)
            {
                sType = Utils.GetPlatformLanguageTag(TLngTags.lngRinexData);
            }
            else
            {
                sType = Utils.GetPlatformLanguageTag(TLngTags.lngContDataType);
            }
            if (SendSetting(Utils.GetPlatformLanguageTag(TLngTags.lngPttDelete) + sType +
                            Utils.GetPlatformLanguageTag(TLngTags.lngRIName) + sLogFile))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends the RTK disconnect command and clears both download-related flags before a
        /// transfer begins.
        /// </summary>
        public void BeginDownloadLogFile()
        {
            SendSetting(Utils.GetPlatformLanguageTag(TLngTags.lngRTKDisconnect));
            downloadPollingPaused = false;
            isDownloadPending = false;
        }

        /// <summary>
        /// Resolves sLogFile against sPath, or against the current directory when sPath is null or
        /// empty, and returns null when the resolved path does not lie under that folder, e.g. a
        /// name such as "..\x" gives null.
        /// </summary>
        private static string GetLocalLogFilePath(string sPath, string sLogFile)
        {
            string sBase = Path.GetFullPath(string.IsNullOrEmpty(sPath) ? "." : sPath);
            string sFull = Path.GetFullPath(Path.Combine(sBase, sLogFile));
            string sPrefix = sBase.EndsWith(Path.DirectorySeparatorChar.ToString()) ? sBase : sBase + Path.DirectorySeparatorChar;
            return sFull.StartsWith(sPrefix, StringComparison.Ordinal) ? sFull : null;
        }

        /// <summary>
        /// Downloads a receiver file in 1800-byte fragments into a local file, returning false on
        /// an invalid local path, a failed first query or an abort, in which case the partial file
        /// is deleted.
        /// </summary>
        public override bool DownloadLogFile(string sLogFile, string sPath, bool bRinex)
        {
            string sLocalFile = GetLocalLogFilePath(sPath, sLogFile);
            if (sLocalFile == null)
            {
                return false;
            }
            BeginDownloadLogFile();
            try
            {
                m_bAbort = false;
                string sType;
                if (bRinex)
                {
                    sType = Utils.GetPlatformLanguageTag(TLngTags.lngRinexData);
                }
                else
                {
                    sType = Utils.GetPlatformLanguageTag(TLngTags.lngContDataType);
                }
                // The default end-of-receive handler is swapped for the download handler for the
                // whole transfer; the finally block swaps them back even if an exception occurs.
                m_Port.OnCheckEndReceive -= new EventHandler_OnCheckEndReceive(m_Port_OnCheckEndReceive);
                m_Port.OnCheckEndReceive += new EventHandler_OnCheckEndReceive(ZalnolixZenithReceiver_OnCheckEndReceive);
                string sData;
                byte[] arrBData;

                if (SendQuery(Utils.GetPlatformLanguageTag(TLngTags.lngPttGet) + sType +
                             Utils.GetPlatformLanguageTag(TLngTags.lngComma) + sLogFile +
                             Utils.GetPlatformLanguageTag(TLngTags.lngComma) + "1800" +
                             Utils.GetPlatformLanguageTag(TLngTags.lngTransferType), out sData, out arrBData))
                {
                    string[] arrData = sData.Split(new char[] { ',' });
                    // Field 2 of the first reply is the fragment count and field 6 the payload
                    // length; the payload bytes start in arrBData right after the first occurrence
                    // of that length followed by a comma, so text and byte offsets must line up.
                    int iStartPos = sData.IndexOf(arrData[6] + Utils.GetPlatformLanguageTag(TLngTags.lngComma)) +
                                (arrData[6] + Utils.GetPlatformLanguageTag(TLngTags.lngComma)).Length;

                    //Read file in chuncks of 1800 bytes
                    int iTotalFragments = Convert.ToInt32(arrData[2]);
                    using (FileStream fs = new FileStream(sLocalFile,
                                                         FileMode.Create, FileAccess.ReadWrite))
                    {
                        BinaryWriter bnWriter = new BinaryWriter(fs);
                        bnWriter.Write(arrBData, iStartPos, Convert.ToInt32(arrData[6]));

                        // Fragment 1 came with the first reply, so requests begin at 2; with three
                        // fragments in total, only 2 and 3 are asked for.
                        for (int iNumFragment = 2; iNumFragment <= iTotalFragments; iNumFragment++)
                        {
                            if (m_bAbort)
                            {
                                break;
                            }
                            else
                            {
                                if (SendQuery(Utils.GetPlatformLanguageTag(TLngTags.lngPttGet) + sType +
                                        Utils.GetPlatformLanguageTag(TLngTags.lngComma) + sLogFile +
                                        Utils.GetPlatformLanguageTag(TLngTags.lngComma) + "1800" +
                                        Utils.GetPlatformLanguageTag(TLngTags.lngComma) + iNumFragment.ToString(), out sData, out arrBData))
                                {
                                    arrData = sData.Split(new char[] { ',' });
                                    // Later replies locate the payload by fields 5 and 6 together,
                                    // making the search pattern longer and less likely to match
                                    // earlier in the header.
                                    string strSearchPattern = arrData[5] + Utils.GetPlatformLanguageTag(TLngTags.lngComma) +
                                                             arrData[6] + Utils.GetPlatformLanguageTag(TLngTags.lngComma);
                                    iStartPos = sData.IndexOf(strSearchPattern) + strSearchPattern.Length;

                                    bnWriter.Write(arrBData, iStartPos, Convert.ToInt32(arrData[6]));
                                }
                                else
                                {
                                    // A failed fragment query is handled like a user abort, so the
                                    // partial file is discarded below.
                                    m_bAbort = true;
                                    break;
                                }

                            }
                        }
                        if (!m_bAbort)
                        {
                            bnWriter.Close();
                            fs.Close();
                        }


                    }

                    // Checked after the using block so the stream is disposed before the file is
                    // deleted.
                    if (m_bAbort)//if canceled, return file not downloaded
                    {
                        if (File.Exists(sLocalFile))
                        {
                            File.Delete(sLocalFile);
                        }
                        return false;
                    }
                    return true;
                }
                return false;
            }
            finally
            {
                m_Port.OnCheckEndReceive -= new EventHandler_OnCheckEndReceive(ZalnolixZenithReceiver_OnCheckEndReceive);
                m_Port.OnCheckEndReceive += new EventHandler_OnCheckEndReceive(m_Port_OnCheckEndReceive);
            }
        }

        /// <summary>
        /// Starts from the base class values and replaces them with the card size and free space
        /// when the media reply has the card bit set, returning true in that case.
        /// </summary>
        public override bool GetMemoryInfo(out long iMemorySize, out long iMemoryFree)
        {
            bool Blt = base.GetMemoryInfo(out iMemorySize, out iMemoryFree);
            // The flag is read once, so the stream is restarted only if this call stopped it.
            bool bPollingPaused = downloadPollingPaused;
            if (downloadPollingPaused)
            {
                StopDataStream();
            }
            string sResponse;
            if (SendQuery(Utils.GetPlatformLanguageTag(TLngTags.lngMedia), out sResponse))
            {
                //!OK,!MEDIA,17*256+2,SYS_CPU_CARD,SYS_CPU_CARD_CYC_SIZE,SYS_CPU_CARD_CYC_FREE*
                string[] arrData = sResponse.Split(new char[] { ',' });
                // Each flag bit present adds two fields before the card pair, e.g. flag 0x13 puts
                // the card total at field 7 and the card's used amount at field 8.
                if (arrData.Length > 3)
                {
                    int iFlag = StringConverter.StringToInt(arrData[2]);
                    int iStart = 3;
                    if ((iFlag & 0x1) == 0x1)
                    {
                        iStart += 2;// SYS_MEMORY
                    }
                    if ((iFlag & 0x2) == 0x2)
                    {
                        iStart += 2;//"SYS_MEMORY_CYC"
                    }
                    if ((iFlag & 0x10) == 0x10)
                    {
                        // Values are multiplied by 1024 as longs; free space is the total minus
                        // the used amount, e.g. 2048 and 512 give 2097152 and 1572864.
                        iMemorySize = StringConverter.StringToInt(arrData[iStart]) * 1024L;
                        iMemoryFree = iMemorySize - StringConverter.StringToInt(arrData[iStart + 1]) * 1024L;
                        iStart += 2;//SYS_CPU_CARD
                        Blt = true;
                    }
                    if ((iFlag & 0x20) == 0x20)
                    {
                        iStart += 2;//"SYS_CPU_CARD_CYC"
                    }
                    if ((iFlag & 0x40) == 0x40)
                    {
                        iStart += 2;//"SYS_JOB_CARD"
                    }
                }
            }
            if (bPollingPaused)
            {
                StartDataStream(GPSPollingRequest.prStandard, false);
            }
            return Blt;
        }

        public override bool SupportSwitchOFF
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Shuts the receiver down in order: stops polling and the data stream, aborts an open
        /// point occupation rather than saving it, ends file logging, drops GPRS in multi-GSM mode,
        /// then sends the power-down command.
        /// </summary>
        public override void SwitchOFF()
        {
            StopPolling();
            StopDataStream();
            if (m_bPointLogging)
            {
                AbortPointLogging();
            }
            if (m_bFileLogging)
            {
                StopFileLogging();
            }

            //disconnect GPRS
            if (m_gpsProfile.RTKSettings.RTKDevice == Zenith_manager_Android.Profile.RTKDevice.rtkGPRSInternal ||
                m_gpsProfile.RTKSettings.RTKDevice == Zenith_manager_Android.Profile.RTKDevice.rtkGPRSExternal)
            {
                // GPRS is disconnected only when the RTK device is internal or external GPRS and
                // the NTRIP server uses multi-GSM mode.
                if (m_gpsProfile.RTKSettings.NTRIPServer.NetworkMode == TNetworkMode.nmMultiGSM)
                {
                    DisconnectGPRS();
                }
            }
            bool bOK = SendSetting(Utils.GetPlatformLanguageTag(TLngTags.lngPowerDown));
        }

    }
}
