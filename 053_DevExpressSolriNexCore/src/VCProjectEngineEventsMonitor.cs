using System;
using EnvDTE;
using VSLangProj;
using DevExpress.SolriNex.VSCore;
using DevExpress.ZenmeRix.VCProjectInfo;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's monitor of the C++ project engine: once hooked, the engine's item and reference
	/// changes of C++ projects are raised as the EventNexus' project item and reference events.
	/// </summary>
	sealed class VCProjectEngineEventsMonitor : Monitor, IVCProjectEngineEventsListener
	{
		protected internal override string Name { get { return "VCProjectEngineEventsMonitor"; } }

		public void HookEvents()
		{
			Manager.VCProject.HookEvents(this);
		}

		public void UnHookEvents()
		{
			Manager.VCProject.UnhookEvents();
		}

		protected internal override void FinalizeMonitor(FinalizeCause cause)
		{
			UnHookEvents();
		}

		void IVCProjectEngineEventsListener.ReferenceAdded(Reference reference)
		{
			EventNexus.RaiseReference(true);
		}

		void IVCProjectEngineEventsListener.ReferenceRemoved(Reference reference)
		{
			EventNexus.RaiseReference(false);
		}

		void IVCProjectEngineEventsListener.ProjectItemAdded(ProjectItem projectItem)
		{
			EventNexus.RaiseProjectItemAdded(projectItem);
		}

		void IVCProjectEngineEventsListener.ProjectItemRemoved(ProjectItem projectItem)
		{
			EventNexus.RaiseProjectItemRemoved(projectItem);
		}

		/// <summary>
		/// A moved item leaves its folder for another: it is told as removed, then added.
		/// </summary>
		void IVCProjectEngineEventsListener.ProjectItemMoved(ProjectItem projectItem)
		{
			EventNexus.RaiseProjectItemRemoved(projectItem);
			EventNexus.RaiseProjectItemAdded(projectItem);
		}

		void IVCProjectEngineEventsListener.ProjectItemRenamed(ProjectItem projectItem, string oldName)
		{
			EventNexus.RaiseProjectItemRenamed(projectItem, oldName);
		}
	}
}
