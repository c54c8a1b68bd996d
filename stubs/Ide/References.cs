// IDE stand-in (stubs/Ide): a project's language object (VSLangProj's VSProject, a project's Object) and its assembly
// references: those its project file lists, where the project has one, else the framework assemblies of the running
// runtime that a new project of the host's languages references (mscorlib among them, as the IDE lists it). Throws NotSupportedException only in the members that no caller of this
// tree calls (web references, building, imports' editing, events).
namespace IdeStandIn {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Text;
	using System.Xml;
	using EnvDTE;
	using VSLangProj;

	public class VSProjectObject : VSProject {
		static readonly string[] DefaultReferences = { "mscorlib", "System", "System.Core", "System.Xml" };
		ProjectObject _Project;
		ReferencesObject _References;

		public VSProjectObject(ProjectObject project) {
			_Project = project;
			_References = new ReferencesObject(project);
			foreach (string name in File.Exists(project.FullName) ? ReferencesOf(project.FullName) : DefaultReferences)
				_References.Add(name);
		}
		/// <summary>The references of a project file, as the IDE loads them: mscorlib, then each Reference item, by its
		/// hint path (from the project's folder) where it gives one, else by its assembly's name.</summary>
		static IEnumerable<string> ReferencesOf(string projectFile) {
			yield return "mscorlib";
			XmlDocument document = new XmlDocument();
			document.Load(projectFile);
			foreach (XmlElement reference in document.GetElementsByTagName("Reference")) {
				XmlNodeList hintPath = reference.GetElementsByTagName("HintPath");
				if (hintPath.Count > 0)
					yield return Path.Combine(Path.GetDirectoryName(projectFile), hintPath[0].InnerText.Replace('\\', Path.DirectorySeparatorChar));
				else
					yield return reference.GetAttribute("Include").Split(',')[0].Trim();
			}
		}
		public References References { get { return _References; } }
		public BuildManager BuildManager { get { throw new NotSupportedException(); } }
		public DTE DTE { get { return _Project.DTE; } }
		public Project Project { get { return _Project; } }
		public ProjectItem WebReferencesFolder { get { return null; } }
		public string TemplatePath { get { throw new NotSupportedException(); } }
		public bool WorkOffline { get { return false; } set { } }
		/// <summary>A C# project has no project-wide imports.</summary>
		public Imports Imports { get { return null; } }
		public VSProjectEvents Events { get { throw new NotSupportedException(); } }
		public ProjectItem CreateWebReferencesFolder() { throw new NotSupportedException(); }
		public ProjectItem AddWebReference(string bstrUrl) { throw new NotSupportedException(); }
		public void Refresh() { }
		public void CopyProject(string bstrDestFolder, string bstrDestUNCPath, prjCopyProjectOption copyProjectOption, string bstrUsername, string bstrPassword) { throw new NotSupportedException(); }
		public void Exec(prjExecCommand command, int bSuppressUI, object varIn, out object pVarOut) { throw new NotSupportedException(); }
		public void GenerateKeyPairFiles(string strPublicPrivateFile, string strPublicOnlyFile = "0") { throw new NotSupportedException(); }
		public string GetUniqueFilename(object pDispatch, string bstrRoot, string bstrDesiredExt) { throw new NotSupportedException(); }
	}

	public class ReferencesObject : References {
		ProjectObject _Project;
		List<ReferenceObject> _Items = new List<ReferenceObject>();

		public ReferencesObject(ProjectObject project) {
			_Project = project;
		}
		internal void Remove(ReferenceObject reference) { _Items.Remove(reference); }

		public Reference Item(object index) {
			if (index is int)
				return _Items[(int)index - 1];
			foreach (ReferenceObject reference in _Items)
				if (String.Equals(reference.Name, Convert.ToString(index), StringComparison.OrdinalIgnoreCase))
					return reference;
			throw new ArgumentException("No reference " + index);
		}
		public IEnumerator GetEnumerator() { return _Items.GetEnumerator(); }
		public Reference Find(string bstrIdentity) {
			foreach (ReferenceObject reference in _Items)
				if (String.Equals(reference.Identity, bstrIdentity, StringComparison.OrdinalIgnoreCase))
					return reference;
			return null;
		}
		/// <summary>
		/// Adds the assembly of the path, or of the framework's name ("System.Xml"), and gives its reference (the one
		/// there already for the same assembly).
		/// </summary>
		public Reference Add(string bstrPath) {
			string path = File.Exists(bstrPath) ? Path.GetFullPath(bstrPath) : Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), bstrPath + ".dll");
			AssemblyName name = AssemblyName.GetAssemblyName(path);
			Reference existing = Find(name.Name);
			if (existing != null)
				return existing;
			ReferenceObject reference = new ReferenceObject(this, name, path);
			_Items.Add(reference);
			return reference;
		}
		public Reference AddActiveX(string bstrTypeLibGuid, int lMajorVer = 0, int lMinorVer = 0, int lLocaleId = 0, string bstrWrapperTool = "") { throw new NotSupportedException(); }
		public Reference AddProject(Project pProject) { throw new NotSupportedException(); }
		public DTE DTE { get { return _Project.DTE; } }
		public object Parent { get { return _Project.Object; } }
		public Project ContainingProject { get { return _Project; } }
		public int Count { get { return _Items.Count; } }
	}

	public class ReferenceObject : Reference {
		ReferencesObject _Collection;
		AssemblyName _Name;
		string _Path;

		public ReferenceObject(ReferencesObject collection, AssemblyName name, string path) {
			_Collection = collection;
			_Name = name;
			_Path = path;
		}
		public void Remove() { _Collection.Remove(this); }
		public DTE DTE { get { return _Collection.DTE; } }
		public References Collection { get { return _Collection; } }
		public Project ContainingProject { get { return _Collection.ContainingProject; } }
		public prjReferenceType Type { get { return prjReferenceType.prjReferenceTypeAssembly; } }
		public string Identity { get { return _Name.Name; } }
		public string Path { get { return _Path; } }
		public string Name { get { return _Name.Name; } }
		public string Culture { get { return _Name.CultureInfo.Name; } }
		public int MajorVersion { get { return _Name.Version.Major; } }
		public int MinorVersion { get { return _Name.Version.Minor; } }
		public int RevisionNumber { get { return _Name.Version.Revision; } }
		public int BuildNumber { get { return _Name.Version.Build; } }
		public string Version { get { return _Name.Version.ToString(); } }
		public bool StrongName { get { return PublicKeyToken.Length > 0; } }
		/// <summary>The token in hexadecimal digits, empty for an assembly without a strong name.</summary>
		public string PublicKeyToken {
			get {
				StringBuilder result = new StringBuilder();
				foreach (byte b in _Name.GetPublicKeyToken() ?? new byte[0])
					result.Append(b.ToString("X2"));
				return result.ToString();
			}
		}
		/// <summary>The assembly file's description, its version resource's, as the IDE shows a reference's.</summary>
		public string Description { get { return System.Diagnostics.FileVersionInfo.GetVersionInfo(_Path).FileDescription ?? String.Empty; } }
		public Project SourceProject { get { return null; } }
		public bool CopyLocal { get { return false; } set { } }
		public object get_Extender(string ExtenderName) { throw new NotSupportedException(); }
		public object ExtenderNames { get { return new object[0]; } }
		public string ExtenderCATID { get { throw new NotSupportedException(); } }
	}
}
