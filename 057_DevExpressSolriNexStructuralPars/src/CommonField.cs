namespace DevExpress.SolriNex.StructuralParser {
	using System;
	using System.Collections;
	
	/// <summary>
	/// Field element whose only real state is its type and visibility; every other field and
	/// variable query returns a fixed value or null.
	/// </summary>
	[Serializable]
	internal class CommonField : CommonVisibilityElement, IFieldElement, IMemberElement, IHasAttributes, IHasType, IBaseVariable, IElement, IHasArrayNameModifier {

		#region Declarations
		CommonTypeReferenceElement _Type;
		#endregion
		public CommonField(string name, LanguageElementType elementType) : base(name, elementType) {
		}
		public ITypeReferenceExpression Type {
			get { return _Type; }
			// The "as" cast silently stores null for any type reference that is not a
			// CommonTypeReferenceElement, so the getter then returns null.
			set { _Type = value as CommonTypeReferenceElement; }
		}


		//IBaseVariable
		public bool IsConst {
			get { return false; }
		}

		public IExpression Expression {
			get { return null; }
		}
		//IFieldElement
		public bool IsBitField {
			get { return false; }
		}

		public IExpression BitFieldSize {
			get { return null; }
		}

		public bool IsVolatile {
			get { return false; }
		}
		
		public bool IsObjectCreationInit {
			get { return false; }
		}
		
		public bool IsFixedSizeBuffer {
			get { return false; }
		}

		public IElement NodeLink {
			get { return null; }
		}

		public bool HasNodeLink {
			get { return false; }
		}
		
		//IHasAttributes
		public IAttributeElementCollection Attributes {
			get { return null; }
		}

		//IBaseVariable
		public bool IsLocal {
			get { return false; }
		}

		/// <summary>
		/// True because this element represents a field.
		/// </summary>
		public bool IsField {
			get { return true; }
		}

		public bool IsParameter {
			get { return false; }
		}

		public bool IsTypeDef {
			get { return false; }
		}

		public bool IsAspxTag {
			get { return false; }
		}

		public bool IsRunAtServer {
			get { return false; }
		}

		public IExpression NameQualifier {
			get { return null; }
		}

		public ICollection Modifiers {
			get { return null; }
		}
	}
}
