/*
 * Infers generic type-parameter bindings by matching a pattern type reference against a concrete
 * argument type, recording each binding as a parameter name mapped to a type in a Hashtable. The
 * recursive matcher first peels matching pointer layers, then lines up array layers, then either
 * binds a type parameter or finds the pattern's declaration among the argument's base types and
 * matches their type parameters position by position. The single-type entry point turns the
 * argument element into a type reference and clears the table on failure. The member entry point
 * repeats that for each parameter/argument pair and merges the results, keeping the first binding
 * for each name.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser
{
    public class TypeInferringHelper
    {
		public TypeInferringHelper()
		{
		}
		/// <summary>
		/// Compared case-insensitively with a declaration's FullName; an array argument may match a
		/// pattern of any of these three interfaces.
		/// </summary>
		private const string STR_ListPath				= "system.collections.generic.IList`1";
		private const string STR_CollectionPath			= "system.collections.generic.ICollection`1";
		private const string STR_EnumerablePath			= "system.collections.generic.IEnumerable`1";
		/// <summary>
		/// Pairs type parameters by position and recurses on their activated types; a count
		/// mismatch, a non-generic side or any failing pair makes the whole match fail.
		/// </summary>
		private static bool CollectInferredTypes(ISourceTreeResolver resolver, IGenericElement source, IGenericElement type, Hashtable inferredTypes)
		{
			if(source == null || type == null) return false;
			if(!source.IsGeneric || !type.IsGeneric) return false;
			if(source.TypeParameters.Count != type.TypeParameters.Count) return false;
			for(int i=0, count = source.TypeParameters.Count; i<count; i++) 
			{	
				ITypeParameter sourceTypeParameter = source.TypeParameters[i];
				ITypeParameter typeTypeParameter = type.TypeParameters[i];
				ITypeReferenceExpression sourceParameterType = sourceTypeParameter.ActivatedType;
				ITypeReferenceExpression typeParameterType = typeTypeParameter.ActivatedType;
				if(!CollectInferredTypes(resolver, sourceParameterType, typeParameterType, inferredTypes))
					return false;
			}
			return true;
		}

		private static bool IsArrayInterface(ISourceTreeResolver resolver, ITypeReferenceExpression reference)		
		{
			IElement declaration = reference.GetDeclaration();
			if(declaration == null) return false;
			string declarationFullPath = declaration.FullName;
			return		String.Compare(declarationFullPath, STR_ListPath, true) == 0
					||	String.Compare(declarationFullPath, STR_CollectionPath, true) == 0
					||	String.Compare(declarationFullPath, STR_EnumerablePath, true) == 0;
		}
		private static bool IsEqualArrays(ITypeReferenceExpression first, ITypeReferenceExpression second)
		{
			if(first == null || second == null) return false;
			if(!first.IsArrayType || !second.IsArrayType) return false;
			return first.Rank == second.Rank;
		}
		/// <summary>
		/// True when exactly one side is an array or both are arrays of different rank; false when
		/// neither is an array.
		/// </summary>
		private static bool IsDifferentArrays(ITypeReferenceExpression first, ITypeReferenceExpression second)
		{
			if(first == null || second == null) return false;
			if(!first.IsArrayType && !second.IsArrayType) return false;
			if(first.IsArrayType != second.IsArrayType) return true;
			return first.Rank != second.Rank;
		}
		private static bool IsPointer(ITypeReferenceExpression reference)
		{
			// Any TypeReferenceType other than None or Array counts as a pointer-like reference.
			return (reference.TypeReferenceType != TypeReferenceType.None) && (reference.TypeReferenceType != TypeReferenceType.Array);
		}
		private static bool IsPointers(ITypeReferenceExpression first, ITypeReferenceExpression second)
		{
			if(first == null || second == null) return false;
			return IsPointer(first) && IsPointer(second);
		}
		private static bool UnEqualPointers(ITypeReferenceExpression first, ITypeReferenceExpression second)
		{
			if(first == null || second == null) return false;
			bool firstIsPointer = IsPointer(first);
			bool secondIsPointer = IsPointer(second);
			if(!firstIsPointer && !secondIsPointer) return false;
			// True only when exactly one side is pointer-like, which rules out the match.
			return firstIsPointer != secondIsPointer;
		}
		private static IGenericElement GetParentGeneric(IElement element)
		{
			if(element == null) return null;
			// Prefers the resolve point when one exists, then the enclosing member before the
			// enclosing type. The result is null when that parent is not generic.
			if(element is IHasResolvePoint) 
			{
				IElement resolvePoint = ((IHasResolvePoint)element).ResolvePoint;
				if(resolvePoint != null)
					element = resolvePoint;
			}
			IElement parent = element.ParentMember;
			if(parent == null)
				parent = element.ParentType;
			if(parent == null)
				return null;
			return parent as IGenericElement;
		}
		private static bool IsTypeParameter(ITypeReferenceExpression reference)
		{
			return reference.IsTypeParameter(GetParentGeneric(reference));
		}
		private static bool ContainsTypeParameters(ITypeReferenceExpression reference)
		{
			return ContainsTypeParameters(GetParentGeneric(reference), reference);
		}
		private static bool ContainsTypeParameters(IGenericElement generic, ITypeReferenceExpression reference) 
		{
			return reference.UsesTypeParameters(generic);
		}
		private static ITypeElement FindInBaseTypes(ISourceTreeResolver resolver, ITypeElement type, ITypeElement typeToFind)
		{
			if(type == null || typeToFind == null) return null;
			// Depth-first search by FullName through the base-type graph, starting with the type
			// itself. It returns the first matching element found, so the caller can compare or
			// match the pattern against that base rather than against the argument's own type.
			if(type.FullName == typeToFind.FullName) return type;
			ITypeElement[] types = type.GetBaseTypes(resolver);
			if(types == null) return null;
			for(int i=0, count=types.Length; i<count; i++)
			{
				ITypeElement baseType = FindInBaseTypes(resolver, types[i], typeToFind);
				if(baseType != null) return baseType;
			}
			return null;
		}
		private static ITypeElement GetDeclaration(ISourceTreeResolver resolver, ITypeReferenceExpression reference) 
		{
			return resolver.ResolveType(reference) as ITypeElement;
		}
		private static ITypeReferenceExpression CreateArrayReference(ITypeReferenceExpression source, ArrayList ranks)
		{
			// Clones the source and wraps it once per rank in list order, so the first rank ends
			// up innermost. The result is re-parented to the source's parent so it resolves in the
			// same context.
			if(source == null || ranks == null || ranks.Count == 0) return source;
			ITypeReferenceExpression result = source.Clone() as ITypeReferenceExpression;
			for(int i=0, count = ranks.Count; i<count; i++)
			{
				result = result.CreateArrayReference((int)ranks[i]);
			}
			((IElementModifier)result).SetParent(source.Parent);
			return result;
		}
		private static ITypeReferenceExpression InvertArray(ITypeReferenceExpression reference)
		{
			// Only nested (jagged) arrays are rebuilt. For example, rank 1 over rank 2 over int
			// gives ranks [1, 2] with last = int, and the rebuild nests them the other way round,
			// making rank 2 the outermost layer.
			if(reference == null || reference.BaseType == null || !reference.BaseType.IsArrayType)
				return reference;
			ArrayList ranks = new ArrayList();
			ITypeReferenceExpression last = reference;
			while(last != null && last.IsArrayType)
			{
				ranks.Add(last.Rank);
				last = last.BaseType;
			}
			return CreateArrayReference(last, ranks);
		}
		private static bool ReduceArrays(ISourceTreeResolver resolver, ref ITypeReferenceExpression source, ref ITypeReferenceExpression type)
		{
			if(source == null || type == null) return false;
			// When neither side is an array there is nothing to line up, so matching goes on
			// unchanged.
			if(!source.IsArrayType && !type.IsArrayType) return true;
			source = InvertArray(source);
			type = InvertArray(type);
			if(source == null || type == null) return false;
			while(source != null && type != null)
			{
				if(source.IsArrayType || type.IsArrayType)
				{
					// Matching ranks peel one array layer from each side. For example, pattern T[]
					// against int[] leaves T against int.
					if(IsEqualArrays(source, type))
					{
						source = source.BaseType;
						type = type.BaseType;
					}
					else if(type.IsArrayType && IsArrayInterface(resolver, source))
					{
						type = type.BaseType;
						if(source.TypeArguments == null || source.TypeArguments.Count == 0) return false;
						source = source.TypeArguments[0];
					}
					else
						break;
				}
				else
					break;
			}
			// Fails if array layers are left on the pattern side, since no array pattern could be
			// matched.
			if(source == null || source.IsArrayType) return false;
			return true;
		}
		private static bool CollectInferredTypes(ISourceTreeResolver resolver, ITypeReferenceExpression source, ITypeReferenceExpression type, Hashtable inferredTypes)
		{
			if(source == null || type == null) return false;
			// Pointer layers must match in pairs: both pointer-like recurse on their base types,
			// and exactly one pointer-like fails.
			if(IsPointers(source, type)) 
			{
				return CollectInferredTypes(resolver, source.BaseType, type.BaseType, inferredTypes);
			}
			else if(UnEqualPointers(source, type))
			{
				return false;
			}
			if(!ReduceArrays(resolver, ref source, ref type)) return false;
			// A pattern that is a type parameter binds by its name. When that name is already
			// bound, the new type must have the same FullName; for example, T bound to int and
			// then seen against string fails.
			if(IsTypeParameter(source)) 
			{
				string name = source.Name;
				if(inferredTypes.Contains(name)) 
				{
					ITypeReferenceExpression inferredType = inferredTypes[name] as ITypeReferenceExpression;
					if(inferredType == null) return false;
					return inferredType.FullName == type.FullName;
				}
				inferredTypes.Add(name, type);
				return true;
			}
			ITypeElement sourceType = GetDeclaration(resolver, source);
			ITypeElement typeType = GetDeclaration(resolver, type);
			if(sourceType == null || typeType == null) return false;
			// The argument's declaration, or one of its bases, must be the pattern's declaration;
			// otherwise the types are unrelated and inference fails.
			typeType = FindInBaseTypes(resolver, typeType, sourceType);
			if(typeType == null) return false;
			// A pattern with no type parameters has nothing to infer, so it only has to equal the
			// base type that was found.
			if(!ContainsTypeParameters(source)) 
			{
				return CodeAnalysis.TypeComparer.TypesAreEqual(resolver, sourceType, typeType);
			}

			return CollectInferredTypes(resolver, sourceType, typeType, inferredTypes);
		}
		private static ITypeReferenceExpression ConvertToTypeReference(IElement element)
		{
			// Type references pass through unchanged, type declarations are turned into a lite
			// type reference, and anything else gives null, which the matcher treats as a failure.
			if(element is ITypeReferenceExpression)
			{
				return (ITypeReferenceExpression)element;
			}
			else if(element is ITypeElement)
			{
				TypeReferenceExpression reference = SourceModelUtils.CreateTypeReference((ITypeElement)element);
				SourceFile sf = element.GetParent(LanguageElementType.SourceFile) as SourceFile;
				// The intermediate reference is attached to the declaration's source file before
				// conversion, and the converted result is re-parented to the declaration's parent.
				if (sf != null)
					reference.SetParent(sf);
				LiteConverter converter = new LiteConverter();
				LiteTypeReferenceExpression result = converter.ConvertElement(reference) as LiteTypeReferenceExpression;
				if(result != null) 
				{
					result.SetParent(element.Parent);
				}
				return result;
			}
			return null;
		}
		private ITypeParameterCollection GetTypeParameters(IParameterElementCollection parameters)
		{
			// Takes the type parameters from the member that owns the first parameter; empty
			// parameter lists and non-generic members give null.
			if(parameters == null || parameters.Count == 0) return null;
			IParameterElement parameter = parameters[0];
			IGenericElement generic = parameter.ParentMember as IGenericElement;
			if(generic == null || !generic.IsGeneric) return null;
			return generic.TypeParameters;
		}
		private Hashtable GetDefaultTypeParametersTypes(IParameterElementCollection parameters, IExpressionCollection typeArguments)
		{
			Hashtable result = new Hashtable();
			ITypeParameterCollection typeParameters = GetTypeParameters(parameters);
			// Explicit type arguments are mapped to parameter names by position; when the counts
			// differ, an empty table comes back.
			if(typeParameters == null || typeArguments == null || typeParameters.Count != typeArguments.Count) return result;
			for(int i=0, count=typeParameters.Count; i<count; i++)
			{
				result.Add(typeParameters[i].Name, typeArguments[i]);
			}
			return result;
		}
		public static bool MakeInferring(ISourceTreeResolver resolver, ITypeReferenceExpression source, IElement type, out Hashtable inferredTypes)
		{
			inferredTypes = new Hashtable();
			ITypeReferenceExpression reference = ConvertToTypeReference(type);
			bool result = CollectInferredTypes(resolver, source, reference, inferredTypes);
			// Clearing on failure means callers never see partial bindings.
			if(!result)
				inferredTypes.Clear();
			return result;
		}
		public static bool MakeInferring(ISourceTreeResolver resolver, IMemberElement member, IExpressionCollection arguments, Hashtable argumentTypes, out Hashtable inferredTypes)
		{
			
			inferredTypes = new Hashtable();
			if(resolver == null || member == null) return false;
			IWithParameters function = member as IWithParameters;
			if(function == null) return false;
			for(int i=0, count=function.Parameters.Count; i<count; i++)
			{
				IParameterElement parameter = function.Parameters[i];
				// The loop stops with success at the first params-array or optional parameter, or
				// at the first parameter without a matching argument, so later parameters are not
				// checked.
				if( parameter.IsParamArray || parameter.IsOptional ) return true;
				string parameterNamePart = LiteModelUtils.GetSignaturePart( parameter );
				IExpression argument = ArgumentsHelper.GetArgument(arguments, i, parameterNamePart, false);
				if(argument == null) return true;
				IElement argumentResolvedType = null;
				// Uses the caller's table of argument types, keyed by argument expression, when
				// one is given; otherwise it resolves the argument here. An argument that cannot
				// be resolved fails the whole inference.
				if(argumentTypes != null)
				{
					argumentResolvedType = argumentTypes[argument] as IElement;
				}
				else
					argumentResolvedType = ArgumentsHelper.ResolveExpression(resolver, argument);
				if(argumentResolvedType == null) return false;
				Hashtable deducedTypes;
				if(MakeInferring(resolver, parameter.Type, argumentResolvedType, out deducedTypes))
				{
					string fullParameterName;
					foreach(DictionaryEntry item in deducedTypes)
					{
						fullParameterName = item.Key as string;
						// The first binding for a name wins: if parameter 0 binds T to int and
						// parameter 1 binds T to long, the later binding is skipped without
						// comparison.
						if(inferredTypes.Contains(fullParameterName)) continue;
						inferredTypes.Add(item.Key, item.Value);
					}
				}
				else 
				{
					// One failing parameter discards every binding gathered so far.
					inferredTypes.Clear();
					return false;
				}
			}
			return true;
		
		}
    }
}
