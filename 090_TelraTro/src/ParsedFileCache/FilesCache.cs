/*
 * Keeps an in-memory list of parsed files and returns a cached entry only when its path, its
 * last-write time to the second, its length and the preprocessor symbols it depends on all match;
 * stale entries for the requested path are purged first. Persistence goes through a
 * CacheFileSystem over two data files under the solution's storage path, and when no path is
 * available that file system stays null, so serializing and deserializing do nothing. A
 * loaded-data counter is adjusted through DataLoaded and DataReleased and kept between zero and
 * FileCount.
 */
using System;
using System.Collections;
using System.IO;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Common.Collections;

namespace TelraTro.ParsedFileCache {
    public class FilesCache : FilesCacheBase {
        private const string STR_StorageName = "Storage.dat";
        private const string STR_IndexName = "Index.dat";

        private ParsedFileCollection _Cache;
        private CacheFileSystem _FileSystem;
        private int _FileWithDataCount;
        private string _StoragePath;

        /// <summary>
        /// If the solution is present but reports an empty storage path, _StoragePath stays null;
        /// CreateFileSystem treats null and empty alike and creates no file system.
        /// </summary>
        public FilesCache(SolutionElement solution) {
            _Cache = new ParsedFileCollection();
            if (solution != null) {
                string storagePath = solution.GetStorageBasePath();
                if (!string.IsNullOrEmpty(storagePath))
                    _StoragePath = storagePath;
            }
            else
                _StoragePath = string.Empty;

            CreateFileSystem(_StoragePath);
        }

        private void CreateFileSystem(string storagePath) {
            if (_FileSystem != null)
                return;
            if (string.IsNullOrEmpty(storagePath))
                return;
            // The storage folder is created when missing, so CacheFileSystem is handed paths
            // inside a directory that exists.
            if (!Directory.Exists(storagePath))
                Directory.CreateDirectory(storagePath);

            _FileSystem = new CacheFileSystem(Path.Combine(storagePath, STR_StorageName), Path.Combine(storagePath, STR_IndexName));
        }

        private bool IsFileInCache(ParsedFile file, string path) {
            return file != null && path != null && file.Path == path;
        }

        /// <summary>
        /// The path comparison is exact and case-sensitive; GetFileFromCache passes a lowercased
        /// path, so only entries whose stored Path is lowercase can match there.
        /// </summary>
        private bool IsFileInCache(ParsedFile file, string path, DateTime lastWrite, long length) {
            return file != null && path != null && file.Path == path && IsEqualLastWrite(file.LastWriteTime, lastWrite) && file.Length == length;
        }

        /// <summary>
        /// A constant dependency is met when the name is defined locally or globally and either the
        /// required definition is empty (any value counts) or it equals the define's value. A local
        /// mismatch falls through to the global table: required X="1", local X="2", global X="1"
        /// yields true.
        /// </summary>
        private bool IsDependsConstFound(DependsConst depends, Hashtable localDefines, Hashtable globalDefines) {
            if (localDefines.Contains(depends.Name)) {
                if (depends.Definition == string.Empty)
                    return true;
                if ((localDefines[depends.Name] as DevExpress.SolriNex.StructuralParser.Language.Preprocessing.DefineBase).ConstantDefinition == depends.Definition)
                    return true;
            }
            if (globalDefines.Contains(depends.Name)) {
                if (depends.Definition == string.Empty)
                    return true;
                if ((globalDefines[depends.Name] as DevExpress.SolriNex.StructuralParser.Language.Preprocessing.DefineBase).ConstantDefinition == depends.Definition)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike constants, a macro dependency needs an exact definition match in either table,
        /// even when the required definition is empty.
        /// </summary>
        private bool IsDependsMacroFound(DependsMacro depends, Hashtable localDefines, Hashtable globalDefines) {
            if (localDefines.Contains(depends.Name) && (localDefines[depends.Name] as DevExpress.SolriNex.StructuralParser.Language.Preprocessing.DefineBase).ConstantDefinition == depends.Definition)
                return true;
            if (globalDefines.Contains(depends.Name) && (globalDefines[depends.Name] as DevExpress.SolriNex.StructuralParser.Language.Preprocessing.DefineBase).ConstantDefinition == depends.Definition)
                return true;
            return false;
        }

        /// <summary>
        /// Defined=true needs the name in at least one table; Defined=false needs it absent from
        /// both.
        /// </summary>
        private bool IsDependsDefinedFound(DependsDefined depends, Hashtable localDefines, Hashtable globalDefines) {
            if (depends.Defined) {
                if (localDefines.Contains(depends.Name) || globalDefines.Contains(depends.Name))
                    return true;
            }
            else if (!localDefines.Contains(depends.Name) && !globalDefines.Contains(depends.Name))
                return true;
            return false;
        }

        /// <summary>
        /// A null dependency or any other DependsSymbolBase subtype counts as unmet, so the entry
        /// is rejected.
        /// </summary>
        private bool IsDependenceMatch(DependsSymbolBase depends, Hashtable localDefines, Hashtable globalDefines) {
            if (depends == null)
                return false;
            if (depends is DependsConst)
                return IsDependsConstFound((DependsConst)depends, localDefines, globalDefines);
            if (depends is DependsMacro)
                return IsDependsMacroFound((DependsMacro)depends, localDefines, globalDefines);
            if (depends is DependsDefined)
                return IsDependsDefinedFound((DependsDefined)depends, localDefines, globalDefines);
            return false;
        }

        /// <summary>
        /// Every recorded dependency must hold; a file with no dependencies fits any context, but
        /// null define tables always fail.
        /// </summary>
        private bool IsContextMatch(ParsedFile file, Hashtable localDefines, Hashtable globalDefines) {
            if (file == null || localDefines == null || globalDefines == null)
                return false;
            for (int i = 0; i < file.DependsOnSymbols.Count; i++) {
                if (!IsDependenceMatch(file.DependsOnSymbols[i], localDefines, globalDefines))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Compares calendar date and time down to whole seconds, ignoring milliseconds and
        /// DateTimeKind: 10:15:30.100 and 10:15:30.900 are equal.
        /// </summary>
        private bool IsEqualLastWrite(DateTime actual, DateTime expected) {
            return
                actual.Day == expected.Day &&
                actual.Month == expected.Month &&
                actual.Year == expected.Year
                && actual.Hour == expected.Hour && actual.Minute == expected.Minute && actual.Second == expected.Second
                ;
        }

        /// <summary>
        /// Counts as current when the parsed version is flagged up to date, or when the helper
        /// reports the document as not modified.
        /// </summary>
        private bool DocumentIsUpToDate(string path, ParsedFile file) {
            return file.VersionIsUpToDate == true || CppFileHelper.IsModifiedDocument(path) == false;
        }

        /// <summary>
        /// Only an entry with the same path can be old; it is old when the time, the length or the
        /// up-to-date check disagrees with what the caller passed.
        /// </summary>
        private bool IsOldFile(ParsedFile file, string path, DateTime lastWrite, long length) {
            if (file == null)
                return false;
            if (file.Path != path)
                return false;
            if (IsEqualLastWrite(file.LastWriteTime, lastWrite) && file.Length == length && DocumentIsUpToDate(path, file))
                return false;

            return true;
        }

        /// <summary>
        /// Removes each entry for this path and each entry whose ContainsFile reports it; the index
        /// advances only when nothing was removed, so the item shifted into slot i is still
        /// checked.
        /// </summary>
        private void DeleteOldEntries(string path) {
            ParsedFile item = null;
            for (int i = 0; i < _Cache.Count; ) {
                item = _Cache[i];
                if (item.Path == path || item.ContainsFile(path))
                    _Cache.RemoveAt(i);
                else
                    ++i;
            }
        }

        /// <summary>
        /// Stops at the first stale entry for the path and purges every entry tied to that path in
        /// one pass, then returns.
        /// </summary>
        private void DeleteOldFilesFromCache(string path, DateTime lastWrite, long length) {
            ParsedFile file = null;
            for (int i = 0; i < _Cache.Count; ) {
                if (i >= _Cache.Count)
                    return;
                file = _Cache[i];
                if (IsOldFile(file, path, lastWrite, length)) {
                    DeleteOldEntries(path);
                    return;
                }
                else
                    ++i;
            }
        }

        /// <summary>
        /// Returns the cached file that includes filePath (the first one whose FindIncludeFile
        /// finds it), not the included file itself.
        /// </summary>
        public ParsedFile FindFirstIncludeUsage(string filePath) {
            if (filePath == null || filePath.Length == 0)
                return null;

            for (int i = 0; i < _Cache.Count; ++i) {
                var currentFile = _Cache[i];
                ParsedFile includeFile = currentFile.FindIncludeFile(filePath);
                if (includeFile != null)
                    return currentFile;
            }
            return null;
        }
        /// <summary>
        /// Matches paths case-insensitively, unlike GetFileFromCache.
        /// </summary>
        public ParsedFile FindFile(string filePath) {
            if (filePath == null || filePath.Length == 0)
                return null;

            for (int i = 0; i < _Cache.Count; ++i) {
                ParsedFile file = _Cache[i];
                if (string.Compare(file.Path, filePath, true) == 0)
                    return file;
            }
            return null;
        }
        /// <summary>
        /// Purges stale entries before searching, so a hit has current time and length and its
        /// dependencies are satisfied by the given defines; the first such entry wins.
        /// </summary>
        public ParsedFile GetFileFromCache(string path, DateTime lastWrite, long length, Hashtable localDefines, Hashtable globalDefines) {
            string pathLow = path.ToLower();
            DeleteOldFilesFromCache(pathLow, lastWrite, length);
            for (int i = 0; i < _Cache.Count; ++i) {
                if (IsFileInCache(_Cache[i], pathLow, lastWrite, length) && IsContextMatch(_Cache[i], localDefines, globalDefines)) {
                    return _Cache[i];
                }
            }
            return null;
        }
        /// <summary>
        /// No duplicate check is made; SetCache gives the file a reference back to this cache.
        /// </summary>
        public void AddParsedFile(ParsedFile file) {
            if (file != null) {
                _Cache.Add(file);
                file.SetCache(this);
            }
        }
        /// <summary>
        /// The file system is closed right after the cache is written.
        /// </summary>
        public override void SerializeCache() {
            if (_FileSystem == null)
                return;
            CacheSerializingHelper.SerializeFilesCache(_FileSystem, this);
            _FileSystem.Close();
        }

        public override void DeserializeCache() {
            if (_FileSystem == null)
                return;
            CacheSerializingHelper.DeserializeFilesCache(_FileSystem, this);
        }

        /// <summary>
        /// Only entries whose content is loaded are offered to the criterion, each with null as
        /// first argument, its access information and the same current tick count.
        /// </summary>
        public override void ReleaseData(MembersReleaseCriteria shouldReleaseMembers) {
            if (shouldReleaseMembers == null)
                return;
            if (_Cache == null || _Cache.Count == 0)
                return;
            long now = DateTime.Now.Ticks;
            ParsedFile item;
            for (int i = 0; i < _Cache.Count; ++i) {
                item = _Cache[i];
                if (item != null && item.ContentIsLoaded && shouldReleaseMembers(null, item.AccessInformation, now))
                    item.ReleaseData();
            }
        }

        /// <summary>
        /// Decrements the loaded count, never going below zero.
        /// </summary>
        public void DataReleased() {
            --_FileWithDataCount;
            if (_FileWithDataCount < 0)
                _FileWithDataCount = 0;
        }

        /// <summary>
        /// Increments the loaded count, never exceeding the number of cached files.
        /// </summary>
        public void DataLoaded() {
            ++_FileWithDataCount;
            if (_FileWithDataCount > FileCount)
                _FileWithDataCount = FileCount;
        }

        public ParsedFileCollection Cache { get { return _Cache; } }
        public CacheFileSystem FileSystem { get { return _FileSystem; } }
        public override int FileCount { get { if (_Cache == null) return 0; else return _Cache.Count; } }
        public override int FileWithDataCount { get { return _FileWithDataCount; } }
    }
}
