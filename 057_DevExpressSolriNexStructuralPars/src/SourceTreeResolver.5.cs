using System;
using System.Collections;
using DevExpress.SolriNex.Common;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
namespace DevExpress.SolriNex.StructuralParser
{
	public partial class SourceTreeResolver : ISourceTreeResolver
	{
		/// <summary>
		/// Finds the type a foreach-style loop yields for the given collection type. An array gives
		/// its element type. Other types are tried first through a generic IList, ICollection or
		/// IEnumerable in their ancestry, then through a public parameterless GetEnumerator whose
		/// return type has a Current property. Returns null when none of these apply.
		/// </summary>
		private IElement ResolveIterationElementType(IElement element)
		{
			if (element == null)
				return null;
			ITypeReferenceExpression typeRefExpression = element as ITypeReferenceExpression;
			if(typeRefExpression != null)
			{
				IExpression expression = typeRefExpression.Source;
				if (expression == null)
					return null;
				return ResolveExpression(expression);
			}
			IArrayTypeElement arrayType = element as IArrayTypeElement;
			if(arrayType != null)
			{
				return arrayType.BaseType;
			}
			ITypeElement type = element as ITypeElement;
			if (type == null)
				return null;
			// Inspect generic list / collection / enumerable interfaces
			IElement result = ResolveIterationElementTypeFromInterface(type);
			if (result != null)
				return result;
			// Try to get element type by GetEnumerator() method 
			return ResolveIterationElementTypeFromEnumerator(type);
		}
		private bool IsArrayInterface(ITypeElement type)
		{
			if (type == null)
				return false;		
			string typeFullName = type.FullName;
			// The comparison ignores case, and the backtick arity suffix restricts the match to
			// the one-parameter generic forms.
			return (string.Compare(typeFullName, "system.collections.generic.IList`1", true) == 0) || (string.Compare(typeFullName, "system.collections.generic.ICollection`1", true) == 0)
				|| (string.Compare(typeFullName, "system.collections.generic.IEnumerable`1", true) == 0);
		}
		private IElement ResolveIterationElementTypeFromInterface(ITypeElement type)
		{
			Hashtable typesHash = new Hashtable();
			return ResolveIterationElementTypeFromInterface(typesHash, type);
		}
		private IElement ResolveIterationElementTypeFromInterface(Hashtable typesHash, ITypeElement type)
		{
			if (type == null)
				return null;
			// The hashtable records interfaces already visited, so a cycle in the base type graph
			// returns null instead of recursing forever.
			if (typesHash.ContainsKey(type))
				return null;
			// Matching interfaces return before being recorded; their first type argument is the
			// element type.
			if (IsArrayInterface(type))
				return ResolveIterationElementTypeFromArrayInterface(type);
			// Base types are searched depth first, and the first interface that yields a result
			// wins.
			typesHash.Add(type, type);
			ITypeElement[] types = ResolveBaseTypes(type);
			if (types == null)
				return null;
			int count = types.Length;
			for (int i = 0; i < count; ++i)
			{
				ITypeElement baseType = types[i];
				IElement result = ResolveIterationElementTypeFromInterface(typesHash, baseType);
				if (result != null)
					return result;
			}
			return null;
		}
		private IElement ResolveIterationElementTypeFromArrayInterface(ITypeElement type)
		{
			if (type == null)
				return null;
			ITypeParameterCollection typeParams = type.TypeParameters;
			if (typeParams == null || typeParams.Count == 0)
				return null;
			ITypeParameter typeParam = typeParams[0];
			ITypeReferenceExpression found = typeParam.ActivatedType;
			return ResolveType(found);
		}
		private IElement ResolveIterationElementTypeFromEnumerator(ITypeElement type)
		{
			if (type == null)
				return null;
			// The final argument to FindMember is true here and for Current below, so these
			// lookups are not limited to members declared on the type itself.
			IMethodElement getEnumeratorMethod = type.FindMember("GetEnumerator", ElementFilters.PublicParameterLessMethod, true) as IMethodElement;
			if (getEnumeratorMethod == null)
				return null;
			ITypeElement returnType = ResolveElementType(getEnumeratorMethod) as ITypeElement;
			if (returnType == null)
				return null;
			IPropertyElement current = returnType.FindMember("Current", ElementFilters.Property, true) as IPropertyElement;
			if (current == null)
				return null;
			return ResolveElementType(current);
		}
		private IElement ResolveImplicitVariableType(IElement element)
		{
			if (element == null)
				return null;
			IVariableDeclarationStatement varDeclStatement = element as IVariableDeclarationStatement;
			if (varDeclStatement == null)
				return null;
			//Type is Object if infer is off
			if (SourceModelUtils.IsInferOptionOff(element))
				return ResolveType(element, "System.Object");
			// A loop variable takes its type from the collection it iterates, so this check runs
			// before the initializer is looked at.
			IElement elementInsideForEach = ResolveImplicitVariableTypeInsideForEach(varDeclStatement);
			if (elementInsideForEach != null)
				return elementInsideForEach;
			IExpression initializer = varDeclStatement.Expression;
			if (initializer != null)
			{
				PrimitiveExpression primitiveExpression = initializer as PrimitiveExpression;
				// A bare null literal has no type of its own, so a variable initialized with it is
				// given System.Object.
				if (primitiveExpression != null && primitiveExpression.IsNullLiteral && primitiveExpression.PrimitiveType == PrimitiveType.Void)
					return ResolveType(primitiveExpression, "System.Object");
				else
					return ResolveExpression(initializer);
			}
			// An implicit variable with no initializer outside a loop cannot be inferred.
			return null;
		}
		private IElement ResolveImplicitLambdaParameterType(IElement element)
		{
			if (element == null)
				return null;
			ILambdaImplicitlyTypedParam param = element as ILambdaImplicitlyTypedParam;
			if (param == null)
				return null;
			IAnonymousMethodExpression methodExp = param.Parent as IAnonymousMethodExpression;
			if (methodExp == null)
				return null;
			// A parameter that already has a type is not implicitly typed, so inference does not
			// apply.
			if (param.Type != null)
				return null;
			LambdaInferenceResult result = ResolveLambdaExpression(methodExp);
			if (result == null)
				return null;
			Hashtable paramsInferencePair = result.LambdaParameters;
			if (paramsInferencePair == null)
				return null;
			// The inference result maps parameter names to their inferred type references. A name
			// with no entry resolves to null.
			ITypeReferenceExpression found = paramsInferencePair[param.Name] as ITypeReferenceExpression;
			return ResolveType(found);
		}
		private IElement ResolveQueryIdent(IElement element)
		{
			if (element == null)
				return null;
			// An identifier is first tried as the range variable of an "in" clause, then as the
			// name brought in by "into".
			IElement ident = ResolveQueryIdentInsideInExpression(element);
			if (ident != null)
				return ident;
			ident = ResolveQueryIdentInsideIntoExpression(element);
			if (ident != null)
				return ident;
			return null;
		}
		private IElement ResolveQueryIdentInsideIntoExpression(IElement element)
		{
			if (element == null)
				return null;
			IExpression into = null;
			IElement parent = element.Parent;
			if (parent != null)
			{
				if (parent is IIntoExpression || parent is IJoinIntoExpression)
					into = parent as IExpression;
			}
			if (into == null)
				return null;
			IQueryExpression query = into.GetParent(LanguageElementType.QueryExpression) as IQueryExpression;
			if (query == null)
				return null;
			IExpression translation = query.Translation;
			if (translation == null)
				return null;
			// The "into" name is found in the query translation by matching its exact source
			// range, so it must come from the same parse as the query.
			IElement previous = FindChildByNameRange(translation, element.FirstNameRange);
			return ResolveType(previous);
		}
		private IElement ResolveType(IElement element)
		{
			if (element == null)
				return null;
			IExpression expression = element as IExpression;
			if (expression != null)
				return expression.Resolve(this);
			return ResolveElementType(element);
		}
		private IElement FindChildByNameRange(IElement element, SourceRange nameRange)
		{
			if (element == null)
				return null;
			IElementFilter filter = new PredicateElementFilter( delegate(IElement testElement) 
			{ 
				if (testElement == null) return false; 
				return (testElement.FirstNameRange== nameRange); 
			} );
			IEnumerable<IElement> enumerator = SourceModelUtils.GetElementEnumerator(element, filter);
			IEnumerator<IElement> enumer = enumerator.GetEnumerator();
			if (!enumer.MoveNext())
				return null;
			return enumer.Current;
		}
		private IElement ResolveQueryIdentInsideInExpression(IElement element)
		{
			IQueryIdent ident = element as IQueryIdent;
			if (ident == null)
				return null;
			IInExpression inExpression = ident.Parent as IInExpression;
			if (inExpression == null)
				return null;
			IExpression expression = inExpression.Expression;
			if (expression == null)
				return null;
			IElement elementType = ResolveExpression(expression);
			if (elementType == null)
				return null;
			return ResolveIterationElementType(elementType);
		}
		private IElement ResolveTypeDefType(IElement type)
		{
			if (type == null)
				return null;
			IExpression expression = type as IExpression;
			if (expression == null)
				return null;
			IElement declaration = FindFirstDeclaration(expression);
			if (declaration == null)
				return null;
			IFieldElement field = declaration as IFieldElement;
			if (field == null)
				return null;
			if (!field.IsTypeDef)
				return null;
			return ResolveElementType(field);
		}
		private IElement DoResolveElementType(IElement element)
		{
			// Complex pointer, array and nullable elements already describe a type, so they are
			// returned as they are.
			if (IsComplexPointer(element) || IsArray(element) || IsNullable(element))
				return element;
			IMethodElement method = element as IMethodElement;
			if (method != null)
			{
				// Constructors and destructors have no return type of their own; they resolve to
				// the type that declares them.
				if (method.IsConstructor || method.IsDestructor)
					return method.ParentType;
			}
			IElement result = ResolveElementTypeDeclaration(element);
			if (result == null)
				return null;
			// A declaration that resolves to itself gives no type, and is treated as unresolved so
			// the caller cannot loop.
			if (result == element)
				return null;
			result = ResolveFixedSizeBuffer(element, result);
			// A field found as the type comes from a typedef-style chain, so resolution goes on
			// until it reaches something that is not a field.
			if (result is IFieldElement)
				return DoResolveElementType(result);
			else
				return result;
		}
		private IElement ResolveFixedSizeBuffer(IElement element, IElement type)
		{
			bool fixedBuffer = false;
			IFieldElement field = element as IFieldElement;
			if (field != null)
				fixedBuffer = field.IsFixedSizeBuffer;
			IVariableDeclarationStatement variable = element as IVariableDeclarationStatement;
			if (variable != null)
				fixedBuffer = variable.IsFixedSizeBuffer;
			// A fixed-size buffer is exposed as a pointer to its element type, so the element type
			// is wrapped in a new type reference. The flags follow the signature of
			// LiteModelUtils.CreateTypeReferenceExpression.
			if (fixedBuffer)
				return LiteModelUtils.CreateTypeReferenceExpression(type, true, false);
			return type;
		}
		private IElement ResolveElementTypeInternal(IElement element)
		{
			IResolvingCache cache = GetResolvingCache();
			if (cache == null)
				return DoResolveElementType(element);
			// A cached null is a valid answer here: either the element could not be resolved or
			// its resolution is still in progress further up the call stack.
			if (cache.ContainsElementType(element))
				return cache.GetElementType(element);
			// add null as mark for search in progress
			IElement result = null;
			// Storing null before resolving marks this element as in progress, so a recursive
			// request for the same element reads null from the cache instead of recursing without
			// end.
			cache.AddElementType(element, result);
			try
			{
				// The finally block replaces the in-progress marker even when resolution throws;
				// otherwise the element would stay cached as null for good.
				result = DoResolveElementType(element);
			}
			finally
			{
				// add actual value for search results
				cache.AddElementType(element, result);
			}
			return result;
		}
		private ITypeElement FindElementInCoreAssembly(string fullName, bool isCaseSensitive)
		{
			string assemblyPath = AssemblyReferenceManager.Instance.GetCoreAssemblyPath();
			return FindElementInAssembly(assemblyPath, fullName, isCaseSensitive);
		}
		private ITypeElement FindElementInAssembly(string assemblyPath, string fullName, bool isCaseSensitive)
		{
			return AssemblyReferenceManager.Instance.FindElementByFullName(assemblyPath, fullName, isCaseSensitive) as ITypeElement;
		}
		private ITypeElement ResolveSystemXElement(IElement start)
		{
			return ResolveType(start, "System.Xml.Linq.XElement") as ITypeElement;
		}
		private ITypeElement ResolveSystemXDocument(IElement start)
		{
			return ResolveType(start, "System.Xml.Linq.XDocument") as ITypeElement;
		}
		private ITypeElement ResolveXNamespace(IElement start)
		{
			return ResolveType(start, "System.Xml.Linq.XNamespace") as ITypeElement;
		}
		private ITypeElement ResolveSystemIEnumerableOfXElement(IElement start)
		{
			ILanguageService service = ParserServices.LanguageService;
			ElementBuilder builder = service.GetActiveElementBuilder();
			if (builder == null)
				return null;
			ITypeElement iEnumerable = ResolveSystemGenericIEnumerable(start);
			if (iEnumerable == null)
				return null;
			ITypeElement xElement = ResolveSystemXElement(start);
			if (xElement == null)
				return null;
			ITypeReferenceExpression reference = LiteModelUtils.CreateTypeReferenceExpression(xElement);
			if (reference == null)
				return null;
			ITypeReferenceExpressionCollectionImpl typeRefList = new ITypeReferenceExpressionCollectionImpl();
			typeRefList.Add(reference);
			// Builds IEnumerable<XElement> by activating the generic IEnumerable with the single
			// argument XElement. If either type or the element builder is unavailable, the result
			// is null.
			return GenericElementActivator.ActivateGenericElementIfNeeded(iEnumerable, typeRefList) as ITypeElement;
		}
		private bool IsSystemNamespace(IElement element)
		{
			if (element == null)
				return false;
			if (element.ElementType != LanguageElementType.Namespace)
				return false;
			if (!element.InReferencedAssembly)
				return false;
			if (element.Name != "System")
				return false;
			return true;
		}
		/// <summary>
		/// A type counts as a core type only when it comes from a referenced assembly and sits
		/// directly in the System namespace, so a source type with the same name does not match.
		/// </summary>
		private bool IsCoreType(ITypeElement type, string typeName)
		{
			if (type == null)
				return false;
			if (!type.InReferencedAssembly)
				return false;
			if (type.Name != typeName)
				return false;
			return IsSystemNamespace(type.Parent);
		}
		private bool IsSystemObject(ITypeElement type)
		{
			return IsCoreType(type, "Object");
		}
		private bool IsSystemDelegate(ITypeElement type)
		{
			return IsCoreType(type, "Delegate");
		}
		private bool IsSystemMulticastDelegate(ITypeElement type)
		{
			return IsCoreType(type, "MulticastDelegate");
		}
		private string GetParentReferenceExpressionName(IElement start)
		{
			if (start == null)
				return null;
			if (start.Parent == null)
				return null;
			if (!(start.Parent is IReferenceExpression))
				return null;
			IReferenceExpression referenceExpression = (IReferenceExpression)start.Parent;
			// A name is returned only when start is the qualifier, as in the "a" of "a.b".
			// Otherwise the result is null.
			if (referenceExpression.Source == start)
				return LiteModelUtils.GetSignaturePart(referenceExpression);
			else
				return null;
		}
		private bool IsConst(IElement element)
		{
			if (element == null)
				return false;
			if (element is IFieldElement)
				return ((IFieldElement)element).IsConst;
			if (element is IVariableDeclarationStatement)
				return ((IVariableDeclarationStatement)element).IsConst;
			return false;
		}
		private bool ContainsTypeAccessedElement(IElementCollection elements)
		{
			if (elements == null)
				return false;
			int count = elements.Count;
			for (int i = 0; i < count; ++i)
			{
				if (LiteModelUtils.IsStaticMember(elements[i]))
					return true;
				if (LiteModelUtils.IsEnumElement(elements[i]))
					return true;
				if (IsConst(elements[i]))
					return true;
				if (LiteModelUtils.IsTypeDeclaration(elements[i]))
					return true;
			}
			return false;
		}
		private IElementCollection GetMembersFromImplicitVariables(IElementCollection elements)
		{
			if (elements == null)
				return null;
			IElementCollection members = new IElementCollection();
			int count = elements.Count;
			for (int i = 0; i < count; ++i)
			{
				IElement element = elements[i];
				if (elements[i] is ILocalDeclaration)
				{
					ILocalDeclaration variableDecl = (ILocalDeclaration)element;
					if (variableDecl.IsImplicit)
					{
						IMemberElement member = variableDecl.ParentMember;
						if (member != null)
							members.Add(member);
					}
				}

			}
			return members;
		}
		/// <summary>
		/// Tries the whole dotted name first. If that fails, the name is rebuilt one segment at a
		/// time. A segment that is not found by full name is looked up as a member of the last
		/// element found. The result holds at most one element, and is empty when any segment
		/// cannot be resolved.
		/// </summary>
		private ArrayList ResolveUsingFullName(IElement start, string fullName)
		{
			if ((fullName == null) || (fullName == string.Empty))
				return null;
			ArrayList result = new ArrayList();
			IElement element = FindElementByFullName(start, fullName);
			if (element != null)
			{
				result.Add(element);
				return result;
			}
			string[] names = fullName.Split('.');
			string finfFullName = string.Empty;
			IElement lastType = null;
			for (int i = 0; i < names.Length; i++)
			{
				string cuttedName = CutFullName(start, names[i]);
				if (i == 0)
					finfFullName = cuttedName;
				else
					finfFullName = GetFullName(new string[] { finfFullName, cuttedName });
				element = FindElementByFullName(start, finfFullName);
				if (element != null)
				{
					lastType = element;
				}
				else
				{
					IElementCollection declarations = FindDeclarationsInContext(lastType, start as IExpression, cuttedName);
					if (declarations != null && declarations.Count > 0)
					{
						// Only the first matching declaration carries on the walk. Later overloads
						// or duplicates are ignored.
						lastType = declarations[0];
					}
					else
					{
						lastType = null;
						break;
					}
				}
			}
			if (lastType != null)
				result.Add(lastType);
			return result;
		}
		private IMemberElement GetBaseMember(ITypeElement type, IMemberElement target)
		{
			Hashtable types = new Hashtable();
			return GetBaseMember(types, type, target);
		}
		/// <summary>
		/// Looks for the member that target overrides, going depth first through the base types.
		/// The shared hashtable stops repeat visits when interfaces are inherited along several
		/// paths.
		/// </summary>
		private IMemberElement GetBaseMember(Hashtable types, ITypeElement type, IMemberElement target)
		{
			ITypeElement[] baseTypes = ResolveBaseTypes(type);
			if (baseTypes == null)
				return null;
			if (baseTypes.Length == 0)
				return null;
			IMemberElement baseMember = null;
			foreach (ITypeElement baseType in baseTypes)
			{
				if (types.ContainsKey(baseType))
					continue;
				types.Add(baseType, baseType);
				baseMember = FindBaseMemberDeclaration(baseType, target) as IMemberElement;
				if (baseMember != null)
				{
					// A member declared with "new" hides the base member rather than overriding
					// it, so the search moves on to the next base type at the same level.
					if (baseMember.IsNew)
						continue;
					if (CheckBaseMemberVirtualModifier(baseMember))
						return baseMember;
					if (baseMember.IsAbstract)
						return baseMember;
				}			
				baseMember = GetBaseMember(types, baseType, target);
				if (baseMember != null)
					return baseMember;
			}
			return null;
		}
		private bool IsNativeUnmanagedType(ITypeElement type)
		{
			if (type == null)
				return false;
			IProjectElement project = type.Project;
			if (project == null)
				return false;
			ILanguageService service = ParserServices.LanguageService;
			if (service == null)
				return false;
			// Languages with implicit pointers never treat a type as native unmanaged here.
			if (service.SupportsImplicitPointers())
				return false;
			// Only native classes and structs that are not ref or value types count as unmanaged.
			return (!(type is IRefClassElement))
					&& (!(type is IRefStructElement))
					&& (!(type is IValueClassElement))
					&& (!(type is IValueStructElement));
		}
		private void ResolveSecondaryAncestors(List<ITypeElement> collector, ITypeElement type)
		{
			if (type == null)
				return;
			ArrayList baseTypes = ResolveBaseTypesList(type, type.SecondaryAncestors);
			if (baseTypes == null || baseTypes.Count == 0)
				return;
			foreach (IElement element in baseTypes)
			{
				ITypeElement baseType = element as ITypeElement;
				if (baseType != null)
					collector.Add(baseType);
			}
			
		}
		/// <summary>
		/// Enums derive only from System.Enum, and delegates only from the delegate base types. All
		/// other types list the primary ancestor first, then the secondary ancestors. System.Object
		/// and null have no base types.
		/// </summary>
		private ITypeElement[] ResolveBaseTypesInternal(ITypeElement type)
		{
			if (type == null)
				return new ITypeElement[0];
			if (IsSystemObject(type))
				return new ITypeElement[0];
			List<ITypeElement> tempBaseTypes = new List<ITypeElement>();
			if (type is IEnumerationElement)
			{
				ITypeElement enumType = ResolveSystemEnumType(type);
				if (enumType != null)
					tempBaseTypes.Add(enumType);
				return tempBaseTypes.ToArray();
			}
			if (type is IDelegateElement && !IsSystemDelegate(type))
			{
				ITypeElement result = null;
				// MulticastDelegate's own base is Delegate. Every other delegate type gets
				// MulticastDelegate as its base.
				if (IsSystemMulticastDelegate(type))
					result = ResolveSystemDelegateType(type);
				else
					result = ResolveSystemMultiCastDelegateType(type);
				if (result != null)
					tempBaseTypes.Add(result);
				return tempBaseTypes.ToArray();
			}
			ITypeReferenceExpression typeReference = type.PrimaryAncestor;
			if (typeReference != null)
			{
				ITypeElement baseType = ResolveExpression(typeReference) as ITypeElement;
				// If the normal expression resolution fails, the reference is asked to resolve
				// itself as a fallback.
				if (baseType == null)
					baseType = typeReference.Resolve(this) as ITypeElement;
				if (baseType != null)
					tempBaseTypes.Add(baseType);
			}
			ResolveSecondaryAncestors(tempBaseTypes, type);
			// A class or struct whose listed ancestors are all interfaces, or that lists none,
			// gets System.Object or System.ValueType put at the front. The one exception is a
			// native unmanaged type, which gets no base types at all.
			if (!ContainsNonInterfaceTypes(tempBaseTypes) && !(type is IInterfaceElement))
			{
				if (IsNativeUnmanagedType(type))
					return new ITypeElement[0];
				ITypeElement valueType = null;
				if (type is IStructElement)
					valueType = ResolveSystemValueType(type);
				else
					valueType = ResolveSystemObject(type);
				if (valueType != null)
					tempBaseTypes.Insert(0, valueType);
			}
			// Interfaces are given System.Object as an implied base so that Object members can be
			// found through them.
			if (type is IInterfaceElement)
			{
				ITypeElement objectType = ResolveSystemObject(type);
				if (objectType != null)
					tempBaseTypes.Insert(0, objectType);
			}
			return tempBaseTypes.ToArray();
		}

		private ITypeElement[] GetBaseTypesFromCache(ITypeElement type)
		{
			lock(this)
			{
				if (type == null)
					return new ITypeElement[0];
				// A null cache means caching is switched off, and the caller is expected to
				// resolve without it.
				if (_BaseTypesCache == null)
					return null;
				object item = _BaseTypesCache[type];
				return item as ITypeElement[];
			}
		}
		private void AddToBaseTypesCache(ITypeElement type, ITypeElement[] baseTypes)
		{
			lock(this)
			{
				if (type == null)
					return;
				if (_BaseTypesCache == null)
					return;
				// The first stored result for a type is kept, and later adds for it are ignored.
				if (_BaseTypesCache.ContainsKey(type))
					return;
				_BaseTypesCache.Add(type, baseTypes);
			}
		}
		/// <summary>
		/// Collects the transitive base types in depth-first order. The hashtable keeps each type
		/// in the list only once, even for diamond-shaped inheritance.
		/// </summary>
		private void ResolveAllBaseTypes(ArrayList result, Hashtable hash, ITypeElement type)
		{
			if (hash == null || result == null || type == null)
				return;
			ITypeElement[] bases = ResolveBaseTypes(type);
			int count = bases.Length;
			for (int i = 0; i < count; ++i)
			{
				ITypeElement currType = bases[i];
				if (currType == null)
					continue;
				if (hash.ContainsKey(currType))
					continue;
				hash.Add(currType, currType);
				result.Add(currType);
				ResolveAllBaseTypes(result, hash, currType);
			}
		}
		private IElementCollection FilterMembers(IElementCollection members, IExpressionCollection arguments, bool filterByArguments)
		{
			return FilterMembers(members, arguments, filterByArguments, false);
		}
		private IElementCollection FilterMembers(IElementCollection members, IExpressionCollection arguments, bool filterByArguments, bool skipOverloadResolution)
		{
			return FilterMembers(members, arguments, filterByArguments, skipOverloadResolution, false);
		}
		private IElementCollection FilterMembers(IElementCollection members, IExpressionCollection arguments, bool filterByArguments, bool skipOverloadResolution, bool checkExtensionMethod)
		{
			IElementCollectionFilter filter = new MemberWithParametersFilter(this, arguments, true) { SkipOverloadResolution = skipOverloadResolution, CheckExtensionMethod = checkExtensionMethod, ArgumentCanBeUnresolved = filterByArguments };
			IElementCollection methods = filter.Apply(members);
			// Languages that allow calls without parentheses can read "x(i)" as indexing into the
			// value of x. When no member matches as a call, members whose type has a matching
			// indexer are tried instead.
			if ((methods == null || methods.Count == 0) && ParserServices.LanguageService.SupportsParenslessCalls())
				if (filterByArguments)
					return FilterMembersWithIndexersType(members, arguments, skipOverloadResolution);
			return methods;
		}
		private IElementCollection FilterMembersWithIndexersType(IElementCollection members, IExpressionCollection arguments, bool skipOverloadResolution)
		{
			if (members == null || members.Count == 0)
				return IElementCollection.Empty;
			IElementCollection result = new IElementCollection();
			for (int i = 0; i < members.Count; i++) 
			{
				IHasType hasType = members[i] as IHasType;
				if (hasType == null)
					continue;
				if (hasType.Type == null)
					continue;
				IElement type = ResolveType(hasType.Type);
				if (type == null)
					continue;
				if (type is ITypeElement)
				{
					IElement indexer = FindIndexer((ITypeElement)type, arguments);
					if (indexer != null)
						result.Add(hasType);
				}
				else if (type is ITypeReferenceExpression)
					if (IsArrayIndexer((ITypeReferenceExpression)type, arguments))
						result.Add(hasType);
			}
			return result;
		}
		private bool IsArrayIndexer(ITypeReferenceExpression typeRef, IExpressionCollection arguments)
		{
			if (typeRef == null || typeRef.TypeReferenceType != TypeReferenceType.Array)
				return false;
			if (arguments == null)
				return false;
			int args = arguments.Count;
			// The argument count must equal the array rank, and every argument must convert
			// implicitly to System.Int32. For example, a rank-2 array needs exactly two
			// int-compatible arguments.
			if (args == 0 || args != typeRef.Rank)
				return false;
			foreach (IExpression arg in arguments)
			{
				IElement resolvedArg = ResolveType(arg);
				IElement intType = ResolveCoreType("System.Int32", false);
				if (!TypeComparer.HasConversion(this, intType, resolvedArg, TypeConversionMode.ImplicitConversion))
					return false;
			}
			return true;
		}
		private bool ContainsNonInterfaceTypes(List<ITypeElement> types)
		{
			if (types == null || types.Count == 0)
				return false;		
			for (int i = 0; i < types.Count; ++i)
			{
				if (!(types[i] is IInterfaceElement))
					return true;
			}
			return false;
		}
		private ITypeElement GetParentType(IElement element)
		{
			return FindParentType(element);
		}
		private bool IsAttributeInitializerLeft(IExpression expression)
		{
			if (expression == null)
				return false;
			IAttributeVariableInitializer attrVariable = expression.GetParent(LanguageElementType.AttributeVariableInitializer) as IAttributeVariableInitializer;
			if (attrVariable == null)
				return false;
			if (attrVariable.LeftSide != expression)
				return false;
			return (expression.GetParent(LanguageElementType.Attribute) != null);
		}
		private bool IsAttributeAssignmentLeft(IExpression expression)
		{
			if (expression == null)
				return false;
			IAssignmentExpression assignExpression = expression.GetParent(LanguageElementType.AssignmentExpression) as IAssignmentExpression;
			if (assignExpression == null)
				return false;
			if (assignExpression.LeftSide != expression)
				return false;
			return (expression.GetParent(LanguageElementType.Attribute) != null);

		}
		private IElement ResolveDelegateMethodCallType(IExpression source)
		{
			if (source == null)
				return null;
			IElement element = ResolveExpression(source);
			IDelegateElement delegateElement = element as IDelegateElement;
			if (delegateElement != null)
				return ResolveType(delegateElement.Type);
			return null;
		}
		private void GetLocalDeclarations(IElement element, IElementCollection result)
		{
			if (element == null)
				return;
			// A method's implicit variable is added ahead of the locals it contains.
			if (element is IMethodElement)
			{
				IMethodElement method = (IMethodElement)element;
				if (method.HasImplicitVariable)
					result.Add(method.ImplicitVariable);
			}
			IEnumerable<IElement> children = element.AllChildren;
			if (children == null)
				return;
			foreach(IElement child in children)
			{
				if (ElementFilters.IsLocal(child))
					result.Add(child);
				// Recursion walks every nested child, so locals in inner blocks and lambdas are
				// collected too.
				GetLocalDeclarations(child, result);
			}
		}
		private LocalDeclarationCache CreateLocalDeclarationCache(IElement key)
		{
			if (key == null)
				return null;
			IElementCollection localDeclarations = new IElementCollection();
			GetLocalDeclarations(key, localDeclarations);
			return new LocalDeclarationCache(localDeclarations, IsLanguageCaseSensitive(key));
		}
		private IElement GetParentAspxVariableOrHtmlAttribute(IElement start)
		{
			if (start == null)
				return null;
			HtmlAttribute parentAttribute = start.GetParent(LanguageElementType.HtmlAttribute) as HtmlAttribute;
			// An HtmlAttribute takes precedence over an enclosing ASPX variable.
			if (parentAttribute != null)// Can use resolver inside HtmlAttribute
				return parentAttribute;
			IBaseVariable variable = start.GetParent(LanguageElementType.Variable, LanguageElementType.InitializedVariable) as IBaseVariable;
			while (variable != null)
			{
				if (variable.IsAspxTag)
					return variable;
				variable = variable.GetParent(LanguageElementType.Variable, LanguageElementType.InitializedVariable) as IBaseVariable;
			}
			return null;
		}
		private LocalDeclarationCache GetLocalDeclarationCache(IElement start)
		{
			lock(this)
			{
				if (start == null)
					return null;
				// The cache key is the closest enclosing property, method or event. Markup code
				// without one of these uses its ASPX variable or HTML attribute as the key.
				IElement parentElement = start.ParentProperty;
				if (parentElement == null)
					parentElement = start.ParentMethod;
				if (parentElement == null)
					parentElement = start.ParentEvent;
				if (parentElement == null)
				{
					IElement aspxVariableOrHtmlAttribute = GetParentAspxVariableOrHtmlAttribute(start);
					if (aspxVariableOrHtmlAttribute != null)
						parentElement = aspxVariableOrHtmlAttribute;
				}
				if (parentElement == null)
					return null;
				if (_LocalDeclarationCaches == null)
					return null;
				LocalDeclarationCache newLocalDeclarationCache = null;
				// A cache is built only once per key. The lock keeps two threads from building and
				// adding the same key.
				if (!_LocalDeclarationCaches.ContainsKey(parentElement))
				{
					newLocalDeclarationCache = CreateLocalDeclarationCache(parentElement);
					_LocalDeclarationCaches.Add(parentElement, newLocalDeclarationCache);
				}
				return (LocalDeclarationCache)_LocalDeclarationCaches[parentElement];
			}
		}
		private IElementCollection FindInstanceMemberDeclarations(IExpression element, IExpressionCollection arguments, bool searchOnlyInCurrentClass, bool filterByArguments)
		{
			IElementCollection declarations = FindDeclarationForExpression(element, filterByArguments);
			if (declarations == null || declarations.Count == 0)
				return null;		
			IElement firstElement = declarations[0];
			string memberName = firstElement.Name;
			ITypeElement type = firstElement.ParentType;
			// A plain variable is returned as it is. Only implicit variable declarations go on to
			// the member lookup below.
			if (firstElement is IBaseVariable)
			{
				IVariableDeclarationStatement variableDeclStatement = firstElement as IVariableDeclarationStatement;
				if (variableDeclStatement == null || !variableDeclStatement.IsImplicit)
					return declarations;
			}
			//Replace method definitions with prototypes if needed
			declarations = AddPrototypesIfNeeded(declarations);
			IElementCollection members = GetMemberDeclarationsList(declarations);
			if (members != null && members.Count > 0)
				return members;
			// When nothing is found in the current type and the search is not limited to it, the
			// base types are searched.
			if (!searchOnlyInCurrentClass)
			{
				Hashtable types = new Hashtable();
				bool canCheckInterfaces = CanCheckInterfaces(type);
				return FindMethodDeclarationsInBaseTypes(types, element, type, memberName, arguments, filterByArguments, canCheckInterfaces);
			}
			return null;
		}
		private IElementCollection AddPrototypesIfNeeded(IElementCollection declarations)
		{
			if (declarations == null)
				return null;
			ILanguageService service = ParserServices.LanguageService;
			// In languages that split declarations into prototypes and implementations, each
			// method is swapped for its prototypes when it has any.
			if (!service.SupportsPrototypesAndImplementations())
				return declarations;
			IElementCollection result = new IElementCollection();
			foreach (IElement element in declarations)
			{
				IMethodElement method = element as IMethodElement;
				if (method != null)
				{
					IMethodPrototypeElement[] prototypes = FindPrototypes(method);
					if (prototypes != null)
						result.AddRange(prototypes);
					else
						result.Add(method);
				}
				else
					result.Add(element);
			}
			return result;
		}

		private IElementCollection FindExtensionMethodDeclarations(IExpression element, IExpressionCollection arguments, bool filterByArguments)
		{
			if (element == null)
				return null;
			return FindExtensionMethods(element, arguments, filterByArguments);
		}

		private IElementCollection FindExtensionMethods(IExpression element, IExpressionCollection arguments, bool filterByArguments)
		{
			if (element == null)
				return null;
			IProjectElement project = GetProject(element);
			IElementCollection result = null;
			bool isLanguageCaseSensitive = IsLanguageCaseSensitive(element);
			// Namespaces are searched from the innermost outward. At each level source
			// declarations come before project-indexed ones, and the first level that gives a
			// matching result wins. After that come the default, root and referenced namespaces,
			// in that order.
			for (INamespaceElement parentNS = GetParentNamespace(element); parentNS != null; parentNS = GetParentNamespace(parentNS))
			{
				result = FindExtensionMethods(parentNS, element, arguments, isLanguageCaseSensitive);
				if (result != null && result.Count > 0)
				{
					result = FilterExtensionMethods(result, element, arguments, filterByArguments);
					if (result != null && result.Count > 0)
						return result;
				}
				if (project != null)
				{
					string name = LiteModelUtils.GetSignaturePart(element, false);
					result = project.FindExtensionMethods(parentNS.FullName, name, isLanguageCaseSensitive);
					if (result != null && result.Count > 0)
					{
						result = FilterExtensionMethods(result, element, arguments, filterByArguments);
						if (result != null && result.Count > 0)
							return result;
					}
				}
			}
			result = FindExtensionMethodsInDefaultNamespace(project, element, arguments, isLanguageCaseSensitive);
			if (result != null && result.Count > 0)
				return result;
			result = FindExtensionMethodsInRootNamespace(project, element, arguments, isLanguageCaseSensitive);
			if (result != null && result.Count > 0)
				return result;
			result = FindExtensionMethodsInReferencedNamespaces(project, element, arguments, isLanguageCaseSensitive);
			if (result != null && result.Count > 0)
				return result;
			return null;
		}
	}
}
