using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's monitor of the windows the host creates.
	/// </summary>
	sealed class HookMonitor : Monitor
	{
		protected internal override string Name { get { return "HookMonitor"; } }
	}
}
