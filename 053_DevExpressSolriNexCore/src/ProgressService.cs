using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for progress shown for long tasks (SolriNex.ProgressService).
	/// </summary>
	public sealed class ProgressService : Service
	{
		internal ProgressService() : base()
		{
		}

		protected internal override string Name
		{
			get { return "ProgressService"; }
		}
	}
}
