/*
 * Reports property declarations that share the target property's name and for which the resolver's
 * IsDeclarationOverriden check on target and candidate succeeds.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	public class OverridenPropertySearcher : SearcherBase
	{
		public OverridenPropertySearcher(ISourceTreeResolver resolver) : base(resolver)
		{
		}
		protected override bool CheckElement(IElement element, IElement declaration)
		{
			if(element == null || declaration == null)
				return false;
			if(!(element is IPropertyElement))
				return false;
			if(!NamesMatch(element, declaration))
				return false;
			return Resolver.IsDeclarationOverriden(declaration, element);
		}
		public override bool Supports(IElement declaration)
		{
			return declaration is IPropertyElement;
		}
	}
}
