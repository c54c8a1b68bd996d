/*
 * Models one IDE project for a source parser: it keeps the project's disk files, the files opened
 * in editors, its assembly references, preprocessor defines and settings read from the IDE, and it
 * answers name lookups against them. Files arrive from EnvDTE project items through AddProjectItem
 * and AddDiskFile into a lazily created SourceFileManager, and opening a file also adds it to the
 * project's inner node list. Name lookups try the ProjectSymbols table of a lazily built
 * ProjectSourceModelCache first, then the source of referenced projects, then the cache's compiled
 * assemblies. Adding files, invalidating symbols and closing call OnFarCacheChanged, and after
 * Close the source model reads as null.
 */
using System;
using System.IO;
using System.Runtime;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Collections.Specialized;
using System.ComponentModel;
using VSLangProj;
using DevExpress.SolriNex.VSCore;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Diagnostics.General;
using DevExpress.SolriNex.Text;
using DevExpress.SolriNex.Patterns;
using DevExpress.ZenmeRix.MetaData;
using System.Threading;

namespace DevExpress.SolriNex.StructuralParser
{
    /// <summary>
    /// Acts as its own Project (see the Project override), so it is the object SourceFile instances
    /// are attached to through AssignProject; the lock on this instance guards both building the
    /// source model and Close.
    /// </summary>
    public class ProjectElement: PathElement, IProjectElement
	{
        /// <summary>
        /// Separator used when joining namespace parts and names, as in "A.B" plus "C" giving
        /// "A.B.C".
        /// </summary>
        private const string STR_Dot = ".";
        /// <summary>
        /// Folder under the cache storage root in which GetStorageBasePath places per-project
        /// storage.
        /// </summary>
        private const string STR_ProjectsFolder = "Projects";
        /// <summary>
        /// Names of the IDE project properties that GetPropertyValue reads to fill DefaultNamespace
        /// and AssemblyName lazily.
        /// </summary>
        private const string STR_DefaultNamespace = "DefaultNamespace";
        private const string STR_AssemblyName = "AssemblyName";
        /// <summary>
        /// Compared against the upper-cased ProjectTypeGuids string by IsWebApplication.
        /// </summary>
        private const string STR_WapTypeGuid = "{349C5851-65DF-11DA-9384-00065B846F21}";
        /// <summary>
        /// Static, so it is shared by every project; it changes only through UsingCodeModel.
        /// </summary>
        static bool _UsingCodeModel = false;
        /// <summary>
        /// Static switch shared by every project; when false, CreateSourceModel returns null,
        /// SourceModel stays null and every lookup that needs symbols or assemblies finds nothing.
        /// </summary>
        static bool _UseSourceModelCache = true;
 
        /// <summary>
        /// When false, GetFullPath uses FilePath itself as the base folder, and
        /// CanUseAspImportedNamespaces reports true.
        /// </summary>
        bool _HasProjectFile = true;
        string _Kind;
        string _ProjectTypeGuids;
        string _FullName;
        string _RootNamespace;
        string _DefaultNamespace;
        string _AssemblyName;
        string _Language;
        /// <summary>
        /// Set by Close in a finally block; once true, GetSourceModelCache returns null, and
        /// nothing in this class sets it back.
        /// </summary>
        bool _IsClosed = false;
        bool _IsCaseSensitiveLanguage = false;
        /// <summary>
        /// Marks _IsCaseSensitiveLanguage as computed, so the language service is asked at most
        /// once per instance; CloneDataFrom copies both fields.
        /// </summary>
        bool _IsCaseSensitiveLanguageSet = false;
        bool _IsWebSite = false;
        /// <summary>
        /// Cached copy of the IDE's ManagedExtensions property, refreshed by UpdateCLRSupportType;
        /// the CLRSupport setter writes the IDE property and leaves this field alone.
        /// </summary>
        CLRSupportType _CLRSupport = CLRSupportType.Default;
        StringCollection _ImportedNamespaces;
        /// <summary>
        /// Built on first access by GetSourceModelCache and dropped by ClearSourceModelCache; it
        /// holds ProjectSymbols, FileTables and the assembly data.
        /// </summary>
        ProjectSourceModelCache _SourceModel;
        /// <summary>
        /// Created lazily by the DiskFilesManager property; while it is null, AllFiles is
        /// NodeList.Empty and AllFilesCount is zero.
        /// </summary>
        SourceFileManager _DiskFilesManager;
        DiskFilesWatcher _DiskFilesWatcher;
        private OptionStrict _OptionStrict;
        private OptionInfer _OptionInfer;

        /// <summary>
        /// Maps each define name to its value; the key set is what Defines exposes.
        /// </summary>
        Dictionary<string, object> _ValueDefines;
        /// <summary>
        /// Array cache of the _ValueDefines keys, built on demand by Defines and cleared by
        /// GetValueDefines and ResetDefines.
        /// </summary>
        string[] _Defines;

        /// <summary>
        /// Leaves the name, kind and ImportedNamespaces null; Clone uses it and then fills the
        /// fields through CloneDataFrom.
        /// </summary>
        public ProjectElement()
        {
        }
        public ProjectElement(string name)
            : this(name, string.Empty)
        {
        }
        public ProjectElement(string name, string fullName)
            : this(name, fullName, string.Empty)
        {
        }
        /// <summary>
        /// SetFullName also sets FilePath, from which GetFullPath, BuildFilePath and the storage
        /// paths are derived; the shorter constructors pass empty strings for the missing parts.
        /// </summary>
        public ProjectElement(string name, string fullName, string kind)
        {
            _Name = name;
            SetKind(kind);
            SetFullName(fullName);
            _ImportedNamespaces = new StringCollection();
        }

        /// <summary>
        /// Builds a new cache: the core assembly is loaded, the VB runtime is added for web sites,
        /// and the language's default references are added when a language service exists. Returns
        /// null when UseSourceModelCache is off.
        /// </summary>
        private ProjectSourceModelCache CreateSourceModel(ScopeOptions options)
        {
            if (!_UseSourceModelCache)
                return null;
            ProjectSourceModelCache model = new ProjectSourceModelCache(this, IsCaseSensitiveLanguage);
            model.LoadCoreAssembly(options);
            if (_IsWebSite)
                model.LoadVBRuntimeAssembly(options);

            if (!ParserServices.HasLanguageService)
                return model;
            ILanguageService languageService = ParserServices.LanguageService;
            StringCollection defaultReferences = languageService.GetDefaultAssemblyReferences(Language);
            model.AddAssemblyReferencesByName(defaultReferences);
            return model;
        }
        /// <summary>
        /// EnvDTE collections are indexed from 1, so the loop runs from 1 to Count; each item goes
        /// through AddProjectItem, which also descends into nested items.
        /// </summary>
        private void LoadSubProjects(EnvDTE.Project project)
        {
            if (project == null)
                return;

            EnvDTE.ProjectItems projectItems = project.ProjectItems;
            if (projectItems == null)
                return;

            int count = projectItems.Count;
            if (count == 0)
                return;
            for (int i = 1; i <= count; i++)
            {
                EnvDTE.ProjectItem item = projectItems.Item(i);
                AddProjectItem(item);
            }
        }
        /// <summary>
        /// Only items that are themselves EnvDTE.Project objects are loaded, through the language
        /// service, and added as child nodes; any other item is ignored.
        /// </summary>
        private void LoadSubProject(EnvDTE.ProjectItem projectItem)
        {
            if (projectItem == null)
                return;
            EnvDTE.Project project = projectItem as EnvDTE.Project;
            if (project == null)
                return;
            ProjectElement subproject = LoadProject(project);
            AddNode(subproject);
        }
        private void RemoveDiskFiles(EnvDTE.Project project)
        {
            if (project == null)
                return;
            RemoveDiskFiles(project.ProjectItems);
        }
        private void LoadDiskFiles(EnvDTE.ProjectItem projectItem)
        {
            LoadDiskFiles(null, projectItem);
        }
        private void LoadDiskFiles(NodeList collector, EnvDTE.ProjectItem projectItem)
        {
            if (projectItem == null)
                return;
            LoadDiskFiles(collector, projectItem.ProjectItems);
        }
        private void RemoveDiskFiles(EnvDTE.ProjectItem projectItem)
        {
            if (projectItem == null)
                return;
            RemoveDiskFiles(projectItem.ProjectItems);
        }
        private void LoadDiskFiles(EnvDTE.ProjectItems items)
        {
            LoadDiskFiles(null, items);
        }
        /// <summary>
        /// The collector overloads let callers gather the SourceFile objects that were added; a
        /// null collector gathers nothing.
        /// </summary>
        private void LoadDiskFiles(NodeList collector, EnvDTE.ProjectItems items)
        {
            if (items == null)
                return;
            foreach (EnvDTE.ProjectItem item in items)
                AddProjectItem(collector, item);
        }
        /// <summary>
        /// Each item goes through RemoveProjectItem, which removes a physical file by path or
        /// recurses into the item's children.
        /// </summary>
        private void RemoveDiskFiles(EnvDTE.ProjectItems items)
        {
            if (items == null)
                return;
            foreach (EnvDTE.ProjectItem item in items)
                RemoveProjectItem(item);
        }
        /// <summary>
        /// Strips the root namespace and the dot after it: with RootNamespace "MyApp",
        /// "MyApp.Core.Util" becomes "Core.Util", while "MyApp" itself and names outside the root
        /// come back unchanged. Null or empty input gives null.
        /// </summary>
        private string RemoveRootNamespacePrefix(string fullName)
        {
            if ((fullName == null) || (fullName.Length == 0))
                return null;
            if (!HasRootNamespace)
                return fullName;
            if (fullName == RootNamespace)
                return fullName;
            if (!fullName.StartsWith(RootNamespace))
                return fullName;
            return fullName.Substring(RootNamespace.Length + 1);
        }
        /// <summary>
        /// Lookups that read project symbols, and SyncProjectSymbols itself, return without doing
        /// anything while this is true.
        /// </summary>
        private bool ParserThreadIsActive()
        {
            return ParseWorkerThread.Instance.IsParsing;
        }
        /// <summary>
        /// Polls the shared parse thread until it is neither parsing nor holding queued files,
        /// sleeping one millisecond between polls and giving up after 60000 polls. It returns
        /// silently either way, so callers cannot tell a timeout from completion.
        /// </summary>
        private void WaitForCacheParsingThreadIfNeeded()
        {
            ParseWorkerThread thread = ParseWorkerThread.Instance;
            const int Timeout = 60000;
            for (int timeElapsed = 0; timeElapsed < Timeout; timeElapsed++)
            {
                if (!thread.IsParsing && !thread.HasFilesToParse)
                    return;
                Thread.Sleep(1);
            }
        }
        /// <summary>
        /// Tries the name under each prefix of the root namespace, shortest first: with root
        /// "A.B.C" and name "X" it looks up "A.X", then "A.B.X", then "A.B.C.X" in ProjectSymbols
        /// and returns the first hit. Languages without root namespace support, and projects
        /// without a root namespace, give null.
        /// </summary>
        private IElement FindElementUsingRootNamespace(string fullName)
        {
            if ((fullName == null) || (fullName.Length == 0))
                return null;
            if (!SupportsRootNamespace)
                return null;
            string rootNamespace = RootNamespace;
            if (rootNamespace == null || rootNamespace.Length == 0)
                return null;

            string[] parts = rootNamespace.Split('.');
            string searchString = string.Empty;
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i];
                if (i == 0)
                    searchString = part;
                else
                    searchString += STR_Dot + part;
                string searchName = searchString + STR_Dot + fullName;
                object value = ProjectSymbols[searchName];
                if (value != null)
                    return (value as IElement);
            }
            return null;
        }
        /// <summary>
        /// Looks up the exact full name in ProjectSymbols after syncing them, then falls back to
        /// the root-namespace prefixes. Returns null while the parse thread is busy, and also when
        /// the stored value is not an IElement.
        /// </summary>
        private IElement FindElementByFullNameInsideProjectSymbols(string fullName)
        {
            if ((fullName == null) || (fullName.Length == 0))
                return null;
            if (ParserThreadIsActive())
                return null;
            this.SyncProjectSymbols();
            object value = ProjectSymbols[fullName];
            if (value != null)
                return (value as IElement);
            return FindElementUsingRootNamespace(fullName);
        }
        /// <summary>
        /// Returns null while the parse thread is busy; otherwise syncs symbols and asks the source
        /// model for extension methods declared in this project's own code.
        /// </summary>
        private IElementCollection FindExtensionMethodsInsideProject(string nameSpace, string name, bool isCaseSensitive)
        {
            if (ParserThreadIsActive())
                return null;
            this.SyncProjectSymbols();
            return SourceModel.FindExtensionMethodsInsideProject(nameSpace, name, isCaseSensitive);
        }
        /// <summary>
        /// Walks this project's references in order, considers only project references that resolve
        /// to a ProjectElement in the solution, and returns the first non-empty result from that
        /// project's own code. Compiled assemblies are not searched here.
        /// </summary>
        private IElementCollection FindExtensionMethodsInsideReferencedProjects(string nameSpace, string name, bool isCaseSensitive)
        {
            int count = AssemblyReferences.Count;
            for (int i = 0; i < count; i++)
            {
                AssemblyReference reference = AssemblyReferences[i] as AssemblyReference;
                if (reference == null)
                    continue;
                if (!reference.IsProjectReference)
                    continue;
                ProjectElement project = GetReferencedProject(reference);
                if (project == null)
                    continue;
                IElementCollection extMethods = project.FindExtensionMethodsInsideProject(nameSpace, name, isCaseSensitive);
                if ((extMethods != null) && (extMethods.Count > 0))
                    return extMethods;
            }
            return null;
        }
        /// <summary>
        /// Extension methods from referenced projects take precedence over those in compiled
        /// assemblies held by the source model.
        /// </summary>
        private IElementCollection FindExtensionMethodsInsideAssemblies(string nameSpace, string name, bool isCaseSensitive)
        {
            IElementCollection extMethods = FindExtensionMethodsInsideReferencedProjects(nameSpace, name, isCaseSensitive);
            if ((extMethods != null) && (extMethods.Count > 0))
                return extMethods;
            return SourceModel.FindExtensionMethodsInsideAssemblies(nameSpace, name, isCaseSensitive);
        }
        /// <summary>
        /// Goes straight to the project symbols; a null or empty name gives null.
        /// </summary>
        private IElement FindTypeOrNamespaceByFullNameInternal(string fullName, bool caseSensitive)
        {
            if ((fullName == null) || (fullName.Length == 0))
                return null;
            return FindElementByFullNameInsideProjectSymbols(fullName);
        }
        private IElement FindElementInsideNamespaceInternal(string namespaceFullName, string name)
        {
            return FindElementInsideNamespaceInternal(namespaceFullName, name, this.IsCaseSensitiveLanguage);
        }
        /// <summary>
        /// Joins namespace and name ("N" and "T" give "N.T"; a null or empty namespace leaves "T"),
        /// looks in project symbols, then in referenced projects and assemblies with caching on.
        /// The assembly step is skipped only when namespaceFullName is null, so an empty namespace
        /// still reaches it. An empty name gives null.
        /// </summary>
        private IElement FindElementInsideNamespaceInternal(string namespaceFullName, string name, bool isCaseSensitive)
        {
            if (name == string.Empty)
                return null;
            string fullName = name;
            if ((namespaceFullName != null) && (namespaceFullName.Length > 0))
                fullName = namespaceFullName + STR_Dot + name;

            IElement result = FindElementByFullNameInsideProjectSymbols(fullName);
            if (result != null)
                return result;
            if (namespaceFullName != null)
            {
                result = FindByFullNameInsideAssemblies(fullName, true, isCaseSensitive);
                if (result != null)
                    return result;
            }
            return null;
        }
        /// <summary>
        /// Drops the last dotted part: "A.B.C" gives "A.B", while "A" and ".A" both give an empty
        /// string, which is where the namespace walks stop.
        /// </summary>
        private string GetParentName(string name)
        {
            if ((name == null) || (name.Length == 0))
                return string.Empty;
            int index = name.LastIndexOf(STR_Dot);
            if (index <= 0)
                return string.Empty;
            return name.Substring(0, index);
        }
        /// <summary>
        /// Climbs from the start element's enclosing namespace to the outermost one; at each level
        /// the using declarations nested in that namespace in the same file are tried before the
        /// name as a direct member. For "A.B" and name "T" the order is: usings of A.B, "A.B.T",
        /// usings of A, "A.T". Case sensitivity follows the start element's language.
        /// </summary>
        private IElement FindInParentNamespaceInternal(IElement start, string name)
        {
            if (start == null || start.ParentNamespace == null)
                return null;
            string namespaceFullName = start.ParentNamespace.FullName;
            if ((namespaceFullName == null) || (namespaceFullName.Length == 0))
                return null;
            for (string parentNamespace = namespaceFullName; parentNamespace.Length > 0; parentNamespace = GetParentName(parentNamespace))
            {
                IElement result = FindInNestedUsingDeclarations(start, parentNamespace, name);
                if (result != null)
                    return result;
                bool isCaseSensitive = IsCaseSensitive(start);
                result = FindElementInsideNamespaceInternal(parentNamespace, name, isCaseSensitive);
                if (result != null)
                    return result;
            }
            return null;
        }
        /// <summary>
        /// Resolves the namespace name through the project symbols and delegates; a name that does
        /// not resolve to an INamespaceElement gives null. Being virtual, derived projects can
        /// replace the lookup.
        /// </summary>
        protected virtual IElement FindInNestedUsingDeclarations(IElement start, string namespaceName, string name)
        {
            IElement element = FindElementByFullNameInsideProjectSymbols(namespaceName);
            return FindInNestedUsingDeclarations(start, element as INamespaceElement, name);
        }
        /// <summary>
        /// Gathers the names of namespace references and using declarations among the namespace's
        /// children whose first file matches the start element's first file, compared without case,
        /// and then resolves the name against that list.
        /// </summary>
        private IElement FindInNestedUsingDeclarations(IElement start, INamespaceElement namespaceElement, string name)
        {
            if ((start == null) || string.IsNullOrEmpty(name) || (namespaceElement == null))
                return null;
            IEnumerable<IElement> elements = GetChildren(namespaceElement);
            if (elements == null)
                return null;

            string startFileFullName = GetFirstFileFullName(start);
            StringCollection usingList = new StringCollection();
            { // Nested using declarations are supported only in the same file
                INamespaceReference namespaceReference;
                IUsingDeclarationStatement usingDeclaration;
                string elementFileFullName;
                foreach (IElement element in elements)
                {
                    namespaceReference = element as INamespaceReference;
                    if (namespaceReference == null)
                    {
                        usingDeclaration = element as IUsingDeclarationStatement;
                        if (usingDeclaration == null)
                            continue;
                        namespaceReference = usingDeclaration.NamespaceReference;
                    }
                    if (namespaceReference == null)
                        continue;
                    elementFileFullName = GetFirstFileFullName(element);
                    // An element with no files gives a null name, and String.Compare treats two
                    // nulls as equal, so a start element without files matches only children
                    // without files.
                    if (string.Compare(startFileFullName, elementFileFullName, true) == 0)
                        usingList.Add(namespaceReference.Name);
                }
            }
            return FindInUsingList(start, usingList, name);
        }
        private IEnumerable<IElement> GetChildren(INamespaceElement element)
        {
            if (element == null)
                return null;
            return element.AllChildren;
        }
        /// <summary>
        /// The first file stands for an element's location; an element spread over several files is
        /// matched by its first file only.
        /// </summary>
        private string GetFirstFileFullName(IElement element)
        {
            if (element == null)
                return null;
            ISourceFileCollection files = element.Files;
            if (files == null || files.Count == 0)
                return null;
            return files[0].Name;
        }
        /// <summary>
        /// Tries "using namespace + name" for each entry, last entry first, so later declarations
        /// win; assemblies are searched with caching off. A hit is rejected when namespaces are to
        /// be skipped and it is a namespace, when it is not visible from imports, or when it does
        /// not allow nested search. The first accepted hit is completed if needed and returned.
        /// </summary>
        private IElement FindInUsingList(IElement element, StringCollection usingList, string name)
        {
            if (usingList == null)
                return null;
            int last = usingList.Count - 1;
            if (last < 0)
                return null;
            bool isCaseSensitive = IsCaseSensitive(element);
            bool skipNS = SourceTreeResolver.CheckSkipNamespaces(element);
            for (int i = usingList.Count - 1; i >= 0; i--)
            {
                string usingNamespace = usingList[i];
                string namespaceName = SourceTreeResolver.GetFullName(usingNamespace, name);
                element = FindElementByFullName(namespaceName, true, false, isCaseSensitive);
                if (element == null)
                    continue;
                if (skipNS && element is INamespaceElement)
                    continue;
                if (element == null || !SourceTreeResolver.IsVisibleFromImports(this, element))
                    continue;
                if (!SourceTreeResolver.SupportsNestedSearch(element))
                    continue;
                CompleteElementIfNeeded(element);
                return element;
            }
            return null;
        }

        /// <summary>
        /// Same upward walk as the element-based overload but without using declarations: for
        /// "A.B.C" it tries the namespaces "A.B.C", "A.B" and "A" in turn.
        /// </summary>
        private IElement FindInParentNamespaceInternal(string namespaceFullName, string name, bool isCaseSensitive)
        {
            if ((namespaceFullName == null) || (namespaceFullName.Length == 0))
                return null;
            for (string parentNamespace = namespaceFullName; parentNamespace.Length > 0; parentNamespace = GetParentName(parentNamespace))
            {
                IElement result = FindElementInsideNamespaceInternal(parentNamespace, name, isCaseSensitive);
                if (result != null)
                    return result;
            }
            return null;
        }
        private IElement FindInDefaultNamespaceInternal(string name)
        {
            return FindInDefaultNamespaceInternal(name, IsCaseSensitiveLanguage);
        }
        /// <summary>
        /// DefaultNamespace may be read from the IDE on first use; when it is null, the name is
        /// looked up as a full name on its own and assemblies are not searched.
        /// </summary>
        private IElement FindInDefaultNamespaceInternal(string name, bool isCaseSensitive)
        {
            if ((name == null) || (name.Length == 0))
                return null;
            return FindElementInsideNamespaceInternal(DefaultNamespace, name, isCaseSensitive);
        }
        /// <summary>
        /// Binds a project file to an editor document only when the document service has a document
        /// for the item's first file name; that file is then opened through OpenDiskFile and given
        /// the document. Items that are not physical files, or that have no files, are left alone.
        /// </summary>
        private void OpenProjectItemFile(EnvDTE.ProjectItem projectItem)
        {
            if (projectItem == null)
                return;
            if (!EnvDTEUtils.IsPhysicalFile(projectItem))
                return;
            const int OpenedFileIndex = 1;
            if (projectItem.FileCount > 0)
            {
                string fileName = projectItem.get_FileNames(OpenedFileIndex);
                if (!ParserServices.HasDocumentServices)
                    return;
                IDocumentServices documentServices = ParserServices.DocumentServices;
                IDocument document = documentServices.GetIDocumentImplementor(fileName);
                if (document == null)
                    return;
                SourceFile sourceFile = OpenDiskFile(document.FullName);
                if (sourceFile == null)
                    return;
                sourceFile.SetDocument(document);
            }
        }
        /// <summary>
        /// Resolves a project reference to the ProjectElement it points to within this project's
        /// solution.
        /// </summary>
        private ProjectElement GetReferencedProject(AssemblyReference reference)
        {
            if (reference == null)
                return null;
            return reference.GetSourceProject(Solution);
        }
        /// <summary>
        /// Searches the source code of referenced projects only, in reference order, and returns
        /// the first element found by exact full name.
        /// </summary>
        private IElement FindInReferencedProjects(string fullName, bool caseSensitive)
        {
            if ((fullName == null) || (fullName.Length == 0))
                return null;
            NodeList assemblyReferences = AssemblyReferences;
            if (assemblyReferences == null || assemblyReferences.Count == 0)
                return null;
            for (int i = 0; i < assemblyReferences.Count; i++)
            {
                AssemblyReference reference = assemblyReferences[i] as AssemblyReference;
                if (reference == null)
                    continue;
                if (!reference.IsProjectReference)
                    continue;
                ProjectElement project = GetReferencedProject(reference);
                if (project == null)
                    continue;
                IElement result = project.FindElementByFullNameInsideProjectSymbols(fullName);
                if (result != null)
                    return result;
            }
            return null;
        }

        /// <summary>
        /// Builds a new manager with the source's language service and walks the source's file
        /// list: each file is cloned with SourceModelUtils when that gives a SourceFile, and
        /// otherwise only its path name is added.
        /// </summary>
        private SourceFileManager CloneDiskFileManager(ProjectElement source)
        {
            if (source == null || source.DiskFilesManager == null)
                return null;
            SourceFileManager manager = new SourceFileManager(source.DiskFilesManager.LanguageService);
            for (int i = 0; i < source.DiskFilesManager.DiskFiles.Count; i++)
            {
                SourceFile fileToCopy = source.AllFiles[i] as SourceFile;
                if (fileToCopy == null)
                    continue;
                SourceFile copiedNode = SourceModelUtils.GetCloneFromNodes(this, source, fileToCopy) as SourceFile;
                if (copiedNode != null)
                    manager.AddDiskFile(copiedNode);
                else
                    manager.AddDiskFile(fileToCopy.Name);
            }
            return manager;
        }
        /// <summary>
        /// Returns the outer extension of a XAML code file when some parser handles it:
        /// "Main.xaml.cs" gives ".cs" if a parser claims ".cs", while "Main.cs" or an extension no
        /// parser claims gives an empty string. The language service is used without checking that
        /// it exists.
        /// </summary>
        private string GetXamlGeneratedFileExt(string filePath)
        {
            if ((filePath == null) || (filePath.Length == 0))
                return string.Empty;
            string ext = Path.GetExtension(filePath);
            string fileNameNoExt = Path.GetFileNameWithoutExtension(filePath);
            ILanguageService ls = ParserServices.LanguageService;
            ParserBase parser = ls.GetParserFromFileExt(ext);
            if (parser == null)
                return string.Empty;
            string innerExt = Path.GetExtension(fileNameNoExt);
            if (string.Compare(innerExt, ".xaml", true) == 0)
                return ext;
            return string.Empty;
        }
        /// <summary>
        /// Removes one leading separator ("\views" gives "views"); a second leading separator is
        /// kept.
        /// </summary>
        private string RemoveFirstDirectorySeparator(string path)
        {
            if (string.IsNullOrEmpty(path))
                return string.Empty;
            if (path.StartsWith(System.IO.Path.DirectorySeparatorChar.ToString()) || path.StartsWith(System.IO.Path.AltDirectorySeparatorChar.ToString()))
                return path.Substring(1);
            return path;
        }
        /// <summary>
        /// Returns the file's folder relative to the project folder, lower-cased: project
        /// "C:\Proj\App.csproj" and file "C:\Proj\Views\Main.xaml.cs" give "views". Files outside
        /// the project folder, or a missing project path, give an empty string. The prefix test is
        /// textual and done after lower-casing both sides.
        /// </summary>
        private string GetRelativeProjectDir(string filePath)
        {
            string projFilePath = FullName;
            if (projFilePath == null || projFilePath.Length == 0)
                return string.Empty;
            string projectDir = Path.GetDirectoryName(projFilePath);
            string dir = Path.GetDirectoryName(filePath);
            if (string.IsNullOrEmpty(projectDir))
                return string.Empty;
            if (string.IsNullOrEmpty(dir))
                return string.Empty;
            projectDir = projectDir.ToLower();
            dir = dir.ToLower();
            if (dir.StartsWith(projectDir))
            {
                string relativeDir = dir.Substring(projectDir.Length);
                return RemoveFirstDirectorySeparator(relativeDir);
            }
            return string.Empty;
        }
        /// <summary>
        /// Maps a XAML code file to its generated twin under obj: with configuration "Debug" and
        /// suffix "g", "C:\Proj\Views\Main.xaml.cs" becomes "C:\Proj\obj\Debug\views\Main.g.cs".
        /// Both extensions are stripped from the file name before the suffix and outer extension
        /// are put back. The result is empty when the file is not XAML-backed or the obj folder
        /// cannot be derived.
        /// </summary>
        private string GetXamlGeneratedFilePath(string filePath, string suffix)
        {
            string ext = GetXamlGeneratedFileExt(filePath);
            if ((ext == null) || (ext.Length == 0))
                return string.Empty;
            string objDir = GetObjOutputDirectory();
            if ((objDir == null) || (objDir.Length == 0))
                return string.Empty;
            string fileName = Path.GetFileNameWithoutExtension(filePath);
            fileName = Path.GetFileNameWithoutExtension(fileName);
            string relativePath = GetRelativeProjectDir(filePath);
            if (!string.IsNullOrEmpty(relativePath))
                objDir = Path.Combine(objDir, relativePath);
            string combPath = Path.Combine(objDir, fileName);
            combPath = Path.ChangeExtension(combPath, suffix);
            return combPath + ext;
        }
        /// <summary>
        /// Builds "&lt;project folder&gt;\obj\&lt;configuration&gt;" from the configuration name
        /// the source model service reports; no project path or an empty configuration name gives
        /// an empty string.
        /// </summary>
        private string GetObjOutputDirectory()
        {
            string filePath = FullName;
            if (filePath == null || filePath.Length == 0)
                return string.Empty;
            string projectDir = Path.GetDirectoryName(filePath);

            ISourceModelService ss = ParserServices.SourceModelService;
            string config = ss.GetProjectConfigurationName(this);
            if (config == null || config.Length == 0)
                return string.Empty;
            return Path.Combine(projectDir, string.Format("obj\\{0}", config));
        }
        /// <summary>
        /// The generated path is added without the XAML flag; any exception is logged and
        /// swallowed, so a bad path does not reach the caller.
        /// </summary>
        private void AddXamlAutoGeneratedFile(string filePath, string suffix)
        {
            if ((filePath == null) || (filePath.Length == 0))
                return;
            try
            {
                string realPath = GetXamlGeneratedFilePath(filePath, suffix);
                if ((realPath == null) || (realPath.Length == 0))
                    return;
                AddDiskFile(realPath, false);
            }
            catch (Exception e)
            {
                Log.SendException(e);
            }
        }
        /// <summary>
        /// Counterpart of AddXamlAutoGeneratedFile that removes the mapped file; exceptions are
        /// logged and swallowed.
        /// </summary>
        private void RemoveXamlAutoGeneratedFile(string filePath, string suffix)
        {
            if ((filePath == null) || (filePath.Length == 0))
                return;
            try
            {
                string realPath = GetXamlGeneratedFilePath(filePath, suffix);
                if ((realPath == null) || (realPath.Length == 0))
                    return;
                RemoveDiskFile(realPath, false);
            }
            catch (Exception e)
            {
                Log.SendException(e);
            }
        }
        /// <summary>
        /// Both paths are mapped, and the rename happens only when both map to non-empty generated
        /// paths.
        /// </summary>
        private void RenameXamlAutoGeneratedFile(string oldPath, string newPath, string suffix)
        {
            if ((oldPath == null) || (oldPath.Length == 0))
                return;
            if ((newPath == null) || (newPath.Length == 0))
                return;
            try
            {
                string realOldPath = GetXamlGeneratedFilePath(oldPath, suffix);
                if ((realOldPath == null) || (realOldPath.Length == 0))
                    return;

                string realNewPath = GetXamlGeneratedFilePath(newPath, suffix);
                if ((realNewPath == null) || (realNewPath.Length == 0))
                    return;
                RenameDiskFile(realOldPath, realNewPath, false);
            }
            catch (Exception e)
            {
                Log.SendException(e);
            }
        }
        /// <summary>
        /// Tests the project type GUID list with a case-sensitive substring search.
        /// </summary>
        private bool IsSilverlightProject()
        {
            return !string.IsNullOrEmpty(ProjectTypeGuids) && ProjectTypeGuids.Contains("{A1591282-1198-4647-A2B1-27E5FF5F6F3B}");
        }

        /// <summary>
        /// Returns a FilteredSourceFile to keep a file, or null to drop it.
        /// </summary>
        private delegate FilteredSourceFile DiskFileFilterPredicate(SourceFile file, FileReferencesCache table);
        /// <summary>
        /// Syncs symbols, then walks a shallow copy of FileTables, so the live table can change
        /// during the walk without breaking the enumeration. Keys that are not SourceFile, or
        /// values that are not FileReferencesCache, are skipped.
        /// </summary>
        private NodeList FilterDiskFiles(DiskFileFilterPredicate predicate)
        {
            SyncProjectSymbols();
            NodeList list = new NodeList();
            Hashtable table = FileTables.Clone() as Hashtable;
            IDictionaryEnumerator iter = table.GetEnumerator();
            while (iter.MoveNext())
            {
                SourceFile file = iter.Key as SourceFile;
                FileReferencesCache cache = iter.Value as FileReferencesCache;
                if (file == null || cache == null)
                    continue;

                FilteredSourceFile result = predicate(file, cache);
                if (result != null)
                    list.Add(result);
            }
            return list;
        }

        /// <summary>
        /// Asks the language service to reload this project's defines; nothing happens without a
        /// service. NotifyFileChanged calls it when the project file changes.
        /// </summary>
        protected virtual void UpdateDefines()
        {
            if (!ParserServices.HasLanguageService)
                return;
            ILanguageService service = ParserServices.LanguageService;
            service.ReloadProjectDefines(this);
        }
        /// <summary>
        /// Reloads options through the language service and then refreshes the cached default
        /// namespace and assembly name.
        /// </summary>
        protected virtual void UpdateOptions()
        {
            if (!ParserServices.HasLanguageService)
                return;
            ILanguageService service = ParserServices.LanguageService;
            service.ReloadProjectOptions(this);
            UpdateCachedPropertiesValues();
        }
        /// <summary>
        /// Clearing the fields makes the lazy getters query the IDE again; the reads into unused
        /// locals are what refill them.
        /// </summary>
        protected virtual void UpdateCachedPropertiesValues()
        {
            _DefaultNamespace = null;
            _AssemblyName = null;
            //get default NS and AN
            string dummyNS = DefaultNamespace;
            string dummyAN = AssemblyName;
        }
        #region ICloneable Members
        /// <summary>
        /// Copies identity, language data, imported namespaces as a new collection, a cloned disk
        /// file manager and a fresh copy of the defines. The source model, file watcher, web-site
        /// flag, CLR support, options and project-file flag are not copied. A source that is not a
        /// ProjectElement gets only the base copy.
        /// </summary>
        protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is ProjectElement))
                return;
            ProjectElement project = (ProjectElement)source;
            _Kind = project._Kind;
            _ProjectTypeGuids = project._ProjectTypeGuids;
            _FullName = project._FullName;
            _RootNamespace = project._RootNamespace;
            _DefaultNamespace = project._DefaultNamespace;
            _AssemblyName = project._AssemblyName;
            _Language = project._Language;
            _IsClosed = project._IsClosed;
            _IsCaseSensitiveLanguage = project._IsCaseSensitiveLanguage;
            _IsCaseSensitiveLanguageSet = project._IsCaseSensitiveLanguageSet;
            _ImportedNamespaces = StringUtils.CloneStringCollection(project._ImportedNamespaces);
            _DiskFilesManager = CloneDiskFileManager(project);
            if (project._ValueDefines != null)
                SetClonedDefines(project._ValueDefines);
        }
        /// <summary>
        /// Returns the keys as a new array; a null or empty map gives null, so Defines can be null.
        /// </summary>
        private string[] GetDefines(Dictionary<string, object> defines)
        {
            if (defines == null)
                return null;
            int count = defines.Count;
            if (count == 0)
                return null;
            string[] result = new string[count];
            defines.Keys.CopyTo(result, 0);
            return result;
        }
        /// <summary>
        /// Starts a new dictionary through GetValueDefines, which also clears the _Defines cache,
        /// then copies each entry, so the clone and its source do not share one map.
        /// </summary>
        private void SetClonedDefines(Dictionary<string, object> defines)
        {
            if (defines == null)
                return;
            _ValueDefines = GetValueDefines();
            ICollection<string> keys = defines.Keys;
            object value;
            foreach (string key in keys)
            {
                value = defines[key];
                _ValueDefines.Add(key, value);
            }
        }
		#endregion
		/// <summary>
		/// Hook that Close runs after the far-cache notification and before references and the
		/// source model are cleared; empty here.
		/// </summary>
		protected virtual void OnClose()
		{
		}
		/// <summary>
		/// Uses the project language's parser when Language is set, else the parser for the source
		/// file's extension; if neither gives one, the document's own parser is returned. When both
		/// exist, the project parser wins only if it accepts the document's file extension;
		/// otherwise the document's parser is used. A null context or no language service gives
		/// null.
		/// </summary>
		protected virtual ParserBase GetAppropriateParser(ParserContext context)
		{
			if (context == null)
				return null;

			if (!ParserServices.HasLanguageService)
				return null;
			ILanguageService languageService = ParserServices.LanguageService;

			ParserBase result = null;
			string langID = this.Language;
			if ((langID != null) && (langID.Length > 0))
				result = languageService.GetParserFromLanguageID(langID);
			else
			{
				SourceFile sourceFile = context.SourceFile;
				if (sourceFile != null)
				{
					string sourceFileName = Path.GetExtension(sourceFile.Name);
					result = languageService.GetParserFromFileExt(sourceFileName);
				}
			}

			if (result == null)
			{
				if (context.Document != null)
					return context.Document.Parser;
				return null;
			}

			if ((context.Document == null) || (context.Document.Parser == null))
				return result;

			string fileName = context.Document.FullName;
			if (fileName == null || fileName.Length == 0)
				return result;

			if (result.SupportsFileExtension(Path.GetExtension(fileName)))
				return result;

			return context.Document.Parser;
		}
		/// <summary>
		/// Answers only from the project language's parser, so a project with no Language set
		/// reports false for every extension.
		/// </summary>
		public bool SupportFileExtension(string ext)
		{
			if ((ext == null) || (ext == string.Empty))
				return false;
			if (!ParserServices.HasLanguageService)
				return false;
			ILanguageService languageService = ParserServices.LanguageService;

			ParserBase result = null;
			string langID = this.Language;
			if ((langID != null) && (langID.Length > 0))
				result = languageService.GetParserFromLanguageID(langID);

			if ((result != null) && (result.SupportsFileExtension(ext)))
				return true;

			return false;
		}

		/// <summary>
		/// Leaves project creation to the language service; a null project or no language service
		/// gives null.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public static ProjectElement LoadProject(EnvDTE.Project project)
		{
			if (project == null)
				return null;
			if (!ParserServices.HasLanguageService)
				return null;
			ILanguageService languageService = ParserServices.LanguageService;
			return languageService.LoadProject(project);
		}
		/// <summary>
		/// Loads every item, nested ones included, and only then starts the disk watcher.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void LoadDiskFiles(EnvDTE.Project project)
		{
			if (project == null)
				return;
			LoadDiskFiles(project.ProjectItems);
            DiskFilesWatcher.Start();
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public AssemblyReference AddReference(VSLangProj.Reference assembly)
		{
			if (assembly == null)
				return null;
			AssemblyReference reference = new AssemblyReference(assembly);
			return AddReference(reference);
		}
		/// <summary>
		/// Resolves a bare assembly name to a file path, using the Silverlight lookup when
		/// IsSilverlightProject is true; a name that resolves to null is not added.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public AssemblyReference AddReferenceByName(string assemblyName)
		{
			if (assemblyName == null || assemblyName.Length == 0)
				return null;
			string fullName = string.Empty;
            if (IsSilverlightProject())
                fullName = FrameworkHelper.GetSilverlightAssemblyPath(assemblyName);
            else
                fullName = FrameworkHelper.GetAssemblyPath(assemblyName);
            if (fullName == null)
                return null;
			AssemblyReference reference = new AssemblyReference(fullName);
			return AddReference(reference);
		}
		/// <summary>
		/// Registers the reference with the source model first and keeps whatever instance the
		/// model returns; that instance joins DetailNodes only if FindAssembly does not already
		/// find it with ==. Without a source model, which includes a closed project, the result is
		/// null.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public AssemblyReference AddReference(AssemblyReference assembly)
		{
			if (assembly == null)
				return null;
			PrepareDetailNodeList();
			if (SourceModel == null)
				return null;
			AssemblyReference resultAssembly = SourceModel.AddAssemblyReference(assembly);
			if (resultAssembly == null)
				return null;
			if (ContainsReference(resultAssembly))
				return resultAssembly;
			PrepareDetailNodeList();
			DetailNodes.Add(resultAssembly);
			return resultAssembly;
		}
		/// <summary>
		/// Duplicates are not checked here; GetFileImportedNamespaces filters them when it merges.
		/// The parameterless constructor leaves the collection null.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void AddImportedNamespace(string nameSpace)
		{
			_ImportedNamespaces.Add(nameSpace);
		}
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void AddProjectItem(EnvDTE.ProjectItem projectItem)
        {
            AddProjectItem(null, projectItem);
        }
        /// <summary>
        /// Adds a file by path without an EnvDTE item; exceptions are logged with the path and
        /// swallowed, and the file is gathered only when both collector and file exist.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void AddProjectItem(NodeList collector, string path)
        {
            if (path == null || path.Length == 0)
                return;
            try
            {
                SourceFile file = AddDiskFile(path);
                if (collector != null && file != null)
                    collector.Add(file);
            }
            catch (Exception ex)
            {
                if (path == null) path = "??";
                Log.SendException(string.Format("Skipping project item: {0} due to exception.", path), ex);
            }
        }
        private void LogProjectItemProperties(EnvDTE.ProjectItem item)
        {
            if (item == null)
                return;
            EnvDTEUtils.LogProperties(item.Properties);
        }
		/// <summary>
		/// A physical file has its first file name (EnvDTE index 1) added, tagged with its build
		/// action, bound to an open editor document if any, and its nested items loaded. A misc
		/// item with exactly one file is handled the same way without the nested walk. Other items,
		/// such as folders, are walked for their children. Exceptions are logged under the item's
		/// name, so one failing item does not stop its siblings.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void AddProjectItem(NodeList collector, EnvDTE.ProjectItem projectItem)
		{
			if (projectItem == null)
			{
				Log.SendErrorWithStackTrace("Cannot add ProjectItem because \"projectItem\" is null.");
				return;
			}
			string name = null;
			SourceFile file = null;
			if (EnvDTEUtils.IsPhysicalFile(projectItem))
			{
				try
				{
					name = projectItem.Name;
                    if (projectItem.FileCount > 0)
					{
						string fileName = projectItem.get_FileNames(1);
						file = AddDiskFile(fileName);
						if (collector != null && file != null)
							collector.Add(file);
                        if (file != null)
                            file.LoadBuildAction = EnvDTEUtils.GetBuildAction(projectItem);
						OpenProjectItemFile(projectItem);
						LoadDiskFiles(collector, projectItem.ProjectItems);
					}
				}
				catch (Exception e)
				{
					if (name == null)
						name = "??";
					Log.SendException(string.Format("Skipping project item: {0} due to exception.", name), e);
				}
			}
			else if (EnvDTEUtils.IsMiscItem(projectItem) && (projectItem.FileCount == 1))//.xaml designers allow exceeding 1 file per project item
			{
                try
                {
                    name = projectItem.Name;
                    if (projectItem.FileCount > 0)
                    {
                        string fileName = projectItem.get_FileNames(1);
                        file = AddDiskFile(fileName);
                        if (collector != null && file != null)
                            collector.Add(file);
                        if (file != null)
                            file.LoadBuildAction = EnvDTEUtils.GetBuildAction(projectItem);
                        OpenProjectItemFile(projectItem);
                    }
                }
                catch (Exception e)
                {
                    if (name == null)
                        name = "??";
                    Log.SendException(string.Format("Skipping project item: {0} due to exception.", name), e);
                }
			}
			else
				LoadDiskFiles(collector, projectItem);
		}

		/// <summary>
		/// A SourceFile is accepted where a VisualStudioDocument is expected, so it goes through
		/// the same attach-and-add path.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void AddSourceFile(SourceFile file)
		{
			AddVisualStudioDocument(file);
		}
		/// <summary>
		/// Attaches the document to this project and adds it to InnerNodes after PrepareNodeList
		/// has readied the list.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void AddVisualStudioDocument(VisualStudioDocument document)
		{
			if (document == null)
				return;
			document.AssignProject(this);
			PrepareNodeList();
			InnerNodes.Add(document);
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public SourceFile AddDiskFile(string path)
		{
			return AddDiskFile(path, true);
		}
		/// <summary>
		/// Notifies dependents first, then lets the manager add or return the file and attaches the
		/// result to this project; a null result from the manager is passed through.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public virtual SourceFile AddDiskFile(string path, bool addXaml)
		{
			OnFarCacheChanged();
			SourceFile result = DiskFilesManager.AddDiskFile(path);
			if (result == null)
				return null;
			
			result.AssignProject(this);
			return result;
		}
		/// <summary>
		/// Adds the parsed file (an open document's) as the project's file of its path; a path the
		/// project holds already keeps the file it has.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public SourceFile AddDiskFile(SourceFile file)
		{
			OnFarCacheChanged();
			SourceFile result = DiskFilesManager.AddDiskFile(file);
			if (result != null)
				result.AssignProject(this);
			return result;
		}
		/// <summary>
		/// Matches by == against the given instance.
		/// </summary>
		public AssemblyReference FindAssembly(AssemblyReference reference)
		{
			Predicate<AssemblyReference> predicate = delegate(AssemblyReference assemblyRef)
				{
					return (assemblyRef != null) && (assemblyRef == reference);
				};
			return FindAssembly(predicate);
		}
		/// <summary>
		/// Matches an IDE reference through AssemblyReference.IsEqual.
		/// </summary>
		public AssemblyReference FindAssembly(VSLangProj.Reference reference)
		{
			Predicate<AssemblyReference> predicate = delegate(AssemblyReference assemblyRef)
				{
					return (assemblyRef != null) && assemblyRef.IsEqual(reference);
				};
			return FindAssembly(predicate);
		}
		public AssemblyReference FindAssembly(string name)
		{
			return FindAssembly(name, null, null, false);
		}
		/// <summary>
		/// The name must match; a null token or version matches any value, and ignoreCase applies
		/// to all three compared strings. For example, ("System", null, null, true) matches a
		/// reference named "system" with any version.
		/// </summary>
		public AssemblyReference FindAssembly(string name, string publicKeyToken, string version, bool ignoreCase)
		{
			Predicate<AssemblyReference> predicate = delegate(AssemblyReference assemblyRef)
				{
					if (assemblyRef == null)
						return false;
					if (string.Compare(assemblyRef.Name, name, ignoreCase) != 0)
						return false;
					if ((publicKeyToken != null) && (string.Compare(assemblyRef.PublicKeyToken, publicKeyToken, ignoreCase) != 0))
						return false;
					if ((version != null) && (string.Compare(assemblyRef.Version, version, ignoreCase) != 0))
						return false;
					return true;
				};
			return FindAssembly(predicate);
		}
		/// <summary>
		/// Alias comparison follows the project language's case rule; references without aliases do
		/// not match.
		/// </summary>
		public AssemblyReference FindAssemblyByAlias(string alias)
		{
			Predicate<AssemblyReference> predicate = delegate(AssemblyReference assemblyRef)
				{
					if ((assemblyRef == null) || (assemblyRef.Aliases == null))
						return false;
					bool ignoreCase = !IsCaseSensitiveLanguage;
					List<string> aliases = new List<string>(assemblyRef.Aliases);
					foreach (string curAlias in aliases)
					{
						if (string.Compare(curAlias, alias, ignoreCase) == 0)
							return true;
					}
					return false;
				};
			return FindAssembly(predicate);
		}
		/// <summary>
		/// Searches DetailNodes in order; every entry is cast to AssemblyReference, so any other
		/// node type there throws InvalidCastException.
		/// </summary>
		public AssemblyReference FindAssembly(Predicate<AssemblyReference> predicate)
		{
			NodeList detailNodes = DetailNodes;
			if (detailNodes == null || detailNodes.Count == 0)
				return null;
			int count = detailNodes.Count;
			for (int i = 0; i < count; i++)
			{
				AssemblyReference assemblyRef = (AssemblyReference)detailNodes[i];
				if (predicate(assemblyRef))
					return assemblyRef;
			}
			return null;
		}
		public SourceFile FindDiskFile(string path)
		{
			return DiskFilesManager.FindDiskFile(path);
		}
		public SourceFile FindDiskFile(SourceFile file)
		{
			return DiskFilesManager.FindDiskFile(file);
		}
		/// <summary>
		/// Searches the project's Nodes, as GetOpenFiles does, comparing full paths without case;
		/// files known only to the disk manager are found with FindDiskFile.
		/// </summary>
		public SourceFile FindSourceFile(string fullName)
		{
			if ((fullName == null) || (fullName.Length == 0))
				return null;
			for (int index = 0; index < NodeCount; index++)
			{
				if (Nodes[index] is SourceFile)
				{
					SourceFile sourceFile = (SourceFile)Nodes[index];
					if (string.Compare(sourceFile.Name, fullName, true) == 0)
						return sourceFile;
				}
			}
			return null;
		}
		public IElement FindByFullNameInsideAssemblies(string fullName)
		{
            return FindByFullNameInsideAssemblies(fullName, false, true);
		}
		/// <summary>
		/// Searches the source of referenced projects first, then the source model's assemblies;
		/// with no source model only the referenced projects are searched.
		/// </summary>
		public IElement FindByFullNameInsideAssemblies(string fullName, bool cache, bool caseSensitive)
		{
			//find current project references
			IElement result = FindInReferencedProjects(fullName, caseSensitive);
			if (result != null)
				return result;
			if (SourceModel != null)
				return SourceModel.FindElementByFullName(fullName, cache, caseSensitive);
			return null;
		}
		public IElement FindElementByFullName(string fullName)
		{
			return FindElementByFullName(fullName, false, false);
		}
		public IElement FindElementByFullName(string fullName, bool caseSensitive)
		{
			return FindElementByFullName(fullName, false, false, caseSensitive);
		}
		public IElement FindElementByFullName(string fullName, bool searchInAssemblies, bool cache)
		{
			return FindElementByFullName(fullName, searchInAssemblies, cache, true);
		}
		/// <summary>
		/// Project symbols come first; referenced projects and assemblies are searched only when
		/// searchInAssemblies is set. The one- and two-argument overloads do not search assemblies,
		/// and the three-argument overload matches case-sensitively.
		/// </summary>
		public IElement FindElementByFullName(string fullName, bool searchInAssemblies, bool cache, bool caseSensitive)
		{
			IElement result = FindTypeOrNamespaceByFullNameInternal(fullName, caseSensitive);
			if (result != null)
				return result;

			if (searchInAssemblies)
			{
				result = FindByFullNameInsideAssemblies(fullName, cache, caseSensitive);
				if (result != null)
					return result;
			}
			return null;
		}
		public IElement FindElementInsideNamespace(string namespaceFullName, string name)
		{
			return FindElementInsideNamespaceInternal(namespaceFullName, name, this.IsCaseSensitiveLanguage);
		}
		public IElement FindElementInsideNamespace(string namespaceFullName, string name, bool isCaseSensitive)
		{
			return FindElementInsideNamespaceInternal(namespaceFullName, name, isCaseSensitive);
		}
		public IElement FindElementInsideParentNamespace(string namespaceFullName, string name)
		{
			return FindInParentNamespaceInternal(namespaceFullName, name, this.IsCaseSensitiveLanguage);
		}
		public IElement FindElementInsideParentNamespace(string namespaceFullName, string name, bool isCaseSensitive)
		{
			return FindInParentNamespaceInternal(namespaceFullName, name, isCaseSensitive);
		}
		public IElement FindElementInsideParentNamespace(IElement start, string name)
		{
			return FindInParentNamespaceInternal(start, name);
		}
		/// <summary>
		/// Returns null here; being virtual, derived projects can resolve names through include
		/// files.
		/// </summary>
		public virtual IElement FindElementInsideIncludes(string filePath, string name)
		{
			return null;
		}
		/// <summary>
		/// Searches this project's code, then referenced projects' code, then assemblies; the first
		/// non-empty collection wins, and an empty result is reported as null.
		/// </summary>
		public IElementCollection FindExtensionMethods(string nameSpace, string name, bool isCaseSensitive)
		{
			IElementCollection extMethods = FindExtensionMethodsInsideProject(nameSpace, name, isCaseSensitive);
			if ((extMethods != null) && (extMethods.Count > 0))
				return extMethods;
			extMethods = FindExtensionMethodsInsideAssemblies(nameSpace, name, isCaseSensitive);
			if ((extMethods != null) && (extMethods.Count > 0))
				return extMethods;
			return null;
		}
		[Obsolete("Use FindElementByFullName instead."), EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public IElement FindTypeOrNamespaceByFullName(string fullName, bool searchInAssemblies, bool cache, bool caseSensitive)
		{
			return FindElementByFullName(fullName, searchInAssemblies, cache, caseSensitive);
		}
		[Obsolete("Use FindElementByFullName instead."), EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public IElement FindTypeOrNamespaceByFullName(string fullName)
		{
			return FindElementByFullName(fullName);
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		[Obsolete("Use FindElementByFullName instead.")]
		public IElement FindTypeOrNamespaceByFullName(string fullName, bool searchInAssemblies, bool cache)
		{
			return FindElementByFullName(fullName, searchInAssemblies, cache);
		}
		[Obsolete("Use FindElementInsideNamespace instead."), EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public IElement FindInTheCurrentNamespace(string namespaceFullName, string name)
		{
			return FindElementInsideNamespace(namespaceFullName, name);
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		[Obsolete("Use FindElementInsideParentNamespace instead.")]
		public IElement FindInTheParentNamespace(string namespaceFullName, string name)
		{
			return FindElementInsideParentNamespace(namespaceFullName, name);
		}
		[Obsolete("Use FindElementInDefaultNamespace instead."), EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public IElement FindInDefaultNamespace(string name)
		{
			return FindElementInsideDefaultNamespace(name);
		}
		public IElement FindElementInsideDefaultNamespace(string name)
		{
			return FindInDefaultNamespaceInternal(name);
		}
		public IElement FindElementInsideDefaultNamespace(string name, bool isCaseSensitive)
		{
			return FindInDefaultNamespaceInternal(name, isCaseSensitive);
		}
		/// <summary>
		/// Keeps the files whose reference table contains the name, each paired with the lines
		/// where the name occurs.
		/// </summary>
		public NodeList FilterDiskFiles(string name)
		{
			DiskFileFilterPredicate predicate = delegate(SourceFile file, FileReferencesCache table)
			{
				if (!table.Contains(name))
					return null;
				int[] lines = table.GetLines(name);
				return new FilteredSourceFile(file, lines);
			};
			return FilterDiskFiles(predicate);
		}
		/// <summary>
		/// Same filter for a set of names, using the table's collection-based Contains and
		/// GetLines.
		/// </summary>
		public NodeList FilterDiskFiles(StringCollection names)
		{
			DiskFileFilterPredicate predicate = delegate(SourceFile file, FileReferencesCache table)
			{
				if (!table.Contains(names))
					return null;
				int[] lines = table.GetLines(names);
				return new FilteredSourceFile(file, lines);
			};
			return FilterDiskFiles(predicate);
		}
		/// <summary>
		/// Virtual hook that yields no namespaces here; whatever it returns is appended after the
		/// file and project imports.
		/// </summary>
		protected virtual string[] GetImportedNamespacesFromIncludeFiles(SourceFile file)
		{
			return new string[0];
		}
		/// <summary>
		/// Merges in this order: the file's using list in SortedList order, then project imports
		/// not already present, then namespaces from include files appended without a duplicate
		/// check. A null file gives an empty collection rather than null.
		/// </summary>
		public StringCollection GetFileImportedNamespaces(SourceFile file)
		{
			StringCollection wm = new StringCollection();
			if (file == null)
				return wm;
			SortedList usingList = file.UsingList;
			int i;
			if (usingList != null)
			{
				for (i = 0; i < usingList.Count; i++)
					wm.Add((string)usingList.GetByIndex(i));
			}
			StringCollection collection = this.ImportedNamespaces;
			if (collection != null && collection.Count > 0)
			{
				for (i = 0; i < collection.Count; i++)
				{
					if (!wm.Contains(collection[i]))
						wm.Add(collection[i]);
				}
			}
			string[] stringValues = GetImportedNamespacesFromIncludeFiles(file);
			if (stringValues != null)
				wm.AddRange(stringValues);
			return wm;
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void SetKind(string newValue)
		{
			_Kind = newValue;
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void SetProjectTypeGuids(string newValue)
		{
			_ProjectTypeGuids = newValue;
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void SetLanguage(string newValue)
		{
			_Language = newValue;
		}
		/// <summary>
		/// Keeps FilePath in step with the project file name.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void SetFullName(string fullName)
		{
			_FullName = fullName;
			SetFilePath(_FullName);
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void RenameProject(string newName)
		{
			_Name = newName;
		}
		/// <summary>
		/// Unlike SetFullName, this leaves FilePath unchanged.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void RenameProject(string newName, string newFullName)
		{
			_Name = newName;
			_FullName = newFullName;
		}
		/// <summary>
		/// Clears the model's caches and drops it; the next SourceModel read builds a new one
		/// unless the project is closed.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void ClearSourceModelCache()
		{
			if (_SourceModel != null)
			{
				_SourceModel.ClearCache();
				_SourceModel = null;
			}
		}
		/// <summary>
		/// After clearing, the first SourceModel read inside the loop builds a new cache, and every
		/// reference in DetailNodes is then registered with it again.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void RebuildSourceModelCache()
		{
			ClearSourceModelCache();
			if (DetailNodeCount <= 0)
				return;
			for (int index = 0; index < DetailNodeCount; index++)
			{
				AssemblyReference assemblyReference = DetailNodes[index] as AssemblyReference;
				if ((assemblyReference != null) && (SourceModel != null))
					SourceModel.AddAssemblyReference(assemblyReference);
			}
		}
		/// <summary>
		/// When DetailNodes is the shared NodeList.Empty instance it is left untouched; otherwise
		/// the reference leaves the list first and then the source model.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void RemoveReference(AssemblyReference assembly)
		{
			if (assembly == null)
				return;
			if (ReferenceEquals(DetailNodes, NodeList.Empty))
				return;
			DetailNodes.Remove(assembly);
			if (SourceModel != null)
				SourceModel.RemoveAssemblyReference(assembly);
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void RemoveReference(VSLangProj.Reference assembly)
		{
			if (assembly == null)
				return;
			AssemblyReference assemblyRef = FindAssembly(assembly);
			if (assemblyRef != null)
				RemoveReference(assemblyRef);
		}
		/// <summary>
		/// Finds the existing reference by exact name only, without comparing key token or version.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void ChangeReference(VSLangProj.Reference changeReference)
		{
			if (changeReference == null)
				return;
			AssemblyReference assemblyRef = FindAssembly(changeReference.Name);
			if (assemblyRef != null)
				ChangeReference(assemblyRef, changeReference);
		}
		/// <summary>
		/// Works as remove then add of a reference newly built from the IDE reference, so the
		/// replacement goes through AddReference and its source model registration.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void ChangeReference(AssemblyReference assemblyReference, VSLangProj.Reference changeReference)
		{
			if ((assemblyReference == null) || (changeReference == null))
				return;
			AssemblyReference newReference = AssemblyReference.CreateFromReference(changeReference);
			RemoveReference(assemblyReference);
			AddReference(newReference);
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void RemoveProjectItem(string path)
		{
			RemoveDiskFile(path);
		}
		/// <summary>
		/// Physical files are removed by their path; other items are treated as containers and
		/// their children are removed.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void RemoveProjectItem(EnvDTE.ProjectItem projectItem)
		{
			if (EnvDTEUtils.IsPhysicalFile(projectItem))
			{
				string fileName = projectItem.get_FileNames(0);
				RemoveDiskFile(fileName);
				return;
			}
			RemoveDiskFiles(projectItem);
		}
		/// <summary>
		/// oldName holds only the former file name; it is joined with the new file's folder, so the
		/// rename is taken to happen within one folder.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void RenameProjectItem(string oldName, EnvDTE.ProjectItem projectItem)
		{
			if (EnvDTEUtils.IsPhysicalFile(projectItem))
			{
				string FileName = projectItem.get_FileNames(0);
				string directory = Path.GetDirectoryName(FileName);
				string fileNameOld = Path.Combine(directory, oldName);
				RenameDiskFile(fileNameOld, FileName);
			}
		}
		/// <summary>
		/// Files open in an editor are kept, and the rest are handed to the manager for release;
		/// AllFilesCount is read once before the loop.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void ReleaseAllDiskFiles()
		{
			int count = AllFilesCount;
			if (count <= 0)
				return;
			NodeList files = AllFiles;
			for (int index = 0; index < count; index++)
			{
				SourceFile file = files[index] as SourceFile;
				if (file != null)
				{
					if (file.IsOpened)
						continue;
					ReleaseDiskFile(file);
				}
			}
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void ReleaseDiskFile(SourceFile file)
		{
			DiskFilesManager.ReleaseObject(file);
		}
		public bool HasReferenceTo(AssemblyReference assembly)
		{
			if (assembly == null)
				return false;
			return !(FindAssembly(assembly) == null);
		}
		/// <summary>
		/// Leaves the shared empty list untouched; the source model's copies of the references are
		/// not removed here.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void ClearAssemblies()
		{
			if (!ReferenceEquals(DetailNodes, NodeList.Empty))
				DetailNodes.Clear();
		}
		public bool ContainsReference(AssemblyReference reference)
		{
			return !(FindAssembly(reference) == null);
		}
		/// <summary>
		/// Elements found in the project symbols by their full name come from project source and
		/// are left as they are; others go to the source model, if there is one.
		/// </summary>
		public void CompleteElementIfNeeded(IElement element)
		{
			if (element == null)
				return;
			//can find symbol elements by full name only, if found it doesn't require completion
			IElement symbolElement = FindElementByFullNameInsideProjectSymbols(element.FullName);
			if (symbolElement != null)
				return;

			if (SourceModel == null)
				return;
			SourceModel.CompleteElementIfNeeded(element);
		}
		public void CompleteElement(IElement element, bool full)
		{
			if (SourceModel == null)
				return;
			SourceModel.CompleteElement(element, full);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RemoveDiskFile(string path)
		{
			RemoveDiskFile(path, true);
		}
		/// <summary>
		/// Clears the file's project symbols before the manager drops it; paths the manager does
		/// not know are ignored.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void RemoveDiskFile(string path, bool removeXaml)
		{
			SourceFile sourceFile = FindDiskFile(path);
			if (sourceFile == null)
				return;
			ClearProjectSymbols(sourceFile);
			DiskFilesManager.RemoveDiskFile(path);
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void RemoveDiskFile(SourceFile file)
		{
			if (file == null)
				return;
			RemoveDiskFile(file.Name);
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void RenameDiskFile(string oldName, string newName)
		{
			RenameDiskFile(oldName, newName, true);
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public virtual void RenameDiskFile(string oldName, string newName, bool renameXaml)
		{
			DiskFilesManager.RenameDiskFile(oldName, newName);
		}
		/// <summary>
		/// Runs after the folder has moved: lists the files now in newPath and renames each one's
		/// old path to its new one. Subfolders are not visited, and a missing or unreadable folder
		/// makes this do nothing.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void RenameDirectory(string oldPath, string newPath)
		{
			if (oldPath == null || newPath == null)
				return;
			string[] filesInside = null;
			try
			{
				filesInside = Directory.GetFiles(newPath);
			}
			catch
			{
                filesInside = null;
			}
            if (filesInside == null || filesInside.Length == 0)
                return;
			for (int index = 0; index < filesInside.Length; index++)
			{
				string fileName = Path.GetFileName(filesInside[index]);
				string oldFileName = Path.Combine(oldPath, fileName);
				string newFileName = Path.Combine(newPath, fileName);				
				RenameDiskFile(oldFileName, newFileName);
			}
		}
		/// <summary>
		/// In a misc project an unknown path is added on the spot; elsewhere it gives null. An
		/// already open file is returned as it is. Otherwise the object GetAliveObject returns is
		/// opened, and the file is added through AddSourceFile and opened.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public SourceFile OpenDiskFile(string path)
		{
			SourceFile file = DiskFilesManager.FindDiskFile(path);
			if (file == null)
			{
				if (IsMiscProject)
					file = AddDiskFile(path);
				if (file == null)
					return null;
			}
			if (file.IsOpened)
				return file;
            SourceFile proxy = DiskFilesManager.GetAliveObject(file) as SourceFile;
            if (proxy != null)
                proxy.Open(); //this line restores file content
			AddSourceFile(file);
			file.Open();
			return file;
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void CloseDiskFile(string path)
		{
			SourceFile file = DiskFilesManager.FindDiskFile(path);
			CloseDiskFile(file);
		}
		/// <summary>
		/// RemoveSourceFile clears the file's parent, so the project is assigned again before
		/// Close. In a misc project the file is also dropped from the disk list.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void CloseDiskFile(SourceFile file)
		{
			if (file == null)
				return;
			RemoveSourceFile(file);
			file.AssignProject(this);
			file.Close();
			if (IsMiscProject)
				RemoveDiskFile(file);
		}
		/// <summary>
		/// Under a lock on the tracked file, copies the given file's data into it with Synchronize
		/// and then has the manager replace its object with the given file; the tracked file is
		/// returned. An empty or untracked path returns the given file untouched, and a null file
		/// only replaces the object with null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SourceFile SynchronizeDiskFile(string path, SourceFile file)
		{
			if (path == null || path.Length == 0)
				return file;
			SourceFile proxy = DiskFilesManager.FindDiskFile(path);
			if (proxy == null)
				return file;
			lock(proxy)
			{
				if (file != null)
				{
					file.AssignProject(this);
					proxy.Synchronize(file);
				}
				DiskFilesManager.ReplaceObject(proxy, file);
			};
			return proxy;
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void RemoveSourceFile(string fullName)
		{
			SourceFile file = FindSourceFile(fullName);
			RemoveSourceFile(file);
		}
		/// <summary>
		/// Detaches a file from InnerNodes and resets its parent and index; files not in the list,
		/// or an empty shared list, are ignored.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void RemoveSourceFile(SourceFile file)
		{
			if (file == null)
				return;
			if (ReferenceEquals(InnerNodes, NodeList.Empty))
				return;
			if (!InnerNodes.Contains(file))
				return;
			InnerNodes.Remove(file);
			file.SetParent(null);
			file.SetIndex(-1);
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void RemoveImportedNamespace(string nameSpace)
		{
			_ImportedNamespaces.Remove(nameSpace);
		}
		/// <summary>
		/// Waits for background parsing first, so that, unless the wait runs out, the sync that
		/// follows is not skipped because the parse thread is active.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void SyncProjectSymbolsAfterWait()
		{
			WaitForCacheParsingThreadIfNeeded();
			SyncProjectSymbols();
		}
		/// <summary>
		/// Skipped entirely while the parse thread is active.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SyncProjectSymbols()
		{
			if (ParserThreadIsActive())
				return;
			if (SourceModel != null)
				SourceModel.SyncProjectSymbols();
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void BuildProjectSymbols(SourceFile file)
		{
			if (SourceModel != null)
				SourceModel.BuildProjectSymbols(file);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void BuildProjectSymbols()
		{
			if (SourceModel != null)
				SourceModel.BuildProjectSymbols();
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ClearProjectSymbols()
		{
			if (SourceModel != null)
				SourceModel.ClearProjectSymbols();
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ClearProjectSymbols(SourceFile proxy)
		{
			if (SourceModel != null)
				SourceModel.ClearProjectSymbols(proxy);
		}
		/// <summary>
		/// Invalidates the symbols of each file path the document reports as a child; disposed
		/// documents are skipped and any exception is swallowed.
		/// </summary>
		private void InvalidateProjectSymbolsForChildren(SourceFile fileNode)
		{
			IDocument document = fileNode.Document;
			if (document == null || document.IsDisposed || document.IsDisposing)
				return;
			try
			{
				string[] childPaths = document.GetChildFilePaths();
				if (childPaths == null || childPaths.Length == 0)
					return;
				int count = childPaths.Length;
				for (int i = 0; i < count; i++)
				{
					string childPath = childPaths[i];
					if (childPath == null || childPath.Length == 0)
						continue;
					InvalidateProjectSymbols(childPath);
				}
			}
			catch{}
		}
		/// <summary>
		/// Rooted paths pass through. Otherwise the base is the project file's folder, or FilePath
		/// itself when there is no project file, and a leading "~/" or "~\" is dropped. With
		/// FilePath "C:\Site" and no project file, "~/code/a.cs" becomes "C:\Site\code\a.cs".
		/// </summary>
		public string GetFullPath(string path)
		{
			if (Path.IsPathRooted(path))
				return path;
			string baseDir = FilePath;
			if (HasProjectFile)
				baseDir = Path.GetDirectoryName(FilePath);
			if (path.StartsWith("~/") || path.StartsWith("~\\"))
				path = path.Remove(0, 2);
			path = Path.Combine(baseDir, path);
			return Path.GetFullPath(path);
		}

		/// <summary>
		/// Marks the file as not needing a reload before invalidating it; InvalidateFiles passes
		/// true instead.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void InvalidateProjectSymbols(string path)
		{
			InvalidateProjectSymbolsCore(path, false);
		}

		/// <summary>
		/// Paths that are not tracked disk files are ignored.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void InvalidateProjectSymbolsCore(string path, bool needReload)
		{
			SourceFile sourceFile = FindDiskFile(path);
			if (sourceFile == null)
				return;
            sourceFile.NeedReload = needReload;
			InvalidateProjectSymbols(sourceFile);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void InvalidateFiles(string[] fileNames)
		{
			if (fileNames == null || fileNames.Length == 0)
				return;
			foreach (string fileName in fileNames)
				InvalidateProjectSymbolsCore(fileName, true);
		}
		/// <summary>
		/// Does nothing for a closed project or one without a source model. The check is repeated
		/// after OnFarCacheChanged because that notification runs solution and service code before
		/// the source model is touched.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void InvalidateProjectSymbols(SourceFile fileNode)
		{
			if (fileNode == null)
				return;
			if (IsClosed || SourceModel == null)
				return;
			OnFarCacheChanged();
			if (IsClosed || SourceModel == null)
				return;
			SourceModel.InvalidateProjectSymbols(fileNode);
		}
		/// <summary>
		/// AddDiskFile, InvalidateProjectSymbols and Close run this: the solution's resolving cache
		/// is cleared and, when present, the source model service is notified.
		/// </summary>
		protected virtual void OnFarCacheChanged()
		{
			SolutionElement soln = Solution;
			if (soln != null)
				soln.ClearResolvingCache();
            if (!ParserServices.HasSourceModelService)
                return;
            ISourceModelService ss = ParserServices.SourceModelService;
            ss.OnFarCacheChanged();
		}
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Use GetOpenFiles instead.")]
		public LanguageElementCollection GetSourceFiles()
		{
			return GetOpenFiles();
		}
		/// <summary>
		/// Returns a new collection holding the SourceFile nodes; other node types are skipped.
		/// </summary>
		public LanguageElementCollection GetOpenFiles()
		{
			LanguageElementCollection files = new LanguageElementCollection();
			for (int i = 0; i < Nodes.Count; i++)
			{
				if (Nodes[i] is SourceFile)
					files.Add((SourceFile)Nodes[i]);
			}
			return files;
		}
		/// <summary>
		/// Collects the types and namespaces of every tracked disk file, whether open or not.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public LanguageElementCollection GetTypesOrNamespaces()
		{
			LanguageElementCollection typesOrNamespaces = new LanguageElementCollection();
			NodeList diskFiles = AllFiles;
			for (int index = 0; index < diskFiles.Count; index++)
				typesOrNamespaces.AddRange(SourceModelUtils.GetTypesOrNamespaces(diskFiles[index] as LanguageElement));
			return typesOrNamespaces;
		}
		/// <summary>
		/// Virtual filter that GetModuleMembers applies to project symbols before treating them as
		/// types; this version selects namespaces.
		/// </summary>
		public virtual IElementFilter GetDirectlyVisibleMembersFilter()
		{
			return new ElementTypeFilter(LanguageElementType.Namespace);
		}

		public virtual FilesCacheBase CreateFilesCache(SolutionElement parent)
		{
			return null;
		}
		public virtual void SetFilesCache(FilesCacheBase cache)
		{
		}
		/// <summary>
		/// Walks a snapshot of the project symbol values; each element that passes the
		/// directly-visible filter and is a type adds its members matching the name, using the
		/// language's case rule and generic-name handling. The results from all such types are
		/// concatenated. ProjectSymbols is read directly, so a source model must exist.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IElementCollection GetModuleMembers(string name)
		{
			IElementCollection result = new IElementCollection();

			//current project
			ICollection keysAndValues = ProjectSymbols.Values;
			object[] elements = new object[keysAndValues.Count];
			keysAndValues.CopyTo(elements, 0);
			
			IElementFilter elementFilter = GetDirectlyVisibleMembersFilter();
			
			foreach (object obj in elements)
			{
				IElement element = obj as IElement;
				if (element == null)
					continue;
				if (!elementFilter.Apply(element))
					continue;
				ITypeElement typeElement = element as ITypeElement;
				if (typeElement == null)
					continue;
				IMemberElementCollection members = typeElement.Members;
				IElementCollection foundMembers = new IElementCollection();
				foundMembers.AddRange(members);

				bool hasGenericName = LiteModelUtils.HasGenericNameSeparator(name);
				ElementNameFilter nameFilter = new ElementNameFilter(name, IsCaseSensitiveLanguage, hasGenericName);
				foundMembers = nameFilter.Apply(foundMembers);

				if (foundMembers == null || foundMembers.Count == 0)
					continue;
				result.AddRange(foundMembers);
			}
			return result;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetRootNamespace(string namespaceName)
		{
			_RootNamespace = namespaceName;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetDefaultNamespace(string namespaceName)
		{
			_DefaultNamespace = namespaceName;
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void SetAssemblyName(string name)
		{
			_AssemblyName = name;
		}
		/// <summary>
		/// When the changed path is the project file itself, compared without case, CLR support,
		/// defines and options are reloaded first. A tracked source file then has its symbols
		/// invalidated and the manager's object for it replaced with null.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void NotifyFileChanged(string path)
		{
			if (path == null || path.Length == 0)
				return;
            if (!string.IsNullOrEmpty(path) && string.Compare(path, FilePath, true) == 0)
            {
                UpdateCLRSupportType();
                UpdateDefines();
                UpdateOptions();
            }
            SourceFile sourceFile = FindDiskFile(path);
            if (sourceFile == null)
				return;
            InvalidateProjectSymbols(sourceFile);
            DiskFilesManager.ReplaceObject(sourceFile, null);
		}
		/// <summary>
		/// Locks on the same object as GetSourceModelCache. Macro calls are written before the
		/// source model is cleared, because ClearSourceModelCache drops it. _IsClosed is set in the
		/// finally block, so a failure partway still leaves the project closed.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Close()
		{
            lock (this)
            {
                try
                {
                    SourceModel.WriteMacrosCalls();
                    OnFarCacheChanged();
                    OnClose();
                    ClearAssemblies();
                    ClearSourceModelCache();
                    DiskFilesWatcher.Stop();
                }
                finally
                {
                    _IsClosed = true;
                }
            }
		}
		/// <summary>
		/// Stops a watcher only if one was created; unlike Close, it never creates one.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void StopFileWatcher()
		{
			if (_DiskFilesWatcher != null)
				_DiskFilesWatcher.Stop();
		}
		public string GenerateUniqueBaseFileName(string baseFileName)
		{
			return GenerateUniqueBaseFileName(baseFileName, null);
		}
		/// <summary>
		/// Tries baseFileName, then baseFileName with 1, 2 and so on appended: "Form" with Form.cs
		/// on disk and Form1.cs absent gives "Form1". The loop stops after 100 checks and returns
		/// the last candidate built. Empty input is logged and gives an empty string.
		/// </summary>
		public string GenerateUniqueBaseFileName(string baseFileName, string ext)
		{
			if ((baseFileName == null) || (baseFileName.Length == 0))
			{
				Log.SendErrorWithStackTrace("Could not get a unique base file name because \"baseFileName\" is null or empty.");
				return string.Empty;
			}
			int count = 1;
			string newBaseFileName = baseFileName;
			while (count <= 100)
			{
				if (!SearchProjectForBaseFileName(newBaseFileName, ext))
					break;
				newBaseFileName = baseFileName + count;
				count++;
			}
			return newBaseFileName;
		}
		public bool SearchProjectForBaseFileName(string baseFileName)
		{
			return SearchProjectForBaseFileName(baseFileName, null);
		}
		/// <summary>
		/// Checks the disk with File.Exists on the path BuildFilePath builds, so a file that exists
		/// but is not part of the project still counts as taken.
		/// </summary>
		public bool SearchProjectForBaseFileName(string baseFileName, string ext)
		{
			if (AllFiles == null)
				return false;
			if ((baseFileName == null) || (baseFileName.Length == 0))
				return false;
			return File.Exists(BuildFilePath(baseFileName, ext));
		}
		public string BuildFilePath(string baseFileName)
		{
			return BuildFilePath(baseFileName, null);
		}
		/// <summary>
		/// Without an extension, the first entry of the language's semicolon-separated extension
		/// list is used; the file goes in the project file's folder. "Form1" with a list starting
		/// ".cs" and project "C:\Proj\App.csproj" gives "C:\Proj\Form1.cs".
		/// </summary>
		public string BuildFilePath(string baseFileName, string ext)
		{
			if ((FilePath == null) || (FilePath.Length == 0))
				return string.Empty;
			if ((baseFileName == null) || (baseFileName.Length == 0))
				return string.Empty;
			if (ext == null)
			{
				ILanguageService languageService = ParserServices.LanguageService;
				string[] extensions = languageService.SupportedFileExtensions.Split(';');
				if ((extensions == null) || (extensions.Length == 0))
				{
					Log.SendErrorWithStackTrace("Could not get file path because the list of support file extensions for the active language could not be retrieved.");
					return string.Empty;
				}
				ext = extensions[0];
			}
			string newFileName = Path.ChangeExtension(baseFileName, ext);
			string dir = Path.GetDirectoryName(FilePath);
			return Path.Combine(dir, newFileName);
		}
		/// <summary>
		/// Starts from an empty project and copies data in, so the imported namespaces, file
		/// manager and defines are fresh copies and the source model is built on first use.
		/// </summary>
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ProjectElement clone = new ProjectElement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public bool IsBuiltInType(string name)
		{
			return IsBuiltInType(null, name);
		}
		/// <summary>
		/// Uses the element's language when an element is given, otherwise the project language;
		/// without a language service the answer is false.
		/// </summary>
		public bool IsBuiltInType(IElement element, string name)
		{
			if (!ParserServices.HasLanguageService)
				return false;
			ILanguageService service = ParserServices.LanguageService;
			string language = (element != null) ? service.GetLanguageID(element) : this.Language;
			return service.IsBuiltInType(name, language);
		}
		public string GetFullTypeName(string name)
		{
			return GetFullTypeName(null, name);
		}
		/// <summary>
		/// Same language choice as IsBuiltInType; the name is returned unchanged when there is no
		/// language service.
		/// </summary>
		public string GetFullTypeName(IElement element, string name)
		{
			if (!ParserServices.HasLanguageService)
				return name;
			ILanguageService service = ParserServices.LanguageService;
			string language = (element != null) ? service.GetLanguageID(element) : this.Language;
			return service.GetFullTypeName(name, language);
		}
		public string GetSimpleTypeName(string name)
		{
			return GetSimpleTypeName(null, name);
		}
		/// <summary>
		/// Same language choice and fallback as GetFullTypeName.
		/// </summary>
		public string GetSimpleTypeName(IElement element, string name)
		{
			if (!ParserServices.HasLanguageService)
				return name;
			ILanguageService service = ParserServices.LanguageService;
			string language = (element != null) ? service.GetLanguageID(element) : this.Language;
			return service.GetSimpleTypeName(name, language);
		}
		/// <summary>
		/// Returns null when GetAppropriateParser finds no parser.
		/// </summary>
		public virtual LanguageElement Parse(ParserContext context, ISourceReader reader)
		{
			ParserBase parser = GetAppropriateParser(context);
			if (parser == null)
				return null;
			return parser.Parse(context, reader);
		}
		/// <summary>
		/// Virtual; returns null here.
		/// </summary>
		public virtual LanguageElementCollection GetDefaultProjectSymbols()
		{
			return null;
		}
		/// <summary>
		/// Builds "&lt;cache storage root&gt;\Projects\&lt;hashed project file path&gt;", giving
		/// each project file its own folder; empty when FilePath or the storage root is empty.
		/// </summary>
		public string GetStorageBasePath()
		{
			if (string.IsNullOrEmpty(FilePath))
				return string.Empty;
			string basePath = ZenmeRixPaths.GetInstance().CacheStorageRoot;
			if (string.IsNullOrEmpty(basePath))
				return string.Empty;
			basePath = Path.Combine(basePath, STR_ProjectsFolder);
			return Path.Combine(basePath, CacheUtils.GetHashedFileName(FilePath));
		}
		public string GetProjectRoot()
		{
			if (string.IsNullOrEmpty(FilePath))
				return string.Empty;
			return Path.GetDirectoryName(FilePath);
		}
		/// <summary>
		/// Returns null without a source model service.
		/// </summary>
		public IDecoupledStorage GetStorage(string page)
		{
			if (!ParserServices.HasSourceModelService)
				return null;
			ISourceModelService ss = ParserServices.SourceModelService;
			return ss.GetStorage(this, page);
		}
		public IDecoupledStorage GetStorage(string category, string page)
		{
			if (!ParserServices.HasSourceModelService)
				return null;
			ISourceModelService ss = ParserServices.SourceModelService;
			return ss.GetStorage(this, category, page);
		}
        /// <summary>
        /// Merges the defines, each mapped to its own name as value, and then writes the project
        /// macros through the source model.
        /// </summary>
        public void SetDefines(string[] defines)
        {
            SetDefinesCore(defines);
            WriteProjectMacros();
        }
		/// <summary>
		/// Existing keys keep their values; null or empty input does nothing.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void SetDefinesCore(string[] defines)
        {
            if (defines == null || defines.Length == 0)
                return;
            foreach (string define in defines)
            {
                if (!ValueDefines.ContainsKey(define))
                    ValueDefines.Add(define, define);
            }
        }
		/// <summary>
		/// Null values are skipped; other values overwrite existing entries or are added.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void SetDefinesCore(Dictionary<string, object> defines)
        {
            if (defines == null || defines.Count == 0)
                return;
            Dictionary<string, object>.KeyCollection keys = defines.Keys;
            object value;
            foreach (string key in keys)
            {
                value = defines[key];
                if (value == null)
                    continue;
                if (ValueDefines.ContainsKey(key))
                    ValueDefines[key] = value;
                else
                    ValueDefines.Add(key, value);
            }
        }
        /// <summary>
        /// Merges with overwrite and then writes the project macros through the source model.
        /// </summary>
        public void SetDefines(Dictionary<string, object> defines)
        {
            SetDefinesCore(defines);
            WriteProjectMacros();
        }
        /// <summary>
        /// Virtual and false here, which makes GetCLRSupportProperty return null and
        /// UpdateCLRSupportType fall back to Default.
        /// </summary>
        public virtual bool SupportsCLRSettings
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Reads "ManagedExtensions" from the active configuration of the IDE project with this
        /// project's name; any failure along that chain gives null.
        /// </summary>
        private EnvDTE.Property GetCLRSupportProperty()
		{
            if (!SupportsCLRSettings)
                return null;
			if (!ParserServices.HasSolutionService)
				return null;
            EnvDTE.Project envDTEProject = ParserServices.SolutionService.FindEnvDTEProject(this.Name);
            if (envDTEProject == null)
                return null;
            try
            {
                return envDTEProject.ConfigurationManager.ActiveConfiguration.Properties.Item("ManagedExtensions");
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// EnvDTE properties are indexed from 1; the first property whose name matches exactly is
        /// returned when its value is a string. Any exception, including one from a missing
        /// solution service, gives null.
        /// </summary>
        private string GetPropertyValue(string propertyName)
        {
            try
            {
                EnvDTE.Project project = ParserServices.SolutionService.FindEnvDTEProject(this.Name);
                if (project == null)
                    return null;
                EnvDTE.Properties properties = project.Properties;
                if (properties == null)
                    return null;
                for (int index = 1; index <= properties.Count; index++)
                {
                    EnvDTE.Property property = properties.Item(index);
                    if (property == null)
                        continue;
                    if (property.Name == propertyName)
                        return property.Value as string;
                }
            }
            catch{}
            return null;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetCLRSupport(CLRSupportType type)
        {
            _CLRSupport = type;
        }
        /// <summary>
        /// With no property the cached value resets to Default; a value that cannot be cast leaves
        /// the previous value in place.
        /// </summary>
        private void UpdateCLRSupportType()
        {
            CLRSupportType defaultValue = CLRSupportType.Default;
            EnvDTE.Property property = GetCLRSupportProperty();
            if (property == null)
            {
                _CLRSupport = defaultValue;
                return;
            }
            try
            {
                _CLRSupport = (CLRSupportType)property.Value;
            }
            catch
            { }
        }
        /// <summary>
        /// The setter writes only the IDE property; the getter keeps returning the cached field
        /// until UpdateCLRSupportType runs, as it does when the project file changes.
        /// </summary>
        public CLRSupportType CLRSupport
        {
            get
            {
                return _CLRSupport;
            }
            set
            {
                EnvDTE.Property property = GetCLRSupportProperty();
                if (property == null)
                    return;
                try
                {
                    property.Value = value;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Setting true selects None and setting false selects Default, each only when the current
        /// state differs and only if SupportsCLRSettings is true.
        /// </summary>
        public bool HasNativeCompileOptions
        {
            get
            {
                return CLRSupport == CLRSupportType.None;
            }
            set
            {
                if (!SupportsCLRSettings)
                    return;
				
                CLRSupportType curValue = CLRSupport;
                if (value && curValue == CLRSupportType.None)
                    return;
                if (!value && curValue != CLRSupportType.None)
                    return;
                if (value)
                    CLRSupport = CLRSupportType.None;
                else
                    CLRSupport = CLRSupportType.Default;
            }
        }
        /// <summary>
        /// Setting false acts only when the current value is OldSyntax, moving it to Default;
        /// setting true selects OldSyntax. A language service that supports CLR settings is
        /// required.
        /// </summary>
        public bool HasOldSyntaxCompileOptions
        {
            get
            {
                return CLRSupport == CLRSupportType.OldSyntax;
            }
            set
            {
				if (ParserServices.LanguageService == null || !ParserServices.LanguageService.SupportsCLRSettings)
					return;
                if (!value && CLRSupport != CLRSupportType.OldSyntax)
                    return;
                CLRSupport = value ? CLRSupportType.OldSyntax : CLRSupportType.Default;
            }
        }
		[EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Use AllOpenFiles instead.")]
		public IEnumerable AllSourceFiles
		{
			get
			{
                return AllOpenFiles;
            }
        }
		public IEnumerable AllOpenFiles
		{
			get
			{
                return GetOpenFiles();
			}
		}
		/// <summary>
		/// Evaluated lazily; every AllFiles entry is cast to SourceFile and every namespace to
		/// Namespace, so another type throws during enumeration.
		/// </summary>
		public IEnumerable AllNamespaces
		{
			get
			{
                foreach (SourceFile file in AllFiles)
				{
					foreach (Namespace ns in file.AllNamespaces)
						yield return ns;
				}
			}
		}

		/// <summary>
		/// Evaluated lazily with the same casts, here to SourceFile and TypeDeclaration.
		/// </summary>
		public IEnumerable AllTypes
		{
			get
			{
                foreach (SourceFile file in AllFiles)
                {
					foreach (TypeDeclaration type in file.AllTypes)
						yield return type;
                }
			}
		}

		#region IProjectElement Members
		/// <summary>
		/// Converts the NodeList to a typed array; interface callers get an empty array rather than
		/// null.
		/// </summary>
		FilteredSourceFile[] IProjectElement.FilterDiskFiles(string name)
		{
			NodeList result = FilterDiskFiles(name);
			if (result == null)
				return new FilteredSourceFile[0];
			return (FilteredSourceFile[])result.ToArray(typeof(FilteredSourceFile));
		}
		FilteredSourceFile[] IProjectElement.FilterDiskFiles(StringCollection names)
		{
			NodeList result = FilterDiskFiles(names);
			if (result == null)
				return new FilteredSourceFile[0];
			return (FilteredSourceFile[])result.ToArray(typeof(FilteredSourceFile));
		}
		/// <summary>
		/// Copies the whole disk file list, not only the open files, into a new collection.
		/// </summary>
		ISourceFileCollection IProjectElement.GetAllFiles()
		{
			LiteSourceFileCollection list = new LiteSourceFileCollection();
			NodeList files = AllFiles;
			if (files == null)
				return list;
			list.AddRange(files);
			return list;
		}
		IElement IProjectElement.FindByFullNameInsideAssemblies(string fullName, bool cache, bool caseSensitive)
		{
			return FindByFullNameInsideAssemblies(fullName, cache, caseSensitive);
		}
		IElement IProjectElement.FindElementInsideDefaultNamespace(string name)
		{
			return FindElementInsideDefaultNamespace(name);
		}
		IElement IProjectElement.FindElementInsideDefaultNamespace(string name, bool isCaseSensitive)
		{
			return FindElementInsideDefaultNamespace(name, isCaseSensitive);
		}
		IElement IProjectElement.FindElementInsideNamespace(string namespaceFullName, string name)
		{
			return FindElementInsideNamespace(namespaceFullName, name);
		}
		IElement IProjectElement.FindElementInsideNamespace(string namespaceFullName, string name, bool isCaseSensitive)
		{
			return FindElementInsideNamespace(namespaceFullName, name, isCaseSensitive);
		}
		IElement IProjectElement.FindElementInsideParentNamespace(string namespaceFullName, string name)
		{
			return FindElementInsideParentNamespace(namespaceFullName, name);
		}
		IElement IProjectElement.FindElementInsideParentNamespace(string namespaceFullName, string name, bool isCaseSensitive)
		{
			return FindElementInsideParentNamespace(namespaceFullName, name, isCaseSensitive);
		}
		IElement IProjectElement.FindTypeOrNamespaceByFullName(string fullName, bool searchInAssemblies, bool cache)
		{
			return FindElementByFullName(fullName, searchInAssemblies, cache);
		}
		StringCollection IProjectElement.GetFileImportedNamespaces(ISourceFile file)
		{
			return GetFileImportedNamespaces(file as SourceFile);
		}
		IElementCollection IProjectElement.GetModuleMembers(string name)
		{
			return GetModuleMembers(name);
		}
		ISourceFile IProjectElement.FindDiskFile(string path)
		{
			return FindDiskFile(path);
		}
		ISourceFile IProjectElement.FindDiskFile(ISourceFile file)
		{
			return FindDiskFile(file as SourceFile);
		}
        ISolutionElement IProjectElement.Solution
        {
            get
            {
                return Solution;
            }
        }
        /// <summary>
        /// True for projects that have no project file.
        /// </summary>
        bool IProjectElement.CanUseAspImportedNamespaces
        {
            get
            {
                return !HasProjectFile;
            }
        }
        #endregion
		#region LanguageElement Members
		public override int GetImageIndex()
		{
			return 135;
		}
		#endregion
		#region Properties
		/// <summary>
		/// Created on first use with the language service available at that moment.
		/// </summary>
		protected SourceFileManager DiskFilesManager
		{
			get
			{
				if (_DiskFilesManager == null)
					_DiskFilesManager = new SourceFileManager(ParserServices.LanguageService);
				return _DiskFilesManager;
			}
		}
		private DiskFilesWatcher DiskFilesWatcher
		{
			get
			{
				if (_DiskFilesWatcher == null)
					_DiskFilesWatcher = new DiskFilesWatcher(this);
				return _DiskFilesWatcher;
			}
		}
		/// <summary>
		/// Asks the language service about the project language; false without a service.
		/// </summary>
		public bool SupportsRootNamespace
		{
			get
			{
				if (!ParserServices.HasLanguageService)
					return false;
				ILanguageService languageService = ParserServices.LanguageService;
				return languageService.SupportsRootNamespace(this.Language);
			}
		}
		public bool IsClosed
		{
			get
			{
				return _IsClosed;
			}
		}
		public string Kind
		{
			get
			{
				return _Kind;
			}
		}
		public string ProjectTypeGuids
		{
			get
			{
				return _ProjectTypeGuids;
			}
		}
		public string FullName
		{
			get
			{
				return _FullName;
			}
		}
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Use OpenFileCount instead.")]
        public int SourceFileCount
		{
			get
			{
                return OpenFileCount;
			}
		}
		/// <summary>
		/// Rebuilds the open-file list on every read.
		/// </summary>
		public int OpenFileCount
		{
			get
			{
				NodeList result = GetOpenFiles();
                if (result == null)
                    return 0;
                return result.Count;
			}
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never),
		Obsolete("Use OpenFiles instead.")]
		public NodeList SourceFiles
		{
			get
			{
				return OpenFiles;
			}
		}
		public NodeList OpenFiles
		{
			get
			{
				return GetOpenFiles();
			}
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never),
		Obsolete("Use AllFilesCount instead.")]
		public int DiskFileCount
		{
			get
			{
                return AllFilesCount;
			}
		}
		/// <summary>
		/// Zero while the manager has not been created, and reading it does not create one.
		/// </summary>
		public int AllFilesCount
		{
			get
			{
                if (_DiskFilesManager == null)
                    return 0;
                return AllFiles.Count;
			}
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never),
		Obsolete("Use AllFiles instead.")]
		public NodeList DiskFiles
		{
			get
			{
                return AllFiles;
			}
		}
		/// <summary>
		/// NodeList.Empty until the manager exists.
		/// </summary>
		public NodeList AllFiles
		{
			get
			{
                if (_DiskFilesManager == null)
                    return NodeList.Empty;
                return _DiskFilesManager.DiskFiles;
			}
		}
		/// <summary>
		/// References are kept as the project's DetailNodes.
		/// </summary>
		public NodeList AssemblyReferences
		{
			get
			{
				return DetailNodes;
			}
		}
		/// <summary>
		/// Passes zero scope options; options matter only on the call that builds the cache.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ProjectSourceModelCache SourceModel
		{
			get
			{
                return GetSourceModelCache(0);
			}
		}
		/// <summary>
		/// Double-checked: the unlocked checks return quickly once the cache exists, and the checks
		/// repeated under the lock on this make sure one cache is built and none after Close. The
		/// options reach CreateSourceModel only on that first build.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public ProjectSourceModelCache GetSourceModelCache(ScopeOptions options)
		{
			if (_IsClosed)
				return null;
			if (_SourceModel != null)
				return _SourceModel;
			lock (this)
			{
				if (_IsClosed)
					return null;
				if (_SourceModel != null)
					return _SourceModel;
				_SourceModel = CreateSourceModel(options);
				if (_SourceModel != null)
					_SourceModel.AssignProject(this);
				return _SourceModel;
			}
		}
		/// <summary>
		/// Null without a source model; several lookups above read it without a null check.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Hashtable ProjectSymbols
		{
			get
			{
                if (SourceModel == null)
                    return null;
				return SourceModel.ProjectSymbols;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Hashtable FileTables
		{
			get
			{
                if (SourceModel == null)
                    return null;
				return SourceModel.FileTables;
			}
		}
		/// <summary>
		/// Returns itself, so asking any element of this tree for its project ends here.
		/// </summary>
		public override ProjectElement Project
		{
			get
			{
				return this;
			}
		}
		public bool IsMiscProject
		{
			get
			{
				return EnvDTEUtils.IsMiscProject(Kind);
			}
		}
		public bool IsUnmodeledProject
		{
			get
			{
				return EnvDTEUtils.IsUnmodeledProject(Kind);
			}
		}
		public bool IsValidProject
		{
			get
			{
				return EnvDTEUtils.IsValidProject(Kind);
			}
		}
		public override LanguageElementType ElementType
		{
			get
			{
				return LanguageElementType.ProjectElement;
			}
		}
		public StringCollection ImportedNamespaces
		{
			get
			{
				return _ImportedNamespaces;
			}
		}
		public string RootNamespace
		{
			get
			{
				return _RootNamespace;
			}
		}
		/// <summary>
		/// True once a root namespace has been set, even an empty one.
		/// </summary>
		public bool HasRootNamespace
		{
			get
			{
				return (_RootNamespace != null);
			}
		}
		/// <summary>
		/// Read lazily from the IDE's DefaultNamespace property; while that read gives null the
		/// field stays null and the IDE is asked again on the next read.
		/// </summary>
		public string DefaultNamespace
		{
			get
			{
                if (_DefaultNamespace != null)
                    return _DefaultNamespace;
                string ns = GetPropertyValue(STR_DefaultNamespace);
                if (ns != null)
                    _DefaultNamespace = ns;
				return _DefaultNamespace;
			}
		}
        /// <summary>
        /// Read lazily from the IDE's AssemblyName property, with the same retry-on-null behaviour
        /// as DefaultNamespace.
        /// </summary>
        public string AssemblyName
        {
            get
            {
                if (_AssemblyName != null)
                    return _AssemblyName;
                string an = GetPropertyValue(STR_AssemblyName);
                if (an != null)
                    _AssemblyName = an;
                return _AssemblyName;
            }
        }
        /// <summary>
        /// Reads the field only, so it is false until DefaultNamespace has been read successfully
        /// or set.
        /// </summary>
        public bool HasDefaultNamespace
		{
			get
			{
				return (_DefaultNamespace != null);
			}
		}
		/// <summary>
		/// Uses the element's language when a language service exists, otherwise the project's own
		/// rule.
		/// </summary>
		public bool IsCaseSensitive(IElement element)
		{
			if (!ParserServices.HasLanguageService)
				return this.IsCaseSensitiveLanguage;
			if (element != null)
				return ParserServices.LanguageService.IsLanguageCaseSensitive(element);
			return this.IsCaseSensitiveLanguage;
		}
		/// <summary>
		/// Computed on the first read and kept: no language service means case-sensitive, and later
		/// changes to Language do not change the result.
		/// </summary>
		public bool IsCaseSensitiveLanguage
		{
			get
			{
				if (_IsCaseSensitiveLanguageSet)
					return _IsCaseSensitiveLanguage;
				_IsCaseSensitiveLanguageSet = true;
				if (!ParserServices.HasLanguageService)
				{
					_IsCaseSensitiveLanguage = true;
					return _IsCaseSensitiveLanguage;
				}
				ILanguageService languageService = ParserServices.LanguageService;
				_IsCaseSensitiveLanguage = languageService.IsCaseSensitiveLanguage(Language);
				return _IsCaseSensitiveLanguage;
			}
		}
		public string Language
		{
			get
			{
				return _Language;
			}
			set
			{
				_Language = value;
			}
		}
		public static bool UsingCodeModel
		{
			get
			{
				return _UsingCodeModel;
			}
			set
			{
				if (_UsingCodeModel == value)
					return;
				_UsingCodeModel = value;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool UseSourceModelCache
		{
			get
			{
				return _UseSourceModelCache;
			}
			set
			{
				_UseSourceModelCache = value;
			}
		}
        /// <summary>
        /// Empty array without a source model.
        /// </summary>
        public string[] FriendAssemblyNames
        {
            get
            {
                if (SourceModel == null)
                    return new string[0];
                return SourceModel.FriendAssemblyNames;
            }
        }
        public bool HasProjectFile
        {
            get
            {
                return _HasProjectFile;
            }
            set
            {
                _HasProjectFile = value;
            }
        }
        public bool IsWebSite
        {
            get
            {
                return _IsWebSite;
            }
            internal set
            {
                _IsWebSite = value;
            }
        }
        /// <summary>
        /// Upper-cases the GUID list first, so lowercase GUIDs still match STR_WapTypeGuid.
        /// </summary>
        public bool IsWebApplication
        {
            get
            {
                string guids = ProjectTypeGuids;
                if (string.IsNullOrEmpty(guids))
                    return false;
                guids = guids.ToUpper();
                return guids.Contains(STR_WapTypeGuid);
            }
        }
        public OptionStrict OptionStrict
        {
            get
            {
                return _OptionStrict;
            }
            set
            {
                _OptionStrict = value;
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OptionInfer OptionInfer
        {
            get
            {
                return _OptionInfer;
            }
            set
            {
                _OptionInfer = value;
            }
        }
        /// <summary>
        /// Built from the ValueDefines keys on first read; null when there are no defines.
        /// </summary>
        public string[] Defines
        {
            get
            {
                if (_Defines == null)
                    _Defines = GetDefines(_ValueDefines);
                return _Defines;
            }
        }
        /// <summary>
        /// Empties the values and the key cache while keeping the dictionary itself.
        /// </summary>
        public void ResetDefines()
        {
            if (_ValueDefines != null)
                _ValueDefines.Clear();
            _Defines = null;
        }
        public Dictionary<string, object> ValueDefines
        {
            get
            {
                if (_ValueDefines == null)
                    _ValueDefines = GetValueDefines();
                return _ValueDefines;
            }
        }
		/// <summary>
		/// Creates an empty map and clears the cached key array, so Defines is rebuilt on its next
		/// read.
		/// </summary>
		private Dictionary<string, object> GetValueDefines()
		{
			_Defines = null;
			return new Dictionary<string, object>();
		}
		/// <summary>
		/// Compares only the file name part, without case, so files with the same name in different
		/// folders are all returned.
		/// </summary>
		public IEnumerable<SourceFile> GetFilesByName(string name)
		{
			Predicate<SourceFile> predicate = delegate(SourceFile file)
			{
				if (file == null)
					return false;
				string fileName = Path.GetFileName(file.Name);
				return string.Compare(fileName, name, true) == 0;
			};
			return GetFiles(predicate);
		}
		/// <summary>
		/// Evaluated lazily; entries that are not SourceFile reach the predicate as null.
		/// </summary>
		public IEnumerable<SourceFile> GetFiles(Predicate<SourceFile> predicate)
		{
			if (predicate == null)
				yield break;
			NodeList files = AllFiles;
			if (files == null)
				yield break;
			int count = files.Count;
			for (int i = 0; i < count; i++)
			{
				SourceFile file = files[i] as SourceFile;
				if (predicate(file))
					yield return file;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
        public virtual FilesCacheBase ParsedFilesCache
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// Returns null without a source model.
        /// </summary>
        public List<string> GetMacroCallFiles(string name)
        {
            if (SourceModel == null)
                return null;
            return SourceModel.GetMacroCallFiles(name);
        }
        /// <summary>
        /// Uses SourceModel directly and so needs one; on a closed project SourceModel is null.
        /// </summary>
        public void RemoveFilePathsForMacroCalls(List<string> macrosCalls, string fileName)
        {
            SourceModel.RemoveFilePathsForMacroCalls(macrosCalls, fileName);
        }
		/// <summary>
		/// Persists the current defines through the source model, which must exist.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void WriteProjectMacros()
        {
            SourceModel.WriteProjectMacros();
        }
		/// <summary>
		/// Reads the stored macro calls, then merges the stored define values into ValueDefines,
		/// overwriting existing keys.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void ReadPreprocessorInfo()
        {
            SourceModel.ReadMacrosCalls();
            SetDefinesCore(SourceModel.ReadProjectMacrosWithValues());
        }
        #endregion
    }
}
