using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The parsed state of one text document: its file node and whether the text changed since
	/// that node was parsed.
	/// </summary>
	public class SourceModelCache
	{
		private LanguageElement _FileNode;
		private bool _TextChanged = true;

		/// <summary>
		/// An incremental parse brings the file node in step with the text in place.
		/// </summary>
		public void OnAboutToIncrementalParse()
		{
			_TextChanged = false;
		}

		public LanguageElement FileNode
		{
			get { return _FileNode; }
			set { _FileNode = value; }
		}
		public bool TextChanged
		{
			get { return _TextChanged; }
			set { _TextChanged = value; }
		}
	}
}
