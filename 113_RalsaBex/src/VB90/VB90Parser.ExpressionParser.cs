using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.VB90
{
	public partial class VB90Parser
	{
		public override ExpressionParserBase CreateExpressionParser()
		{
			return new VB90ExpressionParser(this);
		}
		/// <summary>
		/// The elements that elements make as they read themselves are Visual Basic's.
		/// </summary>
		public override ElementFactoryBase CreateElementFactory()
		{
			return new VB90ElementFactory();
		}
		/// <summary>
		/// Reads one expression from the tokens of the queue, taking them off.
		/// </summary>
		public override Expression ParseExpression(TokenQueueBase queue)
		{
			if (queue == null || queue.Count == 0)
				return null;
			StartParse(new VB90Scanner(CodeTokens(queue)), null);
			SkipLineEnds();
			if (la.Type == Tokens.EOF)
				return null;
			return Expression();
		}
		/// <summary>
		/// The framework name of a Visual Basic type keyword ("Integer" gives "System.Int32");
		/// other names as they are.
		/// </summary>
		public override string GetFullTypeName(string simpleName)
		{
			return FullTypeName(simpleName);
		}
	}
}
