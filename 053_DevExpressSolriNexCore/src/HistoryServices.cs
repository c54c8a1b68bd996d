using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the navigation history (SolriNex.History).
	/// </summary>
	public sealed class HistoryServices : Service
	{
		internal HistoryServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "History"; }
		}
	}
}
