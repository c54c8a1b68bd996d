/*
 * Produces activated, type-substituted copies of generic elements and members. The public entry
 * points take either explicit type arguments or a call expression. For members written without
 * type arguments, the types are inferred from the call arguments through TypeInference, and any
 * gaps are filled with System.Object. CreateElement clones the generic template and binds each
 * cloned type parameter to a resolve point of the supplied type. It then collects every matching
 * type reference in the clone's subtree into a table before replacing them, and descends into
 * nested generics with a map that drops shadowed parameters. Delegate members are instead patched
 * in place by matching parameter type names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.SolriNex.StructuralParser
{
	#region GenericElementActivator
	/// <summary>
	/// Holds static methods only; the private constructor stops outside code from creating
	/// instances.
	/// </summary>
	public sealed class GenericElementActivator
	{
		private GenericElementActivator()
		{
		}

		#region ReplaceGenericValues

		#region FindTypeParameter
		/// <summary>
		/// Returns the first key of typesMap that is an ITypeParameter whose name matches according
		/// to LiteModelUtils.NamesMatch. Hashtable order is unspecified, so when two keys match,
		/// either may be returned. A null map or a null or empty name gives null.
		/// </summary>
		private static ITypeParameter FindTypeParameter(Hashtable typesMap, string name)
		{
			if (typesMap == null || name == null || name.Length == 0)
				return null;
			IDictionaryEnumerator enumerator = typesMap.GetEnumerator();
			while (enumerator.MoveNext())
			{
				ITypeParameter parameter = enumerator.Key as ITypeParameter;
				if (parameter != null && LiteModelUtils.NamesMatch(name, parameter.Name, true))
					return parameter;
			}
			return null;
		}
		#endregion

		#region GetTypeReferencesToReplace
		/// <summary>
		/// Maps each type reference found among target's descendants, but not target itself, to its
		/// replacement. The table is filled completely before any replacement, so child collections
		/// are never modified while they are being walked.
		/// </summary>
		private static Hashtable GetTypeReferencesToReplace(IElement target, Hashtable typesMap)
		{
			if (target == null || typesMap == null)
				return null;
			Hashtable types = new Hashtable();
			GetTypeReferencesToReplaceFromNodeList(types, target.Children, typesMap);
			return types;
		}
		#endregion

		#region GetTypeReferencesToReplaceFromNode
		/// <summary>
		/// Adds an entry only for a type reference with no Source whose name matches a mapped type
		/// parameter. The mapped type is cloned so that each replaced occurrence gets its own node;
		/// for example, two uses of T under T→int yield two separate int references.
		/// </summary>
		private static void GetTypeReferencesToReplaceFromNode(Hashtable table, IElement node, Hashtable typesMap)
		{
			if (!(node is ITypeReferenceExpression))
				return;
			ITypeReferenceExpression typeReference = node as ITypeReferenceExpression;

			if (typeReference.Source != null)
				return;
			ITypeParameter parameter = FindTypeParameter(typesMap, typeReference.Name);
			if (parameter == null)
				return;
			ITypeReferenceExpression realType = typesMap[parameter] as ITypeReferenceExpression;
			if (realType == null)
				return;
			
			realType = realType.Clone() as ITypeReferenceExpression;
			if (realType == null)
				return;
			table[typeReference] = realType;
		}
		#endregion
		#region GetTypeReferencesToReplaceFromNodeList
		private static void GetTypeReferencesToReplaceFromNodeList(Hashtable table, IElementCollection nodes, Hashtable typesMap)
		{
			if (nodes == null)
				return;
			
			int count = nodes.Count;

			// Walks depth-first: each node is checked itself, and then its children are visited
			// with a map narrowed for that node.
			for (int i = 0; i < count; i++)
			{
				IElement node = nodes[i];
				GetTypeReferencesToReplaceFromNode(table, node, typesMap);
				GetTypeReferencesToReplace(table, node, typesMap);
			}
		}
		#endregion
		#region GetTypeReferencesToReplace
		/// <summary>
		/// Recurses into target's children with the map returned by GetGenericTypeParameters. When
		/// that map is empty, for example because a nested generic redeclares every mapped
		/// parameter, the whole subtree is skipped.
		/// </summary>
		private static void GetTypeReferencesToReplace(Hashtable table, IElement target, Hashtable typesMap)
		{
			Hashtable typeParameters = GetGenericTypeParameters(target, typesMap);
			if (typeParameters == null || typeParameters.Count == 0)
				return;
			GetTypeReferencesToReplaceFromNodeList(table, target.Children, typeParameters);
		}
		#endregion

		#region ReplaceTypeParameters
		private static void ReplaceTypeParameters(IElement target, Hashtable typesMap)
		{
			Hashtable types = GetTypeReferencesToReplace(target, typesMap);
			if (types == null || types.Count == 0)
				return;
			IDictionaryEnumerator enumerator = types.GetEnumerator();
			while (enumerator.MoveNext())
			{
				ITypeReferenceExpression oldType = enumerator.Key as ITypeReferenceExpression;
				ITypeReferenceExpression newType = enumerator.Value as ITypeReferenceExpression;
				if (oldType != null && newType != null)
					ReplaceNodeOrDetailNode(oldType, newType);
			}
		} 
		#endregion

		#region GetGenericTypeParameters
		/// <summary>
		/// Gives null for elements that are not IGenericElement or whose IsGeneric is false.
		/// </summary>
		private static ITypeParameterCollection GetGenericTypeParameters(IElement type)
		{
			IGenericElement generic = type as IGenericElement;
			if (generic == null)
				return null;
			if (!generic.IsGeneric)
				return null;
			return generic.TypeParameters;
		}
		/// <summary>
		/// A non-generic element passes the map through unchanged. For a generic one, this builds a
		/// new map without the parameters whose names the element redeclares, so an inner
		/// method&lt;T&gt; inside a class&lt;T&gt; keeps its own T. Each kept parameter also
		/// receives a fresh clone of its type as its activated type.
		/// </summary>
		private static Hashtable GetGenericTypeParameters(IElement type, Hashtable typesMap)
		{
			ITypeParameterCollection typeParameters = GetGenericTypeParameters(type);
			if (typeParameters == null || typeParameters.Count == 0)
				return typesMap;
			Hashtable table = new Hashtable();
			IDictionaryEnumerator enumerator = typesMap.GetEnumerator();
			while (enumerator.MoveNext())
			{
				ITypeParameter parameter = enumerator.Key as ITypeParameter;
				if (parameter == null)
					continue;
				if (typeParameters.Find(parameter.Name) != null)
					continue;
				ITypeReferenceExpression typeReference = typesMap[parameter] as ITypeReferenceExpression;
				if (typeReference == null)
					continue;
				table.Add(parameter, typeReference);
				SetActivatedType(parameter, typeReference.Clone() as ITypeReferenceExpression);
			}
			return table;
		} 
		#endregion
		#endregion

		#region CreateGenericType
		#region GetTypesMap
		/// <summary>
		/// Builds a name-keyed map of the parameters that already carry an ActivatedType, for use
		/// with delegate members. Unnamed or unactivated parameters are skipped, and Dictionary.Add
		/// throws if two parameters share a name.
		/// </summary>
		private static Dictionary<string, ITypeReferenceExpression> GetTypesMap(ITypeParameterCollection typeParameters)
		{
			if (typeParameters == null)
				return null;
			Dictionary<string, ITypeReferenceExpression> typesMap = new Dictionary<string, ITypeReferenceExpression>();
			foreach (ITypeParameter parameter in typeParameters) 
			{
				string name = parameter.Name;
				if (string.IsNullOrEmpty(name))
					continue;
				ITypeReferenceExpression realType = parameter.ActivatedType;
				if (realType == null)
					continue;
				typesMap.Add(name, realType);
			}
			return typesMap;
		}
		/// <summary>
		/// Pairs parameters and types by position, so the counts must be equal or null is returned.
		/// Each type is turned into a resolve point, recorded as the parameter's activated type,
		/// and parented to the parameter's parent so that it resolves in the declaring scope.
		/// </summary>
		private static Hashtable GetTypesMap(ITypeParameterCollection typeParameters, ITypeReferenceExpressionCollection realTypes)
		{
			if (typeParameters == null || realTypes == null)
				return null;
			if (typeParameters.Count != realTypes.Count)
				return null;
			Hashtable typesMap = new Hashtable();
			int count = typeParameters.Count;
			for (int i = 0; i < count; i++)
			{
				ITypeParameter parameter = typeParameters[i];
				ITypeReferenceExpression realType = CreateResolvePoint(realTypes[i]);
				typesMap.Add(parameter, realType);
				SetActivatedType(parameter, realType);
				((IElementModifier)realType).SetParent(parameter.Parent);
			}
			return typesMap;
		}
		#endregion

		#region Common

		#region CompleteElement
		/// <summary>
		/// Asks the element's assembly model to complete the element; does nothing when there is no
		/// element or no assembly model.
		/// </summary>
		private static void CompleteElement(IElement element)
		{
			if (element == null)
				return;
			IAssemblyModel assembly = element.AssemblyModel;
			if (assembly == null)
				return;
			assembly.CompleteElement(element, true);
		} 
		#endregion

		#region SetActivatedType
		private static void SetActivatedType(ITypeParameter param, ITypeReferenceExpression realType)
		{
			ITypeParameterModifier paramModifier = param as ITypeParameterModifier;
			if (paramModifier == null || realType == null)
				return;
			paramModifier.SetActivatedType(realType);
		} 
		#endregion

		#region CreateResolvePoint
		private static ITypeReferenceExpression CreateResolvePoint(ITypeReferenceExpression typeReference)
		{
			ITypeReferenceExpressionModifier typeModifier = typeReference as ITypeReferenceExpressionModifier;
			if (typeModifier == null)
				return null;
			return typeModifier.CreateResolvePoint();
		}
		#endregion

		#region ReplaceNodeOrDetailNode
		/// <summary>
		/// Performs the swap through the old node's parent, so a node without a modifiable parent
		/// is left in place.
		/// </summary>
		private static void ReplaceNodeOrDetailNode(IElement oldNode, IElement newNode)
		{
			if (oldNode == null || newNode == null)
				return;
			IElementModifier elementModifier = oldNode.Parent as IElementModifier;
			if (elementModifier == null)
				return;
			
			elementModifier.ReplaceChild(oldNode, newNode);
		}
		#endregion 
    
		#region SetParent
		private static void SetParent(IElement element, IElement parent)
		{
			IElementModifier elementModifier = element as IElementModifier;
			if (elementModifier == null || parent == null)
				return;
			elementModifier.SetParent(parent);
		}
		#endregion

		#region ReduceToCommonType
		/// <summary>
		/// Reduces the element and each type through LiteModelUtils.ReduceToCommonType and replaces
		/// types with a new collection. Entries that do not reduce to a type reference are dropped,
		/// so the count can shrink and cause CreateElement's count check to fail.
		/// </summary>
		private static void ReduceToCommonType(ref IElement element, ref ITypeReferenceExpressionCollection types)
		{
			element = LiteModelUtils.ReduceToCommonType(element);
			if (types == null)
				return;
			LiteTypeReferenceExpressionCollection newTypes = new LiteTypeReferenceExpressionCollection();
			for (int i = 0; i < types.Count; i++) 
			{
				ITypeReferenceExpression typeReference = LiteModelUtils.ReduceToCommonType(types[i]) as ITypeReferenceExpression;
				if (typeReference != null)
					newTypes.Add(typeReference);
			}
			types = newTypes;
		} 
		#endregion

		#region GetTypeArguments
		/// <summary>
		/// Only reference expressions carry explicit type arguments; anything else gives null,
		/// which the callers treat as no activation.
		/// </summary>
		private static ITypeReferenceExpressionCollection GetTypeArguments(IExpression expr)
		{
			if (expr == null) return null;
			if (!(expr is IReferenceExpression)) return null;
			return ((IReferenceExpression)expr).TypeArguments;
		}
		#endregion
    
		#region GetArguments
		/// <summary>
		/// Extracts call arguments from method calls, from method references (through
		/// ArgumentsHelper) or from constructor initializers. Any other expression gives null.
		/// </summary>
		private static IExpressionCollection GetArguments(IExpression expr)
		{
			if (expr == null)
				return null;
			if (expr is IMethodCallExpression)
				return ((IMethodCallExpression)expr).Arguments;
			if (expr is IMethodReferenceExpression)
				return ArgumentsHelper.GetArguments((IMethodReferenceExpression)expr);
			if (expr is IConstructorInitializerElement)
				return ((IConstructorInitializerElement)expr).Arguments;
			return null;
		} 
		#endregion

		#region CreateObjectTypeReference
		/// <summary>
		/// Builds a System.Object reference with an empty source range. It serves as the fallback
		/// for type parameters that inference did not bind.
		/// </summary>
		private static ITypeReferenceExpression CreateObjectTypeReference()
		{
			TypeReferenceExpression prefix = new TypeReferenceExpression("System");
			return new TypeReferenceExpression("Object", SourceRange.Empty, prefix);
		}
		#endregion

		#region GetTypeReferences
		/// <summary>
		/// Builds the type argument list in the generic's parameter order, looking up inferred
		/// types by parameter name; a missing entry becomes System.Object. For Method&lt;T, U&gt;
		/// where inference found only T as int, the list is int, System.Object. A null table gives
		/// an empty list, and an empty list leaves the member unactivated.
		/// </summary>
		private static ITypeReferenceExpressionCollection GetTypeReferences(IGenericElement generic, Hashtable typeParameters)
		{
			if (generic == null)
				return null;
			LiteTypeReferenceExpressionCollection result = new LiteTypeReferenceExpressionCollection();
			ITypeParameterCollection typeParams = generic.TypeParameters;
			if (typeParameters == null)
				return result;
			foreach (ITypeParameter param in typeParams) 
			{
				object value = typeParameters[param.Name];
				if (value != null && value is ITypeReferenceExpression)
					result.Add((ITypeReferenceExpression)value);
				else 
				{
					ITypeReferenceExpression type = CreateObjectTypeReference();
					result.Add(type);
				}
			}
			return result;
		}
		#endregion
		#endregion
		#endregion
		#region GetActivationTypesInfo
		/// <summary>
		/// Formats the types as a bracketed, comma-separated list of GetElementInfo strings; null
		/// or empty input gives an empty string.
		/// </summary>
		private static string GetActivationTypesInfo(ITypeReferenceExpressionCollection types)
		{
			if (types == null || types.Count == 0)
				return string.Empty;

			string result = "";
			foreach (ITypeReferenceExpression type in types) 
			{
				if (!string.IsNullOrEmpty(result))
					result += ", ";
				result += GetElementInfo(type);
			}
			return "<" + result + ">";
		}
		#endregion

		#region GetElementInfo
		/// <summary>
		/// Joins the hash code, name and element type with spaces.
		/// </summary>
		private static string GetElementInfo(IElement element)
		{
			if (element == null)
				return string.Empty;

			return string.Format("{0} {1} {2}", element.GetHashCode(), element.Name, element.ElementType);
		}
		#endregion

		#region GetActivationInfo
		private static string GetActivationInfo(IElement element, ITypeReferenceExpressionCollection types)
		{
			string info = GetElementInfo(element);
			string typesInfo = GetActivationTypesInfo(types);

			return string.Format("{0} {1}\r\n", info, typesInfo);
		}
		#endregion

		#region LogActivatedElement
		/// <summary>
		/// Appends an already-activated entry to a fixed log file on disk.
		/// </summary>
		private static void LogActivatedElement(IElement element, ITypeReferenceExpressionCollection types)
		{
			if (element == null)
				return;
			string info = GetActivationInfo(element, types);
			System.IO.File.AppendAllText("C:\\ActivatorLog.log", string.Format("Already Activated: {0}", info));
		}
		#endregion

		#region LogElementActivation
		/// <summary>
		/// Appends an activation entry to the same log file.
		/// </summary>
		private static void LogElementActivation(IElement element, ITypeReferenceExpressionCollection types)
		{
			if (element == null)
				return;
			string info = GetActivationInfo(element, types);
			System.IO.File.AppendAllText("C:\\ActivatorLog.log", string.Format("Activating: {0}", info));
		}
		#endregion

		#region ActivateGenericElementIfNeeded
		/// <summary>
		/// Already-activated elements come back as they are, and generic templates are activated
		/// through CreateElement, which can return null. Non-generic elements, and calls with no
		/// types, return the input.
		/// </summary>
		public static IElement ActivateGenericElementIfNeeded(IElement element, ITypeReferenceExpressionCollection realTypes)
		{
			if (element == null || realTypes == null || realTypes.Count == 0)
				return element;
			IGenericElement generic = element as IGenericElement;
			if (generic != null) 
			{
				if (generic.IsActivatedGeneric) 
				{
					return generic;
				}
				if (generic.IsGeneric)
					return CreateElement(generic, realTypes);
			}
			return element;
		}
		#endregion

		#region ActivateGenericElementIfNeeded
		/// <summary>
		/// Uses the expression's explicit type arguments; when there are none, the element comes
		/// back unchanged.
		/// </summary>
		public static IElement ActivateGenericElementIfNeeded(IElement element, IExpression expr)
		{
			if (element == null)
				return element;
			if (expr == null)
				return element;
			return ActivateGenericElementIfNeeded(element, GetTypeArguments(expr));
		}
		#endregion

		#region ActivateGenericElementIfNeeded
		/// <summary>
		/// Handles members only. Argument types are resolved from the call expression so that
		/// ActivateMemberIfNeeded can infer type arguments when none are written.
		/// </summary>
		public static IElement ActivateGenericElementIfNeeded(ISourceTreeResolver resolver, IElement element, IExpression expr)
		{
			if (element == null)
				return element;

			if (expr == null)
				return element;

			if (!(element is IMemberElement))
				return element;

			IGenericElement activatedElement = element as IGenericElement;
			if (activatedElement != null && activatedElement.IsActivatedGeneric)
				return activatedElement;

			IExpressionCollection arguments = GetArguments(expr);
			Hashtable argumentTypes = ArgumentsHelper.ResolveArgumentTypes(resolver, arguments, false);
			return ActivateMemberIfNeeded(resolver, element as IMemberElement, arguments, GetTypeArguments(expr), argumentTypes);
		}
		#endregion

		#region ActivateGenericElements
		/// <summary>
		/// Returns a new collection with each element activated, dropping any element whose
		/// activation yields null. Empty inputs return the original collection.
		/// </summary>
		public static IElementCollection ActivateGenericElements(IElementCollection elements, ITypeReferenceExpressionCollection realTypes)
		{
			if (elements == null || elements.Count == 0)
				return elements;
			if (realTypes == null || realTypes.Count == 0)
				return elements;
			int count  = elements.Count;
			IElementCollection activatedElements = new IElementCollection();
			for (int i = 0; i < count; i++)
			{
				IElement element = ActivateGenericElementIfNeeded(elements[i], realTypes);
				if (element != null)
					activatedElements.Add(element);
			}
			return activatedElements;
		}
		#endregion

		#region ActivateGenericElements
		public static IElementCollection ActivateGenericElements(IElementCollection elements, IExpression expr)
		{
			if (elements == null || elements.Count == 0)
				return elements;
			if (expr == null)
				return elements;
			return ActivateGenericElements(elements, GetTypeArguments(expr));
		}

		/// <summary>
		/// Rewrites the parameter types of delegate members in place, using the delegate's
		/// already-activated type parameters, and returns the same collection instance.
		/// </summary>
		public static IElementCollection ActivateDelegateMembersIfNeeded(IDelegateElement delegateElement, IElementCollection members)
		{
			if (delegateElement == null || members == null || members.Count == 0)
				return members;

			var typeParams = delegateElement.TypeParameters;
			if (typeParams == null || typeParams.Count == 0)
				return members;

			var types = GetTypesMap(typeParams);
			if (types == null)
				return members;

			for (int i = 0, count = members.Count; i < count; i++)
			{
				var delegateMember = members[i] as IWithParameters;
				if (delegateMember != null)
					delegateMember = ActivateDelegateMember(delegateMember, types);
			}
			return members;
		}
		/// <summary>
		/// Replaces a parameter's type when its type name equals a mapped type parameter name. For
		/// example, a parameter of type T with T mapped to int becomes int; other parameters keep
		/// their types.
		/// </summary>
		public static IWithParameters ActivateDelegateMember(IWithParameters delegateMember, Dictionary<string, ITypeReferenceExpression> parameterTypes)
		{
			if (delegateMember == null || parameterTypes == null)
				return delegateMember;
			var parameters = delegateMember.Parameters;

			foreach (IParameterElement parameter in parameters) 
			{
				if (parameter == null || parameter.Type == null)
					continue;

				string typeName = parameter.Type.Name;
				ITypeReferenceExpression activatedType = FindActivatedType(typeName, parameterTypes);
				if (activatedType != null)
					parameter.SetType(activatedType);
			}
			return delegateMember;
		}

		/// <summary>
		/// Scans the keys linearly, comparing each with typeName using ordinal string equality, and
		/// gives null when no key matches.
		/// </summary>
		public static ITypeReferenceExpression FindActivatedType(string typeName, Dictionary<string, ITypeReferenceExpression> parameterTypes)
		{
			var enumerator = (IDictionaryEnumerator)parameterTypes.GetEnumerator();
			if (enumerator == null)
				return null;

			while (enumerator.MoveNext())
			{
				if (string.Equals(enumerator.Key as string, typeName))
					return enumerator.Value as ITypeReferenceExpression;
			}
			return null;
		}

		#endregion

		#region ActivateGenericElements
		public static IElementCollection ActivateGenericElements(ISourceTreeResolver resolver, IElementCollection elements, IExpression expr)
		{
			if (elements == null || elements.Count == 0)
				return elements;
			if (expr == null)
				return elements;
			IExpressionCollection arguments = GetArguments(expr);
			Hashtable argumentTypes = ArgumentsHelper.ResolveArgumentTypes(resolver, arguments, false);
			return ActivateMembersIfNeeded(resolver, elements, arguments, GetTypeArguments(expr), argumentTypes);
		}
		/// <summary>
		/// Works like the overload above but uses the given arguments instead of extracting them
		/// from expr; the explicit type arguments still come from expr.
		/// </summary>
		public static IElementCollection ActivateGenericElements(ISourceTreeResolver resolver, IElementCollection elements, IExpression expr, IExpressionCollection arguments)
		{
			if (elements == null || elements.Count == 0)
				return elements;
			if (expr == null)
				return elements;
			Hashtable argumentTypes = ArgumentsHelper.ResolveArgumentTypes(resolver, arguments, false);
			return ActivateMembersIfNeeded(resolver, elements, arguments, GetTypeArguments(expr), argumentTypes);
		}
		#endregion

		#region ActivateMemberIfNeeded
		/// <summary>
		/// Checks in order. An already-activated member is returned as it is, and explicit type
		/// arguments activate the member directly. Otherwise, a generic member that passes
		/// ParamsCountAndDirectionFilter for the call arguments gets its types inferred from those
		/// arguments. Non-generic members and members that fail the filter come back unchanged, and
		/// the result can be null when activation fails.
		/// </summary>
		public static IMemberElement ActivateMemberIfNeeded(ISourceTreeResolver resolver, IMemberElement member, IExpressionCollection arguments, 
			ITypeReferenceExpressionCollection typeArguments, Hashtable argumentTypes)
		{
			if (member == null)
				return null;

			var generic = member as IGenericElement;
			if (generic != null && generic.IsActivatedGeneric)
				return member;

			if (typeArguments != null && typeArguments.Count > 0)
				return ActivateGenericElementIfNeeded(member, typeArguments) as IMemberElement;

			ITypeParameterCollection typeParameters = GetGenericTypeParameters(member);
			if (typeParameters == null || typeParameters.Count == 0)
				return member;

			var filter = new ParamsCountAndDirectionFilter(arguments);
			if (!filter.Apply(member))
				return member;
			Hashtable types;
			var inference = new TypeInference();
			TypeInferenceResult result = inference.InferTypes(resolver, member, arguments, argumentTypes);
			types = result.Types;

			ITypeReferenceExpressionCollection args = GetTypeReferences(member as IGenericElement, types);
			return ActivateGenericElementIfNeeded(member, args) as IMemberElement;
		}
		#endregion

		#region ActivateMembersIfNeeded
		/// <summary>
		/// Applies ActivateMemberIfNeeded to each item. Items that are not IMemberElement become
		/// null and are dropped, just like failed activations.
		/// </summary>
		public static IElementCollection ActivateMembersIfNeeded(ISourceTreeResolver resolver, IElementCollection members, 
			IExpressionCollection arguments, ITypeReferenceExpressionCollection typeArguments, Hashtable argumentTypes)
		{
			if (members == null || members.Count == 0)
				return members;
			IElementCollection result = new IElementCollection();
			int count = members.Count;
			for (int i = 0; i < count; i++)
			{
				IElement element = ActivateMemberIfNeeded(resolver, members[i] as IMemberElement, arguments, typeArguments, argumentTypes);
				if (element != null)
					result.Add(element);
			}
			return result;
		} 
		#endregion

		#region CreateElement
		/// <summary>
		/// Returns null when the element is not generic after reduction, has no type parameters, or
		/// has a parameter count that differs from the type count, for example a two-parameter
		/// template given one type.
		/// </summary>
		public static IElement CreateElement(IElement element, ITypeReferenceExpressionCollection types)
		{
			if (element == null || types == null)
				return element;
			IGenericElement generic = element as IGenericElement;
			if (generic != null && generic.IsActivatedGeneric)
				return generic;
			ReduceToCommonType(ref element, ref types);
			generic = element as IGenericElement;
			if (generic == null)
				return null;
			// Replaces an activated element with its template, so the clone starts from
			// unsubstituted type parameters.
			if (generic.IsActivatedGeneric)
				generic = generic.GenericTemplate;
			ITypeParameterCollection typeParameters = GetGenericTypeParameters(element);
			if (typeParameters == null || typeParameters.Count == 0)
				return null;
			if (typeParameters.Count != types.Count)
				return null;
			ElementCloneOptions options = new ElementCloneOptions();
			options.CloneUpToMembers = true;
			options.KeepAsseccSpecifierTemplate = true;
			IElement clone = generic.Clone(options);

			if (clone == null)
				return null;
			typeParameters = GetGenericTypeParameters(clone);
			if (typeParameters == null || typeParameters.Count == 0)
				return null;
			// Parents the clone to the template's parent so that its references resolve in the
			// same scope. This has to happen before the cloned parameters are bound and their
			// references substituted.
			SetParent(clone, generic.Parent);
			Hashtable typesMap = GetTypesMap(typeParameters, types);
			ReplaceTypeParameters(clone, typesMap);
			return clone;
		} 
		#endregion
	}
	#endregion
}
