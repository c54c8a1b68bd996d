/*
 * Finds every reference to one declaration inside a set of scopes, which can be solutions,
 * projects, source files, types, namespaces, members or single elements, and reports each hit
 * through events and a progress viewer. Search fires Start, syncs project symbols and then freezes
 * that sync, runs PerformFar, and in a finally block re-enables sync and fires Stop. PerformFar
 * maps the declaration into the snapshot structure and walks the scopes through SearchInScope. For
 * projects, candidate files are first narrowed by the declaration's name, and the resulting file
 * list is cached per project. Each filtered file carries line numbers that decide which elements
 * are descended into. Subclasses decide what counts as a hit through CheckElement and Supports,
 * and all search state lives in instance fields that PerformFar clears when it finishes.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DevExpress.SolriNex.Common.Processing;

namespace DevExpress.SolriNex.StructuralParser {
  /// <summary>
  /// Shared traversal engine for reference searches. A subclass supplies Supports, which accepts a
  /// declaration kind, and CheckElement, which tests one element against the declaration. It may
  /// also override CheckChildren to prune the tree walk.
  /// </summary>
  public abstract class SearcherBase : ISearcher, IElementVisitor {
    #region Members
    private bool _CheckOverriden = true;
    private ISourceTreeResolver _Resolver;
    private IElementCollection _References;
    /// <summary>
    /// Maximum number of references to collect. Zero or a negative value means no limit, because
    /// AddFoundReference only stops when this is greater than zero.
    /// </summary>
    private int _ReferencesCount;
    /// <summary>
    /// Set when the reference limit is reached or the viewer reports an abort. Every loop checks it
    /// after each item and unwinds, and PerformFar clears it at the end.
    /// </summary>
    private bool _Stop;
    /// <summary>
    /// Location strings of references already reported, stored as both key and value. Used to skip
    /// an element that yields the same file path and name range twice.
    /// </summary>
    private Hashtable _ReferenceRanges;
    /// <summary>
    /// Declaration being searched for, after mapping into the snapshot structure and possible
    /// replacement by the prototype from FindStartDeclaration.
    /// </summary>
    private IElement _Declaration;
    /// <summary>
    /// Line numbers of the current filtered file, sorted ascending. A null or empty array disables
    /// line filtering in FilterScopeByLines.
    /// </summary>
    private int[] _Lines;
    /// <summary>
    /// File that _Lines belongs to. A non-null value also tells AssignFilterSettingsIfNeeded that
    /// filter settings are already in place.
    /// </summary>
    private SourceFile _File;
    private IProjectElement _ActiveProject;
    /// <summary>
    /// Cache from project to its FilteredSourceFile array, so each project's disk files are
    /// name-filtered once per search.
    /// </summary>
    private Hashtable _ProjectsFilteredFiles;
    /// <summary>
    /// Total of filtered file counts across cached projects. OnItemProcessed uses it to report how
    /// many files remain.
    /// </summary>
    private int _TotalCount;
    private int _ProcessedCount;
    private IProcessingViewer _Viewer;
    private FarStartHandler _StartHandler;
    private FarReferenceFoundHandler _ReferenceFoundHandler;
    private FarStopHandler _StopHandler;
    #endregion
    public SearcherBase(ISourceTreeResolver resolver) {
      _Resolver = resolver;
    }

    #region Private methods
    /// <summary>
    /// A null file leaves the current settings untouched. Sorting matters because
    /// FilterScopeByLines stops scanning as soon as a line passes a scope's end line.
    /// </summary>
    private void AssignFilterSettings(FilteredSourceFile file) {
      if (file == null)
        return;
      int[] lines = file.Lines;
      Array.Sort(lines);
      _Lines = lines;
      _File = file.File;
    }

    private void ClearFilterSettings() {
      _File = null;
      _Lines = null;
    }

    /// <summary>
    /// Gives scopes that did not arrive through a filtered file, such as a source file or member
    /// passed directly, the line filter of their file. The project is taken from the scope if none
    /// is active. The filter is set only when that file appears among the project's name-filtered
    /// files, otherwise _File stays null.
    /// </summary>
    private void AssignFilterSettingsIfNeeded(IElement scope) {
      if (scope == null)
        return;
      IProjectElement project = scope.Project;
      if (project == null)
        return;
      if (_ActiveProject == null)
        _ActiveProject = project;
      // Settings placed by SearchInFilteredFile are kept. Types and namespaces are skipped because
      // SearchInPartialElement sends each of their files back through here as a SourceFile.
      if (_File != null || ElementFilters.IsTypeOrNamespace(scope))
        return;
      SourceFile file = scope as SourceFile;
      if (file == null && ElementFilters.IsMember(scope))
        file = scope.FirstFile as SourceFile;
      if (file == null)
        return;
      // The proxy is what gets compared with the entries of the filtered list below, using ==.
      file = SourceModelUtils.GetSourceFileProxy(file);
      FilteredSourceFile[] files = FilterDiskFiles(_ActiveProject);
      if (files == null)
        return;
      FilteredSourceFile fFile = Array.Find(files, delegate(FilteredSourceFile f) { return f != null && f.File == file; });
      AssignFilterSettings(fFile);
    }

    /// <summary>
    /// Searches each element tree in turn and stops early once _Stop is set.
    /// </summary>
    private void SearchInElements(IEnumerable<IElement> list) {
      if (list == null)
        return;
      foreach (IElement element in list) {
        SearchInElement(element);
        if (_Stop)
          break;
      }
    }
    /// <summary>
    /// Each scope goes through SearchInScope, which also reports progress for source files.
    /// </summary>
    private void SearchInScopes(IEnumerable<IElement> list) {
      if (list == null)
        return;
      foreach (IElement element in list) {
        SearchInScope(element);
        if (_Stop)
          break;
      }
    }
    /// <summary>
    /// Searches only the attributes of an element that falls outside the filtered lines, without
    /// checking the element itself or its other children.
    /// </summary>
    private void SearchInAttributeList(IAttributeElementCollection list) {
      if (list == null)
        return;
      for (int i = 0; i < list.Count; i++) {
        SearchInElement(list[i]);
        if (_Stop)
          return;
      }
    }
    /// <summary>
    /// Type parameters are always searched and never filtered by lines.
    /// </summary>
    private bool CanFilterScopeByLines(IElement scope) {
      if (scope == null)
        return false;
      if (scope is ITypeParameter)
        return false;
      return true;
    }
    /// <summary>
    /// Returns the position of file among the scope's files, comparing the proxy of each entry, or
    /// -1. The caller uses the same index to pick the scope's range from scope.Ranges.
    /// </summary>
    private int GetFileIndex(ISourceFileCollection files, SourceFile file) {
      if (files == null || file == null)
        return -1;
      for (int i = files.Count, j = 0; j < i; j++) {
        SourceFile file1 = files[j] as SourceFile;
        if (file1 != null) {
          SourceFile file2 = SourceModelUtils.GetSourceFileProxy(file1);
          if (file2 == file)
            return j;
        }
      }
      return -1;
    }
    private void FilterScopeByLines(IElement scope, ref bool searchInElement) {
      if (!CanFilterScopeByLines(scope)) {
        searchInElement = true;
        return;
      }
      if (_Lines == null || _Lines.Length == 0)
        return;
      searchInElement = false;
      ISourceFileCollection files = scope.Files;
      if (files == null || files.Count == 0) {
        searchInElement = true;
        return;
      }
      int index = GetFileIndex(files, _File);
      if (index < 0)
        return;
      ITextRangeCollection ranges = scope.Ranges;
      if (ranges == null || ranges.Count == 0) {
        searchInElement = true;
        return;
      }
      TextRange range = ranges[index];
      if (range.Start.IsEmpty || range.End.IsEmpty) {
        searchInElement = true;
        return;
      }
      int start = range.Start.Line;
      int end = range.End.Line;
      for (int i = 0; i < _Lines.Length; i++) {
        int line = _Lines[i];
        // _Lines is sorted, so no later line can fall inside this range.
        if (line > end)
          return;
        if (line >= start && line <= end)
          searchInElement = true;
      }
    }
    /// <summary>
    /// Every project is filtered before any is searched. This puts all filtered file counts into
    /// _TotalCount before progress is reported, and fills the cache that SearchInProjectElement
    /// then reuses.
    /// </summary>
    private void SearchInSolutionElement(ISolutionElement solution) {
      if (solution == null)
        return;
      IProjectElementCollection projects = solution.Projects;
      foreach (IProjectElement project in projects)
        FilterDiskFiles(project);
      foreach (IProjectElement project in projects) {
        SearchInProjectElement(project);
        if (_Stop)
          break;
      }
    }
    /// <summary>
    /// The project stays active only while its files are searched and is cleared in finally, even
    /// when a search throws.
    /// </summary>
    private void SearchInProjectElement(IProjectElement project) {
      _ActiveProject = project;
      try {
        SearchInDiskFiles(_ActiveProject);
      }
      finally {
        _ActiveProject = null;
      }
    }
    /// <summary>
    /// Searches the snapshot of the file's elements taken from the active project's source model.
    /// Nothing is searched when no filter file was assigned. The file is locked and flagged with
    /// IsThreadHandling during the walk, and the filter settings are cleared afterwards so the next
    /// file starts without them.
    /// </summary>
    private void SearchInSourceFile(ISourceFile scope) {
      AssignFilterSettingsIfNeeded(scope);
      IProjectElement project = _ActiveProject;
      SourceFile file = _File;
      if (file == null)
        return;
      ProjectSourceModelCache model;
      IEnumerable<IElement> list;
      lock(file) {
        file.IsThreadHandling = true;
        try {
          model = project.SourceModel;
          if (model != null) {
            list = model.GetFileSnapshot(file.Name);
            SearchInElements(list);
          }
        }
        finally {
          file.IsThreadHandling = false;
          ClearFilterSettings();
        }
      }
    }
    /// <summary>
    /// Builds the key used to deduplicate references from the file path and name range. An empty
    /// range yields null, which IsReferenceCollected treats as already collected, so elements
    /// without a name range are never reported.
    /// </summary>
    private string GetLocationString(string path, SourceRange range) {
      if (range.IsEmpty)
        return null;
      if (path == null)
        path = string.Empty;
      return string.Format("[path: {0}][range: {1}]", path, range);
    }
    /// <summary>
    /// Core recursive step. An element outside the filtered lines only has its attributes searched.
    /// An element inside is passed to CheckElement, then its children and any query translation are
    /// searched. When a match hits the reference limit, the children are skipped. If no project is
    /// active, the element's own project is used and then cleared in finally.
    /// </summary>
    private void SearchInElement(IElement element) {
      bool resetProject = false;
      if (_ActiveProject == null) {
        resetProject = true;
        IProjectElement project = element.Project;
        _ActiveProject = project;
      }
      try {
        bool justCheckCurrentElement = true;
        FilterScopeByLines(element, ref justCheckCurrentElement);
        if (!justCheckCurrentElement && element is IHasAttributes)
          SearchInAttributeList(((IHasAttributes)element).Attributes);
        if (justCheckCurrentElement) {
          if (CheckElement(element, _Declaration)) {
            bool collectReferencesCountReached = AddFoundReference(element);
            if (collectReferencesCountReached)
              return;
          }
          SearchInChildren(element);
          SearchInQueryTranslation(element);
        }
      }
      finally {
        if (resetProject)
          _ActiveProject = null;
      }
    }
    /// <summary>
    /// Records element as a reference unless its location is already known or null. The reference
    /// event is raised, and true is returned exactly when the count limit is reached, which also
    /// sets _Stop. Example: with count 1, the first new reference makes _References.Count equal 1
    /// and stops the search. With count 0 it never stops here.
    /// </summary>
    private bool AddFoundReference(IElement element) {
      ITextRangeCollection ranges = element.NameRanges;
      TextRange range = ranges.Count > 0 ? ranges[0] : TextRange.Empty;
      ISourceFileCollection files = element.Files;
      SourceFile file = files.Count > 0 ? files[0] as SourceFile : null;
      string path = file != null ? file.FilePath : null;
      string location = GetLocationString(path, (SourceRange)range);
      if (!IsReferenceCollected(location)) {
        _ReferenceRanges.Add(location, location);
        _References.Add(element);
        OnReferenceFound(element);
        if (_ReferencesCount > 0 && _ReferencesCount == _References.Count) {
          _Stop = true;
          return true;
        }
      }
      return false;
    }
    private bool IsReferenceCollected(string location) {
      return location == null || location.Length == 0 || _ReferenceRanges.ContainsKey(location);
    }
    /// <summary>
    /// CheckChildren lets subclasses prune whole subtrees before AllChildren is enumerated.
    /// </summary>
    private void SearchInChildren(IElement element) {
      if (element == null)
        return;
      if (!CheckChildren(element))
        return;
      IEnumerable<IElement> list = element.AllChildren;
      if (list == null)
        return;
      foreach (IElement childElement in list) {
        SearchInElement(childElement);
        if (_Stop)
          break;
      }
    }
    /// <summary>
    /// A query expression's translation is searched as another element tree, unless the search is
    /// already stopping.
    /// </summary>
    private void SearchInQueryTranslation(IElement element) {
      IQueryExpression expression = element as IQueryExpression;
      if (_Stop || expression == null || expression.Translation == null)
        return;
      SearchInElement(expression.Translation);
    }
    /// <summary>
    /// A type or namespace scope is widened to every file it spans. Each file is searched as a
    /// whole snapshot, subject to that file's line filter.
    /// </summary>
    private void SearchInPartialElement(IElement scope) {
      if (scope == null || scope.Files == null)
        return;
      foreach (ISourceFile file in scope.Files) {
        SearchInSourceFile(file);
        if (_Stop)
          break;
      }
    }
    /// <summary>
    /// Only the member's own element tree is searched, using the line filter of its first file. The
    /// filter is cleared afterwards.
    /// </summary>
    private void SearchInMember(IElement scope) {
      if (scope == null)
        return;
      AssignFilterSettingsIfNeeded(scope);
      SearchInElement(scope);
      ClearFilterSettings();
    }
    /// <summary>
    /// Dispatches a scope by kind in a fixed order. A source file without a project falls through
    /// to the later branches. OnItemProcessed runs for every scope but only counts source files.
    /// </summary>
    private void SearchInScope(IElement scope) {
      if (scope is ISolutionElement)
        SearchInSolutionElement((ISolutionElement)scope);
      else if (scope is IProjectElement)
        SearchInProjectElement((IProjectElement)scope);
      else if ((scope is ISourceFile) && (scope.Project != null))
        SearchInSourceFile((ISourceFile)scope);
      else if (ElementFilters.IsTypeOrNamespace(scope))
        SearchInPartialElement(scope);
      else if (ElementFilters.IsMember(scope))
        SearchInMember(scope);
      else if (scope != null)
        SearchInElement(scope);
      OnItemProcessed(scope);
    }
    /// <summary>
    /// Returns the name and, when it ends with the Attribute suffix, the name without it, so that
    /// shortened attribute usages are found too. Example: "ObsoleteAttribute" gives
    /// {"ObsoleteAttribute", "Obsolete"}. When not case sensitive, the suffix test runs on the
    /// lowercased name.
    /// </summary>
    private StringCollection GetAttributeNames(string name, bool isCaseSensetive) {
      StringCollection names = new StringCollection();
      names.Add(name);
      string sName = isCaseSensetive ? name : name.ToLower();
      string attribute = isCaseSensetive ? "Attribute" : "attribute";
      if (sName.EndsWith(attribute)) {
        int length = name.Length - attribute.Length;
        names.Add(name.Substring(0, length));
      }
      return names;
    }
    /// <summary>
    /// Asks the project for disk files whose text contains a candidate name, and caches the result
    /// per project. Constructors search the type name, the method name when it differs, and the
    /// "$this$" and "$base$" entries. Types also search the shortened attribute name. Other
    /// declarations search the plain name and, if nothing is found and the name starts with "[",
    /// the name after SourceModelUtils.CleanUpName. An empty plain-name result is not cached, so a
    /// later call queries again.
    /// </summary>
    private FilteredSourceFile[] FilterDiskFiles(IProjectElement project) {
      FilteredSourceFile[] result = _ProjectsFilteredFiles[project] as FilteredSourceFile[];
      if (result != null)
        return result;
      string name = GetDeclarationName(_Declaration);
      if (name == null)
        return null;
      if (_Declaration is IMethodElement) {
        IMethodElement method = (IMethodElement)_Declaration;
        if (method.IsConstructor) {
          StringCollection names = new StringCollection();
          names.Add(name);
          if (method.Name != name)
            names.Add(method.Name);
          names.Add("$this$");
          names.Add("$base$");
          result = project.FilterDiskFiles(names);
          AddToFilteredFiles(project, result);
          return result;
        }
      } else if (_Declaration is ITypeElement) {
        StringCollection names = GetAttributeNames(name, project.IsCaseSensitive(_Declaration));
        result = project.FilterDiskFiles(names);
        AddToFilteredFiles(project, result);
        return result;
      }
      result = project.FilterDiskFiles(name);
      if (result != null && result.Length > 0) {
        AddToFilteredFiles(project, result);
        return result;
      }
      if (name.StartsWith("[")) {
        name = SourceModelUtils.CleanUpName(name);
        result = project.FilterDiskFiles(name);
        AddToFilteredFiles(project, result);
        return result;
      }
      return null;
    }
    /// <summary>
    /// Hashtable.Add throws on a duplicate key. Each project is added once only because
    /// FilterDiskFiles returns cached entries first.
    /// </summary>
    private void AddToFilteredFiles(IProjectElement project, FilteredSourceFile[] files) {
      _ProjectsFilteredFiles.Add(project, files);
      _TotalCount += files.Length;
    }
    /// <summary>
    /// Searches each name-filtered file of the project and stops early once _Stop is set.
    /// </summary>
    private void SearchInDiskFiles(IProjectElement project) {
      FilteredSourceFile[] files = FilterDiskFiles(project);
      if (files == null)
        return;
      for (int i = files.Length, j = 0; j < i; j++) {
        FilteredSourceFile file = files[j];
        SearchInFilteredFile(file);
        if (_Stop)
          return;
      }
    }
    /// <summary>
    /// Sets the file's lines before dispatch, so AssignFilterSettingsIfNeeded later keeps them
    /// instead of looking them up again.
    /// </summary>
    private void SearchInFilteredFile(FilteredSourceFile file) {
      if (file == null)
        return;
      AssignFilterSettings(file);
      SearchInScope(file.File);
    }
    /// <summary>
    /// Releases the disk files loaded for the scope's project, or for the scope itself when it is a
    /// project.
    /// </summary>
    private void ReleaseProjectFiles(IElement scope) {
      if (scope == null)
        return;
      IProjectElement project = scope is IProjectElement ? (IProjectElement)scope : scope.Project;
      if (project != null)
        project.ReleaseAllDiskFiles();
    }
    private void ReleaseSolutionFiles(IElement scope) {
      if (scope is ISolutionElement) {
        ISolutionElement solution = (ISolutionElement)scope;
        foreach (IElement project in solution.Projects)
          ReleaseProjectFiles(project);
      } else
        ReleaseProjectFiles(scope);
    }
    private void ReleaseSolutionFiles(IElementCollection scopes) {
      if (scopes == null)
        return;
      for (int i = scopes.Count, j = 0; j < i; j++) {
        IElement scope = scopes[j];
        ReleaseSolutionFiles(scope);
      }
    }
    /// <summary>
    /// A constructor is named after its parent type, since calls to it are written with the type
    /// name.
    /// </summary>
    private string GetDeclarationName(IElement declaration) {
      if (declaration == null)
        return null;
      string name = declaration.Name;
      if (declaration is IMethodElement && declaration.Parent != null) {
        IMethodElement method = (IMethodElement)declaration;
        if (method.IsConstructor)
          name = method.Parent.Name;
      }
      return name;
    }
    /// <summary>
    /// Falls back to the element itself when no snapshot counterpart is found.
    /// </summary>
    private IElement FindElementInSnapshotStructure(IElement element) {
      IElement vFound = LiteModelUtils.FindElementInSnapshotStructure(element);
      if (vFound != null)
        return vFound;
      return element;
    }
    /// <summary>
    /// Solutions, projects and source files are kept as they are. Any other scope is mapped into
    /// the snapshot structure.
    /// </summary>
    private IElement PrepareScope(IElement scope) {
      if (scope == null)
        return null;
      if ((scope is ISourceFile) || (scope is IProjectElement) || (scope is ISolutionElement))
        return scope;
      return FindElementInSnapshotStructure(scope);
    }
    /// <summary>
    /// Runs lazily, so each scope is mapped only when SearchInScopes reaches it, inside the
    /// resolver's BeginResolve and EndResolve block. Null results are skipped.
    /// </summary>
    private IEnumerable<IElement> PrepareScopes(IElementCollection scopes) {
      if (scopes != null && scopes.Count > 0) {
        int count = scopes.Count;
        for (int i = 0; i < count; i++) {
          IElement element = PrepareScope(scopes[i]);
          if (element != null)
            yield return element;
        }
      }
    }
    /// <summary>
    /// For methods and variables, a prototype found by the resolver becomes the declaration to
    /// search. Otherwise this returns null and the declaration is kept.
    /// </summary>
    private IElement FindStartDeclaration(IElement active) {
      if (active == null)
        return null;
      if (active is IMethodElement) {
        IMethodPrototypeElement result = Resolver.FindPrototype((IMethodElement)_Declaration);
        if (result != null)
          return result;
      } else if (active is IBaseVariable) {
        IFieldElement result = Resolver.FindPrototype((IBaseVariable)active);
        if (result != null)
          return result;
      }
      return null;
    }
    /// <summary>
    /// Search calls this first, then DisableProjectSymbolsSync, and calls EnableProjectSymbolsSync
    /// in finally. This keeps project symbols fixed while the search runs. A missing active
    /// solution makes each of the three do nothing.
    /// </summary>
    private void SyncProjectSymbols() {
      SolutionElement solution = ParserServices.SourceModelService.ActiveSolution;
      if (solution != null)
        solution.SyncProjectSymbols();
    }
    private void DisableProjectSymbolsSync() {
      SolutionElement solution = ParserServices.SourceModelService.ActiveSolution;
      if (solution != null)
        solution.DisableProjectSymbolsSync();
    }
    private void EnableProjectSymbolsSync() {
      SolutionElement solution = ParserServices.SourceModelService.ActiveSolution;
      if (solution != null)
        solution.EnableProjectSymbolsSync();
    }
    #endregion
    #region Virtual methods
    protected virtual bool CheckChildren(IElement declaration) {
      return true;
    }
    /// <summary>
    /// Passes true for checkOverriden.
    /// </summary>
    protected virtual bool DeclarationsMatch(IElement first, IElement second) {
      return DeclarationsMatch(first, second, true);
    }
    protected virtual bool DeclarationsMatch(IElement first, IElement second, bool checkOverriden) {
      return LiteModelUtils.DeclarationsMatch(Resolver, first, second, checkOverriden);
    }
    /// <summary>
    /// True when declaration matches any prototype. A null or empty array matches nothing.
    /// </summary>
    protected virtual bool DeclarationsMatch(IElement declaration, IElement[] prototypes) {
      if (prototypes == null || prototypes.Length == 0)
        return false;
      for (int i = prototypes.Length, j = 0; j < i; j++) {
        IElement prototype = prototypes[j];
        if (DeclarationsMatch(declaration, prototype))
          return true;
      }
      return false;
    }
    /// <summary>
    /// First runs a check with false in the third argument, and fails if that fails. With no active
    /// project it falls back to the two-argument overload. When the project reports the element as
    /// not case sensitive the first result stands. Otherwise it rechecks, passing the project's
    /// IsCaseSensitive result in that same position.
    /// </summary>
    protected virtual bool NamesMatch(IElement element, string name) {
      bool result = LiteModelUtils.NamesMatch(element, name, false, true);
      if (!result)
        return false;
      if (_ActiveProject == null)
        return LiteModelUtils.NamesMatch(element, name);
      bool isCs = _ActiveProject.IsCaseSensitive(element);
      if (!isCs)
        return result;
      return LiteModelUtils.NamesMatch(element, name, _ActiveProject.IsCaseSensitive(element));
    }
    /// <summary>
    /// Same sequence as the string overload, passing true as the last argument in both the first
    /// check and the recheck.
    /// </summary>
    protected virtual bool NamesMatch(IElement element, IElement declaration) {
      bool result = LiteModelUtils.NamesMatch(element, declaration, false, true);
      if (!result)
        return false;
      if (_ActiveProject == null)
        return LiteModelUtils.NamesMatch(element, declaration);
      bool isCs = _ActiveProject.IsCaseSensitive(element);
      if (!isCs)
        return result;
      return LiteModelUtils.NamesMatch(element, declaration, _ActiveProject.IsCaseSensitive(element), true);
    }
    /// <summary>
    /// Same sequence, with useTypeArgs passed through to every check.
    /// </summary>
    protected virtual bool NamesMatch(IElement element, IElement declaration, bool useTypeArgs) {
      bool result = LiteModelUtils.NamesMatch(element, declaration, false, useTypeArgs);
      if (!result)
        return false;
      if (_ActiveProject == null)
        return LiteModelUtils.NamesMatch(element, declaration, useTypeArgs);
      bool isCs = _ActiveProject.IsCaseSensitive(element);
      if (!isCs)
        return result;
      return LiteModelUtils.NamesMatch(element, declaration, _ActiveProject.IsCaseSensitive(element), useTypeArgs);
    }
    /// <summary>
    /// Resets all per-search state, resolves the declaration against the snapshot, and walks the
    /// scopes. Unsupported or null input returns an empty collection. The finally block releases
    /// loaded files and clears every field, so the instance can run another search. The returned
    /// collection stays valid because only the field referring to it is set to null.
    /// </summary>
    protected virtual IElementCollection PerformFar(IElementCollection scopes, IElement declaration, int count) {
      _References = new IElementCollection();
      _ReferenceRanges = new Hashtable();
      _ProjectsFilteredFiles = new Hashtable();
      _TotalCount = 0;
      _ProcessedCount = 0;
      if (scopes == null || declaration == null || !Supports(declaration))
        return _References;
      Resolver.BeginResolve();
      try {
        _ReferencesCount = count;
        // Supports is checked again because the snapshot counterpart may differ from the
        // declaration passed in.
        _Declaration = FindElementInSnapshotStructure(declaration);
        if (_Declaration == null || !Supports(_Declaration))
          return _References;
        IElement start = FindStartDeclaration(_Declaration);
        if (start != null)
          _Declaration = start;
        IEnumerable<IElement> list = PrepareScopes(scopes);
        SearchInScopes(list);
        return _References;
      }
      finally {
        Resolver.EndResolve();
        ReleaseSolutionFiles(scopes);
        _References = null;
        _ReferencesCount = 0;
        _Stop = false;
        _ReferenceRanges = null;
        _Declaration = null;
        _ProjectsFilteredFiles = null;
        _TotalCount = 0;
        _ProcessedCount = 0;
        ClearFilterSettings();
      }
    }
    protected virtual void OnStart(IElement declaration) {
      if (_StartHandler != null)
        _StartHandler(this, declaration);
    }
    protected virtual void OnReferenceFound(IElement reference) {
      if (_ReferenceFoundHandler != null)
        _ReferenceFoundHandler(this, reference);
    }
    protected virtual void OnStop(IElementCollection references) {
      if (_StopHandler != null)
        _StopHandler(this, references);
    }
    /// <summary>
    /// Counts only source files. Example: with a total of 10 and 3 processed, 7 are reported left.
    /// With 12 processed, the total is raised to 12 and 0 are left. An abort reported by the viewer
    /// sets _Stop, which ends the current loops.
    /// </summary>
    protected virtual void OnItemProcessed(IElement element) {
      if (!(element is ISourceFile))
        return;
      ++_ProcessedCount;
      if (_Viewer != null) {
        int total = _TotalCount;
        int left;
        if (_TotalCount < _ProcessedCount) {
          total = _ProcessedCount;
          left = 0;
        } else
          left = total - _ProcessedCount;
        if (left < 0)
          left = 0;
        Viewer.ItemProcessed(element, total, left);
        if (!_Stop && Viewer.ProcessingAborted)
          _Stop = true;
      }
    }
    protected virtual void OnProcessingStarted() {
      if (_Viewer != null)
        _Viewer.ProcessingStarted(-1);
    }
    protected virtual void OnProcessingFinished() {
      if (_Viewer != null)
        _Viewer.ProcessingFinished();
    }
    /// <summary>
    /// Called for each element that passes the line filter. A true result makes AddFoundReference
    /// record the element.
    /// </summary>
    protected abstract bool CheckElement(IElement element, IElement declaration);
    #endregion
    #region ISearcher implementation
    public virtual IElementCollection Search(IElement scope, IElement declaration) {
      return Search(scope, declaration, 0);
    }
    /// <summary>
    /// Null arguments return an empty collection without raising Start or Stop. A count of zero, as
    /// in the two-argument overloads, means no limit.
    /// </summary>
    public virtual IElementCollection Search(IElement scope, IElement declaration, int count) {
      if (scope == null || declaration == null)
        return new IElementCollection();
      IElementCollection list = new IElementCollection();
      list.Add(scope);
      return Search(list, declaration, count);
    }
    public virtual IElementCollection Search(IElementCollection scopes, IElement declaration) {
      return Search(scopes, declaration, 0);
    }
    /// <summary>
    /// Start and ProcessingStarted fire before symbols are synced. Stop receives null if PerformFar
    /// throws before returning.
    /// </summary>
    public virtual IElementCollection Search(IElementCollection scopes, IElement declaration, int count) {
      IElementCollection references = null;
      OnStart(declaration);
      OnProcessingStarted();
      SyncProjectSymbols();
      DisableProjectSymbolsSync();
      try {
        references = PerformFar(scopes, declaration, count);
      }
      finally {
        EnableProjectSymbolsSync();
        OnStop(references);
        OnProcessingFinished();
      }
      return references;
    }

    public abstract bool Supports(IElement declaration);
    #endregion

    #region IElementVisitor implementation
    /// <summary>
    /// Visitor entry point that treats the element as a scope. It uses whatever search state the
    /// fields currently hold.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void Visit(IElement element) {
      if (element == null)
        return;
      SearchInScope(element);
    }
    #endregion

    #region Event Management support
    public event FarStartHandler Start {
      // Synchronized accessors lock on this instance while a handler is combined or removed.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { _StartHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { _StartHandler -= value; }
    }
    public event FarReferenceFoundHandler ReferenceFound {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { _ReferenceFoundHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { _ReferenceFoundHandler -= value; }
    }
    public event FarStopHandler Stop {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { _StopHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { _StopHandler -= value; }
    }
    #endregion

    #region Protected properties
    protected ISourceTreeResolver Resolver { get { return _Resolver; } }
    protected IProjectElement ActiveProject { get { return _ActiveProject; } }
    #endregion
    #region Public properties
    public bool CheckOverriden { 
      get { return _CheckOverriden; }
      set { _CheckOverriden = value; }
    }
    public IProcessingViewer Viewer {
      get { return _Viewer; }
      set {
        if (_Viewer == value)
          return;
        _Viewer = value;
      }
    }
    #endregion
  }

  /// <summary>
  /// Finds references to a type declaration. Each candidate must match the type by name, then
  /// resolve through the resolver to the same declaration.
  /// </summary>
  public class TypeSearcher : SearcherBase {
    #region Members
    private TypeDeclarationFilter _TypeDeclarationFilter;
    #endregion

    public TypeSearcher(ISourceTreeResolver resolver)
      : base(resolver) {
      _TypeDeclarationFilter = new TypeDeclarationFilter();
    }

    #region Private methods
    /// <summary>
    /// Accepts a match against the declaration itself, its full name, or its root-namespace full
    /// name.
    /// </summary>
    private bool DefaultNameMatch(IElement element, IElement declaration) {
      return NamesMatch(element, declaration) ||
        NamesMatch(element, declaration.FullName) ||
        NamesMatch(element, declaration.RootNamespaceFullName);
    }
    /// <summary>
    /// When the plain name tests fail, and the project treats the element's name as a built-in
    /// type, compares the simple names from LiteModelUtils.GetSimpleName using the project's case
    /// sensitivity.
    /// </summary>
    private bool TypeNamesMatch(IElement element, IElement declaration) {
      IProjectElement project = ActiveProject != null ? ActiveProject : element.Project;
      bool result = DefaultNameMatch(element, declaration);
      if (result)
        return true;
      if (project == null || !project.IsBuiltInType(element, element.Name))
        return false;
      string simpleName = LiteModelUtils.GetSimpleName(project, element);
      string declSimpleName = LiteModelUtils.GetSimpleName(project, declaration);
      return LiteModelUtils.NamesMatch(simpleName, declSimpleName, project.IsCaseSensitive(element));
    }
    /// <summary>
    /// In languages that support root members, method reference expressions also count as type
    /// references.
    /// </summary>
    private bool IsTypeReference(IElement element) {
      if (element == null)
        return false;
      bool result = DeclarationTester.IsTypeReference(element);
      ILanguageService info = ParserServices.LanguageService;
      if (info.SupportsRootMembers())
        return result || element is IMethodReferenceExpression;
      return result;
    }
    /// <summary>
    /// Accepts only a reference with no source, or one qualified by another reference expression.
    /// </summary>
    private bool IsValidTypeReference(IReferenceExpression reference) {
      if (reference == null)
        return false;
      return reference.Source == null || reference.Source is IReferenceExpression;
    }
    #endregion

    /// <summary>
    /// A name mismatch is forgiven only for attributes whose formed attribute name matches, or for
    /// ASPX tag fields whose resolved type matches the declaration. Otherwise the element must be a
    /// type reference expression. A reference that resolves to a local declaration is rejected. A
    /// resolved constructor is replaced by its parent type, so a constructor call counts as a
    /// reference to the type.
    /// </summary>
    protected override bool CheckElement(IElement element, IElement declaration) {
      if (element == null || declaration == null)
        return false;
      if (!TypeNamesMatch(element, declaration)) {
        if (element is IAttributeElement) {
          string typeName = SourceTreeResolver.FormAttributeName((IAttributeElement)element);
          if (!NamesMatch(declaration, typeName))
            return false;
        } else {
          IFieldElement tag = element as IFieldElement;
          if (tag == null || !tag.IsAspxTag)
            return false;
          IElement type = Resolver.FindTypeOrNamespace(element);
          if (type == null)
            return false;
          // ASPX tags return here and skip the expression checks below.
          return DeclarationsMatch(type, declaration);
        }
      }
      if (!IsTypeReference(element))
        return false;
      if (element is IAttributeElement) {
        IElement type = Resolver.FindFirstElementDeclaration(element);
        if (type == null)
          return false;
        return DeclarationsMatch(declaration, type);
      }
      if (!(element is IExpression))
        return false;
      IExpression expr = (IExpression)element;
      if (Resolver.IsAttributeMemberAssignment(expr))
        return false;
      IElement actual = null;
      if (expr is ITypeReferenceExpression) {
        actual = Resolver.ResolveExpression(expr);
        // If resolving the expression fails and it sits directly in a field, the resolver's
        // type-or-namespace lookup is tried instead.
        if (actual == null && expr.Parent is IFieldElement)
          actual = Resolver.FindTypeOrNamespace(expr);
      } else if (expr is IReferenceExpression) {
        IReferenceExpression mRef = (IReferenceExpression)expr;
        if (!IsValidTypeReference(mRef))
          return false;
        actual = Resolver.FindLocalDeclaration(expr);
        if (actual != null)
          return false;
        actual = Resolver.ResolveType(expr, mRef.FullSignature);
        if (actual == null)
          actual = Resolver.FindFirstElementDeclaration(expr);
      }
      if (actual == null)
        return false;
      if (!Resolver.IsTypeReference(actual, expr))
        return false;
      if (DeclarationTester.IsConstructor(actual))
        actual = actual.ParentType;
      return DeclarationsMatch(declaration, actual);
    }
    #region Overriden methods
    /// <summary>
    /// Accepts only declarations that the TypeDeclarationFilter lets through.
    /// </summary>
    public override bool Supports(IElement declaration) {
      return _TypeDeclarationFilter.Apply(declaration);
    }
    #endregion
  }

  /// <summary>
  /// Narrows type references to those written as a base type in some type's ancestor list.
  /// </summary>
  public class DescendantReferencesSearcher : TypeSearcher {
    public DescendantReferencesSearcher(ISourceTreeResolver resolver)
      : base(resolver) {
    }
    private bool IsUsedAsBaseType(IElement element) {
      return IsUsedAsBaseType(element.ParentType, element);
    }
    /// <summary>
    /// Compares by reference with the primary ancestor and with each secondary ancestor expression
    /// of the element's parent type.
    /// </summary>
    private bool IsUsedAsBaseType(ITypeElement type, IElement element) {
      if (type == null || element == null)
        return false;
      if (type.PrimaryAncestor == element)
        return true;
      ITypeReferenceExpressionCollection ancestors = type.SecondaryAncestors;
      if (ancestors == null || ancestors.Count == 0)
        return false;
      for (int i = ancestors.Count, j = 0; j < i; j++) {
        IExpression expr = ancestors[j];
        if (expr == element)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Descends only through solutions, projects, types and namespaces, so member bodies are never
    /// walked.
    /// </summary>
    protected override bool CheckChildren(IElement declaration) {
      if ((declaration is ISolutionElement) || (declaration is IProjectElement))
        return true;
      return ElementFilters.IsTypeOrNamespace(declaration);
    }

    /// <summary>
    /// The base-type position test runs before the type match of TypeSearcher.
    /// </summary>
    protected override bool CheckElement(IElement element, IElement declaration) {
      if (element == null || declaration == null)
        return false;
      if (!IsUsedAsBaseType(element))
        return false;
      return base.CheckElement(element, declaration);
    }
  }

  /// <summary>
  /// Base for searchers that resolve a named element reference and compare it with the declaration.
  /// Type references are excluded. Subclasses choose supported declarations and may replace the
  /// comparison.
  /// </summary>
  public abstract class SimpleSearcher : SearcherBase {
    public delegate bool CheckElementHandler(IElement element, IElement declaration);

    public SimpleSearcher(ISourceTreeResolver resolver)
      : base(resolver) {
    }
    protected virtual bool IsValidElement(IElement element) {
      return DeclarationTester.IsElementReference(element);
    }
    /// <summary>
    /// The element must be an element reference expression whose name matches the declaration
    /// before any resolving is done.
    /// </summary>
    protected virtual bool CheckPreConditions(IElement element, IElement declaration) {
      if (element == null || declaration == null)
        return false;
      if (!IsValidElement(element))
        return false;
      if (!(element is IExpression))
        return false;
      if (!NamesMatch(element, declaration))
        return false;
      return true;
    }
    /// <summary>
    /// The handler receives the declaration first and the resolved element second. A resolved
    /// target that is a type reference is rejected.
    /// </summary>
    protected virtual bool CheckSimpleElement(IElement element, IElement declaration, CheckElementHandler handler) {
      if (!CheckPreConditions(element, declaration))
        return false;
      IExpression expr = (IExpression)element;
      IElement actual = Resolver.FindFirstDeclaration(expr);
      if (actual == null)
        return false;
      if (Resolver.IsTypeReference(actual, expr))
        return false;
      return handler(declaration, actual);
    }
    protected override bool CheckElement(IElement element, IElement declaration) {
      // The method group binds to the two-argument DeclarationsMatch overload, which checks
      // overrides.
      return CheckSimpleElement(element, declaration, DeclarationsMatch);
    }
  }

  /// <summary>
  /// Searches for references to events, using the name-then-resolve matching inherited from
  /// SimpleSearcher.
  /// </summary>
  public class EventSearcher : SimpleSearcher {
    public EventSearcher(ISourceTreeResolver resolver)
      : base(resolver) {
    }
    #region Overriden methods
    public override bool Supports(IElement declaration) {
      return ElementFilters.IsEvent(declaration);
    }
    #endregion
  }
}
