/*
 * Finds references to generic type parameters. A candidate must share the parameter's name and be
 * an expression with no Source, and its first declaration must match the target. Two type
 * parameters match when their generic owners are the same object, or when the owners match by the
 * base comparison and declare equal numbers of type parameters with pairwise equal names. The base
 * comparison of the parameters themselves is applied after that.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	public class TypeParameterSearcher : SearcherBase
	{
		public TypeParameterSearcher(ISourceTreeResolver resolver) : base(resolver)
		{
		}
		private bool IsSuitableForTypeParameterReference(IElement element)
		{
			if(!(element is IExpression))
				return false;
			if(!(element is IWithSource))
				return false;
			IWithSource withSource = (IWithSource) element;
			// A candidate that has a Source expression is rejected; only expressions without a
			// Source are considered.
			if(withSource.Source != null)
				return false;
			return true;
		}
		private bool CheckTypeParameterParents(IElement first, IElement second)
		{
            ITypeParameter ftParam = first as ITypeParameter;
            ITypeParameter stParam = second as ITypeParameter;
			if(ftParam == null || stParam == null)
				return false;
            IGenericElement ftParent = ftParam.Parent as IGenericElement;
            IGenericElement stParent = stParam.Parent as IGenericElement;
			if(ftParent == null || stParent == null)
				return false;
			if(ftParent == stParent)
				return true;
			// Distinct owner objects must match as declarations and by their type-parameter names
			// in order; for example, owners Foo<T, U> and Foo<T, V> fail at the second pair.
			return base.DeclarationsMatch(ftParent, stParent) && CheckTypeParameters(ftParent, stParent);
		}
		private bool CheckTypeParameters(IGenericElement first, IGenericElement second)
		{
			if(first == null || second == null)
				return false;
			ITypeParameterCollection ftTypeParams = first.TypeParameters;
			ITypeParameterCollection stTypeParams = second.TypeParameters;
			if(ftTypeParams == null || stTypeParams == null)
				return false;
			if(ftTypeParams.Count != stTypeParams.Count)
				return false;
			int count = ftTypeParams.Count;
			for(int i=0; i<count; i++)
			{
				ITypeParameter ftTypeParam = ftTypeParams[i];
				ITypeParameter stTypeParam = stTypeParams[i];
				if(!NamesMatch(ftTypeParam, stTypeParam))
					return false;
			}
			return true;
		}
		protected override bool DeclarationsMatch(IElement first, IElement second, bool checkOverriden)
		{
			// The same object matches at once, before any type-parameter checks.
			if(first == second)
				return true;
			if(!CheckTypeParameterParents(first, second))
				return false;
			return base.DeclarationsMatch(first, second, checkOverriden);
		}
		protected override bool CheckElement(IElement element, IElement declaration)
		{
			if(declaration == null || element == null)
				return false;
			if(!NamesMatch(element, declaration))
				return false;
			if(!IsSuitableForTypeParameterReference(element))
				return false;
			// A null result from the lookup fails the match, because CheckTypeParameterParents
			// requires both sides to be type parameters.
			IElement refDeclaration = Resolver.FindFirstDeclaration((IExpression) element);
			return DeclarationsMatch(declaration, refDeclaration);
		}
		public override bool Supports(IElement declaration)
		{
			return declaration is ITypeParameter;
		}
	}
}
