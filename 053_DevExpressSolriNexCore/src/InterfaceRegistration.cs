using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the interfaces plug-ins register with the core (SolriNex.Interfaces).
	/// </summary>
	public sealed class InterfaceRegistration : Service
	{
		internal InterfaceRegistration() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Interfaces"; }
		}
	}
}
