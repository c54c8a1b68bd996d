/*
 * Matches expression references to a local variable declaration. A reference qualifies only if
 * DeclarationTester accepts it, it shares the declaration's name, it lies inside the declaration's
 * parent, and the resolver resolves it back to that same declaration.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public class LocalSearcher : SearcherBase { 
		public LocalSearcher(ISourceTreeResolver resolver) : base(resolver) { }
		protected override bool CheckElement(IElement element, IElement declaration) {
			if(declaration == null || !(element is IExpression))
				return false;
			if(!DeclarationTester.IsSuitableForLocalReference((ILocalDeclaration)declaration, element))
				return false;
			if(!NamesMatch(element, declaration))
				return false;
			if(!element.IsParentedBy(SourceModelUtils.GetParent(declaration)))
				return false;
			IElement local = Resolver.FindLocalDeclaration(element);
			return DeclarationsMatch(declaration, local);
		}
		public override bool Supports(IElement declaration) {
			IBaseVariable variable = declaration as IBaseVariable;
			if(variable == null)
				return false;
			return variable.IsLocal;
		}
	}
}
