/*
 * One class implements the interfaces for class, interface, struct, enumeration and module
 * elements alike. It inherits generic type parameters and visibility and flags itself as a type
 * declaration. It answers ancestry, member lookup, descendant and type-identity queries with null
 * or false. The four inherited Is overloads are overridden, so a declaration never matches a type
 * check, and the two resolver overloads added here return false as well.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	using System;

	using DevExpress.SolriNex.StructuralParser;

	[Serializable]
	internal class CommonTypeDeclaration : CommonElementWithTypeParameters, IClassElement, IInterfaceElement, IStructElement, IEnumerationElement, IModuleElement, ITypeElement, IMemberElement, IHasAttributes, IGenericElement, IElement {

		public CommonTypeDeclaration(string name, LanguageElementType elementType) : base(name, elementType) {
		}

		#region ITypeElement implementation
		/// <summary>
		/// Primary and secondary ancestors are both null, so no base type is reported.
		/// </summary>
		public ITypeReferenceExpression PrimaryAncestor {
			get { return null; }
		}

		public ITypeReferenceExpressionCollection SecondaryAncestors {
			get { return null; }
		}

		/// <summary>
		/// Members is null, not an empty collection, so callers must check before iterating;
		/// FindMember and FindMembers likewise return null.
		/// </summary>
		public IMemberElementCollection Members {
			get { return null; }
		}

		public bool IsTypeParameter {
			get { return false; }
		}


		/// <summary>
		/// Overrides the base flag to true and is hidden from editor completion through
		/// EditorBrowsable Never.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override bool IsTypeDeclaration {
			get { return true; }
		}

		public ITypeElement GetBaseType() {
			return null;
		}

		public ITypeElement GetBaseType(ISourceTreeResolver resolver) {
			return null;
		}

		public ITypeElement[] GetBaseTypes() {
			return null;
		}

		public ITypeElement[] GetBaseTypes(ISourceTreeResolver resolver) {
			return null;
		}

		public ITypeElement[] GetDescendants() {
			return null;
		}

		public ITypeElement[] GetDescendants(IElement scope) {
			return null;
		}

		public ITypeElement[] GetDescendants(ISourceTreeResolver resolver) {
			return null;
		}

		public ITypeElement[] GetDescendants(ISourceTreeResolver resolver, IElement scope) {
			return null;
		}

		/// <summary>
		/// Fixed false for each overload, including the resolver overloads below, whatever name or
		/// type is passed.
		/// </summary>
		public override bool Is(string fullTypeName) {
			return false;
		}

		public override bool Is(ITypeElement parentElement) {
			return false;
		}

		public override bool Is(System.Type type) {
			return false;
		}

		public override bool Is(ISourceTreeResolver resolver, string fullTypeName) {
			return false;
		}

		public bool Is(ISourceTreeResolver resolver, ITypeElement parentElement) {
			return false;
		}

		public bool Is(ISourceTreeResolver resolver, System.Type type) {			
			return false;
		}

		/// <summary>
		/// DescendsFrom is false for every argument, matching GetBaseType and GetBaseTypes, which
		/// report no ancestors.
		/// </summary>
		public bool DescendsFrom(string fullTypeName) {
			return false;
		}

		public bool DescendsFrom(ITypeElement parentElement) {
			return false;
		}

		public bool DescendsFrom(System.Type type) {
			return false;
		}

		public bool DescendsFrom(ISourceTreeResolver resolver, string fullTypeName) {
			return false;
		}

		public bool DescendsFrom(ISourceTreeResolver resolver, ITypeElement parentElement) {
			return false;
		}

		public bool DescendsFrom(ISourceTreeResolver resolver, System.Type type) {
			return false;
		}

		public IMemberElement FindMember(string name) {
			return null;
		}


		public IMemberElement FindMember(string name, bool searchInAncestors) {
			return null;
		}

		public IMemberElement FindMember(string name, IElementFilter filter, bool searchInAncestors) {
			return null;
		}

		public IMemberElementCollection FindMembers(string name) {
			return null;
		}

		public IMemberElementCollection FindMembers(ISourceTreeResolver resolver, string name) {
			return null;
		}

		public IMemberElementCollection FindMembers(string name, bool searchInAncestors) {
			return null;
		}

		public IMemberElementCollection FindMembers(string name, IElementFilter filter, bool searchInAncestors) {
			return null;
		}
		#endregion

		#region IInterfaceElement implementation
		public IAttributeElementCollection Attributes {
			get { return null; }
		}
		#endregion

		#region IEnumElement implementation
		/// <summary>
		/// An empty string, not null, is given as the underlying type for enumerations.
		/// </summary>
		public string UnderlyingType {
			get { return string.Empty; }
		}
		#endregion
	}
}
