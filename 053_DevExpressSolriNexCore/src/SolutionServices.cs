using System;
using EnvDTE;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the host's solution (SolriNex.Solution): the solution open now, its
	/// projects by name, their items by name or path, and files added to a project or renamed in it
	/// (the work of SolutionHelper).
	/// </summary>
	public sealed class SolutionServices : Service, ISolutionService
	{
		internal SolutionServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Solution"; }
		}

		protected internal override void InitializeService(InitializeCause cause)
		{
			ParserServices.RegisterSolutionService(this);
		}

		protected internal override void FinalizeService(FinalizeCause cause)
		{
			ParserServices.UnregisterSolutionService();
		}

		public Solution Active
		{
			get { return SolriNex.ApplicationObject == null ? null : SolriNex.ApplicationObject.Solution; }
		}

		public Project FindEnvDTEProject(string projectName)
		{
			return SolutionHelper.FindEnvDTEProject(projectName);
		}

		public ProjectItem FindProjectItemByName(Project project, string name)
		{
			return SolutionHelper.FindProjectItemByName(project, name);
		}

		public ProjectItem FindProjectItemByPath(Project project, string path)
		{
			return SolutionHelper.FindProjectItem(project, path);
		}

		public void AddFileToProject(string projectName, string path)
		{
			SolutionHelper.AddFileToProject(projectName, path);
		}

		public void RenameFileInProject(string projectName, string path, string newName)
		{
			SolutionHelper.RenameFileInProject(projectName, path, newName);
		}
	}
}
