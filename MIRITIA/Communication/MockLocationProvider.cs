/*
 * Registers an Android test location provider under a given name and feeds fabricated fixes into
 * it through LocationManager. The constructor adds and enables the provider and records in
 * Available whether that succeeded. SetLocation builds a Location stamped with the current time
 * and passes it to the provider. Reset removes and re-adds the provider with the same settings,
 * and Close removes it. Each method fetches LocationManager again from the stored Context.
 */
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Hardware;
using Java.Lang;

namespace MIRITIA.Communication
{
    public class MockLocationProvider
    {

        private Context ctx;
        private string providerName;

        public bool Available;

        /// <summary>
        /// Available becomes false if adding or enabling the provider throws; no other method
        /// checks it before using the provider.
        /// </summary>
        public MockLocationProvider(string name, Context ctx)
        {

            this.providerName = name;
            this.ctx = ctx;
            try {

                LocationManager lm = (LocationManager)ctx.GetSystemService(Context.LocationService);
                // The flags declare no network, satellite, cell or cost requirement, and support
                // for altitude and bearing but not speed, which matches the fields SetLocation
                // fills.
                lm.AddTestProvider(providerName, false, false, false, false, true, false, true, Power.NoRequirement, SensorStatus.AccuracyHigh);
                
                //allow test provider
                lm.SetTestProviderEnabled(providerName, true);
                Available = true;

                

            } catch {
                Available = false;
            }
        }

        /// <summary>
        /// Unlike the constructor, Reset catches nothing, so any failure reaches the caller and
        /// Available is left unchanged.
        /// </summary>
        public void Reset()
        {
            LocationManager lm = (LocationManager)ctx.GetSystemService(Context.LocationService);
            lm.RemoveTestProvider(this.providerName);
            lm.AddTestProvider(this.providerName, false, false, false, false, true, false, true, Power.NoRequirement, SensorStatus.AccuracyHigh);
            lm.SetTestProviderEnabled(providerName, true);
        }

        public void SetLocation(double lat, double lon, double height, double accuracyH, double dir)
        {
            // set a new location
            LocationManager lm = (LocationManager)ctx.GetSystemService(Context.LocationService);
            Location location = new Location(this.providerName);

            location.Latitude= lat;
            location.Longitude= lon;
            location.Altitude= height;
            // Location stores accuracy and bearing as floats, so the double arguments are
            // narrowed.
            location.Accuracy = (float)accuracyH;
            location.Bearing = (float)dir;
            location.Time = JavaSystem.CurrentTimeMillis();

            // On API 17 and later a fix without elapsed realtime counts as incomplete, so it is
            // set whenever the platform supports it.
            if ((int)Build.VERSION.SdkInt >= 17)
            {
                location.ElapsedRealtimeNanos = SystemClock.ElapsedRealtimeNanos();
            }

            lm.SetTestProviderLocation(this.providerName, location);


        }

        /// <summary>
        /// Errors are swallowed so Close can be called even if the constructor failed or the
        /// provider is already gone.
        /// </summary>
        public void Close()
        {
            try
            {
                LocationManager lm = (LocationManager)ctx.GetSystemService(Context.LocationService);
                lm.RemoveTestProvider(this.providerName);
                
            }
            catch
            {
            }
        }
    }
}
