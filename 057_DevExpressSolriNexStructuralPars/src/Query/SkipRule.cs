/*
 * Rewrites a query whose first clause is from and whose second is skip into a Skip
 * extension-method call on the from's source. The skip count, if present, becomes the call's
 * argument and the skip clause is removed. The call then replaces the source inside the remaining
 * query, or becomes the whole result when only the from is left.
 */
namespace DevExpress.SolriNex.StructuralParser.Query
{
	public class SkipRule : QueryTranslationRule
	{
		public SkipRule(QueryExpressionTranslator translator) : base(translator)
		{
		}

		public override bool Supports(LanguageElement element)
		{
			QueryExpression qe = element as QueryExpression;
			if(qe == null || qe.DetailNodeCount < 2)
				return false;
			FromExpression fromExpr = qe.DetailNodes[0] as FromExpression;
			SkipExpression skipExpr = qe.DetailNodes[1] as SkipExpression;
			return FromExpressionIsValid(fromExpr) && skipExpr != null && skipExpr.ElementType == LanguageElementType.SkipExpression;
		}

		public override LanguageElement Execute(LanguageElement element)
		{
			QueryExpression qe = element as QueryExpression;
			if(qe == null || qe.DetailNodeCount < 2)
				return element;
			FromExpression fromExpr = qe.DetailNodes[0] as FromExpression;
			SkipExpression skipExpr = qe.DetailNodes[1] as SkipExpression;
			if(fromExpr.InExpressions == null || fromExpr.InExpressions.Count == 0)
				return element;
			InExpression inExpr = fromExpr.InExpressions[0] as InExpression;
			MethodCallExpression mce = CreateExtensionMethodCallExpression(inExpr.Expression, "Skip", SourceRange.Empty);
			if(skipExpr.Expression != null)
				mce.AddArgument(skipExpr.Expression);
			qe.RemoveDetailNode(skipExpr);
			// After the removal, a count above one means later clauses remain, so the query
			// survives with its source wrapped in Skip.
			if(qe.DetailNodeCount > 1)
			{
				inExpr.Expression = mce;
				return qe;
			}
			else 
				return mce;
		}
	}
}
