using EnvDTE;
using VSLangProj;

namespace DevExpress.ZenmeRix.VCProjectInfo
{
	/// <summary>
	/// Told of the changes of C++ projects: references and files added, removed, moved or renamed.
	/// </summary>
	public interface IVCProjectEngineEventsListener
	{
		void ReferenceAdded(Reference reference);
		void ReferenceRemoved(Reference reference);
		void ProjectItemAdded(ProjectItem projectItem);
		void ProjectItemRemoved(ProjectItem projectItem);
		void ProjectItemMoved(ProjectItem projectItem);
		void ProjectItemRenamed(ProjectItem projectItem, string oldName);
	}
}
