using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace CR_References {
	/// <summary>
	/// The references found, by the file that holds them; files are numbered in the order their
	/// first reference came.
	/// </summary>
	public class ReferencesInfo {
		readonly ArrayList _Files = new ArrayList();
		readonly Hashtable _References = new Hashtable();
		public void AddReferences(IElementCollection references) {
			if (references == null)
				return;
			for (int i = 0; i < references.Count; i++) {
				IElement reference = references[i];
				SourceFile file = reference.Files == null || reference.Files.Count == 0 ? null : reference.Files[0] as SourceFile;
				if (file == null)
					continue;
				IElementCollection fileReferences = (IElementCollection)_References[file];
				if (fileReferences == null) {
					fileReferences = new IElementCollection();
					_References[file] = fileReferences;
					_Files.Add(file);
				}
				fileReferences.Add(reference);
			}
		}
		public int FileCount {
			get { return _Files.Count; }
		}
		/// <summary>
		/// The file of the number, or null for a number out of range.
		/// </summary>
		public SourceFile GetFile(int index) {
			if (index < 0 || index >= _Files.Count)
				return null;
			return (SourceFile)_Files[index];
		}
		public IElementCollection GetReferences(SourceFile file) {
			return file == null ? null : (IElementCollection)_References[file];
		}
	}
}
