using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the wizards (SolriNex.Wizards).
	/// </summary>
	public sealed class WizardsServices : Service
	{
		internal WizardsServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Wizards"; }
		}
	}
}
