using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's monitor of the solution.
	/// </summary>
	sealed class SolutionMonitor : Monitor
	{
		protected internal override string Name { get { return "SolutionMonitor"; } }
	}
}
