using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the text expansions (SolriNex.TextExpansions).
	/// </summary>
	public sealed class TextExpansionServices : Service
	{
		internal TextExpansionServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "TextExpansions"; }
		}
	}
}
