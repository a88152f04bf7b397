/*
 * Fetches current, daily and hourly weather from the OpenWeatherMap web API and maps it to
 * app-level weather types and icon resources. One static OpenWeatherAPI instance, created by
 * InitOpenWeatherAPI, holds the Android context, location manager, last known location, language
 * and a cached current-weather reply. Every static query reads that instance, so
 * InitOpenWeatherAPI must run first. Location fixes arrive through the nested LocationListener,
 * which stores them on the instance. Queries build a URL, pass it to ProcessRequest and
 * deserialize the JSON reply with Json.NET into the data classes at the end of the file.
 */
using System;
using System.Collections.Generic;
using MIRITIA.Components.UI;
using Android.Content;
using Android.Locations;
using Android.OS;
using Newtonsoft.Json;

using MIRITIA.CoreAndroid;
using Resource = MIRITIAComponents.Resource;

namespace MIRITIA.Components
{ 
    /// <summary>
    /// App-level summary of current weather returned by CurrentWeatherByDeviceLocation and
    /// LastWeatherData; as a struct it is returned by value.
    /// </summary>
    public struct Weather
    {
        public WeatherType Type;
        public string IDCity;
        public string City;
        public string Description;
        public double Temp;

        /// <summary>
        /// Puts the struct into its "nothing known" state, with empty strings instead of null and a
        /// zero temperature.
        /// </summary>
        public void Reset()
        {
            Type = WeatherType.Anvailable;
            City = "";
            Description = "";
            IDCity = "";
            Temp = 0;
        }
    }

    public partial class OpenWeatherAPI
    {
        const string BASE_URI = "http://api.openweathermap.org/data/2.5/";
        private const string AppID = "YOUR_OPENWEATHERMAP_APPID";
        private Context m_context;
        /// <summary>
        /// Single shared instance used by all static members; null until InitOpenWeatherAPI runs.
        /// </summary>
        private static OpenWeatherAPI m_WeatherAPI;
        private LocationManager m_locMgr;
        private LocationListener m_locListener;
        /// <summary>
        /// Most recent fix, set either from GetLastKnownLocation or by LocationListener. It can
        /// stay null when no provider has a fix.
        /// </summary>
        private Android.Locations.Location m_Lastlocation;
        private bool m_Executing;
        /// <summary>
        /// Cached reply for CurrentWeatherByDeviceLocation; m_LastUpdate holds its fetch time.
        /// </summary>
        private CurrentWeatherData m_LastWeatherdata;
        private DateTime m_LastUpdate;

        /// <summary>
        /// Creates the instance and starts a location lookup only on the first call; later calls
        /// only change the language. A null sLanguage throws here, because Length is read without a
        /// check.
        /// </summary>
        public static void InitOpenWeatherAPI(Context context, string sLanguage)
        {
            if (m_WeatherAPI == null)
            {
                m_WeatherAPI = new OpenWeatherAPI(context, sLanguage);
                m_WeatherAPI.DoUpdateLocation(false);

            }
            // An empty string keeps the current language; otherwise it is stored lower-cased, e.g.
            // "EN" becomes "en". This also applies on the first call, since the constructor keeps
            // the case as given.
            if (sLanguage.Length > 0)
            {
                m_WeatherAPI.m_Language = sLanguage.ToLower();
            }

        }

        /// <summary>
        /// Default language until the constructor or InitOpenWeatherAPI sets another.
        /// </summary>
        string m_Language = "en";
        /// <summary>
        /// Any exception during setup is swallowed, so fields assigned after the failing step keep
        /// their defaults.
        /// </summary>
        public OpenWeatherAPI(Context context, string language)
        {
            m_context = context;
            try
            {
                m_locMgr = context.GetSystemService("location") as LocationManager;
                m_locListener = new LocationListener(context);
                m_Executing = false;
                m_LastWeatherdata = null;   
                // Tick zero puts the cache time far in the past, so the first age check in
                // CurrentWeatherByDeviceLocation always exceeds 60 seconds.
                m_LastUpdate = new DateTime(0);
                if (language.Trim().Length > 0)
                {
                    m_Language = language;
                }
                else
                {
                    // With a blank language, the device locale's language code is used instead.
                    m_Language = context.Resources.Configuration.Locale.Language;  
                }           
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Forces a fresh lookup through the network provider. It throws NullReferenceException if
        /// InitOpenWeatherAPI has not run, because nothing here catches it.
        /// </summary>
        public static void UpdateLocation()
        {
            m_WeatherAPI.DoUpdateLocation(true);
        }

        /// <summary>
        /// When updatePosition is true, tries the network provider and, if the device has internet,
        /// asks it for new fixes. When false, takes the last known fix of the best enabled coarse
        /// provider. Either way, if no location is known afterwards, a second pass picks network
        /// (internet available and provider on) or else GPS, reads its last fix and requests
        /// updates. The listener removes itself after its first fix, so each request yields one
        /// location.
        /// </summary>
        private void DoUpdateLocation(bool updatePosition)
        {
            try
            {
                string locProvider = "";
                if (updatePosition)
                {
                    if (m_locMgr.IsProviderEnabled("network"))
                    {
                        locProvider = "network";
                        // Replaces any earlier location, possibly with null if the provider has no
                        // cached fix.
                        m_Lastlocation = m_locMgr.GetLastKnownLocation(locProvider);
                        if (Device.CheckInternet(m_context))
                        {
                            if (m_locMgr.IsProviderEnabled("network"))
                            {
                                // Zero minimum time and distance ask for the next fix as soon as
                                // possible.
                                m_locMgr.RequestLocationUpdates(locProvider, 0, 0f, m_locListener);
                            }
                        }
                    }
                }
                else
                {
                    //Choose which indicator we want to use
                    var c = new Criteria
                    {
                        Accuracy = Accuracy.Coarse,
                        PowerRequirement = Power.NoRequirement
                    };

                    //Our indicator's name (like Network)
                    locProvider = m_locMgr.GetBestProvider(c, true);

                    // GetBestProvider returns null when no enabled provider matches, so network is
                    // tried instead.
                    if (locProvider == null || locProvider.Length == 0)
                    {
                        locProvider = "network";
                    }

                    //If this indicator is opened, let's take the last available position. Not necessarily up to date.
                    if (m_locMgr.IsProviderEnabled(locProvider))
                    {
                        m_Lastlocation = m_locMgr.GetLastKnownLocation(locProvider);
                    }

                }
                // Fallback pass, run only when no fix is known yet.
                if (m_Lastlocation == null)
                {
                    if (Device.CheckInternet(m_context) && m_locMgr.IsProviderEnabled("network"))
                    {
                        locProvider = "network";
                    }
                    else if (m_locMgr.IsProviderEnabled("gps"))
                    {
                        locProvider = "gps";
                    }
                    // If neither network nor GPS qualified above, locProvider keeps the value
                    // chosen earlier.
                    if (m_locMgr.IsProviderEnabled(locProvider))
                    {
                        m_Lastlocation = m_locMgr.GetLastKnownLocation(locProvider);
                    }

                    //Any case, ask for position update 
                    if (m_locMgr.IsProviderEnabled(locProvider))
                    {
                        m_locMgr.RequestLocationUpdates(locProvider, 0, 0f, m_locListener);
                    }
                    
                }
            }
            catch
            {
                
            }

        }       
        
        /// <summary>
        /// Maps a weather type to a drawable ID. With whiteIcon set it returns the plain white
        /// icon; otherwise it picks a variant by application style: _b for asConstruction, _l for
        /// asLITE and _o for any other style. Example: Rain with whiteIcon false under asLITE gives
        /// ic_weather_rain_l.
        /// </summary>
        public static int GetWeatherIcon(WeatherType weather, bool whiteIcon)
        {
            switch(weather)
            {
                case WeatherType.Sun:
                    if (whiteIcon)
                        return Resource.Drawable.ic_weather_sun;
                    else
                    {
                        if (StyleManager.Application_Style == ApplicationStyle.asConstruction)
                            return Resource.Drawable.ic_weather_sun_b;
                        else
                        if (StyleManager.Application_Style == ApplicationStyle.asLITE)
                            return Resource.Drawable.ic_weather_sun_l;
                        else
                            return Resource.Drawable.ic_weather_sun_o;
                    }
                case WeatherType.FewClouds:
                    if (whiteIcon)
                        return Resource.Drawable.ic_weather_partcloud;
                    else
                    {
                        if (StyleManager.Application_Style == ApplicationStyle.asConstruction)
                            return Resource.Drawable.ic_weather_partcloud_b;
                        else
                        if (StyleManager.Application_Style == ApplicationStyle.asLITE)
                            return Resource.Drawable.ic_weather_partcloud_l;
                        else
                            return Resource.Drawable.ic_weather_partcloud_o;
                    }
                case WeatherType.Cloudy:
                    if (whiteIcon)
                        return Resource.Drawable.ic_weather_cloud;
                    else
                    {
                        if (StyleManager.Application_Style == ApplicationStyle.asConstruction)
                            return Resource.Drawable.ic_weather_cloud_b;
                        else
                        if (StyleManager.Application_Style == ApplicationStyle.asLITE)
                            return Resource.Drawable.ic_weather_cloud_l;
                        else
                            return Resource.Drawable.ic_weather_cloud_o;
                    }
                case WeatherType.Overcast:
                    if (whiteIcon)
                        return Resource.Drawable.ic_weather_verycloud;
                    else
                    {
                        if (StyleManager.Application_Style == ApplicationStyle.asConstruction)
                            return Resource.Drawable.ic_weather_verycloud_b;
                        else
                        if (StyleManager.Application_Style == ApplicationStyle.asLITE)
                            return Resource.Drawable.ic_weather_verycloud_l;
                        else
                            return Resource.Drawable.ic_weather_verycloud_o;
                    }
                case WeatherType.Rain:
                    if (whiteIcon)
                        return Resource.Drawable.ic_weather_rain;
                    else
                    {
                        if (StyleManager.Application_Style == ApplicationStyle.asConstruction)
                            return Resource.Drawable.ic_weather_rain_b;
                        else
                        if (StyleManager.Application_Style == ApplicationStyle.asLITE)
                            return Resource.Drawable.ic_weather_rain_l;
                        else
                            return Resource.Drawable.ic_weather_rain_o;
                    }
                case WeatherType.Snow:
                    if (whiteIcon)
                        return Resource.Drawable.ic_weather_snow;
                    else
                    {
                        if (StyleManager.Application_Style == ApplicationStyle.asConstruction)
                            return Resource.Drawable.ic_weather_snow_b;
                        else
                        if (StyleManager.Application_Style == ApplicationStyle.asLITE)
                            return Resource.Drawable.ic_weather_snow_l;
                        else
                            return Resource.Drawable.ic_weather_snow_o;
                    }
                case WeatherType.Thunderstorm:
                    if (whiteIcon)
                        return Resource.Drawable.ic_weather_storm;
                    else
                    {
                        if (StyleManager.Application_Style == ApplicationStyle.asConstruction)
                            return Resource.Drawable.ic_weather_storm_b;
                        else
                        if (StyleManager.Application_Style == ApplicationStyle.asLITE)
                            return Resource.Drawable.ic_weather_storm_l;
                        else
                            return Resource.Drawable.ic_weather_storm_o;
                    }
                case WeatherType.Fog:
                    if (whiteIcon)
                        return Resource.Drawable.ic_weather_fog;
                    else
                    {
                        if (StyleManager.Application_Style == ApplicationStyle.asConstruction)
                            return Resource.Drawable.ic_weather_fog_b;
                        else
                        if (StyleManager.Application_Style == ApplicationStyle.asLITE)
                            return Resource.Drawable.ic_weather_fog_l;
                        else
                            return Resource.Drawable.ic_weather_fog_o;
                    }
                // Types without an icon, such as Anvailable, give 0, which is never a valid
                // Android resource ID.
                default:
                    return 0;
            }

        }

        /// <summary>
        /// Receives fixes requested by DoUpdateLocation and writes them straight into the shared
        /// static instance, not into a field of its own.
        /// </summary>
        public class LocationListener : Java.Lang.Object, ILocationListener
        {
            private Context m_context;

            public LocationListener(Context context)
            {
                m_context = context;
            }
            #region ILocationListener implementation
            public void OnLocationChanged(Android.Locations.Location location)
            {
                try
                {
                    OpenWeatherAPI.m_WeatherAPI.m_Lastlocation = location;
                    // Unregisters after the first fix so the provider stops reporting; a new
                    // request is needed for the next update.
                    OpenWeatherAPI.m_WeatherAPI.m_locMgr.RemoveUpdates(OpenWeatherAPI.m_WeatherAPI.m_locListener);
                }
                catch
                {
                    
                }
            }

            /// <summary>
            /// Provider state changes are ignored here; providers are checked again on the next
            /// DoUpdateLocation.
            /// </summary>
            public void OnProviderDisabled(string provider)
            {
            }

            public void OnProviderEnabled(string provider)
            {
            }

            public void OnStatusChanged(string provider, Availability status, Bundle extras)
            {
            }
            #endregion
        }

        /// <summary>
        /// Searches cities by name, inserting search into the query unchanged. Any failure in the
        /// request or in parsing returns null.
        /// </summary>
        public static SearchCity SearchCity(string search)
        {
            try
            {
                string url = BASE_URI +string.Format("find?q={0}&units=metric&lang={1}&APPID={2}", search, m_WeatherAPI.m_Language, AppID);

                var json = ProcessRequest(url);
                return JsonConvert.DeserializeObject<SearchCity>(json);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Fetches current weather for one city ID in metric units and the stored language; returns
        /// null on any failure.
        /// </summary>
        public static CurrentWeatherData CurrentWeatherByCityID(string id)
        {
            try
            {
                string url = BASE_URI + string.Format("weather?id={0}&units=metric&lang={1}&APPID={2}", id, m_WeatherAPI.m_Language, AppID);

                var json = ProcessRequest(url);
                return JsonConvert.DeserializeObject<CurrentWeatherData>(json);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Coordinates are read from m_Lastlocation, so when no location is known the call throws
        /// internally and returns null.
        /// </summary>
        public static CurrentWeatherData CurrentWeatherByLatLon(double lat, double lon)
        {
            try
            {
                string slat = m_WeatherAPI.m_Lastlocation.Latitude.ToString();
                string slon = m_WeatherAPI.m_Lastlocation.Longitude.ToString();
                // Locales with a comma decimal separator print 45,1; the replace turns it into
                // 45.1, the form used in the query.
                slat = slat.Replace(",", ".");
                slon = slon.Replace(",", ".");
                string url = BASE_URI + string.Format("weather?lat={0}&lon={1}&units=metric&lang={2}&APPID={3}", slat, slon , m_WeatherAPI.m_Language, AppID);
               
                var json = ProcessRequest(url);
                // An empty reply gives null instead of being passed to the deserializer.
                if (json.Length > 0)
                    return JsonConvert.DeserializeObject<CurrentWeatherData>(json);
                else
                    return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns weather for the device position, reusing the cached reply if it is under 60
        /// seconds old and requesting a new one otherwise. Failures are swallowed and the caller
        /// gets a reset Weather. Before InitOpenWeatherAPI has run, it gets a default Weather whose
        /// strings are null.
        /// </summary>
        public static Weather CurrentWeatherByDeviceLocation()
        {
            Weather weather; 
            weather = new Weather();
            try
            {   
                if (m_WeatherAPI != null)
                {
                   weather.Reset();
                    if (m_WeatherAPI.m_Lastlocation != null)
                    {
                        CurrentWeatherData data;
                       // Example: a call 30 seconds after a fetch reuses the cache, while one 65
                       // seconds after a fetch requests again.
                       TimeSpan diff = DateTime.Now - m_WeatherAPI.m_LastUpdate;
                       if (((m_WeatherAPI.m_LastWeatherdata !=  null) && (diff.TotalSeconds < 60)))
                        {
                            data =m_WeatherAPI.m_LastWeatherdata;
                        }
                        else
                        {
                            data = CurrentWeatherByLatLon(m_WeatherAPI.m_Lastlocation.Latitude, m_WeatherAPI.m_Lastlocation.Longitude);
                        }

                        if (data != null)
                        {
                            // Reference comparison: only a new reply refreshes the timestamp, so
                            // reuse never extends the cache past 60 seconds from the actual fetch.
                            // A failed fetch leaves the old cache in place.
                            if (data != m_WeatherAPI.m_LastWeatherdata)
                                m_WeatherAPI.m_LastUpdate = DateTime.Now;
                            m_WeatherAPI.m_LastWeatherdata = data;
                            weather.IDCity = data.Id;
                            weather.Type = WeatherType.Anvailable;
                            // Type, description and temperature come only from the first weather
                            // entry; with no entries, the type stays Anvailable.
                            if (data.Weather.Count > 0)
                            {
                                weather.Type = OpenWeatherAPI.GetWeatherType(data.Weather[0]);                            
                                weather.Description = data.Weather[0].Description;
                                // Math.Round with 0 digits rounds halves to even, so 21.5 gives 22
                                // and 22.5 also gives 22.
                                weather.Temp = Math.Round( data.Main.Temp,0);
                            }
                            weather.City = data.Name;
                        }
                    }
                }                
            }
            catch
            {
                
            }
            return weather;
        }


        /// <summary>
        /// Maps a condition code to a WeatherType. Codes 300 to 399 count as FewClouds, and any
        /// code not listed, such as 711, stays Anvailable. Examples: 800 gives Sun, 502 gives Rain,
        /// 221 gives Thunderstorm and 741 gives Fog.
        /// </summary>
        public static WeatherType GetWeatherType(WeatherData data)
        {
            WeatherType weatherType = WeatherType.Anvailable;
            // A non-numeric Id throws FormatException to the caller; a null Id converts to 0 and
            // gives Anvailable.
            int id = Convert.ToInt32(data.Id);
            if ((id == 800) )
            {
                weatherType = WeatherType.Sun;
            }
            else
            if ((id == 801) || (id == 802) || ((id >= 300) && (id < 400)))
            {
                weatherType = WeatherType.FewClouds;
            }
            else
            if ((id == 803))
            {
                weatherType = WeatherType.Cloudy;
            }
            else
            if ((id == 804))
            {
                weatherType = WeatherType.Overcast;
            }
            else
            if ((id >= 500) && (id < 600))
            {
                weatherType = WeatherType.Rain;
            }
            else
            if ((id >= 600) && (id < 700))
            {
                weatherType = WeatherType.Snow;
            }
            else
            if ((id >= 200) && (id < 300))
            {
                weatherType = WeatherType.Thunderstorm;
            }
            else
            if ((id == 701) || (id == 721) || (id == 741))
            {
                weatherType = WeatherType.Fog;
            }
            return weatherType;
        }

        /// <summary>
        /// Fetches the daily forecast for a city ID; returns null on any failure.
        /// </summary>
        public static DailyWeather DailyWeatherByCityID(string id)
        {
            try
            {
                string url = BASE_URI + string.Format("forecast/daily?id={0}&lang={1}&units=metric&APPID={2}", id, m_WeatherAPI.m_Language, AppID);
   
                var json = ProcessRequest(url);
                return JsonConvert.DeserializeObject<DailyWeather>(json);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Fetches the forecast for a city and keeps only the entries on the same local calendar
        /// day as timestamp dt. Returns an empty list when none match and null on failure.
        /// </summary>
        public static List<HourlytWeatherData> HourlyWeatherByCityID(string id, double dt)
        {
            List<HourlytWeatherData> result = new List<HourlytWeatherData>();
            try
            {
                string url = BASE_URI + string.Format("forecast?id={0}&lang={1}&units=metric&APPID={2}", id, m_WeatherAPI.m_Language, AppID);
                var json = ProcessRequest(url);

                HourlyWeather data = JsonConvert.DeserializeObject<HourlyWeather>(json);

                // Both sides go through UnixTimeStampToDateTime, so days are matched in device
                // local time. An entry just after local midnight therefore belongs to the next day
                // even if its UTC date is earlier.
                DateTime date = UnixTimeStampToDateTime(dt);
                for (int i = 0; i < data.List.Count; i++)
                {
                    DateTime dt2 = UnixTimeStampToDateTime(data.List[i].Dt);
                    if (date.Date.Equals(dt2.Date))
                    {
                        result.Add(data.List[i]);
                    }
                }
                
                return result;
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Returns the full forecast for the given coordinates. No lang parameter is sent, so
        /// m_Language does not apply here.
        /// </summary>
        public static HourlyWeather HourlyWeatherByLatLon(double lat, double lon)
        {
            try
            {
                string url = BASE_URI + string.Format("forecast?lat={0}&lon={1}&units=metric&APPID={2}", lat.ToString().Replace(",", "."), lon.ToString().Replace(",", "."), AppID);
     
                var json = ProcessRequest(url);
                return JsonConvert.DeserializeObject<HourlyWeather>(json);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Rebuilds a Weather from the cached reply without any request and without checking its
        /// age.
        /// </summary>
        public static Weather LastWeatherData
        {
            get
            {
                Weather weather; 
                weather = new Weather();
                try
                {
                    // Needs both a cached reply and an internet connection as reported by
                    // Device.CheckInternet; otherwise the result is a default Weather with null
                    // strings.
                    if ((m_WeatherAPI.m_LastWeatherdata != null) && (Device.CheckInternet(m_WeatherAPI.m_context)))
                    {
                        weather.IDCity = m_WeatherAPI.m_LastWeatherdata.Id;
                        weather.Type = WeatherType.Anvailable;
                        if (m_WeatherAPI.m_LastWeatherdata.Weather.Count > 0)
                        {
                            weather.Type = OpenWeatherAPI.GetWeatherType(m_WeatherAPI.m_LastWeatherdata.Weather[0]);                            
                            weather.Description = m_WeatherAPI.m_LastWeatherdata.Weather[0].Description;
                            weather.Temp = Math.Round(m_WeatherAPI.m_LastWeatherdata.Main.Temp,0);
                        }
                        weather.City = m_WeatherAPI.m_LastWeatherdata.Name;
                    }
                }
                catch
                {

                }
                return weather;
            }
        }

        /// <summary>
        /// Sets the language for later queries, stored as given without lower-casing; does nothing
        /// before InitOpenWeatherAPI.
        /// </summary>
        public static void ChangeLanguage(string language)
        {
            if (m_WeatherAPI != null)
            {
                m_WeatherAPI.m_Language = language;
            }
        }

        /// <summary>
        /// Converts seconds since the Unix epoch to local time. The base value has unspecified
        /// kind, which ToLocalTime treats as UTC. Example: 3600 becomes one hour past the epoch in
        /// UTC, then shifted to the device time zone.
        /// </summary>
        public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
        {
            // Unix timestamp is seconds past epoch
            System.DateTime dtDateTime = new DateTime(1970,1,1,0,0,0,0);
            dtDateTime = dtDateTime.AddSeconds( unixTimeStamp ).ToLocalTime();
            return dtDateTime;
        }
    }

    /// <summary>
    /// Condition entry of a reply; Id holds the numeric code read by GetWeatherType.
    /// </summary>
    public class WeatherData
    {
        public string Id { get; set; }
        public string Main { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }
    }

    public class CoordData
    {
        public double Lon { get; set; }
        public double Lat { get; set; }
    }

    public class MainData
    {
        public double Temp { get; set; }
        public double Humidity { get; set; }
        public double Pressure { get; set; } 
        public double Temp_min { get; set; } 
        public double Temp_max { get; set; } 

    }

    public class MainHourlyData
    {
        public double Temp { get; set; }
        public double Humidity { get; set; }
        public double Pressure { get; set; }
        public double Temp_min { get; set; }
        public double Temp_max { get; set; }
        public double Sea_level { get; set; }
        public double Grnd_level { get; set; }
        public double Temp_kf { get; set; }
    }

    public class WindData
    {
        public double Speed { get; set; }
        public double Gust { get; set; }
        public double Deg { get; set; }
    }

    public class SysData
    {
        public string Country { get; set; }
    }

    public class SysHourlyData
    {
        public string Pod { get; set; }
    }

    public class CloudsData
    {
        public int All { get; set; }
    }

    public class TempData
    {
        public double Day { get; set; }
        public double Min { get; set; }
        public double Max { get; set; }
        public double Night { get; set; }
        public double Eve { get; set; }
        public double Morn { get; set; }
    }

    public class RainData
    {
        public double _3h { get; set; }
    }

    public class CityData
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public CoordData Coord { get; set; }
        public string Country { get; set; }
        public long Population { get; set; }
    }


    /// <summary>
    /// Current-weather reply. Json.NET matches JSON names to these properties case-insensitively,
    /// so lower-case keys fill them.
    /// </summary>
    public class CurrentWeatherData
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Cod { get; set; }
        public CoordData Coord { get; set; }
        public MainData Main { get; set; }
        public string Dt { get; set; }
        public WindData Wind { get; set; }
        public SysData Sys { get; set; }
        public CloudsData Clouds { get; set; }
        public List<WeatherData> Weather { get; set; }
        public string Base { get; set; }
        public RainData Rain { get; set; }
    }


    /// <summary>
    /// Reply of the city search; List holds one current-weather entry per matched city.
    /// </summary>
    public class SearchCity
    {
        public string Message { get; set; }
        public string Cod { get; set; }
        public int Count { get; set; }
        public List<CurrentWeatherData> List { get; set; }
    }

    /// <summary>
    /// One day of the daily forecast; Dt is a Unix timestamp in seconds.
    /// </summary>
    public class DailytWeatherData
    {
        public double Dt { get; set; }
        public TempData Temp { get; set; }
        public double Pressure { get; set; }
        public double Humidity { get; set; }
        public List<WeatherData> Weather { get; set; }
        public double Speed { get; set; }
        public double Deg { get; set; }
        public int Clouds { get; set; }

    }

    /// <summary>
    /// One entry of the forecast list; Dt is a Unix timestamp in seconds, which
    /// HourlyWeatherByCityID compares by local day.
    /// </summary>
    public class HourlytWeatherData
    {
        public double Dt { get; set; }
        public MainHourlyData Main { get; set; }
        public List<WeatherData> Weather { get; set; }
        public CloudsData Clouds { get; set; }
        public WindData Wind { get; set; }
        public RainData Rain { get; set; }
        public SysHourlyData Sys { get; set; }
        public string Dt_txt { get; set; }
    }

    public class DailyWeather
    {
        public string Cod { get; set; }
        public string Message { get; set; }
        public CityData City { get; set; }
        public int Cnt { get; set; }
        public List<DailytWeatherData> List { get; set; }
    }

    /// <summary>
    /// Forecast reply read by the hourly queries. A reply without List makes HourlyWeatherByCityID
    /// return null, because the loop reads its Count.
    /// </summary>
    public class HourlyWeather
    {
        public string Cod { get; set; }
        public string Message { get; set; }
        public CityData City { get; set; }
        public int Cnt { get; set; }
        public List<HourlytWeatherData> List { get; set; }
    }

}
