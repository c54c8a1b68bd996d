/*
 * Parsed parameter that stores only a declared type and answers every other parameter query with a
 * fixed value: direction In, not optional and not a parameter array. Its four Is overloads hand
 * the check to that type reference and return false when none is set. A match therefore depends on
 * the type reference resolving through a source tree resolver.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	using System;

	using DevExpress.SolriNex.StructuralParser;
	[Serializable]
	internal class CommonParameter : CommonElement, IParameterElement, IElement, IHasType, ILocalDeclaration, IParameterModifier, IElementModifier {
		#region Declarations
		CommonTypeReferenceElement _Type;
		#endregion

		public CommonParameter(string name, LanguageElementType elementType) : base(name, elementType) {
		}
		#region IParameterElement implementation
		ArgumentDirection IParameterElement.Direction {
			get { return ArgumentDirection.In; }
		}

		bool IParameterElement.IsOptional {
			get { return false; }
		}

		bool IParameterElement.IsParamArray {
			get { return false; }
		}
		#endregion
		#region IHasType implementation
		public ITypeReferenceExpression Type
      { 
         get { return _Type; }
			// Only CommonTypeReferenceElement values are kept. Any other implementation is stored
			// as null, which then makes every Is check below return false.
			set { _Type = value as CommonTypeReferenceElement; } 
      }
		#endregion
		#region ILocalDeclaration implementation
		bool ILocalDeclaration.IsImplicit {
			get { return false; }
		}
		
		bool ILocalDeclaration.IsReturnedValue {
			get { return false; }
		}

		#endregion

		#region IElementModifier implementation
		void IElementModifier.ReplaceChild(IElement oldNode, IElement newNode)
		{
		}
		#endregion

		#region IParameterModifier implementation
		void IParameterModifier.SetType(ITypeReferenceExpression type)
		{
		}
		#endregion

		#region Type check methods	
		public bool Is(string fullTypeName) {
			if(Type == null)
				return false;
			return Type.Is(fullTypeName);
		}

		public bool Is(ITypeElement type) {
			if(Type == null)
				return false;
			return Type.Is(type);
		}

		public bool Is(System.Type type) {
			if(Type == null)
				return false;
			return Type.Is(type);
		}

		public bool Is(ISourceTreeResolver resolver, string fullTypeName) {
			if(Type == null)
				return false;
			return Type.Is(resolver, fullTypeName);
		}
		#endregion

	}
}
