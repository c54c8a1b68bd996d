using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the commands the core registers with the host (SolriNex.Command).
	/// </summary>
	public sealed class CommandServices : Service
	{
		internal CommandServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Command"; }
		}
	}
}
