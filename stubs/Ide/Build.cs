// IDE stand-in (stubs/Ide): the host's build, a plain one: the solution's build of the automation model (SolutionBuild,
// its one configuration, Debug) and the VSIP solution build manager, whose update events the add-in listens to
// (AdviseUpdateSolutionEvents). A project builds as one compile of its C# files (build action Compile) with the running
// runtime's C# compiler against the project's references into its output path (OutputPath, the project file's, else
// bin\Debug\), the references that are not the runtime's copied beside it; the compiler's errors go to the console.
// LastBuildInfo counts the projects that failed, as in the IDE. Throws NotSupportedException only in the members that no
// caller of this tree calls (clean, deploy, run, debug, dependencies, configurations' editing, project configurations).
namespace IdeStandIn {
	using System;
	using System.CodeDom.Compiler;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Runtime.InteropServices;
	using EnvDTE;
	using Microsoft.CSharp;
	using Microsoft.VisualStudio.Shell.Interop;

	public class SolutionBuildObject : SolutionBuild, SolutionConfiguration {
		DteObject _Dte;
		SolutionObject _Solution;

		public SolutionBuildObject(DteObject dte, SolutionObject solution) {
			_Dte = dte;
			_Solution = solution;
		}

		/// <summary>Builds each project of the solution, telling the build manager's listeners of its start and end.</summary>
		public void Build(bool WaitForBuildToFinish = false) { Update(_Solution.ProjectList); }
		/// <summary>
		/// Both the configuration name and WaitForBuildToFinish are ignored here, and the build
		/// always finishes before this returns. In the IDE, a false wait flag returns while the
		/// build is still running, and the build uses the named configuration.
		/// </summary>
		public void BuildProject(string SolutionConfiguration, string ProjectUniqueName, bool WaitForBuildToFinish = false) {
			Update(new[] { (ProjectObject)_Solution.Item(ProjectUniqueName) });
		}
		void Update(IEnumerable<ProjectObject> projects) {
			SolutionBuildManagerObject manager = _Dte.BuildManager;
			int cancel = 0;
			// A sink that sets the cancel flag in UpdateSolution_Begin does not stop this stub's
			// build, unlike the IDE's build manager, which cancels the update. Done then always
			// reports fCancelCommand as 0.
			foreach (IVsUpdateSolutionEvents sink in manager.Sinks)
				sink.UpdateSolution_Begin(ref cancel);
			BuildState = vsBuildState.vsBuildStateInProgress;
			int failed = 0;
			foreach (ProjectObject project in projects)
				if (!Compile(project))
					failed++;
			LastBuildInfo = failed;
			BuildState = vsBuildState.vsBuildStateDone;
			foreach (IVsUpdateSolutionEvents sink in manager.Sinks)
				sink.UpdateSolution_Done(failed == 0 ? 1 : 0, 1, 0);
		}

		static bool Compile(ProjectObject project) {
			string output = project.OutputFile;
			Directory.CreateDirectory(Path.GetDirectoryName(output));
			CompilerParameters parameters = new CompilerParameters { OutputAssembly = output, IncludeDebugInformation = true };
			string runtime = RuntimeEnvironment.GetRuntimeDirectory();
			foreach (VSLangProj.Reference reference in ((VSProjectObject)project.Object).References) {
				if (reference.Name == "mscorlib")
					continue;
				parameters.ReferencedAssemblies.Add(reference.Path);
				if (!reference.Path.StartsWith(runtime, StringComparison.Ordinal))
					File.Copy(reference.Path, Path.Combine(Path.GetDirectoryName(output), Path.GetFileName(reference.Path)), true);
			}
			List<string> files = new List<string>();
			foreach (ProjectItemObject item in project.Items)
				if (String.Equals(Path.GetExtension(item.FullPath), ".cs", StringComparison.OrdinalIgnoreCase)) {
					item.Save(String.Empty);
					files.Add(item.FullPath);
				}
			CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromFile(parameters, files.ToArray());
			foreach (CompilerError error in results.Errors)
				Console.Error.WriteLine(error);
			return !results.Errors.HasErrors;
		}

		public int LastBuildInfo { get; private set; }
		public vsBuildState BuildState { get; private set; }
		public SolutionConfiguration ActiveConfiguration { get { return this; } }
		public object StartupProjects { get; set; }
		public DTE DTE { get { return _Dte; } }
		public Solution Parent { get { return _Solution; } }
		public BuildDependencies BuildDependencies { get { throw new NotSupportedException(); } }
		public SolutionConfigurations SolutionConfigurations { get { throw new NotSupportedException(); } }
		public void Clean(bool WaitForCleanToFinish = false) { throw new NotSupportedException(); }
		public void Debug() { throw new NotSupportedException(); }
		public void Deploy(bool WaitForDeployToFinish = false) { throw new NotSupportedException(); }
		public void Run() { throw new NotSupportedException(); }

		// The solution's one configuration.
		public string Name { get { return "Debug"; } }
		public void Activate() { }
		public void Delete() { throw new NotSupportedException(); }
		public SolutionConfigurations Collection { get { throw new NotSupportedException(); } }
		public SolutionContexts SolutionContexts { get { throw new NotSupportedException(); } }
	}

	/// <summary>The VSIP solution build manager: it tells the sinks advised to it of the solution's updates.</summary>
	public class SolutionBuildManagerObject : IVsSolutionBuildManager {
		Dictionary<uint, IVsUpdateSolutionEvents> _Sinks = new Dictionary<uint, IVsUpdateSolutionEvents>();
		uint _LastCookie;

		internal IEnumerable<IVsUpdateSolutionEvents> Sinks { get { return new List<IVsUpdateSolutionEvents>(_Sinks.Values); } }
		public int AdviseUpdateSolutionEvents(IVsUpdateSolutionEvents pIVsUpdateSolutionEvents, out uint pdwCookie) {
			pdwCookie = ++_LastCookie;
			_Sinks.Add(pdwCookie, pIVsUpdateSolutionEvents);
			return HResult.S_OK;
		}
		public int UnadviseUpdateSolutionEvents(uint dwCookie) {
			_Sinks.Remove(dwCookie);
			return HResult.S_OK;
		}
		public int CanCancelUpdateSolutionConfiguration(out int pfCanCancel) { throw new NotSupportedException(); }
		public int CancelUpdateSolutionConfiguration() { throw new NotSupportedException(); }
		public int DebugLaunch(uint grfLaunch) { throw new NotSupportedException(); }
		public int FindActiveProjectCfg(IntPtr pvReserved1, IntPtr pvReserved2, IVsHierarchy pIVsHierarchy_RequestedProject, IVsProjectCfg[] ppIVsProjectCfg_Active) { throw new NotSupportedException(); }
		public int get_CodePage(out uint puiCodePage) { throw new NotSupportedException(); }
		public int get_IsDebug(out int pfIsDebug) { throw new NotSupportedException(); }
		public int get_StartupProject(out IVsHierarchy ppHierarchy) { throw new NotSupportedException(); }
		public int GetProjectDependencies(IVsHierarchy pHier, uint celt, IVsHierarchy[] rgpHier, uint[] pcActual) { throw new NotSupportedException(); }
		public int put_CodePage(uint uiCodePage) { throw new NotSupportedException(); }
		public int put_IsDebug(int fIsDebug) { throw new NotSupportedException(); }
		public int QueryBuildManagerBusy(out int pfBuildManagerBusy) { throw new NotSupportedException(); }
		public int QueryDebugLaunch(uint grfLaunch, out int pfCanLaunch) { throw new NotSupportedException(); }
		public int set_StartupProject(IVsHierarchy pHierarchy) { throw new NotSupportedException(); }
		public int StartSimpleUpdateProjectConfiguration(IVsHierarchy pIVsHierarchyToBuild, IVsHierarchy pIVsHierarchyDependent, string pszDependentConfigurationCanonicalName, uint dwFlags, uint dwDefQueryResults, int fSuppressUI) { throw new NotSupportedException(); }
		public int StartSimpleUpdateSolutionConfiguration(uint dwFlags, uint dwDefQueryResults, int fSuppressUI) { throw new NotSupportedException(); }
		public int UpdateSolutionConfigurationIsActive(out int pfIsActive) { throw new NotSupportedException(); }
	}

	/// <summary>A project's one configuration, Debug, with its output path and the conditional compilation symbols the
	/// project loaders read (a new project's: none of its own, and for Basic DEBUG and TRACE with debug symbols).</summary>
	public class ConfigurationManagerObject : ConfigurationManager, Configuration {
		ProjectObject _Project;
		public ConfigurationManagerObject(ProjectObject project) {
			_Project = project;
		}
		public Configuration ActiveConfiguration { get { return this; } }
		public Properties Properties {
			get {
				PropertiesObject result = new PropertiesObject((DteObject)_Project.DTE, this);
				result.Add("OutputPath", _Project.OutputPath);
				result.Add("DefineConstants", "");
				if (_Project.Kind == "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}") {
					result.Add("DefineDebug", true);
					result.Add("DefineTrace", true);
					result.Add("DebugSymbols", true);
					result.Add("PlatformTarget", "AnyCPU");
				}
				return result;
			}
		}
		public string ConfigurationName { get { return "Debug"; } }
		public string PlatformName { get { return "Any CPU"; } }
		public DTE DTE { get { return _Project.DTE; } }
		public object Parent { get { return _Project; } }
		public ConfigurationManager Collection { get { return this; } }
		/// <summary>
		/// Any index or platform gives this one configuration here. The IDE's ConfigurationManager
		/// throws for a configuration it does not have.
		/// </summary>
		public Configuration Item(object index, string Platform = "") { return this; }
		public IEnumerator GetEnumerator() { return new object[] { this }.GetEnumerator(); }
		public int Count { get { return 1; } }
		public object ConfigurationRowNames { get { return new object[] { "Debug" }; } }
		public object PlatformNames { get { return new object[] { "Any CPU" }; } }
		public object SupportedPlatforms { get { return PlatformNames; } }
		public bool IsBuildable { get { return true; } }
		public bool IsRunable { get { return false; } }
		public bool IsDeployable { get { return false; } }
		public vsConfigurationType Type { get { return vsConfigurationType.vsConfigurationTypeProject; } }
		public object Owner { get { return _Project; } }
		public OutputGroups OutputGroups { get { throw new NotSupportedException(); } }
		public object Object { get { return null; } }
		public object get_Extender(string ExtenderName) { throw new NotSupportedException(); }
		public object ExtenderNames { get { return new object[0]; } }
		public string ExtenderCATID { get { throw new NotSupportedException(); } }
		public Configurations ConfigurationRow(string Name) { throw new NotSupportedException(); }
		public Configurations AddConfigurationRow(string NewName, string ExistingName, bool Propagate) { throw new NotSupportedException(); }
		public void DeleteConfigurationRow(string Name) { throw new NotSupportedException(); }
		public Configurations Platform(string Name) { throw new NotSupportedException(); }
		public Configurations AddPlatform(string NewName, string ExistingName, bool Propagate) { throw new NotSupportedException(); }
		public void DeletePlatform(string Name) { throw new NotSupportedException(); }
	}
}
