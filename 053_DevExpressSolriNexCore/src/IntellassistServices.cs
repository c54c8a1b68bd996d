using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for Intellassist (SolriNex.Intellassist), the completion that the
	/// Intellassist engine shows as the user types: whether it shows now, and cancelling,
	/// suspending and resuming it. Without a registered engine nothing shows.
	/// </summary>
	public sealed class IntellassistServices : Service
	{
		internal IntellassistServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Intellassist"; }
		}

		static IIntellassistEngine Engine
		{
			get { return SolriNex.Interfaces.IntellassistEngine; }
		}

		public bool Active
		{
			get { return Engine != null && Engine.Active; }
		}

		public bool Suspended
		{
			get { return Engine != null && Engine.Suspended; }
		}

		public void Cancel()
		{
			if (Engine != null)
				Engine.Cancel();
		}

		public void Suspend()
		{
			if (Engine != null)
				Engine.Suspend();
		}

		public void Resume()
		{
			if (Engine != null)
				Engine.Resume();
		}
	}
}
