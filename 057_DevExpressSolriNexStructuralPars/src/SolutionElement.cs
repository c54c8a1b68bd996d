/*
 * Models an open solution as a tree node whose direct children are project elements, with two
 * case-insensitive lookup tables, one by short name and one by full name, kept in step with that
 * node list. Loading starts the shared parse worker thread, attaches the solution to the assembly
 * reference manager and adds each DTE project. The first project added creates a files cache that
 * every later project shares and that is loaded from and saved to disk. Symbol sync records the
 * ASP base class names each project lacks, then swaps in a declaration found in another project.
 * Closing reverses loading and removes projects from last to first.
 */
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Diagnostics.Parser;
using DevExpress.ZenmeRix.MetaData;
using EnvDTE;
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using VSLangProj;

namespace DevExpress.SolriNex.StructuralParser {
	public class SolutionElement : PathElement, ISolutionElement {
		#region Constructor(s)
		public SolutionElement()
			: this(string.Empty) {
		}
		#endregion
		#region Fields
		/// <summary>
		/// Shared by every project: the first project added creates it, and each later project
		/// receives the same instance.
		/// </summary>
		private FilesCacheBase _FilesCache;
		/// <summary>
		/// Built lazily by the ResolvingCache property; setting it to null makes the next access
		/// build a new one.
		/// </summary>
		private ResolvingCache _ResolvingCache;
		/// <summary>
		/// Keys compare case-insensitively under the current culture, so "App" and "app" collide;
		/// AddProject, RemoveProject and RenameProject update this table together with the
		/// full-name table and the node list.
		/// </summary>
		private Hashtable _ProjectsHashByName = new Hashtable(StringComparer.CurrentCultureIgnoreCase);
		private Hashtable _ProjectsHashByFullName = new Hashtable(StringComparer.CurrentCultureIgnoreCase);
		private bool _IsEmpty = true;

		/// <summary>
		/// Maps an ASP base class name to the list of projects that use it without holding its
		/// declaration; created on the first call to AddProjectWithAspClasses.
		/// </summary>
		private Hashtable _AspClasses;
		#endregion

		/// <summary>
		/// A null name becomes empty, so SetFilePath never receives null.
		/// </summary>
		public SolutionElement(string name) {
			_Name = name;
			if (_Name == null)
				_Name = string.Empty;
			SetFilePath(_Name);
		}

		/// <summary>
		/// Points each listed project's symbol entry for the name at the found element and drops
		/// the name from its AspBaseClasses, so the class no longer counts as pending there.
		/// Projects without a source model are skipped.
		/// </summary>
		private void ReplaceAspClasses(List<ProjectElement> projectsWithAspClass, object element, string aspClassName) {
			if (projectsWithAspClass == null || element == null)
				return;

			ProjectSourceModelCache cache;
			foreach (ProjectElement projElement in projectsWithAspClass) {
				cache = projElement.SourceModel;
				if (cache != null) {
					cache.ProjectSymbols[aspClassName] = element;
					cache.AspBaseClasses.Remove(aspClassName);
				}
			}
		}

		/// <summary>
		/// Resolves pending names from proj's own symbols, skipping names proj is itself listed
		/// under. Example: _AspClasses["Page1"] = [A, B] and C declares Page1, so A and B get C's
		/// element and "Page1" leaves the table.
		/// </summary>
		private void FindAspClassFullDeclaration(ProjectElement proj) {
			if (proj == null)
				return;

			if (_AspClasses == null || _AspClasses.Count == 0)
				return;

			List<string> toRemove = new List<string>();
			List<ProjectElement> projectsWithClass;
			object rightElement;
			foreach(string aspClassName in _AspClasses.Keys) {
				if (string.IsNullOrEmpty(aspClassName))
					continue;

				projectsWithClass = _AspClasses[aspClassName] as List<ProjectElement>;
				if (projectsWithClass != null && !projectsWithClass.Contains(proj)) {
					rightElement = proj.SourceModel.ProjectSymbols[aspClassName];
					if (rightElement != null) {
						ReplaceAspClasses(projectsWithClass, rightElement, aspClassName);
						toRemove.Add(aspClassName);
					}
				}
			}

			// Removal waits until enumeration of Keys has ended, because changing a Hashtable
			// while enumerating it makes the enumerator throw.
			foreach(string key in toRemove)
				_AspClasses.Remove(key);
		}

		/// <summary>
		/// Tries each project as the declarer; the first project in array order whose symbols hold
		/// a name resolves it.
		/// </summary>
		private void SyncAspClassesIfNeeded(object[] projects) {
			if (projects == null || projects.Length == 0)
				return;

			int n = projects.Length;
			for (int i = 0; i < n; i++) {
				ProjectElement proj = projects[i] as ProjectElement;
				if (proj != null)
					FindAspClassFullDeclaration(proj);
			}
		}

		private void AddProjectWithAspClasses(ProjectElement project, ICollection aspClassesNames) {
			if (project == null || aspClassesNames == null)
				return;

			if (_AspClasses == null)
				_AspClasses = new Hashtable();

			List<ProjectElement> readyToUse;
			List<ProjectElement> notUsed;
			// An existing name gets this project appended to its list; a new name starts a
			// one-element list.
			foreach (string name in aspClassesNames) {
				if (string.IsNullOrEmpty(name))
					continue;

				if (_AspClasses.ContainsKey(name)) {
					readyToUse = _AspClasses[name] as List<ProjectElement>;
					if (readyToUse != null)
						readyToUse.Add(project);
				} else {
					notUsed = new List<ProjectElement>();
					notUsed.Add(project);
					_AspClasses.Add(name, notUsed);
				}
			}
		}

		/// <summary>
		/// Rebuilds the process-wide assembly reference manager's data.
		/// </summary>
		private void InvalidateAssemblyMetaData() {
			AssemblyReferenceManager.Instance.Rebuild();
		}

		private void InvalidateProjectCaches() {
			NodeList projects = ProjectElements;
			if (projects == null)
				return;

			int n = projects.Count;
			for (int i = 0; i < n; i++) {
				ProjectElement proj = projects[i] as ProjectElement;
				if (proj != null)
					proj.RebuildSourceModelCache();
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SyncProjectSymbols() {
			object[] projects = ProjectElements.ToArray();
			int n = projects.Length;
			for (int i = 0; i < n; i++) {
				ProjectElement proj = projects[i] as ProjectElement;
				if (proj == null)
					continue;

				ProjectSourceModelCache sm = proj.SourceModel;
				if (sm != null) {
					sm.SyncProjectSymbols();

					ICollection aspClassNames = sm.AspBaseClassesNames;
					if (aspClassNames != null)
						AddProjectWithAspClasses(proj, aspClassNames);
				}
			}

			SyncAspClassesIfNeeded(projects);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void DisableProjectSymbolsSync() {
			object[] projects = ProjectElements.ToArray();
			int n = projects.Length;
			for (int i = 0; i < n; i++) {
				ProjectElement proj = projects[i] as ProjectElement;
				if (proj != null)
					proj.SourceModel.DisableSymbolsSync();
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void EnableProjectSymbolsSync() {
			object[] projects = ProjectElements.ToArray();
			int n = projects.Length;
			for (int i = 0; i < n; i++) {
				ProjectElement proj = projects[i] as ProjectElement;
				if (proj != null)
					proj.SourceModel.EnableSymbolsSync();
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void LoadParsedFilesCache() {
			if (_FilesCache == null)
				return;
			try {
				_FilesCache.DeserializeCache();
			} catch(Exception exc) {
				Log.SendException("Exception during cache loading " , exc);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SaveParsedFilesCache() {
			if (_FilesCache == null)
				return;
			try {
				_FilesCache.SerializeCache();
			} catch (Exception exc) {
				Log.SendException("Exception during cache saving ", exc);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void LoadSolution(Solution solution) {
			if (solution == null || !solution.IsOpen)
				return;

			ParseWorkerThread.Start();
			ParseWorkerThread.Instance.Finished += ehParseThreadFinished;
			AssemblyReferenceManager.Instance.SetParentSolution(this);

			ArrayList projects = EnvDTEUtils.GetProjects(solution);
			if (projects == null || projects.Count == 0)
				return;

			int n = projects.Count;
			for (int i = 0; i < n; i++) {
				Project project = projects[i] as Project;
				if (project != null)
					AddProject(project);
			}
		}

		/// <summary>
		/// Each time the parse thread finishes, every scope is cleared.
		/// </summary>
		private void ehParseThreadFinished(object sender, EventArgs e) {
			ScopeManager.ClearAll();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public ProjectElement AddProject(Project project) {
			if (project == null)
				return null;
			if (project.Kind == "{67294A52-A4F0-11D2-AA88-00C04F688DDE}")
				return null;
			try {
				string fullName = project.FullName;
				if (fullName == null)
					return null;
				if (_ProjectsHashByFullName.ContainsKey(fullName))
					return (ProjectElement)_ProjectsHashByFullName[fullName];
				ProjectElement projectElement = ProjectElement.LoadProject(project);
				if (projectElement != null)
					AddProject(projectElement);
				return projectElement;
			}
			catch (Exception exc) {
				Log.SendException("Couldn't load project due to exception.", exc);
			}
			return null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddProject(ProjectElement project) {
			if (project == null)
				return;
			_ProjectsHashByName.Add(project.Name, project);
			_ProjectsHashByFullName.Add(project.FullName, project);
			AddNode(project);
			// A solution that holds a project is no longer empty.
			_IsEmpty = false;

			if (_FilesCache == null) {
				_FilesCache = project.CreateFilesCache(this);
				LoadParsedFilesCache();
			}

			project.SetFilesCache(_FilesCache);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RemoveProject(string projectName) {
			ProjectElement projectByName = GetProject(projectName);
			RemoveProject(projectByName);
		}

		/// <summary>
		/// Tells each assembly reference of prj to drop sourcePrj as its source project.
		/// </summary>
		private void ClearSourceProjectFromReferences(ProjectElement prj, ProjectElement sourcePrj) {
			if (prj == null || prj.AssemblyReferences == null)
				return;

			int n = prj.AssemblyReferences.Count;
			for (int i = 0; i < n; i++) {
				AssemblyReference ar = prj.AssemblyReferences[i] as AssemblyReference;
				if (ar != null)
					ar.ClearSourceProject(sourcePrj);
			}
		}

		/// <summary>
		/// Runs before a project is removed, so no other project's references still point at it.
		/// </summary>
		private void ClearSourceProject(ProjectElement project) {
			if (project == null)
				return;

			foreach (ProjectElement prj in AllProjects) {
				if (prj != project)
					ClearSourceProjectFromReferences(prj, project);
			}
		}

		internal string GetAssemblyCachePath(string assemblyPath) {
			return AssemblyReferenceManager.Instance.GetAssemblyCachePath(this, assemblyPath);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RemoveProject(ProjectElement project) {
			if (project == null)
				return;
			if (!Nodes.Contains(project))
				return;

			ClearSourceProject(project);
			project.Close();
			RemoveNode(project);
			_ProjectsHashByName.Remove(project.Name);
			_ProjectsHashByFullName.Remove(project.FullName);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RenameSolution(string newName) {
			_Name = newName;
			SetFilePath(_Name);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RenameSolution(Solution solution) {
			if (solution == null)
				throw new ArgumentNullException("solution");
			RenameSolution(solution.FullName);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RenameProject(Project project, string oldName) {
			if (project == null)
				return;
			ProjectElement projectElement = GetProjectByFullName(oldName);
			if (projectElement == null)
				return;
			_ProjectsHashByFullName.Remove(projectElement.FullName);
			_ProjectsHashByName.Remove(projectElement.Name);
			projectElement.RenameProject(project.Name, project.FullName);
			_ProjectsHashByFullName.Add(projectElement.FullName, projectElement);
			_ProjectsHashByName.Add(projectElement.Name, projectElement);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void CloseSolution() {
			ParseWorkerThread.Instance.Finished -= ehParseThreadFinished;
			ParseWorkerThread.Stop();
			SaveParsedFilesCache();
			AssemblyReferenceManager.Instance.SetParentSolution(null);
			AssemblyReferenceManager.Instance.Clear();
			CloseProjects();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void StopFileWatchers() {
			NodeList projects = ProjectElements;
			int n = projects.Count;
			for (int i = 0; i < n; i++) {
				ProjectElement project = projects[i] as ProjectElement;
				if (project != null)
					project.StopFileWatcher();
			}
		}

		/// <summary>
		/// A missing key gives null from the Hashtable indexer, so unknown names return null.
		/// </summary>
		public ProjectElement GetProject(string projectName) {
			if (projectName == null)
				return null;
			return _ProjectsHashByName[projectName] as ProjectElement;
		}

		public ProjectElement GetProjectByFullName(string fullName) {
			if (fullName == null)
				return null;
			return _ProjectsHashByFullName[fullName] as ProjectElement;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private void CloseProjects() {
			// Counts down because RemoveProject removes from Nodes, which keeps the lower indices
			// valid.
			for (int i = NodeCount - 1; i >= 0; i--)
				RemoveProject(Nodes[i] as ProjectElement);
		}

		/// <summary>
		/// Projects are searched in order, and the first project that finds the disk file wins;
		/// null when none does.
		/// </summary>
		public SourceFile FindSourceFile(string fileName) {
			foreach (ProjectElement project in AllProjects) {
				SourceFile result = project.FindDiskFile(fileName);
				if (result != null)
					return result;
			}
			return null;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void CompleteElementIfNeeded(LanguageElement element) {
			if (element == null)
				return;
			ProjectElement project = element.Project;
			if (project == null)
				return;
			project.CompleteElementIfNeeded(element);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void CompleteElement(LanguageElement element, bool full) {
			if (element == null)
				return;
			ProjectElement project = element.Project;
			if (project == null)
				return;
			project.CompleteElement(element, full);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void NotifyOnBuildBegin() {
			// Parsing pauses for the build; NotifyOnBuildDone resumes it and rebuilds assembly
			// data.
			ParseWorkerThread.Instance.Suspend();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void NotifyOnBuildDone() {
			ParseWorkerThread.Instance.Resume();
			InvalidateAssemblyMetaData();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void InvalidateResolvingCache() {
			InvalidateAssemblyMetaData();
			InvalidateProjectCaches();
			_ResolvingCache = null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ClearResolvingCache() {
			_ResolvingCache = null;
		}

		public override BaseElement Clone(ElementCloneOptions options) {
			// A fresh instance with an empty name receives this element's data through
			// CloneDataFrom.
			SolutionElement result = new SolutionElement();
			result.CloneDataFrom(this, options);
			return result;
		}

		/// <summary>
		/// Gives an empty string when the solution has no path or the cache root is empty.
		/// Otherwise it combines the root with a hashed name of the solution path, so each path
		/// gets its own folder.
		/// </summary>
		public string GetStorageBasePath() {
			if (string.IsNullOrEmpty(FilePath))
				return string.Empty;
			string baseCachePath = ZenmeRixPaths.GetInstance().CacheStorageRoot;
			if (string.IsNullOrEmpty(baseCachePath))
				return string.Empty;
			return System.IO.Path.Combine(baseCachePath, CacheUtils.GetHashedFileName(FilePath)); 
		}

		public string GetSolutionRoot() {
			if (string.IsNullOrEmpty(FilePath))
				return string.Empty;
			return System.IO.Path.GetDirectoryName(FilePath);
		}

		/// <summary>
		/// Returns null when no source model service is registered.
		/// </summary>
		public IDecoupledStorage GetStorage(string page) {
			if (!ParserServices.HasSourceModelService)
				return null;
			ISourceModelService service = ParserServices.SourceModelService;
			return service.GetStorage(this, page);
		}

		public IDecoupledStorage GetStorage(string category, string page) {
			if (!ParserServices.HasSourceModelService)
				return null;
			ISourceModelService service = ParserServices.SourceModelService;
			return service.GetStorage(this, category, page);
		}

		#region Properties
		internal ResolvingCache ResolvingCache {
			get {
				if (_ResolvingCache == null)
					_ResolvingCache = new ResolvingCache();
				return _ResolvingCache;
			}
		}
		IResolvingCache ISolutionElement.ResolvingCache { get { return ResolvingCache; } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsEmpty {
			get { return _IsEmpty; }
			set { _IsEmpty = value; }
		}

		/// <summary>
		/// Setting Name also moves FilePath, as RenameSolution does.
		/// </summary>
		public override string Name {
			get { return base.Name; }
			set {
				base.Name = value;
				SetFilePath(value);
			}
		}

		public NodeList ProjectElements { get { return Nodes; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.SolutionElement; } }

		public IEnumerable AllProjects { get { return new ElementEnumerable(this, typeof(ProjectElement)); } }
		[Obsolete("Use AllOpenFiles instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable AllSourceFiles { get { return AllOpenFiles; } }
		/// <summary>
		/// Flattens each project's open files lazily through yield, so each enumeration walks the
		/// current projects.
		/// </summary>
		public IEnumerable AllOpenFiles {
			get {
				foreach (ProjectElement project in AllProjects)
					foreach (SourceFile source in project.AllOpenFiles)
						yield return source;
			}
		}
		public IEnumerable AllFiles {
			get {
				foreach (ProjectElement project in AllProjects)
					foreach (SourceFile source in project.AllFiles)
						yield return source;
			}
		}
		public IEnumerable AllNamespaces {
			get {
				foreach (ProjectElement project in AllProjects)
					foreach (Namespace ns in project.AllNamespaces)
						yield return ns;
			}
		}
		public IEnumerable AllTypes {
			get {
				foreach (ProjectElement project in AllProjects)
					foreach (TypeDeclaration type in project.AllTypes)
						yield return type;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public FilesCacheBase FilesCache {
			get { return _FilesCache; }
			set { _FilesCache = value; }
		}

		/// <summary>
		/// Each call builds a new collection copied from the nodes, so later project changes do not
		/// show in it.
		/// </summary>
		IProjectElementCollection ISolutionElement.Projects {
			get {
				if (ProjectElements == null)
					return EmptyLiteElements.EmptyIProjectElementCollection;

				LiteProjectElementCollection result = new LiteProjectElementCollection();
				result.AddRange(ProjectElements);
				return result;
			}
		}
		#endregion
	}
}
