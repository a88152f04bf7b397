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
        public static Uri FromParts(string scheme, string ssp, string fragment) { return new StringUri(scheme + ":" + ssp + (fragment == null ? "" : "#" + fragment)); }
        public static Uri WithAppendedPath(Uri baseUri, string pathSegment) { return new StringUri(baseUri.ToString().TrimEnd('/') + "/" + pathSegment); }
        public static string Encode(string s) { return System.Uri.EscapeDataString(s ?? ""); }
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
        public string LastPathSegment { get { var s = PathSegments; return s.Count == 0 ? null : s[s.Count - 1]; } }
        public string EncodedPath { get { return Path; } }
        public bool IsAbsolute { get { return Scheme != null; } }
        public bool IsRelative { get { return Scheme == null; } }
        public string GetQueryParameter(string key)
        {
            if (Query == null) return null;
            foreach (string part in Query.Split('&'))
            {
                int eq = part.IndexOf('=');
                string k = eq < 0 ? part : part.Substring(0, eq);
                if (Decode(k) == key) return eq < 0 ? "" : Decode(part.Substring(eq + 1).Replace('+', ' '));
            }
            return null;
        }
        public Builder BuildUpon() { return new Builder(ToString()); }
        public int DescribeContents() { return 0; }
        public void WriteToParcel(Android.OS.Parcel dest, Android.OS.ParcelableWriteFlags flags) { dest.WriteString(ToString()); }
        public override bool Equals(object obj) { return obj is Uri && obj.ToString() == ToString(); }
        public override int GetHashCode() { return ToString().GetHashCode(); }

        public sealed partial class Builder : Java.Lang.Object
        {
            string text;
            public Builder() { text = ""; }
            internal Builder(string s) { text = s; }
            public Builder Scheme(string scheme) { text = scheme + "://" + text; return this; }
            public Builder Authority(string authority) { text = text + authority; return this; }
            public Builder AppendPath(string segment) { text = text.TrimEnd('/') + "/" + Encode(segment); return this; }
            public Builder AppendQueryParameter(string key, string value) { text += (text.Contains("?") ? "&" : "?") + Encode(key) + "=" + Encode(value); return this; }
            public Uri Build() { return Parse(text); }
        }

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
