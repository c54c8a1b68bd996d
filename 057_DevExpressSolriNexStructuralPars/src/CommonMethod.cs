/*
 * Parsed method or delegate that combines the generic type parameters from its base with its own
 * parameter list and return type. Parameters are appended by AddParameter in the order given.
 * Nearly every query from the type, method and delegate interfaces answers with a fixed null,
 * false, empty string or empty collection. The four virtual Is overloads are overridden to return
 * false, so a method never matches a type check even when Type is set, unlike members that rely on
 * the base class lookup.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using System;

	using DevExpress.SolriNex.StructuralParser;

	[Serializable]
	internal class CommonMethod : CommonElementWithTypeParameters, IMethodElement, IParameterSetter, IDelegateElement, ITypeElement, IMemberElement, IHasAttributes, IGenericElement, IElement, IHasType, IWithParameters {
		#region Declarations
		/// <summary>
		/// Return type as set through Type. It is null until set, and the Is overrides below never
		/// read it.
		/// </summary>
		CommonTypeReferenceElement _Type;
		/// <summary>
		/// Created with the object, so Parameters is never null, even for a method with no
		/// parameters.
		/// </summary>
		CommonParameterCollection _Parameters = new CommonParameterCollection();
		#endregion

		public CommonMethod(string name, LanguageElementType elementType) : base(name, elementType) {
		}
		/// <summary>
		/// Null is skipped here, because CollectionBase validation would otherwise throw
		/// ArgumentNullException.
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
			// The as cast turns any type reference that is not a CommonTypeReferenceElement into
			// null without an exception, so reading Type back can return null after a non-null
			// assignment.
			set { _Type = value as CommonTypeReferenceElement;	; }
		}

		//ITypeElement
		public ITypeReferenceExpression PrimaryAncestor {
			get { return null; }
		}

		public ITypeReferenceExpressionCollection SecondaryAncestors {
			get { return null; }
		}

		public IMemberElementCollection Members {
			get { return null; }
		}

		public bool IsTypeParameter {
			get { return false; }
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
		/// Overrides the base lookup through IHasType, so this overload and the other Is overloads
		/// stay false whatever Type holds.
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
		/// Every ancestry check answers false, consistent with GetBaseType and GetBaseTypes
		/// returning null.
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

		// IMethodElement
		public bool IsExtensionMethod()
		{
			return false;
		}


		/// <summary>
		/// IsMainProcedure, IsInitializeComponent and IsExtensionMethod are all false whatever the
		/// name or parameters.
		/// </summary>
		public bool IsMainProcedure()
		{
			return false;
		}

		public bool IsInitializeComponent()
		{
			return false;
		}


		public bool IsConstructor {
			get { return false; }
		}

		public bool IsDestructor {
			get { return false; }
		}

		public bool IsTypeInitializer {
			get { return false; }
		}

		public bool HasImplicitVariable {
			get { return false; }
		}

		/// <summary>
		/// Fixed at Void; it does not look at Type.
		/// </summary>
		public MethodTypeEnum MethodType {
			get { return MethodTypeEnum.Void; }
		}

		public IBaseVariable ImplicitVariable {
			get { return null; }
		}

		public bool IsMemberFunctionConst {
			get { return false; }
		}

		public bool IsClassOperator {
			get { return false; }
		}

		public bool IsImplicitCast {
			get { return false; }
		}

		public bool IsExplicitCast {
			get { return false; }
		}

		public bool IsWebMethod {
			get { return false; }
		}

		public IExpressionCollection HandlesExpressions {
			get { return null; }
		}

		public IExpressionCollection ImplementsExpressions {
			get { return null; }
		}

		/// <summary>
		/// Lib and Alias are empty strings, not null.
		/// </summary>
		public string Lib {
			get { return ""; }
		}

		public string Alias {
			get { return ""; }
		}

		// IHasAttributes
		public IAttributeElementCollection Attributes {
			get { return null; }
		}
		//IDelegateElement
		public IElementCollection DelegateMethods {
			// Returns the shared empty collection instead of null, unlike the other
			// collection-valued members here.
			get { return IElementCollection.Empty; }
		}
	}
}
