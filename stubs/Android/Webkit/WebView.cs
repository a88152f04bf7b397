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
        public string OriginalUrl { get { return Url; } }
        public string Title { get; private set; }
        /// <summary>The loaded page's text: the file's content for a file:// URL, the data for LoadData.</summary>
        public string PageText { get; private set; }
        public int Progress { get; private set; }
        public WebViewClient WebViewClient { get; private set; }
        public WebChromeClient WebChromeClient { get; private set; }

        public void SetWebViewClient(WebViewClient client) { WebViewClient = client; }
        public void SetWebChromeClient(WebChromeClient client) { WebChromeClient = client; }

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
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) { Url = baseUrl; PageText = data; Progress = 100; }
        public void Reload() { if (Url != null) LoadUrl(Url); }
        public void StopLoading() { }
        public void ClearCache(bool includeDiskFiles) { }
        public void ClearHistory() { }
        public bool CanGoBack() { return false; }
        public void GoBack() { }
        public void AddJavascriptInterface(Java.Lang.Object obj, string name) { }
        public void EvaluateJavascript(string script, IValueCallback resultCallback) { }
        public void OnPause() { }
        public void OnResume() { }
        public void Destroy() { }
    }

    public partial interface IValueCallback : IJavaObject { void OnReceiveValue(Java.Lang.Object value); }

    public partial class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool AllowFileAccess { get; set; } = true;
        public bool AllowContentAccess { get; set; } = true;
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; } = true;
        public bool DomStorageEnabled { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
        public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
        public string DefaultTextEncodingName { get; set; } = "UTF-8";
        public int TextZoom { get; set; } = 100;
        public CacheModes CacheMode { get; set; }
        public void SetSupportZoom(bool support) { }
    }

    public enum CacheModes { Default = -1, Normal = 0, CacheElseNetwork = 1, NoCache = 2, CacheOnly = 3 }

    public partial class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) { return false; }
        public virtual void OnPageStarted(WebView view, string url, Java.Lang.Object favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
    }

    public partial class WebChromeClient : Java.Lang.Object
    {
        public virtual void OnProgressChanged(WebView view, int newProgress) { }
    }
}
