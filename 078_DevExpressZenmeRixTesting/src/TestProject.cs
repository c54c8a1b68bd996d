/*
 * Creates a project inside a TestSolution and fills it with files and references. The constructor
 * extracts the language's embedded project template to a temporary file, picks a name from the
 * solution's project counter, deletes any existing folder of that name, and adds the project from
 * the template. The temporary template file is passed to FileCleanUpHelper. AddFile writes text
 * beside the project file and adds it through AddFromFileCopy, which reuses an existing item of
 * the same name.
 */
using System;
using System.IO;
using System.Reflection;
using EnvDTE;
using VSLangProj;
using DevExpress.SolriNex.Core;

namespace DevExpress.ZenmeRix.Testing {
	using SolriNex = DevExpress.SolriNex.Core.SolriNex;
	public class TestProject {
		private Project m_Project;
    private int g_Counter = 1;
    private string _SolutionName = string.Empty;

    internal TestProject(TestSolution solution, Language language) :
      this(solution,language,null) {
    }

    internal TestProject(TestSolution solution, Language language, string name) {
			//Get the Template project File
			string templateFile = ExtractProjectTemplateFile(language);

      // The counter is read before incrementing, and _SolutionName is still empty here, so the
      // first unnamed project in a solution is named NewProject0; the counter also advances when
      // an explicit name is given.
      g_Counter = solution.ProjectCount;
      //generate a nice project name to use
      string prjName = name;
     	if (prjName == null || prjName.Length == 0)
				 prjName = GetNextProjectName();
      solution.ProjectCount += 1;

			// Create the destination path for the project folder
			string prjDestPath = solution.DirectoryPath;
			// An existing folder with this name is deleted with all its contents before
			// AddFromTemplate uses the location.
			string destination = Path.Combine(prjDestPath,prjName);
      if (destination != null)
        if (destination != string.Empty)
          if (Directory.Exists(destination))
            Directory.Delete(destination, true);

			// Create the project from the project template file 
      // like "NewProject.csproj"
			this.m_Project = solution.Solution.AddFromTemplate(templateFile, 
				destination,prjName,false);
      _SolutionName = solution.DefaultName;
      FileCleanUpHelper.AddFile(templateFile);
		}
		
		
		private static string ExtractProjectTemplateFile(Language language) {
			//the type of project file for this language ... like "csproj" for C#
			string projectExt = GetProjectExtFromLanguageID(language);
			// GetTempFileName creates an empty file; it is deleted and only its name kept with the
			// project extension, e.g. tmp1A.tmp becomes tmp1A.csproj.
			string projectDestFile = Path.GetTempFileName();
      if (File.Exists(projectDestFile))
        File.Delete(projectDestFile);
			projectDestFile = Path.ChangeExtension(projectDestFile, projectExt);

			//Get the current assembly to get the templates from
			Assembly assembly = Assembly.GetExecutingAssembly();

			// Resource name built from version and language name, e.g. VS2005 with CSharp gives
			// DevExpress.ZenmeRix.Testing.Templates._8._0.CSharp.Project; XAML switches to the
			// CSharp template while ASP keeps its own name.
			string manifestStream = string.Format(
				@"DevExpress.ZenmeRix.Testing.Templates.{0}.{1}.Project",
					GetVisualStudioVersion(),
					language);
			if (language == Language.XAML)
			    manifestStream = string.Format(@"DevExpress.ZenmeRix.Testing.Templates.{0}.{1}.Project", 
                    GetVisualStudioVersion(), Language.CSharp);


			//Now write this resource to the project file
			using (Stream res = assembly.GetManifestResourceStream(manifestStream)) {
				//read the resource and copy it out
				int resLen = (int)res.Length;

				// The whole resource is copied into the temporary file through one buffer.
				byte[] buffer = new byte[resLen];
				res.Read(buffer, 0, resLen);

				//write the file to the projectDestFile and close the stream
				using (FileStream fileWrite =
					new FileStream(projectDestFile, FileMode.Create, FileAccess.Write)) {
					fileWrite.Write(buffer, 0, resLen);
					fileWrite.Flush();
				}
			}
			return projectDestFile;
		}
		
		/// <summary>
		/// Versions outside VS2002 to VS2008 give an empty string, leaving an empty segment in the
		/// resource name.
		/// </summary>
		private static string GetVisualStudioVersion() {
			string result = string.Empty;
			switch (SolriNex.VSSettings.VisualStudioVersion) {
				case VisualStudioVersion.VS2002: result = @"_7._0"; break;
				case VisualStudioVersion.VS2003: result = @"_7._1"; break;
				case VisualStudioVersion.VS2005: result = @"_8._0"; break;
				case VisualStudioVersion.VS2008: result = @"_9._0"; break;
			}
			return result;
		}
		

		/// <summary>
		/// ASP and XAML projects use the C# project extension; Unspecified gives an empty
		/// extension.
		/// </summary>
		private static string GetProjectExtFromLanguageID(Language language) {
			//return the project file extension for the language
			switch (language) {
				case Language.CSharp: return ".csproj";
				case Language.Basic: return ".vbproj";
				case Language.CPlusPlus: return ".vcproj";
				case Language.ManagedCPlusPlus: return ".vcproj";
				case Language.ASP: return ".csproj";
				case Language.XAML: return ".csproj";
			}
			return string.Empty;
		}
    
    /// <summary>
    /// Appends the counter and SolutionName, which stays empty until the constructor has added the
    /// project.
    /// </summary>
    private string GetNextProjectName() 
    {
      return @"NewProject" + this.g_Counter + this.SolutionName;
    }
        
		/// <summary>
		/// Returns an item whose name equals the file name, or a child of an item whose name begins
		/// the file name (for Form1.resx, the children of an item named Form1 are checked). Only if
		/// neither is found is the file copied into the project.
		/// </summary>
		public ProjectItem AddFromFileCopy(string filePath)
		{
			string fileName = Path.GetFileName(filePath);
			// Check for existing project item
			foreach (ProjectItem curPrjItem in m_Project.ProjectItems)
			{
        if (curPrjItem.Name == fileName)
          return curPrjItem;
        if (fileName.StartsWith(curPrjItem.Name))
  				foreach(ProjectItem curChildItem in curPrjItem.ProjectItems)
	  				if(curChildItem.Name == fileName)
		  				return curChildItem;
			}
			return m_Project.ProjectItems.AddFromFileCopy(filePath);
		}

		/// <summary>
		/// Acts only when the project's automation object is a VSProject; other project kinds get
		/// no reference and no error.
		/// </summary>
		public void AddReference(string reference)
		{
			VSProject prj = this.m_Project.Object as VSProject;
			if (prj != null)
				prj.References.Add(reference);
		}
		
		/// <summary>
		/// Uses FileMode.OpenOrCreate, which opens an existing file without truncating it.
		/// </summary>
		public void AddFile(string fileName, string[] strings) {
      AddFile(fileName, strings, FileMode.OpenOrCreate);
		}

    /// <summary>
    /// Returns null without writing when there is no project, no file name or no project directory.
    /// The file is created beside the project file; with null or empty strings it is opened and
    /// closed but not added. Null or empty entries are skipped and the rest written with no
    /// separators, so a, null, b writes ab.
    /// </summary>
    public ProjectItem AddFile(string fileName, string[] strings, FileMode fileMode) {
			if (this.m_Project == null)
				return null;
			if (fileName == null || fileName == string.Empty)
				return null;
			if (FullName == null || FullName == string.Empty)
				return null;

			string directory = Path.GetDirectoryName(FullName);
			if (directory == null || directory == string.Empty)
				return null;

			string toAdd = Path.Combine(directory, fileName);

			FileStream stream = new FileStream(toAdd, fileMode);

			if (strings == null || strings.Length == 0) {
				stream.Close();
				return null;
			}
			
			StreamWriter writer = new StreamWriter(stream);
			string str = string.Empty;
			for (int i = 0; i < strings.Length; i++) {
				str = strings[i];
				if (str == null || str == string.Empty)
					continue;

				writer.Write(str);
			}
			writer.Close();
			stream.Close();
			return AddFromFileCopy(toAdd);
		}

		/// <summary>
		/// Path of the project file, or null when no project exists.
		/// </summary>
		public string FullName {
			get {
				if (this.m_Project == null)
					return null;
				return this.m_Project.FileName;
			}
		}

		public Project Project {
			get { return this.m_Project; }
		}

    /// <summary>
    /// Never null; empty until the constructor copies the solution's DefaultName.
    /// </summary>
    private string SolutionName {
      get {
        if (_SolutionName == null)
          return string.Empty;
        return _SolutionName;
      }
    }
  }
}
