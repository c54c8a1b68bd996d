/*
 * Parsed generic type parameter holding a constraint list, which is created empty with the object
 * and shared by the typed and interface views of Constraints. It always reports itself as not
 * activated, with a null activated type.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using System;
	using DevExpress.SolriNex.StructuralParser;
	
	[Serializable]
	internal class CommonTypeParameter : CommonElement, ITypeParameter, IElement {
		#region Declarations
		private CommonConstraintCollection _Constraints = new CommonConstraintCollection();
		#endregion
		public CommonTypeParameter(string name, LanguageElementType elementType) : base(name, elementType) {
		}
		
		#region ITypeParameter implementation
		bool ITypeParameter.IsActivated {
			get { return false;	}
		}

		ITypeReferenceExpression ITypeParameter.ActivatedType {
			get { return null; }
		}

		public CommonConstraintCollection Constraints {
			get { return _Constraints; }
		}

		ITypeParameterConstraintCollection ITypeParameter.Constraints {
			get { return _Constraints; }
		}
		#endregion

	}
}
