/*
 * Owns the global macro table and a registry of compile units keyed by file name, without regard
 * to case. Only .c and .cpp files become units through AddIfNeeded, while Add accepts any name and
 * returns the existing unit when there is one. Each unit copies the global defines when it is
 * created or cleared, so Define affects later units but not units that already exist. Per-unit
 * define calls look up the unit by file name and do nothing when it is not registered.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.Language.Preprocessing;
using TelraTro.ParsedFileCache;

namespace TelraTro.CppCompileUnit {
    public class CompileUnitManager {
        private Hashtable _GlobalDefines;
        private Hashtable _Units;
        private StringCollection _UserPathFilesList;
        private StringCollection _SystemPathFilesList;
        private string _FullName = string.Empty;
        private FilesCache _ParsedFiles;
        private ProjectElement _Project;

        public CompileUnitManager() {
            _UserPathFilesList = new StringCollection();
            _SystemPathFilesList = new StringCollection();
        }

        public ProjectElement Project {
            get { return _Project; } 
            set { _Project = value; }
        }

        /// <summary>
        /// Matches the extension without regard to case, so "main.CPP" and "x.c" qualify but "x.h"
        /// and "x.cc" do not.
        /// </summary>
        private bool IsCompileUnit(string fileName) {
            if (fileName == null || fileName.Length == 0)
                return false;

            string extension = System.IO.Path.GetExtension(fileName);
            return (String.Compare(extension, ".cpp", true) == 0 || String.Compare(extension, ".c", true) == 0);
        }
        public CompileUnit AddIfNeeded(string fileName) {
            if (IsCompileUnit(fileName))
                return Add(fileName);
            return null;
        }

        /// <summary>
        /// Returns the registered unit when one exists, so repeated calls never create a second
        /// unit for the same name in any letter case.
        /// </summary>
        public CompileUnit Add(string fileName) {
            CompileUnit compileUnit = GetCompileUnit(fileName);
            if (compileUnit != null)
                return compileUnit;
            compileUnit = new CompileUnit(this, fileName);
            Units.Add(fileName, compileUnit);
            return compileUnit;
        }

        public void Remove(string fileName) {
            if (!IsAddedUnit(fileName))
                return;
            Units.Remove(fileName);
        }

        /// <summary>
        /// After the unit updates its own name and path, it is re-keyed under the new name.
        /// Hashtable.Add throws if the new name already keys a different unit.
        /// </summary>
        public void Rename(string fileName, string newFileName) {
            if (!IsAddedUnit(fileName))
                return;

            CompileUnit unit = GetCompileUnit(fileName);
            if (unit == null)
                return;

            unit.Rename(newFileName);
            Units.Remove(fileName);
            Units.Add(newFileName, unit);
        }

        public CompileUnit GetCompileUnit(string fileName) {
            if (fileName == null || fileName.Length == 0)
                return null;
            // The Hashtable indexer returns null for a missing key, which falls through to the
            // final null.
            Object unit = Units[fileName];
            if (unit != null)
                return (CompileUnit)unit;
            return null;
        }

        public void Define(string name) {
            DefineBase tempDefineBase = new DefineBase(name);
            Define(name, tempDefineBase);
        }

        /// <summary>
        /// Replaces an existing entry or adds a new one. Units created before this call keep their
        /// old snapshot.
        /// </summary>
        public void Define(string name, DefineBase tempDefineBase) {
            if (tempDefineBase == null)
                return;
            if (IsDefined(name)) {
                GlobalDefines[name] = tempDefineBase;
                return;
            }
            GlobalDefines.Add(name, tempDefineBase);
        }

        public bool IsDefined(string name) {
            return GlobalDefines.ContainsKey(name);
        }
        public bool IsDefined(string name, DefineBase tempDefineBase) {
            // The key check comes first, so a missing name gives false even when tempDefineBase is
            // null.
            return GlobalDefines.ContainsKey(name) && (GlobalDefines[name] == tempDefineBase);
        }

        public bool IsAddedToUnitDefine(string fileName, string name) {
            return (IsAddedUnit(fileName) && (GetCompileUnit(fileName).IsDefinedLocal(name)));
        }
        public bool IsAddedToUnitDefine(string fileName, string name, DefineBase fieldCompileUnit) {
            return (IsAddedUnit(fileName) && (GetCompileUnit(fileName).IsDefinedLocal(name, fieldCompileUnit)));
        }

        public bool IsAddedUnit(string fileName) {
            return Units.ContainsKey(fileName);
        }

        public void AddToUnitDefine(string fileName, string name) {
            CompileUnit unit = GetCompileUnit(fileName);
            if (unit == null)
                return;
            // The empty range and path go through the unit's string overload, which interns the
            // name and builds a new DefineBase.
            unit.DefineLocal(name, SourceRange.Empty, string.Empty);
        }
        public void AddToUnitDefine(string fileName,string name,DefineBase fieldCompileUnit) {
            CompileUnit unit = GetCompileUnit(fileName);
            if (unit == null)
                return;
            unit.DefineLocal(name, fieldCompileUnit);
        }

        public void AddToUnitUnDefine(string fileName, string name) {
            CompileUnit unit = GetCompileUnit(fileName);
            if (unit == null)
                return;
            unit.UnDefineLocal(name);
        }

        public DefineBase ReturnDefine(string name) {
            // A missing name gives null, and casting null succeeds.
            return (DefineBase)GlobalDefines[name];
        }

        public DefineBase ReturnDefineFromUnit(string fileName, string name) {
            if (!IsAddedUnit(fileName))
                return null;

            CompileUnit unit = GetCompileUnit(fileName);
            if (unit == null)
                return null;
            return unit.ReturnDefineLocal(name);
        }

        public Hashtable Units {
            get {
                // Keys compare without regard to case, so "A.cpp" and "a.CPP" name the same unit.
                // GlobalDefines below uses a default, case-sensitive table.
                if (_Units == null)
                    _Units = new Hashtable(new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer());
                return _Units;
            }
        }

        public Hashtable GlobalDefines {
            get {
                if (_GlobalDefines == null)
                    _GlobalDefines = new Hashtable();
                return _GlobalDefines;
            }
        }

        public StringCollection UserPathFileList {
            get {
                if (_UserPathFilesList == null)
                    _UserPathFilesList = new StringCollection();
                return _UserPathFilesList;
            }
            set { _UserPathFilesList = value; }
        }

        public StringCollection SystemPathFileList {
            get {
                if (_SystemPathFilesList == null)
                    _SystemPathFilesList = new StringCollection();
                return _SystemPathFilesList;
            }
            set { _SystemPathFilesList = value; }
        }

        public FilesCache ParsedFiles {
            get { return _ParsedFiles;}
            set{_ParsedFiles = value;}
        }

        public string FullName {
            get { return _FullName; } 
            set { _FullName = value; }
        }
    }
}
