/*
 * Rewrites a query whose first clause is from and whose second is take into a Take
 * extension-method call on the from's source. The take count, if present, becomes the call's
 * argument and the take clause is removed. The call then replaces the source inside the remaining
 * query, or becomes the whole result when only the from is left.
 */
namespace DevExpress.SolriNex.StructuralParser.Query
{
	public class TakeRule : QueryTranslationRule
	{
		public TakeRule(QueryExpressionTranslator translator) : base(translator)
		{
		}

		public override bool Supports(LanguageElement element)
		{
			QueryExpression qe = element as QueryExpression;
			if(qe == null || qe.DetailNodeCount < 2)
				return false;
			FromExpression fromExpr = qe.DetailNodes[0] as FromExpression;
      TakeExpression takeExpr = qe.DetailNodes[1] as TakeExpression;
      return FromExpressionIsValid(fromExpr) && takeExpr != null && takeExpr.ElementType == LanguageElementType.TakeExpression;
		}

		public override LanguageElement Execute(LanguageElement element)
		{
			QueryExpression qe = element as QueryExpression;
			if(qe == null || qe.DetailNodeCount < 2)
				return element;
			FromExpression fromExpr = qe.DetailNodes[0] as FromExpression;
			TakeExpression takeExpr = qe.DetailNodes[1] as TakeExpression;
			if(fromExpr.InExpressions == null || fromExpr.InExpressions.Count == 0)
				return element;
			InExpression inExpr = fromExpr.InExpressions[0] as InExpression;
			MethodCallExpression mce = CreateExtensionMethodCallExpression(inExpr.Expression, "Take", SourceRange.Empty);
			if(takeExpr.Expression != null)
				mce.AddArgument(takeExpr.Expression);
			qe.RemoveDetailNode(takeExpr);
			// After the removal, a count above one means later clauses remain, so the query
			// survives with its source wrapped in Take.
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
