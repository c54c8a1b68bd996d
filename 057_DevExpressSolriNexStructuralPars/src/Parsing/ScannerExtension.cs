namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Reads stretches of a source that the language's lexer does not (an embedded language) in
	/// its place: a tokenizer asks it first for each next token.
	/// </summary>
	public abstract class ScannerExtension
	{
		/// <summary>
		/// The next token where the extension reads the tokenizer's source at its place; null
		/// where the lexer reads it.
		/// </summary>
		public abstract Token GetNextToken(TokenizerBase tokenizer);
	}
}
