/*
 * Matches reference expressions whose name equals a namespace declaration by resolving the
 * reference's full signature. If that does not give a namespace element, the resolver's first
 * element declaration for the reference is tried before the two declarations are compared.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	public class NamespaceSearcher : SearcherBase
	{
		public NamespaceSearcher(ISourceTreeResolver resolver) : base(resolver)
		{
		}
		protected override bool CheckElement(IElement element, IElement declaration)
		{
			if(declaration == null || element == null)
				return false;
			if(!(element is IReferenceExpression))
				return false;
			if(!NamesMatch(element, declaration))
				return false;
			string fullSignature = string.Empty;
			if(element is IReferenceExpression)
				fullSignature = ((IReferenceExpression) element).FullSignature;
			if(fullSignature == null || fullSignature.Length == 0)
				return false;
			IElement refDeclaration = Resolver.ResolveFirst(element, fullSignature);
			// A signature lookup can land on a non-namespace element; the second lookup gives the
			// reference one more chance before rejection.
			if(!(refDeclaration is INamespaceElement))
			{
				refDeclaration = Resolver.FindFirstElementDeclaration(element);
				if(!(refDeclaration is INamespaceElement))
					return false;
			}
			return DeclarationsMatch(declaration, refDeclaration);
		}
		public override bool Supports(IElement declaration)
		{
			return declaration is INamespaceElement;
		}
	}
}
