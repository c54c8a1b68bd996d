using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for calls passed to the user interface thread (SolriNex.Synchronization).
	/// </summary>
	public sealed class SynchronizationService : Service
	{
		internal SynchronizationService() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Synchronization"; }
		}
	}
}
