using EnvDTE;

namespace DevExpress.ZenmeRix.WebProjectInfo
{
	/// <summary>
	/// Tells web site projects from the others and reads them, by the host version's web site
	/// automation.
	/// </summary>
	public abstract class WebProjectManager
	{
		public abstract bool IsWebProject(Project project);
		public abstract WebProjectInfo CreateProjectInfo(Project project);
	}
}
