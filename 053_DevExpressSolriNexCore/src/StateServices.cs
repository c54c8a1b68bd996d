using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the core's states (SolriNex.States).
	/// </summary>
	public sealed class StateServices : Service
	{
		internal StateServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "States"; }
		}
	}
}
