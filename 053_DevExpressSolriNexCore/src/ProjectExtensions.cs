using EnvDTE;
using VSLangProj;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// What the core adds to the host's projects.
	/// </summary>
	public static class ProjectExtensions
	{
		/// <summary>
		/// Adds a reference to the assembly (a name such as "System.Xml" or a path) to a project of
		/// the host's languages, and gives it; null for a project of another kind.
		/// </summary>
		public static Reference AddReference(this Project project, string assembly)
		{
			VSProject vsProject = project == null ? null : project.Object as VSProject;
			if (vsProject == null)
				return null;
			return vsProject.References.Add(assembly);
		}
	}
}
