/*
 * Reads a Zalnolix Zenith receiver's current settings into an InstrumentProfileGPS, and writes a
 * profile back to the receiver. ReadReceiverConfiguration sets the instrument ID and base or rover
 * type, detects the RTK device, then branches on it. The internal GPRS branch reads modem,
 * provider, NTRIP, message and GPUID data. The external GPRS branch reads only the message format.
 * The radio branch reads channel, radio, base position, base ID and FCC data. All branches then
 * share the antenna, cut-off, constellation, L2C and update-rate reads. ConfigureReceiver stores
 * the profile in the shared m_gpsProfile field before calling ProcessRTKReceiver.
 */
using System.Collections;
using System.Threading;
using Zenith_Manager_Android.GPS;
using Zenith_Manager_Android.Instruments;
using Zenith_manager_Android.Profile;
using Zenith_Manager_Android.Utils;
using MIRITIA.Instruments.GPS;
using GsmNetworkMode = Zenith_manager_Android.Profile.NetworkMode;

namespace Zenith_Manager_Android.GPS
{

    public partial class ZalnolixZenithReceiver : GPS_Nmea
    {

        // Read the Receiver Configuration
        public override bool ReadReceiverConfiguration(InstrumentProfileGPS profileGPS, out bool errorReadingRadioChannels)
        {
            // Starts false so a null profile returns false; it becomes true once a profile exists
            // and is reset only by the catch, so values written before an exception stay in the
            // profile.
            bool success = false;
            errorReadingRadioChannels = false;
            if (profileGPS != null)
            {
                success = true;
                try
                {
                    profileGPS.IDInstrument = (short)ModelID;
                    // The flag read is nullable. Null (unknown) and false both leave the base type
                    // set on the next lines; only an explicit true makes the profile a rover.
                    bool? isRover = ReadFlagStatus();
                    // Spécifier le type de récepteur
                    profileGPS.InstrumentType = InstrumentType.itGPSBase;
                    if (isRover != null && (bool)isRover)
                        profileGPS.InstrumentType = InstrumentType.itGPSRover;

                    // Spécifier le type de périphérique RTK
                    profileGPS.RTKSettings.RTKDevice = DetectRtkDevice();

                    double SetHeight;
                    short SetCutOff;
                    bool Gl, Bd, Ga, SB;
                    bool GL2;
                    GPSUpdateFrequency tempUpdateFrequency;


                    // Only the listed RTK devices have reads here; any other device skips straight
                    // to the common settings after the switch.
                    switch (profileGPS.RTKSettings.RTKDevice)
                    {
                        // Lire les paramètres de communication GSM
                        case RTKDevice.rtkGPRSInternal:
                            // The stored provider list is loaded again on every read so the
                            // modem's PIN and APN can be matched against it.
                            ArrayList m_glGSMProvider = new ArrayList();
                            InstrumentsProfiles.LoadProvidersList(m_glGSMProvider);
                            // As an out argument, m_strProviderSetting is assigned even when this
                            // call fails, and it is passed to ResolveNtripServer below either way.
                            if (GetModemNetworkName(out string m_strProviderSetting))
                            {
                                if (GetModemSignalInfo(m_strProviderSetting, out string m_sPIN, out string m_sAPN))
                                {
                                    // PIN and APN go into the profile's current provider first; a
                                    // matching list entry or a new provider then replaces that
                                    // object.
                                    profileGPS.RTKSettings.Provider.PIN = m_sPIN;
                                    profileGPS.RTKSettings.Provider.APN = m_sAPN;
                                    bool m_bFound = false;
                                    foreach (GSMProvider m_providerTmp in m_glGSMProvider)
                                    {
                                        // Both PIN and APN must match, ignoring case, and the
                                        // first matching entry wins. For example, a modem APN
                                        // "Internet" matches a stored "internet" with the same
                                        // PIN.
                                        if (string.Compare(m_providerTmp.PIN, m_sPIN, true) == 0)
                                        {
                                            if (string.Compare(m_providerTmp.APN, m_sAPN, true) == 0)
                                            {
                                                profileGPS.RTKSettings.Provider = m_providerTmp;
                                                m_bFound = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (!m_bFound) // Ajout d'un nouveau Provider
                                    {
                                        // With no match, a new provider gets a generated name, is
                                        // appended and the list is saved. A later read of the same
                                        // modem then finds it in the loop above.
                                        string m_sProviderName = GNSSUtils.GetNewProviderName(m_glGSMProvider);
                                        GSMProvider m_providerSetting = new GSMProvider
                                        {
                                            Name = m_sProviderName,
                                            PIN = m_sPIN,
                                            APN = m_sAPN
                                        };
                                        int m_iIndex = m_glGSMProvider.Add(m_providerSetting);
                                        InstrumentsProfiles.SaveProvidersList(m_glGSMProvider);
                                        profileGPS.RTKSettings.Provider = m_providerSetting;
                                    }
                                }
                            }
                            // The profile's NTRIP server is replaced only when the lookup
                            // succeeds.
                            if (ResolveNtripServer(m_strProviderSetting, out NTRIPServer m_ntripServer))
                            {
                                profileGPS.RTKSettings.NTRIPServer = m_ntripServer;
                            }

                            // Lire le mountpoint actif en mode NTRIP
                            if (m_ntripServer.NetworkMode == GsmNetworkMode.NETWORK_MODE_NTRIP)
                            {
                                if (GetNetworkAddress(out string m_strMountpoint))
                                {
                                    profileGPS.RTKSettings.CurrentMountpoint = m_strMountpoint;
                                }
                            }

                            // Lire le type de réseau RTK
                            if (m_ntripServer.NetworkMode == GsmNetworkMode.NETWORK_MODE_NTRIP)
                            {
                                if (GetRtkNetworkType(out RTKNetworkType m_networkType))
                                {
                                    profileGPS.RTKSettings.NetworkType = m_networkType;
                                }
                            }
                            // Lire le type des messages RTK
                            if (ReadRtkMessageFormat(profileGPS.RTKSettings.RTKDevice, out RTKMessageType type, out double lat, out double lon, out double height))
                            {
                                profileGPS.RTKSettings.MessageType = type;
                            }

                            // Paramètres GPUID
                            if (GetNetworkSecurityInfo(out bool m_bGPUIDEnabled, out string m_sJobID, out string m_sUserID))
                            {
                                profileGPS.RTKSettings.SendGPUID = m_bGPUIDEnabled;
                                profileGPS.RTKSettings.GPUIDJobID = m_sJobID;
                                profileGPS.RTKSettings.GPUIDUserID = m_sUserID;
                            }

                            // Spécifier le type de modem GSM interne
                            switch (ModelID)
                            {
                                case GNSSModel.ZalnolixZenith25:
                                case GNSSModel.ZalnolixZenith25PRO:
                                    profileGPS.RTKSettings.GPRSDevice = RTKDeviceModel.Zenith25InternalGPRS;
                                    break;
                                case GNSSModel.ZalnolixZenith16:
                                case GNSSModel.ZalnolixZenith40:
                                    profileGPS.RTKSettings.GPRSDevice = RTKDeviceModel.Zenith40InternalGPRS;
                                    break;
                            }
                            break;
                        // Lire les paramètres des messages RTK
                        case RTKDevice.rtkGPRSExternal:
                            // Blocks the calling thread for 500 ms before querying the message
                            // format.
                            Thread.Sleep(500);
                            // Lire le type des messages RTK
                            if (ReadRtkMessageFormat(profileGPS.RTKSettings.RTKDevice, out RTKMessageType message, out double lat2, out double lon2, out double height2))
                            {
                                profileGPS.RTKSettings.MessageType = message;
                            }
                            break;
                        // Lire les paramètres radio
                        case RTKDevice.rtkRadioInternal:
                        case RTKDevice.rtkRadioExternal:
                            Thread.Sleep(500);
                            // Lire la position du bornage de radio Zalnolix
                            if (GetRadioChannel(out short channel))
                            {
                                profileGPS.RTKSettings.RadioChannel = channel;
                            }

                            // Lire les parémètres radio
                            if (ModelID == GNSSModel.ZalnolixZenith16 || ModelID == GNSSModel.ZalnolixZenith40)
                            {
                                // Radio fields here are written to the passed profile.
                                profileGPS.RTKSettings.RadioSpacing = 3;
                                // The spacing of 3 set just above is what remains if this call
                                // fails. On failure the flag is raised but success stays true, so
                                // callers can tell a radio-channel error apart from a general
                                // failure.
                                if (GetRadioSettings(false, channel, out short mode, out bool fec, out double frequency, out double spacing, out short radioSpacing, out short power, out string frequencyList))
                                {
                                    profileGPS.RTKSettings.RadioMode = mode;
                                    profileGPS.RTKSettings.RadioFEC = fec;
                                    // The frequency is stored against the channel read above, not
                                    // against a channel held in the profile.
                                    profileGPS.RTKSettings.SetChannelFrequency(channel, frequency);
                                    profileGPS.RTKSettings.RadioSpacing = radioSpacing;
                                    profileGPS.RTKSettings.RadioPower = power;
                                    profileGPS.RTKSettings.RadioFrequenceList = frequencyList;
                                }
                                else
                                {
                                    errorReadingRadioChannels = true;
                                }
                            }

                            // Lire les paramètres des messages RTK
                            if (ReadRtkMessageFormat(profileGPS.RTKSettings.RTKDevice, out RTKMessageType messageRTK, out double latitude, out double longitude, out double h60))
                            {
                                profileGPS.RTKSettings.MessageType = messageRTK;
                                // A position of exactly 0,0 counts as no base position and leaves
                                // the old one untouched. A latitude of 0 with a longitude of 2.35
                                // is still copied, together with the height.
                                if (latitude != 0 || longitude != 0)
                                {
                                    profileGPS.BaseGPSPosition.Latitude = latitude;
                                    profileGPS.BaseGPSPosition.Longitude = longitude;
                                    profileGPS.BaseGPSPosition.Height = h60;
                                }
                            }

                            // Lire les paramètres de l'ID de la base
                            if (GetCorrectionStationId(out string baseID))
                            {
                                // The string "no" means no base ID. UseBaseID becomes false, but
                                // BaseID still stores "no".
                                profileGPS.RTKSettings.UseBaseID = baseID != "no";
                                profileGPS.RTKSettings.BaseID = baseID;
                            }

                            // Lire les paramètres FCC
                            if (ModelID == GNSSModel.ZalnolixZenith16 || ModelID == GNSSModel.ZalnolixZenith40)
                            {
                                // Lire les paramètres de la FCC
                                if (GetRtkOutputStatus(out bool fccUse, out short fccInterval, out string fccID))
                                {
                                    profileGPS.RTKSettings.FCCUse = fccUse;
                                    profileGPS.RTKSettings.FCCCallSignInterval = fccInterval;
                                    profileGPS.RTKSettings.FCCCallSignID = fccID;
                                }
                            }

                            break;
                    }

                    // Read the Antenna Height
                    if (GetAntennaHeight(out SetHeight))
                        profileGPS.AntennaSettings.Height = SetHeight;

                    // Read the CutOff
                    if (GetReceiverPortNumber(out SetCutOff))
                        profileGPS.GPSSettings.CutOffAngle = SetCutOff;

                    // Read Signals
                    if (GetOutputFlags(out Gl, out Bd, out Ga, out SB))
                    {
                        // All four constellation flags are written together, and only when the
                        // read succeeds; otherwise the profile keeps its earlier values.
                        profileGPS.GPSSettings.UseGlonass = Gl;
                        profileGPS.GPSSettings.UseBeiDou = Bd;
                        profileGPS.GPSSettings.UseGalileo = Ga;
                        profileGPS.GPSSettings.UseSBAS = SB;
                    }

                    // Lecture de l'utilisation du signal L2C
                    if (GetAntennaStatus(out GL2))
                    {
                        // The L2C setting comes from GetAntennaStatus's out value and is kept only
                        // on success.
                        profileGPS.GPSSettings.UseGPSL2CSignal = GL2;
                    }

                    if (GetUpdateFrequency(out tempUpdateFrequency))
                    {
                        // The enum value is stored as a short in the profile's UpdateFrequency.
                        profileGPS.GPSSettings.UpdateFrequency = (short)tempUpdateFrequency;
                    }
                }
                catch
                {
                    // Any exception in the reads ends the remaining reads and reports failure. It
                    // is not rethrown, and errorReadingRadioChannels keeps whatever value it had
                    // reached.
                    success = false;
                }

            }
            return success;
        }

        // Download the profile into the instrument
        public override bool ConfigureReceiver(InstrumentProfileGPS profileGPS)
        {
            // The field is assigned before the null check, so a null profile still overwrites
            // m_gpsProfile. ProcessRTKReceiver runs only for a non-null profile, and its result is
            // returned.
            m_gpsProfile = profileGPS;
            return (profileGPS != null) && ProcessRTKReceiver();
        }
    }
}
