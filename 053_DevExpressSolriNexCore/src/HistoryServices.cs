using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the navigation history (SolriNex.History), and the items picked last
	/// in the editors' insert menus.
	/// </summary>
	public sealed class HistoryServices : Service
	{
		readonly RecentItems _RegExAliases = new RecentItems();
		readonly RecentItems _StringProviders = new RecentItems();
		readonly RecentItems _TextCommands = new RecentItems();

		internal HistoryServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "History"; }
		}

		public RecentItems RegExAliases
		{
			get { return _RegExAliases; }
		}

		public RecentItems StringProviders
		{
			get { return _StringProviders; }
		}

		public RecentItems TextCommands
		{
			get { return _TextCommands; }
		}
	}
}
