/*
 * Parsed local variable declaration that records its declared type. It answers type checks by
 * handing them to that type reference and returns false when none is stored.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	using System;

	using DevExpress.SolriNex.StructuralParser;
	[Serializable]
	internal class CommonVariableDeclarationStatement : CommonElement, IHasType {
		#region Declarations
		CommonTypeReferenceElement _Type;
		#endregion
		public CommonVariableDeclarationStatement(string name, LanguageElementType elementType) : base(name, elementType) {
		}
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
		#region IHasType implementation
		public ITypeReferenceExpression Type {
			get { return _Type; }
			// A type reference of any other class is stored as null, which turns every Is check
			// above into false.
			set { _Type = value as CommonTypeReferenceElement;	}
		}
		#endregion
	}
}
