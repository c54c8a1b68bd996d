using System;
using System.Collections;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A named list of entries that a template variable expands from: each entry (DynamicEntry) is
	/// a mnemonic with the text it expands to. HoldsTypes marks a list of type names.
	/// </summary>
	[Serializable]
	public class DynamicList
	{
		private string _DisplayName = string.Empty;
		private string _TemplateVariable = string.Empty;
		private string _Comment = string.Empty;
		private bool _HoldsTypes;
		private SortedList _Entries = new SortedList();

		/// <summary>
		/// Adds an entry, or replaces the entry of that name.
		/// </summary>
		public DynamicEntry Add(string name, string expansionText)
		{
			DynamicEntry entry = new DynamicEntry(name, expansionText);
			_Entries[name] = entry;
			return entry;
		}

		public void Add(DynamicEntry entry)
		{
			_Entries[entry.Name] = entry;
		}

		public void Remove(DynamicEntry entry)
		{
			if (entry != null && _Entries[entry.Name] == entry)
				_Entries.Remove(entry.Name);
		}

		/// <summary>
		/// The entry of that name, or null.
		/// </summary>
		public DynamicEntry GetEntry(string name)
		{
			return name == null ? null : (DynamicEntry)_Entries[name];
		}

		/// <summary>
		/// The entries by name.
		/// </summary>
		public SortedList Entries
		{
			get { return _Entries; }
		}
		public string DisplayName
		{
			get { return _DisplayName; }
			set { _DisplayName = value; }
		}
		public string TemplateVariable
		{
			get { return _TemplateVariable; }
			set { _TemplateVariable = value; }
		}
		public string Comment
		{
			get { return _Comment; }
			set { _Comment = value; }
		}
		public bool HoldsTypes
		{
			get { return _HoldsTypes; }
			set { _HoldsTypes = value; }
		}
	}
}
