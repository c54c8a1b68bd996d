/*
 * Parsed member that carries a parameter list and a declared type, shared by event-like and
 * property-like elements. Parameters accumulate through AddParameter in call order, and the type
 * is kept only when it is a CommonTypeReferenceElement. Type checks inherited from the visibility
 * base resolve through this Type. The accessor, initializer and attribute queries answer with null
 * or false.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using System;

	using DevExpress.SolriNex.StructuralParser;

	[Serializable]
	internal class CommonMemberWithParameters : CommonVisibilityElement, IParameterSetter, IEventElement, IPropertyElement, IMemberElement, IElement, IHasAttributes, IHasType, IWithParameters {
		#region Declarations
		CommonTypeReferenceElement _Type;
		CommonParameterCollection _Parameters = new CommonParameterCollection();
		#endregion
		
		public CommonMemberWithParameters(string name, LanguageElementType elementType) : base(name, elementType) {
		}
		/// <summary>
		/// Null is ignored rather than added, because CollectionBase validation would otherwise
		/// throw ArgumentNullException.
		/// </summary>
		public void AddParameter(CommonParameter parameter) {
			if(parameter == null)
				return;
			_Parameters.Add(parameter);
		}
		#region IWithParameters
		public IParameterElementCollection Parameters {
			get { return _Parameters; }
		}
		#endregion

		//IHasType
		public ITypeReferenceExpression Type {
			get { return _Type; }
			set { _Type = value as CommonTypeReferenceElement;	; }
		}
		

		//IEventElement
		public IMethodElement AddMethod {
			get { return null; }
		}

		public IMethodElement RemoveMethod {
			get { return null; }
		}

		public IMethodElement RaiseMethod {
			get { return null; }
		}
		
		//IPropertyElement
		public IExpression Initializer {
			get { return null; }
		}

		public IAttributeElementCollection Attributes {
			get { return null; }
		}

		public bool IsIndexed {
			get { return false; }
		}

		public bool IsAutoImplemented {
			get { return false; }
		}
		
		public IMethodElement GetMethod {
			get { return null; }
		}
		
		public IMethodElement SetMethod {
			get { return null; }
		}

	}
}
