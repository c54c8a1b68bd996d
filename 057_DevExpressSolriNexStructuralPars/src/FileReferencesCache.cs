using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using DevExpress.SolriNex.Common.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// What the project's symbol cache keeps of one source file: its declarations in compact
	/// form, and the names the file references with the lines they are on, so that a search
	/// for references opens only the files that name what it looks for. The names table holds
	/// the name (or its hash code) and, for each, one line (int) or several (int[]).
	/// </summary>
	public class FileReferencesCache
	{
		readonly IElementCollection _LiteElements;
		readonly Hashtable _References;
		readonly bool _StoreStrings;

		public FileReferencesCache(IElementCollection liteElements, Hashtable references, bool storeStrings)
		{
			_LiteElements = liteElements == null ? new IElementCollection() : liteElements;
			_References = references == null ? new Hashtable() : references;
			_StoreStrings = storeStrings;
		}
		/// <summary>
		/// The names of the references and of the declared members in the parsed file (a search
		/// for a member's overrides or implementations looks for declarations), keyed by name,
		/// with their lines.
		/// </summary>
		public static Hashtable CollectReferences(LanguageElement file)
		{
			Dictionary<string, List<int>> lines = new Dictionary<string, List<int>>();
			if (file != null)
				foreach (LanguageElement element in file)
				{
					if (!(element is IReferenceExpression || element is IMemberElement) || String.IsNullOrEmpty(element.Name))
						continue;
					List<int> list;
					if (!lines.TryGetValue(element.Name, out list))
						lines.Add(element.Name, list = new List<int>());
					if (!list.Contains(element.StartLine))
						list.Add(element.StartLine);
				}
			Hashtable result = new Hashtable();
			foreach (KeyValuePair<string, List<int>> item in lines)
			{
				if (item.Value.Count == 1)
					result.Add(item.Key, item.Value[0]);
				else
					result.Add(item.Key, item.Value.ToArray());
			}
			return result;
		}
		object GetKey(string name)
		{
			if (_StoreStrings)
				return name;
			return name.GetHashCode();
		}
		public bool Contains(string name)
		{
			return !String.IsNullOrEmpty(name) && _References.ContainsKey(GetKey(name));
		}
		/// <summary>
		/// The lines that reference the name; empty when the file does not name it.
		/// </summary>
		public int[] GetLines(string name)
		{
			if (!Contains(name))
				return new int[0];
			object value = _References[GetKey(name)];
			int[] lines = value as int[];
			if (lines != null)
				return lines;
			if (value is int)
				return new int[] { (int)value };
			return new int[0];
		}
		/// <summary>
		/// True when the file names any of the names.
		/// </summary>
		public bool Contains(StringCollection names)
		{
			if (names == null)
				return false;
			foreach (string name in names)
				if (Contains(name))
					return true;
			return false;
		}
		/// <summary>
		/// The lines that reference any of the names, in order, each once.
		/// </summary>
		public int[] GetLines(StringCollection names)
		{
			List<int> result = new List<int>();
			if (names != null)
				foreach (string name in names)
					foreach (int line in GetLines(name))
						if (!result.Contains(line))
							result.Add(line);
			result.Sort();
			return result.ToArray();
		}
		public IElementCollection LiteElements
		{
			get { return _LiteElements; }
		}
		public Hashtable References
		{
			get { return _References; }
		}
		public bool StoreStrings
		{
			get { return _StoreStrings; }
		}
	}
}
