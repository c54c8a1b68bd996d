using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's monitor of the C++ project engine.
	/// </summary>
	sealed class VCProjectEngineEventsMonitor : Monitor
	{
		protected internal override string Name { get { return "VCProjectEngineEventsMonitor"; } }
	}
}
