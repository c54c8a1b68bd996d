using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the GUIDs of the host's commands and windows (SolriNex.GUIDs).
	/// </summary>
	public sealed class GUIDsServices : Service
	{
		internal GUIDsServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "GUIDs"; }
		}
	}
}
