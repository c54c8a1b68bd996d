using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the method contracts (SolriNex.Contract).
	/// </summary>
	public sealed class ContractServices : Service
	{
		internal ContractServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Contract"; }
		}
	}
}
