using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the navigation history (SolriNex.History), and the items picked last
	/// in the editors' insert menus.
	/// </summary>
	public sealed class HistoryServices : Service
	{
		readonly HistoryList _RegExAliases = new HistoryList();
		readonly HistoryList _StringProviders = new HistoryList();
		readonly HistoryList _TextCommands = new HistoryList();

		internal HistoryServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "History"; }
		}

		public HistoryList RegExAliases
		{
			get { return _RegExAliases; }
		}

		public HistoryList StringProviders
		{
			get { return _StringProviders; }
		}

		public HistoryList TextCommands
		{
			get { return _TextCommands; }
		}
	}
}
