using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the profiling of the core's tasks (SolriNex.Profiling).
	/// </summary>
	public sealed class ProfilingServices : Service
	{
		internal ProfilingServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Profiling"; }
		}
	}
}
