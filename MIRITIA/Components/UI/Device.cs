/*
 * Shows a daily weather forecast for the device's location and an hourly breakdown for a chosen
 * day, plus a receiver that reports the Bluetooth signal strength of one named device.
 * WeatherActivity checks for internet, then runs a WaitingDialogTask that asks OpenWeatherAPI for
 * the location, the current weather and the daily list, and binds them to the header labels and
 * DailyWeatherAdapter. Tapping one of the first five days starts WeatherHourlyActivity, with city,
 * date, temperature and unit passed as intent extras. That activity fetches hourly data for that
 * city and date in the same way. Utils provides month and day names from Components.strList, read
 * after Components.SetStrings is called, and an email format check.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Bluetooth;
using Android.OS;
using Android.Views;
using Android.Widget;
using MIRITIAComponents;
using Bundle = Android.OS.Bundle;

namespace MIRITIA.Components.UI
{
    /// <summary>
    /// Reacts to Bluetooth discovery broadcasts by passing the signal strength of the device whose
    /// name matches the activity's BluetoothDeviceName back to that activity.
    /// </summary>
    internal class BluetoothInfoReceiver : Android.Content.BroadcastReceiver
    {
        BaseActivity m_activity;

        public BluetoothInfoReceiver(BaseActivity activity)
        {
            m_activity = activity;
        }

        /// <summary>
        /// Broadcasts with any other action, or for devices with other names, are ignored. The name
        /// comparison is exact string equality, so a device that reports no name never matches a
        /// non-null expected name.
        /// </summary>
        public override void OnReceive(Context context, Intent intent)
        {
            if ((intent.Action == BluetoothDevice.ActionFound) &&
                (intent.GetStringExtra(BluetoothDevice.ExtraName) == m_activity.BluetoothDeviceName))
            {
                // If the broadcast has no RSSI extra, the activity receives short.MinValue, so it
                // can tell a missing reading from a real one.
                short nRSSI = intent.GetShortExtra(BluetoothDevice.ExtraRssi, short.MinValue);

                m_activity.OnBluetoothRSSI(nRSSI);

                // Discovery stops after the first match, so the activity gets at most one reading
                // per discovery run unless discovery is started again.
                if (BluetoothAdapter.DefaultAdapter.IsDiscovering)
                {
                    BluetoothAdapter.DefaultAdapter.CancelDiscovery();
                }
            }
        }
    }

    /// <summary>
    /// Static helpers that turn calendar values into display strings taken from Components.strList.
    /// </summary>
    public class Utils
    {
        public static string MonthToString(int month)
        {
            Components.SetStrings();

            // Month 1 maps to index 7 and month 12 to index 18. Any value outside 1 to 12 returns
            // an empty string instead of reading outside that range.
            if ((month >= 1) && (month <= 12))
            {
                return Components.strList[6 + month];
            }
            return "";
        }
        /// <summary>
        /// Sunday through Saturday occupy strList indexes 19 to 25, directly after the twelve month
        /// names. Each DayOfWeek value is handled, so the empty return is reached only for a value
        /// outside the enum.
        /// </summary>
        public static string DayToString(DayOfWeek day)
        {
            Components.SetStrings();

            if (day == DayOfWeek.Sunday) { return Components.strList[19]; } //"Sunday"
            if (day == DayOfWeek.Monday) { return Components.strList[20]; } //"Monday"
            if (day == DayOfWeek.Tuesday) { return Components.strList[21]; } //"Tuesday"
            if (day == DayOfWeek.Wednesday) { return Components.strList[22]; } //"Wednesday"
            if (day == DayOfWeek.Thursday) { return Components.strList[23]; } //"Thursday"
            if (day == DayOfWeek.Friday) { return Components.strList[24]; } //"Friday"
            if (day == DayOfWeek.Saturday) { return Components.strList[25]; } //"Saturday"
            return "";
        }
        /// <summary>
        /// The trimmed length rejects blank input, but the pattern is matched against the untrimmed
        /// string, so leading or trailing spaces still make the match fail. A null argument throws
        /// at Trim.
        /// </summary>
        public static bool IsValidEmail(string email)
        {
            return (email.Trim().Length > 0) &&
                Android.Util.Patterns.EmailAddress.Matcher(email).Matches();
        }
    }


    /// <summary>
    /// Main weather screen: a header with the current weather and a list of daily forecasts,
    /// reloaded by the Refresh button.
    /// </summary>
    [Android.App.Activity(Label = "")]
    public class WeatherActivity : BaseActivity, ToolBar.IOnBarListener
    {

        ListView lwDailyWeather;
        LinearLayout pnlCurrentWeather;
        ImageView m_IcoCurrentWeather;
        TextView m_lbCity;
        TextView m_lbCurrentWeather;
        TextView m_lbTemp;
        /// <summary>
        /// Set by the background procedure and read later by the completion procedure and the item
        /// click handler. It stays null until a load succeeds.
        /// </summary>
        Weather m_CurrentWeather;
        DailyWeatherAdapter m_adapter;
        DailyWeather m_DailyWeather;
        /// <summary>
        /// Internal so the nested DailyWeatherAdapter can choose the unit for each row.
        /// </summary>
        internal bool m_bFahrenheit;

        public WeatherActivity() : base(AppBarOptions.Time | AppBarOptions.DeviceBattery) { }

        protected override void OnCreate(Bundle bundle)
        {

            base.OnCreate(bundle);
            Components.SetStrings();
            SetContentView(Resource.Layout.Weather);

            this.AppBar.Title = Components.strList[2]; //"Meteo";

            this.BottomBar.AddButton(BottomBarButton.Back);
            this.BottomBar.AddButton(BottomBarButton.Space);
            this.BottomBar.AddButton(BottomBarButton.Refresh);
            this.BottomBar.RegisterBarListener(this);



            pnlCurrentWeather = FindViewById<LinearLayout>(Resource.Id.pnlCurrentWeather);
            m_IcoCurrentWeather = FindViewById<ImageView>(Resource.Id.icoWeather);
            m_lbCity = FindViewById<TextView>(Resource.Id.lbCity);
            m_lbCurrentWeather = FindViewById<TextView>(Resource.Id.lbCurrentWeather);
            m_lbTemp = FindViewById<TextView>(Resource.Id.lbTemp);
            lwDailyWeather = FindViewById<ListView>(Resource.Id.lwWeather);
            // The click handler only opens details after a successful load, because it reads
            // m_CurrentWeather and m_adapter, which the completion procedure sets.
            lwDailyWeather.ItemClick += lwDailyWeatherItemClick;


            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CurrentCulture;

            // Only the exact culture name en-US (compared case-insensitively) selects Fahrenheit.
            // Every other culture, including other English ones, uses Celsius.
            m_bFahrenheit = (ci.Name.ToUpper() == "EN-US");

            // Without a connection the screen closes at once rather than showing an empty list.
            if (MIRITIA.CoreAndroid.Device.CheckInternet(this))
            {
                DoWeatherTask();
            }
            else
            {
                Finish();
            }
        }

        public void OnBarItemClicked(ToolBar sender, int position)
        {
            if (sender == this.BottomBar)
            {
                // Case 0 closes with a Canceled result and case 1 reloads the data. Any other
                // position does nothing.
                switch (position)
                {
                    case 0:
                        //Annulla
                        SetResult(Result.Canceled);
                        Finish();
                        break;

                    case 1:
                        DoWeatherTask();
                        break;
                }

            }
        }




        void lwDailyWeatherItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The limit of 5 must stay equal to the one in DailyWeatherAdapter.GetView, which
            // shows the next arrow only on these rows.
            if (e.Position < 5) //Dettagli
            {
                Intent intent = new Intent(this, typeof(WeatherHourlyActivity));

                // These keys must match the PARAM_ constants in WeatherHourlyActivity. The Put
                // types must also match the Get*Extra calls there, since an extra of the wrong
                // type is read back as the default value.
                intent.PutExtra("_idCity", m_CurrentWeather.IDCity);
                intent.PutExtra("_city", m_CurrentWeather.City);
                // Sent as a short because the hourly screen reads it with GetShortExtra.
                intent.PutExtra("_type", (short)m_CurrentWeather.Type);
                intent.PutExtra("_descr", m_CurrentWeather.Description);
                intent.PutExtra("_dt", m_adapter[e.Position].Dt);
                intent.PutExtra("_temp", m_adapter[e.Position].Temp.Day);
                intent.PutExtra("_unit", m_bFahrenheit);

                StartActivity(intent);
            }
        }

        /// <summary>
        /// Used both on create and on Refresh. Each call shows the waiting dialog with strList[3]
        /// as its message.
        /// </summary>
        void DoWeatherTask()
        {
            WaitingDialogTask connectTask = new WaitingDialogTask
             (this, "", Components.strList[3], DoWeaterProc, DoWeaterCompleteProc);

            connectTask.Execute("");


        }


        /// <summary>
        /// Steps run in order: UpdateLocation refreshes the location, the current weather for that
        /// location supplies IDCity, and IDCity is used to fetch the daily list.
        /// </summary>
        bool DoWeaterProc(WaitingDialogTaskUpdateMessage procUpdateMessage, object extendeParameter = null, params Java.Lang.String[] @params)
        {

            try
            {
                OpenWeatherAPI.UpdateLocation();
                m_CurrentWeather = OpenWeatherAPI.CurrentWeatherByDeviceLocation();

                m_DailyWeather = OpenWeatherAPI.DailyWeatherByCityID(m_CurrentWeather.IDCity);

                return (m_DailyWeather != null);
            }
            catch { }

            return false;
        }

        /// <summary>
        /// On a false result nothing changes, so the header panel keeps its previous visibility and
        /// the list keeps its previous adapter.
        /// </summary>
        void DoWeaterCompleteProc(Context context, bool result, object extendeParameter = null)
        {
            if (result)
            {

                m_lbCity.Text = m_CurrentWeather.City;
                m_lbCurrentWeather.Text = m_CurrentWeather.Description;

                if (m_bFahrenheit)
                {
                    // Celsius to Fahrenheit as C × 1.8 + 32, rounded to a whole degree. For
                    // example, 21.6 °C gives 70.88, shown as 71°F.
                    double Fahrenheit = (double)(m_CurrentWeather.Temp * 1.8) + 32;
                    m_lbTemp.Text = Math.Round(Fahrenheit, 0).ToString() + "°F";
                }
                else
                {
                    // The Celsius value is shown as it comes from the API, without the rounding
                    // applied in the Fahrenheit branch and in the list rows.
                    m_lbTemp.Text = m_CurrentWeather.Temp.ToString() + "°C";

                }
                m_IcoCurrentWeather.SetImageResource
                      (OpenWeatherAPI.GetWeatherIcon(m_CurrentWeather.Type, true));


                // A new adapter is created on each successful load, replacing the old one along
                // with its list.
                m_adapter = new DailyWeatherAdapter(this, m_DailyWeather.List);

                lwDailyWeather.Adapter = m_adapter;

                pnlCurrentWeather.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Binds the daily forecast list to WeatherListRow views, marking the first five rows as
        /// able to open hourly details.
        /// </summary>
        class DailyWeatherAdapter : BaseAdapter<DailytWeatherData>
        {
            WeatherActivity m_activity;
            List<DailytWeatherData> m_items;
            public DailyWeatherAdapter(WeatherActivity activity, List<DailytWeatherData> objects) : base()
            {

                m_activity = activity;
                m_items = objects;

            }

            /// <summary>
            /// Delegates to the base class. Callers that need the typed item use the indexer
            /// instead.
            /// </summary>
            public override Java.Lang.Object GetItem(int position)
            {
                return base.GetItem(position);
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            public override DailytWeatherData this[int position]
            {
                get { return m_items[position]; }
            }

            /// <summary>
            /// Reuses convertView when the list recycles a row and inflates a new row only when
            /// none is given.
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                View view = null;
                if (convertView == null)
                {
                    view = m_activity.LayoutInflater.Inflate
                        (Resource.Layout.WeatherListRow, null);
                }
                else
                {
                    view = convertView;
                }

                if (m_items != null)
                {
                    // Any error while binding, such as an empty Weather array, is swallowed. A
                    // recycled view then keeps the values of the row it showed before.
                    try
                    {
                        DailytWeatherData data = this[position];

                        ImageView icoWeather = view.FindViewById<ImageView>(Resource.Id.icoWeather);
                        ImageView icoNext = view.FindViewById<ImageView>(Resource.Id.icNext);

                        if (position < 5) //Dettagli
                        {
                            icoNext.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            icoNext.Visibility = ViewStates.Invisible;
                        }


                        // Only the first Weather entry of each day decides the icon and the
                        // description.
                        icoWeather.SetImageResource
                                (OpenWeatherAPI.GetWeatherIcon(OpenWeatherAPI.GetWeatherType(data.Weather[0]), false));



                        TextView lbWheater = view.FindViewById<TextView>(Resource.Id.lbWeather);
                        TextView lbDT = view.FindViewById<TextView>(Resource.Id.lbDT);
                        TextView lbTemp = view.FindViewById<TextView>(Resource.Id.lbTemp);

                        lbWheater.Text = data.Weather[0].Description;

                        DateTime dt = OpenWeatherAPI.UnixTimeStampToDateTime(data.Dt);
                        // Built from localized day name, two-digit day of month and month name.
                        // For example, a Friday on 5 March gives strList[24] + " 05 " +
                        // strList[9].
                        lbDT.Text = Utils.DayToString(dt.DayOfWeek) + " " + dt.ToString("dd") + " " + Utils.MonthToString(dt.Month);

                        if (m_activity.m_bFahrenheit)
                        {
                            double Fahrenheit = (data.Temp.Day * 1.8) + 32;
                            lbTemp.Text = Math.Round(Fahrenheit, 0).ToString() + "°F";
                        }
                        else
                        {
                            lbTemp.Text = Math.Round(data.Temp.Day, 0).ToString() + "°C";
                        }
                    }
                    catch
                    {

                    }
                }

                return view;
            }

            /// <summary>
            /// A null list gives zero rows, so the list view shows nothing instead of failing.
            /// </summary>
            public override int Count
            {
                get
                {
                    if (m_items != null)
                    {
                        return m_items.Count;
                    }
                    return 0;
                }
            }
        }


    }



    /// <summary>
    /// Hourly breakdown for one day. The header is filled from intent extras sent by
    /// WeatherActivity, and the list is filled from an hourly query for that city and time.
    /// </summary>
    [Android.App.Activity(Label = "")]
    public class WeatherHourlyActivity : BaseActivity, ToolBar.IOnBarListener
    {

        ListView lwHourlyWeather;
        LinearLayout pnlCurrentWeather;
        ImageView m_IcoCurrentWeather;
        TextView m_lbCity;
        TextView m_lbCurrentWeather;
        HourlyWeatherAdapter m_adapter;
        List<HourlytWeatherData> lsDetailWeather;
        string m_IDCity;
        string m_City;
        WeatherType m_CurrentWeatherType;
        string m_Descr;
        /// <summary>
        /// Date of the chosen day, used both for the header date and as the hourly query parameter.
        /// </summary>
        double m_DT;
        double m_Temp;

        public WeatherHourlyActivity() : base(AppBarOptions.Time) { }

        public const string PARAM_IDCITY = "_idCity";
        public const string PARAM_CITY = "_city";
        public const string PARAM_WEATHER = "_type";
        public const string PARAM_DESCR = "_descr";
        public const string PARAM_DT = "_dt";
        public const string PARAM_TEMP = "_temp";
        public const string PARAM_UNIT = "_unit";


        protected override void OnCreate(Bundle bundle)
        {

            base.OnCreate(bundle);
            Components.SetStrings();
            // Reuses the daily screen's layout. The header panel shows the city, the date and the
            // temperature, and the weather icon is hidden.
            SetContentView(Resource.Layout.Weather);

            this.AppBar.Title = Components.strList[2]; //"Meteo";

            this.BottomBar.AddButton(BottomBarButton.Back);
            this.BottomBar.AddButton(BottomBarButton.Space);
            this.BottomBar.AddButton(BottomBarButton.Refresh);
            this.BottomBar.RegisterBarListener(this);


            m_IDCity = Intent.GetStringExtra(PARAM_IDCITY);
            m_City = Intent.GetStringExtra(PARAM_CITY);
            // A missing extra gives the WeatherType whose value is 0.
            m_CurrentWeatherType = (WeatherType)Intent.GetShortExtra(PARAM_WEATHER, 0);
            m_Descr = Intent.GetStringExtra(PARAM_DESCR);
            m_DT = Intent.GetDoubleExtra(PARAM_DT, 0);
            m_Temp = Intent.GetDoubleExtra(PARAM_TEMP, 0);

            bool bFahrenheit = Intent.GetBooleanExtra(PARAM_UNIT, false);


            pnlCurrentWeather = FindViewById<LinearLayout>(Resource.Id.pnlCurrentWeather);
            pnlCurrentWeather.Visibility = ViewStates.Visible;

            m_IcoCurrentWeather = FindViewById<ImageView>(Resource.Id.icoWeather);
            m_IcoCurrentWeather.Visibility = ViewStates.Gone;
            m_lbCity = FindViewById<TextView>(Resource.Id.lbCity);
            m_lbCurrentWeather = FindViewById<TextView>(Resource.Id.lbCurrentWeather);
            TextView lbTemp = FindViewById<TextView>(Resource.Id.lbTemp);


            // Same conversion as on the daily screen. For example, 10 °C gives 50°F. Both units
            // are rounded here.
            if (bFahrenheit)
            {
                double Fahrenheit = (m_Temp * 1.8) + 32;
                lbTemp.Text = Math.Round(Fahrenheit, 0).ToString() + "°F";
            }
            else
            {
                lbTemp.Text = Math.Round(m_Temp, 0).ToString() + "°C";

            }


            lwHourlyWeather = FindViewById<ListView>(Resource.Id.lwWeather);


            m_lbCity.Text = m_City;

            DateTime dt = OpenWeatherAPI.UnixTimeStampToDateTime(m_DT);
            // The label that shows a description on the daily screen shows the chosen date here.
            m_lbCurrentWeather.Text = Utils.DayToString(dt.DayOfWeek) + " " + dt.ToString("dd") + " " + Utils.MonthToString(dt.Month);

            // The hourly query needs a city ID, so the screen closes when the ID is null or empty.
            if ((m_IDCity != null) && (m_IDCity.Length > 0))
            {
                DoHourlyWeatherTask();
            }
            else
            {
                Finish();
            }
        }

        public void OnBarItemClicked(ToolBar sender, int position)
        {
            if (sender == this.BottomBar)
            {
                switch (position)
                {
                    case 0:
                        //Annulla
                        SetResult(Result.Canceled);
                        Finish();
                        break;

                    case 1:
                        DoHourlyWeatherTask();
                        break;
                }

            }

        }


        /// <summary>
        /// Replaces the adapter with one over the latest lsDetailWeather. Called only after a
        /// successful load.
        /// </summary>
        void FillData()
        {


            m_adapter = new HourlyWeatherAdapter(this, lsDetailWeather);

            lwHourlyWeather.Adapter = m_adapter;


        }

        void DoHourlyWeatherTask()
        {
            WaitingDialogTask connectTask = new WaitingDialogTask
             (this, "", Components.strList[3], DoHourlyWeatherTaskProc, DoHourlyWeatherTaskCompleteProc);

            connectTask.Execute("");


        }

        /// <summary>
        /// Returns true whenever the query does not throw. If it returns a null list, the adapter's
        /// Count makes the list empty.
        /// </summary>
        bool DoHourlyWeatherTaskProc(WaitingDialogTaskUpdateMessage procUpdateMessage, object extendeParameter = null, params Java.Lang.String[] @params)
        {

            try
            {
                lsDetailWeather = OpenWeatherAPI.HourlyWeatherByCityID(m_IDCity, m_DT);

                return true;
            }
            catch
            {
            }


            return false;

        }

        /// <summary>
        /// A failed load leaves any previously shown list in place.
        /// </summary>
        void DoHourlyWeatherTaskCompleteProc(Context context, bool result, object extendeParameter = null)
        {
            if (result)
            {
                FillData();
            }

        }

        /// <summary>
        /// Binds hourly entries to WeatherHourlyListRow views, each with a time, a description and
        /// an icon.
        /// </summary>
        class HourlyWeatherAdapter : BaseAdapter<HourlytWeatherData>
        {
            WeatherHourlyActivity m_activity;
            List<HourlytWeatherData> m_items;
            public HourlyWeatherAdapter(WeatherHourlyActivity activity, List<HourlytWeatherData> objects) : base()
            {

                m_activity = activity;
                m_items = objects;
            }

            public override Java.Lang.Object GetItem(int position)
            {
                return base.GetItem(position);
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            public override HourlytWeatherData this[int position]
            {
                get { return m_items[position]; }
            }

            /// <summary>
            /// Unlike the daily adapter, binding is not wrapped in a try block, so an empty Weather
            /// array throws here. A null entry leaves the recycled view unchanged.
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                View view = null;
                if (convertView == null)
                {
                    view = m_activity.LayoutInflater.Inflate
                        (Resource.Layout.WeatherHourlyListRow, null);
                }
                else
                {
                    view = convertView;
                }

                HourlytWeatherData data = this[position];

                if (data != null)
                {
                    TextView lbOra = view.FindViewById<TextView>(Resource.Id.lbOra);
                    ImageView icoWeather = view.FindViewById<ImageView>(Resource.Id.icoWeather);
                    TextView lbWheater = view.FindViewById<TextView>(Resource.Id.lbWeather);

                    // ToShortTimeString formats the time with the current culture, so the style
                    // differs between regions.
                    lbOra.Text = OpenWeatherAPI.UnixTimeStampToDateTime(data.Dt).ToShortTimeString();
                    lbWheater.Text = data.Weather[0].Description;

                    WeatherType currentWeatherType = OpenWeatherAPI.GetWeatherType(data.Weather[0]);


                    icoWeather.SetImageResource
                                (OpenWeatherAPI.GetWeatherIcon(currentWeatherType, false));

                }


                return view;
            }

            /// <summary>
            /// Zero rows when the list was never loaded or the query returned null.
            /// </summary>
            public override int Count
            {
                get
                {
                    if (m_items != null)
                    {
                        return m_items.Count;
                    }
                    return 0;
                }
            }
        }


    }



}
