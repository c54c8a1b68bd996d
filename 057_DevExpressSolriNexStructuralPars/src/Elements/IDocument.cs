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
		/// <summary>
		/// The range of the whole text.
		/// </summary>
		SourceRange Range { get; }
		string GetText(int startLine, int startOffset, int endLine, int endOffset);
		/// <summary>
		/// The version of the text that the edits made now go to.
		/// </summary>
		DocumentHistorySlice History { get; }
		/// <summary>
		/// Parses the whole text again into a new file node.
		/// </summary>
		void FullParse();
		/// <summary>
		/// Parses the text of the context's parse range into the context's element with the
		/// document's parser, and returns the root of what was parsed.
		/// </summary>
		LanguageElement Parse(ParserContext context);
		/// <summary>
		/// Before and after a part of the tree is parsed again: the range parsed, the element it
		/// goes into, the nodes that stand before and after it and the nodes it replaces.
		/// </summary>
		void OnBeforeParse(SourceRange parseRange, LanguageElement parent, LanguageElement nodeBefore, LanguageElement nodeAfter, LanguageElementCollection invalidatedNodes);
		void OnAfterParse(SourceRange parseRange, LanguageElement parent, LanguageElement nodeBefore, LanguageElement nodeAfter, LanguageElementCollection invalidatedNodes, LanguageElement parseResult);
	}
}
