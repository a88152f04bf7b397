// Stand-in for Android.Content.Res Resources/Configuration/Theme/TypedArray: resource ids come from
// the app's designer class (Resource.Layout, .Id, ...) and Android.Resource; values come from the
// app's embedded values/*.xml; attributes from the layout XML being inflated.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res
{
    public partial class Resources : Java.Lang.Object
    {
        public partial class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException() { }
            public NotFoundException(string message) : base(message) { }
        }

        static Resources system;
        public static Resources System { get { return system ?? (system = new Resources()); } }

        /// <summary>A new device: the display and configuration as they come out of the box.</summary>
        internal static void ResetDevice() { system = null; }

        readonly DisplayMetrics metrics = DisplayMetrics.Device();
        readonly Configuration configuration = Configuration.Device();

        public Resources() { }
        public Resources(AssetManager assets, DisplayMetrics metrics, Configuration config) { if (metrics != null) this.metrics = metrics; if (config != null) this.configuration = config; }

        public virtual DisplayMetrics DisplayMetrics { get { return metrics; } }
        public virtual Configuration Configuration { get { return configuration; } }
        public AssetManager Assets { get { return AssetManager.Instance; } }

        [Obsolete]
        public virtual void UpdateConfiguration(Configuration config, DisplayMetrics metrics)
        {
            if (metrics != null && metrics != this.metrics) this.metrics.SetTo(metrics);
            if (config == null) return;
            if (config != configuration) configuration.SetTo(config);
            // the display metrics follow the configuration's density
            if (configuration.DensityDpi > 0)
            {
                this.metrics.DensityDpi = (DisplayMetricsDensity)configuration.DensityDpi;
                this.metrics.Density = configuration.DensityDpi / (float)DisplayMetrics.DensityDefault;
                this.metrics.ScaledDensity = this.metrics.Density * (configuration.FontScale > 0 ? configuration.FontScale : 1f);
            }
        }

        public Theme NewTheme() { return new Theme(this); }

        // ================= the resource table =================

        static readonly object tableSync = new object();
        static Dictionary<int, KeyValuePair<string, string>> byId;       // id -> (kind, name)
        static Dictionary<string, int> byName;                             // "kind/name" -> id, "android:kind/name" -> id
        static Dictionary<string, string> values;                          // "kind/name" -> raw text
        static Dictionary<string, List<string>> arrays;                    // "array/name" -> items
        static Dictionary<string, Dictionary<string, string>> styles;      // style name -> items (with parents)
        static Assembly loadedFor;

        // designer class name -> kind used in "@kind/name"
        static readonly Dictionary<string, string> kinds = new Dictionary<string, string>
        {
            { "Layout", "layout" }, { "Id", "id" }, { "Drawable", "drawable" }, { "String", "string" },
            { "Style", "style" }, { "Color", "color" }, { "Dimension", "dimen" }, { "Attribute", "attr" },
            { "Boolean", "bool" }, { "Integer", "integer" }, { "Animation", "anim" }, { "Animator", "animator" },
            { "Array", "array" }, { "Menu", "menu" }, { "Raw", "raw" }, { "Xml", "xml" }, { "Mipmap", "mipmap" },
            { "Font", "font" }, { "Interpolator", "interpolator" }, { "Plurals", "plurals" },
        };

        static void EnsureTable()
        {
            lock (tableSync)
            {
                Assembly app = Android.App.Host.App;
                if (byId != null && loadedFor == app) return;
                loadedFor = app;
                byId = new Dictionary<int, KeyValuePair<string, string>>();
                byName = new Dictionary<string, int>();
                values = new Dictionary<string, string>();
                arrays = new Dictionary<string, List<string>>();
                styles = new Dictionary<string, Dictionary<string, string>>();
                Index(typeof(Android.Resource), "android:");
                Type designer = Android.Runtime.ResourceIdManager.FindApplicationDesigner();
                if (designer != null) Index(designer, "");
                LoadValues(app);
            }
        }

        static void Index(Type designer, string prefix)
        {
            foreach (Type kind in designer.GetNestedTypes())
            {
                string k;
                if (!kinds.TryGetValue(kind.Name, out k)) continue;
                foreach (FieldInfo f in kind.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (f.FieldType != typeof(int)) continue;
                    int id = (int)f.GetValue(null);
                    string name = prefix == "" ? f.Name : AndroidName(f.Name);
                    byName[prefix + k + "/" + name] = id;
                    if (!byId.ContainsKey(id) || (prefix == "" && byId[id].Key.StartsWith("android:")))
                        byId[id] = new KeyValuePair<string, string>(prefix + k, name);
                }
            }
        }

        /// <summary>Android.Resource's Pascal-case field names as the XML writes them (TextColor -> textColor, Text1 -> text1).</summary>
        static string AndroidName(string field)
        {
            return field.Length == 0 ? field : char.ToLowerInvariant(field[0]) + field.Substring(1);
        }

        static void LoadValues(Assembly app)
        {
            if (app == null) return;
            foreach (string res in app.GetManifestResourceNames())
            {
                if (!res.StartsWith("values/") || !res.EndsWith(".xml")) continue;
                XDocument doc;
                using (var s = app.GetManifestResourceStream(res)) doc = XDocument.Load(s);
                foreach (XElement e in doc.Root.Elements())
                {
                    string name = (string)e.Attribute("name");
                    if (name == null) continue;
                    string tag = e.Name.LocalName;
                    switch (tag)
                    {
                        case "string": case "color": case "dimen": case "bool": case "integer": case "drawable": case "fraction":
                            values[tag + "/" + name] = Unescape(e.Value); break;
                        case "item":
                            values[(string)e.Attribute("type") + "/" + name] = e.Value; break;
                        case "string-array": case "integer-array": case "array":
                            arrays["array/" + name] = e.Elements("item").Select(i => Unescape(i.Value)).ToList(); break;
                        case "style":
                            var items = new Dictionary<string, string>();
                            string parent = (string)e.Attribute("parent");
                            if (parent == null && name.Contains(".")) parent = name.Substring(0, name.LastIndexOf('.'));
                            if (parent != null) items["@parent"] = parent.Replace("@style/", "");
                            foreach (XElement i in e.Elements("item")) items[((string)i.Attribute("name")).Replace("android:", "")] = i.Value.Trim();
                            styles[name] = items;
                            break;
                    }
                }
            }
        }

        static string Unescape(string s) { return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\'", "'").Replace("\\\"", "\""); }

        /// <summary>The id of "@kind/name", "@+id/name", "@android:kind/name" or "?attr/name"; 0 if there is none.</summary>
        public int ResolveReference(string reference)
        {
            if (string.IsNullOrEmpty(reference)) return 0;
            EnsureTable();
            string r = reference.TrimStart('@', '?').Replace("+", "");
            if (r.StartsWith("*")) r = r.Substring(1);
            bool android = r.StartsWith("android:");
            if (android) r = r.Substring(8);
            if (!r.Contains("/")) r = "attr/" + r;
            int id;
            if (android) return byName.TryGetValue("android:" + r, out id) ? id : 0;
            if (byName.TryGetValue(r, out id)) return id;
            // a designer field may spell the name with '.' as '_'
            return byName.TryGetValue(r.Replace('.', '_'), out id) ? id : 0;
        }

        /// <summary>The raw value text a reference ("@string/x", "@color/y") stands for, following references.</summary>
        public string ResolveValue(string v)
        {
            EnsureTable();
            for (int depth = 0; v != null && v.StartsWith("@") && depth < 10; depth++)
            {
                string r = v.TrimStart('@').Replace("+", "");
                if (r.StartsWith("android:")) return AndroidValue(r.Substring(8));
                string found;
                if (!values.TryGetValue(r, out found)) return null;
                v = found;
            }
            return v;
        }

        static string AndroidValue(string r)
        {
            switch (r)
            {
                case "color/transparent": return "#00000000";
                case "color/white": return "#FFFFFFFF";
                case "color/black": return "#FF000000";
                default: return null;
            }
        }

        public string GetResourceEntryName(int resid)
        {
            EnsureTable();
            KeyValuePair<string, string> kn;
            if (!byId.TryGetValue(resid, out kn)) throw new NotFoundException("Unable to find resource ID #0x" + resid.ToString("x"));
            return kn.Value;
        }
        public int GetIdentifier(string name, string defType, string defPackage) { return ResolveReference("@" + (defPackage == "android" ? "android:" : "") + (name.Contains("/") ? name : defType + "/" + name)); }

        internal bool TryName(int resid, out string kind, out string name)
        {
            EnsureTable();
            KeyValuePair<string, string> kn;
            bool ok = byId.TryGetValue(resid, out kn);
            kind = ok ? kn.Key : null; name = ok ? kn.Value : null;
            return ok;
        }

        internal int AttributeId(string ns, string name)
        {
            return ResolveReference(ns == Android.Views.LayoutInflater.AndroidNs ? "@android:attr/" + name : "@attr/" + name);
        }

        string Value(int id, string kind)
        {
            string k, name;
            if (!TryName(id, out k, out name)) throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            if (k.StartsWith("android:")) { string av = AndroidValue(k.Substring(8) + "/" + name); if (av != null) return av; }
            string v;
            if (!values.TryGetValue(k + "/" + name, out v)) throw new NotFoundException("Resource ID #0x" + id.ToString("x") + " (" + k + "/" + name + ") has no value");
            return ResolveValue(v);
        }

        // ================= values =================

        public string GetString(int id) { return Value(id, "string"); }
        public string GetString(int id, params Java.Lang.Object[] formatArgs) { return JavaFormat(GetString(id), formatArgs); }
        public Java.Lang.ICharSequence GetText(int id) { return new Java.Lang.String(GetString(id)); }
        public string[] GetStringArray(int id)
        {
            string k, name;
            if (!TryName(id, out k, out name)) throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            List<string> items;
            if (!arrays.TryGetValue("array/" + name, out items)) throw new NotFoundException("String array resource ID #0x" + id.ToString("x"));
            return items.Select(i => i.StartsWith("@") ? ResolveValue(i) : i).ToArray();
        }
        public int[] GetIntArray(int id) { return GetStringArray(id).Select(s => int.Parse(s, CultureInfo.InvariantCulture)).ToArray(); }
        public Java.Lang.ICharSequence[] GetTextArray(int id) { return GetStringArray(id).Select(s => (Java.Lang.ICharSequence)new Java.Lang.String(s)).ToArray(); }
        public bool GetBoolean(int id) { return Value(id, "bool") == "true"; }
        public int GetInteger(int id) { return int.Parse(Value(id, "integer"), CultureInfo.InvariantCulture); }
        public float GetDimension(int id) { return ParseDimension(Value(id, "dimen")); }
        public int GetDimensionPixelSize(int id) { float f = GetDimension(id); int i = (int)(f + 0.5f); return i == 0 && f > 0 ? 1 : i; }
        public int GetDimensionPixelOffset(int id) { return (int)GetDimension(id); }
        /// <summary>A colour resource as 0xAARRGGBB (the Graphics part of Resources wraps it in a Color).</summary>
        public int GetColorValue(int id) { return ParseColor(Value(id, "color")); }

        /// <summary>"#RGB", "#ARGB", "#RRGGBB", "#AARRGGBB" to 0xAARRGGBB.</summary>
        public static int ParseColor(string v)
        {
            if (v == null || !v.StartsWith("#")) throw new Java.Lang.IllegalArgumentException("Unknown color " + v);
            string h = v.Substring(1);
            if (h.Length == 3 || h.Length == 4) h = string.Concat(h.Select(c => new string(c, 2)));
            if (h.Length == 6) h = "FF" + h;
            return (int)Convert.ToUInt32(h, 16);
        }

        /// <summary>"16dp", "12sp", "3px", "2pt", "1in", "5mm" or a "@dimen/x" reference, in pixels.</summary>
        public float ParseDimension(string v)
        {
            if (v == null) return 0;
            v = v.Trim();
            if (v.StartsWith("@") || v.StartsWith("?")) v = ResolveValue(v) ?? "0";
            string[] units = { "dip", "dp", "sp", "px", "pt", "in", "mm" };
            foreach (string u in units)
                if (v.EndsWith(u))
                {
                    float n = float.Parse(v.Substring(0, v.Length - u.Length), CultureInfo.InvariantCulture);
                    switch (u)
                    {
                        case "dip": case "dp": return n * metrics.Density;
                        case "sp": return n * metrics.ScaledDensity;
                        case "pt": return n * metrics.Xdpi / 72f;
                        case "in": return n * metrics.Xdpi;
                        case "mm": return n * metrics.Xdpi / 25.4f;
                        default: return n;
                    }
                }
            float plain;
            return float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out plain) ? plain : 0;
        }

        internal static Dictionary<string, string> Style(string name)
        {
            EnsureTable();
            var all = new Dictionary<string, string>();
            for (int depth = 0; name != null && depth < 20; depth++)
            {
                name = name.Replace("@style/", "").Replace("@android:style/", "");
                Dictionary<string, string> s;
                if (!styles.TryGetValue(name, out s)) break;
                foreach (var kv in s) if (!all.ContainsKey(kv.Key)) all[kv.Key] = kv.Value;
                string parent;
                name = s.TryGetValue("@parent", out parent) ? parent : null;
            }
            return all;
        }

        /// <summary>Java's String.format for the %s/%d/%f forms resource strings use.</summary>
        internal static string JavaFormat(string format, object[] args)
        {
            var sb = new global::System.Text.StringBuilder();
            int next = 0;
            for (int i = 0; i < format.Length; i++)
            {
                char c = format[i];
                if (c != '%' || i + 1 >= format.Length) { sb.Append(c); continue; }
                int j = i + 1;
                if (format[j] == '%') { sb.Append('%'); i = j; continue; }
                int argIndex = -1;
                int k = j;
                while (k < format.Length && char.IsDigit(format[k])) k++;
                if (k < format.Length && format[k] == '$' && k > j) { argIndex = int.Parse(format.Substring(j, k - j)) - 1; j = k + 1; }
                int specStart = j;
                while (j < format.Length && "0123456789.-+ ,".IndexOf(format[j]) >= 0) j++;
                if (j >= format.Length) { sb.Append(format.Substring(i)); break; }
                string spec = format.Substring(specStart, j - specStart);
                char conv = format[j];
                object arg = args[argIndex >= 0 ? argIndex : next++];
                string text;
                int dot = spec.IndexOf('.');
                switch (char.ToLowerInvariant(conv))
                {
                    case 'd': text = Convert.ToInt64(Unwrap(arg)).ToString(CultureInfo.InvariantCulture); break;
                    case 'f': text = Convert.ToDouble(Unwrap(arg)).ToString("F" + (dot >= 0 ? spec.Substring(dot + 1) : "6"), CultureInfo.InvariantCulture); break;
                    case 'x': text = Convert.ToInt64(Unwrap(arg)).ToString("x"); break;
                    default: text = arg == null ? "null" : arg.ToString(); break;
                }
                string width = dot >= 0 ? spec.Substring(0, dot) : spec;
                int w;
                if (int.TryParse(width.TrimStart('-', '0'), out w) && text.Length < w)
                    text = width.StartsWith("-") ? text.PadRight(w) : text.PadLeft(w, width.StartsWith("0") ? '0' : ' ');
                sb.Append(char.IsUpper(conv) ? text.ToUpperInvariant() : text);
                i = j;
            }
            return sb.ToString();
        }

        static object Unwrap(object o)
        {
            var n = o as Java.Lang.Number;
            if (n != null) return n.DoubleValue();
            return o;
        }

        // ================= theme =================

        public sealed partial class Theme : Java.Lang.Object
        {
            readonly Resources owner;
            internal Theme(Resources owner) { this.owner = owner; }
            public Resources Resources { get { return owner; } }

            public TypedArray ObtainStyledAttributes(int[] attrs) { return new TypedArray(owner, attrs, null, null); }
            public TypedArray ObtainStyledAttributes(int resid, int[] attrs) { return new TypedArray(owner, attrs, null, StyleOf(resid)); }
            public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes)
            {
                Dictionary<string, string> style = null;
                if (set != null && set.StyleAttribute != 0) style = StyleOf(set.StyleAttribute);
                else if (defStyleRes != 0) style = StyleOf(defStyleRes);
                return new TypedArray(owner, attrs, set, style);
            }

            /// <summary>The items of a style resource (with its parents'); none for a platform or unknown style.</summary>
            Dictionary<string, string> StyleOf(int resid)
            {
                string kind, name;
                return owner.TryName(resid, out kind, out name) && kind == "style" ? Style(name) : null;
            }
        }
    }

    /// <summary>The values of a styleable's attributes, index i for attrs[i]: from the XML element, then its style.</summary>
    public partial class TypedArray : Java.Lang.Object
    {
        readonly Resources res;
        readonly string[] raw;

        internal TypedArray(Resources res, int[] attrs, IAttributeSet set, Dictionary<string, string> style)
        {
            this.res = res;
            raw = new string[attrs == null ? 0 : attrs.Length];
            for (int i = 0; i < raw.Length; i++)
            {
                string kind, name;
                if (!res.TryName(attrs[i], out kind, out name)) continue;
                string ns = kind.StartsWith("android:") ? Android.Views.LayoutInflater.AndroidNs : null;
                string v = set == null ? null : set.GetAttributeValue(ns, name);
                if (v == null && style != null) style.TryGetValue(name, out v);
                raw[i] = v;
            }
        }

        public Resources Resources { get { return res; } }
        public int Length() { return raw.Length; }
        public int IndexCount { get { return raw.Count(r => r != null); } }
        public bool HasValue(int index) { return index >= 0 && index < raw.Length && raw[index] != null; }
        string Val(int index) { if (!HasValue(index)) return null; string v = raw[index]; return v.StartsWith("@") ? res.ResolveValue(v) : v; }

        public string GetString(int index) { return Val(index); }
        public Java.Lang.ICharSequence GetText(int index) { string v = Val(index); return v == null ? null : new Java.Lang.String(v); }
        public string[] GetTextArray(int index) { int id = GetResourceId(index, 0); return id == 0 ? null : res.GetStringArray(id); }
        public bool GetBoolean(int index, bool defValue) { string v = Val(index); return v == null ? defValue : v == "true"; }
        public int GetInt(int index, int defValue)
        {
            string v = Val(index);
            if (v == null) return defValue;
            int i;
            if (int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
            if (v.StartsWith("0x")) return Convert.ToInt32(v.Substring(2), 16);
            if (v.StartsWith("#")) return Resources.ParseColor(v);
            return defValue;
        }
        public int GetInteger(int index, int defValue) { return GetInt(index, defValue); }
        public float GetFloat(int index, float defValue) { string v = Val(index); float f; return v != null && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : defValue; }
        public float GetDimension(int index, float defValue) { string v = Val(index); return v == null ? defValue : res.ParseDimension(v); }
        public int GetDimensionPixelSize(int index, int defValue) { string v = Val(index); if (v == null) return defValue; float f = res.ParseDimension(v); int i = (int)(f + 0.5f); return i == 0 && f > 0 ? 1 : i; }
        public int GetDimensionPixelOffset(int index, int defValue) { string v = Val(index); return v == null ? defValue : (int)res.ParseDimension(v); }
        public int GetLayoutDimension(int index, int defValue)
        {
            string v = Val(index);
            if (v == null) return defValue;
            if (v == "match_parent" || v == "fill_parent") return -1;
            if (v == "wrap_content") return -2;
            return (int)res.ParseDimension(v);
        }
        public int GetLayoutDimension(int index, string name) { return GetLayoutDimension(index, 0); }
        public int GetResourceId(int index, int defValue) { if (!HasValue(index) || !raw[index].StartsWith("@")) return defValue; int id = res.ResolveReference(raw[index]); return id == 0 ? defValue : id; }
        /// <summary>A colour attribute as 0xAARRGGBB (the Graphics part of TypedArray wraps it in a Color).</summary>
        public int GetColorValue(int index, int defValue) { string v = Val(index); return v == null || !v.StartsWith("#") ? defValue : Resources.ParseColor(v); }
        public int GetType(int index) { return HasValue(index) ? 3 : 0; }
        public void Recycle() { }
    }

    public partial class Configuration : Java.Lang.Object
    {
        public Configuration() { }
        public Configuration(Configuration o) { SetTo(o); }
        internal static Configuration Device()
        {
            return new Configuration
            {
                DensityDpi = 480, FontScale = 1f, Orientation = Orientation.Portrait,
                ScreenLayout = ScreenLayout.SizeNormal | ScreenLayout.LongYes,
                ScreenWidthDp = 360, ScreenHeightDp = 640, SmallestScreenWidthDp = 360,
                Locale = new Java.Util.Locale("en", "US"), Keyboard = KeyboardType.Nokeys, Touchscreen = TouchScreenType.Finger,
            };
        }
        public void SetTo(Configuration o)
        {
            DensityDpi = o.DensityDpi; FontScale = o.FontScale; Orientation = o.Orientation; ScreenLayout = o.ScreenLayout;
            ScreenWidthDp = o.ScreenWidthDp; ScreenHeightDp = o.ScreenHeightDp; SmallestScreenWidthDp = o.SmallestScreenWidthDp;
            Locale = o.Locale; Keyboard = o.Keyboard; Touchscreen = o.Touchscreen; UiMode = o.UiMode;
        }
        public int DensityDpi;
        public float FontScale;
        public Orientation Orientation;
        public ScreenLayout ScreenLayout;
        public int ScreenWidthDp;
        public int ScreenHeightDp;
        public int SmallestScreenWidthDp;
        public Java.Util.Locale Locale;
        public KeyboardType Keyboard;
        public TouchScreenType Touchscreen;
        public UiMode UiMode;
    }

    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2, Square = 3 }

    [Flags]
    public enum ScreenLayout
    {
        SizeNormal = 2,
        SizeLarge = 3,
        SizeMask = 15,
        LongYes = 32,
    }

    public enum DensityClass { Low = 120, Medium = 160, Tv = 213, High = 240, Xhigh = 320, Xxhigh = 480, Xxxhigh = 640, Default = 160 }
    public enum KeyboardType { Undefined = 0, Nokeys = 1 }
    public enum TouchScreenType { Undefined = 0, Finger = 3 }
    [Flags] public enum UiMode { TypeUndefined = 0 }
}

namespace Android.Util
{
    public partial class DisplayMetrics : Java.Lang.Object
    {
        public const int DensityDefault = 160;
        internal static DisplayMetrics Device()
        {
            return new DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920, Density = 3f, ScaledDensity = 3f, DensityDpi = DisplayMetricsDensity.Xxhigh, Xdpi = 480f, Ydpi = 480f };
        }
        public void SetTo(DisplayMetrics o) { WidthPixels = o.WidthPixels; HeightPixels = o.HeightPixels; Density = o.Density; ScaledDensity = o.ScaledDensity; DensityDpi = o.DensityDpi; Xdpi = o.Xdpi; Ydpi = o.Ydpi; }
        public int WidthPixels;
        public int HeightPixels;
        public float Density;
        public float ScaledDensity;
        public DisplayMetricsDensity DensityDpi;
        public float Xdpi;
        public float Ydpi;
    }

    public enum ComplexUnitType { Px = 0, In = 4 }


    public enum DisplayMetricsDensity { Low = 120, Medium = 160, Tv = 213, High = 240, Xhigh = 320, Xxhigh = 480, Xxxhigh = 640, Default = 160 }

}
