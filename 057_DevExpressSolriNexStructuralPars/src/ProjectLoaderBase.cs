/*
 * Builds a ProjectElement from an EnvDTE project. LoadProject first rejects unsupported projects
 * and creates the element through CreateProject, then fills it in a fixed order: language and
 * kind, VB Option Strict, type GUIDs, full name, disk files, root namespace, assembly name,
 * references, imported namespaces, defines and extra disk files. Most steps are virtual hooks, and
 * most catch and log their own exceptions so that one unreadable property does not stop the load.
 * ReloadDefines compares the element's stored defines with those from ReadDefines, gathers the
 * files that use any added, removed or changed define, and only then replaces the defines and
 * invalidates those files.
 */
using System;
using EnvDTE;
using VSLangProj;
using DevExpress.ZenmeRix.WebProjectInfo;
using DevExpress.SolriNex.VSCore;
using DevExpress.SolriNex.Diagnostics.Parser;
using DevExpress.ZenmeRix.Interop;
using System.IO;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
    using Properties = EnvDTE.Properties;
    public class ProjectLoaderBase {
        /// <summary>
        /// Holds ';' and ',' and is handed out through the virtual Separator property, which a
        /// subclass can replace.
        /// </summary>
        private char[] _Separator = new char[] {';', ','};
        public ProjectLoaderBase() {
        }

        private void LogProperties(Properties properties) {
            EnvDTEUtils.LogProperties(properties);
        }

        /// <summary>
        /// Returns null when project.Object is not a VSProject, and also when reading it throws,
        /// after logging. LoadAssemblyReferencies treats that null as the cue to try the web site
        /// path.
        /// </summary>
        private VSProject GetVSLangProject(Project project) {
            if (project == null) return null;

            VSProject result = null;

            try {
                if (!(project.Object is VSProject))
                    return null;

                result = (VSProject)project.Object;
            }
            catch (Exception ex) {
                Log.SendException(ex);
            }

            return result;
        }

        /// <summary>
        /// Acts only when the element's language is exactly "Basic", compared case-sensitively. Off
        /// is set before the property is read, so a missing property or an unlisted enum value
        /// leaves the element at Off.
        /// </summary>
        private void LoadStrictOptionForVB(Project project, ProjectElement projectElement) {
            if (project == null || projectElement == null) return;

            #region Check Properties
            if (string.IsNullOrEmpty(projectElement.Language)) return;
            if (string.Compare(projectElement.Language, "Basic") != 0) return;
            #endregion
            projectElement.OptionStrict = OptionStrict.Off;

            EnvDTE.Property optionStrict = EnvDTEUtils.GetProperty(project.Properties, "OptionStrict");
            if (optionStrict == null) return;

            prjOptionStrict vsOptionStrict = (prjOptionStrict)optionStrict.Value;

            switch (vsOptionStrict) {
                case prjOptionStrict.prjOptionStrictOn:
                    projectElement.OptionStrict = OptionStrict.On;
                    break;
                case prjOptionStrict.prjOptionStrictOff:
                    projectElement.OptionStrict = OptionStrict.Off;
                    break;
            }
        }

        private void LoadInferOptionForVB(Project project, ProjectElement projectElement) {
        }

        /// <summary>
        /// Falls back to "&lt;UNKNOWN&gt;" when the project or its name is null, so log messages
        /// always get a name.
        /// </summary>
        private string GetProjectNameForLog(Project project) {
            return project != null && project.Name != null ? project.Name : "<UNKNOWN>";
        }

        protected virtual ProjectElement CreateProject(string name) {
            return new ProjectElement(name);
        }

        /// <summary>
        /// Unmodeled projects are rejected here, which makes LoadProject return null for them.
        /// </summary>
        protected virtual bool IsSupported(Project project) {
            return !EnvDTEUtils.IsUnmodeledProject(project);
        }

        /// <summary>
        /// Asks the language service for the loader that matches the referenced project, so that
        /// loader's own GetProjectOutputFilePath override computes the path. Returns an empty
        /// string when there is no project, no language service or no loader.
        /// </summary>
        protected virtual string GetSourceProjectOutputFilePath(Project project) {
            if (project == null) return string.Empty;

            if (!ParserServices.HasLanguageService) return string.Empty;
            ILanguageService lang = ParserServices.LanguageService;
            ProjectLoaderBase loader = lang.GetProjectLoader(project);
            if (loader == null) return string.Empty;
            
            return loader.GetProjectOutputFilePath(project);
        }

        /// <summary>
        /// For a reference to another project, points the reference at that project's built output.
        /// An empty result leaves the reference as created, and exceptions are logged instead of
        /// thrown.
        /// </summary>
        protected virtual void SetAssemblyReferencePath(AssemblyReference assemblyReference, Reference reference) {
            if (reference == null || assemblyReference == null) return;

            try {
                string outPutFileName = GetSourceProjectOutputFilePath(reference.SourceProject);
                if (outPutFileName != null && outPutFileName.Length > 0)
                    assemblyReference.SetFilePath(outPutFileName);
            }
            catch (Exception e){
                Log.SendException("Couldn't set correct assembly reference path.", e);
            }
        }

        /// <summary>
        /// Web site projects expose no VSProject, so their references come from the web project
        /// info instead. A reference with no full path is resolved by its strong name. If that
        /// fails, it is still added, just without a path. An exception skips all remaining
        /// references.
        /// </summary>
        private void LoadWebProjectAssemblyReferences(ProjectElement projectElement, Project project) {
            if (projectElement == null || project == null) return;

            try {
                DevExpress.ZenmeRix.WebProjectInfo.WebProjectInfo info = Manager.WebProject.CreateProjectInfo(project);
                if (info == null) return;

                WebSiteReferenceInfo[] references = info.GetAssemblyReferences();
                foreach (WebSiteReferenceInfo reference in references) {
                    AssemblyReference assemblyReference = new AssemblyReference(reference);
                    if (reference.FullPath == null || reference.FullPath.Length == 0) {
                        string assemblyPath = GetAssemblyPath(reference.StrongName);
                        if (assemblyPath != null && assemblyPath.Length > 0)
                            assemblyReference.SetFilePath(assemblyPath);
                    }

                    projectElement.AddReference(assemblyReference);
                }
            }
            catch (Exception ex) {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Returns null for an empty name and also when the lookup throws; that exception is
        /// swallowed without logging.
        /// </summary>
        private string GetAssemblyPath(string name) {
            if (name == null || name.Length == 0) return null;

            string path = null;
            try {
                path = FrameworkHelper.GetAssemblyPath(name);
            }
            catch (Exception) {
                path = null;
            }

            return path;
        }

        /// <summary>
        /// A project that is not a VSProject gets references only if it is a web project, in which
        /// case it is also marked as a web site. Any other project is left without references.
        /// </summary>
        protected virtual void LoadAssemblyReferencies(ProjectElement projectElement, Project project) {
            if (projectElement == null || project == null) return;
            
            VSProject vsproject = GetVSLangProject(project);
            if (vsproject == null) {
                if (EnvDTEUtils.IsWebProject(project)) {
                    projectElement.IsWebSite = true;
                    LoadWebProjectAssemblyReferences(projectElement, project);
                }
                return;
            }

            // The automation collection is 1-based, so the loop runs from 1 through Count
            // inclusive.
            for (int i = 1; i <= vsproject.References.Count; i++) {
                Reference reference = vsproject.References.Item(i);
                if (reference != null) {
                    AssemblyReference assemblyReference = AssemblyReference.CreateFromReference(reference);
                    // Only project-to-project references are repointed to the source project's
                    // output. The others keep the path chosen by CreateFromReference.
                    if (reference.SourceProject != null)
                        SetAssemblyReferencePath(assemblyReference, reference);

                    projectElement.AddReference(assemblyReference);
                }
            }
        }

        /// <summary>
        /// Copies the project-level imports into the element, skipping null and empty names.
        /// Indexing is 1-based, and an exception is logged and ends the copy early.
        /// </summary>
        protected virtual void LoadNamespaceImports(ProjectElement projectElement, Project project) {
            if (projectElement == null || project == null) return;

            if (!(project.Object is VSProject)) return;

            try {
                VSProject vsProject = (VSProject)project.Object;
                if (vsProject == null) return;
                Imports imports = vsProject.Imports;
                if (imports == null) return;
                
                for (int i = 1; i <= imports.Count; i++) {
                    string name = imports.Item(i);
                    if (name != null && name.Length != 0)
                        projectElement.AddImportedNamespace(name);
                }
            }
            catch (Exception e) {
                Log.SendException("Exception when loading project imported namespaces.", e);
            }
        }

        /// <summary>
        /// Applies only to web applications. It adds the ASP imported namespaces reported by the
        /// source model service after the project imports loaded just before it.
        /// </summary>
        protected virtual void LoadNamespaceImportsFromConfig(ProjectElement projectElement) {
            if (projectElement == null || !projectElement.IsWebApplication) return;

            ISourceModelService service = ParserServices.SourceModelService;
            if (service == null) return;
            
            StringCollection namespaces = service.GetAspImportedNamespaces(projectElement);
            if (namespaces == null) return;

            for (int i = 0; i < namespaces.Count; i++)
                projectElement.AddImportedNamespace(namespaces[i]);
        }

        /// <summary>
        /// Scans properties by name and stops at the first "RootNamespace". A value that is not a
        /// string becomes null through "as", and nothing is set. Elements that support a root
        /// namespace get it as root; all others get it as their default namespace.
        /// </summary>
        protected virtual void LoadRootNamespace(ProjectElement projectElement, Project project) {
            if (project == null) return;
            
            try {
                Properties properties = project.Properties;
                if (properties == null) return;

                string name = null;
                for (int i = 1; i <= properties.Count; i++) {
                    EnvDTE.Property property = properties.Item(i);
                    if (property != null && property.Name == "RootNamespace") {
                        name = property.Value as string;
                        break;
                    }
                }

                if (name == null || name.Length == 0) return;

                if (projectElement.SupportsRootNamespace)
                    projectElement.SetRootNamespace(name);
                else
                    projectElement.SetDefaultNamespace(name);
            }
            catch (Exception ex) {
                string projectName = project != null && project.Name != null ? project.Name : "<UNKNOWN>";
                Log.SendException(string.Format("Exception occurred when reading {0} property from '{1}' project.", "RootNamespace", projectName), ex);
            }
        }

        /// <summary>
        /// Uses the same scan for "AssemblyName". Once the property is found it is applied even if
        /// its value is not a string, in which case null is set.
        /// </summary>
        protected virtual void LoadAssemblyName(ProjectElement projectElement, Project project) {
            if (project == null) return;

            try {
                Properties properties = project.Properties;
                if (properties == null) return;

                for (int i = 1; i <= properties.Count; i++) {
                    EnvDTE.Property property = properties.Item(i);
                    if (property != null && property.Name == "AssemblyName") {
                        projectElement.SetAssemblyName(property.Value as string);
                        break;
                    }
                }
            }
            catch (Exception ex) {
                string projectName = GetProjectNameForLog(project);
                Log.SendException(string.Format("Exception occurred when reading {0} property from '{1}' project.", "AssemblyName", projectName), ex);
            }
        }

        /// <summary>
        /// An empty or missing GUID list leaves the element unchanged.
        /// </summary>
        protected virtual void SetProjectTypeGuids(ProjectElement projectElement, Project project) {
            if (projectElement == null || project == null) return;
            
            try {
                string guidList = SolutionUtils.GetProjectTypeGuids(project);
                if (!string.IsNullOrEmpty(guidList))
                    projectElement.SetProjectTypeGuids(guidList);
            }
            catch (Exception ex) {
                string projectName = GetProjectNameForLog(project);
                Log.SendException(string.Format("Exception occurred when reading project type guids from '{0}' project.", projectName), ex);
            }
        }

        /// <summary>
        /// Adds each file that sits directly in the "Generated_Code" folder under the project root.
        /// For example, a root of C:\P adds C:\P\Generated_Code\A.cs but nothing from its
        /// subfolders, because GetFiles without options is not recursive. A missing root or folder
        /// adds nothing.
        /// </summary>
        protected virtual void LoadSLGeneratedCodeDiskFiles(ProjectElement projectElement, Project project) {
            if (projectElement == null) return;
            try {
                string projRoot = projectElement.GetProjectRoot();
                if (string.IsNullOrEmpty(projRoot)) return;
                if (!Directory.Exists(projRoot)) return;

                string generatedCodeDir = Path.Combine(projRoot, "Generated_Code");
                if (!Directory.Exists(generatedCodeDir)) return;
                string[] files = Directory.GetFiles(generatedCodeDir);
                if (files == null || files.Length == 0) return;

                foreach (string file in files)
                    projectElement.AddDiskFile(file);
            }
            catch (Exception e) {
                string projectName = GetProjectNameForLog(project);
                Log.SendException(string.Format("Exception occurred when loading additional files from '{0}' project.", projectName), e);
            }
        }

        /// <summary>
        /// Extension point for extra files. The base version adds only the Generated_Code files.
        /// </summary>
        protected virtual void LoadAdditionalDiskFiles(ProjectElement projectElement, Project project) {
            LoadSLGeneratedCodeDiskFiles(projectElement, project);
        }

        public virtual string GetLanguageId(Project project) {
            return EnvDTEUtils.GetLanguageId(project);
        }

        /// <summary>
        /// Returns null for a null or unsupported project. The order matters where steps read
        /// earlier results.
        /// </summary>
        public virtual ProjectElement LoadProject(Project project) {
            if (project == null) return null;
            if (!IsSupported(project)) return null;

            ProjectElement projectElement = CreateProject(project.Name);
            // The language must be set before LoadStrictOptionForVB, which reads it to decide
            // whether the project is Visual Basic.
            string language = GetLanguageId(project);
            projectElement.SetLanguage(language);
            projectElement.SetKind(project.Kind);
            LoadStrictOptionForVB(project, projectElement);
            LoadInferOptionForVB(project, projectElement);
            SetProjectTypeGuids(projectElement, project);
            projectElement.SetFullName(project.FullName);
            projectElement.LoadDiskFiles(project);
            LoadRootNamespace(projectElement, project);
            LoadAssemblyName(projectElement, project);

            LoadAssemblyReferencies(projectElement, project);
            LoadNamespaceImports(projectElement, project);
            LoadNamespaceImportsFromConfig(projectElement);

            projectElement.ReadPreprocessorInfo();
            // With compareOnlyNames true, a define counts as changed on the first load only when
            // its name appears or disappears, never when only its value differs.
            ReloadDefines(projectElement, project, true);

            LoadAdditionalDiskFiles(projectElement, project);

            return projectElement;
        }

        /// <summary>
        /// Combines the project file's directory, the active configuration's OutputPath and
        /// AssemblyName plus ".dll". For example, C:\Src\App\App.csproj with OutputPath
        /// "bin\Debug\" and AssemblyName "App" gives C:\Src\App\bin\Debug\App.dll. Any missing
        /// piece yields an empty string, and an exception is logged before returning empty.
        /// </summary>
        public virtual string GetProjectOutputFilePath(Project project) {
            if (project == null) return string.Empty;

            try {
                Project prj = project;

                ConfigurationManager configurationManager = prj.ConfigurationManager;
                if (configurationManager == null) return string.Empty;

                Configuration configuration = configurationManager.ActiveConfiguration;
                if (configuration == null) return string.Empty;

                Properties properties = configuration.Properties;
                if (properties == null) return string.Empty;

                EnvDTE.Property property = properties.Item("OutputPath");
                if (property == null) return string.Empty;

                string outPutPath = (string)property.Value;
                string projectDir = System.IO.Path.GetDirectoryName(prj.FileName);
                string fullPath = System.IO.Path.Combine(projectDir, outPutPath);
                
                properties = prj.Properties;
                if (properties == null) return string.Empty;

                property = properties.Item("AssemblyName");
                if (property == null) return string.Empty;
                
                string assemblyName = (string)property.Value;

                string assemblyExtension = Path.GetExtension(assemblyName);

                // ".dll" is appended whatever the project's output type, so "App" always becomes
                // "App.dll".
                assemblyName += ".dll";

                if (fullPath == null || assemblyName == null) return string.Empty;
            
                fullPath = Path.Combine(fullPath, assemblyName);

                return fullPath;
            }
            catch (Exception e){
                Log.SendException("Couldn't set correct assembly reference path.", e);
            }

            return string.Empty;
        }


        #region ReloadOptions&Defines
        /// <summary>
        /// Empty hook; the base class reloads no options.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void ReloadOptions(ProjectElement project, Project prj) {
        }

        /// <summary>
        /// Passes compareOnlyNames false, so a define whose value changed also counts as changed,
        /// as far as IsEqualsValues reports it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void ReloadDefines(ProjectElement project, Project prj) {
            ReloadDefines(project, prj, false);
        }

        /// <summary>
        /// Stops without touching the project when nothing was added, removed or changed. Otherwise
        /// it resets, stores the new defines and invalidates affected files, even when that file
        /// list is empty. For example, previous {DEBUG, TRACE} and current {DEBUG, X} find X as new
        /// and TRACE as removed, so files calling either one are invalidated. With the base
        /// ReadDefines returning null, every previous define counts as removed.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ReloadDefines(ProjectElement project, Project prj, bool compareOnlyNames) {
            if (project == null) return;

            Dictionary<string, object> prevDefines = project.ValueDefines;
            Dictionary<string, object> currentDefines = ReadDefines(prj);

            bool hasNewMacros = false;
            string[] filesForInvalidate = GetFileNamesForInvalidate(compareOnlyNames, project, prevDefines, currentDefines, out hasNewMacros);
            // Despite its name, hasNewMacros is also true when defines were only removed or
            // changed.
            if (!hasNewMacros) return;

            project.ResetDefines();
            project.SetDefines(currentDefines);
            project.InvalidateFiles(filesForInvalidate);
        }

        /// <summary>
        /// Base version reports no defines. Subclasses return the project's current names and
        /// values.
        /// </summary>
        protected virtual Dictionary<string, object> ReadDefines(Project project) {
            return null;
        }

        /// <summary>
        /// Returns the active configuration, or null when there is no project or manager, or when
        /// any exception is thrown.
        /// </summary>
        protected Configuration GetConfiguration(Project project) {
            if (project == null) return null;
            try {
                ConfigurationManager configurationManager = project.ConfigurationManager;
                if (configurationManager == null) return null;
            
                return configurationManager.ActiveConfiguration;
            }
            catch {
                return null;
            }
        }

        /// <summary>
        /// New defines are current keys with no match in the previous set. Unnecessary ones are
        /// previous keys with no match in the current set. Returns null with hasNewMacros false
        /// when their union is empty.
        /// </summary>
        private string[] GetFileNamesForInvalidate(bool compareOnlyNames, ProjectElement projectElement, Dictionary<string, object> prevDefines, Dictionary<string, object> currentDefines,out bool hasNewMacros) {
            hasNewMacros = false;
            List<string> newMacros = GetNewDefines(compareOnlyNames, prevDefines, currentDefines);
            List<string> unnecessaryMacros = GetOldUnnecessaryDefines(compareOnlyNames, prevDefines, currentDefines);

            List<string> allMacrosForInvalidate = MergeCollections(newMacros, unnecessaryMacros);

            if (allMacrosForInvalidate == null || allMacrosForInvalidate.Count == 0) return null;

            hasNewMacros = true;
            return GetFileNamesForInvalidate(projectElement, allMacrosForInvalidate);
        }

        /// <summary>
        /// Builds the union of files that call any listed macro, keeping each file once in
        /// first-seen order. Returns an empty array when no file calls them.
        /// </summary>
        private string[] GetFileNamesForInvalidate(ProjectElement projectElement, List<string> definesNames) {
            if (projectElement == null || definesNames == null) return null;
            List<string> fileNames = new List<string>();
            foreach (string macroName in definesNames) {
                List<string> filesIncludesCurrentMacro = projectElement.GetMacroCallFiles(macroName);
                if(filesIncludesCurrentMacro != null)
                    foreach (string name in filesIncludesCurrentMacro) {
                        if (!fileNames.Contains(name))
                            fileNames.Add(name);
                    }
            }
            return fileNames.ToArray();
        }

        private List<string> GetNewDefines(bool compareOnlyNames, Dictionary<string, object> prevDefines, Dictionary<string, object> currentDefines) {
            return GetDeficientDefines(compareOnlyNames, prevDefines, currentDefines);
        }

        /// <summary>
        /// Returns each key of deficientColl that has no match in collForSeach. A null
        /// deficientColl gives null, and a null or empty collForSeach returns every key.
        /// </summary>
        private List<string> GetDeficientDefines(bool compareOnlyNames, Dictionary<string, object> collForSeach, Dictionary<string, object> deficientColl) {
            if (deficientColl == null) return null;
            List<string> result = new List<string>();
            object prevValue;
            foreach (string key in deficientColl.Keys) {
                prevValue = deficientColl[key];
                if (!HasDefine(collForSeach, key, prevValue, compareOnlyNames)) {
                    if (!result.Contains(key))
                        result.Add(key);
                }
            }
            return result;
        }

        private List<string> GetOldUnnecessaryDefines(bool compareOnlyNames, Dictionary<string, object> prevDefines, Dictionary<string, object> currentDefines) {
            return GetDeficientDefines(compareOnlyNames, currentDefines, prevDefines);
        }

        /// <summary>
        /// Names match case-insensitively, so "debug" equals "DEBUG". Values are compared only when
        /// compareOnlyNames is false.
        /// </summary>
        private bool DefinesIsEquals(string prevName, object prevValue, string currentName, object currentValue, bool compareOnlyNames) {
            if (string.Compare(prevName, currentName, true) != 0) return false;
            if (compareOnlyNames) return true;

            if (IsEqualsValues(prevValue, currentValue)) return true;
            return false;
        }

        /// <summary>
        /// The base version treats all values as equal, so without an override only name
        /// differences are detected.
        /// </summary>
        protected virtual bool IsEqualsValues(object prevValue, object currentValue) {
            return true;
        }

        /// <summary>
        /// Returns one of its inputs rather than a new list. When both are non-empty, firstColl is
        /// extended in place: [X] and [TRACE, X] give [X, TRACE]. When both are empty or null, the
        /// result is empty or null.
        /// </summary>
        private List<string> MergeCollections(List<string> firstColl, List<string> secondColl) {
            if (firstColl == null || firstColl.Count == 0) return secondColl;
            if (secondColl == null || secondColl.Count == 0) return firstColl;

            foreach (string name in secondColl) {
                if (!firstColl.Contains(name))
                    firstColl.Add(name);
            }

            return firstColl;
        }

        /// <summary>
        /// Scans linearly instead of doing a key lookup, because names match ignoring case and a
        /// lookup would miss keys that differ only in case.
        /// </summary>
        private bool HasDefine(Dictionary<string, object> defines, string name, object value, bool compareOnlyName) {
            if (defines == null || defines.Count == 0) return false;
            
            object prevValue;
            foreach (string prevName in defines.Keys) {
                prevValue = defines[prevName];
                if (DefinesIsEquals(name, value, prevName, prevValue, compareOnlyName))
                    return true;					
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Trims the array in place and returns the same instance; null and empty entries are left
        /// as they are. i holds the length, and j walks the indices.
        /// </summary>
        protected static string[] TrimAll(string[] strs) {
            if (strs == null || strs.Length == 0) return strs;
            for (int i = strs.Length, j = 0; j < i; j++) {
                string str = strs[j];
                if (!string.IsNullOrEmpty(str))
                    strs[j] = str.Trim();
            }

            return strs;
        }

        /// <summary>
        /// Read-only access to the separator characters; a subclass may override it to supply
        /// others.
        /// </summary>
        protected virtual char[] Separator {
            get { return _Separator; }
        }
    }
}
