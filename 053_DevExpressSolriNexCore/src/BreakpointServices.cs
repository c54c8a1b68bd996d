using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the debugger's breakpoints (SolriNex.Breakpoint).
	/// </summary>
	public sealed class BreakpointServices : Service
	{
		internal BreakpointServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Breakpoint"; }
		}
	}
}
