using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the context providers (SolriNex.Context).
	/// </summary>
	public sealed class ContextServices : Service
	{
		internal ContextServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Context"; }
		}
	}
}
