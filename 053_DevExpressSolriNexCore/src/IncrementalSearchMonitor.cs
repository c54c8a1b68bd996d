using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's monitor of the editor's incremental search.
	/// </summary>
	sealed class IncrementalSearchMonitor : Monitor
	{
		protected internal override string Name { get { return "IncrementalSearchMonitor"; } }
	}
}
