using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the editor's outlining (SolriNex.Outline).
	/// </summary>
	public sealed class OutliningServices : Service
	{
		internal OutliningServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Outline"; }
		}
	}
}
