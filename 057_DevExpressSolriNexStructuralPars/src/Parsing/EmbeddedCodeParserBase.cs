namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The base of the parsers of markup that holds code of other languages (HTML, XML); each
	/// names the language it reads.
	/// </summary>
	public abstract class EmbeddedCodeParserBase : ParserBase
	{
		public abstract string Language { get; }
	}
}
