// Stand-in for Android.OS Bundle/Parcel/IParcelable: a keyed store of values kept in memory.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.OS
{
    public partial interface IParcelable : IJavaObject
    {
        int DescribeContents();
        void WriteToParcel(Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags);
    }

    public partial interface IParcelableCreator : IJavaObject
    {
        Java.Lang.Object CreateFromParcel(Parcel source);
        Java.Lang.Object[] NewArray(int size);
    }

    [Flags]
    public enum ParcelableWriteFlags { None = 0, ReturnValue = 1 }

    /// <summary>A parcel: values written in order and read back in the same order.</summary>
    public sealed partial class Parcel : Java.Lang.Object
    {
        readonly List<object> items = new List<object>();
        int pos;
        public static Parcel Obtain() { return new Parcel(); }
        public void WriteInt(int v) { items.Add(v); }
        public int ReadInt() { return (int)items[pos++]; }
        public void WriteString(string v) { items.Add(v); }
        public string ReadString() { return (string)items[pos++]; }
        public void WriteParcelable(IParcelable p, int flags) { items.Add(p); }
        public Java.Lang.Object ReadParcelable(Java.Lang.ClassLoader loader) { return (Java.Lang.Object)items[pos++]; }
        public void Recycle() { }
    }

    public sealed partial class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> map = new Dictionary<string, object>();

        public Bundle() { }
        public Bundle(Bundle b) { if (b != null) PutAll(b); }

        public bool IsEmpty { get { return map.Count == 0; } }
        public int Size() { return map.Count; }
        public ICollection<string> KeySet() { return map.Keys; }
        public bool ContainsKey(string key) { return key != null && map.ContainsKey(key); }
        public void Remove(string key) { map.Remove(key); }
        public void Clear() { map.Clear(); }
        public void PutAll(Bundle b) { foreach (var kv in b.map) map[kv.Key] = kv.Value; }

        internal void Put(string key, object value) { map[key] = value; }
        internal object Raw(string key) { object v; return key != null && map.TryGetValue(key, out v) ? v : null; }

        /// <summary>The value under the key as a Java object: numbers and booleans boxed
        /// (Java.Lang.Integer, Float, ...), strings as Java.Lang.String, arrays as Java arrays.</summary>
        public Java.Lang.Object Get(string key) { return Box(Raw(key)); }

        static Java.Lang.Object Box(object v)
        {
            if (v == null) return null;
            var j = v as Java.Lang.Object;
            if (j != null) return j;
            if (v is string) return new Java.Lang.String((string)v);
            if (v is int) return new Java.Lang.Integer((int)v);
            if (v is long) return new Java.Lang.Long((long)v);
            if (v is short) return new Java.Lang.Short((short)v);
            if (v is float) return new Java.Lang.Float((float)v);
            if (v is double) return new Java.Lang.Double((double)v);
            if (v is bool) return new Java.Lang.Boolean((bool)v);
            if (v is byte[]) return (byte[])v;
            if (v is int[]) return (int[])v;
            if (v is long[]) return (long[])v;
            if (v is float[]) return (float[])v;
            if (v is double[]) return (double[])v;
            if (v is bool[]) return (bool[])v;
            if (v is string[]) return (string[])v;
            return null;
        }

        T Read<T>(string key, T def)
        {
            object v = Raw(key);
            if (v is T) return (T)v;
            if (v != null && !(v is string) && v is IConvertible && typeof(T).IsPrimitive)
                try { return (T)Convert.ChangeType(v, typeof(T)); } catch (InvalidCastException) { }
            return def;
        }

        public void PutString(string key, string value) { Put(key, value); }
        public void PutInt(string key, int value) { Put(key, value); }
        public void PutLong(string key, long value) { Put(key, value); }
        public void PutShort(string key, short value) { Put(key, value); }
        public void PutBoolean(string key, bool value) { Put(key, value); }
        public void PutDouble(string key, double value) { Put(key, value); }
        public void PutFloat(string key, float value) { Put(key, value); }

        public string GetString(string key) { return Raw(key) as string; }
        public string GetString(string key, string defaultValue) { return Raw(key) as string ?? defaultValue; }
        public int GetInt(string key) { return Read(key, 0); }
        public int GetInt(string key, int defaultValue) { return Read(key, defaultValue); }
        public long GetLong(string key) { return Read(key, 0L); }
        public long GetLong(string key, long defaultValue) { return Read(key, defaultValue); }
        public short GetShort(string key) { return Read(key, (short)0); }
        public short GetShort(string key, short defaultValue) { return Read(key, defaultValue); }
        public bool GetBoolean(string key) { return Read(key, false); }
        public bool GetBoolean(string key, bool defaultValue) { return Read(key, defaultValue); }
        public double GetDouble(string key) { return Read(key, 0.0); }
        public double GetDouble(string key, double defaultValue) { return Read(key, defaultValue); }
        public float GetFloat(string key) { return Read(key, 0f); }
        public float GetFloat(string key, float defaultValue) { return Read(key, defaultValue); }
        public string[] GetStringArray(string key) { return Raw(key) as string[]; }
        public int[] GetIntArray(string key) { return Raw(key) as int[]; }
        public IList<string> GetStringArrayList(string key) { return Raw(key) as IList<string>; }
    }
}

namespace Java.Lang
{
    public partial class ClassLoader : Object { }
}
