using MIRITIA.Topo.GPS;

namespace Zenith_Manager_Android.GPS
{
    /// <summary>
    /// Zenith models
    /// </summary>
    public enum GNSSModel
    {
        /// <summary>
        /// None is the first member, so it is the default value of an unset GNSSModel field.
        /// </summary>
        None,
        ZalnolixZenith06,
        ZalnolixZenith15,
        ZalnolixZenith16,
        ZalnolixZenith25,
        ZalnolixZenith25PRO,
        ZalnolixZenith40,
        ZalnolixZenith45PRO,
        ZalnolixZenith03,
    }

    /// <summary>
    /// Position update period in milliseconds, as GPSSettings.UpdateFrequency stores it.
    /// </summary>
    public enum GPSUpdateFrequency
    {
        everySecond = 1000,
        twoTimesForSecond = 500,
        fiveTimesForSecond = 200,
        tenTimesForSecond = 100,
        twentyTimesForSecond = 50,
    }

    /// <summary>
    /// GPSPollingRequest
    /// </summary>
    public enum GPSPollingRequest
    {
        prNone,
        prStandard,
    }

    /// <summary>
    /// Gets the quality flag
    /// </summary>
    public enum GPSFixQuality
    {
        /// <summary>
        /// fqUnknown is the default value, so a fix with no reported quality reads as unknown
        /// rather than as a real fix type.
        /// </summary>
        fqUnknown,
        fqRTKFixed,
        fqRTKFloat,
        fqDGPS,
        fqAutonomous,
        fqQuickFix,
        fqStartConvergencePPP,
        fqEndConvergencePPP,
    }

    /// <summary>
    /// IsAnError marks whether the message text reports a failure rather than ordinary traffic.
    /// </summary>
    public delegate void OnGPSReceiveMessaggesEventHandler(string sMessage, bool IsAnError);

    public delegate void OnGPSSendMessaggesEventHandler(string sMessage, bool IsAnError);

    public delegate void OnGPSReconnectingEventHandler(GPSReceiver GPS);

    public delegate void OnGPSConnectedEventHandler(GPSReceiver GPS, string sMessage);

    public delegate void OnGPSImpossibleToConnectEventHandler(GPSReceiver GPS, string sMessage);

    public delegate void OnGPSEventHandler(GPSReceiver GPS);

    public delegate void OnGPSProgressEventHandler(GPSReceiver GPS, int iProgress);

    public delegate void OnGPSGetBatteryLevelEventHandler(int iLevel);

    public delegate void OnGPSNewEpochEventHandler(short iEpochs);

    public delegate void OnGPSMeasureCompletedEventHandler();

    public delegate void OnGPSCheckQualityChangedEventHandler(bool bQualityOK);

    public delegate void OnChangeAntennaHeight(double dAntennaHeight);

    public delegate bool OnCalculateNEZEventHandler(GPSPosition pos, out MIRITIA.Core.XYZPoint posENZ);

    public delegate void OnGPSRTCM1025EventHandler(RTCM1025 rtcm1025);

    public delegate string[] OnLanguageStringsEventHandlerGPS();

    /// <summary>
    /// The four values are RMS figures passed as float, separate from the double coordinates in
    /// SetPosition.
    /// </summary>
    public delegate void SetRMS(float dXRMS, float dYRMS, float dHRMS, float dVRMS);

    /// <summary>
    /// Coordinates come as three separate doubles with no accuracy attached; accuracy arrives
    /// through SetRMS.
    /// </summary>
    public delegate void SetPosition(
              double dLat
            , double dLong
            , double dHeight);

    public enum TCheckSensorsMode { None, EBubbleDevice, EBubbleGPSReceiver, TiltedPoleGPSReceiver};

    /// <summary>
    /// Satellite constellations
    /// </summary>
    public enum SatelliteType
    {
        /// <summary>Satellite of the GPS constellation</summary>
        stGPS = 1,
        /// <summary>Satellite of the Russian GLONASS constellation</summary>
        stGLONASS = 2,
        /// <summary>Satellite of the European GALILEO constellation</summary>
        stGALILEO = 3,
        /// <summary>Satellite of an SBAS augmentation system</summary>
        stSBAS = 4,
        /// <summary>Satellite of the Chinese BEIDOU constellation</summary>
        stBEIDOU = 5,
        /// <summary>Satellite of an unknown constellation</summary>
        stUnknown = 6
    }
}
