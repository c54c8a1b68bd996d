using System.Collections;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The settings of an options page kept as one item a language (NewItem makes it): an item is
	/// loaded from the page's storage for its language when first asked for, and Store writes every
	/// item back. Items that are IStorable load and save themselves.
	/// </summary>
	public abstract class LanguageStorage
	{
		readonly string _Category;
		readonly string _PageName;
		readonly Hashtable _Items = new Hashtable();

		protected LanguageStorage(string category, string pageName)
		{
			_Category = category;
			_PageName = pageName;
		}

		protected abstract object NewItem();

		/// <summary>
		/// Loads the item of the language unless it is loaded already.
		/// </summary>
		public void Ensure(string languageID)
		{
			if (languageID == null)
				languageID = string.Empty;
			if (_Items.ContainsKey(languageID))
				return;
			object item = NewItem();
			IStorable storable = item as IStorable;
			if (storable != null)
				using (DecoupledStorage storage = SolriNex.Options.GetStorage(_Category, _PageName))
				{
					storage.LanguageID = languageID;
					storable.Load(storage);
				}
			_Items[languageID] = item;
		}

		public object GetValue(string languageID)
		{
			Ensure(languageID);
			return _Items[languageID == null ? string.Empty : languageID];
		}

		/// <summary>
		/// Forgets the loaded items, so each is read again from storage when next asked for.
		/// </summary>
		public void Clear()
		{
			_Items.Clear();
		}

		public void Store()
		{
			using (DecoupledStorage storage = SolriNex.Options.GetStorage(_Category, _PageName))
				foreach (DictionaryEntry entry in _Items)
				{
					IStorable storable = entry.Value as IStorable;
					if (storable == null)
						continue;
					storage.LanguageID = (string)entry.Key;
					storable.Save(storage);
				}
		}
	}
}
