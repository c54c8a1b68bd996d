using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the solution (SolriNex.Solution).
	/// </summary>
	public sealed class SolutionServices : Service
	{
		internal SolutionServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Solution"; }
		}
	}
}
