namespace DevExpress.SolriNex.StructuralParser {
	using System;
	using System.Collections;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Security.Permissions;
	using DevExpress.SolriNex.Common;
	using DevExpress.SolriNex.StructuralParser.CodeAnalysis;

	public partial class SourceTreeResolver : ISourceTreeResolver {
		/// <summary>
		/// Returns null when there is no active project, the project has no root namespace, or the
		/// root namespace cannot be found.
		/// </summary>
		private IElementCollection FindExtensionMethodsInRootNamespace(IProjectElement activeProject, IExpression element, IExpressionCollection arguments, bool isCaseSensitive) {
			if (element == null)
				return null;
			IElementCollection rootNamespaceTypes = null;
			if (activeProject != null) {
				string rootNamespaceName = activeProject.RootNamespace;
				if (rootNamespaceName == null)
					return null;
				IElement rootNamespace = activeProject.FindElementByFullName(rootNamespaceName);
				if (rootNamespace == null)
					return null;
				rootNamespaceTypes = ElementCollector.CollectElements(rootNamespace.Children, ElementFilters.Type);
			}
			if (rootNamespaceTypes != null) {
				IElementCollection extensionMethods = FindExtensionMethods(rootNamespaceTypes, element, arguments, isCaseSensitive);
				return FilterExtensionMethods(extensionMethods, element, arguments, true);
			}
			return null;
		}
		/// <summary>
		/// With an active project, the project's root symbols are searched. Without one, only the
		/// types declared directly in the element's first file are searched.
		/// </summary>
		private IElementCollection FindExtensionMethodsInDefaultNamespace(IProjectElement activeProject, IExpression element, IExpressionCollection arguments, bool isCaseSensitive) {
			if (element == null)
				return null;
			IElementCollection projectSymbols = null;
			if (activeProject != null) {
				ProjectSourceModelCache projectModel = activeProject.SourceModel as ProjectSourceModelCache;
				IElementCollection rootProjectSymbols = projectModel.RootProjectSymbols;
				projectSymbols = ElementCollector.CollectElements(rootProjectSymbols, ElementFilters.Type);
			}
			else {
				ISourceFile file = element.FirstFile;
				if (file != null) {
					projectSymbols = ElementCollector.CollectElements(file.Children, ElementFilters.Type);
				}
			}
			if (projectSymbols != null) {
				IElementCollection extensionMethods = FindExtensionMethods(projectSymbols, element, arguments, isCaseSensitive);
				return FilterExtensionMethods(extensionMethods, element, arguments, true);
			}
			return null;
		}
		/// <summary>
		/// Tries the import relative to each enclosing namespace, innermost first. Inside namespace
		/// A.B, import C is tried as A.B.C and then A.C. The first non-empty filtered result wins.
		/// </summary>
		private IElementCollection FindExtensionMethodsInParentReferencedNamespaces(IProjectElement project, IExpression element, IExpressionCollection arguments, string import, string name, bool isCaseSensitive) {
			for (INamespaceElement parent = GetParentNamespace(element); parent != null; parent = parent.Parent as INamespaceElement) {
				string parentFullName = parent.FullName;
				string fullName = GetFullName(new string[] {parentFullName, import});
				IElementCollection extensionMethods = project.FindExtensionMethods(fullName, name, isCaseSensitive);
				if (extensionMethods == null || extensionMethods.Count == 0)
					continue;
				extensionMethods = FilterExtensionMethods(extensionMethods, element, arguments, true);
				if (extensionMethods != null && extensionMethods.Count > 0) {
					return extensionMethods;
				}
			}
			return null;
		}
		/// <summary>
		/// Searches each namespace imported by the element's first file in file order. Each import
		/// is tried as written and then relative to the enclosing namespaces. The first import that
		/// yields matching methods ends the search.
		/// </summary>
		private IElementCollection FindExtensionMethodsInReferencedNamespaces(IProjectElement activeProject, IExpression element, IExpressionCollection arguments, bool isCaseSensitive) {
			if (element == null)
				return null;
			if (activeProject == null)
				return null;
			ISourceFile file = element.FirstFile;
			if (activeProject == null || file == null)
				return null;
			StringCollection namespaceImports = GetFileImportedNamespaces(activeProject, file);
			if (namespaceImports == null || namespaceImports.Count == 0)
				return null;
			IElementCollection extensionMethods = null;
			string name = LiteModelUtils.GetSignaturePart(element, false);
			foreach (string import in namespaceImports) {
				extensionMethods = activeProject.FindExtensionMethods(import, name, isCaseSensitive);
				if (extensionMethods != null && extensionMethods.Count != 0) {
					extensionMethods = FilterExtensionMethods(extensionMethods, element, arguments, true);
					if (extensionMethods != null && extensionMethods.Count > 0) {
						return extensionMethods;
					}
				}
				extensionMethods = FindExtensionMethodsInParentReferencedNamespaces(activeProject, element, arguments, import, name, isCaseSensitive);
				if (extensionMethods != null && extensionMethods.Count > 0) {
					return extensionMethods;
				}
			}
            return null;
		}
		private IElementCollection GetExtensionMethods(IElementCollection types, IExpression element, IExpressionCollection arguments, bool isCaseSensitive) {
			int typesCount = types.Count;
			IElementCollection result = new IElementCollection();
			for (int i = 0; i < typesCount; i++) {
				ITypeElement type = types[i] as ITypeElement;
				if (type != null) {
					ITypeElement typeDeclaration = GetTypeElementDeclaration(type);
					if (CanContainExtensionMethods(typeDeclaration)) {
						CompleteElementIfNeeded(typeDeclaration);
						IElementCollection methods = FindExtensionMethods(typeDeclaration, element, isCaseSensitive);
						if (methods != null) {
							result.AddRange(methods);
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Builds the call arguments as seen by the extension method: the receiver (the source of
		/// the member reference) comes first, as the "this" parameter, followed by the explicit
		/// arguments. Returns null for an element that has no source.
		/// </summary>
		private IExpressionCollection GetExtensionMethodArguments(IElement element, IExpressionCollection arguments) {
			if (element == null)
				return null;
			IWithSource memberReferenceElement = element as IWithSource;
			if (memberReferenceElement == null)
				return null;
			IExpression source = memberReferenceElement.Source;
			LiteExpressionCollection extArguments = new LiteExpressionCollection();
			if (source != null) {
				extArguments.Add(source);
			}
			if (arguments != null)
				extArguments.AddRange(arguments);
			return extArguments;
		}
		private string GetLanguageID(IElement element) {
			ILanguageService service = ParserServices.LanguageService;
			return service.GetLanguageID(element);
		}
		private IElementCollection FindExtensionMethods(ITypeElement type, IElement element, bool isCaseSensitive) {
			if (type == null || element == null)
				return null;
			string name = LiteModelUtils.GetSignaturePart(element);
			bool hasGenericNameSeparator = LiteModelUtils.HasGenericNameSeparator(name);
			IElementCollection members = LiteModelUtils.FindMembers(type, name, isCaseSensitive, hasGenericNameSeparator);
			if (members == null)
				return null;
			IElementCollection extensionMethods = new IElementCollection();
			int membersCount = members.Count;
			for (int j = 0; j < membersCount; j++) {
				IMethodElement mtd = members[j] as IMethodElement;
				if (mtd != null && mtd.IsExtensionMethod()) {
					extensionMethods.Add(mtd);
				}
			}
			return extensionMethods;
		}
		/// <summary>
		/// Generic extension methods are activated against the receiver-prefixed arguments before
		/// overload filtering, so type parameters are inferred from the receiver too. Returns null
		/// rather than an empty collection when nothing matches.
		/// </summary>
		private IElementCollection FilterExtensionMethods(IElementCollection methods, IElement element, IExpressionCollection arguments, bool filterByArguments) {
			if (methods == null || methods.Count == 0 || element == null)
				return null;
			IExpression expression = element as IExpression;
			IExpressionCollection extArguments = GetExtensionMethodArguments(element, arguments);
			if (methods != null && methods.Count > 0) {
				methods = GenericElementActivator.ActivateGenericElements(this, methods, expression, extArguments);
			}
			if (methods != null && methods.Count > 0) {
				return FilterMembers(methods, extArguments, filterByArguments, false, true);
			}
			return null;
		}
		private IElementCollection FindExtensionMethods(INamespaceElement nameSpace, IExpression element, IExpressionCollection arguments, bool isCaseSensitive) {
			if (nameSpace == null)
				return null;
			ITypeElementCollection allTypes = nameSpace.Types;
			IElementCollection types = new IElementCollection();
			types.AddRange(allTypes);
			return FindExtensionMethods(types, element, arguments, isCaseSensitive);
		}
		/// <summary>
		/// An empty result is turned into null, so callers only need a null check.
		/// </summary>
		private IElementCollection FindExtensionMethods(IElementCollection types, IExpression element, IExpressionCollection arguments, bool isCaseSensitive) {
			if (types == null)
				return null;
			IElementCollection extensionMethods = GetExtensionMethods(types, element, arguments, isCaseSensitive);
			if (extensionMethods != null && extensionMethods.Count > 0) {
				return extensionMethods;
			}
			return null;
		}
		/// <summary>
		/// Only modules and static types are searched for extension methods.
		/// </summary>
		private bool CanContainExtensionMethods(ITypeElement type) {
			return type != null && ((type is IModuleElement) || type.IsStatic);
		}
		/// <summary>
		/// Depth-first search through the base types. The first type whose matching members survive
		/// filtering wins, so the order of the bases decides the result. The types table is shared
		/// across the recursion and records each visited type, so a type reached through several
		/// paths (or a cycle) is searched once. Interfaces are skipped unless canCheckInterfaces is
		/// set.
		/// </summary>
		private IElementCollection FindMethodDeclarationsInBaseTypes(Hashtable types, IExpression element, ITypeElement type, string name, IExpressionCollection arguments, bool filterByArguments, bool canCheckInterfaces) {
			if (type == null || name == null)
				return null;
			ITypeElement[] inheritedTypes = ResolveBaseTypes(type);
			if (inheritedTypes == null)
				return null;
			int count = inheritedTypes.Length;
			for (int i = 0; i < count; i++) {
				ITypeElement inhType = inheritedTypes[i];
				if (!canCheckInterfaces && inhType is IInterfaceElement) {
					continue;
				}
				if (types.ContainsKey(inhType)) {
					continue;
				}
				types.Add(inhType, inhType);
				IElementCollection members = FindMembers(inhType, element, name);
				if (members != null && members.Count > 0) {
					IElementCollection methods = GetMemberDeclarationsList(members);
					IElementCollection declarations = FilterMembers(methods, arguments, filterByArguments);
					if (declarations != null && declarations.Count > 0) {
						return declarations;
					}
				}
				IElementCollection subDeclarations = FindMethodDeclarationsInBaseTypes(types, element, inhType, name, arguments, filterByArguments, canCheckInterfaces);
				if (subDeclarations != null && subDeclarations.Count > 0) {
					return subDeclarations;
				}
			}
			return null;
		}
		/// <summary>
		/// Declarations from implicit variables are added first, then elements that have
		/// parameters. Both go through the same hashtable, which AddRange presumably uses to skip
		/// duplicates.
		/// </summary>
		private IElementCollection GetMemberDeclarationsList(IElementCollection elements) {
			IElementCollection declarations = new IElementCollection();
			Hashtable ht = new Hashtable();
			IElementCollection implicitVars = GetMembersFromImplicitVariables(elements);
			if (implicitVars != null)
				AddRange(declarations, ht, implicitVars);
			ElementTypeFilter tf = new ElementTypeFilter(typeof(IWithParameters));
			IElementCollection methods = tf.Apply(elements);
			AddRange(declarations, ht, methods);
			return declarations;
		}
		private IElement ResolveLambdaType(IAnonymousMethodExpression expression) {
			LambdaExpressionInference li = new LambdaExpressionInference(this);
			LambdaInferenceResult result = li.Resolve(expression);
			return ResolveType(result.LambdaType);
		}
		private LambdaInferenceResult ResolveLambdaExpression(IAnonymousMethodExpression expression) {
			LambdaExpressionInference li = new LambdaExpressionInference(this);
			return li.Resolve(expression);
		}
		/// <summary>
		/// Bitwise and/or are excluded first. They may be classed as logical operations, but on
		/// integers their result is not boolean.
		/// </summary>
		private bool IsBooleanBinaryOperatorExpression(IBinaryOperatorExpression expression) {
			if (expression.BinaryOperator == BinaryOperatorType.BitwiseAnd)
				return false;
			if (expression.BinaryOperator == BinaryOperatorType.BitwiseOr)
				return false;
			return expression is IRelationalOperationExpression || expression is ILogicalOperationExpression;
		}
		private bool IsPrimitiveExpression(IExpression expr) {
			return (expr as IPrimitiveExpression) != null;
		}
		/// <summary>
		/// Result type when both operands are literals. A boolean operator gives Boolean. Otherwise
		/// any string operand gives String and any char operand gives Char, checked in that order.
		/// Two integer literals take the language service's promoted type, or Object if there is no
		/// service; SByte is then reported as Byte. Any other pairing returns null, so the caller
		/// goes on to the general path.
		/// </summary>
		private IElement ResolvePrimitivesBinaryOperator(IBinaryOperatorExpression expression, IExpression left, IExpression right) {
			if (IsBooleanBinaryOperatorExpression(expression)) {
				return Resolve(expression, PrimitiveType.Boolean);
			}
			IPrimitiveExpression leftPrimitive = (IPrimitiveExpression)left;
			IPrimitiveExpression rightPrimitive = (IPrimitiveExpression)right;
			if (leftPrimitive.Value is string || rightPrimitive.Value is string) {
				return Resolve(expression, PrimitiveType.String);
			}
			if (leftPrimitive.Value is char || rightPrimitive.Value is char) {
				return Resolve(expression, PrimitiveType.Char);
			}
			if (PrimitiveTypeUtils.IsIntegerType(leftPrimitive.PrimitiveType) && PrimitiveTypeUtils.IsIntegerType(rightPrimitive.PrimitiveType)) {
				PrimitiveType type = PrimitiveType.Object;
				ILanguageService service = ParserServices.LanguageService;
				if (service != null) {
					type = service.GetBinaryOperatorType(leftPrimitive.PrimitiveType, rightPrimitive.PrimitiveType);
				}
				if (type == PrimitiveType.SByte)
					type = PrimitiveType.Byte;
				return Resolve(expression, type);
			}
			return null;
		}
		/// <summary>
		/// Order of attempts: both-literal shortcut, user or built-in operator lookup, nullable
		/// with ??, enums, boolean operators, then integer literal against a non-literal. Anything
		/// still unresolved goes to ChooseAppropriateType.
		/// </summary>
		private IElement ResolveBinaryOperatorExpression(IBinaryOperatorExpression expression) {
			if (expression == null)
				return null;
			IExpression left = expression.LeftSide;
			IExpression right = expression.RightSide;
			bool isLeftPrimitive = IsPrimitiveExpression(left);
			bool isRightPrimitive = IsPrimitiveExpression(right);
			if(isLeftPrimitive && isRightPrimitive) {
				IElement type = ResolvePrimitivesBinaryOperator(expression, left, right);
				if(type != null) {
					return type;
				}
			}
			IElement leftType = left != null ? ResolveElementType(left.Resolve(this)) : null;
			IElement rightType = right != null ? ResolveElementType(right.Resolve(this)) : null;
			OperatorResolver resolver = new OperatorResolver(this);
			IElement op = resolver.ResolveBinaryOperator(expression, leftType, rightType);
			if (op != null)
				return op;
			ITypeReferenceExpression leftReference = leftType as ITypeReferenceExpression;
			ITypeReferenceExpression rightReference = rightType as ITypeReferenceExpression;
			// For "a ?? b" where a is nullable, the underlying type of a is returned when it is
			// the same element as the right side's type.
			if (leftReference != null && leftReference.IsNullable && expression is INullCoalescingExpression && rightReference == null) {
				IElement leftResolvedType = FindFirstDeclaration(leftReference.Source);
				if (leftResolvedType == rightType) {
					return leftResolvedType;
				}
			}
			if (leftType is IEnumerationElement || rightType is IEnumerationElement) {
				return TypeComparer.ResolveBinaryOperatorWithEnumsType(this, expression.BinaryOperator, left, right);
			}
			if (IsBooleanBinaryOperatorExpression(expression)) {
				return Resolve(expression, PrimitiveType.Boolean);
			}
			// An integer literal mixed with a non-literal takes the non-literal's type. For
			// example, x + 1 has the type of x. Both blocks below hold only when the other side
			// resolved.
			if(isLeftPrimitive && !isRightPrimitive) {
				if(rightType != null) {
					IPrimitiveExpression primitive = (IPrimitiveExpression)left;
					if(PrimitiveTypeUtils.IsIntegerType(primitive.PrimitiveType)){
						return rightType;
					}
				}
			}
			if(!isLeftPrimitive && isRightPrimitive) {
				if(leftType != null) {
					IPrimitiveExpression primitive = (IPrimitiveExpression)right;
					if(PrimitiveTypeUtils.IsIntegerType(primitive.PrimitiveType)){
						return leftType;
					}
				}
			}
			return ChooseAppropriateType(expression, left, right, leftType, rightType);
		}
		private IElement ResolveUnaryOperatorExpression(IUnaryOperatorExpression expression) {
			IElement exprType = ResolveExpression(expression);
			IElement type = ResolveElementType(exprType);
			return ResolveUnaryOperatorExpression(expression, type);
		}
		private IElement ResolveUnaryOperatorExpression(IUnaryOperatorExpression expression, IElement type) {
			OperatorResolver resolver = new OperatorResolver(this);
			IElement op = resolver.ResolveUnaryOperator(expression, type);
			return op;
		}
		private IElement ResolveLanguagePointerType(IExpression expression, IElement resolved) {
			IProjectElement project = GetProject(expression);
			ILanguageService service = ParserServices.LanguageService;
			// Applies when the language has no implicit pointers and the value is System.String.
			// Projects with native compile options get a char pointer reference; other projects
			// get a pointer to the resolved string type.
			if (!service.SupportsImplicitPointers() && IsSystemString(resolved)) {
				if (project != null && project.HasNativeCompileOptions) {
					return LiteModelUtils.CreateTypeReferenceExpression(expression, STR_Char, true, false);
				}
				return LiteModelUtils.CreateTypeReferenceExpression(resolved, true);
			}
			return resolved;
		}
		private bool IsImplicitVariable(IElement element) {
			if (element == null)
				return false;
			ILocalDeclaration localDeclaration = element as ILocalDeclaration;
			if (localDeclaration == null)
				return false;
			return localDeclaration.IsImplicit && localDeclaration.IsReturnedValue;
		}
		private bool CheckBaseMemberVirtualModifier(IMemberElement target) {
			ILanguageService service = ParserServices.LanguageService;
			bool result = service.CheckBaseMemberVirtualModifier();
			return result && target.IsVirtual;
		}
		#region Caches
		#region Resolve counter
		/// <summary>
		/// Opens a resolve session. Calls nest: only the first call (counter going from 0 to 1)
		/// creates fresh caches, so nested calls share the outer call's caches. Each call must be
		/// paired with EndResolve.
		/// </summary>
		public void BeginResolve() {
			lock(this) {
				_ResolveCounter++;
				if (_ResolveCounter == 1) {
					_BaseTypesCache = new Hashtable();
					_ImplicitElements = new Hashtable();
					_LocalDeclarationCaches = new Hashtable();
					_DeclarationsCache = new ResolverDeclarationsCache();
					_ActiveProject = null;
					// The full-name cache has its own lock besides the lock on this object, so
					// code that takes only that lock sees either the old table or the new one.
					lock(_FullNameCacheLock) {
						_FullNameCache = new Hashtable();
					}
				}
			}
		}
		/// <summary>
		/// Closes a resolve session. The caches are cleared and dropped only when the outermost
		/// session ends. The counter is clamped at zero, so an unpaired extra call does not leave
		/// it negative.
		/// </summary>
		public void EndResolve() {
			lock(this) {
				_ResolveCounter--;
				if (_ResolveCounter <= 0) {
					_ResolveCounter = 0;
					_ActiveProject = null;
					if (_BaseTypesCache != null)
						_BaseTypesCache.Clear();
					_BaseTypesCache = null;
					if (_LocalDeclarationCaches != null)
						_LocalDeclarationCaches.Clear();
					_LocalDeclarationCaches = null;
					if (_DeclarationsCache != null)
						_DeclarationsCache.Clear();
					_DeclarationsCache = null;
					if (_ImplicitElements != null)
						_ImplicitElements.Clear();
					_ImplicitElements = null;
					// The same lock as in BeginResolve, so clearing and nulling the full-name
					// cache cannot interleave with code that holds that lock.
					lock(_FullNameCacheLock) {
						if (_FullNameCache != null)
							_FullNameCache.Clear();
						_FullNameCache = null;
					}
				}
			}
		}
		#endregion
		#endregion
		public IElement FindTypeOrNamespace(IElement element) {
			if (element == null)
				return null;
			return FindTypeOrNamespace(element, LiteModelUtils.GetSignaturePart(element));
		}
		public ITypeElement FindParentType(IElement element) {
			if (element == null)
				return null;
			ITypeElement rawParentType = GetParentTypeForElement(element);
			if (rawParentType == null)
				return null;
			// If the raw parent type is itself an ancestor of the element, the search moves one
			// level out.
			if (LiteModelUtils.IsAncestorForType(rawParentType, element))
				return FindParentType(rawParentType);
			// Lite elements and activated generics are returned as they are; looking them up again
			// by full name would lose that form.
			if (rawParentType is LiteElement || rawParentType.IsActivatedGeneric)
				return rawParentType;
			// Prefers the declaration registered under the same full name, falling back to the raw
			// type when none is found.
			ITypeElement parentType = FindElementByFullName(element, rawParentType.FullName) as ITypeElement;
			if (parentType == null)
				return rawParentType;
			return parentType;
		}
		public IFieldElement FindPrototype(IBaseVariable variable) {
			if (variable == null)
				return null;
			IBaseVariable[] prototypes = FindPrototypes(variable);
			if (prototypes == null || prototypes.Length == 0)
				return null;
			return prototypes[0] as IFieldElement;
		}
		public IFieldElement[] FindPrototypes(IBaseVariable variable) {
			if (variable == null)
				return null;
			// A qualified variable is searched among the children of the qualifier's declaration.
			// An unqualified field is searched in the project's namespaces.
			if (variable.NameQualifier != null) {
				IElement declaration = FindFirstDeclaration(variable.NameQualifier);
				if (declaration == null)
					return null;
				string signature = LiteModelUtils.GetSignaturePart(variable, true, false);
				IElementCollection fields = LiteModelUtils.FindElements(declaration.Children, signature);
				if (fields == null || fields.Count == 0)
					return null;
				return (IFieldElement[])fields.ToArray(typeof (IFieldElement));
			}
			IFieldElement field = variable as IFieldElement;
			if (field == null)
				return null;
			IMemberElement[] prototypes = FindMemberPrototypesInProject(field);
			if(prototypes != null) {
				return Array.ConvertAll<IMemberElement, IFieldElement>(prototypes, delegate(IMemberElement input) { return input as IFieldElement; });
			}
			return null;
		}
		[ EditorBrowsable(EditorBrowsableState.Never) ]
			public IElement FindAccessorPrototype(IMethodElement method) {
			if (method == null)
				return null;
			// Property accessors are their own prototypes.
			if (method.ElementType == LanguageElementType.PropertyAccessorGet || method.ElementType == LanguageElementType.PropertyAccessorSet)
				return (IMethodPrototypeElement)method;
			if (method.NameQualifier == null)
				return null;
			IElement declaration = FindFirstDeclaration(method.NameQualifier);
			if (declaration == null || !(declaration is IPropertyElement))
				return null;
			IPropertyElement property = (IPropertyElement)declaration;
			// Case-sensitive compare. Any name other than "get" is taken as the setter.
			if (string.Compare(method.Name, "get", false) == 0) {
				return property.GetMethod;
			}
			else {
				return property.SetMethod;
			}
		}
		public IMethodPrototypeElement FindPrototype(IMethodElement method) {
			IMethodPrototypeElement[] prototypes = FindPrototypes(method);
			return FindMostCompletePrototype(prototypes);
		}
		/// <summary>
		/// Sorts the array in place by optional-parameter count and returns the last element, which
		/// under that comparer's order is taken as the most complete prototype.
		/// </summary>
		private IMethodPrototypeElement FindMostCompletePrototype(IMethodPrototypeElement[] prototypes) {
			if (prototypes == null || prototypes.Length == 0)
				return null;
			int count = prototypes.Length;
			Array.Sort(prototypes, OptionalParametersCountComparer.Default);
			return prototypes[count - 1];
		}
		/// <summary>
		/// A null method gives an empty array, while failed lookups give null. Callers need to
		/// handle both.
		/// </summary>
		public IMethodPrototypeElement[] FindPrototypes(IMethodElement method) {
			if (method == null)
				return new IMethodPrototypeElement[0];
			if (method.NameQualifier != null) {
				IElement declaration = FindFirstDeclaration(method.NameQualifier);
				if (declaration == null)
					return null;
				IElementCollection members = LiteModelUtils.FindElements(declaration.Children, LiteModelUtils.GetSignaturePart(method, true, false));
				if (members == null || members.Count == 0)
					return null;
				ElementTypeFilter tf = new ElementTypeFilter(LanguageElementType.Method);
				members = tf.Apply(members);
				IMethodPrototypeElement mtd = FindMatchingMember(members, method) as IMethodPrototypeElement;
				return new IMethodPrototypeElement[] { mtd };
			}
			else if(method.Parent is ITypeElement) {
				if(method is IMethodPrototypeElement) {
					return new IMethodPrototypeElement[] { (IMethodPrototypeElement)method };
				}
			}
			else {
				IMemberElement[] methods = FindMemberPrototypesInProject(method);
				if(methods != null) {
					return Array.ConvertAll<IMemberElement, IMethodPrototypeElement>(methods, delegate(IMemberElement input) { return input as IMethodPrototypeElement; });
				}
			}
			return null;
		}
		/// <summary>
		/// Search order: the current namespace, then the parent namespaces, then the default
		/// namespace. The first non-empty result wins.
		/// </summary>
		private IMemberElement[] FindMemberPrototypesInProject(IMemberElement member) {
			IMemberElement[] prototypes = FindPrototypesInCurrentNamespace(member);
			if(prototypes != null && prototypes.Length > 0) {
				return prototypes;
			}
			prototypes = FindPrototypesInParentNamespaces(member);
			if(prototypes != null && prototypes.Length > 0) {
				return prototypes;
			}
			prototypes = FindPrototypesInDefaultNamespace(member);
			if(prototypes != null && prototypes.Length > 0) {
				return prototypes;
			}
			return null;
		}
		public bool IsImplicitVariableReference(IElement reference) {
			if (reference == null)
				return false;
			IElement declaration = FindLocalDeclaration(reference, LiteModelUtils.GetSignaturePart(reference));
			if (declaration == null)
				return false;
			if (!(declaration is IVariableDeclarationStatement))
				return false;
			IVariableDeclarationStatement local = (IVariableDeclarationStatement)declaration;
			if (!DeclarationTester.IsSuitableForLocalReference(local, reference))
				return false;
			return local.IsImplicit && local.IsReturnedValue;
		}
		public bool IsAttributeMemberAssignment(IExpression expression) {
			return IsAttributeAssignmentLeft(expression) || IsAttributeInitializerLeft(expression);
		}
		/// <summary>
		/// Keeps references that lie inside the given method, compared against its
		/// snapshot-structure counterpart, and that refer to implicit returned-value variables. A
		/// null method returns the input unchanged.
		/// </summary>
		public IElementCollection GetImplicitVariableReferences(IElementCollection elements, IMethodElement method) {
			if (elements == null)
				return IElementCollection.Empty;
			if (method == null)
				return elements;
			IElement methodElement = LiteModelUtils.FindElementInSnapshotStructure(method);
			IElementCollection result = new IElementCollection();
			int count = elements.Count;
			for (int i = 0; i < count; i++) {
				IElement reference = elements[i];
				if (reference != null && LiteModelUtils.DeclarationsMatch(this, reference.ParentMethod, methodElement) && IsImplicitVariableReference(reference)) {
					result.Add(reference);
				}
			}
			return result;
		}
		/// <summary>
		/// The complement of GetImplicitVariableReferences. The method is compared as passed,
		/// without the snapshot lookup. Null references are dropped.
		/// </summary>
		public IElementCollection GetNotImplicitVariableReferences(IElementCollection elements, IMethodElement method) {
			if (elements == null)
				return IElementCollection.Empty;
			if (method == null)
				return elements;
			IElementCollection result = new IElementCollection();
			int count = elements.Count;
			for (int i = 0; i < count; i++) {
				IElement reference = elements[i];
				if (reference != null) {
					if (!LiteModelUtils.DeclarationsMatch(this, reference.ParentMethod, method) || !IsImplicitVariableReference(reference)) {
						result.Add(reference);
					}
				}
			}
			return result;
		}
		public IElementCollection FindAllElementDeclarations(IElement element) {
			// Re-entrancy guard. If a declaration search for this same element is already running,
			// this returns null instead of recursing forever. The previous element is restored in
			// finally, so nested searches for other elements still work and an exception does not
			// leave the guard set.
			if (_ElementDeclaration == element)
				return null;
			IElement oldElementDeclaration = _ElementDeclaration;
			_ElementDeclaration = element;
			try {
				return FindElementDeclarations(element);
			}
			finally {
				_ElementDeclaration = oldElementDeclaration;
			}
		}
		public IElement FindFirstElementDeclaration(IElement element) {
			// The same re-entrancy guard as FindAllElementDeclarations. The result is the first
			// declaration, or null if there are none.
			if (_ElementDeclaration == element)
				return null;
			IElement oldElementDeclaration = _ElementDeclaration;
			_ElementDeclaration = element;
			try {
				IElementCollection declarations = FindElementDeclarations(element);
				if (declarations == null || declarations.Count == 0)
					return null;
				return declarations[0];
			}
			finally {
				_ElementDeclaration = oldElementDeclaration;
			}
		}
		/// <summary>
		/// Method calls and method references are resolved with their arguments, so overloads can
		/// be filtered. A method reference that falls back to expression resolution is accepted
		/// only when there is exactly one result and it is a type, constructor, property or event.
		/// </summary>
		public IElementCollection FindElementDeclarations(IElement element) {
			if (element is IMethodCallStatement) {
				IMethodCallStatement methodCall = element as IMethodCallStatement;
				if (methodCall.Source is IMethodReferenceExpression) {
					IExpressionCollection arguments = methodCall.Arguments;
					return FindMethodDeclarations((IMethodReferenceExpression)methodCall.Source, arguments);
				}
				else if (methodCall.Source != null) {
					IElement sourceType = ResolveDelegateMethodCallType(methodCall.Source);
					if (sourceType != null) {
						IElementCollection types = new IElementCollection { sourceType } ;
						return types;
					}
				}
			}
			if (element is IMethodReferenceExpression) {
				IExpressionCollection arguments = GetArguments((IMethodReferenceExpression)(element));
				IElementCollection methodDeclarations = FindMethodDeclarations((IMethodReferenceExpression)element, arguments);
				if (methodDeclarations != null && methodDeclarations.Count > 0)
					return methodDeclarations;
				methodDeclarations = FindDeclarationForExpression((IExpression)element);
				if (methodDeclarations != null && methodDeclarations.Count == 1) {
					IElement mtd = methodDeclarations[0];
					if (mtd is ITypeElement)
						return methodDeclarations;
					if (ElementFilters.IsConstructor(mtd))
						return methodDeclarations;
					if (mtd is IPropertyElement)
						return methodDeclarations;
					if (mtd is IEventElement)
						return methodDeclarations;
				}
				return null;
			}
			if (element is IConstructorInitializerElement) {
				IConstructorInitializerElement initializer = (IConstructorInitializerElement)element;
				return FindConstructors(initializer, initializer.Arguments);
			}
			if (element is IObjectCreationExpression) {
				IObjectCreationExpression creation = (IObjectCreationExpression)element;
				IElementCollection constructors = FindConstructors(creation, creation.Arguments);
				if (constructors != null && constructors.Count > 0)
					return constructors;
				// When no constructor matches, the created type itself is returned.
				return FindDeclaration(creation.ObjectType);
			}
			if (element is IExpression) {
				IExpression expression = element as IExpression;
				return FindDeclarationForExpression(expression);
			}
			if (element is IAttributeElement) {
				return FindDeclaration(element);
			}
			else {
				// Elements that are already declarations resolve to themselves if they are valid;
				// otherwise the result is an empty collection.
				IElementCollection declarations = new IElementCollection();
				if (DeclarationTester.DeclarationIsValid(element)) {
					declarations.Add(element);
				}
				return declarations;
			}
		}
		public IElement FindLocalDeclaration(IElement element) {
			if (element == null)
				return null;
			IElement declaration = FindLocalDeclaration(element, LiteModelUtils.GetSignaturePart(element));
			// Only local declarations that are suitable for this reference count; other matches
			// give null.
			if (!(declaration is ILocalDeclaration)) {
				return null;
			}
			ILocalDeclaration local = (ILocalDeclaration)declaration;
			if (!DeclarationTester.IsSuitableForLocalReference(local, element))
				return null;
			return local;
		}
		private bool IsInsideQueryTranslation( IElement start ){
			IQueryExpression expr = start.GetParent(LanguageElementType.QueryExpression) as IQueryExpression;
			if( expr == null ){
				return false;
			}
			IExpression rightSide = expr.Translation;
			if( rightSide == null ){
				return false;
			}
			return start.IsParentedBy(rightSide);
		}
		private bool IsInsideLambdaExpression(IElement start) {
			ILambdaExpression lambda = start.GetParent(LanguageElementType.LambdaExpression) as ILambdaExpression;
			return !(lambda == null);
		}
		/// <summary>
		/// The per-session locals cache is bypassed for C++, inside a query's translated
		/// expression, and inside lambdas. In those cases the search always walks the tree through
		/// LiteModelUtils. A null start may use the cache.
		/// </summary>
		private bool CanUseLocalsCache( IElement start ){
			if( start == null ){
				return true;
			}
			ILanguageService service = ParserServices.LanguageService;
			if (service.IsCPlusPlus) {
				return false;
			}
			if( IsInsideQueryTranslation(start) ){
				return false;
			}
			if (IsInsideLambdaExpression(start)) {
				return false;
			}
			return true;
		}
		public IElement FindLocalDeclaration(IElement start, string name) {
			SourceTreeResolver.LocalDeclarationCache declarations = GetLocalDeclarationCache(start);
			SiblingHelper siblingHelper = null;
			IResolvingCache cache = GetResolvingCache();
			if (cache != null) {
				siblingHelper = cache.GetSiblingHelper(start);
			}
			// Outside a resolve session there is no locals cache, so the search always walks the
			// tree.
			if (declarations == null) {
				return LiteModelUtils.FindLocalDeclaration(start, name, siblingHelper);
			}
			// A cache miss falls through to the tree walk below rather than returning null.
			if( CanUseLocalsCache(start) ){
				IElement cachedDeclaration = declarations.FindDeclaration(start, name);
				if (cachedDeclaration != null) {
					return cachedDeclaration;
				}
			}
			return LiteModelUtils.FindLocalDeclaration(start, name, siblingHelper);
		}
		public IElement FindFieldDeclaration(IElement element) {
			return LiteModelUtils.FindFieldDeclaration(element);
		}
		public IElementCollection FindDeclarationForExpression(IExpression expression) {
			IElement sourceType;
			return FindDeclarationForExpression(expression, out sourceType);
		}
		public IElementCollection FindDeclarationForExpression(IExpression expression, bool filterByArguments) {
			IElement sourceType;
			return FindDeclarationForExpression(expression, filterByArguments, out sourceType);
		}
		public IElementCollection FindDeclarationForExpression(IExpression expression, out IElement sourceType) {
			return FindDeclarationForExpression(expression, true, out sourceType);
		}
	}
}
