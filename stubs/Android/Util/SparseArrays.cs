// Stand-in for Android.Util sparse arrays: int keys kept in order.
using System.Collections.Generic;

namespace Android.Util
{
    public partial class SparseBooleanArray : Java.Lang.Object
    {
        readonly SortedList<int, bool> map = new SortedList<int, bool>();
        public SparseBooleanArray() { }
        public SparseBooleanArray(int initialCapacity) { }
        public bool Get(int key) { return Get(key, false); }
        public bool Get(int key, bool valueIfKeyNotFound) { bool v; return map.TryGetValue(key, out v) ? v : valueIfKeyNotFound; }
        public void Put(int key, bool value) { map[key] = value; }
        public void Delete(int key) { map.Remove(key); }
        public void Clear() { map.Clear(); }
        public int Size() { return map.Count; }
        public int IndexOfKey(int key) { return map.IndexOfKey(key); }
    }
}
