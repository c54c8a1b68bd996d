using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the dynamic lists (SolriNex.DynamicLists).
	/// </summary>
	public sealed class DynamicListProviderServices : Service
	{
		internal DynamicListProviderServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "DynamicLists"; }
		}

		/// <summary>
		/// The lists that go with the name in the language, as the dynamic list provider of that
		/// name gives them; null when no such provider is registered.
		/// </summary>
		public DynamicListCollection Get(string providerName, string listName, string languageID)
		{
			foreach (PlugInExtension extension in SolriNex.PlugInExtensions["DynamicList"])
			{
				DynamicListProviderBase provider = extension as DynamicListProviderBase;
				if (provider != null && provider.ProviderName == providerName)
					return provider.OnGetNamedLists(listName, languageID);
			}
			return null;
		}
	}
}
