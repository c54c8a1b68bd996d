namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Walks a qualified chain such as a.b.c(): its start (a), its end (the whole chain) and the
	/// link at a level (1 is the start).
	/// </summary>
	public static class QualifiedExpressionHelper
	{
		static Expression GetQualifier(LanguageElement element)
		{
			if (element is ReferenceExpressionBase)
				return ((ReferenceExpressionBase)element).Qualifier;
			if (element is MethodCallExpression)
				return ((MethodCallExpression)element).Qualifier;
			return null;
		}
		/// <summary>
		/// The innermost qualifier: a of a.b.c.
		/// </summary>
		public static LanguageElement GetStartElement(LanguageElement element)
		{
			if (element == null)
				return null;
			for (Expression qualifier = GetQualifier(element); qualifier != null; qualifier = GetQualifier(element))
				element = qualifier;
			return element;
		}
		/// <summary>
		/// The outermost link of the chain that element qualifies: a.b.c for the a in it.
		/// </summary>
		public static LanguageElement GetEndExpression(LanguageElement element)
		{
			if (element == null)
				return null;
			while (element.Parent != null && GetQualifier(element.Parent) == element)
				element = element.Parent;
			return element;
		}
		/// <summary>
		/// True when every link of the chain is a plain reference to a type, namespace or
		/// member (no call, indexer, literal or alias qualifier), so that its full signature
		/// names a declaration by its full name.
		/// </summary>
		public static bool HasCleanReferences(IExpression expression)
		{
			if (expression == null)
				return false;
			for (IExpression link = expression; link != null; link = ((IWithSource)link).Source)
				if (!(link is IElementReferenceExpression || link is ITypeReferenceExpression) || link is IQualifiedAliasExpression)
					return false;
			return true;
		}
		/// <summary>
		/// The link at level of the chain that ends in element: level 1 is its start; null past
		/// its end.
		/// </summary>
		public static LanguageElement GetByLevel(LanguageElement element, int level)
		{
			if (element == null || level < 1)
				return null;
			int count = 1;
			for (Expression qualifier = GetQualifier(element); qualifier != null; qualifier = GetQualifier(qualifier))
				count++;
			if (level > count)
				return null;
			for (int i = count; i > level; i--)
				element = GetQualifier(element);
			return element;
		}
	}
}
