/*
 * Wraps a full C# 3.0 parser for standalone use: each public parse call builds a new
 * CSharp30Parser, switches it to expression mode, and hands it the reader, while the token-level
 * hooks return null or an empty range.
 */
using DevExpress.SolriNex.StructuralParser;
using System.Runtime.CompilerServices;

namespace RallaTo
{
	public class CSharp30ExpressionParser : ExpressionParserBase
	{
		public CSharp30ExpressionParser(ParserBase parser) : base(parser)
		{
		}
		protected override TypeCheck CreateTypeCheckOperator(Expression left, Token token, Expression right)
		{
			return null;
		}

		public override Expression Parse(ISourceReader reader)
		{
			CSharp30Parser parser = new CSharp30Parser();
			// Set before parsing so this instance parses in expression mode.
			parser.ShouldWorkAsExpressionParser = true;
			return parser.ParseExpression(reader);
		}
		protected override TypeReferenceExpressionCollection ParseGenericTypeArguments(TokenQueueBase queue)
		{
			return null;
		}
		/// <summary>
		/// Reports no nullable modifier range.
		/// </summary>
		protected override SourceRange ParseNullableTypeModifier(TokenQueueBase queue)
		{
			return SourceRange.Empty;
		}

		public override TypeReferenceExpression ParseTypeReferenceExpression(ISourceReader reader)
		{
			CSharp30Parser parser = new CSharp30Parser();
			parser.ShouldWorkAsExpressionParser = true;
			return parser.ParseTypeReferenceExpression(reader);
		}

	}
}
