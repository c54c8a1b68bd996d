/*
 * Answers questions about the parser's code elements: finding types, namespaces, members, locals
 * and fields by name or full location, building name signatures and type reference expressions,
 * matching declarations, and building namespace trees for lite models. Most lookups build a
 * signature part for each candidate (the cleaned name, plus a "`" and arity when generic) and
 * compare it with NamesMatch. Case sensitivity comes either from the caller or from the element's
 * project. Searches that walk inheritance keep a Hashtable of visited types so each base type is
 * searched once. Global services such as the language service, source tree resolver and source
 * model service are read from ParserServices on each call rather than stored.
 */
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("FensaRia")]
namespace DevExpress.SolriNex.StructuralParser {
	using System.Collections;
	using System.Collections.Generic;
	using System;

	using EnvDTE;

	/// <summary>
	/// A static-only utility class: it holds no instance or static state, so every method depends
	/// only on its arguments and on the services it reads from ParserServices.
	/// </summary>
	public class LiteModelUtils {
		#region Constants
		private const char CHAR_Separator = '.';
		/// <summary>
		/// Separates a generic name from its arity in signature parts, so "List" with one type
		/// parameter becomes "List`1".
		/// </summary>
		private const char CHAR_AccentChar = '`';
		private const char CHAR_OpenTypeArguments = '<';
		private const char CHAR_CloseTypeArguments = '>';
		private const char CHAR_ArgumentsSeparator = ',';
		#endregion
		/// <summary>
		/// The private constructor stops callers from creating instances, since all members are
		/// static.
		/// </summary>
		private LiteModelUtils() {}

		/// <summary>
		/// Appends the arity only when it is non-zero; for example ("Dictionary", 2) gives
		/// "Dictionary`2" and ("Point", 0) gives "Point".
		/// </summary>
		private static string FormSignaturePart(string baseName, int paramsCount) {
			if (paramsCount == 0)
				return baseName;
			else
				return baseName + CHAR_AccentChar + paramsCount;
		}
		/// <summary>
		/// A null name counts as simple; "A.B" is composite and "A" is not, and FindTypeOrNamespace
		/// uses this to choose a full-name walk over a flat search.
		/// </summary>
		private static bool NameIsComposite(string name) {
			return ((name != null) && (name.IndexOf(CHAR_Separator) > -1));
		}
		/// <summary>
		/// Adds each item that is a type or namespace and, when recursive, descends into it through
		/// the element overload; items that are not IElement or fail the filter are skipped
		/// together with everything below them.
		/// </summary>
		private static void CollectTypesOrNamespaces(IElementCollection collection, ICollection elements, bool findRecursive) {
			if (elements == null)
				return;
			IEnumerator elementsEnumerator = elements.GetEnumerator();
			while(elementsEnumerator.MoveNext()) {
				IElement element = elementsEnumerator.Current as IElement;
				// The filter is applied before descending, so in recursive mode members that are
				// not types (methods, fields) are never entered.
				if ((element != null) && (ElementFilters.IsTypeOrNamespace(element))) {
					collection.Add(element);
					if (findRecursive)
						CollectTypesOrNamespaces(collection, element, findRecursive);
				}
			}
		}

		/// <summary>
		/// Dispatches on the kind of element: a type contributes its members (only nested types
		/// survive the filter), a namespace contributes its types before its sub-namespaces, and a
		/// source file contributes its top-level elements.
		/// </summary>
		private static void CollectTypesOrNamespaces(IElementCollection collection, IElement element, bool findRecursive) {
			if ((collection == null) || (element == null))
				return;
			if (ElementFilters.IsTypeOrNamespace(element)) {
				if (element is ITypeElement)
					CollectTypesOrNamespaces(collection, ((ITypeElement)element).Members, findRecursive);
				else if (element is INamespaceElement) {
					INamespaceElement ns = (INamespaceElement)element;
					CollectTypesOrNamespaces(collection, ns.Types, findRecursive);
					CollectTypesOrNamespaces(collection, ns.Namespaces, findRecursive);
				}
			}
			else if (element is ISourceFile) {
				// Source files prefer the cached lite elements of the project and fall back to the
				// parsed children, as GetFileElements decides.
				IElementCollection children = GetFileElements(element as ISourceFile);
				CollectTypesOrNamespaces(collection, children, findRecursive);
			}
		}

		/// <summary>
		/// Walks project, project source model, file table and file cache in turn, returning null
		/// as soon as any link is missing, which tells GetFileElements to fall back to the file's
		/// children.
		/// </summary>
		private static IElementCollection GetFileLiteElements(ISourceFile sourceFile) {
			IProjectElement project = sourceFile.Project;
			if (project == null)
				return null;
			ProjectSourceModelCache projectCache = project.SourceModel;
			if ((projectCache == null) || (projectCache.FileTables == null))
				return null;
			// The file table is indexed by the source file itself; an entry of some other type is
			// treated the same as no entry.
			FileReferencesCache fileCache = projectCache.FileTables[sourceFile] as FileReferencesCache;
			if (fileCache == null)
				return null;
			return fileCache.LiteElements;
		}


		private static IElementCollection GetFileElements(ISourceFile sourceFile) {
			IElementCollection coll = GetFileLiteElements(sourceFile);
			if (coll != null)
				return coll;
			return sourceFile.Children;
		}

		/// <summary>
		/// Adds every nested type of the given type and, when recursive, nested types of those too,
		/// depth-first; non-type members are skipped.
		/// </summary>
		private static void CollectTypes(IElementCollection collection, ITypeElement element, bool findRecursive) {
			if ((collection == null) || (element == null) || (element.Members == null))
				return;
			IMemberElementCollection elements = element.Members;
			for (int i = elements.Count, count = 0; count < i; count++) { 
				ITypeElement type = elements[count] as ITypeElement;
				if (type != null) {
					collection.Add(type);
					if (findRecursive)
						CollectTypes(collection, type, findRecursive);
				}
			}
		}

	   /// <summary>
	   /// Walks a dotted path downward: names[startIdx] is looked up among start's children, then
	   /// each later name among the children of the element just found. For names ["A","B","C"] and
	   /// startIdx 1, B is sought under A and C under B, and C is returned; a missing link gives
	   /// null.
	   /// </summary>
	   private static IElement FindInElement(IElement start, string[] names, int startIdx, bool caseSensitive) {
		  if ((start == null) || (names == null) || (startIdx < 0) || (startIdx >= names.Length))
			 return null;
		  string currentName = string.Empty;
		  IElement result = start;
		  // AllChildren is used rather than Children, so every child kind the element exposes
		  // takes part in matching each path segment.
		  IEnumerable<IElement> container = start.AllChildren;
		  if (container == null)
			 return null;
		  for (int i = startIdx; i < names.Length; i++) {
			 result = null;
			 currentName = names[i];
			 foreach (IElement currentChild in container) {
				// Extern declaration scopes are transparent: the remaining path from the current
				// index is searched inside them, and a hit there wins over a direct child with the
				// same name that comes later.
				if (IsExternDeclarationScopeElement(currentChild)) {
				   IElement resultInExtern = FindInElement(currentChild, names, i, caseSensitive);
				   // The search starts at currentChild itself, so getting currentChild back means
				   // no name was consumed inside the scope; that case falls through to the normal
				   // match.
				   if ((resultInExtern != null) && (currentChild != resultInExtern))
					  return resultInExtern;
				}
				if (NamesMatch(currentChild, currentName, caseSensitive)) {
				   result = currentChild;
				   break;
				}
			 }
			 if (result == null)
				return null;
			 // Each found element becomes the container for the next name; the result is the
			 // element matched by the last name.
			 container = result.AllChildren;
		  }
		  return result;
	   }

		/// <summary>
		/// Returns the first variable declaration among the nodes whose name matches, using the
		/// project's case rule. Only query expressions are entered, so a variable declared inside
		/// any other nested node is not found here.
		/// </summary>
		private static IElement FindLocalDeclarationInNodes(IEnumerable nodes, string name) {
			if (nodes == null)
				return null;
			foreach (object node in nodes) {
				IElement elem = node as IElement;
				IBaseVariable varDeclaration = elem as IBaseVariable;
				if ((varDeclaration != null) && (NamesMatch(varDeclaration, name))) {
					 return varDeclaration;
				}
				if (elem is IQueryExpressionBase) {
					varDeclaration = FindLocalDeclarationInNodes(elem.AllChildren, name) as IBaseVariable;
					if (varDeclaration != null)
						return varDeclaration;
				}
			}
			return null;
	}

		/// <summary>
		/// Returns the method's implicit variable when it has one with the requested name; any
		/// other name, or a method without one, gives null.
		/// </summary>
		private static IElement FindMethodImplicitLocalDeclaration(IMethodElement method, string name) {
			if (method == null)
				return null;
			if (!method.HasImplicitVariable)
				return null;
			if (NamesMatch(method.ImplicitVariable, name))
				return method.ImplicitVariable;
			return null;
		}

		/// <summary>
		/// Only methods can supply an implicit variable; any other scope gives null.
		/// </summary>
		private static IElement FindImplicitLocalDeclaration(IElement scope, string name) {
			if ((scope is IMethodElement))
				return FindMethodImplicitLocalDeclaration(((IMethodElement)scope), name);
			return null;
		}

		private static void CollectElements(IElementCollection list, IElement element, IElementFilter filter) {
			CollectElements(list, element, false, filter);
		}

		/// <summary>
		/// In non-recursive mode adds the direct children that pass the filter. In recursive mode
		/// adds the element itself when it passes and then recurses into the children that pass, so
		/// a child that fails the filter is neither added nor searched below.
		/// </summary>
		private static void CollectElements(IElementCollection list, IElement element, bool findRecursive, IElementFilter filter) {
			if ((list == null) || (element == null) || (element.Children == null))
				return;
			// In recursive mode the starting element is included when it passes the filter, so
			// GetNamespaces(ns, true) returns ns along with its nested namespaces.
			if (findRecursive && filter.Apply(element))
				list.Add(element);
			IElementCollection children = element.Children;
			if (children == null)
				return;
			for (int i = children.Count, count = 0; count < i; count++) {
				IElement child = element.Children[count];
				if (filter.Apply(child)) {
					if (!findRecursive)
						list.Add(child);
					if (findRecursive)
						CollectElements(list, child, findRecursive, filter);
				}
			}
		}

		/// <summary>
		/// Searches the type and then each enclosing type outward, returning the first field match;
		/// the loop ends once ParentType is null or not a type.
		/// </summary>
		private static IElement FindFieldDeclaration(IElement scope, IElement reference) {
			if ((scope == null) || (reference == null))
				 return null;

			while (scope is ITypeElement) {
				IElement result = FindFieldInType(scope as ITypeElement, reference);
				if (result != null)
					return result;
				scope = scope.ParentType;
			}
			return null;
		}

		private static IElement FindFieldInType(ITypeElement scope, IElement reference) {
			if ((scope == null) || (reference == null))
				 return null;

			// The reference's signature part is the name sought, and FindLocalDeclarationInNodes
			// keeps only variables, so methods or properties with the same name never match.
			return FindLocalDeclarationInNodes(scope.Members, GetSignaturePart(reference));
		}

		private static bool IsGlobalQualifiedAliasExpr(IQualifiedAliasExpression expr) {
			return ((expr != null) && (expr.IsGlobal));
		}

		/// <summary>
		/// Excludes method kinds that can't serve as an event handler found by signature: activated
		/// generics, constructors, destructors, explicit interface members, extern and override
		/// methods.
		/// </summary>
		private static bool AreValidEventAttributes(IMethodElement method) {
			return !method.IsActivatedGeneric &&
				!method.IsConstructor &&
				!method.IsDestructor &&
				!method.IsExplicitInterfaceMember &&
				!method.IsExtern &&
				!method.IsOverride;
		}

		/// <summary>
		/// Resolves the element type of the parameter's type reference and asks the resolved type
		/// whether it Is the given full type name; any missing reference or unresolved type gives
		/// false.
		/// </summary>
		private static bool IsValidParameterType(IParameterElement param, string typeName) {
			 if ((param == null) || (typeName == null))
				return false;
			if (param.Type == null)
				return false;
			ITypeReferenceExpression refExpr = param.Type;
			if (refExpr == null)
				return false;
			ITypeReferenceExpression resolvedType = refExpr.GetElementType();
			ITypeElement paramTypeElement = ParserServices.SourceTreeResolver.ResolveType(resolvedType) as ITypeElement;
			if (paramTypeElement == null)
				return false;
			return paramTypeElement.Is(typeName);
			}

		/// <summary>
		/// Accepts one parameter of EventArgs, or two where the first is Object and the second
		/// EventArgs; any other count is rejected.
		/// </summary>
		private static bool ParametersHaveEventSignature(IMethodElement method) {
			if (method.Parameters.Count == 1) {
				IParameterElement firstParam = method.Parameters[0];
				return IsValidParameterType(firstParam, "System.EventArgs");
			}
			if (method.Parameters.Count == 2) {
				IParameterElement firstParam = method.Parameters[0];
				IParameterElement secondParam = method.Parameters[1];
				return IsValidParameterType(firstParam, "System.Object") &&
					IsValidParameterType(secondParam, "System.EventArgs");
			}
			return false;
		}

		/// <summary>
		/// Returns the first reference to the method found in the files of its parent type. The
		/// snapshot copy of the parent type is preferred when one exists, and files are searched in
		/// order, stopping at the first file with a hit.
		/// </summary>
		private static IElement GetEventReference(IMethodElement method) {
			if (method == null)
				return null;
			ITypeElement parent = method.ParentType;
			if ((parent == null) || (parent.Files == null))
				return null;

			ITypeElement structureType = FindElementInSnapshotStructure(parent) as ITypeElement;
			if (structureType != null)
				parent = structureType;

			ReferenceSearcher referenceSearcher = new ReferenceSearcher(ParserServices.LanguageService);
			foreach (ISourceFile sourceFile in parent.Files) {
				IElementCollection references = referenceSearcher.FindLiteReferences(sourceFile, method, 1);
				if ((references != null) && (references.Count >= 1))
					// only use first candidate
					return references[0];
			}
			return null;
		}

		/// <summary>
		/// A subscription exists when the method's first reference sits inside an AddHandler
		/// construct or inside an assignment that ValidateAssignment accepts.
		/// </summary>
		private static bool EventSubscriptionExists(IMethodElement method) {
			IElement reference = GetEventReference(method);
			if (reference == null)
				return false;

			if (reference.GetParent(LanguageElementType.AddHandler) != null)
				return true;
			IAssignmentStatement assignment = GetEventAssignment(method, reference);
			return assignment != null;
		}

		/// <summary>
		/// Picks the argument naming the handler inside a delegate creation: the single argument in
		/// C#, such as OnClick in new EventHandler(OnClick), or the second of two arguments in C++;
		/// any other shape gives null.
		/// </summary>
		private static IExpression GetEventNameExpression(IExpressionCollection arguments) {
		   if ((arguments == null) || (arguments.Count < 1))
			  return null;
			if ((arguments.Count == 1) && (ParserServices.LanguageService.IsCSharp))
				return arguments[0];
			if ((arguments.Count == 2) && (ParserServices.LanguageService.IsCPlusPlus))
				return arguments[1];
			return null;
		}

		/// <summary>
		/// The assigned value must be a delegate creation or a direct element reference, and the
		/// name it yields must equal the method's name exactly, or the assignment is rejected.
		/// </summary>
		private static IAssignmentStatement ValidateAssignment(IMethodElement method, IAssignmentStatement assignment) {
			if ((method == null) || (assignment == null))
				return null;
			IExpression eventNameExpr = null;
			IExpression expression = assignment.Expression;
			if (expression is IObjectCreationExpression)
				eventNameExpr = GetEventNameExpression(((IObjectCreationExpression)expression).Arguments);
			else if (expression is IElementReferenceExpression)
				eventNameExpr = expression;
			
			if (eventNameExpr == null)
				return null;
			// Plain string equality here, so the comparison is ordinal and case-sensitive
			// regardless of the project's case rule.
			if (eventNameExpr.Name != method.Name)
				return null;
			return assignment;
		}

		private static IAssignmentStatement GetEventAssignment(IMethodElement method, IElement reference) {
			if ((method == null) || (reference == null))
				return null;
			// Only the nearest enclosing assignment of the reference is checked.
			IAssignmentStatement assign = reference.GetParent(LanguageElementType.Assignment) as IAssignmentStatement;
			if (assign == null)
				return null;
			return ValidateAssignment(method, assign);
		}
		#region External API

		/**************************************
		 * Simple and Composite Element Finders
		 **************************************/

		#region FindElement(s)

		public static bool IsTypeDeclaration(IElement element) {
			return ElementFilters.IsType(element);
		}

		/// <summary>
		/// Only classes and structs pass; interfaces, enums and delegates do not.
		/// </summary>
		public static bool IsClassOrStruct(IElement element) {
			if (element == null)
				return false;
			return (element.ElementType == LanguageElementType.Class) || (element.ElementType == LanguageElementType.Struct);
		}

		/// <summary>
		/// A method with a non-empty Handles clause is accepted at once; otherwise it must pass the
		/// attribute filter, the EventArgs parameter shape and the subscription search, in that
		/// order, with the costly reference search last.
		/// </summary>
		public static bool IsEventHandler(IMethodElement method) {
			if (method.HandlesExpressions != null && method.HandlesExpressions.Count > 0)
				return true;
			if (!AreValidEventAttributes(method))
				return false;
			if (!ParametersHaveEventSignature(method))
				return false;
			return EventSubscriptionExists(method);
		}

		public static bool IsInterface(IElement element) {
			if (element == null)
				return false;
			return (element.ElementType == LanguageElementType.Interface);
		}

		public static bool IsInterfaceImplementedMember(IMemberElement member) {
			return IsInterfaceImplementedMember(member, ParserServices.SourceTreeResolver);
		}

		public static bool IsInterfaceImplementedMember(IMemberElement member, out IMemberElement interfaceMember) {
			return IsInterfaceImplementedMember(member, ParserServices.SourceTreeResolver, out interfaceMember);
		}

		public static bool IsInterfaceImplementedMember(IMemberElement member, ISourceTreeResolver resolver) {
			IMemberElement dummy;
			return IsInterfaceImplementedMember(member, ParserServices.SourceTreeResolver, out dummy);
		}

		/// <summary>
		/// A member with a non-empty Implements list returns true with interfaceBaseMember left
		/// null; only the implicit case, found through the resolver, fills the out parameter.
		/// </summary>
		public static bool IsInterfaceImplementedMember(IMemberElement member, ISourceTreeResolver resolver, out IMemberElement interfaceBaseMember) {
			interfaceBaseMember = null;
			if ((member == null) || (resolver == null))
				return false;
			if ((member.Implements != null) && (member.Implements.Count > 0))
				return true;
			interfaceBaseMember = GetInterfaceImplementedMember(member, resolver);
			return (interfaceBaseMember != null);
		}

		/// <summary>
		/// Resolves all base types of the owner and returns the first interface member whose
		/// signature matches; base types that are not interfaces and interfaces without members are
		/// skipped.
		/// </summary>
		public static IMemberElement GetInterfaceImplementedMember(IMemberElement member, ISourceTreeResolver resolver) {
			if ((member == null) || (resolver == null))
				return null;

			ITypeElement ownerType = member.ParentType;
			
			ITypeElement[] baseTypes = resolver.ResolveAllBaseTypes(ownerType);
			if (baseTypes == null || baseTypes.Length == 0)
				return null;
			for (int i = 0; i < baseTypes.Length; i++) {
				IInterfaceElement intf = baseTypes[i] as IInterfaceElement;
				if (intf != null) {
					IMemberElementCollection members = intf.Members;
					if (members != null && members.Count != 0) {
						for (int j = 0; j < members.Count; j++) {
							IMemberElement intfMember = members[j];
							// The member and the interface member are both cast to
							// IWithParameters; either cast may produce null, and SignatureHelper
							// decides what that means for the match.
							if (SignatureHelper.SignaturesMatch(resolver, member as IWithParameters, intfMember as IWithParameters, true))
								return intfMember;
						}
					}
				}
			}

			return null;
		}

		public static bool IsNamespace(IElement element) {
			if (element == null)
				return false;
			return (element.ElementType == LanguageElementType.Namespace);
		}

		public static bool IsTypeDeclarationOrNamespace(IElement element) {
			return IsTypeDeclaration(element) || IsNamespace(element);
		}

		public static bool IsMember(IElement element) {
			return ElementFilters.IsMember(element);
		}

		/// <summary>
		/// Enum elements count as non-private without consulting the filter; everything else defers
		/// to ElementFilters.
		/// </summary>
		public static bool IsNonPrivateMember(IElement element) {
			if (element == null)
				return false;
			if (element is IEnumElement)
				return true;
			return ElementFilters.IsNonPrivateMember(element);
		}

		/// <summary>
		/// Enum elements are reported as non-static before the member test runs, and any non-member
		/// is rejected before the cast.
		/// </summary>
		public static bool IsStaticMember(IElement element) {
			if (element == null)
				return false;
			if (element.ElementType == LanguageElementType.EnumElement)
				return false;
			if (!IsMember(element))
				return false;
			IMemberElement member = (IMemberElement)element;
			if (member == null)
				return false;
			return member.IsStatic;
		}

		public static bool IsEnumElement(IElement element) {
			return (element != null) && (element.ElementType == LanguageElementType.EnumElement);
		}

		/// <summary>
		/// A parentless type reference that can be modified receives the element as its parent
		/// before it is returned.
		/// </summary>
		public static ITypeReferenceExpression GetElementType(IElement element) {
			if (element == null)
				return null;
			ITypeReferenceExpression elementType = null;
			if (element is IHasType)
				elementType = ((IHasType)element).Type;
			if ((elementType != null) && (elementType.Parent == null) && (elementType is IElementModifier)) {
				IElementModifier elemMod = (IElementModifier)elementType;
				elemMod.SetParent(element);
			}
			return elementType;
		}
		
		/// <summary>
		/// An empty or null base name gives an empty string; otherwise the arity is the number of
		/// type parameters, so "Map" with two parameters becomes "Map`2".
		/// </summary>
		public static string FormSignaturePart(string baseName, ITypeParameterCollection typeParameters) {
			if ((baseName == null) || (baseName.Length == 0))
				return string.Empty;
			else if ((typeParameters == null) || (typeParameters.Count == 0))
				return baseName;
			else
				return FormSignaturePart(baseName, typeParameters.Count);
		}

		/// <summary>
		/// Same as the parameter overload but counts type arguments, so a reference written
		/// Map&lt;int,string&gt; yields "Map`2".
		/// </summary>
		public static string FormSignaturePart(string baseName, ITypeReferenceExpressionCollection arguments) {
			if ((baseName == null) || (baseName.Length == 0))
				return string.Empty;
			else if ((arguments == null) || (arguments.Count == 0))
				return baseName;
			else
				return FormSignaturePart(baseName, arguments.Count);
		}

		public static string GetSignaturePart(IElement element) {
			return GetSignaturePart(element, true);
		}

		public static string GetSignaturePart(IElement element, bool useTypeArguments) {
			return GetSignaturePart(element, useTypeArguments, true);
		}
		/// <summary>
		/// Compares type parameter names with qualifier type argument names position by position; a
		/// count mismatch or any null collection gives false.
		/// </summary>
		private static bool TypeArgumentsAreEqual(IGenericElement genericElement, IGenericExpression genericQualifier) {
			if ((genericElement == null) || (genericQualifier == null) || (genericQualifier.TypeArguments == null) || (genericElement.TypeParameters == null))
				return false;
			if (genericElement.TypeParameters.Count != genericQualifier.TypeArguments.Count)
				return false;
			for (int i = genericElement.TypeParameters.Count, count = 0; count < i; count++) {
				ITypeParameter typeParameter = genericElement.TypeParameters[count];
				ITypeReferenceExpression typeRef = genericQualifier.TypeArguments[count];
				if (typeRef.Name != typeParameter.Name)
					return false;
			}
			return true;
		}
		/// <summary>
		/// True when the member's type parameters repeat the type arguments of its name qualifier
		/// by name, in order.
		/// </summary>
		private static bool IsQualifierTypeParameters(IMemberElement member) {
			if (member == null)
				return false;
			return TypeArgumentsAreEqual(member as IGenericElement, member.NameQualifier as IGenericExpression);
		}

		/// <summary>
		/// Builds the comparison name: the cleaned base name, optionally prefixed by the member's
		/// qualifier as "Qualifier::Name", then optionally suffixed with the generic arity. A
		/// generic method Convert&lt;T&gt; gives "Convert`1"; a non-generic element keeps its
		/// cleaned name.
		/// </summary>
		public static string GetSignaturePart(IElement element, bool useTypeArguments, bool useNameQualifier) {
			if (element == null)
				return string.Empty;
			string baseName = SourceModelUtils.CleanUpName(element.Name);
			IMemberElement member = element as IMemberElement;
			if (member != null) {
				if (useNameQualifier) {
					IReferenceExpression qualifierExpression = member.NameQualifier as IReferenceExpression;
					if (qualifierExpression != null)
						baseName = qualifierExpression.FullSignature + "::" + baseName;
				}
			}
			// Type references prefer their written type arguments and otherwise use TypeArity, so
			// an open reference with arity 1 still gets "`1".
			if (useTypeArguments) {
				ITypeReferenceExpression typeRef = element as ITypeReferenceExpression;
				if (typeRef != null) {
					ITypeReferenceExpressionCollection arguments = typeRef.TypeArguments;
					if ((arguments != null) && (arguments.Count > 0))
						return FormSignaturePart(baseName, arguments);
					else
						return FormSignaturePart(baseName, typeRef.TypeArity);
				}
				IGenericElement genericElement = element as IGenericElement;
				// No arity suffix is added when the type parameters only repeat those in the name
				// qualifier, which leaves the name as "Qualifier::Name".
				if ((genericElement != null) && (!IsQualifierTypeParameters(element as IMemberElement)))
					return FormSignaturePart(baseName, genericElement.TypeParameters);
				IGenericExpression genExpr = element as IGenericExpression;
				if (genExpr != null)
					return FormSignaturePart(baseName, genExpr.TypeArguments);
			}
			return baseName;
		}

		/// <summary>
		/// True when this reference or any reference along its BaseType chain carries at least one
		/// non-null type argument; the recursion ends at a null BaseType.
		/// </summary>
		public static bool HasGenericOuterClasses(ITypeReferenceExpression typeRef) {
			if (typeRef == null)
				return false;
			ITypeReferenceExpressionCollection arguments = typeRef.TypeArguments;
			if ((arguments != null) && (arguments.Count > 0)) {
				foreach (ITypeReferenceExpression typedReference in arguments) {
					if (typedReference != null)
						return true;
				}
			}
			return HasGenericOuterClasses(typeRef.BaseType);
		}

		/// <summary>
		/// Checks only that both angle brackets appear somewhere, so "Foo&lt;" gives false and
		/// "Foo&lt;T&gt;" gives true.
		/// </summary>
		public static bool SignatureContainsTypeArguments(string signature) {
			if (string.IsNullOrEmpty(signature))
				return false;
			return (signature.IndexOf(CHAR_OpenTypeArguments) >= 0) && (signature.IndexOf(CHAR_CloseTypeArguments) >= 0);
		}
		/// <summary>
		/// Builds a textual form with nested argument lists and qualifiers, for example
		/// "Outer.List`1&lt;Item&gt;" for a reference List&lt;Item&gt; qualified by Outer, assuming
		/// CleanUpName leaves those names unchanged. Arguments are rendered recursively, null
		/// arguments are skipped without a delimiter, and the BaseType prefix is joined with '.'.
		/// </summary>
		public static string GetSignatureWithTypeArguments(ITypeReferenceExpression typeRef) {
			if (typeRef == null)
				return string.Empty;
			string signature = GetSignaturePart(typeRef);
			ITypeReferenceExpressionCollection arguments = typeRef.TypeArguments;
			if ((arguments != null) && (arguments.Count > 0)) {
				signature = signature + CHAR_OpenTypeArguments;
				bool addDelim = false;
				foreach (ITypeReferenceExpression typedReference in arguments) {
					if (typedReference != null) {
						if (addDelim)
							signature = signature + CHAR_ArgumentsSeparator;
						signature = signature + GetSignatureWithTypeArguments(typedReference);
						addDelim = true;
					}
				}
				signature = signature + CHAR_CloseTypeArguments;
			}

			// The qualifier is rendered through the same method, so generic outer types keep their
			// own argument lists in the prefix.
			string nameSpaceFullSignature = GetSignatureWithTypeArguments(typeRef.BaseType);
			if (string.IsNullOrEmpty(nameSpaceFullSignature))
				return signature;
			return string.Format("{0}{1}{2}", nameSpaceFullSignature, CHAR_Separator, signature);
		}

		public static bool NamesMatch(IElement element, string name) {
			return NamesMatch(element, name, IsCaseSensitive(element));
		}

		public static bool NamesMatch(IElement element, string name, bool isCaseSensitive) {
			return NamesMatch(element, name, isCaseSensitive, true);
		}

		/// <summary>
		/// Compares the element's signature part, not its bare name, so with type arguments on,
		/// "List" doesn't match an element whose part is "List`1".
		/// </summary>
		public static bool NamesMatch(IElement element, string name, bool isCaseSensitive, bool useTypeArguments) {
			if (element == null)
				return false;
			return NamesMatch(GetSignaturePart(element, useTypeArguments), name, isCaseSensitive);
		}

		public static bool NamesMatch(IElement first, IElement second) {
			return NamesMatch(first, second, true);
		}

		public static bool NamesMatch(IElement first, IElement second, bool useTypeArguments) {
			if ((first == null) || (second == null))
				return false;
			string nameOfFirst = GetSignaturePart(first, useTypeArguments);
			string nameOfSecond = GetSignaturePart(second, useTypeArguments);
			// The case rule comes from the first element's project only.
			return NamesMatch(nameOfFirst, nameOfSecond, IsCaseSensitive(first));
		}

		public static bool NamesMatch(IElement first, IElement second, bool isCaseSensitive, bool useTypeArguments) {
			if((first == null) || (second == null))
				return false;
			string nameOfFirst = GetSignaturePart(first, useTypeArguments);
			string nameOfSecond = GetSignaturePart(second, useTypeArguments);
			return NamesMatch(nameOfFirst, nameOfSecond, isCaseSensitive);
		}

		/// <summary>
		/// Culture-invariant comparison where ignoreCase is the inverse of the flag; two null
		/// strings compare equal, and null against any non-null string does not.
		/// </summary>
		public static bool NamesMatch(string srcName, string dstName, bool caseSensetive) {
			return String.Compare(srcName, dstName, !caseSensetive, System.Globalization.CultureInfo.InvariantCulture) == 0;
		}

		/// <summary>
		/// Matches against the element's full name, for example "Ns.Outer.Inner", using the
		/// element's project case rule.
		/// </summary>
		public static bool LocationsMatch(IElement element, string location) {
			if (element == null)
				return false;
			return NamesMatch(element.FullName, location, IsCaseSensitive(element));
		}

		public static IElement FindElement(ICollection elements, string name) {
			return FindElement(elements, name, true);
		}

		public static IElement FindElement(ICollection elements, string name, bool caseSensitive) {
			return FindElement(elements, name, caseSensitive, true);
		}

		/// <summary>
		/// Returns the first match in enumeration order. For each item its extern declaration scope
		/// is searched before the item itself is compared, and a null collection or one with no
		/// items gives null.
		/// </summary>
		public static IElement FindElement(ICollection elements, string name, bool caseSensitive, bool useTypeArguments) {
			if ((elements == null) || (elements.Count == 0))
				return null;
			IEnumerator elementsEnumerator = elements.GetEnumerator();
			while(elementsEnumerator.MoveNext()) {
				IElement element = elementsEnumerator.Current as IElement;
				IElement foundInExtern = FindElementInExternDeclarationScope(element, name, caseSensitive, useTypeArguments);
				if (foundInExtern != null)
					return foundInExtern;
				
				if ((element != null) && (NamesMatch(element, name, caseSensitive, useTypeArguments)))
					return element;
			}
			return null;
		}

		/// <summary>
		/// Extern declaration scopes are searched recursively through their children, so nested
		/// scopes are looked through as well.
		/// </summary>
		private static IElement FindElementInExternDeclarationScope(IElement element, string name, bool caseSensitive, bool useTypeArguments) {
			if ((element == null) || (!IsExternDeclarationScopeElement(element)))
				return null;
			
			ICollection children = element.Children;
			return FindElement(children, name, caseSensitive, useTypeArguments);
		}

		private static bool IsExternDeclarationScopeElement(IElement element) {
			return element.ElementType == LanguageElementType.ExternDeclaration;
		}

		public static IElementCollection FindElements(ICollection elements, string name) {
			return FindElements(elements, name, true);
		}

		public static IElementCollection FindElements(ICollection elements, string name, bool caseSensitive) {
			return FindElements(elements, name, caseSensitive, true);
		}

		/// <summary>
		/// Unlike FindElement, extern declaration scopes are not looked into, and a result
		/// collection is returned even when empty or when the input is null.
		/// </summary>
		public static IElementCollection FindElements(ICollection elements, string name, bool caseSensitive, bool useTypeArguments) {
			IElementCollection result = new IElementCollection();
			if ((elements == null) || (elements.Count == 0))
				return result;
			IEnumerator elementsEnumerator = elements.GetEnumerator();
			while(elementsEnumerator.MoveNext()) {
				IElement element = elementsEnumerator.Current as IElement;
				if ((element != null) && (NamesMatch(element, name, caseSensitive, useTypeArguments)))
					result.Add(element);
			}
			return result;
		}

		private static ITypeElement GetParentType(IElementReferenceExpression expression) {
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			return resolver.FindParentType(expression);
		}

		/// <summary>
		/// Looks up a local by the element's signature part and then requires an ILocalDeclaration
		/// that DeclarationTester accepts for this reference; other variable kinds, such as
		/// parameters, give null here.
		/// </summary>
		public static IElement FindLocalDeclaration(IElement element) {
			if (element == null)
				return null;
			IElement local = FindLocalDeclaration(element, GetSignaturePart(element));
			if (!(local is ILocalDeclaration))
				return null;
			ILocalDeclaration localDecl = (ILocalDeclaration)local;
			if (!DeclarationTester.IsSuitableForLocalReference(localDecl, element))
				return null;
			return localDecl;
		}

		/// <summary>
		/// Walks backward from current through previous siblings, climbing to the parent when none
		/// is left, testing each step for a matching variable. It stops with null at a member
		/// boundary unless that member's parent is a property or event, so accessor bodies also
		/// search the enclosing declaration.
		/// </summary>
		private static IElement FindLocalDeclaration(IElement start, IElement current, SiblingHelper helper, string name) {
			ILanguageService languageService = ParserServices.LanguageService;
			bool supportsRootMembers = languageService.SupportsRootMembers();

			bool isRealStatement = false;
			IExpression expr = start is IExpression ? (IExpression)start : null;

			while (current != null) {
				if ((current is IBaseVariable) && (NamesMatch(current, name)))
					return current;
				
				// One SiblingHelper is created lazily and then reused for the whole walk.
				if (helper == null)
					helper = new SiblingHelper(current);
				IElement next = helper.GetPreviousElement(current, out isRealStatement);
				if (next == null) {
					isRealStatement = false;
					// isRealStatement is reset when climbing, so the parent's own descendants are
					// searched for declarations.
					next = current.Parent;
					if ((next == null) || (next == current))
						return null;
				}

				if (next == null)
					return null;
				if ((next is IBaseVariable) && (NamesMatch(next, name)))
					return next;
				// For expressions in languages with root members, UsingDeclarationResolver is
				// asked at every step whether the name resolves to a variable through a using
				// declaration.
				if (expr != null) {
					if (supportsRootMembers)	{
						UsingDeclarationResolver resolver = new UsingDeclarationResolver();
						IElement elem = resolver.ResolveUsing(next, expr, name);
						if ((elem != null) && (elem is IBaseVariable))
							return elem;
					}
				}
				IElement foundVariable = null;
				// Descendants of a previous sibling that is a real statement are skipped, so
				// locals declared inside a sibling's nested block are not reached; expressions are
				// always searched.
				if ((!isRealStatement) || (next is IExpression)) {
					foundVariable = LiteModelUtils.FindLocalDeclarationInNodes(next.AllChildren, name);
					if (foundVariable != null)
						return foundVariable;
				}
				if ((next is IMemberElement) && (!(next is IBaseVariable))) {
					foundVariable = LiteModelUtils.FindImplicitLocalDeclaration(next, name);
					if (foundVariable != null)
						return foundVariable;
					if ((!(next.Parent is IPropertyElement)) && (!(next.Parent is IEventElement)))
						return null;
				}
				current = next;
			}
			return null;
		}

		/// <summary>
		/// A null or empty name gives null before any SiblingHelper is created.
		/// </summary>
		public static IElement FindLocalDeclaration(IElement start, string name) {
			if ((start == null) || (name == null) || (name.Length == 0))
				return null;
			SiblingHelper helper = new SiblingHelper(start);
			return FindLocalDeclaration(start, name, helper);
		}

		public static IElement FindLocalDeclaration(IElement start, string name, SiblingHelper helper) {
			if ((start == null) || (name == null) || (name.Length == 0))
				return null;
			if (helper == null)
				helper = new SiblingHelper(start);
			return LiteModelUtils.FindLocalDeclaration(start, start, helper, name);
		}

		/// <summary>
		/// A variable element is returned only when it is a field. For a reference, an unqualified
		/// name that resolves to a local gives null because the local shadows the field; a
		/// qualified reference must be qualified by this. Otherwise the field is sought in the
		/// parent type and then in its enclosing types.
		/// </summary>
		public static IElement FindFieldDeclaration(IElement element) {
			if (element is IBaseVariable) {
				if (((IBaseVariable)element).IsField)
					return element;
				else
					return null;
			}
			IElementReferenceExpression elementRef = element as IElementReferenceExpression;
			if (elementRef == null)
				return null;
			
			IElement localDeclaration;
			if (elementRef.Source == null) {
				localDeclaration = FindLocalDeclaration(element);
				if (localDeclaration != null)
					return null;
			}
			else {
				if (!(elementRef.Source is IThisReferenceExpression))
					return null;
			}

			ITypeElement parentType = GetParentType(elementRef);
			return FindFieldDeclaration(parentType, elementRef);
		}

		public static IElement FindMember(ITypeElement element, string name) {
			return FindMember(element, name, true);
		}

		public static IElement FindMember(ITypeElement element, string name, bool caseSensitive) {
			return FindElement(GetMembers(element), name, caseSensitive);
		}

		public static IElement FindMember(ITypeElement element, string name, bool caseSensitive, bool useTypeArguemnts) {
			return FindElement(GetMembers(element), name, caseSensitive, useTypeArguemnts);
		}

		/// <summary>
		/// Searches the type's own members first and returns the first match; only when none
		/// matches, and when asked, are base types searched depth-first, each in declaration order.
		/// </summary>
		private static IMemberElement FindMember(Hashtable types, ITypeElement type, string name, IElementFilter filter, bool searchInAncestors) {
			if ((type == null) || (name == null) || (name.Length == 0) || (filter == null))
				return null;
			IMemberElement result = FindMember(type, name, filter);
			if (result != null)
				return result;
			if (searchInAncestors) {
				ITypeElement[] basedOn = type.GetBaseTypes();
				if ((basedOn == null) || (basedOn.Length == 0))
					return null;
				foreach (ITypeElement typeElement in basedOn) {
					// An already visited base type is skipped and the later base types of this
					// type are still searched; the hashtable also keeps cyclic inheritance from
					// recursing forever.
					if (types.ContainsKey(typeElement))
						continue;
					types.Add(typeElement, null);
					result = FindMember(types, typeElement, name, filter, searchInAncestors);
					if (result != null)
						return result;
				}
			}
			return null;
		}

		/// <summary>
		/// Each call starts with a fresh visited table, so repeated searches don't share state.
		/// </summary>
		public static IMemberElement FindMember(ITypeElement type, string name, IElementFilter filter, bool searchInAncestors) {
			Hashtable types = new Hashtable();
			return FindMember(types, type, name, filter, searchInAncestors);
		}

		/// <summary>
		/// Returns the first member, in declaration order, that passes the filter and whose
		/// signature part matches under the project's case rule.
		/// </summary>
		public static IMemberElement FindMember(ITypeElement type, string name, IElementFilter filter) {
			if ((type == null) || (name == null) || (name.Length == 0) || (filter == null))
				return null;
			IMemberElementCollection elements = type.Members;
			if ((elements == null) || (elements.Count == 0))
				return null;
			foreach (IElement element in elements) {
				if (filter.Apply(element) && (NamesMatch(element, name))) {
					return (element as IMemberElement);
				}
			}
			return null;
		}

		/// <summary>
		/// The starting type is entered in the visited table first, so a base type list that leads
		/// back to it doesn't add its members twice.
		/// </summary>
		public static IMemberElementCollection FindMembers(ITypeElement type, string name, IElementFilter filter, bool searchInAncestors) {
			if (type == null)
				return null;
			Hashtable typesHash = new Hashtable();
			typesHash.Add(type, type);
			return FindMembers(type, name, filter, searchInAncestors, typesHash);
		}

		public static IMemberElementCollection FindMembers(ISourceTreeResolver resolver, ITypeElement type, string name, IElementFilter filter, bool searchInAncestors) {
			if (type == null)
				return null;
			Hashtable typesHash = new Hashtable();
			typesHash.Add(type, type);
			return FindMembers(resolver, type, name, filter, searchInAncestors, typesHash);
		}

		private static IMemberElementCollection FindMembers(ITypeElement type, string name, IElementFilter filter, bool searchInAncestors, Hashtable typesHash) {
			return FindMembers(ParserServices.SourceTreeResolver, type, name, filter, searchInAncestors, typesHash);
		}

		/// <summary>
		/// Collects matches from the type and then, when asked, from every base type reachable
		/// through the resolver, depth-first; each type is searched once thanks to typesHash.
		/// Invalid input gives null, while a valid search with no matches gives an empty
		/// collection.
		/// </summary>
		private static IMemberElementCollection FindMembers(ISourceTreeResolver resolver, ITypeElement type, string name, IElementFilter filter, bool searchInAncestors, Hashtable typesHash) {
			if ((type == null) || (name == null) || (name.Length == 0) || (filter == null))
				return null;
			LiteMemberElementCollection result = new LiteMemberElementCollection();
			IMemberElementCollection foundMembers = FindMembers(type, name, filter);
			if ((foundMembers != null) && (foundMembers.Count > 0))
				result.AddRange(foundMembers);
			if (searchInAncestors) {
				ITypeElement[] basedOn = type.GetBaseTypes(resolver);
				if ((basedOn == null) || (basedOn.Length == 0))
					return result;
				foreach (ITypeElement baseType in basedOn) {
					if (!typesHash.ContainsKey(baseType)) {
						typesHash.Add(baseType, baseType);
						IMemberElementCollection moreFoundMembers = FindMembers(resolver, baseType, name, filter, searchInAncestors, typesHash);
						if ((moreFoundMembers != null) && (moreFoundMembers.Count > 0))
							result.AddRange(moreFoundMembers);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Unlike the single-result FindMember, this keeps every match, for example all overloads
		/// of a method, and skips any matching element that isn't an IMemberElement.
		/// </summary>
		public static IMemberElementCollection FindMembers(ITypeElement type, string name, IElementFilter filter) {
			if ((type == null) || (name == null) || (name.Length == 0) || (filter == null))
				return null;
			LiteMemberElementCollection result = new LiteMemberElementCollection();
			IMemberElementCollection elements = type.Members;
			if (elements == null)
				return result;
			foreach (IElement element in elements) {
				if (filter.Apply(element) && (NamesMatch(element, name))) {
					IMemberElement mbr = element as IMemberElement;
					if (mbr != null)
						result.Add(mbr);
				}
			}
			return result;
		}

		public static IElementCollection FindMembers(ITypeElement element, string name) {
			return FindMembers(element, name, true);
		}

		public static IElementCollection FindMembers(ITypeElement element, string name, bool caseSensitive) {
			return FindMembers(element, name, caseSensitive, true);
		}

		public static IElementCollection FindMembers(ITypeElement element, string name, bool caseSensitive, bool useTypeArguments) {
			return FindElements(GetMembers(element), name, caseSensitive, useTypeArguments);
		}

		public static IElementCollection FindFields(ITypeElement element, string name, bool caseSensitive, bool useTypeArguemnts) {
			return FindElements(GetFields(element), name, caseSensitive, useTypeArguemnts);
		}

		public static IElementCollection FindStaticMembersOrTypes(ITypeElement element, string name) {
			return FindStaticMembersOrTypes(element, name, true);
		}

		public static IElementCollection FindStaticMembersOrTypes(ITypeElement element, string name, bool caseSensitive) {
			return FindStaticMembersOrTypes(element, name, caseSensitive, true);
		}

		public static IElementCollection FindStaticMembersOrTypes(ITypeElement element, string name, bool caseSensitive, bool useTypeArguemnts) {
			return FindElements(GetStaticMembersOrTypes(element), name, caseSensitive, useTypeArguemnts);
		}

		public static IElementCollection FindNonPrivateMembers(ITypeElement element, string name) {
			return FindNonPrivateMembers(element, name, true);
		}

		public static IElementCollection FindNonPrivateMembers(ITypeElement element, string name, bool caseSensitive) {
			return FindNonPrivateMembers(element, name, caseSensitive, true);
		}
		public static IElementCollection FindNonPrivateMembers(ITypeElement element, string name, bool caseSensitive, bool useTypeArguments) {
			return FindElements(GetNonPrivateMembers(element), name, caseSensitive, useTypeArguments);
		}

		/// <summary>
		/// A null type or null member list gives a new empty collection; members that are not
		/// IElement are skipped.
		/// </summary>
		public static IElementCollection GetNonPrivateMembers(ITypeElement element) {
			IElementCollection result = new IElementCollection();
			if ((element == null) || (element.Members == null))
				return new IElementCollection();
			IMemberElementCollection elements = element.Members;
			IEnumerator elementsEnumerator = elements.GetEnumerator();
			while(elementsEnumerator.MoveNext()) {
				IElement member = elementsEnumerator.Current as IElement;
				if ((member != null) && (ElementFilters.IsNonPrivateMember(member)))
					result.Add(member);
			}
			return result;
		}


		public static IElement FindTypeOrNamespace(IElement element, string name) {
			return FindTypeOrNamespace(element, name, false, false);
		}

		/// <summary>
		/// A dotted name such as "A.B" is resolved by walking from element's children one segment
		/// at a time, with the recursive flag ignored. A simple name is matched against the types
		/// and namespaces collected below element, recursively when asked.
		/// </summary>
		public static IElement FindTypeOrNamespace(IElement element, string name, bool recursive, bool caseSensitive) {
			if ((element == null) || (name == null) || (name.Length == 0))
				return null;
			if (NameIsComposite(name)) {
				IElementCollection list = GetElementsToSearch(element);
				return FindElementByFullName(list, name, caseSensitive);
			}
			IElementCollection elements = GetTypesOrNamespaces(element, recursive);
			return FindElement(elements, name, caseSensitive);
		}

		/// <summary>
		/// Source files use their cached lite elements when present, matching how
		/// CollectTypesOrNamespaces walks files.
		/// </summary>
		private static IElementCollection GetElementsToSearch(IElement element) {
			if (element == null)
				return null;
			ISourceFile sf = element as ISourceFile;
			if (sf != null)
				return GetFileElements(sf);
			return element.Children;
		}

		/// <summary>
		/// Returns the first element whose full name equals the location under the given case rule;
		/// an empty location gives null.
		/// </summary>
		public static IElement FindElementByLocation(IElementCollection elements, string location, bool caseSensitive) {
			if ((elements == null) || (elements.Count == 0) || (location == null) || (location == string.Empty))
				return null;
			for (int i = 0; i < elements.Count; i++) {
				IElement element = elements[i];
				if ((element != null) && (NamesMatch(element.FullName, location, caseSensitive)))
					return element;
			}
			return null;
		}

		/// <summary>
		/// Each element's own project decides case sensitivity, and an empty location gives null
		/// rather than an empty collection.
		/// </summary>
		public static IElementCollection FindElementsByLocation(IElementCollection elements, string location) {
			if ((elements == null) || (elements.Count == 0) || (location == null) || (location == string.Empty))
				return null;
			IElementCollection foundElements = new IElementCollection();
			for (int i = 0; i < elements.Count; i++) {
				IElement element = elements[i];
				if ((element != null) && (LocationsMatch(element, location))) {
					foundElements.Add(element);
				}
			}
			return foundElements;
		}

		/// <summary>
		/// Searches every namespace below element, element itself included when it is one, ignoring
		/// case.
		/// </summary>
		public static INamespaceElement FindNamespaceByLocation(IElement element, string location) {
			IElement foundNamespace = FindElementByLocation(GetNamespaces(element, true), location, false);
			return foundNamespace as INamespaceElement;
		}

		public static IElement FindTypeOrNamespaceByLocation(IElement element, string location, bool caseSensitive) {
			IElementCollection elements = GetTypesOrNamespaces(element, true);
			return FindElementByLocation(elements, location, caseSensitive);
		}

		public static IElementCollection FindTypesOrNamespacesByLocation(IElement element, string location) {
			IElementCollection elements = GetTypesOrNamespaces(element, true);
			return FindElementsByLocation(elements, location);
		}

		/// <summary>
		/// The results for each element are concatenated, so an element that sits below two of the
		/// inputs can appear twice.
		/// </summary>
		public static IElementCollection FindTypesOrNamespacesByLocation(IElementCollection elements, string location) {
			IElementCollection foundElements = new IElementCollection();
			for (int i = 0; i < elements.Count; i++) {
				IElementCollection founds = FindTypesOrNamespacesByLocation(elements[i], location);
				if ((founds != null) && (founds.Count > 0))
					foundElements.AddRange(founds);
			}
			return foundElements;
		}

		public static IElementCollection GetNamespaces(IElement element) {
			return GetNamespaces(element, false);
		}

		/// <summary>
		/// Returns direct child namespaces, or with findRecursive the namespace tree walked through
		/// namespaces only, including element itself when it is a namespace.
		/// </summary>
		public static IElementCollection GetNamespaces(IElement element, bool findRecursive) {
			IElementCollection result = new IElementCollection();
			if (element == null)
				return result;
			CollectElements(result, element, findRecursive, ElementFilters.Namespace);
			return result;
		}

		public static IElement FindTypeOrNamespaceInParents(IElement element, string name) {
			return FindTypeOrNamespaceInParents(element, name, true);
		}

		/// <summary>
		/// Tries the current element's child types and namespaces first, then the element's own
		/// name, and then climbs to the next enclosing type or namespace. For "Helper" used inside
		/// Outer.Inner, Inner's children are tried, then Inner itself, then Outer's children.
		/// </summary>
		public static IElement FindTypeOrNamespaceInParents(IElement element, string name, bool caseSensitive) {
			IElement result = null;
			IElement current = element;
			while(current != null) {
				result = FindTypeOrNamespace(current, name, false, caseSensitive);
				if (result != null)
					return result;
				if (NamesMatch(current, name, caseSensitive))
					return current;
				current = current.Parent;
				// Parents that are neither types nor namespaces, such as source files or methods,
				// are skipped, so the search continues at the next scope that can hold a type.
				while ((current != null) && (!IsTypeDeclarationOrNamespace(current)))
					current = current.Parent;
			}
			return result;
		}

		/// <summary>
		/// Searches direct children only, by signature part under the children's own case rule; the
		/// first match wins.
		/// </summary>
		public static IElement FindElementChild(IElement element, string name) {
			if (element == null)
				return null;
			IElementCollection children = element.Children;
			if (children == null)
				return null;
			for (int i = 0; i < children.Count; i++) {
				if (NamesMatch(children[i], name))
					return children[i];
			}
			return null;
		}

		/// <summary>
		/// Splits the full name on '.' and walks it: the first segment among elements, then the
		/// rest under it through FindInElement. "A.B.C" finds A in elements, B under A and C under
		/// B; a name without dots is a plain FindElement.
		/// </summary>
		public static IElement FindElementByFullName(IElementCollection elements, string fullName, bool caseSensitive) {
			if ((elements == null) || (elements.Count == 0) || (fullName == null) || (fullName.Length == 0))
				return null;
			if (fullName.IndexOf('.') < 0)
				return FindElement(elements, fullName, caseSensitive);
			string[] names = fullName.Split('.');
			IElement start = FindElement(elements, names[0], caseSensitive);
			if (start == null)
				return null;
			return FindInElement(start, names, 1, caseSensitive);
		}

		#endregion // FindElement(s)

		#region Signature parts utils

		/// <summary>
		/// Cuts the name at the first accent, so "List`1" gives "List" and a name without an accent
		/// is returned as it is.
		/// </summary>
		public static string RemoveSignaturePart(string name) {
			if ((name == null) || name == string.Empty)
				return string.Empty;
			string result = name;
			int accentIndex = result.IndexOf(CHAR_AccentChar);
			if (accentIndex >= 0)
				result = result.Substring(0, accentIndex);
			return result;
		}

		public static bool HasGenericNameSeparator(string name) {
			if ((name == null) || (name.Length == 0))
				return false;
			int accentIndex = name.IndexOf(CHAR_AccentChar);
			return accentIndex >= 0;
		}
		#endregion // Signature parts utils

		#region Parameters utils
		/// <summary>
		/// Both the parameter names and the written type names must be equal; a missing type on
		/// either side fails the match.
		/// </summary>
		public static bool ParametersMatch(IParameterElement srcParam, IParameterElement dstParam) {
			if ((srcParam == null) || (dstParam == null))
				return false;
			if ((srcParam.Type == null) || (dstParam.Type == null))
				return false;
			// Type names are compared with plain string equality, so the type test is ordinal and
			// case-sensitive, unlike the name test.
			return NamesMatch(srcParam, dstParam) && (srcParam.Type.Name == dstParam.Type.Name);
		}

		/// <summary>
		/// Two null collections match, one null does not, and otherwise counts and each position
		/// must match.
		/// </summary>
		public static bool ParametersMatch(IParameterElementCollection srcParams, IParameterElementCollection dstParams) {
			if ((srcParams == null) && (dstParams == null))
				return true;
			if ((srcParams == null) || (dstParams == null))
				return false;
			if (srcParams.Count != dstParams.Count)
				return false;
			for (int i = 0; i < srcParams.Count; i++) {
				if (!ParametersMatch(srcParams[i], dstParams[i]))
					return false;
			}
			return true;
		}
		#endregion // Parameters utils

		/// <summary>
		/// Returns the concrete types bound to the activated type parameters in parameter order;
		/// parameters that aren't activated are skipped, so the result can have fewer items than
		/// TypeParameters.
		/// </summary>
		public static ITypeReferenceExpressionCollection GetActivatedGenericTypeArguments(IGenericElement generic) {
			if (generic == null)
				return null;
			ITypeParameterCollection typeParameters = generic.TypeParameters;
			if (typeParameters == null)
				return null;
			LiteTypeReferenceExpressionCollection arguments = new LiteTypeReferenceExpressionCollection();
			int tpCount = typeParameters.Count;
			for (int i = 0; i < tpCount; i++) {
				ITypeParameter parameter = typeParameters[i];
				if ((parameter != null) && parameter.IsActivated) {
					ITypeReferenceExpression typeRef = parameter.ActivatedType;
					if (typeRef != null)
						arguments.Add(typeRef);
				}
			}
			return arguments;
		}

		/// <summary>
		/// Decides from the first element with the same signature part: it returns true only when
		/// both sides have parameters and they match, and false otherwise without looking at later
		/// elements.
		/// </summary>
		public static bool ContainsMemberWithParameters(IElementCollection elements, IElement member) {
			if ((elements == null) || (member == null))
				return false;
			IWithParameters mParams = member as IWithParameters;
			int count = elements.Count;
			for (int i = 0; i < count; i++) {
				IElement elem = elements[i];
				if ((elem != null) && NamesMatch(elem, member)) {
					IWithParameters wParam = elem as IWithParameters;
					if ((wParam != null) && (mParams != null) && ParametersMatch(wParam.Parameters, mParams.Parameters))
						return true;
					else
						return false;
				}
			}
			return false;
		}

		/// <summary>
		/// A null table means no duplicate check, so the member is always added; otherwise the
		/// member is added only if its full signature from SignatureBuilder isn't already a key.
		/// </summary>
		private static bool NeedToAddMember(Hashtable children, LiteMemberElement member) {
			if (children == null)
				return true;
			string s = SignatureBuilder.GetSignature(member);
			return !children.ContainsKey(s);
		}
		private static bool NeedToAddMember(Hashtable children, LiteMetaDataMemberElement member) {
			if (children == null)
				return true;
			string s = SignatureBuilder.GetSignature(member);
			return !children.ContainsKey(s);
		}
		internal static void AddMemberIfNeeded(LiteTypeElement parent, Hashtable children, LiteMemberElement member) {
			if (NeedToAddMember(children, member))
				parent.AddMember(member);
		}
		internal static void AddMemberIfNeeded(LiteMetaDataTypeElement parent, Hashtable children, LiteMetaDataMemberElement member) {
			if (NeedToAddMember(children, member))
				parent.AddMember(member);
		}
		/// <summary>
		/// A same-named child blocks members without parameters. Members with parameters are
		/// blocked only when ContainsMemberWithParameters finds matching parameters, so overloads
		/// with different parameter lists get through.
		/// </summary>
		internal static void AddMemberIfNeeded(LiteTypeElement parent, LiteMemberElement member) {
			if ((parent == null) || (member == null))
				return;
			IElement existing = FindElementChild(parent, GetSignaturePart(member));
			if ((existing != null) && !(member is IWithParameters))
				return;

			if (ContainsMemberWithParameters(parent.Children, member))
				return;
			parent.AddMember(member);
		}

		internal static void AddMemberIfNeeded(LiteMetaDataTypeElement parent, LiteMetaDataMemberElement member) {
			if ((parent == null) || (member == null))
				return;
			IElement existing = FindElementChild(parent, GetSignaturePart(member));
			if ((existing != null) && !(member is IWithParameters))
				return;

			if (ContainsMemberWithParameters(parent.Children, member))
				return;
			parent.AddMember(member);
		}

		public static IElementCollection GetTypesOrNamespaces(IElement element) {
			return GetTypesOrNamespaces(element, false);
		}

		/// <summary>
		/// Returns null when there is no source model service or no active solution.
		/// </summary>
		public static IResolvingCache GetResolvingCache() {
			ISourceModelService sourceModelService = ParserServices.SourceModelService;
			if (sourceModelService == null)
				return null;
			ISolutionElement solution = sourceModelService.ActiveSolution;
			return solution == null ? null : solution.ResolvingCache;
		}

		public static IElementCollection GetTypesOrNamespaces(IElement element, bool findRecursive) {
			IElementCollection result = new IElementCollection();
			if (element == null)
				return result;
			CollectTypesOrNamespaces(result, element, findRecursive);
			return result;
		}

		public static ICollection GetMembers(ITypeElement element) {
			return GetMembers(element, false);
		}

		/// <summary>
		/// Returns null, not an empty collection, when the type has no members; otherwise copies
		/// the members into a plain collection before applying the field filter.
		/// </summary>
		public static ICollection GetFields(ITypeElement element) {
			IMemberElementCollection typeMembers = element.Members;
			if ((typeMembers == null) || (typeMembers.Count == 0))
				return null;
			IElementCollection path = new IElementCollection();
			path.AddRange(typeMembers);
			return ElementFilters.Field.Apply(path);
		}

		/// <summary>
		/// The recursive flag doesn't change the result: the type's own member collection is
		/// returned, or a new empty one for a missing type or member list.
		/// </summary>
		public static ICollection GetMembers(ITypeElement element, bool findRecursive) {
			if ((element == null) || (element.Members == null))
				return new IElementCollection();
			return element.Members;
		}

		/// <summary>
		/// Nested types are included whatever their static flag, since they are reached through the
		/// type name like static members.
		/// </summary>
		public static ICollection GetStaticMembersOrTypes(ITypeElement element) {
			if (element == null)
				return new IElementCollection();
			IMemberElementCollection members = element.Members;
			if ((members == null) || (members.Count == 0))
				return new IElementCollection();
			IElementCollection result = new IElementCollection();
			int size = members.Count;
			for (int i = 0; i < size; i++) {
				IMemberElement member = members[i];
				if (member != null)
					if (member.IsStatic || (member is ITypeElement))
						result.Add(member);
			}
			return result;
		}

		/// <summary>
		/// Returns the written type's full signature, or an empty string for elements without a
		/// type.
		/// </summary>
		public static string GetSimpleElementTypeName(IElement element) {
			if ((element == null) || !(element is IHasType))
				return string.Empty;
			ITypeReferenceExpression typeRef = ((IHasType)element).Type;
			if (typeRef == null)
				return string.Empty;
			return typeRef.FullSignature;
		}

		/// <summary>
		/// Matches raw names with ordinal, case-sensitive equality and no signature parts, which
		/// suits namespace segment names.
		/// </summary>
		private static IElement FindElementFast(IEnumerable<IElement> elements, string name) {
		   foreach (IElement currentElement in elements) {
			  if (currentElement.Name == name)
				 return currentElement;
		   }
		   return null;
		}
		
		/// <summary>
		/// Finds or creates the namespace chain for a dotted name and returns its innermost
		/// namespace. For "A.B" with A present and B missing, A is reused and a new B is added
		/// under it. Once a segment is created, all later segments are created too, since there is
		/// nothing left to search.
		/// </summary>
		internal static LiteMetaDataNamespaceElement RequestMetaDataNamespace(IElementCollection list, string fullName) {
			if ((list == null) || string.IsNullOrEmpty(fullName))
				return null;
			IEnumerable<IElement> elements = list.GetEnumerable();
			LiteMetaDataNamespaceElement result = null;
			LiteElement existingElement = null;
			foreach (string namespaceName in fullName.Split('.')) {
				if (elements != null)
					existingElement = FindElementFast(elements, namespaceName) as LiteElement;

				if (existingElement == null) {
					// Clearing elements marks the branch as new, so the next segment is created
					// without a search.
					elements = null;
					existingElement = null;
					LiteMetaDataNamespaceElement ns = new LiteMetaDataNamespaceElement(namespaceName);
					if (result == null)
						list.Add(ns);
					else
						result.AddChild(ns);
					result = ns;
				}
				else {
					LiteMetaDataNamespaceElement ns = existingElement as LiteMetaDataNamespaceElement;
					if (ns != null) {
						result = ns;
						// Later segments are searched among this namespace's sub-namespaces only.
						elements = ns.AllNamespaces;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Same walk as RequestMetaDataNamespace but builds LiteNamespaceElement nodes; the first
		/// new namespace goes into the list, and later ones go under the previous namespace.
		/// </summary>
		internal static LiteNamespaceElement RequestNamespace(IElementCollection list, string fullName) {
			if ((list == null) || string.IsNullOrEmpty(fullName))
				return null;
			IEnumerable<IElement> elements = list.GetEnumerable();
			LiteNamespaceElement result = null;
			LiteElement existingElement = null;
			foreach (string namespaceName in fullName.Split('.')) {
				if (elements != null)
					existingElement = FindElementFast(elements, namespaceName) as LiteElement;

				if (existingElement == null) {
					elements = null;
					existingElement = null;
					LiteNamespaceElement ns = new LiteNamespaceElement(namespaceName);
					if (result == null) {
						list.Add(ns);
					}
					else {
						result.AddChild(ns);
					}
					result = ns;
				}
				else {
					LiteNamespaceElement ns = existingElement as LiteNamespaceElement;
					if (ns != null) {
						result = ns;
						elements = ns.AllNamespaces;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Places the element under the namespace path, creating missing namespaces. An empty
		/// namespace name makes RequestMetaDataNamespace return null, so the element is added to
		/// the collector's top level.
		/// </summary>
		internal static LiteElement PlaceElementToCollector(IElementCollection collector, string namespaceFullName, LiteElement element) {
			if ((collector == null) || (namespaceFullName == null) || (element == null))
				return null;
			LiteMetaDataNamespaceElement ns = RequestMetaDataNamespace(collector, namespaceFullName);
			if (ns == null) {
				if (collector != null)
					collector.Add(element);
			} else {
				ns.AddChild(element);
			}
			return element;
		}

		public static IAssemblyModel GetAssemblyModel(IElement element) {
			if (element == null)
				return null;
			return element.AssemblyModel;
		}

		/// <summary>
		/// Lite elements are returned as they are. Language elements are converted by
		/// LiteConverter, and the copy is parented to the original's parent so it sits at the same
		/// place in the tree. Any other element type gives null.
		/// </summary>
		public static IElement ReduceToCommonType(IElement element) {
			if (element is LiteElement)
				return element;
			LiteConverter converter = new LiteConverter();
			if (element is LanguageElement) {
				LanguageElement langElem = (LanguageElement)element;
				IElement convertedElement = converter.ConvertElement(langElem);
				if (convertedElement is IElementModifier)
					((IElementModifier)convertedElement).SetParent(element.Parent);
				return convertedElement;
			}
			return null;
		}

		/// <summary>
		/// Lite elements and elements with no project are returned unchanged; otherwise the
		/// project's source model finds the matching element in its snapshot structure.
		/// </summary>
		public static IElement FindElementInSnapshotStructure(IElement declaration) {
			if (declaration == null)
				return null;
			if (declaration is LiteElement)
				return declaration;
			if (declaration.Project == null)
				return declaration;
					 
			IProjectElement project = declaration.Project;
			ProjectSourceModelCache projectSourceModel = project.SourceModel;
			return projectSourceModel.FindElementInSnapshotStructure(declaration);
		}
		
		/// <summary>
		/// Both elements need the same number of files, two elements with no files are equal, and
		/// otherwise any pair with the same file name and name range makes them equal. For files
		/// [a.cs] and [a.cs] with name ranges that differ, the result is false.
		/// </summary>
		public static bool LocationsAreEqual(IElement first, IElement second) {
			if ((first == null) || (second == null))
				return false;

			IElement firstElement = first;
			IElement secondElement = second;

			int firstFilesCount = firstElement.Files.Count;
			int secondFilesCount = secondElement.Files.Count;
			if (firstFilesCount != secondFilesCount)
				return false;

			if ((firstFilesCount == 0) && (secondFilesCount == 0))
				return true;
			
			for (int i = 0; i < firstFilesCount; i++) {
				string sFile = firstElement.Files[i].Name;
				// NameRanges is indexed in step with Files, so index i gives the name range in
				// file i.
				TextRange sRange = firstElement.NameRanges[i];
				for (int j = 0; j < secondFilesCount; j++) {
					string dFile = secondElement.Files[j].Name;
					TextRange dRange = secondElement.NameRanges[j];
					if ((sFile == dFile) && (sRange == dRange))
						return true;
				} // end for j
			} // end for i

			return false;
		}

		/// <summary>
		/// Each node is passed through an as cast, so a node that isn't an IElement is visited as
		/// null.
		/// </summary>
		public static void VisitNodeList(NodeList list, IElementVisitor visitor) {
			if ((list == null) || (visitor == null))
				return;
			int nodeCount = list.Count;
			for (int i = 0; i < nodeCount; i++)
				visitor.Visit(list[i] as IElement);
		}

		public static string GetSimpleName(IProjectElement project, string name) {
			return GetSimpleName(project, name, false);
		}

		/// <summary>
		/// Without a language service the name is returned unchanged. For types, built-in names are
		/// first expanded to full type names before the language service shortens them for the
		/// project's language.
		/// </summary>
		public static string GetSimpleName(IProjectElement project, string name, bool isType) {
			if (!ParserServices.HasLanguageService)
				return name;
			ILanguageService languageService = ParserServices.LanguageService;
			if (isType && languageService.IsBuiltInType(name))
				name = languageService.GetFullTypeName(name);
			if (project != null)
				return languageService.GetSimpleName(name, project.Language);
			return languageService.GetSimpleName(name);
		}

		public static string GetSimpleName(IProjectElement project, IElement element) {
			string name = GetSignaturePart(element);
			bool isType = (element is ITypeElement) || (element is ITypeReferenceExpression);
			return GetSimpleName(project, name, isType);
		}

		/// <summary>
		/// The array type takes the base type's parent, so it resolves in the same scope as the
		/// element type.
		/// </summary>
		public static ITypeElement CreateArrayType(ITypeElement baseType, int rank) {
			LiteArrayTypeElement arrayType = new LiteArrayTypeElement(baseType, rank);
			arrayType.SetParent(baseType.Parent);
			return arrayType;
		}

		public static bool DeclarationsMatch(ISourceTreeResolver resolver, IElement first, IElement second) {
			return DeclarationsMatch(resolver, first, second, true);
		}

		/// <summary>
		/// Identical elements match, and aliases match by name. Activated generics are compared
		/// through their templates, while thisName and thatName keep the full names read before
		/// that step. Elements from referenced assemblies match by identity or name, and members
		/// may also match through overriding when checkOverriden is set.
		/// </summary>
		public static bool DeclarationsMatch(ISourceTreeResolver resolver, IElement first, IElement second, bool checkOverriden) {
			if ((first == null) || (second == null))
				return false;

			IElement thisDecl = first;
			IElement thatDecl = second;

			if (thisDecl == thatDecl)
				return true;

			if ((thisDecl is IAliasDeclaration) && (thatDecl is IAliasDeclaration))
				return thisDecl.Name == thatDecl.Name;
			string thisName = thisDecl.FullName;
			string thatName = thatDecl.FullName;
			if ((thisDecl is IGenericElement) && (thatDecl is IGenericElement)) {
				IGenericElement thisGeneric = (IGenericElement)thisDecl;
				IGenericElement thatGeneric = (IGenericElement)thatDecl;
				// The full names were captured above, so the template only affects identity,
				// location and override tests.
				if (thisGeneric.IsActivatedGeneric)
					thisDecl = thisGeneric.GenericTemplate;
				if (thatGeneric.IsActivatedGeneric)
					thatDecl = thatGeneric.GenericTemplate;
			}

			IProjectElement thisProject = first.Project;
			IProjectElement thatProject = second.Project;

			bool nameMatch;

			if (first.InReferencedAssembly && (second.InReferencedAssembly)) {
				nameMatch = (thisDecl == thatDecl) || (thisName == thatName);
				if (nameMatch)
					return true;
				if (!ElementFilters.IsMember(first) || !ElementFilters.IsMember(second))
					return false;
				return checkOverriden && resolver.IsDeclarationOverriden(thisDecl, thatDecl);
			}

			// Within one project, non-member pairs match by full name. Members need the same name
			// and location, an override link, or both to be extern members with the same name.
			if ((thisProject != null) && (thatProject != null) && (thisProject == thatProject)) {
				if (!ElementFilters.IsMember(first) && !ElementFilters.IsMember(second))
					return thisName == thatName;

				if ((thisName == thatName) &&
					LocationsAreEqual(thisDecl, thatDecl)) {
					return true;
				}

				if (checkOverriden && resolver.IsDeclarationOverriden(thisDecl, thatDecl))
					return true;
				
				if (thisName == thatName)
					return ElementFilters.IsExternMember(thisDecl) && ElementFilters.IsExternMember(thatDecl);
			}
			else if (IsNamespace(first) && IsNamespace(second)) {
				return thisName == thatName;
			}
			ILanguageService langService = ParserServices.LanguageService;
			if (((langService.SupportsRootMembers()) && (thisProject == null) || (thatProject == null)) && (thisName == thatName))
				return true;
			
			return false;
		}

		/// <summary>
		/// Returns null when no source model service is registered, without trying to resolve.
		/// </summary>
		public static IElement GetDeclaration(IElement element) {
			if (!ParserServices.HasSourceModelService)
				return null;
			ISourceModelService langService = ParserServices.SourceModelService;
			return langService.GetDeclaration(element);
		}

		public static IElement GetDeclaration(IElement element, bool restore) {
			if (!ParserServices.HasSourceModelService)
				return null;
			ISourceModelService langService = ParserServices.SourceModelService;
			return langService.GetDeclaration(element, restore);
		}

		/// <summary>
		/// Expressions are first resolved to their declaration, so searching from a usage finds
		/// references to the declared element. The whole active solution is searched, and an empty
		/// collection is returned when a service is missing.
		/// </summary>
		public static IElementCollection FindAllReferences(IElement element) {
			if (!ParserServices.HasSourceModelService || !ParserServices.HasRefactoringService)
				return new IElementCollection();
			IElement target = element;
			if (target is IExpression)
				target = GetDeclaration(target);
			ISourceModelService ssm = ParserServices.SourceModelService;
			IRefactoringService refactoring = ParserServices.RefactoringService;
			return refactoring.FindAllReferences(ssm.ActiveSolution, target);
		}

		public static IElementCollection FindAllReferences(IElement scope, IElement element) {
			if (!ParserServices.HasRefactoringService)
				return new IElementCollection();
			IElement target = element;
			if (target is IExpression)
				target = GetDeclaration(target);
			IRefactoringService refactoring = ParserServices.RefactoringService;
			return refactoring.FindAllReferences(scope, target);
		}

		/// <summary>
		/// Each reference whose enclosing type descends from the type contributes that enclosing
		/// type to the result.
		/// </summary>
		private static ITypeElement[] GetDescendants(ISourceTreeResolver resolver, ITypeElement type, IElementCollection references) {
			if ((type == null) || (references == null))
				return new ITypeElement[] {};
			ArrayList result = new ArrayList();
			for (int i = references.Count, count = 0; count < i; count++) { 
				IElement refElemenet = references[count];
				if (refElemenet != null) {
					ITypeElement refType = refElemenet.ParentType;
					if ((refType != null) && refType.DescendsFrom(resolver, type))
						result.Add(refType);
				}
			}
			return result.ToArray(typeof(ITypeElement)) as ITypeElement[];
		}

		public static ITypeElement[] GetDescendants(ITypeElement type) {
			if (!ParserServices.HasSourceModelService)
				return new ITypeElement[] {};
			ISourceModelService ssm = ParserServices.SourceModelService;
			return GetDescendants(type, ssm.ActiveSolution);
		}

		public static ITypeElement[] GetDescendants(ITypeElement type, IElement scope) {
			if ((type == null) || !ParserServices.HasSourceTreeResolver)
				return new ITypeElement[] {};
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			return GetDescendants(resolver, type, scope);
		}

		public static ITypeElement[] GetDescendants(ISourceTreeResolver resolver, ITypeElement type) {
			if (!ParserServices.HasSourceModelService)
				return new ITypeElement[] {};
			ISourceModelService ssm = ParserServices.SourceModelService;
			return GetDescendants(resolver, type, ssm.ActiveSolution);
		}

		/// <summary>
		/// BeginResolve and EndResolve bracket the search, and the finally block ends the resolve
		/// even when the search throws.
		/// </summary>
		public static ITypeElement[] GetDescendants(ISourceTreeResolver resolver, ITypeElement type, IElement scope) {
			if ((resolver == null) || (type == null))
				return new ITypeElement[] {};
			resolver.BeginResolve();
			try {
				DescendantReferencesSearcher searcher = new DescendantReferencesSearcher(resolver);
				IElementCollection refs = searcher.Search(scope, type);
				if ((refs == null) || (refs.Count == 0))
					return new ITypeElement[] {};
				return GetDescendants(resolver, type, refs);
			}
			finally {
				resolver.EndResolve();
			}
		}

		/// <summary>
		/// Rebuilds a type reference as lite nodes: wrappers become a new wrapper with the same
		/// resolve point, and otherwise the base type is converted first and the node becomes an
		/// array, pointer, qualified or simple reference. Type properties and, for generics, type
		/// arguments are then copied over.
		/// </summary>
		private static ITypeReferenceExpression CreateTypeReference(ITypeReferenceExpression type) {
			if (type == null)
				return null;
			if ((type is TypeReferenceExpressionWrapper) || (type is LiteTypeReferenceExpressionWrapper)) {
				IHasResolvePoint resolvePoint = (IHasResolvePoint)type;
				IElement scope = resolvePoint.ResolvePoint;
				LiteTypeReferenceExpressionWrapper p = new LiteTypeReferenceExpressionWrapper();
				p.ResolvePoint = scope;
				return p;
			}
			// A base type that is already a lite reference is returned as is by
			// CreateTypeReferenceExpression, so the new node shares it rather than copying it.
			ITypeReferenceExpression baseType = CreateTypeReferenceExpression(type.BaseType);
			ITypeReferenceExpression refExec = null;
			if (baseType != null)
				if (type.IsArrayType)
					refExec = new LiteArrayTypeReferenceExpression(baseType as LiteTypeReferenceExpression, ((ushort)type.Rank));
				else if (type.IsPointerType)
					refExec = new LitePointerTypeReferenceExpression(baseType as LiteTypeReferenceExpression);
				else
					refExec = new LiteQualifiedTypeReferenceExpression(type.Name, baseType as LiteTypeReferenceExpression);
			else
				refExec = new LiteSimpleTypeReferenceExpression(type.Name);
			LiteTypeReferenceExpression ltre = refExec as LiteTypeReferenceExpression;
			if (ltre != null)
				ltre.SetTypeProperties(type);
			if (!type.IsGeneric)
				return refExec;
			CreateTypeArguments(refExec, type.TypeArguments);
			return refExec; 
		}

		/// <summary>
		/// Converts each reference in order; an empty or null input gives a new empty collection.
		/// </summary>
		private static ITypeReferenceExpressionCollection CreateTypeReferences(ITypeReferenceExpressionCollection typeRefs) {
			if ((typeRefs == null) || (typeRefs.Count == 0))
				return new LiteTypeReferenceExpressionCollection();
			LiteTypeReferenceExpressionCollection result = new LiteTypeReferenceExpressionCollection();
			for (int i = typeRefs.Count, count = 0; count < i; count++) { 
				result.Add(CreateTypeReference(typeRefs[count]));
			}
			return result;
		}

		private static void CreateTypeArguments(ITypeReferenceExpression typeRef, ITypeElement type) {
			ITypeReferenceExpressionCollection activatedGenericTypeArguments = GetActivatedGenericTypeArguments(type);
			CreateTypeArguments(typeRef, activatedGenericTypeArguments);
		}

		/// <summary>
		/// Arguments are attached only to lite references; an empty list or a reference that isn't
		/// lite leaves the target unchanged.
		/// </summary>
		private static void CreateTypeArguments(ITypeReferenceExpression typeRef, ITypeReferenceExpressionCollection typeRefs) {
			if ((typeRefs == null) || (typeRefs.Count <= 0))
				return;
			LiteTypeReferenceExpression ltre = typeRef as LiteTypeReferenceExpression;
			if (ltre != null) {
				ITypeReferenceExpressionCollection arguments = CreateTypeReferences(typeRefs);
				ltre.AddTypeArguments(arguments);
			}
		}

		/// <summary>
		/// Builds the namespace qualifier from the outside in, stopping at stop. For namespace B
		/// inside A with no stop, it gives B qualified by A; a parent that isn't a namespace ends
		/// the chain with a simple reference.
		/// </summary>
		private static ITypeReferenceExpression CreateTypeReference(INamespaceElement nameSpace, IElement stop) {
			if (nameSpace == null)
				return null;
			ITypeReferenceExpression baseType = null;
			IElement nameSpaceElementParent = nameSpace.Parent;
			if ((nameSpaceElementParent != stop) && (nameSpace != stop))
				baseType = CreateTypeReference(nameSpaceElementParent as INamespaceElement, stop);
			if (baseType != null)
				return new LiteQualifiedTypeReferenceExpression(nameSpace.Name, baseType as LiteTypeReferenceExpression);
			return new LiteSimpleTypeReferenceExpression(nameSpace.Name);
		}

		/// <summary>
		/// Walks the reference's BaseType chain testing identity with the element; no name
		/// comparison is done.
		/// </summary>
		private static bool TypeReferenceContainsElement(ITypeReferenceExpression ancestor, IElement element) {
			if ((ancestor == null) || (element == null))
				return false;
			if (ancestor == element)
				return true;
			return TypeReferenceContainsElement(ancestor.BaseType, element);
		}
		
		public static ITypeReferenceExpression CreateTypeReferenceExpression(IElement element, string typeName, bool isPointer) {
			bool isManaged = ParserServices.LanguageService.HasManagedPointers();
			return CreateTypeReferenceExpression(element, typeName, isPointer, isManaged);
		}

		/// <summary>
		/// Creates a simple reference by name and wraps it in a pointer when asked, parented to
		/// element so it resolves from there.
		/// </summary>
		public static ITypeReferenceExpression CreateTypeReferenceExpression(IElement element, string typeName, bool isPointer, bool isManaged) {
			LiteTypeReferenceExpression newType = new LiteSimpleTypeReferenceExpression(typeName);
			if (isPointer)
				newType = new LitePointerTypeReferenceExpression(newType) {ReferenceType = TypeReferenceType.Pointer, IsManaged = isManaged};
			newType.SetParent(element);
			return newType;
		}

		public static ITypeReferenceExpression CreateTypeReferenceExpression(IElement type) {
			return CreateTypeReferenceExpression(type, false);
		}

		public static ITypeReferenceExpression CreateTypeReferenceExpression(IElement type, bool isPointer) {
			return CreateTypeReferenceExpression(type, isPointer, ParserServices.LanguageService.HasManagedPointers());
		}

		/// <summary>
		/// A const-volatile member sets both flags; otherwise each flag is copied separately.
		/// </summary>
		private static void SetLiteMemberFlags(LiteMemberElement member, LiteTypeReferenceExpression typeRef) {
			if ((member == null) || (typeRef == null))
				return;
			if (member.IsConstVolatile) {
				typeRef.IsConst = true;
				typeRef.IsVolatile = true;
			} else {
				typeRef.IsConst = member.IsConst;
				typeRef.IsVolatile = member.IsVolatile;
			}
		}
		/// <summary>
		/// Converts a type or type reference into a lite reference. A lite reference input is
		/// returned as the same instance when no pointer is wanted. For pointers, a clone is
		/// wrapped, so the original isn't reparented, and member const/volatile flags are copied
		/// onto the pointer.
		/// </summary>
		public static ITypeReferenceExpression CreateTypeReferenceExpression(IElement type, bool isPointer, bool isManaged) {
			if (type == null)
				return null;
			LiteTypeReferenceExpression originalType = null;
			if (type is LiteTypeReferenceExpression)
				originalType = (LiteTypeReferenceExpression)type;
			else if (type is ITypeElement)
				originalType = CreateTypeReference((ITypeElement)type) as LiteTypeReferenceExpression;
			else
				originalType = CreateTypeReference(type as ITypeReferenceExpression) as LiteTypeReferenceExpression;
			if (!isPointer)
				return originalType;
			if (originalType == null)
				return null;
			LiteTypeReferenceExpression newTypeRef = originalType.Clone() as LiteTypeReferenceExpression;
			if (newTypeRef == null)
				return null;
			LitePointerTypeReferenceExpression newType = new LitePointerTypeReferenceExpression(newTypeRef);
			newType.ReferenceType = TypeReferenceType.Pointer;
			newType.IsManaged = isManaged;
			SetLiteMemberFlags(type as LiteMemberElement, newType);
			newType.SetParent(type);
			return newType;
		}

		public static ITypeReferenceExpression CreateTypeReference(ITypeElement type) {
			return CreateTypeReference(type, null);
		}

		/// <summary>
		/// Builds a reference for a type declaration, qualifying it through enclosing types and
		/// namespaces up to stop. Class C in namespace N gives C qualified by N. Anonymous and
		/// array types get their own reference kinds, and generics take their activated type
		/// arguments.
		/// </summary>
		public static ITypeReferenceExpression CreateTypeReference(ITypeElement type, IElement stop) {
			if (type == null)
				return null;
			
			IAnonymousTypeElement anonymousType = type as IAnonymousTypeElement;
			if (anonymousType != null)
				return new LiteAnonymousTypeReferenceExpression(anonymousType);
			
			if (type is IArrayTypeElement) {
				IArrayTypeElement arrayType = (IArrayTypeElement)type;
				ITypeReferenceExpression baseType = CreateTypeReference(arrayType.BaseType, stop);
				return new LiteArrayTypeReferenceExpression(baseType as LiteTypeReferenceExpression, ((ushort)arrayType.Rank));
			}
			ITypeReferenceExpression baseTypeRef = null;
			IElement elementParent = type.Parent;
			// Qualification stops when the type itself or its parent is stop, so callers can get a
			// name relative to a scope.
			if ((elementParent != null) && (elementParent != stop) && (type != stop)) {
				if (elementParent is ITypeElement)
					baseTypeRef = CreateTypeReference((ITypeElement)elementParent, stop);
				else if (elementParent is INamespaceElement)
					baseTypeRef = CreateTypeReference((INamespaceElement)elementParent, stop);
			}
			ITypeReferenceExpression result = null;
			if (baseTypeRef != null)
				if (type.IsGeneric) {
					result = new LiteQualifiedGenericTypeReferenceExpression(type.Name, baseTypeRef as LiteTypeReferenceExpression);
					CreateTypeArguments(result, type);
				}
				else
					result = new LiteQualifiedTypeReferenceExpression(type.Name, baseTypeRef as LiteTypeReferenceExpression);
			else {
				if (type.IsGeneric) {
					result = new LiteSimpleGenericTypeReferenceExpression(type.Name);
					CreateTypeArguments(result, type);
				}
				else
					result = new LiteSimpleTypeReferenceExpression(type.Name);
			}
			return result;
		}

		/// <summary>
		/// Each element is cloned one by one, and an empty or null collection gives null rather
		/// than an empty copy.
		/// </summary>
		internal static LiteElementCollection CloneLiteElementCollection(LiteElementCollection coll) {
			if ((coll == null) || (coll.Count == 0))
				return null;
			LiteElementCollection result = new LiteElementCollection();
			for (int i = 0; i < coll.Count; i++) {
				LiteElement elem = coll[i];
				result.Add(elem.Clone());
			}
			return result;
		}

		/// <summary>
		/// Elements without a project are treated as case-insensitive; otherwise the project
		/// decides for the element.
		/// </summary>
		public static bool IsCaseSensitive(IElement element) {
			if (element == null)
				return false;
			IProjectElement project = element.Project;
			if (project == null)
				return false;
			return project.IsCaseSensitive(element);
		}
			/// <summary>
			/// The property is public, non-abstract and has no delimited block. It is only parented
			/// to the type, not added to its members, and creation fails with null when the type's
			/// first file isn't a SourceFile.
			/// </summary>
			internal static IPropertyElement CreateProperty(ITypeElement parent, string name, string type) {
				if (parent == null)
					return null;
				SourceFile sf = parent.FirstFile as SourceFile;
				if (sf == null)
					return null;
				LiteSimpleTypeReferenceExpression simpleType = new LiteSimpleTypeReferenceExpression(type);
				LitePropertyElement newProperty = new LitePropertyElement(name, simpleType);
				newProperty.Visibility = MemberVisibility.Public;
				newProperty.IsAbstract = false;
				newProperty.HasDelimitedBlock = false;
				newProperty.SetParent(parent);
				return newProperty;
			}

		/// <summary>
		/// Checks by identity whether the element is the primary ancestor reference or any
		/// reference along its BaseType chain, then does the same for each secondary ancestor.
		/// </summary>
		public static bool IsAncestorForType(ITypeElement type, IElement element) {
			if ((type == null) || (element == null))
				return false;
			if (TypeReferenceContainsElement(type.PrimaryAncestor, element))
				return true;
			ITypeReferenceExpressionCollection secondaryAncestors = type.SecondaryAncestors;
			if ((secondaryAncestors == null) || (secondaryAncestors.Count == 0))
				return false;
			foreach (ITypeReferenceExpression typeRef in secondaryAncestors) {
				if (TypeReferenceContainsElement(typeRef, element))
					return true;
			}
			return false;
		}

	 
	  /// <summary>
	  /// A reference counts as global when its child named "global" is a qualified alias expression
	  /// marked IsGlobal.
	  /// </summary>
	  public static bool IsGlobalNameSpaceReference(INamespaceReference reference) {
		 if (reference == null)
			 return false;
		 IQualifiedAliasExpression expression = reference.FindChildByName("global") as IQualifiedAliasExpression;
		 return (expression != null) && (expression.IsGlobal);
	  }

	  /// <summary>
	  /// Rebuilds the dotted name from the first-child chain, which holds the last segment first,
	  /// stopping at the global alias. For a chain B, then A, then the global alias, the text grows
	  /// from "B." to "A.B." and the trailing '.' is trimmed, giving "A.B".
	  /// </summary>
	  public static string GetGlobalNamespaceName(INamespaceReference reference) {
		 if (reference == null)
			 return string.Empty;
		 if (!IsGlobalNameSpaceReference(reference))
			 return string.Empty;
		 string result = string.Empty;
		 IElement current = null;
		 if (reference.Children.Count == 0) {
			 return string.Empty;
		 }
		 current = reference.Children[0];
		 while ((current != null) && !IsGlobalQualifiedAliasExpr(current as IQualifiedAliasExpression)) {
			 result = current.Name + CHAR_Separator + result;
			 if (current.Children.Count == 0) {
				 current = null;
			 } else {
				 current = current.Children[0];
			 }
		 }
		 return result.TrimEnd(CHAR_Separator);
	  }
	#endregion
	}
}
