namespace DevExpress.ZenmeRix.VCProjectInfo
{
	/// <summary>
	/// A file of a C++ project with the defines and include folders its own settings add.
	/// </summary>
	public class VCFileInfo
	{
		string _FullPath;
		string[] _PreprocessorDefinitions;
		string[] _AdditionalIncludeDirectories;

		public VCFileInfo(string fullPath, string[] preprocessorDefinitions, string[] additionalIncludeDirectories)
		{
			_FullPath = fullPath;
			_PreprocessorDefinitions = preprocessorDefinitions;
			_AdditionalIncludeDirectories = additionalIncludeDirectories;
		}

		public string FullPath
		{
			get { return _FullPath; }
		}
		public string[] PreprocessorDefinitions
		{
			get { return _PreprocessorDefinitions; }
		}
		public string[] AdditionalIncludeDirectories
		{
			get { return _AdditionalIncludeDirectories; }
		}
	}
}
