/*
 * Holds one GPS session's mutable values: fix, last and reference positions, calibration, heading,
 * speed, altitude, distance, and the recording, enabled and alarm flags. ResetState returns all of
 * them to a start state.
 */
using Zenith_Manager_Android.GPS;
using MIRITIA.Topo.GPS;

namespace App.Gps.Settings
{
    struct SessionState
    {
        public bool HasFix;
        public GPSPosition LastPosition;
        public GPSPosition ReferencePosition;
        public bool IsCalibrated;
        public double Heading;
        public double Speed;
        internal double Altitude;
        public bool IsRecording;
        public double Distance;
        public bool IsEnabled;
        public bool IsAlarmActive;

        /// <summary>
        /// Clears or zeroes every field except IsEnabled, which it sets to true. Because
        /// SessionState is a struct, calling this on a copy leaves the original unchanged.
        /// </summary>
        public void ResetState()
        {
            HasFix = false;
            LastPosition.Reset();
            ReferencePosition.Reset();
            Distance = 0.0;
            IsCalibrated = false;
            IsRecording = false;
            IsEnabled = true;
            IsAlarmActive = false;
            Altitude = 0.0;
            Heading = 0.0;
            Speed = 0.0;
        }
    }
}
