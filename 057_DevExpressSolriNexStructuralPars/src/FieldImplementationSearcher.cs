/*
 * Decides whether a variable element implements a given field declaration. The element's signature
 * part must match the declaration's name, and the declaration must match at least one of the
 * prototypes the resolver finds for that variable.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public class FieldImplementationSearcher : SearcherBase { 
		public FieldImplementationSearcher(ISourceTreeResolver resolver) : base(resolver) { }
		protected override bool CheckElement(IElement element, IElement declaration) {
			if(element == null || declaration == null)
				return false;
			IBaseVariable variable = element as IBaseVariable;
			if(variable == null)
				return false;
			string signature = LiteModelUtils.GetSignaturePart(element, true, false);
			if(!NamesMatch(declaration, signature))
				return false;
			IFieldElement[] prototypes = Resolver.FindPrototypes(variable);
			if(prototypes == null || prototypes.Length == 0)
				return false;
			return DeclarationsMatch(declaration, prototypes);
		}
		public override bool Supports(IElement declaration) {
			return declaration is IFieldElement;
		}
	}
}
