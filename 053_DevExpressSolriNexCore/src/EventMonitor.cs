using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's monitor of the core's events.
	/// </summary>
	sealed class EventMonitor : Monitor
	{
		protected internal override string Name { get { return "EventMonitor"; } }
	}
}
