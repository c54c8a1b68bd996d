/*
 * Decides whether a method definition implements a given method prototype. Prototype elements
 * themselves are excluded. The definition's signature part must match the prototype's name, and
 * the prototype must match one of the prototypes the resolver finds for the definition.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public class MethodImplementationSearcher : SearcherBase { 
		public MethodImplementationSearcher(ISourceTreeResolver resolver) : base(resolver) { }
		protected override bool CheckElement(IElement element, IElement declaration) {
			if(element == null || declaration == null)
				return false;
			if(!(element is IMethodElement))
				return false;
			if(element is IMethodPrototypeElement)
				return false;
			string signature = LiteModelUtils.GetSignaturePart(element, true, false);
			if(!NamesMatch(declaration, signature))
				return false;
			IMethodPrototypeElement[] prototypes = Resolver.FindPrototypes((IMethodElement)element);
			if(prototypes == null || prototypes.Length == 0)
				return false;
			return DeclarationsMatch(declaration, prototypes);
		}
		public override bool Supports(IElement declaration) {
			return declaration is IMethodPrototypeElement;
		}
	}
}
