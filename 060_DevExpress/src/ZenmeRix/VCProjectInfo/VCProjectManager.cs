/*
 * Reads C++ project settings from the Visual Studio VC project engine and relays project-item
 * changes to a listener. VCProjectInfo90 resolves the project's active configuration to a
 * VCConfiguration by matching "Configuration|Platform" names. From that configuration it takes the
 * compiler, linker and platform to produce preprocessor definitions, include directories, per-file
 * build info, predefined macros, the output path and the CLR mode. Every property recomputes its
 * value on each read. VCProjectManager90 creates these info objects and owns at most one
 * VCProjectEventsTracker, which forwards file and reference changes to an
 * IVCProjectEngineEventsListener between Start and Stop. The three evaluator classes adapt the
 * Evaluate calls of a platform, a configuration and a file configuration to VSMacrosEvaluator for
 * macro expansion.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.Diagnostics.General;
using DevExpress.SolriNex.VSCore;
using VSLangProj;
using VCProjectEngine = Microsoft.VisualStudio.VCProjectEngine;

namespace DevExpress.ZenmeRix.VCProjectInfo
{
	#region VCProjectEventsTracker
	public partial class VCProjectEventsTracker
	{
		EnvDTE.DTE				_Dte;
		/// <summary>
		/// Receives forwarded events; Start sets it and Stop clears it, and every forwarding method
		/// checks it for null, so events that arrive without a listener are dropped.
		/// </summary>
		IVCProjectEngineEventsListener _Listener;
		VCProjectEngine.VCProjectEngineEvents	_Events;

		/// <summary>
		/// Only stores the DTE; a null DTE makes GetVCProjectEngineEvents return null rather than
		/// throw.
		/// </summary>
		public				VCProjectEventsTracker(EnvDTE.DTE dte)	{ _Dte = dte; }
		/// <summary>
		/// Walks from DTE.GetObject("VCProjects") to its "VCProjectEngine" property, then to that
		/// property's Object as a VCProjectEngine, and finally to its Events; a null or wrong-typed
		/// result at any step returns null.
		/// </summary>
		VCProjectEngine.VCProjectEngineEvents GetVCProjectEngineEvents()
		{
			if (_Dte == null)
				return null;
			try
			{
				EnvDTE.Projects projects = ((EnvDTE._DTE)_Dte).GetObject("VCProjects") as EnvDTE.Projects;
				if(projects == null)
					return null;
			
				EnvDTE.Property vcPropertyEngine = projects.Properties.Item("VCProjectEngine");
				if(vcPropertyEngine == null)
					return null;

				VCProjectEngine.VCProjectEngine vcEngine = vcPropertyEngine.Object as VCProjectEngine.VCProjectEngine;
				if(vcEngine == null)
					return null;

				return vcEngine.Events as VCProjectEngine.VCProjectEngineEvents;
			}
			catch
			{
				// Any exception along the chain, such as a missing property, is logged with this
				// message, and the method then falls through to return null.
				Log.SendMsg("VC language service is not installed.");
			}
			return null;
		}
		/// <summary>
		/// The forwarding methods below pass each event to the current listener unchanged and do
		/// nothing when no listener is set.
		/// </summary>
		void ReferenceAdded(VSLangProj.Reference reference)
		{
			if (_Listener != null)
				_Listener.ReferenceAdded(reference);
		}
		void ReferenceRemoved(VSLangProj.Reference reference)
		{
			if (_Listener != null)
				_Listener.ReferenceRemoved(reference);
		}
		void ProjectItemAdded(EnvDTE.ProjectItem projectItem)
		{
			if (_Listener != null)
				_Listener.ProjectItemAdded(projectItem);
		}
		void ProjectItemRemoved(EnvDTE.ProjectItem projectItem)
		{
			if (_Listener != null)
				_Listener.ProjectItemRemoved(projectItem);
		}
		void ProjectItemMoved(EnvDTE.ProjectItem projectItem)
		{
			if (_Listener != null)
				_Listener.ProjectItemMoved(projectItem);
		}

		void ProjectItemRenamed(EnvDTE.ProjectItem projectItem, string oldName)
		{
			if (_Listener != null)
				_Listener.ProjectItemRenamed(projectItem, oldName);
		}
		/// <summary>
		/// Returns the automation ProjectItem behind a VCFile, or null for any other kind of item,
		/// so callers can use the result as their only test of whether an item is a file.
		/// </summary>
		EnvDTE.ProjectItem GetVCFileProjectItem(VCProjectEngine.VCProjectItem item)
		{
			if (!(item is VCProjectEngine.VCFile))
				return null;

			return ((VCProjectEngine.VCFile)item).Object as EnvDTE.ProjectItem;
		}
		/// <summary>
		/// Same pattern for references: a VCReference yields its Reference object, and anything
		/// else yields null.
		/// </summary>
		Reference GetVCReferenceItem(VCProjectEngine.VCProjectItem item)
		{
			if (!(item is VCProjectEngine.VCReference))
				return null;

			VCProjectEngine.VCReference vcref = (VCProjectEngine.VCReference)item;
			return vcref.Reference as Reference;
		}
		/// <summary>
		/// The Check methods convert a VC item and forward it only when the conversion succeeds, so
		/// an item of the wrong kind is silently ignored.
		/// </summary>
		void CheckVCReferenceAdded(VCProjectEngine.VCProjectItem item)
		{
			VSLangProj.Reference reference = GetVCReferenceItem(item);
			if (reference != null)
				ReferenceAdded(reference);
		}
		void CheckVCReferenceRemoved(VCProjectEngine.VCProjectItem item)
		{
			VSLangProj.Reference reference = GetVCReferenceItem(item);
			if (reference != null)
				ReferenceRemoved(reference);
		}
		void CheckVCFileAdded(VCProjectEngine.VCProjectItem item)
		{
			EnvDTE.ProjectItem projectItem = GetVCFileProjectItem(item);
			if (projectItem != null)
				ProjectItemAdded(projectItem);
		}
		void CheckVCFileRemoved(VCProjectEngine.VCProjectItem item)
		{
			EnvDTE.ProjectItem projectItem = GetVCFileProjectItem(item);
			if (projectItem != null)
				ProjectItemRemoved(projectItem);
		}
		void CheckVCFileRenamed(VCProjectEngine.VCProjectItem item, string oldName)
		{
			EnvDTE.ProjectItem projectItem = GetVCFileProjectItem(item);
			if (projectItem != null)
				ProjectItemRenamed(projectItem, oldName);
		}
		void CheckVCFileMoved(VCProjectEngine.VCProjectItem item)
		{
			EnvDTE.ProjectItem projectItem = GetVCFileProjectItem(item);
			if (projectItem != null)
				ProjectItemMoved(projectItem);
		}
		/// <summary>
		/// The listener is stored before HookVCEvents runs, so events raised once hooking is done
		/// already reach it.
		/// </summary>
		public void Start(IVCProjectEngineEventsListener listener)
		{
			_Listener = listener;
			HookVCEvents();
		}
		/// <summary>
		/// Unhooks first and clears the listener afterwards; because events are checked against a
		/// null listener, any that arrive in between are dropped rather than failing.
		/// </summary>
		public void Stop()
		{
			UnhookVCEvents();
			_Listener = null;
		}
		/// <summary>
		/// Non-VC items are ignored; a VC item is tried both as a file and as a reference, and
		/// whichever conversion succeeds is forwarded.
		/// </summary>
		void ehItemAdded(object Item, object ItemParent)
		{
			if (!(Item is VCProjectEngine.VCProjectItem))
				return;
			
			VCProjectEngine.VCProjectItem item = (VCProjectEngine.VCProjectItem)Item;
			CheckVCFileAdded(item);
			CheckVCReferenceAdded(item);
		}
		void ehItemRemoved(object Item, object ItemParent)
		{
			if (!(Item is VCProjectEngine.VCProjectItem))
				return;
			
			VCProjectEngine.VCProjectItem item = (VCProjectEngine.VCProjectItem)Item;
			CheckVCFileRemoved(item);
			CheckVCReferenceRemoved(item);
		}
		/// <summary>
		/// Renames are forwarded only for files, together with the old name; renamed references
		/// produce no event.
		/// </summary>
		void ehItemRenamed(object Item, object ItemParent, string OldName)
		{
			if (!(Item is VCProjectEngine.VCProjectItem))
				return;
			
			VCProjectEngine.VCProjectItem item = (VCProjectEngine.VCProjectItem)Item;
			CheckVCFileRenamed(item, OldName);
		}
		/// <summary>
		/// Only the item is used; both parents are ignored, and moved references produce no event.
		/// </summary>
		void ehItemMoved(object Item, object NewParent, object OldParent)
		{
			if (!(Item is VCProjectEngine.VCProjectItem))
				return;

			VCProjectEngine.VCProjectItem item = (VCProjectEngine.VCProjectItem)Item;
			CheckVCFileMoved(item);
		}
	}
	#endregion VCProjectEventsTracker

	#region VCProjectInfo90
	public class VCProjectInfo90 : VCProjectInfo
	{
		/// <summary>
		/// Delimiters for every list-valued setting: definitions and directories may be separated
		/// by semicolons or commas, so "WIN32;_DEBUG,_CONSOLE" splits into three entries.
		/// </summary>
		char[]		Separator = new char[]{';',','};

		public	VCProjectInfo90(EnvDTE.Project project): base(project)	{}

		/// <summary>
		/// Returns the project's active configuration, or null if the project, its
		/// ConfigurationManager or the active configuration is missing.
		/// </summary>
		EnvDTE.Configuration GetConfigurtion(EnvDTE.Project project)
		{
			if (project == null)
				return null;

			EnvDTE.ConfigurationManager confmanager = project.ConfigurationManager;
			if (confmanager == null)
				return null;

			EnvDTE.Configuration config = confmanager.ActiveConfiguration;
			if (config == null)
				return null;

			return config;
		}
		VCProjectEngine.VCConfiguration GetVCConfiguration(EnvDTE.Project project)
		{
			EnvDTE.Configuration config = GetConfigurtion(project);
			if (config == null)
				return null;
			// VC configuration names combine both parts, so Debug on Win32 is looked up as
			// "Debug|Win32".
			string configName = config.ConfigurationName + "|" + config.PlatformName;
			return GetVCConfiguration(project, configName);
		}
		/// <summary>
		/// Linear search over the VC project's configurations for an exact, case-sensitive name
		/// match; returns null when none matches.
		/// </summary>
		VCProjectEngine.VCConfiguration GetVCConfiguration(EnvDTE.Project project, string name)
		{
			if (project == null)
				return null;
			VCProjectEngine.VCProject vcprj = project.Object as VCProjectEngine.VCProject;
			VCProjectEngine.IVCCollection configurations = (VCProjectEngine.IVCCollection)vcprj.Configurations;
			foreach(VCProjectEngine.VCConfiguration conf in configurations)
			{
				if (conf.Name == name)
					return conf;
			}
			return null;
		}
		VCProjectEngine.VCCLCompilerTool GetVCCLCompilerTool()
		{
			VCProjectEngine.VCConfiguration configuration = GetVCConfiguration(Project);
			return GetVCCLCompilerTool(configuration);
		}
		VCProjectEngine.VCCLCompilerTool GetVCCLCompilerTool(VCProjectEngine.VCConfiguration configuration)
		{
			return GetVCFileTool(configuration, typeof(VCProjectEngine.VCCLCompilerTool)) as VCProjectEngine.VCCLCompilerTool;
		}
		/// <summary>
		/// Returns the first tool in FileTools that is an instance of toolType; GetVCTool below
		/// does the same over Tools, which is where the linker is looked up.
		/// </summary>
		object GetVCFileTool(VCProjectEngine.VCConfiguration configuration, Type toolType)
		{
			if (configuration == null)
				return null;

			VCProjectEngine.IVCCollection tools = configuration.FileTools;
			foreach(object tool in tools)
				if (toolType.IsInstanceOfType(tool))
					return tool;
			return null;
		}
		/// <summary>
		/// Reads the platform's IncludeDirectories; a null or empty value yields an empty array,
		/// and otherwise each entry is expanded with the platform evaluator.
		/// </summary>
		string[] GetIncludeDirectories(VCProjectEngine.VCPlatform platform)
		{
			string dirs = platform.IncludeDirectories;
			if (dirs == null || dirs.Length == 0)
				return new string[0];
			return GetIncludeDirectories(new VSPlatformMacrosEvaluator90(platform), dirs);
		}
		string[] GetIncludeDirectories(VSMacrosEvaluator evaluator, string pathsStr)
		{
			// Entries are expanded in place and keep their positions; empty entries from doubled
			// separators stay, so "a;;b" yields three entries with an empty middle one.
			string[] directries = pathsStr.Split(Separator);
			for(int i = 0, limit = directries.Length; i < limit; i++)
				directries[i] = ExpandMacros(evaluator, directries[i]);
			return directries;
		}
		string ExpandMacros(VSMacrosEvaluator evaluator, string s)
		{
			return evaluator.EvaluateAll(s);
		}
		/// <summary>
		/// Matches a file configuration by its full name, such as "Debug|Win32"; a null or empty
		/// name returns null without searching.
		/// </summary>
		VCProjectEngine.VCFileConfiguration GetFileConfiguration(VCProjectEngine.IVCCollection fileConfigurations, string name)
		{
			if (fileConfigurations == null || name == null || name.Length == 0)
				return null;
			foreach(VCProjectEngine.VCFileConfiguration fileConfiguration in fileConfigurations)
				if (fileConfiguration.Name == name)
					return fileConfiguration;
			return null;
		}
		/// <summary>
		/// Unlike the per-file info, an empty definitions string here returns null rather than an
		/// array, and the entries are not macro-expanded.
		/// </summary>
		string[] GetPreprocessorDefinitions(VCProjectEngine.VCConfiguration vcConfiguration)
		{
			VCProjectEngine.VCCLCompilerTool compilerTool = GetVCCLCompilerTool(vcConfiguration);
			if (compilerTool == null)
				return null;
			string defsStr = compilerTool.PreprocessorDefinitions;
			if (defsStr == null || defsStr.Length == 0)
				return null;
			return defsStr.Split(Separator);
		}
		string[] GetPreprocessorDefinitions()
		{
			VCProjectEngine.VCConfiguration vcConfiguration = GetVCConfiguration(Project);
			return GetPreprocessorDefinitions(vcConfiguration);
		}
		/// <summary>
		/// Project-level additional include directories; null when there is no active VC
		/// configuration.
		/// </summary>
		string[] GetAdditionalIncludeDirectories()
		{
			VCProjectEngine.VCConfiguration vcConfiguration = GetVCConfiguration(Project);
			if (vcConfiguration == null)
				return null;

			VCProjectEngine.VCPlatform platform = vcConfiguration.Platform as VCProjectEngine.VCPlatform;
			VCProjectEngine.VCCLCompilerTool compilerTool = GetVCCLCompilerTool(vcConfiguration);
			return GetAdditionalIncludeDirectories(compilerTool, platform);
		}
		/// <summary>
		/// Needs both the compiler tool and the platform. Entries are expanded with the platform
		/// evaluator and then stripped of surrounding double quotes, so a quoted entry "C:\Lib Dir"
		/// comes back as C:\Lib Dir.
		/// </summary>
		string[] GetAdditionalIncludeDirectories(VCProjectEngine.VCCLCompilerTool compilerTool, VCProjectEngine.VCPlatform platform)
		{
			if (compilerTool == null || platform == null)
				return null;
			string incDirsStr = compilerTool.AdditionalIncludeDirectories;
			if (incDirsStr == null || incDirsStr.Length == 0)
				return null;
			string[] incDirs = GetIncludeDirectories(new VSPlatformMacrosEvaluator90(platform), incDirsStr);
			if (incDirs != null)
			{
				for (int i = 0; i < incDirs.Length; i++)
				{
					incDirs[i] = incDirs[i].Trim("\"".ToCharArray());
				}
			}
			return incDirs;
		}
		/// <summary>
		/// A configuration whose Platform is not a VCPlatform gives null.
		/// </summary>
		string[] GetIncludeDirectories(VCProjectEngine.VCConfiguration vcConfiguration)
		{
			VCProjectEngine.VCPlatform platform = vcConfiguration.Platform as VCProjectEngine.VCPlatform;
			if (platform == null)
				return null;
			return GetIncludeDirectories(platform);
		}
		string[] GetIncludeDirectories()
		{
			VCProjectEngine.VCConfiguration vcConfiguration = GetVCConfiguration(Project);
			return GetIncludeDirectories(vcConfiguration);
		}
		/// <summary>
		/// Builds one file's record from its own compiler tool. Definitions are split but neither
		/// expanded nor trimmed, and include directories are expanded with the file configuration's
		/// evaluator. Both lists default to empty arrays when the tool is absent, while a present
		/// but empty definitions string splits into one empty entry.
		/// </summary>
		VCFileInfo GetVCFileInfo(VCProjectEngine.VCFile file, VCProjectEngine.VCCLCompilerTool compilerTool, VCProjectEngine.VCFileConfiguration fileConfiguration)
		{
			if (file == null)
				return null;

			string fileName = file.FullPath;
			string[] preprocessorDefs = new string[0];
			string[] includeDirectories = new string[0];
			if (compilerTool != null)
			{
				string defsStr = compilerTool.PreprocessorDefinitions;
				if (defsStr != null)
					preprocessorDefs = defsStr.Split(Separator);

				string incDirsStr = compilerTool.AdditionalIncludeDirectories;
				if (incDirsStr != null)
					includeDirectories = GetIncludeDirectories(new VSFileMacrosEvaluator80(fileConfiguration), incDirsStr);
			}

			return new VCFileInfo(fileName, preprocessorDefs, includeDirectories);
		}
		/// <summary>
		/// Reads the collection through reflection, trying a property named "files" before "Files";
		/// GetProperty matches names case-sensitively, so the second lookup runs only when the
		/// lower-case name is absent.
		/// </summary>
		VCProjectEngine.IVCCollection GetFiles(VCProjectEngine.VCProject project)
		{
			if (project == null)
				return null;

			Type projectType = typeof(VCProjectEngine.VCProject);
			System.Reflection.PropertyInfo prop = projectType.GetProperty("files");
			if (prop == null)
				prop = projectType.GetProperty("Files");
			object files = prop.GetValue(project, null);

			return (VCProjectEngine.IVCCollection)files;
		}
		/// <summary>
		/// Collects info for each file that takes part in the build under the given configuration.
		/// Files without a FileConfigurations collection and files excluded from the build are
		/// skipped. If any file lacks a configuration with the given name, the whole result is null
		/// rather than a partial list.
		/// </summary>
		VCFileInfo[] GetFiles(EnvDTE.Project project, VCProjectEngine.VCConfiguration vcConfiguration)
		{
			VCProjectEngine.VCProject vcprj = project.Object as VCProjectEngine.VCProject;
			VCProjectEngine.IVCCollection files = GetFiles(vcprj);
			if (files == null)
				return null;
			ArrayList result = new ArrayList();
			foreach(VCProjectEngine.VCFile file in files)
			{
				VCProjectEngine.IVCCollection fileConfigurations = file.FileConfigurations as VCProjectEngine.IVCCollection;
				if (fileConfigurations != null)
				{
					VCProjectEngine.VCFileConfiguration fileConfiguration = GetFileConfiguration(fileConfigurations, vcConfiguration.Name);
					if (fileConfiguration == null)
						return null;

					if (!fileConfiguration.ExcludedFromBuild)
					{
						VCProjectEngine.VCCLCompilerTool compilerTool = null;
						// Reading Tool can throw; the exception is logged and the file is still
						// recorded, with empty definitions and include directories.
						try
						{
							compilerTool = fileConfiguration.Tool as VCProjectEngine.VCCLCompilerTool;
						}
						catch(Exception e)
						{
							DevExpress.SolriNex.Diagnostics.Core.Log.SendException("Exception was thrown while trying to access VCFileConfiguration.Tool", e);
						}

						VCFileInfo fileInfo = GetVCFileInfo(file, compilerTool, fileConfiguration);
						if (fileInfo != null)
							result.Add(fileInfo);
					}
				}
			}
			return (VCFileInfo[])result.ToArray(typeof(VCFileInfo));
		}
		VCFileInfo[] GetFiles()
		{
			VCProjectEngine.VCConfiguration vcConfiguration = GetVCConfiguration(Project);
			return GetFiles(Project, vcConfiguration);
		}
		object GetVCTool(VCProjectEngine.VCConfiguration configuration, Type toolType)
		{
			if (configuration == null)
				return null;

			VCProjectEngine.IVCCollection tools = (VCProjectEngine.IVCCollection)configuration.Tools;
			foreach(object tool in tools)
				if (toolType.IsInstanceOfType(tool))
					return tool;
			return null;
		}
		VCProjectEngine.VCLinkerTool GetVCLinkerTool(VCProjectEngine.VCConfiguration configuration)
		{
			return GetVCTool(configuration, typeof(VCProjectEngine.VCLinkerTool)) as VCProjectEngine.VCLinkerTool;
		}
		/// <summary>
		/// Builds the implicit macro set: _WIN32 always, then character-set, language and
		/// target-machine macros from the active configuration, all with null values. An active
		/// Unicode, C++, x64 configuration yields _WIN32, _UNICODE, UNICODE, __cplusplus and
		/// _M_X64. A missing configuration, compiler or linker contributes nothing, so the table
		/// holds at least _WIN32.
		/// </summary>
		Hashtable GetPredefinedMacros()
		{
			Hashtable table = new Hashtable();

			VCProjectEngine.VCConfiguration vcConfiguration = GetVCConfiguration(Project);

            AddDefinitionToHashtable(table, "_WIN32", null); // Native projects 
			LoadMacrosFromGeneralConfiguration(table, vcConfiguration);
			LoadMacrosFromCompiler(table, GetVCCLCompilerTool(vcConfiguration));
			LoadMacrosFromLinker(table, GetVCLinkerTool(vcConfiguration));

			return table;
		}
		void LoadMacrosFromGeneralConfiguration
			(Hashtable predefinedMacros, VCProjectEngine.VCConfiguration vcConfiguration)
		{
			if (vcConfiguration == null)
				return;
			// Only MBCS and Unicode add macros; any other character set adds none.
			switch(vcConfiguration.CharacterSet)
			{
				case VCProjectEngine.charSet.charSetMBCS:
					AddDefinitionToHashtable(predefinedMacros, "_MBCS", null);
					break;
				case VCProjectEngine.charSet.charSetUnicode:
					AddDefinitionToHashtable(predefinedMacros, "_UNICODE", null);
					AddDefinitionToHashtable(predefinedMacros, "UNICODE", null);
					break;
			}
		}
		void LoadMacrosFromCompiler
			(Hashtable predefinedMacros, VCProjectEngine.VCCLCompilerTool compiler)
		{
			if (predefinedMacros == null || compiler == null)
				return;
			GetCompileLanguage(predefinedMacros, compiler);
		}
		void GetCompileLanguage(Hashtable table, VCProjectEngine.VCCLCompilerTool compiler)
		{
			if (table == null || compiler == null)
				return;

			VCProjectEngine.CompileAsOptions opt = compiler.CompileAs;
			// Every setting other than compileAsC, including the default, is treated as C++ and
			// defines __cplusplus.
			switch(opt)
			{
				case VCProjectEngine.CompileAsOptions.compileAsC:
					break;
				default:
					AddDefinitionToHashtable(table, "__cplusplus", null);
					break;
			}
		}
		/// <summary>
		/// Insert-or-replace, so adding a name twice keeps one entry with the latest value; a null
		/// name is ignored.
		/// </summary>
		void AddDefinitionToHashtable(Hashtable table, string name, string value)
		{
			if (table == null || name == null)
				return;
			if(table.Contains(name))
				table[name] = value;
			else
				table.Add(name, value);
		}
		void LoadMacrosFromLinker
			(Hashtable predefinedMacros, VCProjectEngine.VCLinkerTool linker)
		{
			if (predefinedMacros == null || linker == null)
				return;
			GetTargetPlatform(predefinedMacros, linker);
		}
		void GetTargetPlatform(Hashtable table, VCProjectEngine.VCLinkerTool linker)
		{
			if (table == null || linker == null)
				return;

			VCProjectEngine.machineTypeOption opt = linker.TargetMachine;
			// An unset target machine counts as x86; machine types not listed here add no macro.
			switch(opt)
			{
				case VCProjectEngine.machineTypeOption.machineNotSet:
				case VCProjectEngine.machineTypeOption.machineX86:
					AddDefinitionToHashtable(table, "_M_IX86", null);
					break;
				case VCProjectEngine.machineTypeOption.machineIA64:
					AddDefinitionToHashtable(table, "_M_IA64", null);
					break;
				case VCProjectEngine.machineTypeOption.machineAMD64:
					AddDefinitionToHashtable(table, "_M_X64", null);
					break;
			}
		}
		/// <summary>
		/// Expands the linker's OutputFile with the configuration evaluator; returns an empty
		/// string when there is no active configuration or linker.
		/// </summary>
		private string GetOutputFilePath()
		{
			VCProjectEngine.VCConfiguration configuration = GetVCConfiguration(Project);
			if (configuration == null)
				return string.Empty;

			VCProjectEngine.VCLinkerTool vcLinkerTool = GetVCLinkerTool(configuration);
			if (vcLinkerTool == null)
				return string.Empty;

			string outputFilePath = vcLinkerTool.OutputFile;
			VSMacrosEvaluator evaluator = new VSConfigurationMacrosEvaluator80(configuration);
			return ExpandMacros(evaluator, outputFilePath);
		}
		/// <summary>
		/// True only when the compiler's CompileAsManaged is managedNotSet.
		/// </summary>
		private bool GetCompileAsNativeFlag()
		{
			return GetSupportType() == CLRSupportType.NoCLRSupport;
		}
		private bool GetCompileAsOldSyntax()
		{
			return GetSupportType() == CLRSupportType.OldSyntax;
		}
		/// <summary>
		/// Maps the compiler's CompileAsManaged setting onto CLRSupportType. With no compiler tool,
		/// or with an unlisted value, the result is AsEmbeddedIJW, so CompileAsNative is then
		/// false.
		/// </summary>
		private CLRSupportType GetSupportType()
		{
			VCProjectEngine.VCCLCompilerTool vcCompilerTool = GetVCCLCompilerTool();
			
			if (vcCompilerTool == null)
				return CLRSupportType.AsEmbeddedIJW;

			VCProjectEngine.compileAsManagedOptions opt = vcCompilerTool.CompileAsManaged;
			switch(opt)
			{
				case VCProjectEngine.compileAsManagedOptions.managedNotSet:
					return CLRSupportType.NoCLRSupport;
				case VCProjectEngine.compileAsManagedOptions.managedAssembly:
					return CLRSupportType.AsEmbeddedIJW;
				case VCProjectEngine.compileAsManagedOptions.managedAssemblyOldSyntax:
					return CLRSupportType.OldSyntax;
				case VCProjectEngine.compileAsManagedOptions.managedAssemblyPure:
					return CLRSupportType.AsPureMSIL;
				case VCProjectEngine.compileAsManagedOptions.managedAssemblySafe:
					return CLRSupportType.AsVerifiableMSIL;
				default:
					return CLRSupportType.AsEmbeddedIJW;
			}
		}
		/// <summary>
		/// Each property reads the project's current active configuration again on every access;
		/// nothing is cached.
		/// </summary>
		public override string[]	PreprocessorDefinitions			{ get { return GetPreprocessorDefinitions(); } }
		public override string[]	AdditionalIncludeDirectories	{ get { return GetAdditionalIncludeDirectories(); } }
		public override string[]	IncludeDirectories				{ get { return GetIncludeDirectories(); } }
		public override VCFileInfo[]Files							{ get { return GetFiles(); } }
		public override Hashtable	PredefinedMacros				{ get { return GetPredefinedMacros(); } }
		public override string		OutputFilePath					{ get { return GetOutputFilePath(); } }
		public override bool		CompileAsNative					{ get { return GetCompileAsNativeFlag(); } }
		public override bool		CompileAsOldSyntax				{ get { return GetCompileAsOldSyntax(); } }
		public override CLRSupportType CLRSupport					{ get { return GetSupportType(); } }
	}
	#endregion VCProjectInfo90

	#region VCProjectManager90
	/// <summary>
	/// Creates project info objects and keeps at most one events tracker at a time.
	/// </summary>
	public class VCProjectManager90 : VCProjectManager
	{
		VCProjectEventsTracker _Events;
		public override VCProjectInfo CreateProjectInfo(EnvDTE.Project project)
		{
			return new VCProjectInfo90(project);
		}
		/// <summary>
		/// A project is treated as VC when its automation object is a VCProject.
		/// </summary>
		public override bool IsVCProject(EnvDTE.Project project)
		{
			return project.Object is VCProjectEngine.VCProject;
		}
		/// <summary>
		/// A second call while already hooked is ignored, along with its listener; call
		/// UnhookEvents first to switch listeners.
		/// </summary>
		public override void HookEvents(IVCProjectEngineEventsListener listener)
		{
			if (_Events != null)
				return;

			_Events = new VCProjectEventsTracker(DTE);
			_Events.Start(listener);
		}
		/// <summary>
		/// Stops and discards the tracker, so a later HookEvents builds a fresh one with the
		/// current DTE.
		/// </summary>
		public override void UnhookEvents()
		{
			if (_Events == null)
				return;

			_Events.Stop();
			_Events = null;
		}
	}
	#endregion VCProjectManager90

	#region VSPlatformMacrosEvaluator90
	/// <summary>
	/// Adapts VCPlatform.Evaluate to VSMacrosEvaluator; the configuration and file-configuration
	/// classes below do the same for their own objects.
	/// </summary>
	public class VSPlatformMacrosEvaluator90 : VSMacrosEvaluator
	{
		VCProjectEngine.VCPlatform _Platform;
		public VSPlatformMacrosEvaluator90(VCProjectEngine.VCPlatform platform) { _Platform = platform; }
		public override string Evaluate(string s) { return _Platform.Evaluate(s); }
	}
	#endregion VSPlatformMacrosEvaluator90

	#region VSConfigurationMacrosEvaluator80
	public class VSConfigurationMacrosEvaluator80 : VSMacrosEvaluator
	{
		VCProjectEngine.VCConfiguration _Configuration;
		public VSConfigurationMacrosEvaluator80(VCProjectEngine.VCConfiguration configuration) { _Configuration = configuration; }
		public override string Evaluate(string s) { return _Configuration.Evaluate(s); }
	}
	#endregion VSConfigurationMacrosEvaluator80

	#region VSFileMacrosEvaluator80
	public class VSFileMacrosEvaluator80 : VSMacrosEvaluator
	{
		VCProjectEngine.VCFileConfiguration _FileConfiguration;
		public VSFileMacrosEvaluator80(VCProjectEngine.VCFileConfiguration conf) { _FileConfiguration = conf; }
		public override string Evaluate(string s) { return _FileConfiguration.Evaluate(s); }
	}
	#endregion VSFileMacrosEvaluator80
}
