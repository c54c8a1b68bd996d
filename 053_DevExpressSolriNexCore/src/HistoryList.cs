using System.Collections;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The items a user picked last, by name, the most recent first (SolriNex.History keeps one list
	/// for the aliases, one for the string providers and one for the text commands that the editors
	/// insert; the template editor one for the folders templates were moved to).
	/// </summary>
	public class HistoryList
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
			_Entries.Insert(0, new HistoryListItem(name, value));
			if (_Entries.Count > MaxCount)
				_Entries.RemoveAt(MaxCount);
		}

		int IndexOf(string name)
		{
			for (int i = 0; i < _Entries.Count; i++)
				if (this[i].Name == name)
					return i;
			return -1;
		}

		public int Count
		{
			get { return _Entries.Count; }
		}

		public HistoryListItem this[int index]
		{
			get { return (HistoryListItem)_Entries[index]; }
		}

		/// <summary>
		/// The entry of the name (its Value is the item); an empty entry when there is none.
		/// </summary>
		public HistoryListItem this[string name]
		{
			get
			{
				int index = IndexOf(name);
				return index >= 0 ? this[index] : new HistoryListItem(name, null);
			}
		}

		public StringCollection Names
		{
			get
			{
				StringCollection names = new StringCollection();
				foreach (HistoryListItem entry in _Entries)
					names.Add(entry.Name);
				return names;
			}
		}
	}

	/// <summary>
	/// An item of a HistoryList: the name it is picked by and the item.
	/// </summary>
	public class HistoryListItem
	{
		readonly string _Name;
		readonly object _Value;

		public HistoryListItem(string name, object value)
		{
			_Name = name;
			_Value = value;
		}

		public string Name
		{
			get { return _Name; }
		}

		public object Value
		{
			get { return _Value; }
		}
	}
}
