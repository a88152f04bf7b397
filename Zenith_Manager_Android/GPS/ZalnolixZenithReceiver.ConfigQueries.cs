using System;
using System.Collections;

using MIRITIA.Core;
using MIRITIA.Communication;
using Zenith_manager_Android.Profile;
using Zenith_Manager_Android.Utils;
using Zenith_Manager_Android.Instruments;
using App.Gps.Settings;
using MIRITIA.Instruments.GPS;


namespace Zenith_Manager_Android.GPS
{
    public partial class ZalnolixZenithReceiver : GPS_Nmea
    {

        Zenith_manager_Android.Profile.RTKDevice DetectRtkDevice()
        {
            string strResponse;

            // The queries run in a fixed order and the first one whose fourth field matches
            // resource string 9928 wins, so internal modem takes priority over external modem,
            // then internal radio, then external radio. Reordering these blocks changes which
            // device is reported when several match.
            if (SendQuery("$EUAT,0008", out strResponse) == true)
            {
                // A reply containing "FAILED" anywhere is treated as no answer, and the next query
                // is tried.
                if (strResponse.IndexOf("FAILED") < 0)
                {
                    // Field 3 is read below, so at least five fields are required before indexing.
                    if (strResponse.Split(',').Length >= 5)
                    {
                        string[] strSplit = strResponse.Split(',');
                        if (strSplit[3] == ResourceStrings.ReadPrefixedString(9928)) return Zenith_manager_Android.Profile.RTKDevice.rtkGPRSInternal;
                    }
                }
            }
            if (SendQuery("$EUAT,0009", out strResponse) == true)
            {
                if (strResponse.IndexOf("FAILED") < 0)
                {
                    if (strResponse.Split(',').Length >= 5)
                    {
                        string[] strSplit = strResponse.Split(',');
                        if (strSplit[3] == ResourceStrings.ReadPrefixedString(9928)) return Zenith_manager_Android.Profile.RTKDevice.rtkGPRSInternal;
                    }
                }
            }
            if (SendQuery("$EUAT,0010", out strResponse) == true)
            {
                if (strResponse.IndexOf("FAILED") < 0)
                {
                    if (strResponse.Split(',').Length >= 5)
                    {
                        string[] strSplit = strResponse.Split(',');
                        if (strSplit[3] == ResourceStrings.ReadPrefixedString(9928)) return Zenith_manager_Android.Profile.RTKDevice.rtkGPRSExternal;
                    }
                }
            }
            if (SendQuery(string.Format("$EUAT,{0}", "0012"), out strResponse) == true)
            {
                if (strResponse.IndexOf("FAILED") < 0)
                {
                    if (strResponse.Split(',').Length >= 5)
                    {
                        string[] strSplit = strResponse.Split(',');
                        if (strSplit[3] == ResourceStrings.ReadPrefixedString(9928)) return Zenith_manager_Android.Profile.RTKDevice.rtkRadioInternal;
                    }
                }
            }

            if (SendQuery(string.Format("$EUAT,{0}", ResourceStrings.ReadPrefixedString(9928)), out strResponse) == true)
            {
                if (strResponse.IndexOf("FAILED") < 0)
                {
                    if (strResponse.Split(',').Length >= 5)
                    {
                        string[] strSplit = strResponse.Split(',');
                        if (strSplit[3] == ResourceStrings.ReadPrefixedString(9928)) return Zenith_manager_Android.Profile.RTKDevice.rtkRadioExternal;
                    }
                }
            }

            // This is reached only when none of the five queries returned a matching field 3.
            return Zenith_manager_Android.Profile.RTKDevice.rtkNone;

        }

        private bool GetModemNetworkName(out string networkName)
        {
            networkName = "";
            string strResponse;
            if (SendQuery(ResourceStrings.ReadPrefixedString(21829), out strResponse) == true)
            {
                if (strResponse.IndexOf("FAILED") < 0)
                {
                    if (strResponse.Split(',').Length > 3)
                    {
                        string[] strSplit = strResponse.Split(',');
                        networkName = strSplit[3];

                        return true;
                    }
                }
            }
            return false;

        }

        private bool GetModemSignalInfo(string networkName, out string signalLevel, out string signalStatus)
        {
            signalLevel = "";
            signalStatus = "";
            string strResponse;
            if (SendQuery(string.Format(ResourceStrings.ReadPrefixedString(26321), networkName), out strResponse) == true)
            {
                if (strResponse.IndexOf("FAILED") < 0)
                {
                    if (strResponse.Split(',').Length > 8)
                    {
                        string[] strSplit = strResponse.Split(',');
                        signalLevel = strSplit[6];
                        signalStatus = strSplit[8];
                        return true;
                    }
                }
            }
            return false;

        }

        private bool ResolveNtripServer(string networkName, out Zenith_manager_Android.Profile.NTRIPServer profile)
        {
            Boolean bRet = true;
            Boolean bFound = false;
            profile = new NTRIPServer();
            string strResponse;
            string strLogin = "";
            string strPassword = "";
            string strPort = "";
            string strIP = "";
            ArrayList servers = new ArrayList();

            InstrumentsProfiles.LoadNTRIPServersList(servers);
            try
            {
                // A reply to this query with more than six fields means the receiver uses an NTRIP
                // network. Otherwise the RTK and CSD checks below run.
                if (SendQuery("$EUSET,2154" + networkName, out strResponse) == true && strResponse.Split(',').Length > 6)//try NTRIP network
                {
                    profile.NetworkMode = Zenith_manager_Android.Profile.NetworkMode.NTRIP;
                    if (SendQuery(ResourceStrings.ReadPrefixedString(26421), out strResponse))
                    {
                        string[] strSplit = strResponse.Split(',');
                        // Field 7 holds the password and field 8 the login. The length check
                        // guards index 8.
                        if (strSplit.Length >= 9)
                        {
                            strPassword = strSplit[7];
                            strLogin = strSplit[8];
                            // Part of the login is kept only when a '*' appears after its first
                            // character. A '*' at position 0, or none at all, leaves the login
                            // unchanged.
                            int pos = strLogin.IndexOf('*');
                            if (pos > 0) strLogin = strLogin.Substring(0, pos - 1);
                        }
                    }
                    if (SendQuery(ResourceStrings.ReadPrefixedString(26470), out strResponse))
                    {
                        string[] strSplit = strResponse.Split(',');
                        if (strSplit.Length >= 6)
                        {
                            strIP = strSplit[5];
                            strPort = strSplit[6];
                        }
                    }

                    // A saved server is reused only when mode, IP, port, password and login all
                    // match exactly. A change in any one of them creates a new entry below.
                    foreach (var item in servers)
                    {
                        Zenith_manager_Android.Profile.NTRIPServer server = (Zenith_manager_Android.Profile.NTRIPServer)item;
                        if (server.NetworkMode != NetworkMode.NTRIP) continue;
                        if (server.IP != strIP) continue;
                        if (server.Port != strPort) continue;
                        if (server.Password != strPassword) continue;
                        if (server.UserID != strLogin) continue;

                        profile = server;
                        bFound = true;
                        break;
                    }
                    // The new entry is appended and the whole list is written back at once, so the
                    // saved list grows by one for every unmatched NTRIP setup.
                    if (!bFound)
                    {
                        profile.Name = GNSSUtils.GetNewServerName(servers);
                        profile.IP = strIP;
                        profile.Port = strPort;
                        profile.Password = strPassword;
                        profile.UserID = strLogin;
                        profile.NetworkMode = NetworkMode.NTRIP;
                        servers.Add(profile);
                        InstrumentsProfiles.SaveNTRIPServersList(servers);
                    }

                }
                else if (SendQuery("$EUAT,0008", out strResponse) == true)//if RTK
                {
                    bool bRTKNetwork = false;
                    // The network-mode check runs only for a reply with at least 16 fields.
                    // Shorter replies fall through to the CSD branch.
                    if (strResponse.Split(',').Length >= 16)
                    {

                        if (SendQuery("$EUSET,2175", out strResponse))
                        {
                            string[] strSplit = strResponse.Split(',');
                            if (strSplit.Length >= 5)
                            {
                                // Field 4 matching resource string 9928 selects the PPP branch.
                                bRTKNetwork = (strSplit[4] == ResourceStrings.ReadPrefixedString(9928));
                            }
                        }
                    }
                    if (bRTKNetwork)
                    {
                        profile.NetworkMode = NetworkMode.PPP;
                        if (SendQuery(ResourceStrings.ReadPrefixedString(26470), out strResponse))
                        {
                            string[] strSplit = strResponse.Split(',');
                            if (strSplit.Length >= 6)
                            {
                                strIP = strSplit[5];
                                strPort = strSplit[6];
                            }
                        }

                        // PPP servers are matched on IP and port only. When nothing matches here,
                        // nothing is added to the saved list.
                        foreach (var item in servers)
                        {
                            Zenith_manager_Android.Profile.NTRIPServer server = (Zenith_manager_Android.Profile.NTRIPServer)item;
                            if (server.NetworkMode != NetworkMode.PPP) continue;
                            if (server.IP != strIP) continue;
                            if (server.Port != strPort) continue;
                            profile = server;
                            bFound = true;
                            break;
                        }

                    }
                    else//if csd
                    {
                        profile.NetworkMode = NetworkMode.CSD;
                        if (SendQuery(ResourceStrings.ReadPrefixedString(21829), out strResponse))
                        {
                            string[] strSplit = strResponse.Split(',');
                            if (strSplit.Length >= 6)
                            {
                                strIP = strSplit[5];
                            }
                        }
                        // CSD servers are matched on IP alone, and strPort is still empty when a
                        // new CSD entry is created.
                        foreach (var item in servers)
                        {
                            Zenith_manager_Android.Profile.NTRIPServer server = (Zenith_manager_Android.Profile.NTRIPServer)item;
                            if (server.NetworkMode != NetworkMode.CSD) continue;
                            if (server.IP != strIP) continue;
                            profile = server;
                            bFound = true;
                            break;
                        }
                        if (!bFound)
                        {
                            profile.Name = GNSSUtils.GetNewServerName(servers);
                            profile.IP = strIP;
                            profile.Port = strPort;
                            profile.NetworkMode = NetworkMode.CSD;
                            servers.Add(profile);
                            InstrumentsProfiles.SaveNTRIPServersList(servers);
                        }

                    }

                }
                else
                {
                    bRet = false;
                }

            }
            catch
            {
                bRet = false;
            }

            return bRet;

        }

        private bool GetNetworkAddress(out string networkAddress)
        {
            networkAddress = "";
            string strResponse;
            if (SendQuery(ResourceStrings.ReadPrefixedString(26421), out strResponse) == true)
            {
                if (strResponse.Split(',').Length >= 7)
                {
                    string[] strSplit = strResponse.Split(',');
                    networkAddress = strSplit[6];
                    return true;
                }
            }

            return false;
        }

        private bool GetRtkNetworkType(out Zenith_manager_Android.Profile.RTKNetworkType Operator)
        {
            // This default is also what is left in Operator when field 13 holds a code outside 1,
            // 2, 4, 5 and 6.
            Operator = Zenith_manager_Android.Profile.RTKNetworkType.VRS;

            try
            {
                string strResponse;
                if (SendQuery("$EUAT,0008", out strResponse) == true)
                {
                    if (strResponse.Split(',').Length >= 12)
                    {
                        bool y;
                        string[] strSplit = strResponse.Split(',');

                        // Field 2 must parse to 0 or 1 and field 12 to 1. Any other value means
                        // the network type cannot be read, and false is returned.
                        if (StringConverter.StringToInt(strSplit[2], out y) != 0 && StringConverter.StringToInt(strSplit[2], out y) != 1) return false;
                        if (StringConverter.StringToInt(strSplit[12], out y) != 1) return false;

                        // Code 3 has no case here, so it keeps the default VRS.
                        switch (StringConverter.StringToInt(strSplit[13], out y))
                        {
                            case 1:
                                Operator = Zenith_manager_Android.Profile.RTKNetworkType.VRS;
                                break;
                            case 2:
                                Operator = Zenith_manager_Android.Profile.RTKNetworkType.FKP;
                                break;
                            case 4:
                                Operator = Zenith_manager_Android.Profile.RTKNetworkType.Nearest;
                                break;
                            case 5:
                                Operator = Zenith_manager_Android.Profile.RTKNetworkType.IMAX;
                                break;
                            case 6:
                                Operator = Zenith_manager_Android.Profile.RTKNetworkType.MAX;
                                break;

                        }

                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }

            return false;
        }

        private bool ReadRtkMessageFormat(Zenith_manager_Android.Profile.RTKDevice RTKDevice, out Zenith_manager_Android.Profile.RTKMessageType eRTKMessageType, out double Latitude, out double Longitude, out double Height)
        {
            eRTKMessageType = Zenith_manager_Android.Profile.RTKMessageType.RTCM3;
            Latitude = 0.0;
            Longitude = 0.0;
            Height = 0.0;

            bool bRes = false;
            string strRes = "";

            // Each device type uses its own query and its own minimum field count. Any other
            // device, including rtkNone, leaves bRes false and returns false with the defaults.
            if (RTKDevice == Zenith_manager_Android.Profile.RTKDevice.rtkGPRSExternal)
            {
                bRes = SendQuery("$EUAT,0010", out strRes);
                if (bRes)
                {
                    if (strRes.Split(',').Length >= 16)
                    {
                    }
                    else
                    {
                        bRes = false;
                    }
                }

            }
            else if (RTKDevice == Zenith_manager_Android.Profile.RTKDevice.rtkGPRSInternal)
            {
                bRes = SendQuery("$EUAT,0008", out strRes);

                if (bRes)
                {
                    if (strRes.Split(',').Length >= 13)
                    {
                    }
                    else
                    {
                        bRes = false;
                    }
                }

            }
            else if (RTKDevice == Zenith_manager_Android.Profile.RTKDevice.rtkRadioExternal || RTKDevice == Zenith_manager_Android.Profile.RTKDevice.rtkRadioInternal)
            {
                bRes = SendQuery("$EUAT,0011", out strRes);
                if (bRes)
                {
                    if (strRes.Split(',').Length >= 13)
                    {
                        // Latitude, longitude and height are read only when field 13 exists. A
                        // reply with exactly 13 fields succeeds but leaves them at 0.0.
                        if (strRes.Split(',').Length > 13)
                        {
                            string[] strSplit = strRes.Split(',');

                            Zenith_Manager_Android.Utils.GNSSUtils.ParseLatLongHeightFromOWI(strSplit[11], strSplit[12], strSplit[13], out Latitude, out Longitude, out Height);
                        }

                    }
                    else
                    {
                        bRes = false;
                    }
                }

            }

            if (bRes)
            {
                string[] strSplit = strRes.Split(',');
                // Field 5 selects the correction format. Codes 18 and 19 both map to RTCM3 MSM,
                // and unlisted codes keep the RTCM3 default. A non-numeric field throws here,
                // because nothing in this method catches it.
                int nRTKMessageNdx = System.Convert.ToInt16(strSplit[5]);

                switch (nRTKMessageNdx)
                {
                    case 9:
                        eRTKMessageType = RTKMessageType.CMR;
                        break;
                    case 12:
                        eRTKMessageType = RTKMessageType.CMRPLUS;
                        break;
                    case 13:
                        eRTKMessageType = RTKMessageType.RTCM3;
                        break;
                    case 18:
                    case 19:
                        eRTKMessageType = RTKMessageType.RTCM3MSM;
                        break;
                }

                return bRes;
            }
            return false;
        }

        public bool GetRadioSettings(
            bool forceModeToRadio, int channel, out short radioProtocol, out bool FEC, out double frequencyTx,
            out double frequencyRx, out short channelSpacing, out short power, out string frequencyList)
        {
            radioProtocol = 0;
            FEC = false;
            frequencyTx = 0.0;
            frequencyRx = 0.0;
            channelSpacing = 0;
            power = 0;
            frequencyList = "";

            string strRes = "";
            string strRTKChannelCommand = "$EUSET,2150";
            // A non-empty internalRadioName replaces the default channel command in the mode
            // switch below.
            if (internalRadioName.Length > 0) strRTKChannelCommand = internalRadioName;

            // These settings are sent in a fixed order, with short pauses around the mode
            // commands. Their results are not checked, so a failed step does not stop the read
            // that follows.
            if (forceModeToRadio)
            {
                //Send the required command
                string strSendCommand = "0012";
                bool bResult1 = SendSetting("$EUSET,2156");
                System.Threading.Thread.Sleep(100);
                bool bResult2= SendSetting("$EUSET,2164");
                SendSetting("$EUSET,2170");
                bool bResult3=SendSetting("$EUSET,2174");
                bool bResult4=SendSetting("$EUSET,2163");
                bool bResult5=SendSetting("$EUSET,2176");
                SendSetting("$EUSET,2184");
                SendSetting(ResourceStrings.ReadPrefixedString(22606) + strRTKChannelCommand +"," + strSendCommand);
                System.Threading.Thread.Sleep(100);
                bool bSetMode = SendSetting("$EUSET,2155");
                System.Threading.Thread.Sleep(100);
            }



            // The channel query runs under a temporary timeout of 20, which is always restored
            // afterwards. This happens even when the query fails.
            m_Port.SetTimeoutTemporary(20);

            if (SendQuery("$EUSET,2151", out strRes) == true)
            {
                if (strRes.Split(',').Length >= 6)
                {
                    string[] strSplit = strRes.Split(',');
                    // The channel reported by the receiver overwrites the caller's channel
                    // argument. The caller's value is used only when this query fails or its reply
                    // is too short.
                    channel = System.Convert.ToInt16(strSplit[5]);
                }
            }

            m_Port.ResetTimeout();

            if (SendQuery("$EUSET,2152", out strRes))
            {
                if (strRes.Split(',').Length >= (7 + (5 * channel)))
                {
                    // Each channel takes five fields after a seven-field header. For channel 2,
                    // nChannelNDX = 7 + 10 + 1 = 18, so Tx, Rx, spacing and power come from fields
                    // 19 to 22, and the reply needs at least 23 fields.
                    int nChannelNDX = 7 + (5 * channel) + 1;
                    string[] strSplit = strRes.Split(',');
                    if (strSplit.Length > (nChannelNDX + 4))
                    {
                        radioProtocol = System.Convert.ToInt16(strSplit[5]);
                        FEC = (strSplit[6] == ResourceStrings.ReadPrefixedString(9928));

                        frequencyTx = StringConverter.StringToDouble(strSplit[nChannelNDX + 1]);
                        frequencyRx = StringConverter.StringToDouble(strSplit[nChannelNDX + 2]);
                        channelSpacing = System.Convert.ToInt16(strSplit[nChannelNDX + 3]);
                        power = System.Convert.ToInt16(strSplit[nChannelNDX + 4]);
                        // The frequency list takes every fifth field starting at 10, joined by
                        // commas. Fields 10, 15, 20 and so on are taken up to the end of the
                        // reply.
                        for (int i = 10; i < strSplit.Length; i += 5)
                        {
                            if (frequencyList.Length == 0)
                            {
                                frequencyList = strSplit[i];
                            }
                            else
                            {
                                frequencyList = frequencyList + "," + strSplit[i];
                            }
                        }
                        return true;
                    }

                }
            }

            return false;
        }

        private bool GetRtkOutputStatus(out bool bEnabled, out short nChannelRadio, out string serialRadio)
        {
            bEnabled = false;
            nChannelRadio = 0;
            serialRadio = "";

            string strRes = "";

            if (SendQuery("$EUSET,2156", out strRes))
            {
                string[] strSplit = strRes.Split(',');
                if (strSplit.Length >= 7)
                {
                    // Channel and serial are read only when output is enabled. A disabled output
                    // returns false even when the reply parsed correctly.
                    bEnabled = strSplit[4] == ResourceStrings.ReadPrefixedString(9928);

                    if (bEnabled)
                    {
                        nChannelRadio = System.Convert.ToInt16(strSplit[5]);
                        serialRadio = strSplit[6];
                        return true;
                    }
                }
            }

            return false;
        }

        public bool GetRadioChannel(out short radioChannel)
        {
            bool bResult = false;
            radioChannel = 0;

            string strRes = "";

            SetTimeoutTemporary(20);
            if (SendQuery("$EUSET,2151", out strRes))
            {
                if (strRes.Split(',').Length >= 6)
                {
                    string[] strSplit = strRes.Split(',');
                    radioChannel = System.Convert.ToInt16(strSplit[5]);
                    bResult = true;
                }
            }
            ResetTimeout();

            return bResult;
        }

        private bool GetCorrectionStationId(out string stationId)
        {
            // If the query fails, the station id keeps this resource default.
            stationId = ResourceStrings.ReadPrefixedString(21907);

            string strRes = "";
            if (SendQuery("$EUAT,0011", out strRes))
            {
                if (strRes.Split(',').Length >= 7)
                {
                    string[] strSplit = strRes.Split(',');
                    stationId = strSplit[6];
                    return true;
                }
            }

            return false;
        }

        private bool GetNetworkSecurityInfo(out bool bEnabled, out string userName, out string password)
        {
            bEnabled = false;
            userName = "";
            password = "";

            string strRes;
            if (SendQuery("$EUAT,0008", out strRes))
            {
                if (strRes.Split(',').Length >= 16)
                {
                    string[] strSplit = strRes.Split(',');
                    // True is returned whenever the reply has at least 16 fields, even when
                    // security is off. In that case the user name and password stay empty.
                    bEnabled = strSplit[14] == ResourceStrings.ReadPrefixedString(9928);
                    if (bEnabled)
                    {
                        userName = strSplit[15];
                        password = strSplit[16];
                    }
                    return true;
                }
            }

            return false;
        }

        private bool GetReceiverPortNumber(out short portNumber)
        {

            portNumber = 0;

            string strRes = "";

            if (SendQuery("$EUSET,2167", out strRes))
            {
                string[] strSplit = strRes.Split(',');
                if (strSplit.Length >= 3)
                {
                    portNumber = System.Convert.ToInt16(strSplit[2]);
                    return true;
                }
            }

            return false;

        }

        private bool GetOutputFlags(out bool modemRunning, out bool LoggedInto, out bool gsmModemOperational, out bool usageCharging)
        {

            string strGsmModem;
            int counter = 0;
            modemRunning = false;
            LoggedInto = false;
            gsmModemOperational = false;
            usageCharging = false;

            if (SendQuery("$EUSET,2162", out strGsmModem))
            {
                string[] strSplit = strGsmModem.Split(',');
                if (strSplit.Length >= 4)
                {
                    counter++;
                    // Field 3 is a bit mask: 1 means the modem is running, 4 means the GSM modem
                    // is operational, and 16 means logged in. For example, 21 (16 + 4 + 1) sets
                    // all three.
                    int nFlags = System.Convert.ToInt32(strSplit[3]);
                    modemRunning = (nFlags & 1) == 1;
                    LoggedInto = (nFlags & 16) == 16;
                    gsmModemOperational = (nFlags & 4) == 4;
                }

            }
            if (SendQuery(ResourceStrings.ReadPrefixedString(26875), out strGsmModem))
            {
                string[] strSplit = strGsmModem.Split(',');
                if (strSplit.Length >= 4)
                {
                    counter++;
                    usageCharging = strSplit[3] == ResourceStrings.ReadPrefixedString(9928);
                }
            }
            // True only when both queries succeeded. A single failure still leaves the flags it
            // managed to read.
            return counter == 2;
        }

        private bool GetAntennaStatus(out bool antennaConnected)
        {
            // Connected is assumed until a reply says otherwise, so a failed query leaves true.
            antennaConnected = true;

            string strRes;
            if (SendQuery(ResourceStrings.ReadPrefixedString(26918), out strRes))
            {
                // Only a reply of exactly four fields is accepted.
                if (strRes.Split(',').Length == 4)
                {
                    antennaConnected = strRes.Split(',')[3] == ResourceStrings.ReadPrefixedString(9928);
                    return true;
                }
            }

            return false;
        }


        private bool GetUpdateFrequency(out GPSUpdateFrequency intervalList)
        {

            intervalList = GPSUpdateFrequency.everySecond;

            string strRes = "";
            if (SendQuery("$EUSET,2165", out strRes))
            {
                if (strRes.Split(',').Length >= 3)
                {
                    string[] strSplit = strRes.Split(',');
                    // The numeric field is cast directly to the enum. A value with no named member
                    // still becomes a GPSUpdateFrequency.
                    intervalList = (GPSUpdateFrequency)System.Convert.ToInt16(strSplit[2]);
                    return true;
                }
            }

            return false;
        }

        private void ApplyRadioPowerState(bool bEnable)
        {
            // The setting results are not returned, so the caller cannot tell whether the power
            // change was accepted.
            if (bEnable)
            {
                bool bSetMode = SendSetting("$EUSET,2173");
            }
            else
            {
                bool bSetMode = SendSetting("$EUSET,2183");
            }

        }





        public override bool IsConnected
        {
            get
            {
                // Connected requires the flag, an open port and a valid serial number, checked in
                // that order so the port is never touched when it is null.
                if (m_bConnected && m_Port != null)
                {
                    if (m_Port.IsOpen)
                    {
                        return SerialIsValid;
                    }
                }
                return false;
            }
        }

        public PortType CommunicationType
        {
            get { return m_communicationTypeUsed; }
        }

        public bool SerialIsValid
        {
            get
            {
                string s = SerialReceiver;
                int iSer = 0;
                if (s != null)
                {
                    // The serial must have at least seven characters and parse to a positive
                    // Int32. For example, "0012345" gives 12345 and is valid, while "ABC1234"
                    // throws and yields false.
                    if (s.Length >= 7)
                    {
                        try
                        {
                            iSer = System.Convert.ToInt32(s);
                            return (iSer > 0);
                        }
                        catch
                        {
                            return false;
                        }
                    }

                }
                return false;
            }
        }

        public override string ModelName
        {
            get
            {
                // The model, serial and firmware are fetched only while the model name is null or
                // empty, so later reads reuse the cached value.
                if (m_ModelName == null || m_ModelName.Length == 0)
                {
                    GetModelSerialAndFirmware();
                }
                return "ZalnoLix " + m_ModelName;
            }
        }
    }
}
