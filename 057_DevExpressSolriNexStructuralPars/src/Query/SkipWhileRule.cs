/*
 * Rewrites a from followed by skip while into a SkipWhile extension-method call on the from's
 * source. The clause is then dropped. The call replaces the source when more clauses follow;
 * otherwise it is returned in place of the query. Unlike a plain count, the condition is wrapped
 * in a lambda over the range variable.
 */
namespace DevExpress.SolriNex.StructuralParser.Query
{
	public class SkipWhileRule : QueryTranslationRule
	{
		public SkipWhileRule(QueryExpressionTranslator translator) : base(translator)
	    {
		}

		/// <summary>
		/// For "from c in cs skip while c.Age &lt; 5" this builds roughly c =&gt; c.Age &lt; 5,
		/// with the lambda parameter keeping c's declared type and name range. Without a range
		/// variable, the bare condition is passed instead.
		/// </summary>
		void AddArgumentsIntoExtensionMethodCall(MethodCallExpression extensionMethodCall, SkipWhileExpression skipExpr, InExpression inExpr)
		{
			QueryIdent inLeft = inExpr.QueryIdent;
			if(inLeft != null)
			{
				LambdaExpression lambda = CreateLambdaExpression(inLeft.MemberTypeReference, inLeft.Name, inLeft.NameRange, skipExpr.Expression);
				extensionMethodCall.AddArgument(lambda);
			}
			else if(skipExpr.Expression != null)
				extensionMethodCall.AddArgument(skipExpr.Expression);
		}

		public override bool Supports(LanguageElement element)
		{
			QueryExpression qe = element as QueryExpression;
			if(qe == null || qe.DetailNodeCount < 2)
				return false;
			FromExpression fromExpr = qe.DetailNodes[0] as FromExpression;
			SkipWhileExpression skipExpr = qe.DetailNodes[1] as SkipWhileExpression;
			return FromExpressionIsValid(fromExpr) && skipExpr != null && skipExpr.ElementType == LanguageElementType.SkipWhileExpression;
		}

		public override LanguageElement Execute(LanguageElement element)
		{
			QueryExpression qe = element as QueryExpression;
			if(qe == null || qe.DetailNodeCount < 2)
				return element;
			FromExpression fromExpr = qe.DetailNodes[0] as FromExpression;
			SkipWhileExpression skipExpr = qe.DetailNodes[1] as SkipWhileExpression;
			if(fromExpr.InExpressions == null || fromExpr.InExpressions.Count == 0)
				return element;
			InExpression inExpr = fromExpr.InExpressions[0] as InExpression;
			MethodCallExpression mce = CreateExtensionMethodCallExpression(inExpr.Expression, "SkipWhile", SourceRange.Empty);
			AddArgumentsIntoExtensionMethodCall(mce, skipExpr, inExpr);
			qe.RemoveDetailNode(skipExpr);
			// A count above one means later clauses remain, so SkipWhile becomes their source;
			// otherwise the call is the entire translation.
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
