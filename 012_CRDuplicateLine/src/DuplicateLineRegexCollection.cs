/*
 * Keeps the rule list as a typed CollectionBase of DuplicateLineRegex. It persists the list in a
 * DecoupledStorage as a Header section holding Count plus one "Regex{n}" section per rule, and
 * each rule reads and writes its own section.
 */
namespace CR_DuplicateLine {
    using DevExpress.SolriNex.Core;
    using System;
	using System.Collections;
	public class DuplicateLineRegexCollection : CollectionBase, IStorable {
		public DuplicateLineRegexCollection() {
		}
		public DuplicateLineRegexCollection(DecoupledStorage storage) {
			Load(storage);
		}
		/// <summary>
		/// Runs on every insert or set through List. It rejects null and any type other than
		/// exactly DuplicateLineRegex, subclasses included.
		/// </summary>
		protected override void OnValidate(object value) {
			if(value == null)
				throw new ArgumentNullException("value");
			if(value.GetType() != typeof(DuplicateLineRegex))
				throw new ArgumentException(string.Format("'value' must be of type '{0}'", typeof(DuplicateLineRegex).FullName), "value");
		}
		public int Add(DuplicateLineRegex value) {
			return (List.Add(value));
		}
		public bool Contains(DuplicateLineRegex value) {
			return !(Find(value) == null);
		}
		/// <summary>
		/// Compares by value on name, pattern, replacement, comment and the five flags. Tests,
		/// Context, Enabled and Order are not compared. Returns the first equal rule or null.
		/// </summary>
		public DuplicateLineRegex Find(DuplicateLineRegex value) {
			foreach(DuplicateLineRegex regex in this)
				if(regex.Name == value.Name &&
					regex.MatchWith == value.MatchWith &&
					regex.ReplaceWith == value.ReplaceWith &&
					regex.Comment == value.Comment &&
					regex.IsRegEx == value.IsRegEx &&
					regex.PreserveWhiteSpace == value.PreserveWhiteSpace &&
					regex.OptionalWhiteSpace == value.OptionalWhiteSpace &&
					regex.StripWhiteSpace == value.StripWhiteSpace &&
					regex.StripComment == value.StripComment
					) {
					return regex;
					}
			return null;
		}
		public int Index(DuplicateLineRegex value) {
			// IndexOf and Remove go by the list's own equality, unlike Contains, which uses the
			// field comparison in Find.
			return (List.IndexOf(value));
		}
		public void Insert(int index, DuplicateLineRegex value) {
			List.Insert(index, value);
		}
		public void Remove(DuplicateLineRegex value) {
			List.Remove(value);
		}
		public DuplicateLineRegex this[int index] {
			get { return (DuplicateLineRegex)List[index]; }
		}
		/// <summary>
		/// Returns the first rule with that exact name, or null when none matches.
		/// </summary>
		public DuplicateLineRegex this[string name] {
			get {
				for(int i = 0; i < Count; i++)
					if(this[i].Name == name)
						return this[i];
				return null;
			}
		}
		#region IStorable Members
		public void Load(DecoupledStorage storage) {
			if(storage == null)
				return;
			Clear();
			// Clear runs first, so the fallback Count is 0 and a storage without a Header yields
			// an empty list.
			int nCount = storage.ReadInt32("Header", "Count", Count);
			for(int nItem = 0; nItem < nCount; nItem++)
				Add(DuplicateLineRegex.FromStorage(storage, "Regex" + nItem.ToString()));
		}
		public void Save(DecoupledStorage storage) {
			if(storage == null)
				return;
			// The storage is emptied before writing, so sections left over from a longer list
			// disappear. For example, three rules write Count 3 and sections Regex0 to Regex2.
			storage.Clear();
			storage.WriteInt32("Header", "Count", Count);
			for(int i = 0; i < Count; i++)
				this[i].SaveToStorage(storage, "Regex" + i.ToString());
		}
		#endregion
	}
}
