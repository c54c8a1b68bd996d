using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Asks for dynamic lists: handlers add theirs to Lists. The provider reuses one instance,
	/// cleared between requests.
	/// </summary>
	public class GetDynamicListsEventArgs : EventArgs
	{
		private DynamicListCollection _Lists = new DynamicListCollection();

		public void ClearValues()
		{
			_Lists = new DynamicListCollection();
		}

		public DynamicListCollection Lists
		{
			get { return _Lists; }
		}
	}

	/// <summary>
	/// Asks for the dynamic lists that go with a name in a language (empty for every language).
	/// </summary>
	public class GetNamedDynamicListsEventArgs : GetDynamicListsEventArgs
	{
		private string _Name;
		private string _LanguageID;

		public GetNamedDynamicListsEventArgs(string name, string languageID)
		{
			SetValues(name, languageID);
		}

		public void SetValues(string name, string languageID)
		{
			ClearValues();
			_Name = name;
			_LanguageID = languageID;
		}

		public string Name
		{
			get { return _Name; }
		}
		public string LanguageID
		{
			get { return _LanguageID; }
		}
	}
}
