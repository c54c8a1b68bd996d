/*
 * Holds the parse results of one source file for a file cache: the macros it defines and
 * undefines, the types it declares, a flat list of the files it includes, its root syntax elements
 * and its macro ranges. AddDataToCompileUnit replays the definitions and types into a CompileUnit,
 * first from this file and then from each include in list order. The lookup methods search in that
 * same order. ReleaseData serializes the file content through CacheSerializingHelper and then
 * drops the root elements and macro ranges; reading RootElements or MacroRanges later deserializes
 * it again. The owning FilesCache is told of each release and load. The class also acts as an
 * element whose children are its root elements, and ParsedFileCollection is a typed list of such
 * files.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.Language.Preprocessing;
using TelraTro.CppCompileUnit;

namespace TelraTro.ParsedFileCache {
    public class ParsedFile : IParsedFile {
        private string _Path;
        private DependsSymbolBaseCollection _DependsOnSymbols;
        /// <summary>
        /// Maps macro names to definitions. A value that is not a DefineBase is replayed as a
        /// definition with empty range and text.
        /// </summary>
        private Hashtable _DeclaredSymbols;
        /// <summary>
        /// Names of macros this file undefines. When replaying, they are applied after this file's
        /// definitions.
        /// </summary>
        private StringCollection _UndefList;
        /// <summary>
        /// Kept flat by AddInclude, so it holds direct and indirect includes, each once.
        /// </summary>
        private ArrayList _IncludeFileList;

        private DateTime _LastWriteTime;

        private TypeInformationStorage _DeclaredTypes;

        private long _Length;
        private IElementCollection _RootElements;
        private StringCollection _UsingList;
        /// <summary>
        /// Used as a set: each name is stored with itself as the value.
        /// </summary>
        private Hashtable _NullElements;
        private bool _VersionIsUpToDate;
        private MacroInfoCollection _MacroRanges;

        private string _StorageFileName;
        private FilesCache _Cache;
        /// <summary>
        /// True while root elements and macro ranges are in memory. ReleaseData sets it false and
        /// LoadDataIfNeeded sets it back.
        /// </summary>
        private bool _ContentIsLoaded;
        public bool FileWasParsedFromCpp;
        /// <summary>
        /// Its priority is updated on each LoadDataIfNeeded call, which happens on every read of
        /// RootElements or MacroRanges.
        /// </summary>
        private MembersAccessPriority _AccessInformation;

        //--------------------------------------------------------------------------
        public ParsedFile() : this(string.Empty) {}

        //--------------------------------------------------------------------------
        public ParsedFile(string path) {
            // Content starts marked as loaded, so LoadDataIfNeeded will not try to deserialize a
            // new file.
            _ContentIsLoaded = true;
            _AccessInformation = new MembersAccessPriority();
            _Path = string.Empty;
            _StorageFileName = string.Empty;
            // Paths are lowercased here and in the Path setter, so comparisons elsewhere see
            // lowercase names; a null or empty path leaves _Path empty.
            if (path != null && path.Length > 0)
                _Path = path.ToLower();
            _IncludeFileList = new ArrayList();
            _DependsOnSymbols = new DependsSymbolBaseCollection();
            _DeclaredSymbols = new Hashtable();
            _DeclaredTypes = new TypeInformationStorage();
            _UndefList = new StringCollection();
            _UsingList = new StringCollection();
            _NullElements = new Hashtable();
            _MacroRanges = new MacroInfoCollection();
        }

        //--------------------------------------------------------------------------
        private void AddDeclaredSymbolsToCompileUnit(CompileUnit unit) {
            if (unit == null)
                return;
            AddDeclarationsToCompileUnit(unit, _DeclaredSymbols);
            UndefConstants(unit, _UndefList);
            for (int i = 0; i < _IncludeFileList.Count; i++) {
                ParsedFile file = _IncludeFileList[i] as ParsedFile;
                if (file != null) {
                    AddDeclarationsToCompileUnit(unit, file.DeclaredSymbols);
                    UndefConstants(unit, file.UndefList);
                }
            }
        }

        //--------------------------------------------------------------------------
        private void AddDeclarationsToCompileUnit(CompileUnit unit, Hashtable declarations) {
            if (unit == null || declarations == null)
                return;
            IDictionaryEnumerator enumerator = declarations.GetEnumerator();
            enumerator.Reset();
            while (enumerator.MoveNext()) {
                string name = enumerator.Key as string;
                DefineBase domain = enumerator.Value as DefineBase;
                if (name != null)
                    if (domain != null)
                        unit.DefineLocal(name, domain);
                    else
                        unit.DefineLocal(name, SourceRange.Empty, string.Empty);
            }
        }

        //--------------------------------------------------------------------------
        private void UndefConstants(CompileUnit unit, StringCollection undefList) {
            if (unit == null || undefList == null)
                return;
            for (int i = 0; i < undefList.Count; i++)
                unit.UnDefineLocal(undefList[i]);
        }

        //--------------------------------------------------------------------------
        private void AddDeclaredTypesToCompileUnit(CompileUnit unit) {
            if (unit == null)
                return;
            AddTypesToCompileUnit(unit, DeclaredTypes);
            for (int i = 0; i < _IncludeFileList.Count; i++) {
                ParsedFile file = _IncludeFileList[i] as ParsedFile;
                if (file != null)
                    AddTypesToCompileUnit(unit, file.DeclaredTypes);
            }
        }

        //--------------------------------------------------------------------------
        private void AddTypesToCompileUnit(CompileUnit unit, TypeInformationStorage storage) {
            if (unit == null || storage == null)
                return;
            AddTypesToCompileUnit(unit, storage.GlobalTypes);
            AddTypesToCompileUnit(unit, storage.LocalTypes);
        }

        //--------------------------------------------------------------------------
        private void AddTypesToCompileUnit(CompileUnit unit, Hashtable types) {
            if (unit == null || types == null)
                return;
            IDictionaryEnumerator enumerator = types.GetEnumerator();
            enumerator.Reset();
            while (enumerator.MoveNext()) {
                string name = enumerator.Key as string;
                TypeInformation info = enumerator.Value as TypeInformation;
                if (name != null && info != null)
                    unit.DeclaredTypes.AddType(info);
            }
        }

        //--------------------------------------------------------------------------
        public void AddInclude(ParsedFile include) {
            if (include == null || _IncludeFileList.IndexOf(include) != -1)
                return;
            _IncludeFileList.Add(include);
            for (int i = 0; i < include.IncludeFileList.Count; i++)
                AddInclude(include.IncludeFileList[i] as ParsedFile);
        }

        //--------------------------------------------------------------------------
        public bool ContainsMacro(string name) {
            if (name == null)
                return false;
            Hashtable table = _DeclaredSymbols;
            if (table.Contains(name))
                return true;
            for (int i = 0; i < _IncludeFileList.Count; i++) {
                ParsedFile file = _IncludeFileList[i] as ParsedFile;
                if (file != null) {
                    table = file.DeclaredSymbols;
                    if (table.Contains(name))
                        return true;
                }
            }
            return false;
        }

        //--------------------------------------------------------------------------
        public TypeInformation ContainsType(string name, LanguageElement currentContext, string qualifier) {
            if (name == null)
                return null;
            TypeInformationStorage table = _DeclaredTypes;
            TypeInformation typeInfo = null;
            typeInfo = _DeclaredTypes.GetType(name, currentContext, qualifier);
            if (typeInfo != null)
                return typeInfo;
            for (int i = 0; i < _IncludeFileList.Count; i++) {
                ParsedFile file = _IncludeFileList[i] as ParsedFile;
                if (file != null) {
                    table = file.DeclaredTypes;
                    typeInfo = table.GetType(name, currentContext, qualifier);
                    if (typeInfo != null)
                        return typeInfo;
                }
            }
            return null;
        }

        //--------------------------------------------------------------------------
        public void AddDataToCompileUnit(CompileUnit unit) {
            if (unit == null)
                return;
            AddDeclaredSymbolsToCompileUnit(unit);
            AddDeclaredTypesToCompileUnit(unit);
        }

        //--------------------------------------------------------------------------
        public ParsedFile FindIncludeFile(string filePath) {
            // Both sides are lowercased, so this match ignores case.
            filePath = filePath.ToLower();
            for (int i = 0; i < IncludeFileList.Count; i++) {
                ParsedFile includeFile = IncludeFileList[i] as ParsedFile;
                if (includeFile != null) {
                    string includeFilePath = includeFile.Path.ToLower();
                    if (filePath == includeFilePath)
                        return includeFile;
                }
            }
            return null;
        }

        //--------------------------------------------------------------------------
        public bool ContainsFile(string name) {
            // Compares exactly against stored paths, which are lowercase, so a name containing
            // capitals never matches.
            if (name == null)
                return false;
            for (int i = 0; i < _IncludeFileList.Count; i++)
                if ((_IncludeFileList[i] is ParsedFile) && ((_IncludeFileList[i] as ParsedFile).Path == name))
                    return true;
            return false;
        }

        //--------------------------------------------------------------------------
        public bool HasIncludeFile(string path) {
            // This file's own path counts as included, and the comparison is case-sensitive
            // because the ignoreCase argument is false.
            if (path == null || path == string.Empty)
                return false;
            if (path == this.Path)
                return true;
            if (_IncludeFileList == null)
                return false;
            for (int i = 0, count = _IncludeFileList.Count; i < count; i++) {
                ParsedFile pf = _IncludeFileList[i] as ParsedFile;
                if (pf != null)
                    if (string.Compare(pf.Path, path, false) == 0)
                        return true;
            }
            return false;
        }

        //--------------------------------------------------------------------------
        public bool IsNullElement(string name) {
            return _NullElements.Contains(name);
        }

        //--------------------------------------------------------------------------
        public void AddNullElement(string name) {
            // Re-adding a name overwrites the same entry, so duplicates leave one entry.
            _NullElements[name] = name;
        }

        //------------------------------------------------------------------------
        public void SetMacroRanges(MacroInfoCollection coll) {
            // A null or empty collection leaves the current ranges in place; otherwise they are
            // replaced wholesale.
            if (coll == null || coll.Count == 0)
                return;
            _MacroRanges.Clear();
            _MacroRanges.AddRange(coll);
        }

        //--------------------------------------------------------------------------
        public void Clear() {
            // Empties includes, dependencies, symbols, types and macro ranges. The undef, using
            // and null-element lists and the root elements are kept.
            _IncludeFileList.Clear();
            _DependsOnSymbols.Clear();
            _DeclaredSymbols.Clear();
            _DeclaredTypes.Clear();
            _MacroRanges.Clear();
        }

        //--------------------------------------------------------------------------
        public void SetCache(FilesCache cache) {
            _Cache = cache;
        }

        #region Data operations
        
        //--------------------------------------------------------------------------
        private void ClearData() {
            // Only root elements and macro ranges are dropped; symbols, types and includes stay in
            // memory.
            _RootElements.Clear();
            _MacroRanges.Clear();
        }

        //--------------------------------------------------------------------------
        public void ReleaseData() {
            // Does nothing unless content is loaded and a cache with a file system is set. The
            // content is serialized before ClearData runs, since clearing first would leave
            // nothing to write. Setting the flag false makes the next access reload it.
            if (!_ContentIsLoaded || _Cache == null || _Cache.FileSystem == null)
                return;
            _Cache.DataReleased();
            CacheSerializingHelper.SerializeFileContent(_Cache.FileSystem, this);
            ClearData();
            _ContentIsLoaded = false;
        }

        //--------------------------------------------------------------------------
        public void LoadDataIfNeeded() {
            // The access priority is updated on every call, whether or not anything is loaded.
            // Released content is deserialized only when the cache and its file system are
            // present; the cache is then notified and the flag is set, so later calls return
            // early.
            _AccessInformation.UpdatePriority();
            if (_ContentIsLoaded || _Cache == null || _Cache.FileSystem == null)
                return;
            CacheSerializingHelper.DeserializeFileContent(_Cache.FileSystem, this);
            _Cache.DataLoaded();
            _ContentIsLoaded = true;
        }
        
        #endregion
        #region Serializable properties

        //--------------------------------------------------------------------------
        public override string ToString() {
            if (string.IsNullOrEmpty(_Path))
                return base.ToString();
            return _Path;
        }

        //--------------------------------------------------------------------------
        public ArrayList IncludeFileList {
            get { return _IncludeFileList; }
        }

        //--------------------------------------------------------------------------
        public Hashtable DeclaredSymbols {
            get { return _DeclaredSymbols; }
        }

        //--------------------------------------------------------------------------
        public DependsSymbolBaseCollection DependsOnSymbols {
            get { return _DependsOnSymbols; }
        }

        //--------------------------------------------------------------------------
        public TypeInformationStorage DeclaredTypes {
            get { return _DeclaredTypes; }
        }

        //--------------------------------------------------------------------------
        public string Path {
            get { return _Path; }
            set { _Path = value.ToLower(); }
        }

        //--------------------------------------------------------------------------
        public DateTime LastWriteTime {
            get { return _LastWriteTime; }
            set { _LastWriteTime = value; }
        }

        //--------------------------------------------------------------------------
        public long Length {
            get { return _Length; }
            set { _Length = value; }
        }

        //--------------------------------------------------------------------------
        public IElementCollection RootElements {
            get {
                // Reading this can trigger deserialization. A collection is created when none
                // exists, so the result is never null.
                LoadDataIfNeeded();
                if (_RootElements == null)
                    _RootElements = new IElementCollection();
                return _RootElements;
            }
        }

        //--------------------------------------------------------------------------
        public StringCollection UndefList { get { return _UndefList;}}

        //--------------------------------------------------------------------------
        public StringCollection UsingList { get { return _UsingList;} }

        //--------------------------------------------------------------------------
        public bool VersionIsUpToDate {
            get { return _VersionIsUpToDate; }
            set { _VersionIsUpToDate = value; }
        }

        //--------------------------------------------------------------------------
        public MacroInfoCollection MacroRanges {
            get {
                // May reload released content before returning the ranges.
                LoadDataIfNeeded();
                return _MacroRanges;
            }
        }

        //--------------------------------------------------------------------------
        public string StorageFileName {
            get {
                // The first read with an empty name generates a new GUID string and keeps it, so
                // later reads return the same name until the setter replaces it.
                if (string.IsNullOrEmpty(_StorageFileName)) {
                    Guid id = Guid.NewGuid();
                    _StorageFileName = id.ToString();
                }
                return _StorageFileName;
            }
            set { _StorageFileName = value; }
        }

        //--------------------------------------------------------------------------
        public bool ContentIsLoaded {
            get { return _ContentIsLoaded; }
            set { _ContentIsLoaded = value; }
        }

        //--------------------------------------------------------------------------
        public MembersAccessPriority AccessInformation {
            get { return _AccessInformation; }
        }
        #endregion
        #region IParsedFile Members

        //--------------------------------------------------------------------------
        void IElement.Accept(IElementVisitor visitor) {
            // Goes through the RootElements property, so released content is loaded before
            // visiting; the local variable shadows the field.
            IElementCollection _RootElements = RootElements;
            if (_RootElements == null)
                return;
            foreach (IElement child in _RootElements)
                child.Accept(visitor);
        }

        //--------------------------------------------------------------------------
        IAssemblyModel IElement.AssemblyModel { get { return null; } }

        //--------------------------------------------------------------------------
        IElementCollection IElement.Children { get { return RootElements; } }

        //--------------------------------------------------------------------------
        IEnumerable<IElement> IElement.AllChildren {
            get {
                // The iterator runs lazily, so any reload happens when enumeration starts, not
                // when the property is read.
                foreach (IElement child in RootElements) {
                    yield return child;
                }
            }
        }

        //--------------------------------------------------------------------------
        IElementCollection IElement.CodeChildren { get { return IElementCollection.Empty; } }

        //--------------------------------------------------------------------------
        IElement IElement.Clone(ElementCloneOptions options) { return null; }

        //--------------------------------------------------------------------------
        IElement IElement.Clone() { return null; }

        //--------------------------------------------------------------------------
        LanguageElementType IElement.ElementType {get { return default(LanguageElementType); }}

        //--------------------------------------------------------------------------
        ISourceFileCollection IElement.Files { get { return null; }}

        //--------------------------------------------------------------------------
        IElementCollection IElement.FindAllReferences(IElement scope) { return null; }

        //--------------------------------------------------------------------------
        IElementCollection IElement.FindAllReferences() { return null; }

        //--------------------------------------------------------------------------
        IElement IElement.FindChildByName(string name) { return null; }

        //--------------------------------------------------------------------------
        ISourceFile IElement.FirstFile { get { return null; } }

        //--------------------------------------------------------------------------
        TextRange IElement.FirstNameRange { get { return TextRange.Empty; } }

        //--------------------------------------------------------------------------
        TextRange IElement.FirstRange { get { return TextRange.Empty; } }

        //--------------------------------------------------------------------------
        string IElement.FullName { get { return string.Empty; } }

        //--------------------------------------------------------------------------
        IElement IElement.GetDeclaration() { return null; }

        //--------------------------------------------------------------------------
        IElement IElement.GetDeclaration(bool restore) { return null; }

        //--------------------------------------------------------------------------
        IElement IElement.GetParent(LanguageElementType type, params LanguageElementType[] types) { return null; }

        //--------------------------------------------------------------------------
        int IElement.ImageIndex { get { return -1; } }

        //--------------------------------------------------------------------------
        bool IElement.InReferencedAssembly { get { return false; } }

        //--------------------------------------------------------------------------
        bool IElement.IsFakeNode { get { return false; } }

        //--------------------------------------------------------------------------
        bool IElement.IsMember { get { return false; } }

        //--------------------------------------------------------------------------
        bool IElement.IsNestedType { get { return false; } }

        //--------------------------------------------------------------------------
        bool IElement.IsParentedBy(IElement element) { return false; }

        //--------------------------------------------------------------------------
        string IElement.Name { get { return Path; } }

        //--------------------------------------------------------------------------
        ITextRangeCollection IElement.NameRanges { get { return null; } }

        //--------------------------------------------------------------------------
        IElement IElement.NextSibling { get { return null; } }

        //--------------------------------------------------------------------------
        IElement IElement.Parent { get { return null; } }

        //--------------------------------------------------------------------------
        IEventElement IElement.ParentEvent { get { return null; } }

        //--------------------------------------------------------------------------
        IMemberElement IElement.ParentMember { get { return null; } }

        //--------------------------------------------------------------------------
        IElement IElement.ParentMethodOrAccessor { get { return null; } }

        //--------------------------------------------------------------------------
        IElement IElement.ParentMethodOrPropertyOrEvent { get { return null; } }

        //--------------------------------------------------------------------------
        IMethodElement IElement.ParentMethod { get { return null; } }

        //--------------------------------------------------------------------------
        INamespaceElement IElement.ParentNamespace { get { return null; } }

        //--------------------------------------------------------------------------
        IPropertyElement IElement.ParentProperty { get { return null; } }

        //--------------------------------------------------------------------------
        ITypeElement IElement.ParentType { get { return null; } }

        //--------------------------------------------------------------------------
        IElement IElement.PreviousSibling { get { return null; } }

        //--------------------------------------------------------------------------
        IProjectElement IElement.Project { get { return null; } }

        //--------------------------------------------------------------------------
        ISolutionElement IElement.Solution { get { return null; }}

        //--------------------------------------------------------------------------
        ITextRangeCollection IElement.Ranges { get { return null; }}

        //--------------------------------------------------------------------------
        string IElement.RootNamespaceFullName { get { return null; } }

        //--------------------------------------------------------------------------
        LanguageElement IElement.ToLanguageElement() { return null; }

        //--------------------------------------------------------------------------
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool IsTypeDeclaration {get {return false;}}

        #endregion
    }

    //--------------------------------------------------------------------------
    public class ParsedFileCollection : NodeList {
        /// <summary>
        /// Most wrappers here are protected, so code outside this class and its subclasses reads
        /// items through the public indexer.
        /// </summary>
        protected int Add(ParsedFile element) {
            return base.Add(element);
        }

        public ParsedFile this[int index] {
            // The cast throws InvalidCastException if the list holds a node that is not a
            // ParsedFile.
            get { return (ParsedFile)base[index]; }
            set { base[index] = value; }
        }

        protected void AddRange(ParsedFileCollection collection) {
            base.AddRange(collection);
        }

        protected int IndexOf(ParsedFile element) {
            return base.IndexOf(element);
        }

        /// <summary>
        /// Gives NodeList a new, empty ParsedFileCollection whenever it needs an instance of the
        /// same kind.
        /// </summary>
        protected override NodeList CreateInstance() {
            return new ParsedFileCollection();
        }

        protected void Insert(int index, ParsedFile element) {
            base.Insert(index, element);
        }

        protected void Remove(ParsedFile element) {
            base.Remove(element);
        }

        protected ParsedFile Find(ParsedFile element) {
            // Returns the stored item at the position IndexOf reports, or null when absent;
            // Contains depends on that null.
            int position = IndexOf(element);
            if (position >= 0)
                return this[position];
            return null;
        }

        protected bool Contains(ParsedFile element) {
            return Find(element) != null;
        }
    }
}
