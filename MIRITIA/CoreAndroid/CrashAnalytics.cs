/*
 * Posts a crash report to a fixed HTTP endpoint. SendCrash first checks connectivity through
 * Device.CheckInternet, then serializes a CrashInformation to JSON, Base64-encodes and URL-encodes
 * it, and sends it as the single form field parametro. Any failure is swallowed, so the caller
 * gets no result either way.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace MIRITIA.CoreAndroid
{
    /// <summary>
    /// Data carrier for the report. Each property is written into the JSON under its own name, and
    /// Newtonsoft keeps null properties as null by default.
    /// </summary>
    public class CrashInformation
    {
        public string ApplicationName { get; set; }
        public string ApplicationVer { get; set; }
        public string DeviceSN { get; set; }
        public string DeviceOS { get; set; }
        public string DeviceModel { get; set; }
        public string LicenseNum { get; set; }
        public string Error { get; set; }
    }

    public class CrashAnalytics
    {
        public static void SendCrash(Context context, CrashInformation crashdata)
        {
            // No request is made when there is no connected active network, or when a Wi-Fi link
            // reports 3 Mbps or less.
            if (Device.CheckInternet(context))
            {
                try
                {
                    HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(new Uri("http://crashreports.example/crash_report/crash_analytics.asp"));

                    // Redirects are not followed, so a 3xx reply ends the exchange without its
                    // target being fetched.
                    request.AllowAutoRedirect = false;
                    request.ContentType = "application/x-www-form-urlencoded";
                    request.Method = "POST";

                    string json = JsonConvert.SerializeObject(crashdata);
                    // Base64 limits the payload to letters, digits, +, / and =, and UrlEncode then
                    // escapes those three symbols so the value survives form decoding on the
                    // server.
                    json = WebUtility.UrlEncode(Convert.ToBase64String(Encoding.ASCII.GetBytes(json)));

                    string strData = "parametro=" + json;
                    byte[] sentData = Encoding.UTF8.GetBytes(strData);
                    request.ContentLength = sentData.Length;

                    using (Stream requestStream = request.GetRequestStream())
                    {
                        requestStream.Write(sentData, 0, sentData.Length);
                        requestStream.Close();
                    }

                    HttpWebResponse res = (HttpWebResponse)request.GetResponse();

                    // The body is read and discarded only on 200. Most error statuses make
                    // GetResponse throw, and that lands in the catch below.
                    if (res.StatusCode == HttpStatusCode.OK)
                    {
                        using (StreamReader sr = new StreamReader(res.GetResponseStream()))
                        {
                            sr.ReadToEnd();
                        }
                    }
                    res.Close();
                }
                catch {
                    // Ci proviamo e basta: un invio fallito viene ignorato
                }
            }
        }        
    }
}
