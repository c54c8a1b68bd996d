/*
 * Finds references to variables flagged as type definitions. A candidate must pass
 * CheckPreConditions, whose element test is DeclarationTester's typedef-reference check. It is
 * then resolved to its first declaration and compared with the target.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	public class TypeDefSearcher : SimpleSearcher
	{
		public TypeDefSearcher(ISourceTreeResolver resolver) : base(resolver)
		{
		}
		protected override bool IsValidElement(IElement element)
		{
			return DeclarationTester.IsSuitableForTypeDefReference(element);
		}
		public override bool Supports(IElement declaration)
		{
			// Only base variables whose IsTypeDef flag is set are supported.
			if(!(declaration is IBaseVariable))
				return false;
			IBaseVariable variable = (IBaseVariable) declaration;
			return variable.IsTypeDef;
		}
		protected override bool CheckElement(IElement element, IElement declaration)
		{
			if(!CheckPreConditions(element, declaration))
				return false;
			IExpression elementRef = (IExpression) element;
			IElement refDeclaration = Resolver.FindFirstDeclaration(elementRef);
			if(refDeclaration == null)
				return false;
			return DeclarationsMatch(declaration, refDeclaration);
		}
	}
}
