/*
 * Turns a from clause into a list of single-declaration clauses, keeping their order. Each
 * ordinary in declaration becomes its own from clause. Every other declaration becomes a let
 * clause that binds the same name to the same expression. Supports also accepts a single
 * declaration when it is let-style, so that one is converted too.
 */
namespace DevExpress.SolriNex.StructuralParser.Query
{
	public class SplitFromDeclarationsRule : QueryTranslationRule
	{
		public SplitFromDeclarationsRule(QueryExpressionTranslator translator) : base(translator)
		{
		}

		ElementList SplitElement(FromExpression fromExpr)
		{
			int inExprCount = fromExpr.InExpressions.Count;
			ElementList list = new ElementList();
			for(int i = 0; i < inExprCount; i++)
			{
				InExpression inExpr = fromExpr.InExpressions[i] as InExpression;
				// Anything other than a plain in declaration is rebuilt as a let binding, e.g. a
				// from with one in part and one let-style part yields [from, let].
				if(inExpr.InExpressionType == InExpressionType.InExpression)
				{
					FromExpression newFromExpr = new FromExpression();
					newFromExpr.AddInExpression(inExpr);
					list.AddNode(newFromExpr);
				}
				else 
				{
					LetExpression newLetExpr = new LetExpression();
					QueryIdent ident = new QueryIdent(inExpr.QueryIdent.Name);
					ident.Expression = inExpr.Expression;
					newLetExpr.AddDeclaration(ident);
					list.AddNode(newLetExpr);
				}
			}
			return list;
		}

		public override bool Supports(LanguageElement element)
		{
			FromExpression fromExpr = element as FromExpression;
			if(!FromExpressionIsValid(fromExpr))
				return false;
			return fromExpr.InExpressions.Count > 1 || ((InExpression)fromExpr.InExpressions[0]).InExpressionType == InExpressionType.LetExpression;
		}

    public override LanguageElement Execute(LanguageElement element)
    {
      FromExpression fromExpr = element as FromExpression;
      if (fromExpr == null)
        return element;
      return SplitElement(fromExpr);
    }
	}
}
