using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the active selection (SolriNex.Selection).
	/// </summary>
	public sealed class SelectionServices : Service
	{
		internal SelectionServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Selection"; }
		}
	}
}
