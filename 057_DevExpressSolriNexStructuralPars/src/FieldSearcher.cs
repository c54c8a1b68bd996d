/*
 * Matches references against field and enum declarations, and treats extern fields as prototypes.
 * When only one side of a comparison is an extern field, the other side is first mapped to its
 * prototype through the resolver, and then the two declarations are compared.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public class FieldSearcher : SimpleSearcher { 
		public FieldSearcher(ISourceTreeResolver resolver) : base(resolver) { }
		private bool IsFieldPrototype(IElement element) {
			IFieldElement field = element as IFieldElement;
			return field != null && field.IsExtern;
		}
		private bool CompareDeclarations(IElement first, IElement second) {
			if(first == null || second == null)
				return false;
			// If both sides are extern, they are compared directly. If only one is, the other is
			// cast to IBaseVariable and replaced by its prototype. When no prototype is found,
			// control falls through to the plain comparison at the end.
			if(IsFieldPrototype(first) && IsFieldPrototype(second))
				return DeclarationsMatch(first, second);
			else if(IsFieldPrototype(first)) {
				IFieldElement prototype = Resolver.FindPrototype((IBaseVariable)second);
				if(prototype != null)
					return DeclarationsMatch(first, prototype);
			} else if(IsFieldPrototype(second)) {
				IFieldElement prototype = Resolver.FindPrototype((IBaseVariable)first);
				if(prototype != null)
					return DeclarationsMatch(prototype, second);
			} 
			return DeclarationsMatch(first, second);
		}
		protected override bool IsValidElement(IElement element) {
			return DeclarationTester.IsSuitableForFieldReference(element);
		}
		protected override bool CheckElement(IElement element, IElement declaration) {
			return CheckSimpleElement(element, declaration, new CheckElementHandler(CompareDeclarations));
		}
		public override bool Supports(IElement declaration) {
			if(declaration is IBaseVariable) {
				IBaseVariable variable = (IBaseVariable)declaration;
				// Locals, parameters and type definitions are rejected here. Any enum element
				// still passes the test below.
				bool check = !variable.IsLocal && !variable.IsParameter && !variable.IsTypeDef;
				if(check)
					return true;
			}
			return declaration is IEnumElement;
		}
	}
}
