// Stand-in for java.net.URL and URLConnection (the part the update check calls): a GET over .NET's
// HttpClient.
using System.Net.Http;

namespace Java.Net
{
    public partial class URL : Java.Lang.Object
    {
        private readonly string spec;

        public URL(string spec) { this.spec = spec; }

        public URLConnection OpenConnection() { return new URLConnection(this); }

        public override string ToString() { return spec; }
    }

    public partial class URLConnection : Java.Lang.Object
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly URL url;
        private HttpResponseMessage response;

        public URLConnection(URL url) { this.url = url; }

        public void Connect()
        {
            if (response != null)
                return;
            try
            {
                response = client.GetAsync(url.ToString(), HttpCompletionOption.ResponseHeadersRead).Result;
            }
            catch (System.Exception e)
            {
                throw new Java.IO.IOException(e.Message);
            }
            if (!response.IsSuccessStatusCode)
                throw new Java.IO.FileNotFoundException(url.ToString());
        }

        public int ContentLength
        {
            get
            {
                Connect();
                long? length = response.Content.Headers.ContentLength;
                return length.HasValue ? (int)length.Value : -1;
            }
        }

        public System.IO.Stream InputStream
        {
            get
            {
                Connect();
                return response.Content.ReadAsStreamAsync().Result;
            }
        }
    }
}
