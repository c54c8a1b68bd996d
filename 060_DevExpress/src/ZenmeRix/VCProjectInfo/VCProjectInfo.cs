using System.Collections;
using DevExpress.SolriNex.VSCore;
using EnvDTE;

namespace DevExpress.ZenmeRix.VCProjectInfo
{
	/// <summary>
	/// What the C++ parser reads of a C++ project's active configuration: its defines, include
	/// folders, files and output, by the host version's C++ project engine.
	/// </summary>
	public abstract class VCProjectInfo
	{
		Project _Project;

		protected VCProjectInfo(Project project)
		{
			_Project = project;
		}

		public abstract string[] PreprocessorDefinitions { get; }
		public abstract string[] AdditionalIncludeDirectories { get; }
		public abstract string[] IncludeDirectories { get; }
		public abstract VCFileInfo[] Files { get; }
		/// <summary>
		/// The macros the compiler defines for the configuration, each with its value.
		/// </summary>
		public abstract Hashtable PredefinedMacros { get; }
		public abstract string OutputFilePath { get; }
		public abstract bool CompileAsNative { get; }
		public abstract bool CompileAsOldSyntax { get; }
		public abstract CLRSupportType CLRSupport { get; }

		public Project Project
		{
			get { return _Project; }
		}
	}
}
