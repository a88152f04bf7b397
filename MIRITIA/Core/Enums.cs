namespace MIRITIA.Core
{
    /// <summary>
    /// Angle units and display forms. The parts spell the same unit several ways; those names are
    /// aliases of one member.
    /// </summary>
    public enum AngleType
    {
        atRadians = 0,
        atDegree = 1,
        atGrades = 2,
        /// <summary>Sexagesimal degrees, minutes and seconds.</summary>
        DMS = 3,
        AzimBearing = 4,
        Slope = 5,
        Cc = 6,
        ANGLE_MINUSPI_PLUSPI = 7,

        Radiant = atRadians,
        Radian = atRadians,
        Radians = atRadians,
        Rad = atRadians,
        atRAD = atRadians,
        Dd = atDegree,
        Deg360 = atDegree,
        Gon = atGrades,
        GRADS400 = atGrades,
        Sexagesimal = DMS,
        DegMinSecs = DMS,
        Decsecs = DMS,
        atGradesMinutiSeconds = DMS,
    }

    public enum AngleDirection
    {
        adNone = 0,
        CCW = 1,
        CW = 2,
        adEast = 3,

        Simple = adNone,
    }

    public enum AzimuthMode
    {
        amNONE = 0,
        /// <summary>Quadrant bearings such as "N 12°30'45" E".</summary>
        North = 1,
        NorthZeroClockwise = 2,
        NorthXEastY = 3,
    }

    /// <summary>
    /// Distance units. The order of the first four is the one the unit buttons rotate through
    /// (Meters 0, IntFeet 1, Feet 2, Inches 3).
    /// </summary>
    public enum DistanceUnits
    {
        Meters = 0,
        IntFeet = 1,
        /// <summary>US survey foot.</summary>
        Feet = 2,
        Inches = 3,
        Centimeter = 4,
        Yard = 5,
        Degree = 6,
        Gon = 7,

        International_Feet = IntFeet,
        International_Foot = IntFeet,
        US_Foot = Feet,
        Inch = Inches,
        International_Inch = Inches,
    }

    public enum AreaUnits
    {
        SqMeters = 0,
    }

    public enum SlopeType
    {
        Degree = 0,
    }

    public enum StationType
    {
        Decimal = 0,
        /// <summary>Kilometre stations, "12+345.678".</summary>
        PK = 1,
        /// <summary>20-unit stations, "2+05.50".</summary>
        Progressiva = 2,

        Format_0xxx_xxx = PK,
    }
}
