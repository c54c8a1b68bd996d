using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the view panes (SolriNex.ViewPane).
	/// </summary>
	public sealed class ViewPaneServices : Service
	{
		internal ViewPaneServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "ViewPane"; }
		}
	}
}
