namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The tests that the resolver and the reference searchers make on declarations and on the
	/// expressions that may refer to them.
	/// </summary>
	public static class DeclarationTester
	{
		public static bool IsConstructor(IElement element)
		{
			return ElementFilters.IsConstructor(element);
		}
		public static bool IsDestructor(IElement element)
		{
			IMethodElement method = element as IMethodElement;
			return method != null && method.IsDestructor;
		}
		public static bool IsElementReference(IElement element)
		{
			return element is IElementReferenceExpression;
		}
		public static bool IsTypeReference(IElement element)
		{
			return element is ITypeReferenceExpression;
		}
		/// <summary>
		/// A field is named by a reference or, in an object initializer, by a member initializer.
		/// </summary>
		public static bool IsSuitableForFieldReference(IElement element)
		{
			return IsElementReference(element) || element is IMemberInitializerExpression;
		}
		/// <summary>
		/// A typedef is named where a type or any other element is.
		/// </summary>
		public static bool IsSuitableForTypeDefReference(IElement element)
		{
			return IsTypeReference(element) || IsElementReference(element);
		}
		/// <summary>
		/// A declaration stands for itself when it is a real node with a name.
		/// </summary>
		public static bool DeclarationIsValid(IElement element)
		{
			return element != null && !element.IsFakeNode && !string.IsNullOrEmpty(element.Name);
		}
		/// <summary>
		/// A local can be what reference names only where it is seen: inside the element that
		/// holds its declaration (for a range variable of a query, the whole query) and, unless
		/// it is a parameter or is declared implicitly, after the declaration starts.
		/// </summary>
		public static bool IsSuitableForLocalReference(ILocalDeclaration local, IElement reference)
		{
			if (local == null || reference == null)
				return false;
			IElement scope = local.Parent;
			if (local is IQueryIdent)
				scope = local.GetParent(LanguageElementType.QueryExpression) ?? scope;
			if (scope != null && reference != scope && !reference.IsParentedBy(scope))
				return false;
			if (local is IParameterElement || local.IsImplicit)
				return true;
			SourceRange declarationRange = (SourceRange)local.FirstRange;
			SourceRange referenceRange = (SourceRange)reference.FirstRange;
			if (declarationRange.IsEmpty || referenceRange.IsEmpty)
				return true;
			return !(referenceRange.Start < declarationRange.Start);
		}
	}
}
