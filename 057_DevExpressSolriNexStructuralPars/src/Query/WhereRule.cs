/*
 * Rewrites a from followed by where into a Where extension-method call on the from's source. The
 * filter is passed as a lambda over the range variable, and the where clause is removed. The call
 * replaces the source when more clauses remain; otherwise it is returned on its own. Supports
 * checks only that the second clause is a where expression.
 */
namespace DevExpress.SolriNex.StructuralParser.Query
{
	public class WhereRule : QueryTranslationRule
	{
		public WhereRule(QueryExpressionTranslator translator) : base(translator)
		{
		}

		/// <summary>
		/// For "from c in cs where c.Ok" the argument is c =&gt; c.Ok, keeping c's declared type
		/// and name range. Without a range variable no argument is added, so the call has no
		/// predicate.
		/// </summary>
		void AddArgumentsIntoExtensionMethodCall(MethodCallExpression extensionMethodCall, WhereExpression whereExpr, InExpression inExpr)
		{
			QueryIdent inLeft = inExpr.QueryIdent;
			if(inLeft == null)
				return;
			LambdaExpression lambda = CreateLambdaExpression(inLeft.MemberTypeReference, inLeft.Name, inLeft.NameRange, whereExpr.WhereClause);
			extensionMethodCall.AddArgument(lambda);
		}

        public override bool Supports(LanguageElement element)
        {
            QueryExpression qe = element as QueryExpression;
            if (qe == null || qe.DetailNodeCount < 2)
                return false;
            FromExpression fromExpr = qe.DetailNodes[0] as FromExpression;
            WhereExpression whereExpr = qe.DetailNodes[1] as WhereExpression;
            return FromExpressionIsValid(fromExpr) && whereExpr != null;
        }

		public override LanguageElement Execute(LanguageElement element)
		{
			QueryExpression qe = element as QueryExpression;
			if(qe == null || qe.DetailNodeCount < 2)
				return element;
			FromExpression fromExpr = qe.DetailNodes[0] as FromExpression;
			WhereExpression whereExpr = qe.DetailNodes[1] as WhereExpression;
			if(fromExpr.InExpressions == null || fromExpr.InExpressions.Count == 0)
				return element;
			InExpression inExpr = fromExpr.InExpressions[0] as InExpression;
			MethodCallExpression mce = CreateExtensionMethodCallExpression(inExpr.Expression, "Where", SourceRange.Empty);
			AddArgumentsIntoExtensionMethodCall(mce, whereExpr, inExpr);
			qe.RemoveDetailNode(whereExpr);
			// A count above one means later clauses remain, so the filtered source feeds them.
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
