/*
 * Builds a C++ project element from a Visual Studio project. LoadProject lets the base loader
 * create the element, which CreateProject makes a CppProjectElement. It then asks the VC project
 * service for a VCProjectInfo and feeds that into the element. LoadCompileUnitManager runs a fixed
 * sequence of loaders: the _MSC_VER symbol, project-wide preprocessor definitions, system include
 * paths, one compile unit per project file with its own definitions and include directories, then
 * predefined macros and the CLR-support setting. GetProjectOutputFilePath resolves the project's
 * output path against the folder of the project file.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.Language.Preprocessing;
using DevExpress.SolriNex.VSCore;
using EnvDTE;
using DevExpress.ZenmeRix.VCProjectInfo;
using TelraTro.CppCompileUnit;

namespace TelraTro
{
    public class CppProjectLoader : ProjectLoaderBase
    {
        private const char Separator = ';';
        private const string _MSC_VER = "_MSC_VER";
        /// <summary>
        /// Keys are DTE version strings; the MSCVER values are the _MSC_VER numbers defined for
        /// them.
        /// </summary>
        private const string VS2002 = "7.00";
        private const string VS2003 = "7.10";
        private const string VS2005 = "8.0";
        private const string MSCVERVS2002 = "1300";
        private const string MSCVERVS2003 = "1310";
        private const string MSCVERVS2005 = "1400";

        /// <summary>
        /// Maps a DTE version string to its _MSC_VER text; e.g. "8.0" gives "1400". Any other
        /// string gives null, and the caller then defines nothing.
        /// </summary>
        private string GetMscVer(string vsVersion)
        {
            switch (vsVersion)
            {
                case VS2002: return MSCVERVS2002;
                case VS2003: return MSCVERVS2003;
                case VS2005: return MSCVERVS2005;
                default: return null;
            }
        }

        private string GetMscVer(VCProjectInfo projectInfo)
        {
            Project project = projectInfo.Project;
            return GetMscVer(project.DTE.Version);
        }

        private void LoadDefaultCompilerSymbols(CppProjectElement projectElement, VCProjectInfo projectInfo)
        {
            if (projectInfo == null) return;
            string mscVer = GetMscVer(projectInfo);
            if (mscVer != null)
            {
                // The symbol is defined on the project's compile-unit manager, with the version
                // number as its constant value.
                DefineConst defVer = new DefineConst(mscVer);
                projectElement.CompileUnitManager.Define(_MSC_VER, defVer);
            }
        }

        private void LoadCompileOptions(CppProjectElement projectElement, VCProjectInfo projectInfo)
        {
            if (projectInfo == null) return;
            projectElement.SetCLRSupport(projectInfo.CLRSupport);
        }

        private void LoadCompileUnitManager(CppProjectElement projectElement, VCProjectInfo projectInfo)
        {
            // A null info leaves the element without symbols, paths or units. Project-level
            // symbols and system include paths are set before the units are added; predefined
            // macros and the CLR flag follow them.
            if (projectInfo == null) return;
            LoadDefaultCompilerSymbols(projectElement, projectInfo);
            LoadPreprocessorDefinitions(projectElement, projectInfo);
            LoadIncludeDirectories(projectElement, projectInfo);
            LoadCompileUnits(projectElement, projectInfo);
            LoadPredefinedMacros(projectElement, projectInfo);
            LoadCompileOptions(projectElement, projectInfo);
        }

        private void LoadPredefinedMacros(CppProjectElement projectElement, VCProjectInfo projectInfo)
        {
            // Each key/value pair becomes a definition; a key or value that is not a string is
            // passed on as null.
            Hashtable macros = projectInfo.PredefinedMacros;
            if (macros == null) return;
            IDictionaryEnumerator enumerator = macros.GetEnumerator();
            enumerator.Reset();
            while (enumerator.MoveNext())
            {
                string name = enumerator.Key as string;
                string val = enumerator.Value as string;
                projectElement.Define(name, val);
            }
        }

        private void LoadPreprocessorDefinitions(CppProjectElement projectElement, VCProjectInfo projectInfo)
        {
            string[] prepDefs = projectInfo.PreprocessorDefinitions;
            if (prepDefs == null) return;
            projectElement.Define(prepDefs);
        }

        private void LoadIncludeDirectories(CppProjectElement projectElement, VCProjectInfo projectInfo)
        {
            string[] includeDirs = projectInfo.IncludeDirectories;
            if (includeDirs == null) return;
            projectElement.SetSystemIncludePaths(includeDirs);
        }

        private void LoadCompileUnits(CppProjectElement projectElement, VCProjectInfo projectInfo)
        {
            // Every file becomes a compile unit keyed by its full path, with its own definitions
            // and the merged include directories.
            VCFileInfo[] files = projectInfo.Files;
            if (files == null) return;
            foreach (VCFileInfo file in files)
            {
                CompileUnitManager cum = projectElement.CompileUnitManager;
                CompileUnit cu = cum.Add(file.FullPath);
                LoadCompileUnitPreprocessorDefinitions(cu, file);
                LoadCompileUnitIncludeDirectories(cu, file, projectInfo.AdditionalIncludeDirectories);
            }
        }

        private void LoadCompileUnitPreprocessorDefinitions(CompileUnit unit, VCFileInfo file)
        {
            string[] prepDefs = file.PreprocessorDefinitions;
            if (prepDefs == null) return;
            // Each definition is local to the unit and gets an empty source range and empty text,
            // as it has no position in a source file.
            for (int i = 0, len = prepDefs.Length; i < len; i++)
                unit.DefineLocal(prepDefs[i], SourceRange.Empty, string.Empty);
        }

        private void LoadCompileUnitIncludeDirectories(CompileUnit unit, VCFileInfo file, string[] projectDirectories)
        {
            string[] unitInclDirs = file.AdditionalIncludeDirectories;
            // The file's own directories come before the project's additional ones. When both are
            // null or empty, the unit's AdditionalIncludeDirectories is left untouched.
            StringCollection incl = new StringCollection();
            if (unitInclDirs != null) incl.AddRange(unitInclDirs);
            if (projectDirectories != null) incl.AddRange(projectDirectories);
            if (incl.Count > 0) unit.AdditionalIncludeDirectories = incl;
        }

        private VCProjectInfo CreateVCProjectInfo(Project project)
        {
            return Manager.VCProject.CreateProjectInfo(project);
        }

        #region ProjectLoaderBase
        protected override ProjectElement CreateProject(string name)
        {
            return new CppProjectElement(name);
        }
        protected override void LoadAssemblyReferencies(ProjectElement projectElement, Project project)
        {
            base.LoadAssemblyReferencies(projectElement, project);
        }
        /// <summary>
        /// Empty override: no namespace imports are loaded for C++ projects.
        /// </summary>
        protected override void LoadNamespaceImports(ProjectElement projectElement, Project project)
        {
        }
        public override ProjectElement LoadProject(Project project)
        {
            // A result that is not a CppProjectElement yields null, and no C++ data is loaded.
            CppProjectElement projectElem = base.LoadProject(project) as CppProjectElement;
            if (projectElem == null) return null;
            VCProjectInfo projectInfo = CreateVCProjectInfo(project);
            LoadCompileUnitManager(projectElem, projectInfo);
            return projectElem;
        }
        #endregion

        /// <summary>
        /// Returns string.Empty when no project info can be created. Path.Combine keeps an absolute
        /// output path as is, and GetFullPath folds relative segments: folder "proj" with
        /// "..\out\a.dll" gives the full path of "out\a.dll" beside "proj".
        /// </summary>
        public override string GetProjectOutputFilePath(Project project)
        {
            VCProjectInfo info = CreateVCProjectInfo(project);
            if (info == null) return string.Empty;
            string projectDir = Path.GetDirectoryName(project.FileName);
            string projectOutputDir = info.OutputFilePath;
            string fullPath = Path.Combine(projectDir, projectOutputDir);
            return Path.GetFullPath(fullPath);
        }

    }
}
