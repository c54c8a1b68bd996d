using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the smart tags (SolriNex.SmartTags).
	/// </summary>
	public sealed partial class SmartTagServices : Service
	{
		internal SmartTagServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "SmartTags"; }
		}

		/// <summary>
		/// The item a menu path names: the provider's name, then the item's and its sub items',
		/// joined by backslashes (as the smart tag menus describe their buttons). Null when the path
		/// names a provider alone or nothing.
		/// </summary>
		public ISmartTagItem GetSmartTagItem(string path)
		{
			if (String.IsNullOrEmpty(path))
				return null;
			string[] names = path.Split('\\');
			SmartTagProviderBase provider = Get(names[0]);
			if (provider == null || names.Length < 2)
				return null;
			ISmartTagItem item = provider.GetItem(names[1]);
			for (int i = 2; i < names.Length && item != null; i++)
				item = item.GetSubMenuItem(names[i]);
			return item;
		}
	}
}
