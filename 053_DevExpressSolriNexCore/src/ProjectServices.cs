using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the projects of the solution (SolriNex.Project).
	/// </summary>
	public sealed partial class ProjectServices : Service
	{
		internal ProjectServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Project"; }
		}
	}
}
