using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the items of the projects (SolriNex.ProjectItems).
	/// </summary>
	public sealed class ProjectItemServices : Service
	{
		internal ProjectItemServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "ProjectItems"; }
		}
	}
}
