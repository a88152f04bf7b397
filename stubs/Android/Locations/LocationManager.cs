// Stand-in for Android.Locations.LocationManager: the phone's location providers, fed by the host.
using System;
using System.Collections.Generic;
using Android.Hardware;

namespace Android.Locations
{
    public partial class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";
        public const string PassiveProvider = "passive";

        readonly object sync = new object();
        readonly Dictionary<string, bool> enabled = new Dictionary<string, bool> { { GpsProvider, true }, { NetworkProvider, false }, { PassiveProvider, true } };
        readonly Dictionary<string, Location> last = new Dictionary<string, Location>();
        readonly List<KeyValuePair<string, ILocationListener>> listeners = new List<KeyValuePair<string, ILocationListener>>();
        readonly List<GpsStatus.INmeaListener> nmeaListeners = new List<GpsStatus.INmeaListener>();
        readonly List<GpsStatus.IListener> statusListeners = new List<GpsStatus.IListener>();
        readonly List<string> testProviders = new List<string>();

        /// <summary>The device's location service, as GetSystemService(LocationService) gives it.</summary>
        public static LocationManager Instance { get { return (LocationManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.LocationService); } }

        public bool IsProviderEnabled(string provider)
        {
            lock (sync)
            {
                bool on;
                return provider != null && enabled.TryGetValue(provider, out on) && on;
            }
        }

        public Location GetLastKnownLocation(string provider)
        {
            lock (sync)
            {
                Location l;
                return provider != null && last.TryGetValue(provider, out l) ? l : null;
            }
        }

        /// <summary>The first enabled provider (or any, when enabledOnly is false) that meets the accuracy asked.</summary>
        public string GetBestProvider(Criteria criteria, bool enabledOnly)
        {
            var order = criteria != null && criteria.Accuracy == Accuracy.Coarse
                ? new[] { NetworkProvider, GpsProvider } : new[] { GpsProvider, NetworkProvider };
            foreach (var p in order)
                if (!enabledOnly || IsProviderEnabled(p)) return p;
            return null;
        }

        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
        {
            if (provider == null || listener == null) throw new Java.Lang.IllegalArgumentException("provider and listener are required");
            lock (sync) listeners.Add(new KeyValuePair<string, ILocationListener>(provider, listener));
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            lock (sync) listeners.RemoveAll(p => p.Value == listener);
        }

        public bool AddNmeaListener(GpsStatus.INmeaListener listener)
        {
            lock (sync) if (!nmeaListeners.Contains(listener)) nmeaListeners.Add(listener);
            return true;
        }

        public void RemoveNmeaListener(GpsStatus.INmeaListener listener)
        {
            lock (sync) nmeaListeners.Remove(listener);
        }

        public bool AddGpsStatusListener(GpsStatus.IListener listener)
        {
            lock (sync) if (!statusListeners.Contains(listener)) statusListeners.Add(listener);
            return true;
        }

        public void RemoveGpsStatusListener(GpsStatus.IListener listener)
        {
            lock (sync) statusListeners.Remove(listener);
        }

        public void AddTestProvider(string name, bool requiresNetwork, bool requiresSatellite, bool requiresCell, bool hasMonetaryCost,
                                    bool supportsAltitude, bool supportsSpeed, bool supportsBearing, Power powerRequirement, SensorStatus accuracy)
        {
            lock (sync)
            {
                if (!testProviders.Contains(name)) testProviders.Add(name);
                if (!enabled.ContainsKey(name)) enabled[name] = false;
            }
        }

        public void SetTestProviderEnabled(string name, bool on)
        {
            lock (sync)
            {
                if (!testProviders.Contains(name)) throw new Java.Lang.IllegalArgumentException("Provider \"" + name + "\" unknown");
                enabled[name] = on;
            }
        }

        public void RemoveTestProvider(string name)
        {
            lock (sync)
            {
                if (!testProviders.Remove(name)) throw new Java.Lang.IllegalArgumentException("Provider \"" + name + "\" unknown");
                enabled.Remove(name);
                last.Remove(name);
            }
        }

        public void SetTestProviderLocation(string name, Location location)
        {
            lock (sync)
                if (!testProviders.Contains(name)) throw new Java.Lang.IllegalArgumentException("Provider \"" + name + "\" unknown");
            Deliver(name, location);
        }

        // ---- the host's side: the phone's own GNSS ----

        public void SetProviderEnabled(string provider, bool on)
        {
            lock (sync) enabled[provider] = on;
        }

        /// <summary>A fix from a provider: kept as its last known location and handed to its listeners.</summary>
        public void Deliver(string provider, Location location)
        {
            List<ILocationListener> targets = new List<ILocationListener>();
            lock (sync)
            {
                if (!IsProviderEnabled(provider)) return;
                last[provider] = location;
                foreach (var p in listeners)
                    if (p.Key == provider || p.Key == PassiveProvider) targets.Add(p.Value);
            }
            foreach (var l in targets) l.OnLocationChanged(location);
        }

        /// <summary>An NMEA sentence from the phone's GNSS chip, handed to the NMEA listeners.</summary>
        public void DeliverNmea(long timestamp, string nmea)
        {
            List<GpsStatus.INmeaListener> targets;
            lock (sync)
            {
                if (!IsProviderEnabled(GpsProvider)) return;
                targets = new List<GpsStatus.INmeaListener>(nmeaListeners);
            }
            foreach (var l in targets) l.OnNmeaReceived(timestamp, nmea);
        }

        public void DeliverGpsEvent(GpsEvent e)
        {
            List<GpsStatus.IListener> targets;
            lock (sync) targets = new List<GpsStatus.IListener>(statusListeners);
            foreach (var l in targets) l.OnGpsStatusChanged(e);
        }
    }
}
