/*
 * Splits a let clause that declares several identifiers into a list of let clauses with one
 * identifier each, in declaration order. Supports accepts only clauses with more than one
 * declaration, so a single let is left as it is.
 */
namespace DevExpress.SolriNex.StructuralParser.Query
{
	public class SplitLetDeclarationsRule : QueryTranslationRule
	{
		public SplitLetDeclarationsRule(QueryExpressionTranslator translator): base(translator)
		{
		}

		ElementList SplitElement(LetExpression letExpr)
		{
			int declarationsCount = letExpr.Declarations.Count;
			ElementList list = new ElementList();
			for(int i = 0; i < declarationsCount; i++)
			{
				QueryIdent ident = letExpr.Declarations[i] as QueryIdent;
				// Declarations that are not query identifiers are left out of the resulting list.
				if(ident != null)
				{
					LetExpression newLetExpression = new LetExpression();
					newLetExpression.AddDeclaration(ident);
					list.AddNode(newLetExpression);
				}
			}
			return list;
		}

		public override bool Supports(LanguageElement element)
		{
			LetExpression letExpr = element as LetExpression;
			if(letExpr == null)
				return false;
			return letExpr.Declarations != null && letExpr.Declarations.Count > 1;
		}

    public override LanguageElement Execute(LanguageElement element)
    {
      LetExpression letExpr = element as LetExpression;
      if (letExpr == null)
        return element;
      return SplitElement((LetExpression)element);
    }
	}
}
