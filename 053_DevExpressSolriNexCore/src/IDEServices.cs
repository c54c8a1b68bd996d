using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the host's main window (SolriNex.IDE).
	/// </summary>
	public sealed class IDEServices : Service
	{
		internal IDEServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "IDE"; }
		}
	}
}
