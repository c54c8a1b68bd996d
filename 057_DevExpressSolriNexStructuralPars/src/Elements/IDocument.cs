namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// An open text document, as the code model sees it: its text and the parsed file node.
	/// </summary>
	public partial interface IDocument
	{
		string GetText(SourceRange range);
		/// <summary>
		/// The text of the line (1-based), without its line break.
		/// </summary>
		string GetLine(int line);
		/// <summary>
		/// The number of characters on the line (1-based).
		/// </summary>
		int LengthOfLine(int line);
		SourceFile FileNode { get; }
		string Name { get; }
		string FullName { get; }
		int LineCount { get; }
		bool IsDisposed { get; }
		bool IsDisposing { get; }
		/// <summary>
		/// The parser of the document's language, or null.
		/// </summary>
		ParserBase Parser { get; }
		/// <summary>
		/// The files nested under the document's file in its project, such as its designer file.
		/// </summary>
		string[] GetChildFilePaths();
		/// <summary>
		/// True while the document holds changes that are not saved.
		/// </summary>
		bool HasChangesInMemory();
	}
}
