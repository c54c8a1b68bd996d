using System;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Decorates the name of one context (its last path part, with its parameters) as a readable
	/// context shows it; path is the context's full path.
	/// </summary>
	public delegate string ContextNameDecorator(string name, string path);

	/// <summary>
	/// The contexts picked for an item: the Selected ones must all hold, the Excluded ones must not.
	/// Each is a context provider's path, e.g. "Editor\Code\InMethod", with its parameters in
	/// parentheses; a parameter may name a group of the match that the item is checked against ($1).
	/// </summary>
	[Serializable]
	public class ContextPickerData
	{
		internal const string STR_Selected = ".Selected";
		internal const string STR_Excluded = ".Excluded";

		private StringCollection _Selected = new StringCollection();
		private StringCollection _Excluded = new StringCollection();

		public ContextPickerData Clone()
		{
			ContextPickerData clone = new ContextPickerData();
			foreach (string context in _Selected)
				clone._Selected.Add(context);
			foreach (string context in _Excluded)
				clone._Excluded.Add(context);
			return clone;
		}

		static void Load(StringCollection contexts, string[] values)
		{
			contexts.Clear();
			contexts.AddRange(values);
		}

		static string[] ToArray(StringCollection contexts)
		{
			string[] result = new string[contexts.Count];
			contexts.CopyTo(result, 0);
			return result;
		}

		public void Load(DecoupledStorage storage, string section, string key)
		{
			Load(_Selected, storage.ReadStrings(section, key + STR_Selected, true));
			Load(_Excluded, storage.ReadStrings(section, key + STR_Excluded, true));
		}

		public void Save(DecoupledStorage storage, string section, string key)
		{
			storage.WriteStrings(section, key + STR_Selected, ToArray(_Selected), true);
			storage.WriteStrings(section, key + STR_Excluded, ToArray(_Excluded), true);
		}

		public StringCollection Selected
		{
			get { return _Selected; }
		}

		public StringCollection Excluded
		{
			get { return _Excluded; }
		}

		/// <summary>
		/// True when a picked context takes parameters, so it must be checked against a match.
		/// </summary>
		public bool HasParams
		{
			get
			{
				foreach (string context in _Selected)
					if (context.IndexOf('(') >= 0)
						return true;
				foreach (string context in _Excluded)
					if (context.IndexOf('(') >= 0)
						return true;
				return false;
			}
		}
	}
}
