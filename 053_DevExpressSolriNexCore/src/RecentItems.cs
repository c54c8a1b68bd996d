using System.Collections;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The items a user picked last, by name, the most recent first (SolriNex.History keeps one list
	/// for the aliases, one for the string providers and one for the text commands that the editors
	/// insert).
	/// </summary>
	public class RecentItems
	{
		public const int MaxCount = 10;
		readonly ArrayList _Entries = new ArrayList();

		/// <summary>
		/// Puts the item first; an item of the same name that was there before is dropped.
		/// </summary>
		public void Add(string name, object value)
		{
			int index = IndexOf(name);
			if (index >= 0)
				_Entries.RemoveAt(index);
			_Entries.Insert(0, new DictionaryEntry(name, value));
			if (_Entries.Count > MaxCount)
				_Entries.RemoveAt(MaxCount);
		}

		int IndexOf(string name)
		{
			for (int i = 0; i < _Entries.Count; i++)
				if ((string)((DictionaryEntry)_Entries[i]).Key == name)
					return i;
			return -1;
		}

		/// <summary>
		/// The entry of the name (its Value is the item); an empty entry when there is none.
		/// </summary>
		public DictionaryEntry this[string name]
		{
			get
			{
				int index = IndexOf(name);
				return index >= 0 ? (DictionaryEntry)_Entries[index] : new DictionaryEntry(name, null);
			}
		}

		public StringCollection Names
		{
			get
			{
				StringCollection names = new StringCollection();
				foreach (DictionaryEntry entry in _Entries)
					names.Add((string)entry.Key);
				return names;
			}
		}
	}
}
