/*
 * Keeps the preprocessor state of one C or C++ source file: its own copy of the macro table, its
 * include directories and the parsed files it pulls in. A unit starts with a snapshot of its
 * owning manager's global defines. Later local define and undefine calls change only that
 * snapshot. AddInclude flattens the include tree into a single list, which FindIncludeFile
 * searches by path. ClearDefines resets both the defines and the include list, so a unit can be
 * processed again from the global state.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.Language.Preprocessing;
using TelraTro.ParsedFileCache;

namespace TelraTro.CppCompileUnit {
    public class CompileUnit {
        private string _Name;
        private Hashtable _Defines;
        private string _Path;
        private CompileUnitManager _Owner;
        private StringCollection _AdditionalIncludeDirectories;
        private TypeInformationStorage _DeclaredTypes;
        private ArrayList _IncludeFileList;
        private string _IncludeFilePath;
        /// <summary>
        /// Holds a copy of the owner's global defines taken when the unit is built or cleared.
        /// Changes here never reach the owner's table or any other unit.
        /// </summary>
        private LanguageElement _IncludeFile;

        /// <summary>
        /// Used only by PartialClone. It skips the name, path and include directories, which the
        /// caller then fills in.
        /// </summary>
        private CompileUnit(CompileUnitManager owner) {
            _Owner = owner;
            _IncludeFileList = new ArrayList();

            // The owner's GlobalDefines getter creates its table on demand, so this check always
            // passes and a clone is always taken. Hashtable.Clone is shallow, so the DefineBase
            // objects are shared with the owner.
            if (_Owner.GlobalDefines != null)
                _Defines = (Hashtable)_Owner.GlobalDefines.Clone();
        }

        public CompileUnit(CompileUnitManager owner, string name) {
            _Owner = owner;
            _Name = name;
            _Path = GetCurrentDirPath(name);
            _IncludeFileList = new ArrayList();

            _AdditionalIncludeDirectories = new StringCollection();

            if (_Owner.GlobalDefines != null)
                _Defines = (Hashtable)_Owner.GlobalDefines.Clone();
        }

        public ProjectElement Project {
            get {
                if (Owner == null)
                    return null;
                return Owner.Project;
            }
        }

        /// <summary>
        /// Builds a new unit with the same name, include directories and include list, and defines
        /// freshly cloned from the owner. Local defines of this unit are not carried over.
        /// </summary>
        public CompileUnit PartialClone() {
            CompileUnit cU = new CompileUnit(Owner);

            cU._Name = _Name;

            // The clone's AdditionalIncludeDirectories getter creates its collection on first use.
            // Null and empty directory entries are dropped.
            if (AdditionalIncludeDirectories != null && AdditionalIncludeDirectories.Count != 0) {
                int count = AdditionalIncludeDirectories.Count;
                for (int i = 0; i < count; i++) {
                    string dir = AdditionalIncludeDirectories[i];
                    if (dir != null && dir != string.Empty)
                        cU.AdditionalIncludeDirectories.Add(dir);
                }
            }

            if (_IncludeFileList != null && _IncludeFileList.Count != 0) {
                int count = _IncludeFileList.Count;
                for (int i = 0; i < count; i++) {
                    ParsedFile include = _IncludeFileList[i] as ParsedFile;
                    if (include != null)
                        cU.AddInclude(include);
                }
            }

            return cU;
        }

        /// <summary>
        /// Returns the text before the last backslash, so "C:\src\a.cpp" gives "C:\src". A name
        /// with no backslash, or whose only backslash is at index 0, gives an empty string.
        /// </summary>
        private string GetCurrentDirPath(string fileName) {
            if (fileName == null)
                return string.Empty;

            string path = string.Empty;

            int split_pos = fileName.LastIndexOf("\\");
            if (split_pos > 0)
                path = fileName.Substring(0, split_pos);

            return path;
        }

        /// <summary>
        /// Adds the file, then each file it includes, depth first. The duplicate check ends
        /// recursion on include cycles and keeps each file in the list once.
        /// </summary>
        public void AddInclude(ParsedFile include) {
            if (include == null || _IncludeFileList.IndexOf(include) != -1)
                return;
            _IncludeFileList.Add(include);

            for (int i = 0; i < include.IncludeFileList.Count; i++)
                AddInclude(include.IncludeFileList[i] as ParsedFile);
        }

        /// <summary>
        /// Compares paths without regard to case and returns the first match, or null when none
        /// matches.
        /// </summary>
        public ParsedFile FindIncludeFile(string path) {
            int count = _IncludeFileList.Count;
            for (int i = 0; i < count; i++) {
                ParsedFile parsedFile = _IncludeFileList[i] as ParsedFile;
                if (string.Compare(parsedFile.Path, path, true) == 0)
                    return parsedFile;
            }
            return null;
        }

        /// <summary>
        /// Interns the name and creates a fresh DefineBase for it. The overload below then stamps
        /// it with the interned path and source range.
        /// </summary>
        public void DefineLocal(string name, SourceRange nameRange, string path) {
            if (name == null)
                return;

            string newName = GlobalStringStorage.Intern(name);
            DefineBase define = new DefineBase(newName);

            DefineLocal(newName, define, nameRange, path);
        }

        public void DefineLocal(string name, DefineBase define, SourceRange nameRange, string path) {
            if (define == null || name == null)
                return;
            define.Path = GlobalStringStorage.Intern(path);
            define.NameRange = nameRange;

            // The indexer replaces an existing entry under the same name rather than throwing.
            Defines[name] = define;
        }

        public void DefineLocal(string name, DefineBase define) {
            if (define == null || name == null)
                return;

            Defines[name] = define;
        }

        public void UnDefineLocal(string name) {
            if (!Defines.ContainsKey(name))
                return;
            Defines.Remove(name);
        }

        public bool IsDefinedLocal(string name) {
            return Defines.ContainsKey(name);
        }

        public bool IsDefinedLocal(string name, DefineBase define) {
            // This is a reference comparison. A missing name yields null from the Hashtable
            // indexer, so it equals only a null define.
            return Defines[name] == define;
        }

        public DefineBase ReturnDefineLocal(string name) {
            return Defines[name] as DefineBase;
        }

        /// <summary>
        /// Clears the current table before replacing it with a new clone of the globals, so only
        /// the new table is kept.
        /// </summary>
        public void ClearDefines() {
            if (_Defines != null)
                _Defines.Clear();

            if (_Owner.GlobalDefines != null)
                _Defines = (Hashtable)_Owner.GlobalDefines.Clone();

            _IncludeFileList.Clear();
        }

        /// <summary>
        /// Updates the directory path along with the name. The manager must re-key its table
        /// separately.
        /// </summary>
        public void Rename(string fileName) {
            _Name = fileName;
            _Path = GetCurrentDirPath(fileName);
        }

        public string Name {
            get { return _Name; }
        }

        public string Path {
            get { return _Path; }
        }

        public StringCollection AdditionalIncludeDirectories {
            get {
                if (_AdditionalIncludeDirectories == null)
                    _AdditionalIncludeDirectories = new StringCollection();
                return _AdditionalIncludeDirectories;
            }
            set { _AdditionalIncludeDirectories = value; }
        }

        public CompileUnitManager Owner {
            get { return _Owner; }
        }

        public TypeInformationStorage DeclaredTypes {
            get {
                if(_DeclaredTypes == null)
                    _DeclaredTypes = new TypeInformationStorage();
                return _DeclaredTypes;
            }
        }

        public Hashtable Defines {
            get {
                if (_Defines == null)
                    _Defines = new Hashtable();
                return _Defines;
            }
        }

        public ArrayList IncludeFileList {
            get { return _IncludeFileList; }
        }

        public string IncludeFilePath {
            get { return _IncludeFilePath; }
            set { _IncludeFilePath = value; }
        }

        public LanguageElement IncludeFile {
            get { return _IncludeFile; }
            set { _IncludeFile = value; }
        }
    }
}
