namespace MIRITIA.Instruments.GPS
{
    /// <summary>
    /// Internal structure for the qutality control parameters of the GPS measurements.
    /// </summary>
    internal struct GPSControlQuality
    {
        /// <summary>
        /// Defines if the quality control parameters are defined.
        /// </summary>
        public bool m_bDefined;

        /// <summary>
        /// Defines if the current quality control criterion should be checked.
        /// </summary>
        public bool m_bCurrentQualityCheck;

        /// <summary>
        /// Minimum number of epochs.
        /// </summary>
        public int m_iCondEpochsMax;

        /// <summary>
        /// Checkt the fixed position control criterion.
        /// </summary>
        public bool m_bCheckFixedPosition;

        /// <summary>
        /// Defines if the RMS control criteria should be checked.
        /// </summary>
        public bool m_bCondCheckRMS;

        /// <summary>
        /// Maximum horizontal RMS.
        /// </summary>
        public float m_dCondHRMSMax;

        /// <summary>
        /// Maximum vertical RMS.
        /// </summary>
        public float m_dCondVRMSMax;

        /// <summary>
        /// Defines if the age of correction control criteria should be checked.
        /// </summary>
        public bool m_bCheckAGE;

        /// <summary>
        /// Age of corrections.
        /// </summary>
        public short m_iAGEMax;

        /// <summary>
        /// Defines if the DOP control criteria should be checked.
        /// </summary>
        public bool m_bCondCheckDOP;

        /// <summary>
        /// Maximum DOP value.
        /// </summary>
        public float m_dCondDOPMax;

        /// <summary>
        /// Defines if the satellite control criteria should be checked.
        /// </summary>
        public bool m_bCondCheckSat;

        /// <summary>
        /// Mimimum number of visible satellites.
        /// </summary>
        public int m_iCondSatMin;

        /// <summary>
        /// Defines if the electronic bubble control criteria should be checke.
        /// </summary>
        public bool m_bCondCheckEBubble;

        /// <summary>
        /// Maximum electronic bubble error.
        /// </summary>
        public float m_dCondEBubbleMaxErr;

        /// <summary>
        /// Defines if the test was out because if the bubble.
        /// </summary>
        public bool m_bOutBecauseOfBubble;

        /// <summary>
        /// Resets the control quality parameters.
        /// </summary>
        public void Reset()
        {
            // Clearing the defined flag marks the criteria as not yet configured, even though
            // every threshold below is given a usable value.
            m_bDefined = false;
            m_bCurrentQualityCheck = false;
            // Despite its name, this field holds the minimum number of epochs, so three epochs are
            // required before a measurement can pass.
            m_iCondEpochsMax = 3;
            m_bCheckFixedPosition = false;
            // Only the RMS and correction age checks start enabled, and DOP, satellite count,
            // fixed position and bubble checks must be switched on explicitly.
            m_bCondCheckRMS = true;
            // The RMS limits are stored as floats, so 0.05 is held approximately and comparisons
            // near the limit may round.
            m_dCondHRMSMax = 0.05f;
            m_dCondVRMSMax = 0.05f;
            m_bCondCheckDOP = false;
            m_dCondDOPMax = 5;
            m_bCondCheckSat = false;
            m_iCondSatMin = 5;
            m_bCheckAGE = true;
            m_iAGEMax = 10;
            m_bCondCheckEBubble = false;
            m_dCondEBubbleMaxErr = 0.02f;
            // The bubble failure flag is cleared here so that a result from an earlier measurement
            // does not carry over after a reset.
            m_bOutBecauseOfBubble = false;
        }
    }
}
