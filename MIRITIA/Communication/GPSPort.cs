/*
 * Presents the Android GPS provider through the Serial port interface. Open only checks that the
 * GPS provider is enabled and marks the port open. The location, NMEA and status listeners are
 * registered separately by ActivateGPSListeners and removed by Close or DeactivateGPSListeners.
 * NMEA sentences are turned into bytes and fed to ProcessDataReceived like serial input, while
 * location fixes are logged and passed to the mock-location callback. WriteData does nothing, so
 * the port is input-only.
 */
using System;
using Android.Content;
using Android.Locations;
using Android.OS;
using MIRITIA.Core;

namespace MIRITIA.Communication
{
    public class GPSPort : Serial
    {
        private LocationManager m_locMgr;
        private LocationListener m_locListener;
        private NMEAListener m_NmeaListener;
        private GpsStutsListener m_GpsStatusListener;
        /// <summary>
        /// Optional callback that receives each fix. When it is null, fixes are only logged.
        /// </summary>
        private EventHandler_MockLocation m_OnMockLocation = null;

        /// <summary>
        /// The listeners are created once and reused, so each Remove call gets the same object that
        /// was registered.
        /// </summary>
        public GPSPort(Context context, EventHandler_MockLocation MockLocation) : base(context)
        {
            this.m_context = context;
            m_IsOpen = false;
            this.m_bConnected = false;
            m_OnMockLocation = MockLocation;
            m_locListener = new LocationListener(this);
            m_NmeaListener = new NMEAListener(this);
            m_GpsStatusListener = new GpsStutsListener(this);
           
        }


        /// <summary>
        /// The comm settings are ignored. Returns false without throwing when the GPS provider is
        /// off, and registers no listeners.
        /// </summary>
        public override bool Open(CommSettings comm)
        {
            m_locMgr = GetLocationManager();

            m_IsOpen = false;

            if (!m_locMgr.IsProviderEnabled(LocationManager.GpsProvider))
            {
                return false;
            }


            try
            {
               
                m_IsOpen = true;
                m_bConnected = true;

            }
            catch
            {
            }

            return m_IsOpen;
        }



        /// <summary>
        /// Returns false when the location service is unavailable, and otherwise whether the GPS
        /// provider is enabled.
        /// </summary>
        public static bool IsGPSLocalizationAvailable(Context context)
        {
            LocationManager locManager = context.GetSystemService(Context.LocationService) as LocationManager;

            if (locManager == null)
                return false;
            else
                return locManager.IsProviderEnabled(LocationManager.GpsProvider);
        }

        public static void EnableGPSLocalization(Android.App.Activity context, int requestCode) //En lugar de activarlo te espera a abrir la configuracion
        {

            // Opens the location settings screen. The activity later gets requestCode back through
            // its activity-result callback.
            context.StartActivityForResult(new Intent(Android.Provider.Settings.ActionLocationSourceSettings), requestCode);
        }



        /// <summary>
        /// Removes all three listeners but keeps m_locMgr cached, unlike DeactivateGPSListeners.
        /// </summary>
        public override void Close()
        {
            m_IsOpen = false;
            this.m_bConnected = false;

            if (m_locMgr != null)
            {

                m_locMgr.RemoveNmeaListener(this.m_NmeaListener);
                m_locMgr.RemoveGpsStatusListener(this.m_GpsStatusListener);
                m_locMgr.RemoveUpdates(this.m_locListener);

            }
        }

        public override void Dispose(bool bFinalDispose)
        {
        }

        /// <summary>
        /// Looks up the service on first use and caches it. A null result is not cached, so the
        /// lookup is tried again on the next call.
        /// </summary>
        private LocationManager GetLocationManager()
        {
            if (m_locMgr == null)
            {
                m_locMgr = m_context.GetSystemService(Context.LocationService) as LocationManager;
            }

            return m_locMgr;
        }

        public void ActivateGPSListeners()
        {
            try
            {
                m_locMgr = GetLocationManager();
                // Asks for fixes at least 2000 ms apart, with a minimum distance of 0 metres.
                m_locMgr.RequestLocationUpdates(LocationManager.GpsProvider, 2000, 0, m_locListener);
                m_locMgr.AddNmeaListener(m_NmeaListener);
                m_locMgr.AddGpsStatusListener(m_GpsStatusListener);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Disposes the manager wrapper and clears it, so the next GetLocationManager fetches a new
        /// one. Any exception is swallowed, including when the manager is already null.
        /// </summary>
        public void DeactivateGPSListeners()
        {
            try
            {
                m_locMgr.RemoveNmeaListener(m_NmeaListener);
                m_locMgr.RemoveGpsStatusListener(m_GpsStatusListener);
                m_locMgr.RemoveUpdates(m_locListener);
                m_locMgr.Dispose();
                m_locMgr = null;
            }
            catch
            {
            }
        }

        public class NMEAListener : Java.Lang.Object, GpsStatus.INmeaListener
        {

            private GPSPort m_gps = null;

            public NMEAListener()
            {

            }

            public NMEAListener(GPSPort gps)
            {
                m_gps = gps;
            }

            /// <summary>
            /// The whole sentence string becomes one byte array and is passed on with its full
            /// length.
            /// </summary>
            public void OnNmeaReceived(long timestamp, string nmea)
            {
                byte[] data = StringConverter.StringToByteArray(nmea);

                m_gps.ProcessDataReceived(data, data.Length);

            }

        }

        public class GpsStutsListener : Java.Lang.Object, GpsStatus.IListener
        {
            private GPSPort m_gps = null;

            public GpsStutsListener()
            {

            }
            public GpsStutsListener(GPSPort gps)
            {
                m_gps = gps;
            }



            /// <summary>
            /// Every case is empty, so status events have no effect.
            /// </summary>
            public void OnGpsStatusChanged(GpsEvent e)
            {
                switch (e)
                {
                    case GpsEvent.FirstFix:

                        break;
                    case GpsEvent.SatelliteStatus:

                        break;
                    case GpsEvent.Started:

                        break;
                    case GpsEvent.Stopped:

                        break;
                }
            }

        }




        public class LocationListener : Java.Lang.Object, ILocationListener
        {
            GPSPort m_gps = null;

            public LocationListener()
            {

            }

            public LocationListener(GPSPort gps)
            {
                m_gps = gps;
            }

            /// <summary>
            /// Logs latitude and longitude with 6 decimals, altitude with 3 and accuracy with 6,
            /// then passes the fix to the callback if one is set.
            /// </summary>
            public void OnLocationChanged(Android.Locations.Location location)
            {

                if (m_gps != null)
                {
                    m_gps.WriteLogFile("OnLocationChanged:" + location.Latitude.ToString("F6") + "," + location.Longitude.ToString("F6") + ","
                                        + location.Altitude.ToString("F3") + ", " + location.Accuracy.ToString("F6"));
                    if (m_gps.m_OnMockLocation != null)
                    {
                        m_gps.m_OnMockLocation(location);
                    }

                }
            }

            public void OnProviderDisabled(string provider)
            {

            }

            public void OnProviderEnabled(string provider)
            {

            }

            public void OnStatusChanged(string provider, Availability status, Bundle extras)
            {

            }
        }


        public override void WriteData(byte[] sendData, bool bWaitResponse)
        {

        }

        public override bool IsOpen => m_IsOpen;

        public override PortType Port
        {
            get
            {
                return PortType.GPSHardware;
            }
        }

        /// <summary>
        /// Last known GPS fix, or null when there is none or no location manager is available.
        /// </summary>
        public Android.Locations.Location LastLocation
        {
            get
            {
                return (GetLocationManager()?.GetLastKnownLocation(LocationManager.GpsProvider));
            }
        }
    }

}
