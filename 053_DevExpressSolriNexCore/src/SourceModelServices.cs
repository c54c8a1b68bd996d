using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the source model of the active document (SolriNex.Source).
	/// </summary>
	public sealed partial class SourceModelServices : Service
	{
		internal SourceModelServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Source"; }
		}
	}
}
