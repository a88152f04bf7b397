using System;
using System.Collections.Generic;

using MIRITIA.Topo.GPS;
using Zenith_Manager_Android.GPS;

namespace MIRITIA.Instruments.GPS
{
    /// <summary>
    /// Quality of the last fix as the receiver reported it: fix type, RMS, DOP, correction age,
    /// covariance and the bubble used by the quality control.
    /// </summary>
    internal class CurrentGPSQuality
    {
        public GPSFixQuality m_FixQuality;
        public short m_iConfidence;
        public float m_dXRMS;
        public float m_dYRMS;
        public float m_dHRMS;
        public float m_dVRMS;
        public short m_iAGE;
        public float m_dHDOP;
        public float m_dVDOP;
        public float m_dPDOP;
        public float m_dGDOP;
        public double m_dCovXX;
        public double m_dCovXY;
        public double m_dCovXZ;
        public double m_dCovYY;
        public double m_dCovYZ;
        public double m_dCovZZ;
        public BubblePosition m_BubblePos;

        public CurrentGPSQuality(BubblePosition bubblePos)
        {
            m_BubblePos = bubblePos;
            Reset();
        }

        public void Reset()
        {
            m_FixQuality = GPSFixQuality.fqUnknown;
            m_iConfidence = 0;
            m_dXRMS = m_dYRMS = m_dHRMS = m_dVRMS = 0;
            m_iAGE = 0;
            m_dHDOP = m_dVDOP = m_dPDOP = m_dGDOP = 0;
            m_dCovXX = m_dCovXY = m_dCovXZ = m_dCovYY = m_dCovYZ = m_dCovZZ = 0;
        }
    }

    /// <summary>
    /// A running static measure: the sum of the accepted epochs' positions, the epochs themselves
    /// for the deviation, and the worst quality seen over them.
    /// </summary>
    internal struct CurrentGPSMeasure
    {
        public bool m_bMeasuring;
        public bool m_bAddingEpoch;
        public short m_iEpochs;
        public GPSPosition m_pPosition;
        public List<double> vLat;
        public List<double> vLong;
        public List<double> vElev;
        public short m_iGPSCount;
        public short m_iGLSCount;
        public short m_iBDUCount;
        public short m_iSBASCount;
        public short m_iGALCount;
        public GPSFixQuality m_FixQuality;
        public float m_dHRMS;
        public float m_dVRMS;
        public float m_dXRMS;
        public float m_dYRMS;
        public float m_dHDOP;
        public float m_dVDOP;
        public float m_dPDOP;
        public float m_dGDOP;
        public double m_dCovXX;
        public double m_dCovXY;
        public double m_dCovXZ;
        public double m_dCovYY;
        public double m_dCovYZ;
        public double m_dCovZZ;
        public float m_dAntennaTilt;
        public DateTime UTCTimeStart;
        public DateTime UTCTimeEnd;

        public void Reset()
        {
            m_bMeasuring = false;
            m_bAddingEpoch = false;
            m_iEpochs = 0;
            m_pPosition.Reset();
            vLat = new List<double>();
            vLong = new List<double>();
            vElev = new List<double>();
            m_iGPSCount = m_iGLSCount = m_iBDUCount = m_iSBASCount = m_iGALCount = 0;
            m_FixQuality = GPSFixQuality.fqUnknown;
            m_dHRMS = m_dVRMS = m_dXRMS = m_dYRMS = 0;
            m_dHDOP = m_dVDOP = m_dPDOP = m_dGDOP = 0;
            m_dCovXX = m_dCovXY = m_dCovXZ = m_dCovYY = m_dCovYZ = m_dCovZZ = 0;
            m_dAntennaTilt = 0;
            UTCTimeStart = new DateTime(0);
            UTCTimeEnd = new DateTime(0);
        }
    }
}
