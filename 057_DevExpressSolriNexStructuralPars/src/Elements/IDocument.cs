namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// An open text document, as the code model sees it: its text and the parsed file node.
	/// </summary>
	public interface IDocument
	{
		string GetText(SourceRange range);
		LanguageElement FileNode { get; }
		string Name { get; }
		string FullName { get; }
		int LineCount { get; }
		bool IsDisposed { get; }
		bool IsDisposing { get; }
	}
}
