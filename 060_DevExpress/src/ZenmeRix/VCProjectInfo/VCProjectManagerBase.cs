using DevExpress.SolriNex.Common;
using EnvDTE;

namespace DevExpress.ZenmeRix.VCProjectInfo
{
	/// <summary>
	/// Tells C++ projects from the others, reads them, and follows their changes, by the host
	/// version's C++ project engine.
	/// </summary>
	public abstract class VCProjectManager
	{
		public abstract bool IsVCProject(Project project);
		public abstract VCProjectInfo CreateProjectInfo(Project project);
		public abstract void HookEvents(IVCProjectEngineEventsListener listener);
		public abstract void UnhookEvents();

		/// <summary>
		/// The host's automation object the add-in was connected with.
		/// </summary>
		protected DTE DTE
		{
			get { return VisualStudioManager.ApplicationObject as DTE; }
		}
	}
}
