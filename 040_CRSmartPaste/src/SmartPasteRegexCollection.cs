/*
 * A typed list of SmartPasteRegex entries over CollectionBase, with lookup by name or by matching
 * settings, that is saved to and loaded from a DecoupledStorage. The storage holds a Count in the
 * Header section and one section per entry, named Regex0, Regex1 and so on, in list order. Load
 * replaces the list's contents, and Save rewrites the storage from scratch.
 */
using System.Collections;
using DevExpress.SolriNex.Core;

namespace CR_SmartPaste
{
	/// <summary>
	/// Collection of SmartPasteRegex elements.
	/// </summary>
	public class SmartPasteRegexCollection : CollectionBase, IStorable
	{
    #region Constructors
    public SmartPasteRegexCollection()
    {
    }
    public SmartPasteRegexCollection(DecoupledStorage storage)
    {
      Load(storage);
    }
    #endregion

		/// <summary>
		/// Runs on each insert and set made through List; the exact type test rejects subclasses of
		/// SmartPasteRegex as well.
		/// </summary>
		protected override void OnValidate(object value)
		{
			if (value == null)
				throw new System.ArgumentNullException("value");
			if (value.GetType() != typeof(SmartPasteRegex))
				throw new System.ArgumentException(string.Format("'value' must be of type '{0}'", typeof(SmartPasteRegex).FullName), "value");
		}

    #region Public API

		public int Add(SmartPasteRegex value)
		{
			return List.Add(value);
		}
		public bool Contains(SmartPasteRegex value)
		{
			// If value is not NULL then return true because it is in the collection, otherwise return false.
			return !(Find(value) == null);
		}
		/// <summary>
		/// Returns the first entry whose settings all equal those of value; Tests are not compared,
		/// and the context is compared by its readable text. value must not be null.
		/// </summary>
		public SmartPasteRegex Find(SmartPasteRegex value)
		{
			foreach (SmartPasteRegex element in this)
			{
				if ((element.AllowPartialLine == value.AllowPartialLine) &&
						(element.FormatAfterPaste == value.FormatAfterPaste) &&
						(element.Name == value.Name) &&
						(element.Enabled == value.Enabled) &&
						(element.MatchWith == value.MatchWith) &&
						(element.MultiLine == value.MultiLine) &&
						(element.ReadableContext == value.ReadableContext) &&
						(element.ReplaceWith == value.ReplaceWith) &&
						(element.Comment == value.Comment) &&
						(element.IsRegEx == value.IsRegEx) &&
						(element.PreserveWhiteSpace == value.PreserveWhiteSpace) &&
						(element.OptionalWhiteSpace == value.OptionalWhiteSpace) &&
						(element.StripWhiteSpace == value.StripWhiteSpace) &&
						(element.StripComment == value.StripComment))
					return element;
			}
			return null;
		}
		public int IndexOf(SmartPasteRegex value)
		{
			return List.IndexOf(value);
		}
		public void Insert(int index, SmartPasteRegex value)
		{
			List.Insert(index, value);
		}
		public void Remove(SmartPasteRegex value)
		{
			List.Remove(value);
		}
		public SmartPasteRegex this[int index]
		{
			get { return (SmartPasteRegex)List[index]; }
		}
		
		/// <summary>
		/// Returns the first entry with exactly this name, or null.
		/// </summary>
		public SmartPasteRegex this[string name]
		{
			get
			{
				for (int i = 0; i < Count; i++)
					if (this[i].Name == name)
						return this[i];
				return null;
			}
		}
    #endregion
		#region IStorable Members

		public void Load(DecoupledStorage storage)
		{
			this.Clear();
			// Count is zero after Clear, so a missing header loads an empty collection.
			int cdomponents = storage.ReadInt32(@"Header", @"Count", Count);
			for (int i = 0; i < cdomponents; i++)
				this.Add(SmartPasteRegex.FromStorage(storage, "Regex" + i.ToString()));
		}

		public void Save(DecoupledStorage storage)
		{
			// Clearing first removes sections left from an earlier, longer list, such as Regex5
			// after the list shrinks from six entries to three.
			storage.Clear();
			storage.WriteInt32(@"Header", @"Count", Count);
			for (int i = 0; i < Count; i++)
				this[i].SaveToStorage(storage, "Regex" + i.ToString());
		}
		#endregion
	}
}
