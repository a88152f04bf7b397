// Stand-in for Android.Util.SparseBooleanArray: booleans kept by integer key (false when absent).
using System.Collections.Generic;

namespace Android.Util
{
	public partial class SparseBooleanArray : Java.Lang.Object
	{
		private readonly SortedDictionary<int, bool> m_values = new SortedDictionary<int, bool>();

		public bool Get(int key) { return Get(key, false); }
		public bool Get(int key, bool valueIfKeyNotFound) { bool v; return m_values.TryGetValue(key, out v) ? v : valueIfKeyNotFound; }
		public void Put(int key, bool value) { m_values[key] = value; }
		public void Delete(int key) { m_values.Remove(key); }
		public void Clear() { m_values.Clear(); }
		public int Size() { return m_values.Count; }
	}
}
