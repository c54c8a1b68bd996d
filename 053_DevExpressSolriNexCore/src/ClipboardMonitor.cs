using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's monitor of the clipboard.
	/// </summary>
	sealed class ClipboardMonitor : Monitor
	{
		protected internal override string Name { get { return "ClipboardMonitor"; } }
	}
}
