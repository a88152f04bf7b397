namespace MIRITIA.Topo
{
    /// <summary>
    /// observation type
    /// </summary>
    public enum HorizontalNetAdjObservationType
    {
        /// <summary>
        /// Distance
        /// </summary>
        Distance,
        /// <summary>
        /// Angle
        /// </summary>
        Angle,
        /// <summary>
        /// Azimuth
        /// </summary>
        Azimuth
    }
}
