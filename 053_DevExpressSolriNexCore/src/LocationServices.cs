using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for locations in the source (SolriNex.Location).
	/// </summary>
	public sealed class LocationServices : Service
	{
		internal LocationServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Location"; }
		}
	}
}
