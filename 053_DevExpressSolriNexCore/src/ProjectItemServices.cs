using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the host's project items (SolriNex.ProjectItems).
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

		/// <summary>
		/// The project item of the active document, null when there is none or it belongs to no
		/// project.
		/// </summary>
		public EnvDTE.ProjectItem Active
		{
			get
			{
				EnvDTE.DTE host = SolriNex.ApplicationObject;
				EnvDTE.Document document = host == null ? null : host.ActiveDocument;
				return document == null ? null : document.ProjectItem;
			}
		}
	}
}
