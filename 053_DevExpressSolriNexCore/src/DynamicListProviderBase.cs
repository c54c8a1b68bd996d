namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Base of the plug-in extensions that supply dynamic lists: all their lists, or the lists
	/// that go with a name in a language.
	/// </summary>
	public abstract class DynamicListProviderBase : ProviderBase
	{
		protected DynamicListProviderBase()
		{
		}

		public abstract DynamicListCollection OnGetLists();
		public abstract DynamicListCollection OnGetNamedLists(string name, string languageID);
		public abstract bool SupportsDynamicLists { get; }
	}
}
