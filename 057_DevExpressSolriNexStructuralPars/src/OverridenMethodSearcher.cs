/*
 * Reports method declarations that share the target method's name and for which the resolver's
 * IsDeclarationOverriden check on target and candidate succeeds. Constructors are excluded from
 * support.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	public class OverridenMethodSearcher : SearcherBase
	{
		public OverridenMethodSearcher(ISourceTreeResolver resolver) : base(resolver)
		{
		}
		protected override bool CheckElement(IElement element, IElement declaration)
		{
			if(element == null || declaration == null)
				return false;
			if(!(element is IMethodElement))
				return false;
			if(!NamesMatch(element, declaration))
				return false;
			return Resolver.IsDeclarationOverriden(declaration, element);
		}
		public override bool Supports(IElement declaration)
		{
			return (declaration is IMethodElement) && (!((IMethodElement) declaration).IsConstructor);
		}
	}
}
