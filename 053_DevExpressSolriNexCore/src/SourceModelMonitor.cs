using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's monitor of the source model.
	/// </summary>
	sealed class SourceModelMonitor : Monitor
	{
		protected internal override string Name { get { return "SourceModelMonitor"; } }
	}
}
