using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the core's version (SolriNex.Version).
	/// </summary>
	public sealed class VersionServices : Service
	{
		internal VersionServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Version"; }
		}
	}
}
