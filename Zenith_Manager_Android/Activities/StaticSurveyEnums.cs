namespace Zenith_Manager_Android.Activities
{
    /// <summary>
    /// Positions of the occupation time list of the static survey screen.
    /// </summary>
    public enum enumTimeOccupation
    {
        Special = 0,
        Min5,
        Min10,
        Min15,
        Min20,
        Min30,
        Min45,
        Min60,
        Min90,
        Min120,
        Custom
    }

    /// <summary>
    /// Positions of the logging rate list of the static survey screen (the full list).
    /// </summary>
    public enum enumTimeLogging
    {
        RoverHighRate = 0,
        RoverMediumRate,
        RoverLowRate,
        Rover1Hz,
        Rover2Hz,
        Rover5Hz,
        Rover10Hz,
        Rover15Hz,
        Rover30Hz,
        Rover60Hz
    }

    /// <summary>
    /// The logging rates kept in GPSSettings.LoggingRate that are not a plain rate in Hz, as the
    /// base start page reads them.
    /// </summary>
    public enum GPS_FixInterval : short
    {
        RoverLowRate = 1000,
        RoverMediumRate = 1001,
        RoverHighRate = 1002
    }

    /// <summary>
    /// Positions of the post-processing file type list; position 0 is the receiver's default.
    /// </summary>
    public enum TPPSave
    {
        saveRinex2 = 1,
        saveRinex3 = 2,
        saveRinex304 = 3
    }
}
