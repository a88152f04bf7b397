/*
 * Holds one GPS receiver's fix data, message counters and running sample statistics in a single
 * mutable struct, and ClearState puts every field back to a zero, empty or unknown value. Because
 * it is a value type, each copy has its own counters, but copies share the three sample lists, so
 * clearing one copy empties the lists that the others see.
 */
using System;
using System.Collections.Generic;
using MIRITIA.Topo.GPS;

namespace App.Gps.Settings
{

    struct GpsFixState
    {
        public bool HasFix;
        public bool HasAltitude;
        public short SatellitesInUse;
        public GPSPosition LastPosition;
        public short MessageCount;
        public short SentenceCount;
        public short ChecksumErrorCount;
        public short SatelliteCount;
        public short RejectedCount;
        public float Hdop;
        public float Vdop;
        public float Pdop;
        public float Course;
        public Zenith_Manager_Android.GPS.GPSFixQuality Quality;
        public float Altitude;
        public float GeoidSeparation;
        public float Speed;
        public float Heading;
        public DateTime FixTime;
        public DateTime LastUpdateTime;
        /// <summary>
        /// These lists are null in a default-constructed struct until ClearState first runs, so
        /// call it before adding samples.
        /// </summary>
        public List<double> LatitudeSamples;
        public List<double> LongitudeSamples;
        public List<double> AltitudeSamples;
        public double MeanLatitude;
        public double MeanLongitude;
        public double MeanAltitude;
        public double MaxSpeed;
        public double MaxAltitude;
        public double MinAltitude;
        public float Distance;

        public void ClearState()
        {
            HasAltitude = false;
            HasFix = false;
            SatellitesInUse = 0;
            LastPosition.Reset();
            MessageCount = 0;
            SentenceCount = 0;
            ChecksumErrorCount = 0;
            SatelliteCount = 0;
            RejectedCount = 0;
            Hdop = 0.0f;
            Vdop = 0.0f;
            Pdop = 0.0f;
            Course = 0.0f;
            Quality = Zenith_Manager_Android.GPS.GPSFixQuality.fqUnknown;
            Altitude = 0.0f;
            Speed = 0.0f;
            GeoidSeparation = 0.0f;
            Heading = 0.0f;
            // Zero ticks equals DateTime.MinValue, which serves as the no-time-yet value for both
            // timestamps.
            FixTime = new DateTime(0);
            LastUpdateTime = new DateTime(0);

            // Only LatitudeSamples is tested, so the three lists are expected to be null or
            // allocated together. Existing lists are cleared in place rather than replaced.
            if (LatitudeSamples == null)
            {
                LatitudeSamples = new List<double>();
                LongitudeSamples = new List<double>();
                AltitudeSamples = new List<double>();
            }
            else
            {
                LatitudeSamples.Clear();
                LongitudeSamples.Clear();
                AltitudeSamples.Clear();
            }
            // The averages are zeroed together with the emptied lists, so they match having no
            // samples.
            MeanLatitude = 0.0;
            MeanLongitude = 0.0;
            MeanAltitude = 0.0;
            MaxSpeed = 0.0;
            MaxAltitude = 0.0;
            MinAltitude = 0.0;
            Distance = 0.0f;
        }
    }
}
