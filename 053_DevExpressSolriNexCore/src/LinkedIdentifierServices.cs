using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the linked identifiers (SolriNex.LinkedIdentifiers).
	/// </summary>
	public sealed partial class LinkedIdentifierServices : Service
	{
		internal LinkedIdentifierServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "LinkedIdentifiers"; }
		}
	}
}
