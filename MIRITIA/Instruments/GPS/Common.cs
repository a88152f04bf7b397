/*
 * Holds the settings of a GPS instrument profile and a tilt (electronic bubble) estimator built on
 * device sensors. GPSSettings and RTKSettings are Java-serializable containers whose exported
 * readObject/writeObject hooks stream their fields in a fixed order. InstrumentProfileGPS nests
 * both of them with antenna data and a base position, serializes them as child objects, and builds
 * a connection summary. BubblePosition takes accelerometer and magnetometer events, or pitch and
 * roll pushed from a GPS receiver, turns them into orientation angles, and projects those onto a
 * fixed reference height to get a horizontal offset. CurrentGPSPosition is a value-type holder for
 * the latest fix, direction and speed.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net.Sockets;
using System.IO;


using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Hardware;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Views;


using MIRITIA.Core;
using MIRITIA.Topo.GPS;
using Zenith_Manager_Android.GPS;
using Zenith_manager_Android.Profile;


namespace MIRITIA.Instruments.GPS
{
    /// <summary>
    /// Derives from Java.Lang.Object and implements Java.IO.ISerializable so Java object streams
    /// can carry it. The two exported methods below define the exact stream layout.
    /// </summary>
    public class GPSSettings : Java.Lang.Object, Java.IO.ISerializable
    {
        public short UpdateFrequency;
        public short CutOffAngle;
        public short DOPThresold;
        public bool UseGlonass;
        public bool UseBeiDou;
        public bool UseGalileo;
        public bool UseSBAS;
        public bool LogDataPP;
        public short LoggingRate;
        public TPPFileType PPFileType;
        public double Latitude;
        public double Longitude;
        public bool SettedCoords;
        public bool UseGPSL2CSignal;
        public PPMemoryType PPMemoryType;

        public GPSSettings()
        {
            Reset();
        }

        public GPSSettings(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
            Reset();
        }

        private void Reset()
        {
            // Both constructors call Reset, including the JNI-handle one. An instance built from a
            // Java peer therefore starts from these defaults until readObject overwrites them.
            UpdateFrequency = 200;
            
            CutOffAngle = 15;
            DOPThresold = 5;
            UseGlonass = true;
            UseBeiDou = false;
            UseGalileo = false;
            UseSBAS = false;
            LogDataPP = false;
            LoggingRate = 1;
            PPFileType = TPPFileType.Default;
            Latitude = 0;
            Longitude = 0;
            SettedCoords = false;
            UseGPSL2CSignal = true;
            PPMemoryType = PPMemoryType.Internal;
        }

        /// <summary>
        /// Every field is a number, bool or enum, so the new instance shares no state with this
        /// one.
        /// </summary>
        public GPSSettings Clone()
        {
            return new GPSSettings
            {
                UpdateFrequency = UpdateFrequency, CutOffAngle = CutOffAngle, DOPThresold = DOPThresold,
                UseGlonass = UseGlonass, UseBeiDou = UseBeiDou, UseGalileo = UseGalileo, UseSBAS = UseSBAS,
                LogDataPP = LogDataPP, LoggingRate = LoggingRate, PPFileType = PPFileType, Latitude = Latitude,
                Longitude = Longitude, SettedCoords = SettedCoords, UseGPSL2CSignal = UseGPSL2CSignal, PPMemoryType = PPMemoryType
            };
        }
        

        /// <summary>
        /// The read order must match WriteObjectDummy field for field, and it does not follow
        /// declaration order: PPMemoryType comes before UseGPSL2CSignal. Append any new field at
        /// the same position in both methods, or older streams will be misread.
        /// </summary>
        [Java.Interop.Export("readObject", Throws = new[] { typeof(Java.IO.IOException), typeof(Java.Lang.ClassNotFoundException) })]
        private void ReadObjectDummy(Java.IO.ObjectInputStream source)
        {

            // Default deserialization
            source.DefaultReadObject();

            // Convert set
            UpdateFrequency = source.ReadShort();
            CutOffAngle = source.ReadShort();
            DOPThresold = source.ReadShort();
            UseGlonass = source.ReadBoolean();
            UseBeiDou = source.ReadBoolean();
            UseGalileo = source.ReadBoolean();
            UseSBAS = source.ReadBoolean();
            LogDataPP = source.ReadBoolean();
            LoggingRate = source.ReadShort();
            // Enums travel as shorts and are cast back without a range check, so an unknown stored
            // value becomes an undefined enum value.
            PPFileType = (TPPFileType)source.ReadShort();
            Latitude = source.ReadDouble();
            Longitude = source.ReadDouble();
            // SettedCoords is not in the stream and is rebuilt from the coordinates. Latitude 0
            // with longitude 12.5 gives true, while exactly 0,0 gives false even if those
            // coordinates were set on purpose.
            SettedCoords = (Latitude != 0) || (Longitude != 0);
            PPMemoryType = (PPMemoryType)source.ReadShort();
            UseGPSL2CSignal = source.ReadBoolean();
        }

        /// <summary>
        /// Writes after the default fields in the same order ReadObjectDummy reads them. Each enum
        /// is narrowed to a short.
        /// </summary>
        [Java.Interop.Export("writeObject", Throws = new[] { typeof(Java.IO.IOException), typeof(Java.Lang.ClassNotFoundException) })]
        private void WriteObjectDummy(Java.IO.ObjectOutputStream destination)
        {

            // Default serialization
            destination.DefaultWriteObject();
            
            // Serialize Container
            destination.WriteShort((short)UpdateFrequency);
            destination.WriteShort((short)CutOffAngle);
            destination.WriteShort((short)DOPThresold);
            destination.WriteBoolean(UseGlonass);
            destination.WriteBoolean(UseBeiDou);
            destination.WriteBoolean(UseGalileo);
            destination.WriteBoolean(UseSBAS);
            destination.WriteBoolean(LogDataPP);
            destination.WriteShort((short)LoggingRate);
            destination.WriteShort((short)PPFileType);
            destination.WriteDouble((double)Latitude);
            destination.WriteDouble((double)Longitude);
            destination.WriteShort((short)PPMemoryType);
            // Written last, after PPMemoryType, to mirror the read side.
            destination.WriteBoolean(UseGPSL2CSignal);
        }
    }



    /// <summary>
    /// Settings for the correction link: the device type, the GSM provider and NTRIP server, radio
    /// parameters, RTCM options and call-sign data. It is streamed the same way as GPSSettings.
    /// </summary>
    public class RTKSettings : Java.Lang.Object, Java.IO.ISerializable
    {
        public RTKDevice RTKDevice;

        public GSMProvider Provider;
        public NTRIPServer NTRIPServer;
        public string CurrentMountpoint; // Nuovo oggetto per avere il mountpoint con caratteristiche

        public RTKMessageType MessageType;
        public short RadioChannel;
        /// <summary>
        /// Pipe-separated list of channel frequencies, read and rewritten by GetChannelFrequency
        /// and SetChannelFrequency.
        /// </summary>
        public string RadioFrequenceList;
        public string BaseID;
        public short RadioMode; //0: Base, 1: Rover Manual
        public short RadioSpacing; //0: 12.5kHz, 1: 25kHz
        public short RadioPower; //mW IntFrom

        public bool RadioFEC;


        public short GPRSPort;
        public RTKDeviceModel GPRSDevice;
        public RTKNetworkType NetworkType;
        public bool UseBaseID;
        public int RadioExtBaudRate;

        public bool RTCM31;
        public RTCM31ProcessMode RTCM31ProcessMode;
        public bool SendGPUID;
        public string GPUIDJobID;
        public string GPUIDUserID;

        public bool UseRTKExtraSafe;
        public bool RTCM1025;
        public bool PPP;

        public bool FCCUse;
        public short FCCCallSignInterval;
        public string FCCCallSignID;

        public RTKSettings()
        {
            Reset();
        }

        public RTKSettings(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
            Reset();
        }

        private void Reset()
        {
            RTKDevice = RTKDevice.rtkNone;
            // Reset creates a fresh provider and server, so neither reference is null after
            // construction.
            Provider = new GSMProvider();
            NTRIPServer = new NTRIPServer();
            CurrentMountpoint = "";
            
            MessageType = RTKMessageType.RTCM3;
            RadioChannel = 1;
            RadioMode = 0;
            RadioSpacing = 0;
            RadioPower = 1;
            RadioFEC = false;
            RadioFrequenceList = "";
            BaseID = "";
            GPRSPort = 0;
            GPRSDevice = RTKDeviceModel.Unknown;
            NetworkType = RTKNetworkType.Nearest;
            UseBaseID = false;
            RadioExtBaudRate = 38400;
            RTCM31 = false;
            RTCM31ProcessMode = RTCM31ProcessMode.None;
            RTCM1025 = true;
            SendGPUID = false;
            GPUIDJobID = "";
            GPUIDUserID = "";
            UseRTKExtraSafe = false;
            PPP = false;
            FCCUse = false;
            FCCCallSignInterval = 0;
            FCCCallSignID = "";
        }

        /// <summary>
        /// Provider and NTRIPServer are copied by reference, so the clone and the source share
        /// those two objects. Strings are immutable, and every other field is a value copy.
        /// </summary>
        public RTKSettings Clone()
        {
            return new RTKSettings
            {
                RTKDevice = RTKDevice,
                Provider = Provider,
                NTRIPServer = NTRIPServer,
                CurrentMountpoint = CurrentMountpoint,
                
                MessageType = MessageType,
                RadioChannel = RadioChannel,
                RadioMode = RadioMode,
                RadioSpacing = RadioSpacing,
                RadioFrequenceList = RadioFrequenceList,
                RadioPower = RadioPower,
                RadioFEC = RadioFEC,
                BaseID = BaseID,
                GPRSPort = GPRSPort,
                GPRSDevice = GPRSDevice,
                NetworkType = NetworkType,
                UseBaseID = UseBaseID,
                RadioExtBaudRate = RadioExtBaudRate,
                RTCM31 = RTCM31,
                RTCM31ProcessMode = RTCM31ProcessMode,
                RTCM1025 = RTCM1025,
                        SendGPUID = SendGPUID,
                        GPUIDJobID = GPUIDJobID,
                        GPUIDUserID = GPUIDUserID,
                        UseRTKExtraSafe = UseRTKExtraSafe,
                        PPP = PPP,
                        FCCUse = FCCUse,
                        FCCCallSignInterval = FCCCallSignInterval,
                        FCCCallSignID = FCCCallSignID
            };
        }

        /// <summary>
        /// Order matches WriteObjectDummy: the device, the two nested objects, the mountpoint, then
        /// the scalar fields. RadioFEC is read near the end, after RTCM1025, not next to the other
        /// radio fields.
        /// </summary>
        [Java.Interop.Export("readObject", Throws = new[] { typeof(Java.IO.IOException), typeof(Java.Lang.ClassNotFoundException) })]
        private void ReadObjectDummy(Java.IO.ObjectInputStream source)
        {

            // Default deserialization
            source.DefaultReadObject();

            RTKDevice = (RTKDevice)source.ReadShort();

            // The nested objects go through the Java stream's own object serialization, so their
            // types must be serializable in that stream as well.
            Provider = (GSMProvider)source.ReadObject();
            NTRIPServer = (NTRIPServer)source.ReadObject();
            CurrentMountpoint = source.ReadUTF();
            
            // Convert set
            MessageType = (RTKMessageType)source.ReadShort();
            RadioChannel = source.ReadShort();
            RadioMode = source.ReadShort();
            RadioSpacing = source.ReadShort();
            RadioPower = source.ReadShort();
            RadioFrequenceList = source.ReadUTF();
            BaseID = source.ReadUTF();

            GPRSPort = source.ReadShort();
            GPRSDevice = (RTKDeviceModel)source.ReadShort();
            NetworkType = (RTKNetworkType)source.ReadShort();
            UseBaseID = source.ReadBoolean();
            RadioExtBaudRate = source.ReadInt();
            RTCM31 = source.ReadBoolean();
            RTCM31ProcessMode = (RTCM31ProcessMode)source.ReadShort();
            SendGPUID = source.ReadBoolean();
            GPUIDJobID = source.ReadUTF();
            GPUIDUserID = source.ReadUTF();
            UseRTKExtraSafe = source.ReadBoolean();
            RTCM1025 = source.ReadBoolean();
            RadioFEC = source.ReadBoolean();
            PPP = source.ReadBoolean();
            FCCUse = source.ReadBoolean();
            FCCCallSignInterval = source.ReadShort();
            FCCCallSignID = source.ReadUTF();
        }

        /// <summary>
        /// Mirror of ReadObjectDummy. Changing the position of any write here also requires the
        /// same change in the reader.
        /// </summary>
        [Java.Interop.Export("writeObject", Throws = new[] { typeof(Java.IO.IOException), typeof(Java.Lang.ClassNotFoundException) })]
        private void WriteObjectDummy(Java.IO.ObjectOutputStream destination)
        {

            // Default serialization
            destination.DefaultWriteObject();

            // The enum is narrowed to a short, as ReadObjectDummy expects.
            destination.WriteShort((short)RTKDevice);
            
            destination.WriteObject(Provider);
            destination.WriteObject(NTRIPServer);
            destination.WriteUTF(CurrentMountpoint);
            
            // Serialize Container
            destination.WriteShort((short)MessageType);
            destination.WriteShort((short)RadioChannel);
            destination.WriteShort((short)RadioMode);
            destination.WriteShort((short)RadioSpacing);
            destination.WriteShort((short)RadioPower);
            destination.WriteUTF(RadioFrequenceList);
            destination.WriteUTF(BaseID);
            destination.WriteShort((short)GPRSPort);
            destination.WriteShort((short)GPRSDevice);
            destination.WriteShort((short)NetworkType);
            destination.WriteBoolean(UseBaseID);
            destination.WriteInt(RadioExtBaudRate);
            destination.WriteBoolean(RTCM31);
            destination.WriteShort((short)RTCM31ProcessMode);
            destination.WriteBoolean(SendGPUID);
            destination.WriteUTF(GPUIDJobID);
            destination.WriteUTF(GPUIDUserID);
            destination.WriteBoolean(UseRTKExtraSafe);
            destination.WriteBoolean(RTCM1025);
            destination.WriteBoolean(RadioFEC);
            destination.WriteBoolean(PPP);
            destination.WriteBoolean(FCCUse);
            destination.WriteShort((short)FCCCallSignInterval);
            destination.WriteUTF(FCCCallSignID);

        }

        /// <summary>
        /// True only for the internal and external radio devices. GPRS and no-device settings
        /// return false.
        /// </summary>
        public bool IsRadio()
        {
            return ((RTKDevice == RTKDevice.rtkRadioExternal) || (RTKDevice == RTKDevice.rtkRadioInternal)); 
        }
        
        /// <summary>
        /// Splits the list on '|' and replaces one entry in place. Valid channels are 1 to count-1,
        /// so index 0 is never written. With list "a|b|c", channel 2 and frequency 435.5, the list
        /// becomes "a|b|435.5". The number is formatted with the current culture, which
        /// GetChannelFrequency also uses when parsing.
        /// </summary>
        public bool SetChannelFrequency(short channel, double frequency)
        {
            string[] Buffer;
            Buffer = RadioFrequenceList.Split('|');
            string Result = "";

            // An empty list splits to a single empty entry, so every channel fails there. Channel
            // 0, a negative channel or one past the end returns false and leaves the list
            // unchanged.
            if ((channel > 0) & (channel < Buffer.Length))
            {
                Buffer[channel] = frequency.ToString();
                // Rebuilds the string with '|' separators, which gives the same result as joining
                // the array.
                for (int i = 0; i < Buffer.Length; i++)
                {
                    if (i == 0)
                    {
                        Result = Buffer[i];
                    }
                    else
                    {
                        Result += "|" + Buffer[i];    
                    }
                }

                RadioFrequenceList = Result;
                return true;
            }

            return false;
        }

        public bool GetChannelFrequency(short channel, out double frequency)
        {
            string[] Buffer;
            frequency = 0;
            Buffer = RadioFrequenceList.Split('|');

            if ((channel > 0) & (channel < Buffer.Length))
            {
                frequency = Convert.ToDouble(Buffer[channel]);
                return true;
            }

            return false;
        }

    }

    /// <summary>
    /// GPS instrument profile that combines the receiver settings, RTK link settings, antenna data
    /// and base coordinates on top of the shared InstrumentProfile fields.
    /// </summary>
    public class InstrumentProfileGPS : InstrumentProfile
    {

        public GPSSettings GPSSettings;

        public RTKSettings RTKSettings;

        public GPSAntenna AntennaSettings;

        public MIRITIA.Topo.GPS.GPSPosition BaseGPSPosition;

        /// <summary>
        /// The flag picks rover or base, and fresh sub-settings are created so no field starts out
        /// null.
        /// </summary>
        public InstrumentProfileGPS(bool bRover)
        {
            if (bRover)
            {
                IntrumentType = InstrumentType.itGPSRover;
            }
            else
            {
                IntrumentType = InstrumentType.itGPSBase;
            }

            RTKSettings = new RTKSettings();
            GPSSettings = new GPSSettings();
            AntennaSettings = new GPSAntenna();
            BaseGPSPosition = new MIRITIA.Topo.GPS.GPSPosition();
        }

        /// <summary>
        /// The JNI constructor leaves the instrument type as the base class sets it, and it creates
        /// the sub-objects so ReadObjectDummy can write into BaseGPSPosition.
        /// </summary>
        public InstrumentProfileGPS(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
            RTKSettings = new RTKSettings();
            GPSSettings = new GPSSettings();
            AntennaSettings = new GPSAntenna();
            BaseGPSPosition = new MIRITIA.Topo.GPS.GPSPosition();
        }

        /// <summary>
        /// The rover flag is passed to the constructor and IntrumentType is then copied explicitly.
        /// ComSettings, the two settings objects and the antenna are cloned, while BaseGPSPosition
        /// is assigned directly instead of cloned.
        /// </summary>
        public InstrumentProfileGPS Clone()
        {

            return new InstrumentProfileGPS(IntrumentType == InstrumentType.itGPSRover)
            {
                ComSettings = ComSettings.Clone(),
                Current = Current,
                IDInstrument = IDInstrument,
                IntrumentType = IntrumentType,
                Name = Name,
                GPSSettings = GPSSettings.Clone(),
                RTKSettings = RTKSettings.Clone(),
                AntennaSettings = AntennaSettings.Clone(),
                BaseGPSPosition = BaseGPSPosition
            };
        }

        /// <summary>
        /// Unlike the settings classes, this reader calls no default read. Only these fields are in
        /// the stream, so inherited members such as Name or ComSettings are not restored here. The
        /// base position is read as height, latitude and longitude, in that order.
        /// </summary>
        [Java.Interop.Export("readObject", Throws = new[] { typeof(Java.IO.IOException), typeof(Java.Lang.ClassNotFoundException) })]
        private void ReadObjectDummy(Java.IO.ObjectInputStream source)
        {
            RTKSettings = (RTKSettings)source.ReadObject();
            GPSSettings = (GPSSettings)source.ReadObject();
            AntennaSettings = (GPSAntenna)source.ReadObject();
            BaseGPSPosition.Height = source.ReadDouble();
            BaseGPSPosition.Latitude = source.ReadDouble();
            BaseGPSPosition.Longitude = source.ReadDouble();
        }

        /// <summary>
        /// Writes the three child objects and then height, latitude and longitude, matching the
        /// order in ReadObjectDummy.
        /// </summary>
        [Java.Interop.Export("writeObject", Throws = new[] { typeof(Java.IO.IOException), typeof(Java.Lang.ClassNotFoundException) })]
        private void WriteObjectDummy(Java.IO.ObjectOutputStream destination)
        {
            destination.WriteObject(RTKSettings);
            destination.WriteObject(GPSSettings);
            destination.WriteObject(AntennaSettings);
            destination.WriteDouble(BaseGPSPosition.Height);
            destination.WriteDouble(BaseGPSPosition.Latitude);
            destination.WriteDouble(BaseGPSPosition.Longitude);
        }
        
        /// <summary>
        /// Builds a multi-line status text with Italian labels, each line ended by Common.CR. The
        /// role line depends on whether the profile is a rover or a base, and an unknown type gives
        /// no role line. The model line always follows.
        /// </summary>
        public string ConnectionData(string sBrand, string sModel, string sSN)
        {
            string Result;

            if (IntrumentType == InstrumentType.itGPSRover)
            {
                Result = "Connesso: Rover GPS" + MIRITIA.Core.Common.CR;
            }
            else if (IntrumentType == InstrumentType.itGPSBase)
            {
                Result = "Connesso: Base GPS" + MIRITIA.Core.Common.CR;
            }
            else
            {
                Result = "";
            }

            Result = Result + "Modello: " + sBrand + " - " + sModel + MIRITIA.Core.Common.CR;

            // Reads sSN.Length, so a null serial number throws here. An empty one just omits the
            // S/N line.
            if (sSN.Length > 0)
            {
                Result = Result + "S/N: " + sSN + MIRITIA.Core.Common.CR;
            }

            // Internal and external GPRS share one branch and the same label, both showing the
            // NTRIP server, mountpoint, user and message type. Only the internal device adds the
            // provider name.
            if ((RTKSettings.RTKDevice == RTKDevice.rtkGPRSInternal) | (RTKSettings.RTKDevice == RTKDevice.rtkGPRSExternal))
            {
                Result += "RTK Device: Internal GPRS";
                Result = Result + "Server: " + RTKSettings.NTRIPServer.Name + MIRITIA.Core.Common.CR;
                Result = Result + "Mountpoint: " + RTKSettings.CurrentMountpoint + MIRITIA.Core.Common.CR;
                Result = Result + "UserID: " + RTKSettings.NTRIPServer.UserID + MIRITIA.Core.Common.CR;
                Result = Result + "Message type: " + RTKSettings.MessageType.ToString() + MIRITIA.Core.Common.CR;

                if (RTKSettings.RTKDevice == RTKDevice.rtkGPRSInternal)
                {
                    Result = Result + "Provider: " + RTKSettings.Provider.Name;
                }

            }
            else if (RTKSettings.RTKDevice == RTKDevice.rtkRadioInternal)
            {
                Result += "RTK Device: Internal Radio";
                Result = Result + "Channel: " + RTKSettings.RadioChannel.ToString();
            }
            else
            {
                Result += "RTK Device: Nessuno";
            }

            return Result;
        }

        /// <summary>
        /// Clears the antenna change flag. UpdateProfile does not clear it itself, so call this
        /// after the update has been handled, or the callback fires again on the next
        /// UpdateProfile.
        /// </summary>
        public void ResetModified()
        {
            AntennaSettings.Modified = false;
        }

        /// <summary>
        /// Calls ProcUpdateProfile with this profile only when the antenna has been modified and a
        /// handler is set. Otherwise it does nothing.
        /// </summary>
        public void UpdateProfile()
        {
            if (AntennaSettings.Modified)
            {
                if (ProcUpdateProfile != null)
                {
                    ProcUpdateProfile(this);
                }
            }
        }


        /// <summary>
        /// The stored antenna height is the measured height plus the offset for the current pole
        /// type. For example, 1.8 plus an offset of 0.1 stores 1.9.
        /// </summary>
        public void SetSmartPoleH(double dH)
        {
            AntennaSettings.Height = dH + InstrumentProfile.GetPoleOffseByType(AntennaSettings.PoleType);
        }



    }

    /// <summary>
    /// Plain holder for one log file entry. Size and date are kept as display strings, not as
    /// numbers.
    /// </summary>
    public class LogFileData : Java.Lang.Object
    {
        public string FileName { get; set; }
        public string FileSize { get; set; }
        public string FileDateTime { get; set; }

        public LogFileData()
        {
            FileName = "";
            FileSize = "";
            FileDateTime = "";
        }

        public LogFileData(string sFileName, string sFileSize, string sDateTime)
        {
            FileName = sFileName;
            FileSize = sFileSize;
            FileDateTime = sDateTime;
        }
    }

    /// <summary>
    /// Tilt estimator with two sources selected by CheckEBubbleType: device sensors (accelerometer
    /// alone, or accelerometer fused with magnetometer) or pitch and roll pushed from the GPS
    /// receiver. Sensor events are fed through SetSensorEventData, and callers read results through
    /// GetCurrentBubblePosition, which dispatches to the active handler.
    /// </summary>
    public class BubblePosition
    {
        

        /// <summary>
        /// Common signature of GetDeviceBubblePosition and GetGPSBubblePosition, so either can be
        /// stored in m_pGetCurrentBubblePosition.
        /// </summary>
        private delegate bool GetBubblePositionHandler(out float dX, out float dY, out float dDir, out bool bInterference);
        /// <summary>
        /// Lever arm used to turn an angle into an offset: offset = 2 × sin(angle). A tilt of 0.05
        /// rad gives about 0.1.
        /// </summary>
        private const double ANTENNA_HEIGHT_REF = 2;

        private float[] smooth = new float[3];
        /// <summary>
        /// SensorManager.GetOrientation fills index 0 with azimuth, 1 with pitch and 2 with roll,
        /// in radians. SetGPSBubblePitchRoll writes roll into index 1 and pitch into index 2. The
        /// tilt and offset code reads indices 1 and 2 as the two tilt axes.
        /// </summary>
        private float[] orientation = new float[3];

        /// <summary>
        /// mAccel and mGeomagnetic hold the latest filtered sample. The Ref arrays hold the
        /// batch-averaged vectors fed to GetRotationMatrix, and the Average arrays hold running
        /// sums divided later by m_iCountAcc and m_iCountGeo.
        /// </summary>
        private float[] mAccel = new float[3];
        private float[] mAccelRef = new float[3];
        private float[] mAccelAverage = new float[3];

        private float[] mGeomagnetic = new float[3];
        private float[] mGeomagneticRef = new float[3];
        private float[] mGeomagneticAverage = new float[3];

        /// <summary>
        /// Sixteen-element matrix from GenerateRotationMatrix, or null when the matrix could not be
        /// computed.
        /// </summary>
        private float[] rotationMatrix = new float[9];
        

        /// <summary>
        /// Set once a batch has been turned into an orientation, so repeated reads do not recompute
        /// it. Each sensor event, Calibrate and Reset clear it.
        /// </summary>
        private bool m_bUpdated;
        internal bool m_bBubblePos;
        internal bool m_bGPSBubblePos;

        internal float m_dBubbleOriginX;
        internal float m_dBubbleOriginY;

        /// <summary>
        /// Display rotation used as the row index 0 to 3 into the axis table in
        /// adjustAccelOrientation.
        /// </summary>
        private int m_iRotation;

        private int m_iCountAcc;
        private int m_iCountGeo;

        private bool m_bInterference;

        public bool UseOnlyAccelerometer;
        public bool BubbleCalibrated;

        internal TCheckSensorsMode m_CheckEBubbleType;

        /// <summary>
        /// Active position source. The constructor and the CheckEBubbleType setter swap it.
        /// </summary>
        private GetBubblePositionHandler m_pGetCurrentBubblePosition;

        public BubblePosition()
        {
            m_dBubbleOriginX = 0;
            m_dBubbleOriginY = 0;

            m_iRotation = 0;

            UseOnlyAccelerometer = false;
            Reset();

            m_CheckEBubbleType = TCheckSensorsMode.None;
            m_pGetCurrentBubblePosition = this.GetDeviceBubblePosition;
        }

        /// <summary>
        /// Clears only flags and counters. Calibration origins, running sums and the last
        /// orientation are left as they are.
        /// </summary>
        public void Reset()
        {
            m_bUpdated = false;
            m_bBubblePos = false;
            m_bGPSBubblePos = false;
            m_bInterference = false;
            
            m_iCountAcc = 0;
            m_iCountGeo = 0;

            BubbleCalibrated = false;
        }

        public SurfaceOrientation Rotation
        {
            set
            {
                m_iRotation = (int)value;
            }
        }

        /// <summary>
        /// Both GPS-receiver modes route reads to the pushed pitch and roll, and every other mode
        /// routes them to device sensors. Setting the current value again does nothing.
        /// </summary>
        internal TCheckSensorsMode CheckEBubbleType
        {
            set {
                if (m_CheckEBubbleType != value)
                {
                    if ((value == TCheckSensorsMode.EBubbleGPSReceiver) || (value == TCheckSensorsMode.TiltedPoleGPSReceiver))
                    {
                        m_pGetCurrentBubblePosition = this.GetGPSBubblePosition;
                    }
                    else
                    {
                        m_pGetCurrentBubblePosition = this.GetDeviceBubblePosition;
                    }

                    m_CheckEBubbleType = value;
                }
            }
        } 


        /// <summary>
        /// Clearing m_bUpdated on every event lets the next UpdateDeviceBubblePosition call
        /// recompute.
        /// </summary>
        public void SetSensorEventData(SensorEvent e)
        { 
            m_bUpdated = false;
            
            if (e.Sensor.Type == SensorType.Accelerometer)
            {
                // vOffset is a new zeroed array on every call, so the offset is 0.2 × raw and
                // mAccel ends up as 0.8 × raw. A raw z of 9.8 stores 7.84. This branch adds
                // nothing to the sums, so m_iCountAcc stays unchanged.
                if (UseOnlyAccelerometer)
                {
                    float[] vOffset = new float[3];
                    float[] rawValues = adjustAccelOrientation(m_iRotation, e.Values.ToArray());
                    float dHighpassFilter = 0.8f;

                    vOffset[0] = dHighpassFilter * vOffset[0] + (1 - dHighpassFilter) * rawValues[0];
                    vOffset[1] = dHighpassFilter * vOffset[1] + (1 - dHighpassFilter) * rawValues[1];
                    vOffset[2] = dHighpassFilter * vOffset[2] + (1 - dHighpassFilter) * rawValues[2];

                    mAccel[0] = rawValues[0] - vOffset[0];
                    mAccel[1] = rawValues[1] - vOffset[1];
                    mAccel[2] = rawValues[2] - vOffset[2];
                }
                else
                {
                    // The sample is remapped for display rotation, filtered against the previous
                    // mAccel, then added to the sums for batch averaging.
                    float[] newValue = adjustAccelOrientation(m_iRotation, e.Values.ToArray());
                    smooth = LowPassFilter.Filter(0.10f, 0.2f, newValue, mAccel);

                    mAccelAverage[0] = mAccelAverage[0] + smooth[0];
                    mAccelAverage[1] = mAccelAverage[1] + smooth[1];
                    mAccelAverage[2] = mAccelAverage[2] + smooth[2];
                    m_iCountAcc++;
                    
                    mAccel[0] = smooth[0];
                    mAccel[1] = smooth[1];
                    mAccel[2] = smooth[2];
                }
            }

            // Magnetometer events are filtered and added to the sums whether or not
            // UseOnlyAccelerometer is set.
            if (e.Sensor.Type == SensorType.MagneticField)
            {
                smooth = LowPassFilter.Filter(2f, 5f, e.Values.ToArray(), mGeomagnetic);

                mGeomagneticAverage[0] = mGeomagneticAverage[0] + smooth[0];
                mGeomagneticAverage[1] = mGeomagneticAverage[1] + smooth[1];
                mGeomagneticAverage[2] = mGeomagneticAverage[2] + smooth[2];
                m_iCountGeo++;

                mGeomagnetic[0] = smooth[0];
                mGeomagnetic[1] = smooth[1];
                mGeomagnetic[2] = smooth[2];
            }
        }

        /// <summary>
        /// Runs only when the batch is not yet processed and at least one accelerometer and one
        /// magnetometer event have arrived. It averages each sum (three events with z summing to
        /// 29.4 give 9.8), filters the result into the reference vectors, and derives orientation.
        /// The calibration origin is then subtracted: X from index 2 and Y from index 1.
        /// </summary>
        internal void UpdateDeviceBubblePosition()
        {
            if (!m_bUpdated && (m_iCountAcc > 0) && (m_iCountGeo > 0))
            {
                float[] vValues1 = new float[3];

                m_bUpdated = true;

                vValues1[0] = mAccelAverage[0] / m_iCountAcc;
                vValues1[1] = mAccelAverage[1] / m_iCountAcc;
                vValues1[2] = mAccelAverage[2] / m_iCountAcc;
                smooth = LowPassFilter.Filter(0.10f, 0.2f, vValues1, mAccelRef);
                mAccelRef[0] = smooth[0];
                mAccelRef[1] = smooth[1];
                mAccelRef[2] = smooth[2];

                vValues1[0] = mGeomagneticAverage[0] / m_iCountGeo;
                vValues1[1] = mGeomagneticAverage[1] / m_iCountGeo;
                vValues1[2] = mGeomagneticAverage[2] / m_iCountGeo;
                smooth = LowPassFilter.Filter(2, 5, vValues1, mGeomagneticRef);
                mGeomagneticRef[0] = smooth[0];
                mGeomagneticRef[1] = smooth[1];
                mGeomagneticRef[2] = smooth[2];

                rotationMatrix = GenerateRotationMatrix();
                // When GetRotationMatrix fails, the orientation keeps its previous values and
                // m_bBubblePos reports false.
                if (rotationMatrix != null)
                {
                    SensorManager.GetOrientation(rotationMatrix, orientation);
                    orientation[2] = orientation[2] - m_dBubbleOriginX;
                    orientation[1] = orientation[1] - m_dBubbleOriginY;
                    m_bBubblePos = true;
                }
                else
                {
                    m_bBubblePos = false;
                }

                // Sums and counters restart, so the next call averages only events that arrive
                // after this one.
                m_iCountAcc = 0;
                m_iCountGeo = 0;

                mAccelAverage[0] = 0;
                mAccelAverage[1] = 0;
                mAccelAverage[2] = 0;

                mGeomagneticAverage[0] = 0;
                mGeomagneticAverage[1] = 0;
                mGeomagneticAverage[2] = 0;


            }
        }

        /// <summary>
        /// The row for displayRotation gives two signs (columns 0 and 1) and two source indices
        /// (columns 2 and 3). For rotation 1 the result is x = -event[1], y = -event[0]; for
        /// rotation 0 it is x = event[0], y = -event[1]. A value outside 0 to 3 throws
        /// IndexOutOfRangeException.
        /// </summary>
        private static float[] adjustAccelOrientation(int displayRotation, float[] eventValues)
        {
            float[] values = new float[3];

            int[,] axisMap = new int[4, 4]
            {
                {1, -1, 0, 1},
                {-1, -1, 1, 0},
                {-1, 1, 0, 1},
                {1, 1, 1, 0}
            };

            values[0] = axisMap[displayRotation, 0] * eventValues[axisMap[displayRotation, 2]];
            values[1] = axisMap[displayRotation, 1] * eventValues[axisMap[displayRotation,3]];
            // The z axis is passed through without sign or swap.
            values[2] = eventValues[2];

            return (values);
        }
        
        /// <summary>
        /// Accelerometer-only mode computes angles directly from mAccel. Fused mode refreshes
        /// through UpdateDeviceBubblePosition and reads the stored orientation. Neither mode
        /// reports a direction or interference.
        /// </summary>
        private bool GetDeviceBubblePosition(out float dX, out float dY, out float dDir, out bool bInterference)
        {
            if (UseOnlyAccelerometer)
            {
                // ax, ay and az start at 0 on every call, so each is just 0.5 × mAccel. The equal
                // scaling cancels in the atan2 ratios and leaves the angles unchanged.
                double ALPHA = 0.5;
                double ax = 0, ay = 0, az = 0;
                double dX3, dY3;

                ax = (mAccel[0]) * ALPHA + (ax * (1.0 - ALPHA));
                ay = (mAccel[1]) * ALPHA + (ay * (1.0 - ALPHA));
                az = (mAccel[2]) * ALPHA + (az * (1.0 - ALPHA));
                
                dY3 = Math.Atan2(-ay, az) * (180.0 / Math.PI);
                dX3 = Math.Atan2(ax, Math.Sqrt(ay * ay + az * az)) * (180.0 / Math.PI);
                // Folds the angle around ±180: a positive a becomes 180 - a and a negative a
                // becomes -a - 180, so 170 maps to 10 and -170 maps to -10.
                dY3 = (dY3 >= 0) ? (180 - dY3) : (-dY3 - 180);


                // The degree values are stored as radians in the shared orientation array, then
                // shifted by the calibration origin.
                orientation[1] = (float)Utility.DegreesToRadians(dX3);
                orientation[2] = (float)Utility.DegreesToRadians(dY3);

                orientation[2] = orientation[2] - m_dBubbleOriginX;
                orientation[1] = orientation[1] - m_dBubbleOriginY;
                // In this mode dX comes from index 1 and dY from the negated index 2. The fused
                // branch below uses the opposite pairing and sign.
                dX = (float)(ANTENNA_HEIGHT_REF * Math.Sin((double)orientation[1]));
                dY = (float)(-ANTENNA_HEIGHT_REF * Math.Sin((double)orientation[2]));
                dDir = 0;
                bInterference = false;
                m_bBubblePos = true;
            }
            else
            {
                // If no new batch is available or the matrix fails, this returns the offset from
                // the previous orientation together with the previous m_bBubblePos.
                UpdateDeviceBubblePosition();
                dX = (float)(-ANTENNA_HEIGHT_REF * Math.Sin((double)orientation[2]));
                dY = (float)(ANTENNA_HEIGHT_REF * Math.Sin((double)orientation[1]));
                dDir = 0;
                bInterference = false;
            }

            return (m_bBubblePos);
        }

        /// <summary>
        /// Both reference arrays are assigned when the object is created and never replaced, so the
        /// null check always passes. The inclination matrix is not requested.
        /// </summary>
        private float[] GenerateRotationMatrix()
        {
            float[] rm = null;

            if (mAccelRef != null && mGeomagneticRef != null)
            {
                rm = new float[16];
                if (!SensorManager.GetRotationMatrix(rm, null, mAccelRef, mGeomagneticRef))
                {
                    rm = null;
                }
            }

            return (rm);
        }
        
        /// <summary>
        /// Uses only values pushed by SetGPSBubblePitchRoll, with no calibration origin applied. It
        /// returns false until the first push after construction or Reset.
        /// </summary>
        private bool GetGPSBubblePosition(out float dX, out float dY, out float dOrientation, out bool bInterference)
        {
            dX = (float)(ANTENNA_HEIGHT_REF * Math.Sin((double)orientation[1]));
            dY = (float)(-ANTENNA_HEIGHT_REF * Math.Sin((double)orientation[2]));
            dOrientation = orientation[0];
            bInterference = m_bInterference;

            return (m_bGPSBubblePos);
        }

        
        /// <summary>
        /// Marks GPS tilt data as available and overwrites all three orientation slots, which are
        /// shared with the device-sensor path.
        /// </summary>
        internal void SetGPSBubblePitchRoll(float dPitch, float dRoll, double dOrientation, bool bInterference)
        {
            m_bGPSBubblePos = true;
            orientation[1] = dRoll;
            orientation[2] = dPitch;
            orientation[0] = (float)dOrientation;
            m_bInterference = bInterference;
        }

        /// <summary>
        /// The tilt is always computed. dRadius changes only when GPS tilt data exists, so
        /// otherwise the caller's value stays. With height 2 and tilt 0.1 rad, the radius is about
        /// 0.1997.
        /// </summary>
        public bool GetBubbleTiltAndRadius(double dHAntenna, out float dTilt, ref double dRadius)
        {
            dTilt = GetCurrentTilt(); 

            if (m_bGPSBubblePos)
            {
                dRadius = dHAntenna * Math.Sin(dTilt);
            }

            return (m_bGPSBubblePos);
        }
        
        /// <summary>
        /// Combines the two axis angles into a single tilt from vertical: acos(cos a × cos b). Both
        /// at 0 give 0, and 0 with 0.1 gives 0.1.
        /// </summary>
        internal float GetCurrentTilt()
        {
            double pitch = orientation[1];
            return ((float)Math.Acos(Math.Cos(orientation[2]) * Math.Cos(pitch)));
            
        }

        /// <summary>
        /// Short overload that drops direction and interference. Both outputs are 0 when no handler
        /// is set.
        /// </summary>
        public bool GetCurrentBubblePosition(out float dX, out float dY)
        {
            bool bInt;
            float dDir;

            dX = 0;
            dY = 0;

            if (m_pGetCurrentBubblePosition != null)
            {
                return (m_pGetCurrentBubblePosition(out dX, out dY, out dDir, out bInt));
            }

            return false;
        }

        public bool GetCurrentBubblePosition(out float dX, out float dY, out float dDir, out bool bInterference)
        {
            dX = 0;
            dY = 0;
            dDir = 0;
            bInterference = false;

            if (m_pGetCurrentBubblePosition != null)
            {
                return (m_pGetCurrentBubblePosition(out dX, out dY, out dDir, out bInterference));
            }

            return false;
        }

        /// <summary>
        /// The accelerometer-only branch returns the last stored angles, which already have the
        /// origin subtracted. The fused branch recomputes from the current reference vectors
        /// without the origin and overwrites the shared orientation array, which affects later tilt
        /// and offset reads.
        /// </summary>
        public bool GetBubbleDirection(out float dX, out float dY)
        {
            if (UseOnlyAccelerometer)
            {
                dX = orientation[2];
                dY = orientation[1];

                return (true);
            }
            else
            {
                rotationMatrix = GenerateRotationMatrix();

                if (rotationMatrix != null)
                {
                    SensorManager.GetOrientation(rotationMatrix, orientation);
                    dX = orientation[2];
                    dY = orientation[1];

                    return (true);
                }

                dX = 0;
                dY = 0;
                return (false);
            }
        }

        /// <summary>
        /// The new origins are subtracted in later computations. Clearing m_bUpdated lets the next
        /// update apply them as soon as both counters are positive.
        /// </summary>
        public void Calibrate(float dOriginX, float dOriginY)
        {
            m_dBubbleOriginX = dOriginX;
            m_dBubbleOriginY = dOriginY;

            m_bUpdated = false;
        }

        /// <summary>
        /// Returns the stored origins so they can be saved and later restored through Calibrate.
        /// </summary>
        public void GetCalibrationData(out float dOriginX, out float dOriginY)
        {
            dOriginX = m_dBubbleOriginX;
            dOriginY = m_dBubbleOriginY;
        }


    }


    /// <summary>
    /// Value type, so assigning it copies all of its fields. Reset marks position, direction and
    /// speed as invalid and zeroes the stored values.
    /// </summary>
    internal struct CurrentGPSPosition
    {
        public bool m_bValidPosition;
        public GPSPosition m_gpsPosition;
        public GPSPosition m_gpsPosition4Dir;

        public bool m_bValidDirection;
        public double m_dDirection;
        public double m_dDirectionController;
        internal double m_dDirectionDiff;

        public bool m_bValidSpeed;
        public double m_dSpeed;

        public bool m_bManualCalcDirection;

        public bool IsMoving;

        public void Reset()
        {
            m_bValidPosition = false;
            m_gpsPosition.Reset();
            m_gpsPosition4Dir.Reset();
            m_dSpeed = 0;
            m_bValidDirection = false;
            m_bValidSpeed = false;
            // After Reset, direction is set to be computed manually (true), while every other flag
            // is false.
            m_bManualCalcDirection = true;
            IsMoving = false;
            m_dDirectionDiff = 0;
            m_dDirection = 0;
            m_dDirectionController = 0;
        } 
    }
}
