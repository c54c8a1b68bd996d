namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// An open text document, as the code model sees it: its text and the parsed file node.
	/// </summary>
	public interface IDocument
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
		LanguageElement FileNode { get; }
		string Name { get; }
		string FullName { get; }
		int LineCount { get; }
		bool IsDisposed { get; }
		bool IsDisposing { get; }
	}
}
