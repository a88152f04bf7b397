// Stand-in for Android.Content.Res.AssetManager: reads the app's embedded resources named assets/<name>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Android.Content.Res
{
    public sealed partial class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();
        AssetManager() { }

        public Stream Open(string fileName) { return Open(fileName, Access.Streaming); }
        public Stream Open(string fileName, Access accessMode)
        {
            Stream s = Android.App.Host.OpenResource("assets/" + fileName.TrimStart('/'));
            if (s == null) throw new Java.IO.FileNotFoundException(fileName);
            return s;
        }

        /// <summary>The names directly inside the assets folder (or a sub folder of it).</summary>
        public string[] List(string path)
        {
            var app = Android.App.Host.App;
            if (app == null) return new string[0];
            string prefix = "assets/" + (string.IsNullOrEmpty(path) ? "" : path.Trim('/') + "/");
            return app.GetManifestResourceNames().Where(n => n.StartsWith(prefix))
                .Select(n => n.Substring(prefix.Length).Split('/')[0]).Distinct().ToArray();
        }

        public void Close() { }

        public enum Access { Unknown = 0, Streaming = 2, Buffer = 3 }
    }
}
