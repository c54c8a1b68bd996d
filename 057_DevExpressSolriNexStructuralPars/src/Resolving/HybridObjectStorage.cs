using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Values stored by name, found with or without regard to case. Of names that differ only in
	/// case, a search that ignores case finds the one stored first.
	/// </summary>
	public class HybridObjectStorage
	{
		readonly Hashtable _Exact = new Hashtable(StringComparer.Ordinal);
		/// <summary>
		/// For each name without regard to case, the name it was first stored under.
		/// </summary>
		readonly Hashtable _IgnoreCase = new Hashtable(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Stores the value under the name, in place of one stored under the same name before.
		/// </summary>
		public void Add(string name, object value)
		{
			_Exact[name] = value;
			if (!_IgnoreCase.ContainsKey(name))
				_IgnoreCase.Add(name, name);
		}
		public object Get(string name, bool ignoreCase)
		{
			if (name == null)
				return null;
			if (ignoreCase)
			{
				string storedName = (string)_IgnoreCase[name];
				return storedName == null ? null : _Exact[storedName];
			}
			return _Exact[name];
		}
		public object Get(string name)
		{
			return Get(name, false);
		}
		public bool Contains(string name, bool ignoreCase)
		{
			if (name == null)
				return false;
			return ignoreCase ? _IgnoreCase.ContainsKey(name) : _Exact.ContainsKey(name);
		}
		public bool Contains(string name)
		{
			return Contains(name, false);
		}
		public object this[string name]
		{
			get { return Get(name, false); }
		}
		/// <summary>
		/// Every name stored; without regard to case, one name of those that differ only in case.
		/// </summary>
		public string[] GetAllNames(bool caseSensitive)
		{
			ICollection keys = caseSensitive ? _Exact.Keys : _IgnoreCase.Values;
			string[] names = new string[keys.Count];
			keys.CopyTo(names, 0);
			return names;
		}
		public IEnumerable<object> GetValues()
		{
			foreach (object value in _Exact.Values)
				yield return value;
		}
		public void Clear()
		{
			_Exact.Clear();
			_IgnoreCase.Clear();
		}
	}
}
