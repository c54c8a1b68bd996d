using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's monitor of the host's main window.
	/// </summary>
	sealed class IDEMonitor : Monitor
	{
		protected internal override string Name { get { return "IDEMonitor"; } }
	}
}
