using System;
using System.Resources;
using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The ILoaderEngine interface provides access to the SolriNex loader engine.
	/// </summary>
	public interface ILoaderEngine : ILoaderService
	{
		//For internal use only
		void StartUp();
		/// <summary>
		/// Unloads every loaded plug-in assembly.
		/// </summary>
		void UnloadAll();

		//For developer use
		/// <summary>
		/// This method registers the Action with the SolriNex loader
		/// </summary>
		void RegisterAction(Action action);

		/// <summary>
		/// This method registers an Event with the SolriNex EvenManager
		/// </summary>
		/// 
		void RegisterEvent(string name);
		/// <summary>
		/// Registers an event under a group name; the other overload gives the name alone.
		/// </summary>
		void RegisterEvent(string eventName, string eventGroup);

		/// <summary>
		/// This method registers an TextCommand with the SolriNex CommandManager
		/// </summary>
		void RegisterTextCommand(TextCommand command);

		/// <summary>
		/// This method registers a PlugInExtension with the SolriNex ExtensionManager
		/// </summary>
		void RegisterPlugInExtension(PlugInExtension extension);

		/// <summary>
		/// This method registers an OptionsPage with the SolriNex OptionsPageManager
		/// </summary>
		void RegisterOptionsPage(OptionsPageType pageType);

		/// <summary>
		/// This method registers an ViewPaneType with the SolriNex ViewPaneManager
		/// </summary>
		void RegisterViewPane(ViewPaneType pageType);

		/// <summary>
		/// This method registers an ToolWindow with the SolriNex ToolWindowManager
		/// </summary>
		void RegisterToolWindow(ToolWindow window);

		/// <summary>
		/// Requests a service or event by name, which can cause the assembly that provides it to
		/// load; the result tells how it went.
		/// </summary>
		DemandResult DemandService(string name);
		DemandResult DemandEvent(string name);
		/// <summary>
		/// Raises idle processing by hand.
		/// </summary>
		void TriggerIdle();
		bool Profiling{get;}
		/// <summary>
		/// Plug-in assemblies kept in groups: evaluation, expired, future, product modules, system
		/// plug-ins and community plug-ins.
		/// </summary>
		IPlugInAssemblyCollection EvaluationAssemblies{get;}
		IPlugInAssemblyCollection ExpiredAssemblies{get;}
		IPlugInAssemblyCollection FutureAssemblies{get;}
		IPlugInAssemblyCollection ProductModuleAssemblies{get;}
		IPlugInAssemblyCollection SystemPlugIns{get;}
		IPlugInAssemblyCollection PlugIns{get;}
		IPlugInAssemblyCollection CommunityPlugIns{get;}
		IPlugInAssemblyCollection CommunitySystemAssemblies{get;}
		/// <summary>
		/// Returns all of these groups in one array.
		/// </summary>
		IPlugInAssemblyCollection[] GetPlugInsCollections();
		/// <summary>
		/// Loads the given assembly whatever group it is in.
		/// </summary>
		void ForcedAssemblyLoad(IPlugInAssembly lPlugInAssembly);
		/// <summary>
		/// Reads the assembly groups again.
		/// </summary>
		void RefreshPluginAssemblyCollections();
	}
}
