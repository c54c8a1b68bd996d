// IDE stand-in (stubs/Ide): the automation model's solution (the IDE's Solution2): one project holding the files
// given on the command line, and the files added to it, from an item template of ItemTemplates too. Throws
// NotSupportedException only in the members that no caller of this tree calls (project templates, adding and removing
// projects and items, extenders, globals); its build and a project's one configuration are Build.cs's. The stand-in has no code model, so a file's FileCodeModel
// and a project's CodeModel are null, as they are in the IDE for files without one.
namespace IdeStandIn {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Xml;
	using EnvDTE;

	public class SolutionObject : Solution, EnvDTE80.Solution2 {
		DteObject _Dte;
		List<ProjectObject> _Projects = new List<ProjectObject>();
		string _FullName = String.Empty;
		SolutionBuildObject _Build;

		public SolutionObject(DteObject dte) {
			_Dte = dte;
		}
		internal List<ProjectObject> ProjectList { get { return _Projects; } }

		/// <summary>Opens a solution of one project, named after projectFile, holding files.</summary>
		internal void OpenProject(string projectFile, IEnumerable<string> files) {
			_FullName = Path.ChangeExtension(Path.GetFullPath(projectFile), ".sln");
			ProjectObject project = new ProjectObject(_Dte, this, Path.GetFullPath(projectFile));
			foreach (string file in files)
				project.Items.Add(new ProjectItemObject(_Dte, project, Path.GetFullPath(file)));
			_Projects.Add(project);
		}

		public Project Item(object index) {
			if (index is int)
				return _Projects[(int)index - 1];
			foreach (ProjectObject project in _Projects)
				if (project.UniqueName == Convert.ToString(index) || project.Name == Convert.ToString(index))
					return project;
			throw new ArgumentException("No project " + index);
		}
		public IEnumerator GetEnumerator() { return _Projects.GetEnumerator(); }
		public void SaveAs(string FileName) { throw new NotSupportedException(); }
		public Project AddFromTemplate(string FileName, string Destination, string ProjectName, bool Exclusive = false) { throw new NotSupportedException(); }
		public Project AddFromFile(string FileName, bool Exclusive = false) { throw new NotSupportedException(); }
		public void Open(string FileName) { throw new NotSupportedException(); }
		public void Close(bool SaveFirst = false) {
			_Dte.DocumentsObject.CloseAll(SaveFirst ? vsSaveChanges.vsSaveChangesYes : vsSaveChanges.vsSaveChangesNo);
			_Projects.Clear();
			_FullName = String.Empty;
		}
		public void Remove(Project proj) { throw new NotSupportedException(); }
		public void Create(string Destination, string Name) { throw new NotSupportedException(); }
		public string ProjectItemsTemplatePath(string ProjectKind) { throw new NotSupportedException(); }
		public ProjectItem FindProjectItem(string FileName) {
			foreach (ProjectObject project in _Projects)
				foreach (ProjectItemObject item in project.Items)
					if (String.Equals(item.FullPath, Path.GetFullPath(FileName), StringComparison.OrdinalIgnoreCase) || String.Equals(item.Name, FileName, StringComparison.OrdinalIgnoreCase))
						return item;
			return null;
		}
		public DTE DTE { get { return _Dte; } }
		public DTE Parent { get { return _Dte; } }
		public int Count { get { return _Projects.Count; } }
		public string FileName { get { return _FullName; } }
		/// <summary>The solution's property that the code issues' scopes read: its name, after its file's.</summary>
		public Properties Properties {
			get {
				PropertiesObject result = new PropertiesObject(_Dte, this);
				result.Add("Name", Path.GetFileNameWithoutExtension(_FullName));
				return result;
			}
		}
		public bool IsDirty { get; set; }
		public string FullName { get { return _FullName; } }
		public bool Saved { get { return !IsDirty; } set { IsDirty = !value; } }
		public Globals Globals { get { throw new NotSupportedException(); } }
		public AddIns AddIns { get { throw new NotSupportedException(); } }
		public object get_Extender(string ExtenderName) { throw new NotSupportedException(); }
		public object ExtenderNames { get { return new object[0]; } }
		public string ExtenderCATID { get { throw new NotSupportedException(); } }
		public bool IsOpen { get { return _Projects.Count > 0; } }
		/// <summary>The solution's build (Build.cs).</summary>
		public SolutionBuild SolutionBuild { get { return _Build ?? (_Build = new SolutionBuildObject(_Dte, this)); } }
		public Projects Projects { get { return new ProjectsObject(_Dte, this); } }
		public string get_TemplatePath(string ProjectType) { throw new NotSupportedException(); }
		public Project AddSolutionFolder(string Name) { throw new NotSupportedException(); }
		public string GetProjectTemplate(string TemplateName, string Language) { throw new NotSupportedException(); }
		/// <summary>The .vstemplate of the language's item template, in the stand-in's ItemTemplates folder (laid out as
		/// the IDE unpacks its templates: a folder named after the template's zip).</summary>
		public string GetProjectItemTemplate(string TemplateName, string Language) {
			string folder = Path.Combine(Path.GetDirectoryName(new Uri(typeof(SolutionObject).Assembly.CodeBase).LocalPath), "ItemTemplates", Language, TemplateName);
			return Path.Combine(folder, Path.ChangeExtension(TemplateName, ".vstemplate"));
		}
	}

	public class ProjectsObject : Projects {
		DteObject _Dte;
		SolutionObject _Solution;
		public ProjectsObject(DteObject dte, SolutionObject solution) {
			_Dte = dte;
			_Solution = solution;
		}
		public Project Item(object index) { return _Solution.Item(index); }
		public IEnumerator GetEnumerator() { return _Solution.GetEnumerator(); }
		public DTE Parent { get { return _Dte; } }
		public int Count { get { return _Solution.Count; } }
		public DTE DTE { get { return _Dte; } }
		public Properties Properties { get { throw new NotSupportedException(); } }
		public string Kind { get { return Constants.vsProjectsKindSolution; } }
	}

	public class ProjectObject : Project {
		DteObject _Dte;
		SolutionObject _Solution;
		string _FullName;
		internal List<ProjectItemObject> Items = new List<ProjectItemObject>();
		VSProjectObject _Object;

		public ProjectObject(DteObject dte, SolutionObject solution, string fullName) {
			_Dte = dte;
			_Solution = solution;
			_FullName = fullName;
		}

		public void SaveAs(string NewFileName) { throw new NotSupportedException(); }
		public void Save(string FileName = "") {
			foreach (ProjectItemObject item in Items)
				item.Save(String.Empty);
		}
		public void Delete() { throw new NotSupportedException(); }
		public string Name { get { return Path.GetFileNameWithoutExtension(_FullName); } set { throw new NotSupportedException(); } }
		public string FileName { get { return _FullName; } }
		public bool IsDirty { get; set; }
		public Projects Collection { get { return _Solution.Projects; } }
		public DTE DTE { get { return _Dte; } }
		/// <summary>The project kind of the IDE's C# or Basic projects, after the project file's extension.</summary>
		public string Kind {
			get {
				if (String.Equals(Path.GetExtension(_FullName), ".vbproj", StringComparison.OrdinalIgnoreCase))
					return "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}";
				return "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
			}
		}
		public ProjectItems ProjectItems { get { return new ProjectItemsObject(_Dte, this, this, Items); } }
		/// <summary>The project's properties that the loader reads: its assembly name and root namespace, after its file's
		/// name; a Basic project's options as the IDE sets them for a new one (Option Strict Off, Option Infer On).</summary>
		public Properties Properties {
			get {
				PropertiesObject result = new PropertiesObject(_Dte, this);
				result.Add("AssemblyName", Name);
				result.Add("RootNamespace", Name);
				result.Add("OutputFileName", Name + ".dll");
				if (Kind == "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}") {
					result.Add("OptionStrict", VSLangProj.prjOptionStrict.prjOptionStrictOff);
					result.Add("OptionInfer", 1);
				}
				return result;
			}
		}
		public string UniqueName { get { return Path.GetFileName(_FullName); } }
		/// <summary>The language's project object, with the project's assembly references.</summary>
		public object Object { get { return _Object ?? (_Object = new VSProjectObject(this)); } }
		public object get_Extender(string ExtenderName) { throw new NotSupportedException(); }
		public object ExtenderNames { get { return new object[0]; } }
		public string ExtenderCATID { get { throw new NotSupportedException(); } }
		public string FullName { get { return _FullName; } }
		public bool Saved { get { return !IsDirty; } set { IsDirty = !value; } }
		/// <summary>The project's one configuration, Debug (Build.cs).</summary>
		public ConfigurationManager ConfigurationManager { get { return new ConfigurationManagerObject(this); } }
		/// <summary>The folder the project builds into: its file's OutputPath, else bin\Debug\, as a new project's.</summary>
		internal string OutputPath {
			get {
				if (File.Exists(_FullName)) {
					XmlDocument document = new XmlDocument();
					document.Load(_FullName);
					XmlNodeList paths = document.GetElementsByTagName("OutputPath");
					if (paths.Count > 0)
						return paths[0].InnerText;
				}
				return @"bin\Debug\";
			}
		}
		internal string OutputFile { get { return Path.Combine(Path.GetDirectoryName(_FullName), OutputPath.Replace('\\', Path.DirectorySeparatorChar), Name + ".dll"); } }
		public Globals Globals { get { throw new NotSupportedException(); } }
		public ProjectItem ParentProjectItem { get { return null; } }
		public CodeModel CodeModel { get { return null; } }
	}

	public class ProjectItemsObject : ProjectItems {
		DteObject _Dte;
		object _Parent;
		ProjectObject _Project;
		List<ProjectItemObject> _Items;
		public ProjectItemsObject(DteObject dte, object parent, ProjectObject project, List<ProjectItemObject> items) {
			_Dte = dte;
			_Parent = parent;
			_Project = project;
			_Items = items;
		}
		public ProjectItem Item(object index) {
			if (index is int)
				return _Items[(int)index - 1];
			foreach (ProjectItemObject item in _Items)
				if (String.Equals(item.Name, Convert.ToString(index), StringComparison.OrdinalIgnoreCase))
					return item;
			throw new ArgumentException("No project item " + index);
		}
		public IEnumerator GetEnumerator() { return _Items.GetEnumerator(); }
		public ProjectItem AddFromFile(string FileName) {
			ProjectItemObject item = new ProjectItemObject(_Dte, _Project, Path.GetFullPath(FileName));
			_Items.Add(item);
			_Dte.EventsObject.ProjectItems.RaiseAdded(item);
			return item;
		}
		/// <summary>Adds the items of the template (its .vstemplate) under the name given, in the project's folder, and
		/// gives null, as the IDE does for an item of a C# or Basic project (its caller looks the item up).</summary>
		public ProjectItem AddFromTemplate(string FileName, string Name) {
			XmlDocument template = new XmlDocument();
			template.Load(FileName);
			foreach (XmlElement item in template.GetElementsByTagName("ProjectItem")) {
				string path = Path.Combine(Path.GetDirectoryName(_Project.FullName), item.GetAttribute("TargetFileName").Replace("$fileinputname$", Path.GetFileNameWithoutExtension(Name)));
				File.Copy(Path.Combine(Path.GetDirectoryName(FileName), item.InnerText), path);
				ProjectItemObject added = (ProjectItemObject)AddFromFile(path);
				added.CustomTool = item.GetAttribute("CustomTool");
				new VSProjectItemObject(added).RunCustomTool();
			}
			return null;
		}
		public ProjectItem AddFromDirectory(string Directory) { throw new NotSupportedException(); }
		public ProjectItem AddFolder(string Name, string Kind = "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}") { throw new NotSupportedException(); }
		public ProjectItem AddFromFileCopy(string FilePath) { throw new NotSupportedException(); }
		public object Parent { get { return _Parent; } }
		public int Count { get { return _Items.Count; } }
		public DTE DTE { get { return _Dte; } }
		public string Kind { get { return Constants.vsProjectItemsKindSolutionItems; } }
		public Project ContainingProject { get { return _Project; } }
	}

	public class ProjectItemObject : ProjectItem {
		DteObject _Dte;
		ProjectObject _Project;
		string _FullPath;
		public ProjectItemObject(DteObject dte, ProjectObject project, string fullPath) {
			_Dte = dte;
			_Project = project;
			_FullPath = fullPath;
		}
		internal string FullPath { get { return _FullPath; } }
		/// <summary>The custom tool that makes the item's generated file (CustomTool.cs), none unless a template names one.</summary>
		internal string CustomTool = String.Empty;
		DocumentObject OpenDocument { get { return _Dte.FindDocument(_FullPath); } }

		public bool SaveAs(string NewFileName) { throw new NotSupportedException(); }
		/// <summary>Opens the file in a text window (every view kind is the text view here).</summary>
		public Window Open(string ViewKind = "{00000000-0000-0000-0000-000000000000}") { return _Dte.OpenDocument(_FullPath).Window; }
		public void Remove() { throw new NotSupportedException(); }
		public void ExpandView() { }
		public void Save(string FileName = "") {
			if (OpenDocument != null)
				OpenDocument.Save(FileName);
		}
		public void Delete() { throw new NotSupportedException(); }
		public bool IsDirty { get { return OpenDocument != null && !OpenDocument.Saved; } set { } }
		public string get_FileNames(short index) { return _FullPath; }
		public short FileCount { get { return 1; } }
		/// <summary>Renames the file on disk, in the project and in its open document, then tells of it, as the IDE does.</summary>
		public string Name {
			get { return Path.GetFileName(_FullPath); }
			set {
				string oldName = Name;
				string newPath = Path.Combine(Path.GetDirectoryName(_FullPath), value);
				DocumentObject document = OpenDocument;
				File.Move(_FullPath, newPath);
				_FullPath = newPath;
				if (document != null)
					document.Rename(newPath);
				_Dte.EventsObject.ProjectItems.RaiseRenamed(this, oldName);
			}
		}
		public ProjectItems Collection { get { return _Project.ProjectItems; } }
		public Properties Properties { get { return PropertiesObject.ForFile(_Dte, this, _FullPath); } }
		public DTE DTE { get { return _Dte; } }
		public string Kind { get { return Constants.vsProjectItemKindPhysicalFile; } }
		public ProjectItems ProjectItems { get { return new ProjectItemsObject(_Dte, this, _Project, new List<ProjectItemObject>()); } }
		public bool get_IsOpen(string ViewKind = "{FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF}") { return OpenDocument != null; }
		public object Object { get { return new VSProjectItemObject(this); } }
		public object get_Extender(string ExtenderName) { throw new NotSupportedException(); }
		public object ExtenderNames { get { return new object[0]; } }
		public string ExtenderCATID { get { throw new NotSupportedException(); } }
		public bool Saved { get { return !IsDirty; } set { } }
		public ConfigurationManager ConfigurationManager { get { throw new NotSupportedException(); } }
		public FileCodeModel FileCodeModel { get { return null; } }
		public Document Document { get { return OpenDocument; } }
		public Project SubProject { get { return null; } }
		public Project ContainingProject { get { return _Project; } }
	}
}
