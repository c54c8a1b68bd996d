namespace DevExpress.SolriNex.StructuralParser {

	#region Using Directives
	using System;
	using System.Collections;
	using System.Collections.Specialized;
	using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
	#endregion Using Directives

	public partial class SourceTreeResolver : ISourceTreeResolver {
		/// <summary>
		/// Dispatches on the expression kind. sourceType is set only by the qualified-lookup paths;
		/// the this/base, indexer and member-initializer paths leave it null. Callers must handle
		/// both null and an empty collection as "not found".
		/// </summary>
		public IElementCollection FindDeclarationForExpression(IExpression expression, bool filterByArguments, out IElement sourceType) {
			sourceType = null;
			IElementCollection result = new IElementCollection();

			if (expression is IElementReferenceExpression ||
				  expression is IMethodReferenceExpression ||
				  expression is ITypeReferenceExpression) {
				IElementCollection coll = this.FindDeclarationForQualifiedExpression(expression, out sourceType, filterByArguments);
				if (coll != null && coll.Count > 0) {
					return coll;
				}
				// Extension methods are searched only after the qualified lookup found nothing. A
				// plain element reference needs a resolved sourceType, meaning there was a
				// receiver; method references are tried in any case.
				if (expression is IMethodReferenceExpression ||
					 (expression is IElementReferenceExpression && sourceType != null)) {
					// Non-method references search with an empty argument list rather than null.
					IExpressionCollection arguments = new LiteExpressionCollection();
					IMethodReferenceExpression refExpr = expression as IMethodReferenceExpression;
					if (refExpr != null) {
						arguments = this.GetArguments(refExpr);
					}
					coll = this.FindExtensionMethodDeclarations(expression, arguments, filterByArguments);
					if (coll != null && coll.Count > 0) {
						return coll;
					}
				}
			}
			else if (expression is IThisReferenceExpression ||
				expression is IBaseReferenceExpression) {
				IElement element = this.FindThisOrBaseReference(expression);
				result = new IElementCollection();
				if (element != null) {
					result.Add(element);
				}
				return result;
			}
			else if (expression is IMethodCallExpression) {
				IMethodCallExpression mce = (IMethodCallExpression)expression;
				IMethodReferenceExpression mre = mce.Source as IMethodReferenceExpression;
				// Only calls whose source is a method reference are resolved. Any other callee
				// yields an empty collection.
				if (mre == null) {
					return result;
				}

				IElementCollection coll = this.FindMethodDeclarations(mre, mce.Arguments, false, filterByArguments);
				if (coll != null && coll.Count > 0) {
					return coll;
				}
				// If no overload matches, the qualified lookup runs without argument filtering, so
				// candidates need not fit the call's arguments.
				return this.FindDeclarationForQualifiedExpression(mre, out sourceType);
			}
			else if (expression is IIndexerExpression) {
				IIndexerExpression indexer = (IIndexerExpression)expression;
				IElement element = this.FindIndexerDeclaration(indexer);
				if (element != null) {
					result.Add(element);
				}
				return result;
			}
			else if (expression is IMemberInitializerExpression) {
				// In `new T { X = 1 }`, X names a member of the created type, so it is looked up
				// in the context of the resolved object-creation type. This path returns null, not
				// an empty collection, when there is no enclosing creation or it does not resolve.
				IObjectCreationExpression createExpr = ((IElement)expression).GetParent(LanguageElementType.ObjectCreationExpression) as IObjectCreationExpression;
				if (createExpr == null) {
					return null;
				}
				IElement owner = this.Resolve(createExpr);
				if (owner == null) {
					return null;
				}
				string name = LiteModelUtils.GetSignaturePart((IElement)expression);
				return this.FindDeclarationsInContext(owner, expression, name);
			}
			return this.FindDeclarationForQualifiedExpression(expression, out sourceType);
		}

		public IElementCollection FindAllPartialDeclarations(IElement element) {
			if (element == null)
				return IElementCollection.Empty;

			IElementCollection result = new IElementCollection();
			IProjectElement project = this.GetProject(element);
			if (project == null) {
				result.Add(element);
				return result;
			}

			result.Add(element);
			return result;
		}

		public IElement FindFirstDeclaration(IExpression expression) {
			IElementCollection coll = this.FindDeclarationForExpression(expression);
			if (coll == null || coll.Count == 0) {
				return null;
			}
			return coll[0];
		}

		public IElementCollection FindMethodDeclarations(IMethodReferenceExpression element, IExpressionCollection arguments) {
			return this.FindMethodDeclarations(element, arguments, false);
		}

		public IElementCollection FindMethodDeclarations(IMethodReferenceExpression element, IExpressionCollection arguments, bool searchOnlyInCurrentClass) {
			return this.FindMethodDeclarations((IExpression)element, arguments, searchOnlyInCurrentClass);
		}

		public IElementCollection FindMethodDeclarations(IExpression element, IExpressionCollection arguments, bool searchOnlyInCurrentClass) {
			return this.FindMethodDeclarations(element, arguments, searchOnlyInCurrentClass, true);
		}

		public IElementCollection FindMethodDeclarations(IExpression element, bool searchOnlyInCurrentClass) {
			// With null arguments and filtering off, every candidate with the name is returned.
			return this.FindMethodDeclarations(element, null, searchOnlyInCurrentClass, false);
		}

		/// <summary>
		/// keys persists across calls, so an element already added is skipped. Order of first
		/// occurrence is kept. A null argument makes this a no-op.
		/// </summary>
		private void AddRange(IElementCollection coll, Hashtable keys, IElementCollection elements) {
			if (coll == null || keys == null || elements == null) {
				return;
			}
			int count = elements.Count;
			for (int i = 0; i < count; ++i) {
				IElement element = elements[i];
				if (!keys.ContainsKey(element)) {
					keys.Add(element, null);
					coll.Add(element);
				}
			}
		}

		/// <summary>
		/// Instance members win. Extension methods are searched only when no instance member was
		/// found.
		/// </summary>
		public IElementCollection FindMethodDeclarations(IExpression element, IExpressionCollection arguments,
			bool searchOnlyInCurrentClass, bool filterByArguments) {

			if (element == null) {
				return null;
			}
			IElementCollection declarations = this.FindInstanceMemberDeclarations(element, arguments, searchOnlyInCurrentClass, filterByArguments);
			if (declarations != null && declarations.Count > 0) {
				return declarations;
			}
			return this.FindExtensionMethodDeclarations(element, arguments, filterByArguments);
		}

		public IElementCollection FindMethodOrDelegateDeclarations(IExpression element, IExpressionCollection arguments) {
			if (element == null) {
				return null;
			}
			IElementCollection elements = this.FindDeclarationForExpression(element);
			return this.FindMethodOrDelegateDeclarations(elements, arguments);
		}

		/// <summary>
		/// Non-method candidates whose type is a delegate are swapped for that delegate
		/// declaration, so the arguments are filtered against the delegate. The writes go into the
		/// collection the caller passed. A null or empty input gives null, not an empty collection.
		/// </summary>
		public IElementCollection FindMethodOrDelegateDeclarations(IElementCollection elements, IExpressionCollection arguments) {
			if (elements == null) {
				return null;
			}
			IElementCollection coll = elements;
			if (coll == null || coll.Count == 0) {
				return null;
			}

			for (int i = 0; i < coll.Count; i++) {
				IElement element = coll[i];
				if (element is IMethodElement) {
					continue;
				}
				IElement type = this.ResolveElementType(element);
				if (type == null) {
					continue;
				}
				if (type is IDelegateElement) {
					coll[i] = type;
				}
			}
			return this.FilterMembers(coll, arguments);
		}

		public IElementCollection FindConstructors(IObjectCreationExpression element, IExpressionCollection arguments) {
			if (element == null) {
				return null;
			}
			IElement type = element.Resolve(this);
			if (type == null) {
				return null;
			}
			IElementCollection constructors = this.GetConstructorsFromType(type);
			return this.FilterMembers(constructors, arguments);
		}

		public IElementCollection FindConstructors(IConstructorInitializerElement element, IExpressionCollection arguments) {
			if (element == null) {
				return null;
			}
			ITypeElement type = null;
			// Any other initializer target leaves type null, and the method returns null.
			switch (element.Target) {
				case InitializerTarget.ThisClass:
					type = this.FindThisClass(element) as ITypeElement;
					break;
				case InitializerTarget.Ancestor:
					type = this.FindBaseClass(element) as ITypeElement;
					break;
			}
			if (type == null) {
				return null;
			}
			IElementCollection constructors = this.GetConstructorsFromType(type);
			return this.FilterMembers(constructors, arguments);
		}

		public IElementCollection FindConstructors(ITypeElement type, IExpressionCollection arguments) {
			if (type == null) {
				return null;
			}
			IElementCollection constructors = this.GetConstructorsFromType(type);
			return this.FilterMembers(constructors, arguments);
		}

		public IElementCollection FindConstructors(IMethodReferenceExpression reference, IExpressionCollection arguments) {
			if (reference == null) {
				return null;
			}
			ITypeElement type = this.FindTypeOrNamespace(reference) as ITypeElement;
			if (type == null) {
				return null;
			}
			IElementCollection constructors = this.GetConstructorsFromType(type);
			return this.FilterMembers(constructors, arguments);
		}

		/// <summary>
		/// True only when target's declaring type descends from declaration's declaring type and
		/// both members trace back to base members that DeclarationsMatch accepts. Null input,
		/// non-members and members without a parent type give false.
		/// </summary>
		public bool IsDeclarationOverriden(IElement declaration, IElement target) {
			if (declaration == null || target == null)
				return false;

			if (!ElementFilters.IsMember(declaration))
				return false;

			IMemberElement declMember = declaration as IMemberElement;
			if (declMember == null)
				return false;

			IMemberElement targetMember = target as IMemberElement;
			if (targetMember == null)
				return false;

			ITypeElement declType = declaration.ParentType;
			ITypeElement targetType = target.ParentType;
			if (declType == null || targetType == null)
				return false;

			if (!targetType.DescendsFrom(declType))
				return false;

			IMemberElement declBase = this.GetBaseMember(declMember);
			IMemberElement targetBase = this.GetBaseMember(targetMember);
			if (declBase == null || targetBase == null)
				return false;

			return LiteModelUtils.DeclarationsMatch(this, declBase, targetBase, false);
		}

		/// <summary>
		/// Walks to the member that a chain of overrides starts from. A target accepted by
		/// CheckBaseMemberVirtualModifier, or one that is abstract, is its own base. A member with
		/// no parent type also returns itself, and null input returns null.
		/// </summary>
		public IMemberElement GetBaseMember(IMemberElement target) {
			IMemberElement result = target;
			if (target == null)
				return result;

			if (CheckBaseMemberVirtualModifier(target))
				return target;

			if (target.IsAbstract)
				return target;

			// A `new` member hides rather than overrides, so it has no base member.
			// IsDeclarationOverriden then reports false for it.
			if (target.IsNew)
				return null;

			ITypeElement type = this.GetParentType(target);
			if (type == null)
				return result;
			return GetBaseMember(type, target);
		}

		public IElement FindMatchingMember(IElementCollection members, IMemberElement member) {
			return this.FindMatchingMember(members, member, false);
		}

		/// <summary>
		/// Returns the first match in collection order, and null when none match.
		/// </summary>
		public IElement FindMatchingMember(IElementCollection members, IMemberElement member, bool ignoreInterfaceName) {
			if (members == null || members.Count == 0) {
				return null;
			}
			int count = members.Count;
			for (int i = 0; i < count; i++) {
				IMemberElement currentMember = members[i] as IMemberElement;
				if (currentMember == null) {
					continue;
				}
				if (SignatureHelper.SignaturesMatch(this, currentMember as IWithParameters, member as IWithParameters, ignoreInterfaceName)) {
					return currentMember;
				}
			}
			return null;
		}

		public IElementCollection FindMatchingMembers(IElementCollection members, IMemberElement member) {
			return this.FindMatchingMembers(members, member, false);
		}

		/// <summary>
		/// Members with parameters are compared by signature. Any other pairing, including one
		/// where only one side has parameters, is compared by name. Null or empty input gives null,
		/// while no match gives an empty collection.
		/// </summary>
		public IElementCollection FindMatchingMembers(IElementCollection members, IMemberElement member, bool ignoreInterfaceName) {
			if (members == null || members.Count == 0) {
				return null;
			}
			IElementCollection result = new IElementCollection();
			int count = members.Count;
			for (int i = 0; i < count; i++) {
				IMemberElement currentMember = members[i] as IMemberElement;
				if (currentMember == null) {
					continue;
				}
				IWithParameters currentWithParameters = currentMember as IWithParameters;
				IWithParameters memberWithParameters = member as IWithParameters;
				if (currentWithParameters != null && memberWithParameters != null) {
					if (SignatureHelper.SignaturesMatch(this, currentWithParameters, memberWithParameters, ignoreInterfaceName)) {
						result.Add(currentMember);
					}
					continue;
				}
				string currentSig = LiteModelUtils.GetSignaturePart(currentMember);
				string memberSig = LiteModelUtils.GetSignaturePart(member);
				// The third argument of String.Compare is ignoreCase, hence the negation. Names
				// compare case-insensitively when the member's language is not case sensitive.
				if (String.Compare(currentSig, memberSig, !IsLanguageCaseSensitive(currentMember)) == 0) {
					result.Add(currentMember);
				}
			}
			return result;
		}

		public ArrayList ResolveAncestorInterfaces(ITypeElement type) {
			ArrayList result = new ArrayList();
			if (type == null) {
				return result;
			}
			ITypeElement[] coll = this.ResolveBaseTypes(type);
			if (coll == null) {
				return result;
			}
			int count = coll.Length;
			for (int i = 0; i < count; i++) {
				if (coll[i] is IInterfaceElement) {
					result.Add(coll[i]);
				}
			}
			return result;
		}

		/// <summary>
		/// Order matters. System.Object has no ancestor (null) and enums always get System.Enum.
		/// Next comes the primary ancestor, resolved first by reference and then by its full
		/// signature. Classes and structs then take the first class or struct among the secondary
		/// ancestors, tried as references and then as full signatures. Interfaces take the first
		/// interface ancestor. Anything still unresolved reports System.Object.
		/// </summary>
		public IElement ResolveTypeAncestor(ITypeElement type) {
			if (type == null)
				return null;

			if (this.IsSystemObject(type))
				return null;

			if (type is IEnumerationElement) {
				return this.ResolveType(type, "System.Enum");
			}

			ITypeElement executionOrderType = type;
			IElement ancestor = null;

			if (executionOrderType.PrimaryAncestor != null) {
				ancestor = executionOrderType.PrimaryAncestor.Resolve(this);
			}

			if (ancestor == null && executionOrderType.PrimaryAncestor != null &&
				executionOrderType.PrimaryAncestor.Name != null && executionOrderType.PrimaryAncestor.Name.Length > 0) {
				ancestor = this.ResolveType(executionOrderType, executionOrderType.PrimaryAncestor.FullSignature);
			}

			if (ancestor != null)
				return ancestor;

			LiteTypeReferenceExpressionCollection secondaryAncestorsCopy = new LiteTypeReferenceExpressionCollection();

			if (type.ElementType == LanguageElementType.Class ||
				type.ElementType == LanguageElementType.Struct) {
				secondaryAncestorsCopy.AddRange(executionOrderType.SecondaryAncestors);
				ancestor = this.FindAncestorClassOrStruct(executionOrderType, secondaryAncestorsCopy);
				if (ancestor == null) {
					ancestor = this.FindAncestorClassOrStruct(executionOrderType, this.GetReferenceFullSignatures(executionOrderType.SecondaryAncestors));
				}

				if (ancestor != null)
					return ancestor;

			}
			else if (type.ElementType == LanguageElementType.Interface) {
				secondaryAncestorsCopy.AddRange(executionOrderType.SecondaryAncestors);
				ancestor = this.FindAncestorInterface(executionOrderType, secondaryAncestorsCopy);
				if (ancestor != null)
					return ancestor;
			}
			return this.ResolveSystemObject(type);
		}

		/// <summary>
		/// Memoized per type. A null from the cache counts as a miss, so the type is resolved
		/// again.
		/// </summary>
		public ITypeElement[] ResolveBaseTypes(ITypeElement type) {
			ITypeElement[] result = this.GetBaseTypesFromCache(type);
			if (result != null) {
				return result;
			}
			result = this.ResolveBaseTypesInternal(type);
			this.AddToBaseTypesCache(type, result);
			return result;
		}

		public ITypeElement[] ResolveAllBaseTypes(ITypeElement type) {
			ArrayList coll = new ArrayList();
			Hashtable keys = new Hashtable();
			this.ResolveAllBaseTypes(coll, keys, type);
			return (ITypeElement[])coll.ToArray(typeof(ITypeElement));
		}

		/// <summary>
		/// Each name is resolved on its own. Empty and unresolved names are dropped, so result
		/// indices need not line up with simpleNames.
		/// </summary>
		public ArrayList ResolveList(IElement element, StringCollection simpleNames) {
			ArrayList result = new ArrayList();
			if (element == null || simpleNames == null || simpleNames.Count == 0) {
				return result;
			}
			for (int i = 0; i < simpleNames.Count; i++) {
				string name = simpleNames[i];
				if (name == null || name.Length == 0) {
					continue;
				}
				IElement type = this.ResolveFirst(element, name);
				if (type != null) {
					result.Add(type);
				}
			}
			return result;
		}

		public IElement ResolveFirst(IElement start, string fullName) {
			return this.ResolveFirst(start, fullName, false);
		}

		/// <summary>
		/// Only the first of possibly several matches is returned.
		/// </summary>
		public IElement ResolveFirst(IElement start, string fullName, bool isNamespace) {
			ArrayList coll = this.Resolve(start, fullName, isNamespace);
			if (coll == null || coll.Count == 0) {
				return null;
			}
			return (IElement)coll[0];
		}

		/// <summary>
		/// Types and namespaces are their own type. Any other element is resolved to its declared
		/// type.
		/// </summary>
		public IElement ResolveElementType(IElement element) {
			if (element == null) {
				return null;
			}
			if (LiteModelUtils.IsTypeDeclaration(element)) {
				return element;
			}
			if (LiteModelUtils.IsNamespace(element)) {
				return element;
			}
			return this.ResolveElementTypeInternal(element);
		}

		/// <summary>
		/// True for qualified references such as `N.X` or `T.X` whose qualifier resolves to a type
		/// or namespace.
		/// </summary>
		private bool HasNamespaceOrTypeReferenceSource(IElement start) {
			if (start == null) {
				return false;
			}
			IReferenceExpression r = start as IReferenceExpression;
			if (r == null) {
				return false;
			}
			IReferenceExpression source = r.Source as IReferenceExpression;
			if (source == null) {
				return false;
			}
			IElement actualSource = this.FindFirstElementDeclaration(source);
			return ElementFilters.IsTypeOrNamespace(actualSource);
		}

		/// <summary>
		/// Decides whether the name at start means the type itself or a same-named member or
		/// variable, as in `Color Color; ... Color.Red`. Locals never count as types. Only a
		/// type-reference expression is a type reference without further checks.
		/// </summary>
		public bool IsTypeReference(IElement type, IElement start) {
			if (type == null || start == null) {
				return false;
			}
			if (start is ITypeReferenceExpression) {
				return true;
			}
			if (ElementFilters.IsLocal(type)) {
				return false;
			}
			string typeName = LiteModelUtils.GetSignaturePart(type);
			string parentName = GetParentReferenceExpressionName(start);
			// For a type: a type or namespace qualifier, no same-named members in scope, or a
			// same-named type among them all make it a type reference. Otherwise some member must
			// return this type, and the member accessed after the name must be found on the type
			// and pass ContainsTypeAccessedElement.
			if (ElementFilters.IsType(type)) {
				if (this.HasNamespaceOrTypeReferenceSource(start)) {
					return true;
				}
				IElementCollection typeDecls = this.FindAllMembersExceptConstructors(start, null, typeName);
				if (typeDecls == null || typeDecls.Count == 0) {
					return true;
				}
				IElementCollection types = ElementFilters.Type.Apply(typeDecls);
				if (types != null && types.Count > 0) {
					return true;
				}
				IElement matchingMember = this.FindMemberByReturnType(typeDecls, type);
				if (matchingMember == null) {
					return false;
				}
				if (parentName == null || parentName.Length == 0) {
					return false;
				}
				IElementCollection downMembers = this.FindAllMembers(type, null, parentName);
				return this.ContainsTypeAccessedElement(downMembers);
			}
			// For a field, property or the like, the same "Color Color" test applies. The
			// element's type must carry the element's own name, and the next accessed name must be
			// found on that type.
			IElement typeDecl = this.ResolveElementType(type);
			if (typeDecl == null) {
				return false;
			}
			bool isCaseSensitive = LiteModelUtils.IsCaseSensitive(start);
			if (!LiteModelUtils.NamesMatch(typeDecl, typeName, isCaseSensitive)) {
				return false;
			}
			if (parentName == null || parentName.Length == 0) {
				return false;
			}
			IElementCollection allMembers = this.FindAllMembers(typeDecl, null, parentName);
			return this.ContainsTypeAccessedElement(allMembers);
		}

		private ITypeElement ResolveCoreType(string typeName, bool isCaseSensitive) {
			return this.FindElementInCoreAssembly(typeName, isCaseSensitive);
		}

		public ITypeElement ResolveCoreType(IElement start, string typeName) {
			bool isCaseSensitive = this.IsLanguageCaseSensitive(start);
			return this.FindElementInCoreAssembly(typeName, isCaseSensitive);
		}

		public ITypeElement ResolveSystemObject(IElement start) {
			return this.ResolveCoreType(start, PrimitiveTypeUtils.GetFullTypeName(PrimitiveType.Object));
		}

		public ITypeElement ResolveSystemString(IElement start) {
			return this.ResolveCoreType(start, PrimitiveTypeUtils.GetFullTypeName(PrimitiveType.String));
		}

		public ITypeElement ResolveSystemArray(IElement start) {
			return this.ResolveCoreType(start, "System.Array");
		}

		public ITypeElement ResolveSystemValueType(IElement start) {
			return this.ResolveCoreType(start, "System.ValueType");
		}

		public ITypeElement ResolveSystemEnumType(IElement start) {
			return this.ResolveCoreType(start, "System.Enum");
		}

		public ITypeElement ResolveSystemDelegateType(IElement start) {
			return this.ResolveCoreType(start, "System.Delegate");
		}

		public ITypeElement ResolveSystemMultiCastDelegateType(IElement start) {
			return this.ResolveCoreType(start, "System.MulticastDelegate");
		}

		public ITypeElement ResolveSystemNullable(IElement start) {
			return this.ResolveCoreType(start, "System.Nullable`1");
		}

		public ITypeElement ResolveSystemGenericIEnumerable(IElement start) {
			return this.ResolveCoreType(start, "System.Collections.Generic.IEnumerable`1");
		}

		public IElement ResolveType(ITypeReferenceExpression typeRef) {
			return this.ResolveExpression(typeRef);
		}

		/// <summary>
		/// Returns start itself when it is the named type declaration. Otherwise the name is first
		/// mapped through the language service to a full type name. Null input or an empty name
		/// gives null.
		/// </summary>
		public IElement ResolveType(IElement start, string typeName) {
			if (start == null || typeName == null || typeName.Length == 0) {
				return null;
			}
			bool isCaseSensitive = this.IsLanguageCaseSensitive(start);
			if (LiteModelUtils.IsTypeDeclaration(start)) {
				if (LiteModelUtils.NamesMatch(LiteModelUtils.GetSignaturePart(start), typeName, isCaseSensitive)) {
					return start;
				}
			}
			IProjectElement project = this.GetProject(start);
			IElement result = null;
			string languageId = this.LanguageService.GetLanguageID(start);
			string fullTypeName = this.LanguageService.GetFullTypeName(typeName, languageId);
			if (project != null) {
				// Primitive names are looked up in the core assembly only when start belongs to a
				// project.
				if (PrimitiveTypeUtils.IsPrimitiveType(fullTypeName)) {
					result = this.ResolveCoreType(fullTypeName, isCaseSensitive);
				}
				else {
					result = this.FindAliasOrTypeOrNamespace(start, fullTypeName);
				}
			}
			else if (project == null) {
				result = this.FindAliasOrTypeOrNamespace(start, fullTypeName);
			}
			else {
				result = this.FindInProjectByFullName(start, fullTypeName, isCaseSensitive);
			}
			return result;
		}

		public ArrayList ResolveBaseTypesList(IElement element, StringCollection simpleNames) {
			ArrayList result = new ArrayList();
			if (element == null || simpleNames == null || simpleNames.Count == 0) {
				return result;
			}
			for (int i = 0; i < simpleNames.Count; i++) {
				string name = simpleNames[i];
				if (name == null || name.Length == 0) {
					continue;
				}
				ITypeElement type = this.ResolveType(element, name) as ITypeElement;
				if (type != null) {
					result.Add(type);
				}
			}
			return result;
		}

		/// <summary>
		/// Each base tries ResolveExpression first, then the reference's own Resolve. Null and
		/// unresolved bases are dropped.
		/// </summary>
		public ArrayList ResolveBaseTypesList(IElement element, ITypeReferenceExpression[] bases) {
			ArrayList result = new ArrayList();
			if (element == null || bases == null || bases.Length == 0) {
				return result;
			}
			int count = bases.Length;
			for (int i = 0; i < count; i++) {
				ITypeReferenceExpression current = bases[i];
				if (current == null) {
					continue;
				}
				IElement type = this.ResolveExpression(current);
				if (type == null) {
					type = current.Resolve(this);
				}
				if (type != null) {
					result.Add(type);
				}
			}
			return result;
		}

		public ArrayList ResolveBaseTypesList(IElement element, ITypeReferenceExpressionCollection bases) {
			if (bases == null) {
				return new ArrayList();
			}
			// Copied into an array so the array overload does the work.
			ITypeReferenceExpression[] bases2 = new ITypeReferenceExpression[bases.Count];
			for (int i = 0; i < bases.Count; ++i) {
				bases2[i] = bases[i];
			}
			return this.ResolveBaseTypesList(element, bases2);
		}

		/// <summary>
		/// ResolveMethodGroup's result only gates the lookup. The returned type is the delegate
		/// that the surrounding context expects. It can be null even when a method group is found.
		/// </summary>
		private IElement TryResolveMethodGroupType(IExpression expression) {
			if (expression == null) {
				return null;
			}
			IElement type = this.ResolveMethodGroup(expression);
			if (type == null) {
				return null;
			}
			return MemberWithParametersSearcher.FindDelegateInContext(this, expression);
		}

		public IElement Resolve(IElementReferenceExpression expression) {
			if (expression == null) {
				return null;
			}
			// The method-group check runs first, so a bare method name used where a delegate is
			// expected resolves to that delegate type, not to the method's declaration.
			IElement methodGroupType = this.TryResolveMethodGroupType(expression);
			if (methodGroupType != null) {
				return methodGroupType;
			}
			IElement sourceType;
			IElementCollection coll = this.FindDeclarationForQualifiedExpression(expression, out sourceType);
			if (coll == null || coll.Count == 0) {
				if (sourceType != null) {
					coll = this.FindExtensionMethodDeclarations(expression, null, true);
				}
			}
			if (coll == null || coll.Count == 0) {
				return null;
			}
			IElement element = coll[0];
			return this.ResolveElementType(element);
		}

		public ArrayList Resolve(IElement start, string fullName) {
			return this.Resolve(start, fullName, false);
		}

		/// <summary>
		/// Resolves a dotted name one segment at a time. For "System.Collections.ArrayList",
		/// "System" is found from start, "Collections" inside it and "ArrayList" inside that. If
		/// the chain ends with nothing, ResolveUsingFullName is tried. A null or empty name gives
		/// null, not an empty list.
		/// </summary>
		public ArrayList Resolve(IElement start, string fullName, bool isNamespace) {
			if (fullName == null || fullName == string.Empty) {
				return null;
			}
			// Access operators are normalized before the name is split on '.'.
			fullName = SourceModelUtils.ReplaceAccessOperators(fullName);
			IElementCollection lastCollection = new IElementCollection();
			string[] names = fullName.Split('.');
			string name = string.Empty;
			int length = names.Length;
			for (int i = 0; i < length; ++i) {
				name = names[i];
				if (i == 0) {
					lastCollection = this.FindDeclarations(start, start as IExpression, name, isNamespace);
				}
				else {
					lastCollection = this.FindDeclarationsInContext(lastCollection, start as IExpression, name);
				}
			}
			ArrayList result = null;
			if (lastCollection != null) {
				result = new ArrayList((ICollection)lastCollection);
			}
			if (result == null || result.Count == 0) {
				result = this.ResolveUsingFullName(start, fullName);
			}
			return result;
		}

		public IMethodElement FindRealization(IMethodPrototypeElement prototype) {
			if (prototype == null) {
				return null;
			}
			return null;
		}

		/// <summary>
		/// An unqualified attribute is looked up from the attribute's own position. A qualified one
		/// is looked up inside whatever the qualifier resolves to.
		/// </summary>
		private ITypeElement FindAttributeDeclaration(IAttributeElement attribute, string name) {
			IElementCollection list = null;
			IExpression qualifier = attribute.Qualifier;
			if (qualifier == null) {
				list = this.FindDeclarations(attribute, null, name);
				if (list == null || list.Count == 0) {
					return null;
				}
			}
			else {
				IElementCollection qualifierDeclarations = this.FindDeclarationForExpression(qualifier);
				list = this.FindDeclarationsInContext(qualifierDeclarations, qualifier, name);
				if (list == null || list.Count == 0) {
					return null;
				}
			}
			return this.GetAttributeDeclaration(list);
		}

		private ITypeElement GetAttributeDeclaration(IElementCollection coll) {
			if (coll == null || coll.Count == 0) {
				return null;
			}
			// Only the first candidate is checked. If it is not a type deriving from
			// System.Attribute, this lookup fails even when later candidates would qualify.
			ITypeElement result = coll[0] as ITypeElement;
			if (result == null || !result.Is("System.Attribute")) {
				return null;
			}
			return result;
		}

		/// <summary>
		/// Three name forms are tried in order, and the first hit wins. They are the name as
		/// written, the name with the suffix appended if absent, and the name with the suffix
		/// always appended. A form equal to the bare name is not looked up again.
		/// </summary>
		public IElement FindAttributeDeclaration(IElement element) {
			if (element == null || !(element is IAttributeElement)) {
				return null;
			}
			IAttributeElement attribute = (IAttributeElement)element;
			string attributeName = this.FormAttributeName(attribute, AttributeSyffixAppendOptions.DoNotAppend);
			ITypeElement result = this.FindAttributeDeclaration(attribute, attributeName);
			if (result != null) {
				return result;
			}
			string attributeSyffixed = this.FormAttributeName(attribute, AttributeSyffixAppendOptions.AppendIfAbsent);
			if (attributeSyffixed != attributeName) {
				result = this.FindAttributeDeclaration(attribute, attributeSyffixed);
				if (result != null) {
					return result;
				}
			}
			string attributeSyffixedForced = this.FormAttributeName(attribute, AttributeSyffixAppendOptions.Always);
			if (attributeSyffixedForced == attributeName) {
				return null;
			}
			return this.FindAttributeDeclaration(attribute, attributeSyffixedForced);
		}

		public IElementCollection FilterMembers(IElementCollection members, IExpressionCollection arguments) {
			return this.FilterMembers(members, arguments, true);
		}

		/// <summary>
		/// Without implicit pointers, the operand's type is always wrapped by
		/// CreateTypeReferenceExpression(resultType, true, false). With them, only value types are
		/// wrapped and reference types come back as resolved.
		/// </summary>
		public IElement Resolve(IAddressOfExpression expression) {
			if (expression == null) {
				return null;
			}
			IExpression source = expression.Expression;
			if (source == null) {
				return null;
			}
			IElement type = source.Resolve(this);
			IElement resultType = this.ResolveElementType(type);
			ILanguageService service = this.ParserServices.LanguageService;
			if (!service.SupportsImplicitPointers()) {
				return LiteModelUtils.CreateTypeReferenceExpression(resultType, true, false);
			}
			if (DefaultValueGenerator.IsValueType(resultType as ITypeElement)) {
				return LiteModelUtils.CreateTypeReferenceExpression(resultType, true, false);
			}
			return resultType;
		}

		/// <summary>
		/// An implicitly typed array such as `new[] { 1, 2 }` marks an element type but carries no
		/// base type.
		/// </summary>
		private bool IsImplicitArrayType(ITypeReferenceExpression typeRef) {
			if (typeRef == null) {
				return false;
			}
			return typeRef.HasElementType && typeRef.BaseType == null;
		}

		/// <summary>
		/// The element type is the best common type of the initializers, so `new[] { 1, 2 }` gives
		/// an int array. No initializer or no common type gives null.
		/// </summary>
		private IElement ResolveImplicitArrayType(IArrayCreateExpression expression) {
			if (expression == null) {
				return null;
			}
			IArrayInitializerExpression init = expression.Initializer;
			if (init == null) {
				return null;
			}
			IExpressionCollection inits = init.Initializers;
			TypeInference inference = new TypeInference();
			ITypeReferenceExpression refExpr = inference.InferBestCommonType(inits);
			if (refExpr == null) {
				return null;
			}
			ITypeElement type = this.ResolveType(refExpr) as ITypeElement;
			return this.CreateArrayType(expression, type);
		}

		private IElement CreateArrayType(IArrayCreateExpression expression, ITypeElement type) {
			if (type == null) {
				return null;
			}
			// The rank is the number of dimension expressions and defaults to 1, so `new int[2,
			// 3]` has rank 2.
			int dimension = 1;
			IExpressionCollection dimensions = expression.Dimensions;
			if (dimensions != null && dimensions.Count > 0) {
				dimension = dimensions.Count;
			}
			return LiteModelUtils.CreateArrayType(type, dimension);
		}

		public IElement Resolve(IArrayCreateExpression expression) {
			if (expression == null) {
				return null;
			}
			IExpression baseType = expression.BaseType;
			if (baseType == null) {
				return null;
			}
			if (baseType is ITypeReferenceExpression) {
				ITypeReferenceExpression typeRef = (ITypeReferenceExpression)baseType;
				// A base type that already carries array or nullable information describes the
				// result itself and is returned as is.
				if (typeRef.HasElementType || typeRef.IsNullable) {
					if (this.IsImplicitArrayType(typeRef)) {
						return this.ResolveImplicitArrayType(expression);
					}
					return typeRef;
				}
			}
			ITypeElement type = baseType.Resolve(this) as ITypeElement;
			return this.CreateArrayType(expression, type);
		}

		public IElement Resolve(IArgumentDirectionExpression expression) {
			if (expression == null) {
				return null;
			}
			IExpression source = expression.Expression;
			if (source == null) {
				return null;
			}
			IElement element = source.Resolve(this);
			return this.ResolveElementType(element);
		}

		public IElement Resolve(IAssignmentExpression expression) {
			if (expression == null) {
				return null;
			}
			IExpression source = expression.LeftSide;
			if (source == null) {
				return null;
			}
			IElement element = source.Resolve(this);
			return this.ResolveElementType(element);
		}

		public IElement Resolve(ICheckedExpression expression) {
			if (expression == null) {
				return null;
			}
			IExpression source = expression.Expression;
			if (source == null) {
				return null;
			}
			IElement element = source.Resolve(this);
			return this.ResolveElementType(element);
		}

		public IElement Resolve(IDefaultValueExpression expression) {
			if (expression == null) {
				return null;
			}
			ITypeReferenceExpression typeRef = expression.TypeReference;
			if (typeRef == null) {
				return null;
			}
			IElement type = typeRef.Resolve(this);
			return this.ResolveElementType(type);
		}

		public IElement Resolve(IArrayInitializerExpression expression) {
			return null;
		}

		public IElement Resolve(IAnonymousMethodExpression expression) {
			return this.ResolveLambdaType(expression);
		}

		public IElement Resolve(ILambdaExpression expression) {
			return this.ResolveLambdaType(expression);
		}

		public IElement Resolve(IConditionalExpression expression) {
			if (expression == null) {
				return null;
			}
			IExpression trueExpr = expression.TrueExpression;
			IElement trueType = null;
			if (trueExpr != null) {
				trueType = trueExpr.Resolve(this);
			}

			IExpression falseExpr = expression.FalseExpression;
			IElement falseType = null;
			if (falseExpr != null) {
				falseType = falseExpr.Resolve(this);
			}

			if (trueType == null) {
				return this.ResolveElementType(falseType);
			}
			if (falseType == null) {
				return this.ResolveElementType(trueType);
			}

			return this.ResolveElementType(trueType);
		}

		public IElement Resolve(IUncheckedExpression expression) {
			if (expression == null) {
				return null;
			}
			IExpression source = expression.Expression;
			if (source == null) {
				return null;
			}
			IElement element = source.Resolve(this);
			return this.ResolveElementType(element);
		}

		public IElement Resolve(ILogicalInversionExpression expression) {
			if (expression == null) {
				return null;
			}
			// A user-defined operator is tried first. Otherwise the operand's type is used, and
			// bool only when there is no operand.
			IElement inverseOperatorType = this.ResolveUnaryOperatorExpression(expression);
			if (inverseOperatorType != null) {
				return inverseOperatorType;
			}
			IExpression source = expression.Expression;
			if (source == null) {
				return this.Resolve(expression, PrimitiveType.Bool);
			}
			return source.Resolve(this);
		}

		public IElement Resolve(ILogicalOperationExpression expression) {
			if (expression == null) {
				return null;
			}
			// Without an operator overload the left operand's type is used, so `a & b` on ints
			// gives int.
			IElement operatorType = this.ResolveBinaryOperatorExpression(expression);
			if (operatorType != null) {
				return operatorType;
			}
			IExpression source = expression.LeftSide;
			if (source == null) {
				return this.Resolve(expression, PrimitiveType.Bool);
			}
			return source.Resolve(this);
		}

		public IElement Resolve(IRelationalOperationExpression expression) {
			if (expression == null) {
				return null;
			}
			// Without an operator overload, relational operations are always bool.
			IElement operatorType = this.ResolveBinaryOperatorExpression(expression);
			if (operatorType != null) {
				return operatorType;
			}
			return this.Resolve(expression, PrimitiveType.Bool);
		}

		public IElement Resolve(IParenthesizedExpression expression) {
			if (expression == null) {
				return null;
			}
			IExpression source = expression.Expression;
			if (source == null) {
				return null;
			}
			IElement element = this.ResolveExpression(source);
			return this.ResolveElementType(element);
		}

		/// <summary>
		/// A named initializer such as `X = 1` takes its value's type. A projection initializer
		/// such as `p.Y` takes the expression's type and its Name.
		/// </summary>
		private LiteMemberElement GetAnonymousTypeMember(IExpression expression) {
			if (expression == null) {
				return null;
			}
			string name = expression.Name;
			IElement type = null;
			IMemberInitializerExpression mie = expression as IMemberInitializerExpression;
			if (mie != null) {
				IExpression value = mie.Value;
				if (value != null) {
					type = this.ResolveExpression(value);
				}
			}
			else {
				type = this.ResolveExpression(expression);
			}
			LiteTypeReferenceExpression r = LiteModelUtils.CreateTypeReferenceExpression(type) as LiteTypeReferenceExpression;
			LiteTypeReferenceExpressionWrapper wrapper = new LiteTypeReferenceExpressionWrapper(r);
			// The wrapper keeps the type already computed, so the property's type is not looked up
			// from the reference again.
			wrapper.ResolvedType = type;
			return new LitePropertyElement(name, wrapper);
		}

		private IElement GetParentForObjectInitializer(IObjectInitializerExpression init) {
			if (init == null) {
				return null;
			}

			// Anonymous types created inside a query are parented to the enclosing query
			// expression, otherwise to the initializer.
			IElement queryParent = init.GetParent(LanguageElementType.QueryExpression);
			if (queryParent != null) {
				return queryParent;
			}

			return init;
		}

		/// <summary>
		/// One property is added per non-null initializer, in source order. Duplicate names are not
		/// merged.
		/// </summary>
		private IElement ResolveAnonymousType(IObjectInitializerExpression init) {
			if (init == null) {
				return null;
			}
			LiteAnonymousTypeElement result = new LiteAnonymousTypeElement();
			IElement parent = this.GetParentForObjectInitializer(init);
			result.SetParent(parent);
			IExpressionCollection coll = init.Initializers;
			// Initializers is read without a null check, so a null collection would throw here.
			int count = coll.Count;
			for (int i = 0; i < count; ++i) {
				IExpression current = coll[i];
				if (current == null) {
					continue;
				}
				LiteMemberElement member = this.GetAnonymousTypeMember(current);
				if (member == null) {
					continue;
				}
				result.AddMember(member);
			}
			return result;
		}
	}
}
