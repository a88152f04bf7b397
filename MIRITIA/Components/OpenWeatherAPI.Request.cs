using System;
using System.Net.Http;

namespace MIRITIA.Components
{
    public partial class OpenWeatherAPI
    {
        private static readonly HttpClient m_http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// Fetches the url and gives back the body of the answer (the JSON); a failed request throws.
        /// </summary>
        private static string ProcessRequest(string url)
        {
            using (HttpResponseMessage response = m_http.GetAsync(url).GetAwaiter().GetResult())
            {
                response.EnsureSuccessStatusCode();
                return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            }
        }
    }
}
