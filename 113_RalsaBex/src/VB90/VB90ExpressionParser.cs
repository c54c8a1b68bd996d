/*
 * Parses VB expressions by building a fresh VB90Parser for each call instead of using the parser
 * given to the constructor, which only goes to the base class. The type-check, generic-argument
 * and nullable-modifier hooks all report nothing.
 */
using DevExpress.SolriNex.StructuralParser;
namespace RalsaBex.VB90
{
	public class VB90ExpressionParser: ExpressionParserBase
	{
		public VB90ExpressionParser(ParserBase parser): base(parser)
		{
		}
		public override Expression Parse(ISourceReader reader)
		{
			// A null reader yields null instead of an exception.
			if(reader == null)
				return null;
			VB90Parser parser = new VB90Parser();
			return parser.ParseExpression(reader);
		}
		public override TypeReferenceExpression ParseTypeReferenceExpression(string expression)
		{
			// Wraps the string so it can go through the reader-based parser.
			ISourceReader reader = new SourceStringReader(expression);
			VB90Parser parser = new VB90Parser();
			return parser.ParseTypeReferenceExpression(reader);
		}
		protected override TypeCheck CreateTypeCheckOperator(Expression left, Token token, Expression right)
		{
			// Null for every operator, so no type-check node is built here.
			return null;
		}
		protected override TypeReferenceExpressionCollection ParseGenericTypeArguments(TokenQueueBase queue)
		{
			return null;
		}
		protected override SourceRange ParseNullableTypeModifier(TokenQueueBase queue)
		{
			return SourceRange.Empty;
		}
	}
}
