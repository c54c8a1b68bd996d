/*
 * Finds property references. For a valid reference, use with arguments, such as an indexer, is
 * handed to the parameter-matching base check. Otherwise the reference's first declaration is
 * resolved and compared, unless the resolver classes it as a type reference.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	public class PropertySearcher : MemberWithParametersSearcher
	{
		public PropertySearcher(ISourceTreeResolver resolver) : base(resolver)
		{
		}
		protected override bool CheckElement(IElement element, IElement declaration)
		{
			if(!IsValidReference(element))
				return false;
			// This lookup only gates the check; its result is replaced below by the element
			// itself.
			IExpression elementRef = GetElementReference(element, declaration);
			if(elementRef == null)
				return false;
			IExpressionCollection arguments = GetArguments(element);
			if(arguments != null && arguments.Count > 0)
				return base.CheckElement(element, declaration);
			elementRef = element as IExpression;
			if(elementRef == null)
				return false;
			IElement referenceDecl = Resolver.FindFirstDeclaration(elementRef);
			if(referenceDecl == null)
				return false;
			if(Resolver.IsTypeReference(referenceDecl, elementRef))
				return false;
			return DeclarationsMatch(declaration, referenceDecl);
		}
		public override bool Supports(IElement declaration)
		{
			return ElementFilters.IsProperty(declaration);
		}
	}
}
