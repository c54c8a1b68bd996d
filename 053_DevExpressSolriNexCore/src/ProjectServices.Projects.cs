using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The projects of the open solution (those in solution folders too): by index, by the
	/// host's project, the active one and the startup one.
	/// </summary>
	public sealed partial class ProjectServices : IEnumerable
	{
		static EnvDTE.Solution Solution
		{
			get { return SolriNex.ApplicationObject == null ? null : SolriNex.ApplicationObject.Solution; }
		}

		static ArrayList Projects
		{
			get { return EnvDTEUtils.GetProjects(Solution); }
		}

		/// <summary>
		/// The project of the solution that is the given one (the same unique name); null when the
		/// solution holds none such.
		/// </summary>
		public EnvDTE.Project GetProject(EnvDTE.Project project)
		{
			if (project == null)
				return null;
			foreach (EnvDTE.Project candidate in Projects)
				if (candidate == project || candidate.UniqueName == project.UniqueName)
					return candidate;
			return null;
		}

		/// <summary>
		/// The project of the active document; null when it has none.
		/// </summary>
		public EnvDTE.Project Active
		{
			get
			{
				EnvDTE.ProjectItem item = SolriNex.ProjectItems.Active;
				return item == null ? null : GetProject(item.ContainingProject);
			}
		}

		public int Count
		{
			get { return Projects.Count; }
		}

		public EnvDTE.Project this[int index]
		{
			get { return (EnvDTE.Project)Projects[index]; }
		}

		public IEnumerator GetEnumerator()
		{
			return Projects.GetEnumerator();
		}

		/// <summary>
		/// The first of the solution's startup projects; setting it makes the project the only
		/// one.
		/// </summary>
		public EnvDTE.Project StartupProject
		{
			get
			{
				object[] names = Solution == null ? null : Solution.SolutionBuild.StartupProjects as object[];
				if (names == null || names.Length == 0)
					return null;
				foreach (EnvDTE.Project project in Projects)
					if (project.UniqueName == names[0] as string)
						return project;
				return null;
			}
			set
			{
				if (Solution != null && value != null)
					Solution.SolutionBuild.StartupProjects = value.UniqueName;
			}
		}
	}
}
