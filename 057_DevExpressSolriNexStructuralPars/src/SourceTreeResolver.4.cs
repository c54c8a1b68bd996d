using System;
using System.Collections;
using System.Collections.Generic;
namespace DevExpress.SolriNex.StructuralParser {
	public partial class SourceTreeResolver: ISourceTreeResolver {
		/// <summary>
		/// Tries each scope in a fixed order and returns at the first that yields anything: alias,
		/// type or namespace at file level, then this/base class, locals, using blocks, type
		/// parameters, master declaration, members, enclosing and default namespaces, imports, and
		/// finally the query translation. Moving a step changes which declaration wins when names
		/// clash. Null or empty name gives null.
		/// </summary>
		private IElementCollection SearchForDeclarations(IElement start, IExpression expr, string name, bool isNamespace, bool filterByParameters) {
			if (start == null || name == null || name == String.Empty)
				return null;
			IElementCollection Declarations = new IElementCollection();
			IElement Declaration = null;
			if (start.Parent is ISourceFile || start.Parent is INamespaceReference) {
				Declaration = FindAliasOrTypeOrNamespace(start, name);
				if (Declaration != null) {
					Declaration = GenericElementActivator.ActivateGenericElementIfNeeded(this, Declaration, expr);
					Declarations.Add(Declaration);
					return Declarations;
				}
			}
			if (expr is IBaseReferenceExpression || expr is IThisReferenceExpression) {
				Declaration = FindThisClass(start, name);
				if (Declaration != null) {
					Declaration = GenericElementActivator.ActivateGenericElementIfNeeded(this, Declaration, expr);
					Declarations.Add(Declaration);
					return Declarations;
				}
				Declaration = FindBaseClass(start, name);
				if (Declaration != null) {
					Declaration = GenericElementActivator.ActivateGenericElementIfNeeded(this, Declaration, expr);
					Declarations.Add(Declaration);
					return Declarations;
				}
			}
			Declaration = FindLocalVariable(start, name);
			// A local found for the start element itself is skipped, so the search goes on past
			// it.
			if (Declaration != null && Declaration != start) {
				IVariableDeclarationStatement LocalVariableDeclaration = Declaration as IVariableDeclarationStatement;
				// For an implicitly typed local, matching members found from the start element win
				// over the local.
				if (LocalVariableDeclaration != null && LocalVariableDeclaration.IsImplicit) {
					IElementCollection Members = FindAllMembers(start, expr, name, true);
					if (Members != null && Members.Count > 0)
						return Members;
				}
				GenericElementActivator.ActivateGenericElementIfNeeded(Declaration, expr);
				Declarations.Add(Declaration);
				return Declarations;
			}
			Declaration = FindInUsingDeclaration(start, expr, name);
			if (Declaration != null) {
				Declaration = GenericElementActivator.ActivateGenericElementIfNeeded(this, Declaration, expr);
				Declarations.Add(Declaration);
				return Declarations;
			}
			Declaration = FindTypeParameter(start, name);
			if (Declaration != null) {
				Declaration = GenericElementActivator.ActivateGenericElementIfNeeded(this, Declaration, expr);
				Declarations.Add(Declaration);
				return Declarations;
			}
			Declaration = FindMasterDeclaration(expr, name);
			if (Declaration != null) {
				Declaration = GenericElementActivator.ActivateGenericElementIfNeeded(this, Declaration, expr);
				Declarations.Add(Declaration);
				return Declarations;
			}
			IElementCollection MemberDeclarations = null;
			bool searchMembersAtTheBeggining = CanSearchMembers(expr);
			if (searchMembersAtTheBeggining) {
				ITypeElement type = expr as ITypeElement;
				if (type == null) {
					type = GetParentType(start);
				}
				MemberDeclarations = FindAllMembers(type, expr, name, isNamespace, filterByParameters);
				if (MemberDeclarations != null && MemberDeclarations.Count > 0) {
					IElement Member = MemberDeclarations[0];
					// For a type reference, the member result is accepted only when its first
					// element is a type or namespace; otherwise the search goes on through
					// namespaces.
					if (expr is ITypeReferenceExpression) {
						if (ElementFilters.IsTypeOrNamespace(Member)) {
							return MemberDeclarations;
						}
					}
					else
						return MemberDeclarations;
				}
			}
			// Namespace-wide member searches are skipped when a namespace is wanted.
			if (!isNamespace) {
				MemberDeclarations = FindMembersInTheCurrentNamespace(start, name);
				if (MemberDeclarations != null && MemberDeclarations.Count > 0)
					return ActivateGenericElements(MemberDeclarations, expr);
				MemberDeclarations = FindMembersInParentNamespaces(start, name);
				if (MemberDeclarations != null && MemberDeclarations.Count > 0)
					return ActivateGenericElements(MemberDeclarations, expr);
				Declaration = FindInParentLevelUsingDeclaration(start, start as IExpression, name);
				if (Declaration != null) {
					Declaration = GenericElementActivator.ActivateGenericElementIfNeeded(this, Declaration, expr);
					Declarations.Add(Declaration);
					return Declarations;
				}
				MemberDeclarations = FindMembersInTheDefaultNamespace(start, name);
				if (MemberDeclarations != null && MemberDeclarations.Count > 0)
					return ActivateGenericElements(MemberDeclarations, expr);
			}
			Declaration = FindAliasOrTypeOrNamespace(start, name);
			if (Declaration != null) {
				Declaration = GenericElementActivator.ActivateGenericElementIfNeeded(this, Declaration, expr);
				Declarations.Add(Declaration);
				return Declarations;
			}
			Declaration = FindInsideIncludedFiles(start, expr, name);
			if (Declaration != null) {
				Declaration = GenericElementActivator.ActivateGenericElementIfNeeded(this, Declaration, expr);
				Declarations.Add(Declaration);
				return Declarations;
			}
			Declaration = FindInFileLevelUsingDeclaration(start, expr, name);
			if (Declaration != null) {
				Declaration = GenericElementActivator.ActivateGenericElementIfNeeded(this, Declaration, expr);
				Declarations.Add(Declaration);
				return Declarations;
			}
			bool insideNameQualifier = IsInsideNameQualifier(expr);
			// Module members and members of imported types are searched only for an unqualified,
			// non-namespace name.
			if (!isNamespace && !insideNameQualifier) {
				Declarations = FindModuleMembersInParentNamespaces(start, name);
				if (Declarations != null && Declarations.Count > 0)
					return GenericElementActivator.ActivateGenericElements(this, Declarations, expr);
				Declarations = FindMembersInImportedTypes(start, expr, name);
				if (Declarations != null && Declarations.Count > 0)
					return Declarations;
				Declarations = FindModuleMembersInReferencedNamespaces(start, name);
				if (Declarations != null && Declarations.Count > 0)
					return GenericElementActivator.ActivateGenericElements(this, Declarations, expr);
			}
			// Query fallback: a name not found in the query syntax is looked up again at the
			// element of the query's translation that covers the same name range.
			if (Declarations == null || Declarations.Count == 0) {
				if (expr == null) return Declarations;
				IQueryExpression parentQuery = expr.GetParent(LanguageElementType.QueryExpression) as IQueryExpression;
				if (parentQuery == null) return Declarations;
				IExpression translation = parentQuery.Translation;
				if (translation == null) return Declarations;
				// An expression already inside the translation has no further mapping, so its
				// failed lookup stands.
				if (expr.IsParentedBy(translation)) return Declarations;
				IExpression translationExpression = FindChildByNameRange(translation, expr.FirstNameRange) as IExpression;
				// Stop when the translation maps back to this same expression under the same
				// parent; resolving it again would recurse without end.
				if (translationExpression == null || (translationExpression == expr && translationExpression.Parent == expr.Parent)) return Declarations;
				return FindDeclarationForExpression(translationExpression);
			}
			return Declarations;
		}
		private IElementCollection FindDeclarations(IElement start, IExpression expr, string name) {
			return FindDeclarations(start, expr, name, false, true);
		}
		private IElementCollection FindDeclarations(IElement start, IExpression expr, bool filterByArguments, string name) {
			return FindDeclarations(start, expr, name, false, filterByArguments);
		}
		private IElementCollection FindDeclarations(IElement start, IExpression expr, string name, bool isNamespace) {
			return FindDeclarations(start, expr, name, isNamespace, true);
		}
		/// <summary>
		/// The cache is used only when expr is null. With an expression, the result depends on
		/// generic activation and argument filtering for that expression, so it is always searched
		/// fresh. The whole lookup runs under lock(this).
		/// </summary>
		private IElementCollection FindDeclarations(IElement start, IExpression expr, string name, bool isNamespace, bool filterByArgumens) {
			lock(this) {
			if (expr != null)
				return SearchForDeclarations(start, expr, name, isNamespace, filterByArgumens);
			if (_DeclarationsCache != null) {
				IProjectElement activeProject = GetProject(start);
				// With no project, the lookup counts as case-sensitive, since
				// caseInsensitiveLanguage stays false.
				bool caseInsensitiveLanguage = activeProject != null && !activeProject.IsCaseSensitive(start);
				IElementCollection cachedDeclarations;
				if (_DeclarationsCache.GetDeclarations(start, name, caseInsensitiveLanguage, out cachedDeclarations))
					return cachedDeclarations;
				cachedDeclarations = SearchForDeclarations(start, expr, name, isNamespace, filterByArgumens);
				// The result is stored whatever it is, including null or empty, so an unresolved
				// name is kept in the cache like a found one.
				_DeclarationsCache.PutDeclarations(start, name, cachedDeclarations);
				return cachedDeclarations;
			}
			else {
				return SearchForDeclarations(start, expr, name, isNamespace, filterByArgumens);
			}
			}
		}
		IElement ResolveTypeReferenceElementType(IElement type) {
			if (type == null)
				return null;
			ITypeReferenceExpression reference = type as ITypeReferenceExpression;
			if (reference == null)
				return type;
			if (reference.HasElementType) {
				ITypeReferenceExpression elementType = reference.GetElementType();
				return ResolveElementType(elementType);
			}
			if (reference.IsNullable) {
				return ResolveNullable(reference);
			}
			return type;
		}
		/// <summary>
		/// True only in Basic, when name is "new" compared without regard to case.
		/// </summary>
		bool IsConstructorReference(IExpression expression, string name) {
			if (name == null || name.Length == 0) return false;
			ILanguageService language = ParserServices.LanguageService;
			if (!language.IsBasic) return false;
			string bracketedName = GetKeywordIdName(name);
			string expressionName = GetExpressionName(expression);
			// A bracketed identifier such as "[New]" names a member, not a constructor. For name
			// "New" the expression name "[New]" gives false.
			if(String.Compare(expressionName, bracketedName, true) == 0) return false;
			return String.Compare(name, "new", true) == 0;
		}
		string GetExpressionName(IExpression expression) {
			if (expression == null || String.IsNullOrEmpty(expression.Name)) return String.Empty;
			return expression.Name;
		}
		string GetKeywordIdName(string name) {
			// "New" becomes "[New]".
			return String.Format("[{0}]", name);
		}
		IElement GetDefaultConstructor(IElement type) {
			if (type == null) return null;
			ITypeElement typeElement = GetElementType(type);
			if (typeElement == null) return null;
			Hashtable checkedTypes = new Hashtable();
			return GetBaseDefaultConstructor(checkedTypes, typeElement);
		}
		/// <summary>
		/// Depth-first over base types. Each base's own constructors are checked before its bases,
		/// and the first parameterless constructor found is returned. checkedTypes holds every
		/// visited type, so a cyclic or repeated base is visited once and the walk ends.
		/// </summary>
		IElement GetBaseDefaultConstructor(Hashtable checkedTypes, ITypeElement type) {
			if (type == null) return null;
			if (checkedTypes.Contains(type)) return null;
			checkedTypes.Add(type, type);
			ITypeElement[] baseTypes = ResolveBaseTypes(type);
			if (baseTypes == null) return null;
			foreach (ITypeElement baseType in baseTypes) {
				IElementCollection constructors = GetConstructorsFromType(baseType);
				IElement defaultConstructor = GetDefaultConstructor(constructors);
				if (defaultConstructor != null) return defaultConstructor;
				defaultConstructor = GetBaseDefaultConstructor(checkedTypes, baseType);
				if (defaultConstructor != null) return defaultConstructor;
			}
			return null;
		}
		bool IsDefaultConstructor(IElement element) {
			if (element == null) return false;
			if (!ElementFilters.IsConstructor(element)) return false;
			IWithParameters withParameters = element as IWithParameters;
			// A null parameter list counts as empty. An element that is not IWithParameters is
			// never a default constructor.
			return withParameters != null && (withParameters.Parameters == null || withParameters.Parameters.Count == 0);
		}
		IElement GetDefaultConstructor(IElementCollection constructors) {
			if (constructors == null) return null;
			foreach (IElement constructor in constructors) {
				if (IsDefaultConstructor(constructor))
					return constructor;
			}
			return null;
		}
		IElementCollection FindDeclarationsInContext(IElement context, IExpression expr, string name) {
			return FindDeclarationsInContext(context, expr, name, true);
		}
		/// <summary>
		/// For a namespace context: type or namespace by simple name, then by full name, then
		/// module members, then namespace globals. For a type context: constructors for a Basic
		/// New, then the type's own members, then the hierarchy, then System.Object for interfaces,
		/// then My.Forms properties.
		/// </summary>
		IElementCollection FindDeclarationsInContext(IElement context, IExpression expr, string name, bool filterByArguments) {
			IElementCollection Declarations = new IElementCollection();
			if (context == null) return Declarations;
			CompleteElementIfNeeded(context);
			if (context is INamespaceElement) {
				INamespaceElement Namespace = (INamespaceElement) context;
				bool languageIsCaseSensitive = IsLanguageCaseSensitive(expr);
				IElement LocalDeclaration = LiteModelUtils.FindTypeOrNamespace(Namespace, name, false, languageIsCaseSensitive);
				if (LocalDeclaration != null) {
					CompleteElementIfNeeded(LocalDeclaration);
					LocalDeclaration = GenericElementActivator.ActivateGenericElementIfNeeded(this, LocalDeclaration, expr);
					Declarations.Add(LocalDeclaration);
					return Declarations;
				}
				if (expr != null)
					LocalDeclaration = FindElementByFullName(context, GetFullName(context.FullName, name), IsLanguageCaseSensitive(expr), expr.Project);
				else
					LocalDeclaration = FindElementByFullName(context, GetFullName(context.FullName, name), IsLanguageCaseSensitive(expr));
				if (LocalDeclaration != null) {
					Declarations.Add(LocalDeclaration);
					return Declarations;
				}
				IElementCollection MathchingMembers = FindModuleMembers(context, name, languageIsCaseSensitive);
				// Any non-null collection, even an empty one, ends the search here.
				if(MathchingMembers != null)
				{
					Declarations.AddRange(MathchingMembers);
					return Declarations;
				}

				// This result replaces the collection and may be null.
				Declarations = FindNamespaceGlobals(Namespace.Children, name);
				if (Declarations != null) {
					CompleteElementsIfNeeded((IElement[])Declarations.ToArray(typeof(IElement)));
				}
				return Declarations;
			}
			IElement ContextSourceType = ResolveElementType(context);
			if (ContextSourceType == null) {
				return Declarations;
			}
			ContextSourceType = ResolveTypeReferenceElementType(ContextSourceType);
			if (expr is IReferenceExpression && IsConstructorReference(expr, name)) {
				IExpressionCollection arguments = null;
				IMethodReferenceExpression methodReference = expr as IMethodReferenceExpression;
				if (methodReference != null)
					arguments = GetArguments(methodReference);
				IElementCollection constructors = GetConstructorsFromType(ContextSourceType);
				// Only a call with no arguments on a type that declares no constructors falls back
				// to an inherited parameterless constructor.
				if (arguments == null || arguments.Count == 0) {
					if (constructors == null || constructors.Count == 0) {
						IElement defaultConstructor = GetDefaultConstructor(ContextSourceType);
						if (defaultConstructor != null)
							return new IElementCollection(){defaultConstructor};
					}
				}
				// Otherwise the type's own constructors are filtered by the call's arguments.
				return FilterMembers(constructors, arguments);
			}
			IElementCollection CurrentTypeMembers = FindMembersInTheCurrentType(ContextSourceType, expr, name, filterByArguments);
			if (CurrentTypeMembers != null && CurrentTypeMembers.Count > 0)
				return CurrentTypeMembers;
			IElementCollection HierarchyMembers = FindMembersInHierarchy(ContextSourceType, expr, name, filterByArguments);
			if (HierarchyMembers != null && HierarchyMembers.Count > 0)
				return HierarchyMembers;
			// we need to search declarations in System.Object in the case of interface.
			// For example, see GetHashCode method
			if (ContextSourceType is IInterfaceElement) {
				ITypeElement systemObjectStruct = ResolveSystemObject(expr);
				Declarations = FindMembersInTheCurrentType(systemObjectStruct, expr, name, filterByArguments);
				if (Declarations != null && Declarations.Count > 0)
					return Declarations;
			}
			// Declarations here is either the starting empty collection or the empty result of the
			// System.Object search.
			if (Declarations == null || Declarations.Count == 0) {
				Declarations = MyFormsResolver.ResolveMyFormsProperty(this, ContextSourceType, name);
				if (Declarations != null && Declarations.Count > 0)
					return Declarations;
			}
			if (Declarations != null) {
				CompleteElementsIfNeeded((IElement[])Declarations.ToArray(typeof(IElement)));
			}
			return Declarations;
		}
		IElementCollection FindDeclarationsInContext(IElementCollection contexts, IExpression expr, string name) {
			return FindDeclarationsInContext(contexts, expr, name, true);
		}
		/// <summary>
		/// Results for all contexts are joined in context order. An empty name or no contexts gives
		/// an empty collection.
		/// </summary>
		IElementCollection FindDeclarationsInContext(IElementCollection contexts, IExpression expr, string name, bool filterByArguments) {
			IElementCollection resolved = new IElementCollection();
			if (name == String.Empty || contexts == null || contexts.Count == 0)
				return resolved;
			for (int i = 0; i < contexts.Count; i++) {
				IElementCollection declarations  = FindDeclarationsInContext(contexts[i], expr, name, filterByArguments);
				if(declarations != null)
					resolved.AddRange(declarations);
			}
			return resolved;
		}
		bool IsAliasImport(IExpression expression) {
			if (expression == null) return false;
			IElement parent = expression.Parent;
			if (parent == null) return false;
			return parent.ElementType == LanguageElementType.NamespaceReference || parent is INamespaceReference;
		}
		IElement ResolveSystemArrayType(IExpression expression) {
			if (!(expression is ITypeReferenceExpression)) return null;
			ITypeReferenceExpression reference = (ITypeReferenceExpression)expression;
			if (!reference.IsArrayType) return null;
			return ResolveSystemArray(reference);
		}
		IElement ResolveArrayTypeElement(ITypeElement source, IExpression expression) {
			if (source == null) return null;
			if (!(expression is ITypeReferenceExpression)) return null;
			ITypeReferenceExpression reference = (ITypeReferenceExpression)expression;
			if (!reference.IsArrayType) return null;
			// The array type keeps the reference's rank, so rank 2 gives a two-dimensional array
			// of source.
			return LiteModelUtils.CreateArrayType(source, reference.Rank);
		}
		bool IsComplexPointer(IElement element) {
			if (element == null || !(element is ITypeReferenceExpression)) return false;
			ITypeReferenceExpression reference = (ITypeReferenceExpression)element;
			// Any type reference kind other than a plain reference or an array counts as a
			// pointer-like type.
			return reference.TypeReferenceType != TypeReferenceType.Reference && reference.TypeReferenceType != TypeReferenceType.Array;
		}
		bool IsArray(IElement element) {
			if (element == null || !(element is ITypeReferenceExpression)) return false;
			ITypeReferenceExpression reference = (ITypeReferenceExpression)element;
			return reference.TypeReferenceType == TypeReferenceType.Array;
		}
		bool IsNullable(IElement element) {
			if (element == null || !(element is ITypeReferenceExpression)) return false;
			ITypeReferenceExpression reference = (ITypeReferenceExpression)element;
			return reference.IsNullable;
		}
		IElement ResolveSource(IExpression source) {
			if (source == null) return null;
			return ResolveExpression(source);
		}
		IElementCollection FindExpressionDeclarationInAlias(IQualifiedAliasExpression alias, IExpression expression) {
			if (alias == null || expression == null) return null;
			IElement Declaration = null;
			IElementCollection DeclarationCollection = null;
			string signature = LiteModelUtils.GetSignaturePart(expression);
			// A global-qualified name is looked up by full signature from the root.
			if (alias.IsGlobal) {
				Declaration = FindElementByFullName(expression, signature);
				if (Declaration == null) return null;
				Declaration = GenericElementActivator.ActivateGenericElementIfNeeded(this, Declaration, expression);
				DeclarationCollection = new IElementCollection();
				DeclarationCollection.Add(Declaration);
				return DeclarationCollection;
			}
			// An extern alias limits the search to the assembly reference behind that alias.
			ExternAliasDeclaration Alias = FindAlias(expression, alias.Name) as ExternAliasDeclaration;
			if (Alias == null) return null;
			AssemblyReference assemblyRef = Alias.Reference;
			if (assemblyRef == null) return null;
			bool languageIsCaseSensitive = IsLanguageCaseSensitive(expression);
			Declaration = assemblyRef.FindElementByFullName(signature, true, languageIsCaseSensitive);
			if (Declaration != null) {
				Declaration = GenericElementActivator.ActivateGenericElementIfNeeded(this, Declaration, expression);
				DeclarationCollection = new IElementCollection();
				DeclarationCollection.Add(Declaration);
				return DeclarationCollection;
			}
			return null;
		}
		/// <summary>
		/// The active project is switched to the expression's project for the duration of the
		/// lookup and restored in finally, so nested lookups see this project even when one throws.
		/// </summary>
		IElementCollection FindQualifiedExpressionDeclaration(IExpression expression, out IElement sourceType, bool filterByArguments) {
			lock(this) {
			sourceType = null;
			IElementCollection Results = new IElementCollection();
			if (expression == null) return Results;

			WeakReference savedActiveProject = _ActiveProject;
			IProjectElement project = expression.Project;
			if (project != null) _ActiveProject = new WeakReference(project);
			try {
				if (expression is IWithSource) {
					IExpression sourceExpression = ((IWithSource)expression).Source;
					// With no source the expression is unqualified, so the plain lookup is used.
					if (sourceExpression == null) {
						return FindDeclaration(expression, filterByArguments);
					}
					IQualifiedAliasExpression alias = sourceExpression as IQualifiedAliasExpression;
					if (alias != null) {
						IElementCollection DeclarationCollection = FindExpressionDeclarationInAlias(alias, expression);
						if (DeclarationCollection != null && DeclarationCollection.Count > 0) {
							return DeclarationCollection;
						}
					}
					IReferenceExpression expressionAsReferenceExpression = expression as IReferenceExpression;
					// A name qualifier takes precedence over the source as the thing to resolve
					// the member in.
					if (expressionAsReferenceExpression != null && expressionAsReferenceExpression.NameQualifier != null) {
						sourceExpression = expressionAsReferenceExpression.NameQualifier;
					}
					IReferenceExpression referenceExpression = sourceExpression as IReferenceExpression;
					if (SourceModelUtils.IsGlobalReferenceExpression(referenceExpression)) {
						string signature = LiteModelUtils.GetSignaturePart(expression);
						IElement declaration = FindElementByFullName(expression, signature);
						IElementCollection declarationCollection = new IElementCollection();
						if (declaration == null) return declarationCollection;;
						declarationCollection.Add(declaration);
						return declarationCollection;
					}
					// An expression flagged as a multiplication operator is resolved by its own
					// signature from its own position, not through its source.
					if (expressionAsReferenceExpression.IsMulOperator) {
						string signature = LiteModelUtils.GetSignaturePart(expression);
						return FindDeclarations(expression, expression, signature);
					}
					IElement source = ResolveSource(sourceExpression);
					if (source == null) return Results;
					sourceType = source;
					IElement resolvedPointerType = null;
					// For a pointer or other non-plain type reference, members are looked up on
					// the pointed-to element type.
					if(IsComplexPointer(source)) {
						ITypeReferenceExpression type = ((ITypeReferenceExpression)source).GetElementType();
						if(type != null)
							resolvedPointerType = ResolveType(type);
					}
					if (resolvedPointerType != null)
						Results.Add(resolvedPointerType);
					else if (source is IArrayTypeElement) {
						IElement arrayType = ResolveSystemArray(expression);
						if(arrayType != null)
							Results.Add(arrayType);
					}
					else {
						IElement arrayType = ResolveSystemArrayType(source as IExpression);
						if(arrayType != null)
							Results.Add(arrayType);
						else if(source != null) {
							// When the expression itself is an array type reference, System.Array
							// is the answer and no member lookup is done.
							arrayType = ResolveSystemArrayType(expression);
							if(arrayType != null) {
								Results.Add(arrayType);
								return Results;
							}
							Results.Add(source);
						}
					}
					if (Results.Count == 0)
						return Results;
					string name = GetSimpleName(expression);
					IElementCollection DeclarationsWithActiveArguments = FindDeclarationsInContext(Results, expression, name, filterByArguments);
					if (DeclarationsWithActiveArguments != null && DeclarationsWithActiveArguments.Count > 0)
						return DeclarationsWithActiveArguments;
					// When nothing matches by simple name, namespace contexts are tried by full
					// name.
					return FindDeclarationsInContextByFullName(Results, expression, name);
				}
			}
			finally {
				_ActiveProject = savedActiveProject;
			}
			return Results;
			}
		}
		/// <summary>
		/// Only namespace contexts contribute; any other context is ignored here.
		/// </summary>
		IElementCollection FindDeclarationsInContextByFullName(IElementCollection contexts, IElement expression, string name) {
			IElementCollection resolved = new IElementCollection();
			if (expression == null || String.IsNullOrEmpty(name) || contexts == null || contexts.Count == 0)
				return resolved;

			foreach (IElement context in contexts) {
				INamespaceElement Namespace = context as INamespaceElement;
				if (Namespace != null) {
					IElement Declaration = FindElementByFullName(expression, GetFullName(Namespace.FullName, name));
					if (Declaration != null)
						resolved.Add(Declaration);
				}
			}
			return resolved;
		}
		IElementCollection FindDeclarationForQualifiedExpression(IExpression expression, out IElement sourceType) {
			return FindDeclarationForQualifiedExpression(expression, out sourceType, true);
		}
		IElementCollection FindDeclarationForQualifiedExpression(IExpression expression, out IElement sourceType,  bool filterByArguments) {
			IElementCollection Declarations = FindQualifiedExpressionDeclaration(expression, out sourceType, filterByArguments);
			if (Declarations != null && Declarations.Count > 0) return Declarations;
			Declarations = new IElementCollection();
			// Fallback: the full signature is looked up directly, and only a type or namespace
			// found that way is accepted.
			if (expression is IReferenceExpression && QualifiedExpressionHelper.HasCleanReferences(expression)) {
				IReferenceExpression reference = (IReferenceExpression)expression;
				string signature = reference.FullSignature;
				IElement declaration = FindElementByFullName(expression, signature);
				if (declaration != null && ElementFilters.IsTypeOrNamespace(declaration)) {
					Declarations.Add(declaration);
				}
			}
			if (Declarations.Count == 0 && LanguageService.IsBasicEventExpression(expression)) {
				IElementCollection events = FindDeclarations(expression, expression, LanguageService.GetBasicEventName(expression));
				// A Basic event expression is accepted only when its name resolves to exactly one
				// element and that element is an event.
				if (events != null && events.Count == 1 && events[0] is IEventElement) {
					Declarations.AddRange(events);
				}
			}
			return Declarations;
		}
		/// <summary>
		/// The current type is searched before the hierarchy, so an indexer declared closer to the
		/// type wins.
		/// </summary>
		IElement FindIndexer(ITypeElement type, IExpressionCollection arguments) {
			if (type == null || arguments == null) return null;
			IElement indexerInCurrentType = FindIndexerInCurrentType(type, arguments);
			if (indexerInCurrentType != null) {
				return indexerInCurrentType;
			}
			IElement indexerInHierarchy = FindIndexerInHierarchy(type, arguments);
			if (indexerInHierarchy != null) {
				return indexerInHierarchy;
			}
			return null;
		}
		IElement FindMemberByReturnType(IElementCollection members, IElement type) {
			if (type == null) return null;
			// The first member whose resolved type is the same instance as type is returned.
			for (int i = members.Count, j = 0; j < i; j++) {
				IElement memberType = ResolveElementTypeInternal(members[j]);
				if (memberType == type) return members[j];
			}
			return null;
		}
		IEnumerable<IElement> GetFileRootLiteElements(ISourceFile file) {
			if (file == null) return null;
			IProjectElement project = file.Project;
			if (project == null) return null;
			// FileTables is keyed by the project's own file instance, so the file is swapped for
			// it first.
			file = project.FindDiskFile(file);
			if (file == null) return null;
			ProjectSourceModelCache projectCache = project.SourceModel;
			if (projectCache == null || projectCache.FileTables == null) return null;
			FileReferencesCache fileCache = projectCache.FileTables[file] as FileReferencesCache;
			if (fileCache == null) return null;
			return fileCache.LiteElements;
		}
		IMemberElement[] FindPrototypesInFile(ISourceFile file, IMemberElement member) {
			if (file == null || member == null) return null;
			IProjectElement project = file.Project;
			// With no project, the parsed children of the file are searched directly instead of
			// the cached lite elements.
			if (project == null)
				return FindPrototypes(file.Children, member);
			// Normalize FileNode to our cached version
			file = project.FindDiskFile(file);
			if (file == null) return null;

			ProjectSourceModelCache projectCache = project.SourceModel;
			if (projectCache == null || projectCache.FileTables == null) return null;
			FileReferencesCache fileCache = projectCache.FileTables[file] as FileReferencesCache;
			if (fileCache == null) return null;
			return FindPrototypes(fileCache.LiteElements, member);
		}

		/// <summary>
		/// Members inside extern blocks are collected before the root-level ones.
		/// </summary>
		void CollectPrototypeMembers(IElementCollection members, IElementCollection children, string signature)
		{
			CollectPrototypeMembersFromExterns(members, children, signature);
			CollectRootPrototypeMembers(members, children, signature);
		}

		void CollectPrototypeMembersFromExterns(IElementCollection members, IElementCollection children, string signature)
		{
			ElementFilterBase filter = new ElementTypeFilter(LanguageElementType.Extern);
			IElementCollection externs = filter.Apply(children);
			if (externs == null) return;
			for (int i = externs.Count, j = 0; j < i; j++)
			{
				IElement externElement = externs[j];
				IElementCollection matchingMembers = LiteModelUtils.FindElements(externElement.Children, signature);
				if (matchingMembers != null && matchingMembers.Count > 0)
					members.AddRange(matchingMembers);
			}
		}

		void CollectRootPrototypeMembers(IElementCollection members, IElementCollection children, string signature)
		{
			IElementCollection matchingMembers = LiteModelUtils.FindElements(children, signature);
			if (matchingMembers != null && matchingMembers.Count > 0)
				members.AddRange(matchingMembers);
		}

		IMemberElement[] FindPrototypes(IElementCollection children, IMemberElement member) {
			if (children == null || children.Count == 0 || member == null) return null;
			string signature = LiteModelUtils.GetSignaturePart(member);
			IElementCollection matchingMembers = new IElementCollection();
			CollectPrototypeMembers(matchingMembers, children, signature);
			if (matchingMembers.Count == 0) return null;
			PredicateElementFilter filterCOREMethods = new PredicateElementFilter(
				delegate (IElement element) {
				bool methodPrototype = element.ElementType == LanguageElementType.MethodPrototype;
				return methodPrototype || ElementFilters.IsExternMember(element);
			});
			// Only method prototypes and extern members count as prototypes; the rest are dropped
			// before matching against member.
			matchingMembers = filterCOREMethods.Apply(matchingMembers);
			IElementCollection members = FindMatchingMembers(matchingMembers, member);
			if (members == null) return null;
			return (IMemberElement[])members.ToArray(typeof(IMemberElement));
		}
		IMemberElement[] FindPrototypesInCurrentNamespace(IMemberElement member) {
			if (member == null) return null;
			INamespaceElement Namespace = GetParentNamespace(member);
			if (Namespace == null) return null;
			return FindPrototypes((IElementCollection)Namespace.Children, member);
		}
		/// <summary>
		/// Walks outward from the member's own namespace; the first namespace with any prototype
		/// wins.
		/// </summary>
		IMemberElement[] FindPrototypesInParentNamespaces(IMemberElement member) {
			if (member == null) return null;
			INamespaceElement Namespace = GetParentNamespace(member);
			while (Namespace != null) {
				IMemberElement[] prototypes = FindPrototypes((IElementCollection)Namespace.Children, member);
				if (prototypes != null && prototypes.Length > 0) return prototypes;
				Namespace = GetParentNamespace(Namespace);
			}
			return null;
		}
		/// <summary>
		/// Without a project only the member's first file is searched. Otherwise the prototypes
		/// from every project file filtered by the member name are joined, and an empty array, not
		/// null, comes back when none match.
		/// </summary>
		IMemberElement[] FindPrototypesInDefaultNamespace(IMemberElement member) {
			if (member == null) return null;
			IProjectElement project = GetProject(member);
			if (project == null) {
				return FindPrototypesInFile(member.FirstFile, member);
			}
			IElementCollection prototypes = new IElementCollection();
			FilteredSourceFile[] files = project.FilterDiskFiles(member.Name);
			if (files != null && files.Length > 0) {
				foreach (FilteredSourceFile eachFile in files) {
					ISourceFile file = eachFile.File;
					IMemberElement[] foundPrototypes = FindPrototypesInFile(file, member);
					if (foundPrototypes != null && foundPrototypes.Length > 0)
						prototypes.AddRange(foundPrototypes);
				}
			}
			return (IMemberElement[])prototypes.ToArray(typeof(IMemberElement));
		}

		/// <summary>
		/// For a const, volatile or const volatile declaration, returns a clone of the resolved
		/// lite member with that flag set, so the shared resolved element keeps its own flags. Any
		/// other pair is returned as is.
		/// </summary>
		IElement AddFlagsIfNeeded(IElement liteElement, IElement languageElement) {
			LiteMemberElement liteMember = liteElement as LiteMemberElement;
			Member languageMember = languageElement as Member;
			if (liteMember == null || languageMember == null) return liteElement;
			LanguageElementType type = languageMember.ElementType;
			if (type != LanguageElementType.ConstVolatile && type != LanguageElementType.Const && type != LanguageElementType.Volatile)
				return liteElement;
			LiteMemberElement clonedMember = liteMember.Clone() as LiteMemberElement;
			if (clonedMember == null) return liteElement;
			switch (type) {
				case LanguageElementType.Const:
					clonedMember.IsConst = true;
					break;
				case LanguageElementType.Volatile:
					clonedMember.IsVolatile = true;
					break;
				case LanguageElementType.ConstVolatile:
					clonedMember.IsConstVolatile = true;
					break;
			}
			IElement parent = liteElement.Parent;
			// The clone keeps the parent of the element it was made from.
			if (parent != null)
				clonedMember.SetParent(parent);
			return clonedMember;
		}
		IElement ResolveElementTypeDeclaration(IElement element) {
			if (element == null) return null;
			// An enum element's type is its parent enum.
			if (element is IEnumElement) return element.Parent;
			ITypeReferenceExpression Type = LiteModelUtils.GetElementType(element);
			// Array and pointer references are returned as the reference itself, unresolved.
			if (Type != null && Type.HasElementType) return Type;
			IElement ResolvedElement = null;
			if (Type != null && Type.IsGeneric) {
				ResolvedElement = ResolveExpression(Type);
				ResolvedElement = AddFlagsIfNeeded(ResolvedElement, element);
				return ResolvedElement;
			}
			IElement resolvePoint = element;
			if (Type != null) {
				// When a type reference exists, the simple type name below is resolved from the
				// reference's position rather than from the element.
				resolvePoint = GetResolvePoint(Type);
			}
			if (Type != null) {
				ResolvedElement = ResolveExpression(Type);
			}
			if (ResolvedElement != null) {
				ResolvedElement = AddFlagsIfNeeded(ResolvedElement, element);
				return ResolvedElement;
			}
			// for implicit properties (they are visible/parsed only in VB at the moment)
			if(Type == null && element is IPropertyElement && ParserServices.LanguageService.GetLanguageID(element) == "Basic") {
				return ResolveCoreType(element, "System.Object");
			}
			string typeName = LiteModelUtils.GetSimpleElementTypeName(element);
			ResolvedElement = ResolveType(resolvePoint, typeName);
			if (ResolvedElement != null) {
				ResolvedElement = AddFlagsIfNeeded(ResolvedElement, element);
				return ResolvedElement;
			}
			// Implicitly typed variables, lambda parameters and query identifiers are tried only
			// after the declared type name fails.
			ResolvedElement = ResolveImplicitElementType(element);
			if (ResolvedElement != null) {
				ResolvedElement = AddFlagsIfNeeded(ResolvedElement, element);
				return ResolvedElement;
			}
			ResolvedElement = ResolveTypeDefType(Type);
			ResolvedElement = AddFlagsIfNeeded(ResolvedElement, element);
			return ResolvedElement;
		}
		/// <summary>
		/// Results are cached per element under lock(this), and a null result is cached too, so a
		/// failed resolution is not repeated for the same element.
		/// </summary>
		IElement ResolveImplicitElementType(IElement element) {
			lock(this) {
			if (element == null) return null;
			if (_ImplicitElements != null && _ImplicitElements.ContainsKey(element)) {
				return _ImplicitElements[element] as IElement;
			}
			IElement resolvedElement = ResolveImplicitVariableType(element);
			if (resolvedElement == null)
				resolvedElement = ResolveImplicitLambdaParameterType(element);
			if (resolvedElement == null)
				resolvedElement = ResolveQueryIdent(element);
			if (_ImplicitElements != null) {
					_ImplicitElements.Add(element, resolvedElement);
			}
			return resolvedElement;
			}
		}
		/// <summary>
		/// For a foreach variable the type is the element type of what the iteration expression
		/// resolves to. Null when there is no iteration expression or it does not resolve.
		/// </summary>
		IElement ResolveImplicitVariableTypeInsideForEach(IVariableDeclarationStatement local) {
			if (local == null) return null;
			if (!local.HasIterationExpression) return null;
			IExpression iterationExpression = local.IterationExpression;
			if (iterationExpression == null) return null;
			IElement iterationExpressionType = ResolveExpression(iterationExpression);
			if (iterationExpressionType == null) return null;
			return ResolveIterationElementType(iterationExpressionType);
		}
	}
}
