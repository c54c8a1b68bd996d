using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The settings of an options page kept as one serialized item a language, each in its own
	/// file in the page's settings folder: the file name with the language before its extension
	/// ("templates.CSharp.bin"). An item is read (the user's file, else the installed one) when
	/// first asked for, NewItem makes it when there is no file, and Store writes every item back.
	/// </summary>
	public abstract class SerializedLanguageStorage
	{
		readonly string _Folder;
		readonly string _FileName;
		readonly Hashtable _Items = new Hashtable();

		protected SerializedLanguageStorage(string category, string pageName, string fileName)
		{
			_Folder = Path.Combine(category, pageName);
			_FileName = fileName;
		}

		protected abstract object NewItem();

		/// <summary>
		/// Maps the stored type names to the types they are read as; null reads them as stored.
		/// </summary>
		protected virtual SerializationBinder GetBinder()
		{
			return null;
		}

		string GetFileName(string languageID)
		{
			string fileName = languageID.Length == 0 ? _FileName : Path.GetFileNameWithoutExtension(_FileName) + "." + languageID + Path.GetExtension(_FileName);
			return Path.Combine(_Folder, fileName);
		}

		object Load(string languageID)
		{
			string path = ZenmeRixPaths.GetInstance().GetSettingsReadPath(GetFileName(languageID));
			if (!File.Exists(path))
				return NewItem();
			using (Stream stream = File.OpenRead(path))
			{
				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Binder = GetBinder();
				return formatter.Deserialize(stream);
			}
		}

		/// <summary>
		/// Whether the language has an item, read already or on file.
		/// </summary>
		public bool Contains(string languageID)
		{
			if (languageID == null)
				languageID = string.Empty;
			return _Items.ContainsKey(languageID) || File.Exists(ZenmeRixPaths.GetInstance().GetSettingsReadPath(GetFileName(languageID)));
		}

		public object GetValue(string languageID)
		{
			if (languageID == null)
				languageID = string.Empty;
			if (!_Items.ContainsKey(languageID))
				_Items[languageID] = Load(languageID);
			return _Items[languageID];
		}

		public void SetValue(string languageID, object value)
		{
			_Items[languageID == null ? string.Empty : languageID] = value;
		}

		public object this[string languageID]
		{
			get { return GetValue(languageID); }
			set { SetValue(languageID, value); }
		}

		public void Store()
		{
			foreach (DictionaryEntry entry in _Items)
				using (Stream stream = File.Create(ZenmeRixPaths.GetInstance().GetSettingsWritePath(GetFileName((string)entry.Key))))
					new BinaryFormatter().Serialize(stream, entry.Value);
		}
	}
}
