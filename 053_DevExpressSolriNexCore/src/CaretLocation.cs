namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Where the caret stands in the source, as a language extension tells it from the text on the
	/// left and right of the caret. The short names that the language helpers give (SingleLineComment,
	/// StringBegin, PreProcessor...) are the same places as the In... names the core tests.
	/// </summary>
	public enum CaretLocation
	{
		Unknown,
		Text,
		InClass,
		InMethod,
		InSingleLineComment,
		InDocComment,
		InEmbeddedComment1,
		InEmbeddedComment2,
		InRegionDeclaration,
		InStringQuotes,
		InCharQuotes,
		InPreprocessorDirective,
		Initial,
		FullStart,
		SingleLineComment = InSingleLineComment,
		TripleSemicolonComment = InDocComment,
		MultilineComment = InEmbeddedComment1,
		StringBegin = InStringQuotes,
		CharStringBegin = InCharQuotes,
		PreProcessor = InPreprocessorDirective
	}
}
