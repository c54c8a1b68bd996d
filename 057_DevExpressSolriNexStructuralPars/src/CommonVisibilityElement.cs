/*
 * Shared base for parsed members. It stores a visibility value and answers the member interface
 * with fixed values: empty strings for signature and override code, null for implements, qualifier
 * and attributes, and false for every modifier flag. Its virtual Is overloads look for a type
 * through IHasType on the runtime object. Subclasses that carry a Type, such as fields and members
 * with parameters, therefore get type checks without extra code, while others return false.
 * Subclasses may override Is, as methods and type declarations do.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	using System;

	using DevExpress.SolriNex.StructuralParser;
	
	[Serializable]
	internal class CommonVisibilityElement : CommonElement, IMemberElement, IElement, IHasAttributes {
		#region Declarations
		/// <summary>
		/// Holds the enum's default value until Visibility is set.
		/// </summary>
		private MemberVisibility _Visibility;
		#endregion
	
		public CommonVisibilityElement(string name, LanguageElementType elementType) : base(name, elementType) {
		}
		#region Properties
		/// <summary>
		/// Casts at run time, so the same base code serves both typed and untyped subclasses. A
		/// subclass without IHasType yields null.
		/// </summary>
		ITypeReferenceExpression GetTypeRef() {
			 IHasType hasType = this as IHasType;
			 if(hasType == null)
				 return null;
			return hasType.Type;
		}
		public MemberVisibility Visibility {
			get { return _Visibility; }
			set { _Visibility = value; }
		}
		IAttributeElementCollection IHasAttributes.Attributes { get { return null; } }
		#endregion
		#region IMemberElement implementation

		string IMemberElement.GetOverrideCode() {
			return string.Empty;
		}

		string IMemberElement.GetOverrideCode(bool callBase) {
			return string.Empty;
		}

		string IMemberElement.GetOverrideCode(bool callBase, string codeBefore, string codeAfter) {
			return string.Empty;
		}
		
		bool IMemberElement.HasDelimitedBlock {
			get { return false; }
		}

		IExpressionCollection IMemberElement.Implements {
			get { return null; }
		}
		
		bool IMemberElement.IsAbstract {
			get { return false; }
		}

		bool IMemberElement.IsDefaultVisibility {
			get { return false; }
		}
		
		bool IMemberElement.IsExplicitInterfaceMember {
			get { return false; }
		}

		bool IMemberElement.IsExtern {
			get { return false; }
		}

		bool IMemberElement.IsNew {
			get { return false; }
		}

		bool IMemberElement.IsOverride {
			get { return false; }
		}
		
		bool IMemberElement.IsPartial {
			get { return false; }
		}

		bool IMemberElement.IsReadOnly {
			get { return false; }
		}

		bool IMemberElement.IsSealed {
			get { return false; }
		}

		bool IMemberElement.IsStatic {
			get { return false; }
		}
		
		bool IMemberElement.IsVirtual {
			get { return false; }
		}
		
		IExpression IMemberElement.NameQualifier {
			get { return null; }
		}
		
		string IMemberElement.Signature {
			get { return string.Empty; }
		}

		#endregion
		#region Type check methods	
		
		/// <summary>
		/// A null type reference, from an untyped subclass or a Type that was never set, gives
		/// false; otherwise the reference decides.
		/// </summary>
		public virtual bool Is(string fullTypeName) {
			ITypeReferenceExpression typeReference = GetTypeRef();
			if(typeReference == null)
				return false;
			return typeReference.Is(fullTypeName);
		}

		public virtual bool Is(ITypeElement type) {
			ITypeReferenceExpression typeReference = GetTypeRef();
			if(typeReference == null)
				return false;
			return typeReference.Is(type);
		}
		
		public virtual bool Is(System.Type type) {
			ITypeReferenceExpression typeReference = GetTypeRef();
			if(typeReference == null)
				return false;
			return typeReference.Is(type);
		}
	
		public virtual bool Is(ISourceTreeResolver resolver, string fullTypeName) {
			ITypeReferenceExpression typeReference = GetTypeRef();
			if(typeReference == null)
				return false;
			return typeReference.Is(resolver, fullTypeName);
		}

		#endregion
	}
}
