/*
 * Records the path, GUID, last write time and size of a referenced assembly file, and uses them to
 * tell whether that file has changed on disk or lies under the framework root folder.
 */
using System;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser {
	internal class AssemblyReferenceInfo {
		string _Path;
		string _Guid;
		DateTime _LastWriteTime;
		long _LastFileSize;
		public AssemblyReferenceInfo() { }
		public AssemblyReferenceInfo(string path, string guid, DateTime lastWriteTime, long lastFileSize) {
			_Path = path;
			_Guid = guid;
			_LastWriteTime = lastWriteTime;
			_LastFileSize = lastFileSize;
		}
		public bool IsSystemAssembly() {
			return IsSystemAssembly(_Path);
		}
		public static bool IsSystemAssembly(string path) {
			if (String.IsNullOrEmpty(path)) 
				return false;
			// IndexOf equal to 0 means the framework root is a case-insensitive prefix of the
			// path.
			return path.IndexOf(FrameworkHelper.GetFrameworkRootPath(), StringComparison.InvariantCultureIgnoreCase) == 0;
		}
		public bool WasChanged(string path) {
			FileInfo file = new FileInfo(path);
			// The times are compared as ToString text, which leaves out fractional seconds, so
			// this returns true only for a whole-second time change or a size change.
			return file.LastWriteTime.ToString() != LastWriteTime.ToString() || file.Length != LastFileSize;
		}
		public string Path { get { return _Path; } set { _Path = value; } }
		public string Guid { get { return _Guid; } set { _Guid = value; } }
		public DateTime LastWriteTime { get { return _LastWriteTime; } set { _LastWriteTime = value; } }
		public long LastFileSize { get { return _LastFileSize; } set { _LastFileSize = value; } }
	}
}
