// Stand-in for Android.Webkit.WebView: keeps the URL (or data) it was asked to load and, for a
// file:// URL, the page text, so the host can show it; nothing is rendered.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
    public partial class WebView : ViewGroup
    {
        readonly WebSettings settings = new WebSettings();

        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public WebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected WebView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public WebSettings Settings { get { return settings; } }
        public string Url { get; private set; }
        public string Title { get; private set; }
        /// <summary>The loaded page's text: the file's content for a file:// URL, the data for LoadData.</summary>
        public string PageText { get; private set; }
        public int Progress { get; private set; }
        public WebViewClient WebViewClient { get; private set; }


        public virtual void LoadUrl(string url)
        {
            Url = url;
            PageText = null;
            Progress = 100;
            Uri u;
            if (Uri.TryCreate(url, UriKind.Absolute, out u) && u.IsFile)
            {
                if (!settings.AllowFileAccess) return;
                try { PageText = System.IO.File.ReadAllText(u.LocalPath); } catch (System.IO.IOException) { }
            }
            if (WebViewClient != null)
            {
                WebViewClient.OnPageStarted(this, url, null);
                WebViewClient.OnPageFinished(this, url);
            }
        }
        public void LoadData(string data, string mimeType, string encoding) { Url = "data:" + mimeType; PageText = data; Progress = 100; }
        public void ClearCache(bool includeDiskFiles) { }
        public void OnPause() { }
        public void OnResume() { }
        public void Destroy() { }
    }

    public partial class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool AllowFileAccess { get; set; } = true;
    }

    public partial class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageStarted(WebView view, string url, Java.Lang.Object favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
    }
}
