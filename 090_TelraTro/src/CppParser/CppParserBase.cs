using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;
using TelraTro.CppScanner;
using TelraTro.NewPreprocessor;
using TelraTro.CppCompileUnit;
using TelraTro.VariableParametrs;

namespace TelraTro.CppParser
{
	public abstract class CppParserBase : ParserBase
	{
		// The token numbers the parser names (CppParserErrors names each token by its number).
		protected const int _EOL = 1, _INTEGERLITERAL = 2, _FLOATINGLITERAL = 3, _STRINGLITERAL = 5, _IDENTIFIER = 6, _COMMA = 7;
		protected const int _LSQUARE = 8, _LCURLY = 10, _RCURLY = 11, _LPAR = 12, _RPAR = 13, _SEMI = 15, _COLON = 16, _ASSIGN = 27;
		protected const int _GREATERTHAN = 29, _LESSTHAN = 30, _NAMESPACE = 63, _TEMPLATE = 71, _USING = 116, _EXPORT = 185;
		protected abstract bool IsKeyword(int type);
		protected abstract void Get();
		protected abstract void HandlePragmas();
		protected abstract LanguageElement DoParse(ParserContext parserContext, ISourceReader reader);
		public abstract Expression ParseExpression(CompileUnit unit, ISourceReader reader);
		public override LanguageElement Parse(ParserContext context, ISourceReader reader)
		{
			return DoParse(context, reader);
		}
		protected override void HandleQueue(TokenQueueBase queue, NodeList result)
		{
		}
		protected override bool ReadTokenQueue(TokenQueueBase queue)
		{
			return false;
		}
		public override bool SupportsFileExtension(string extension)
		{
			return false;
		}
	}
}
