using DevExpress.SolriNex.Core;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;

namespace DevExpress.ZenmeRix.Solution
{
	/// <summary>
	/// The host's solution as the core follows it, from Start to Stop: a subclass hooks the host's
	/// build events and tells here when the active configuration of the solution or of a project
	/// changes, which the core raises as SolutionConfigurationChanged.
	/// </summary>
	public abstract class SolutionManager
	{
		DTE _DTE;

		public void Start(DTE dte)
		{
			Initialize(dte);
		}
		public void Stop()
		{
			ShutDown();
		}

		protected virtual void Initialize(DTE dte)
		{
			_DTE = dte;
		}
		protected virtual void ShutDown()
		{
			_DTE = null;
		}

		protected void OnActiveConfigurationChanged(string configurationName)
		{
			EventNexus.OnSolutionConfigurationChanged(new SolutionConfigurationChangedEventArgs());
		}
		protected void OnProjectConfigurationChanged(IVsHierarchy hierarchy)
		{
			EventNexus.OnSolutionConfigurationChanged(new SolutionConfigurationChangedEventArgs());
		}

		protected DTE DTE
		{
			get { return _DTE; }
		}
	}
}
