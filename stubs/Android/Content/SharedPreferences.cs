// Stand-in for Android shared preferences: one XML file per name under <device root>/shared_prefs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Android.Runtime;

namespace Android.Content
{
    public partial interface ISharedPreferences : IJavaObject
    {
        IDictionary<string, object> All { get; }
        bool Contains(string key);
        ISharedPreferencesEditor Edit();
        bool GetBoolean(string key, bool defValue);
        float GetFloat(string key, float defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        string GetString(string key, string defValue);
        ICollection<string> GetStringSet(string key, ICollection<string> defValues);
    }

    public partial interface ISharedPreferencesEditor : IJavaObject
    {
        void Apply();
        ISharedPreferencesEditor Clear();
        bool Commit();
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values);
        ISharedPreferencesEditor Remove(string key);
    }

    internal sealed partial class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> open = new Dictionary<string, SharedPreferences>();
        readonly string path;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        SharedPreferences(string path)
        {
            this.path = path;
            if (System.IO.File.Exists(path)) Load();
        }

        internal static SharedPreferences Open(string name)
        {
            string path = System.IO.Path.Combine(Android.App.Host.Dir("shared_prefs").AbsolutePath, name + ".xml");
            lock (open)
            {
                SharedPreferences p;
                if (!open.TryGetValue(path, out p)) open[path] = p = new SharedPreferences(path);
                return p;
            }
        }

        internal static void ForgetAll() { lock (open) open.Clear(); }

        void Load()
        {
            foreach (XElement e in XDocument.Load(path).Root.Elements())
            {
                string key = (string)e.Attribute("name");
                string v = (string)e.Attribute("value");
                switch (e.Name.LocalName)
                {
                    case "string": values[key] = e.Value; break;
                    case "boolean": values[key] = v == "true"; break;
                    case "int": values[key] = int.Parse(v, CultureInfo.InvariantCulture); break;
                    case "long": values[key] = long.Parse(v, CultureInfo.InvariantCulture); break;
                    case "float": values[key] = float.Parse(v, CultureInfo.InvariantCulture); break;
                    case "set":
                        var set = new List<string>();
                        foreach (XElement s in e.Elements()) set.Add(s.Value);
                        values[key] = set;
                        break;
                }
            }
        }

        void Save()
        {
            var root = new XElement("map");
            foreach (var kv in values)
            {
                object v = kv.Value;
                if (v is string) root.Add(new XElement("string", new XAttribute("name", kv.Key), (string)v));
                else if (v is bool) root.Add(new XElement("boolean", new XAttribute("name", kv.Key), new XAttribute("value", (bool)v ? "true" : "false")));
                else if (v is int) root.Add(new XElement("int", new XAttribute("name", kv.Key), new XAttribute("value", ((int)v).ToString(CultureInfo.InvariantCulture))));
                else if (v is long) root.Add(new XElement("long", new XAttribute("name", kv.Key), new XAttribute("value", ((long)v).ToString(CultureInfo.InvariantCulture))));
                else if (v is float) root.Add(new XElement("float", new XAttribute("name", kv.Key), new XAttribute("value", ((float)v).ToString("R", CultureInfo.InvariantCulture))));
                else if (v is ICollection<string>)
                {
                    var s = new XElement("set", new XAttribute("name", kv.Key));
                    foreach (string item in (ICollection<string>)v) s.Add(new XElement("string", item));
                    root.Add(s);
                }
            }
            new XDocument(root).Save(path);
        }

        public IDictionary<string, object> All { get { lock (values) return new Dictionary<string, object>(values); } }
        public bool Contains(string key) { lock (values) return values.ContainsKey(key); }
        public ISharedPreferencesEditor Edit() { return new Editor(this); }

        T Get<T>(string key, T def)
        {
            lock (values)
            {
                object v;
                if (!values.TryGetValue(key, out v)) return def;
                if (v is T) return (T)v;
                throw new Java.Lang.ClassCastException(v.GetType().Name + " cannot be cast to " + typeof(T).Name);
            }
        }

        public bool GetBoolean(string key, bool defValue) { return Get(key, defValue); }
        public float GetFloat(string key, float defValue) { return Get(key, defValue); }
        public int GetInt(string key, int defValue) { return Get(key, defValue); }
        public long GetLong(string key, long defValue) { return Get(key, defValue); }
        public string GetString(string key, string defValue) { return Get(key, defValue); }
        public ICollection<string> GetStringSet(string key, ICollection<string> defValues) { return Get(key, defValues); }

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences owner;
            readonly Dictionary<string, object> changes = new Dictionary<string, object>();
            bool clear;
            static readonly object Removed = new object();
            public Editor(SharedPreferences owner) { this.owner = owner; }

            ISharedPreferencesEditor Put(string key, object v) { changes[key] = v ?? Removed; return this; }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) { return Put(key, value); }
            public ISharedPreferencesEditor PutFloat(string key, float value) { return Put(key, value); }
            public ISharedPreferencesEditor PutInt(string key, int value) { return Put(key, value); }
            public ISharedPreferencesEditor PutLong(string key, long value) { return Put(key, value); }
            public ISharedPreferencesEditor PutString(string key, string value) { return Put(key, value); }
            public ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values) { return Put(key, values == null ? null : new List<string>(values)); }
            public ISharedPreferencesEditor Remove(string key) { changes[key] = Removed; return this; }
            public ISharedPreferencesEditor Clear() { clear = true; return this; }

            public bool Commit()
            {
                lock (owner.values)
                {
                    if (clear) owner.values.Clear();
                    foreach (var kv in changes)
                        if (kv.Value == Removed) owner.values.Remove(kv.Key);
                        else owner.values[kv.Key] = kv.Value;
                    changes.Clear();
                    clear = false;
                    owner.Save();
                }
                return true;
            }
            public void Apply() { Commit(); }
        }
    }
}

namespace Java.Lang
{
    public partial class ClassCastException : RuntimeException
    {
        public ClassCastException() { }
        public ClassCastException(string message) : base(message) { }
    }
}
