using DevExpress.SolriNex.StructuralParser;
using RalsaBex.VB71;

namespace RalsaBex {

	public class VB71Tokenizer : VBTokenizerBase {
		private VB71Tokens _VBTokens;
		private Yylex lexer;
		private VB71Lexer _VBLexer;
		public VB71Tokenizer(ISourceReader aSourceReader)
			: base(aSourceReader) { }
		public VB71Tokenizer(ISourceReader reader, ScannerExtension extension)
			: base(reader, extension) { }

		/// <summary>
		/// Created on first use; it wraps the lexer built in Prepare, so it must not be read before
		/// Prepare has run.
		/// </summary>
		protected override ILexer Lexer {
			get {
				if(_VBLexer == null)
					_VBLexer = new VB71Lexer(lexer);
				return _VBLexer;
			}
		}
		protected override VBTokensBase VBTokens { get { return _VBTokens; } }
		/// <summary>
		/// Every tokenizer shares the single VB71Tokens instance.
		/// </summary>
		protected override void CreateTokens() {
			_VBTokens = VB71Tokens.Instance;
			Tokens = _VBTokens;
		}
		/// <summary>
		/// The lexer has to exist before base.Prepare runs.
		/// </summary>
		protected override void Prepare() {
			int startLine = SourceReader.StartLine;
			int startColumn = SourceReader.StartColumn;
			lexer = new Yylex(SourceReader.GetStream(), startLine, startColumn);
			base.Prepare();
		}
	}
}
