// Stand-in for Android.Net.Uri: a parsed URI string (file://, content://, http(s)://, ...).
using System;
using System.Collections.Generic;

namespace Android.Net
{
    public abstract partial class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        public static readonly Uri Empty = new StringUri("");

        public static Uri Parse(string uriString) { return new StringUri(uriString ?? throw new Java.Lang.NullPointerException("uriString")); }
        public static Uri FromFile(Java.IO.File file) { return new StringUri("file://" + file.AbsolutePath); }
        public static string Decode(string s) { return s == null ? null : System.Uri.UnescapeDataString(s); }

        public abstract string Scheme { get; }
        public abstract string Path { get; }
        public abstract string Authority { get; }
        public abstract string Host { get; }
        public abstract int Port { get; }
        public abstract string Query { get; }
        public abstract string Fragment { get; }
        public abstract string SchemeSpecificPart { get; }
        public abstract IList<string> PathSegments { get; }
        public int DescribeContents() { return 0; }
        public void WriteToParcel(Android.OS.Parcel dest, Android.OS.ParcelableWriteFlags flags) { dest.WriteString(ToString()); }
        public override bool Equals(object obj) { return obj is Uri && obj.ToString() == ToString(); }
        public override int GetHashCode() { return ToString().GetHashCode(); }

        sealed class StringUri : Uri
        {
            readonly string text;
            readonly string scheme, ssp, fragment, authority, path, query;
            public StringUri(string s)
            {
                text = s;
                string rest = s;
                int hash = rest.IndexOf('#');
                if (hash >= 0) { fragment = rest.Substring(hash + 1); rest = rest.Substring(0, hash); }
                int colon = rest.IndexOf(':');
                int slash = rest.IndexOf('/');
                if (colon > 0 && (slash < 0 || colon < slash)) { scheme = rest.Substring(0, colon); rest = rest.Substring(colon + 1); }
                ssp = rest;
                if (rest.StartsWith("//"))
                {
                    rest = rest.Substring(2);
                    int end = rest.IndexOfAny(new[] { '/', '?' });
                    authority = end < 0 ? rest : rest.Substring(0, end);
                    rest = end < 0 ? "" : rest.Substring(end);
                }
                int q = rest.IndexOf('?');
                if (q >= 0) { query = rest.Substring(q + 1); rest = rest.Substring(0, q); }
                path = scheme != null && authority == null && !rest.StartsWith("/") ? null : Decode(rest);
            }
            public override string Scheme { get { return scheme; } }
            public override string Path { get { return path; } }
            public override string Authority { get { return authority; } }
            public override string Host { get { if (authority == null) return null; string a = authority.Substring(authority.IndexOf('@') + 1); int c = a.LastIndexOf(':'); return c >= 0 ? a.Substring(0, c) : a; } }
            public override int Port { get { if (authority == null) return -1; int c = authority.LastIndexOf(':'); int p; return c >= 0 && int.TryParse(authority.Substring(c + 1), out p) ? p : -1; } }
            public override string Query { get { return query; } }
            public override string Fragment { get { return fragment; } }
            public override string SchemeSpecificPart { get { return ssp; } }
            public override IList<string> PathSegments { get { return path == null ? new List<string>() : new List<string>(path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)); } }
            public override string ToString() { return text; }
        }
    }
}
