using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the markers and bookmarks (SolriNex.Markers).
	/// </summary>
	public sealed class MarkerServices : Service
	{
		internal MarkerServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Markers"; }
		}
	}
}
