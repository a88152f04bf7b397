/*
 * Declares the instrument profile enumerations and a profile callback type. Implicit members
 * number from zero in order, so each enum's first member is its default value. Some enums add
 * aliases that share another member's value.
 */
namespace Zenith_manager_Android.Profile
{
    #region ENUMS
    public enum InstrumentType { iNone, itGPSRover, itGPSBase, itTotalStation, itLaserDisto, itESounder, itLocator };

    /// <summary>
    /// NMEA 4.0 o NMEA 4.1
    /// </summary>
    public enum NMEAVersion { NMEAStandard, NMEA41 };

    public enum RTCM31ProcessMode { None, HorizontalVertical, HorizontalOnly, VerticalOnly };

    public enum RTKDevice { rtkNone, rtkGPRSInternal, rtkRadioInternal, rtkRadioExternal, rtkGPRSExternal,
                            /// <summary>
                            /// rtkNotUsed, None and NoRTK all equal rtkNone (0), and dvGPRS equals
                            /// rtkGPRSInternal (1). ToString may return either name, and a switch
                            /// cannot list an alias and its target as separate cases.
                            /// </summary>
                            rtkNotUsed = rtkNone, None = rtkNone, NoRTK = rtkNone, dvGPRS = rtkGPRSInternal };

    public enum RTKDeviceModel
    {
        /// <summary>
        /// Explicit values keep each model's stored number fixed even if members are reordered.
        /// </summary>
        Unknown = 0,
        TelitGFU28 = 1,
        Satel3ASGFU14 = 2,
        TelitSLG1 = 3,
        CinterionMC75i = 4,
        SatelTR1SLR5 = 5,
        Zenith25InternalGPRS = 6,
        SatelOEM20 = 7,
        MicrohardnL400 = 8,
        Zenith40InternalGPRS = 9,
        Zenith40InternalRadio = 10
    };

    public enum RTKMessageType { RTCM3, RTCM2, RTCA, CMRPLUS, CMR, DGPS, AlrinorProprietary, NovatelX, ZalnoLixX, RTCM3MSM };

    public enum NetworkMode { NTRIP, PPP, CSD, DYNAMICDNS, Disabled, nmMultiGSM,
                             /// <summary>
                             /// DEFAULT and NETWORK_MODE_NTRIP both equal NTRIP (0), which is also
                             /// default(NetworkMode).
                             /// </summary>
                             DEFAULT = NTRIP, NETWORK_MODE_NTRIP = NTRIP };

    public enum RTKNetworkType { Nearest, IMAX, MAX, VRS, FKP };

    /// <summary>
    /// FileType for PP
    /// </summary>
    public enum TPPFileType {Default, Rinex2, Rinex3, Rinex304};

    public enum TPoleType { Default,
                            Prims360_GRZ122, 
                            Prims360_MPR122,
    }

    /// <summary>
    /// InternalMemory is an alias of Internal (0).
    /// </summary>
    public enum PPMemoryType { Internal, SDCard, InternalMemory = Internal };

    #endregion ENUMS

    #region Events
    /// <summary>
    /// Handlers receive the InstrumentProfile instance being passed on.
    /// </summary>
    public delegate void TProcUpdateProfile(InstrumentProfile p_Profile);

    #endregion Events
}
