/*
 * Keeps a C++ project's compile units in step with its disk files and uses them to parse headers
 * and resolve names. Adding, removing or renaming a disk file is passed on to a compile-unit
 * manager, which is created on first use, and Define and SetSystemIncludePaths feed preprocessor
 * symbols and system paths into it. Parse first tries to parse a header through the first compile
 * unit that includes it, and falls back to the base parser. Name lookups walk each unit's include
 * list and record misses in each parsed file so that later lookups skip the search.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.Language.Preprocessing;
using TelraTro.ParsedFileCache;
using TelraTro.CppParser;
using TelraTro.CppCompileUnit;

namespace TelraTro
{
    public class CppProjectElement : ProjectElement
    {
        /// <summary>
        /// Backing field for the CompileUnitManager property. OnClose clears it, so the next access
        /// after closing builds a new manager.
        /// </summary>
        private CompileUnitManager _CompileUnitManager;
        /// <summary>
        /// SetFilesCache sets this field. ParseIncludeFile returns null while it is still null, so
        /// header parsing waits until a cache has been set.
        /// </summary>
        private FilesCache _ParsedFiles;
        public CppProjectElement(string name) : base(name) { }

        public override bool SupportsCLRSettings { get { return true; } }

        /// <summary>
        /// Returns the name of the first compile unit whose includes contain includePath. Null or
        /// empty input, or no unit including the header, gives null. Units are enumerated from a
        /// Hashtable, so "first" follows hash order, not the order in which units were added.
        /// </summary>
        public static string GetFirstCppPath(CompileUnitManager manager, string includePath)
        {
            if (manager == null || includePath == null || includePath == string.Empty)
                return null;

            IncludeFileUsage usage = FindFirstIncludeUsage(manager, includePath);
            if (usage == null || usage.HeaderFile == null)
                return null;

            CompileUnit unit = usage.Unit;
            if (unit == null)
                return null;

            return unit.Name;
        }

        /// <summary>
        /// Asks each unit in turn for the header through FindIncludeFile, and pairs the first unit
        /// that has it with the parsed header.
        /// </summary>
        private static IncludeFileUsage FindFirstIncludeUsage(CompileUnitManager manager, string path)
        {
            if (manager == null || path == null || path.Length == 0)
                return null;

            Hashtable units = manager.Units;
            ParsedFile file = null;
            foreach (CompileUnit unit in units.Values)
            {
                file = unit.FindIncludeFile(path);
                if (file != null)
                    return new IncludeFileUsage(unit, file);
            }
            return null;
        }

        /// <summary>
        /// Reads units through the property, which creates the manager if needed, and returns the
        /// first hit in any unit's include list.
        /// </summary>
        private IElement FindElementInsideAllIncludes(string name)
        {
            IElement element = null;
            foreach (CompileUnit unit in CompileUnitManager.Units.Values)
            {
                element = FindElementInsideIncludes(unit, name);
                if (element != null)
                    return (element);
            }

            return null;
        }

        private IElement FindElementInsideIncludes(
            CompileUnit unit,
            string name
        )
        {
            if (unit == null || name == null || name.Length == 0)
                return null;

            ArrayList files = unit.IncludeFileList;
            return FindInsideParsedFiles(name, files);
        }

        /// <summary>
        /// Entries that are not ParsedFile become null, and FindElementInsideInclude returns null
        /// for them, so they are skipped. An empty list gives null.
        /// </summary>
        private IElement FindInsideParsedFiles(string name, ArrayList files)
        {
            IElement result = null;
            int count = files.Count;
            for (int i = 0; i < count; i++)
            {
                result = FindElementInsideInclude(files[i] as ParsedFile, name);
                if (result != null)
                    return result;
            }
            return result;
        }

        /// <summary>
        /// Returns its argument unchanged.
        /// </summary>
        private IElement ReturnResult(IElement element) { return (element); }

        /// <summary>
        /// Lookup with a per-file negative cache. A name already recorded as missing returns null
        /// at once. Otherwise the file's root elements are searched by full name, and if the file
        /// has none, the elements cached in the source model for that path are searched instead.
        /// </summary>
        private IElement FindElementInsideInclude(
            ParsedFile file,
            string name)
        {
            if (file == null || name == null || name.Length == 0)
                return null;

            if (file.IsNullElement(name))
                return null;

            IElementCollection all = file.RootElements;
            if (all == null || all.Count == 0)
                all = GetFileRootElements(file.Path);

            if (all == null || all.Count == 0)
                return null;

            IElement element = all.FindElementByFullName(name, true);
            if (element != null)
                return (ReturnResult(element));

            // The miss is recorded even when the search used the source-model fallback. From then
            // on, this file answers null at the IsNullElement check without searching again.
            file.AddNullElement(name);

            return null;
        }

        /// <summary>
        /// Follows path to disk file, to the model's per-file table entry, to its LiteElements. Any
        /// missing link along the way gives null.
        /// </summary>
        private IElementCollection GetFileRootElements(string path)
        {
            if (path == null || path.Length == 0)
                return (null);

            SourceFile file = FindDiskFile(path);
            if (file == null)
                return (null);

            ProjectSourceModelCache model = SourceModel;
            if (model == null || model.FileTables == null)
                return (null);

            FileReferencesCache cache = model.FileTables[file] as FileReferencesCache;
            if (cache == null)
                return (null);

            return (cache.LiteElements);
        }

        /// <summary>
        /// Takes the solution's files cache, or creates and loads one when the solution has none.
        /// Without a solution, it makes a cache with a null solution.
        /// </summary>
        private void GetParsedFilesFromSolution()
        {
            if (Solution == null)
            {
                _ParsedFiles = new FilesCache(null);
                return;
            }
            if (Solution.FilesCache != null)
            {
                _ParsedFiles = Solution.FilesCache as FilesCache;
                return;
            }
            Solution.FilesCache = new FilesCache(Solution);
            Solution.LoadParsedFilesCache();
            _ParsedFiles = Solution.FilesCache as FilesCache;
        }

        /// <summary>
        /// Uses the file's Name as the unit key. GetImportedNamespacesFromIncludeFiles looks units
        /// up by the same key.
        /// </summary>
        private void AddCompileUnit(SourceFile fileNode)
        {
            CompileUnitManager manager = CompileUnitManager;
            if (manager == null)
                return;
            manager.AddIfNeeded(fileNode.Name);
        }

        private void RemoveCompileUnit(string path)
        {
            CompileUnitManager manager = CompileUnitManager;
            if (manager == null)
                return;
            manager.Remove(path);
        }

        private void RenameCompileUnit(string oldPath, string newPath)
        {
            CompileUnitManager manager = CompileUnitManager;
            if (manager == null)
                return;
            manager.Rename(oldPath, newPath);
        }

        protected override IElement FindInNestedUsingDeclarations(
            IElement start,
            string namespaceName,
            string name
        ) { return null; }

        /// <summary>
        /// Gathers the using names from every parsed include of the file's compile unit and drops
        /// duplicates through Hashtable keys. For example, includes declaring {std, foo} and {foo}
        /// give two names, in hash order. A null file or an unknown unit gives an empty array.
        /// </summary>
        protected override string[] GetImportedNamespacesFromIncludeFiles(SourceFile file)
        {
            string[] result = new string[] { };
            if (file == null)
                return result;

            CompileUnit unit = CompileUnitManager.GetCompileUnit(file.Name);
            if (unit == null)
                return result;

            Hashtable dictionary = new Hashtable();
            ArrayList files = unit.IncludeFileList;
            int count = files.Count;
            for (int i = 0; i < count; i++)
            {
                ParsedFile file1 = files[i] as ParsedFile;
                if (file1 == null)
                    continue;

                StringCollection usingList = file1.UsingList;
                if (usingList == null || usingList.Count == 0)
                    continue;

                foreach (string usingName in usingList)
                {
                    if (!dictionary.ContainsKey(usingName))
                        dictionary.Add(usingName, usingName);
                }
            }

            result = new string[dictionary.Keys.Count];
            dictionary.Keys.CopyTo(result, 0);
            return result;
        }

        /// <summary>
        /// The manager is dropped before the base close runs. Reading CompileUnitManager afterwards
        /// creates an empty one.
        /// </summary>
        protected override void OnClose()
        {
            _CompileUnitManager = null;
            base.OnClose();
        }

        public void Define(string name)
        {
            if (name == null)
                return;
            CompileUnitManager.Define(name);
        }
        /// <summary>
        /// A null or empty definition falls back to the name-only overload. Otherwise the text is
        /// wrapped in a DefineConst.
        /// </summary>
        public void Define(string name, string definition)
        {
            if (name == null)
                return;
            if (definition == null || definition.Length == 0)
            {
                Define(name);
                return;
            }

            DefineConst constant = new DefineConst(definition);
            CompileUnitManager.Define(name, constant);
        }
        /// <summary>
        /// Each entry is defined as a bare name. Null entries are skipped by Define(string).
        /// </summary>
        public void Define(string[] definitions)
        {
            if (definitions == null)
                return;
            int count = definitions.Length;
            for (int i = 0; i < count; i++)
                Define(definitions[i]);
        }

        /// <summary>
        /// Replaces the contents of the manager's system path list, creating the list if it is
        /// absent. A null array leaves the existing list untouched.
        /// </summary>
        public void SetSystemIncludePaths(string[] paths)
        {
            if (paths == null)
                return;
            StringCollection systemFiles = CompileUnitManager.SystemPathFileList;
            if (systemFiles == null)
            {
                systemFiles = new StringCollection();
                CompileUnitManager.SystemPathFileList = systemFiles;
            }
            else
                systemFiles.Clear();
            systemFiles.AddRange(paths);
        }

        /// <summary>
        /// Replaces the disk file's macro ranges with the header's ranges. When the header has no
        /// ranges, the disk file keeps its current ones.
        /// </summary>
        public void SynchronizeCppDiskFile(string path, ParsedFile include)
        {
            if (path == null || path.Length == 0 || include == null)
                return;

            MacroInfoCollection ranges = include.MacroRanges;
            if (ranges == null || ranges.Count == 0)
                return;

            SourceFile file = DiskFilesManager.FindDiskFile(path);
            if (file == null)
                return;

            file.MacroRanges.Clear();
            if (ranges != null)
                file.MacroRanges.AddRange(ranges);
        }

        /// <summary>
        /// Attaches the new file to this project and calls Synchronize on the registered file with
        /// it, then swaps the registered file for the new one. A null file skips the first two
        /// steps but is still passed to ReplaceObject.
        /// </summary>
        public void SynchronizeCppDiskFile(string path, SourceFile file)
        {
            if (path == null || path.Length == 0)
                return;

            SourceFile oldFile = DiskFilesManager.FindDiskFile(path);
            if (oldFile == null)
                return;

            if (file != null)
            {
                file.AssignProject(this);
                oldFile.Synchronize(file);
            }
            DiskFilesManager.ReplaceObject(oldFile, file);
        }

        /// <summary>
        /// Parses a header by reparsing the first compile unit that includes it. The unit's defines
        /// and declared types are reset, it is pointed at the header and the context's source file,
        /// the parser runs on the unit's name, and the result is read back from unit.IncludeFile.
        /// </summary>
        public LanguageElement ParseIncludeFile(
            ParserCpp parser,
            ParserContext context,
            ISourceReader reader
        )
        {
            // context itself is dereferenced here, so it must not be null.
            if (parser == null || context.Document == null || _ParsedFiles == null)
                return null;

            string path = context.Document.FullName;
            IncludeFileUsage usage = FindFirstIncludeUsage(CompileUnitManager, path);
            if (usage == null || usage.HeaderFile == null)
                return null;

            CompileUnit unit = usage.Unit;
            unit.ClearDefines();
            unit.DeclaredTypes.Clear();
            unit.IncludeFilePath = null;
            unit.IncludeFile = context.SourceFile;

            LanguageElement result = null;
            try
            {
                unit.IncludeFilePath = usage.HeaderFile.Path;
                parser.Parse(unit, unit.Name);
                result = unit.IncludeFile;
            }
            finally
            {
                unit.IncludeFilePath = null;
                unit.IncludeFile = null;
            }

            // An existing context element is kept; the result is only filled in when none is set.
            if (context.Context == null)
                context.Context = result;

            return (result);
        }

        /// <summary>
        /// Non-C++ parsers go straight to the base parse. For C++, the include route is tried
        /// first, and a null result or one with zero nodes triggers the base parse. A SourceFile
        /// result is then bound to the context's document.
        /// </summary>
        public override LanguageElement Parse(
            ParserContext context,
            ISourceReader reader
        )
        {
            ParserBase parser = GetAppropriateParser(context);
            if (!(parser is ParserCpp))
                return (base.Parse(context, reader));

            LanguageElement result = ParseIncludeFile(
                parser as ParserCpp,
                context,
                reader
            );

            if (result == null || result.NodeCount == 0)
                result = base.Parse(context, reader);

            SourceFile file = null;
            if (result != null)
                file = result as SourceFile;

            if (file != null)
                file.SetDocument(context.Document);

            return (result);
        }

        /// <summary>
        /// With no filePath, all units are searched. A path that is itself a unit searches that
        /// unit's includes. Otherwise the first unit including that header is found, and the header
        /// plus its own includes are searched.
        /// </summary>
        public override IElement FindElementInsideIncludes(string filePath, string name)
        {
            if (name == null || name.Length == 0)
                return null;

            if (filePath == null || filePath.Length == 0)
                return FindElementInsideAllIncludes(name);

            CompileUnit unit = CompileUnitManager.GetCompileUnit(filePath);
            if (unit != null)
                return FindElementInsideIncludes(unit, name);

            IncludeFileUsage usage = FindFirstIncludeUsage(CompileUnitManager, filePath);
            if (usage == null)
                return null;

            unit = usage.Unit;
            if (unit == null || usage.HeaderFile == null)
                return null;
            return FindInsideParsedFile(name, usage.HeaderFile);
        }

        /// <summary>
        /// Checks the header first, then each file in its IncludeFileList. The search goes only one
        /// level down, since FindInsideParsedFiles does not recurse.
        /// </summary>
        private IElement FindInsideParsedFile(string name, ParsedFile parsedFile)
        {
            IElement element = FindElementInsideInclude(parsedFile, name);
            if (element != null)
                return element;

            element = FindInsideParsedFiles(name, parsedFile.IncludeFileList);
            return element;
        }

        /// <summary>
        /// Only type declarations count as directly visible members.
        /// </summary>
        public override IElementFilter GetDirectlyVisibleMembersFilter()
        {
            return new ElementTypeFilter(LanguageElementType.TypeDeclaration);
        }

        public override FilesCacheBase CreateFilesCache(SolutionElement solution)
        {
            return new FilesCache(solution);
        }

        /// <summary>
        /// Caches of any other type are ignored. The field and the manager get the same instance,
        /// so ParsedFilesCache and ParseIncludeFile work from one cache.
        /// </summary>
        public override void SetFilesCache(FilesCacheBase cache)
        {
            if (cache == null)
                return;
            FilesCache typed = cache as FilesCache;
            if (typed == null)
                return;
            _ParsedFiles = typed;
            CompileUnitManager.ParsedFiles = typed;
        }

        /// <summary>
        /// A compile unit is registered only when the base call actually returned a file.
        /// </summary>
        public override SourceFile AddDiskFile(string path, bool addXaml)
        {
            SourceFile result = base.AddDiskFile(path, addXaml);
            if (result != null)
                AddCompileUnit(result);
            return (result);
        }

        /// <summary>
        /// The compile unit is removed after the base removal, whatever that call did.
        /// </summary>
        public override void RemoveDiskFile(string path, bool removeXaml)
        {
            base.RemoveDiskFile(path, removeXaml);
            RemoveCompileUnit(path);
        }

        public override void RenameDiskFile(string oldName, string newName, bool renameXaml)
        {
            base.RenameDiskFile(oldName, newName, renameXaml);
            RenameCompileUnit(oldName, newName);
        }

        /// <summary>
        /// The manager's FullName is copied from FilePath when the manager is created. A later
        /// change to FilePath is not passed on to an existing manager.
        /// </summary>
        public CompileUnitManager CompileUnitManager {
            get {
                if (_CompileUnitManager == null)
                {
                    _CompileUnitManager = new CompileUnitManager();
                    _CompileUnitManager.FullName = FilePath;
                    _CompileUnitManager.Project = this;
                }
                return (_CompileUnitManager);
            }
        }
        /// <summary>
        /// Goes through the property, so reading this creates the manager if needed.
        /// </summary>
        public override FilesCacheBase ParsedFilesCache { get { return CompileUnitManager.ParsedFiles; } }

        /// <summary>
        /// Pairs a compile unit with the parsed header found among its includes.
        /// </summary>
        private class IncludeFileUsage
        {
            private CompileUnit _Unit;
            private ParsedFile _HeaderFile;

            public IncludeFileUsage(CompileUnit unit, ParsedFile headerFile)
            {
                _Unit = unit;
                _HeaderFile = headerFile;
            }
            public CompileUnit Unit { get { return (_Unit); } }
            public ParsedFile HeaderFile { get { return (_HeaderFile); } }
        }
    }
}
