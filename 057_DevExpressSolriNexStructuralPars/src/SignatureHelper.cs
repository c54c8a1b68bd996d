/*
 * Decides whether two parsed code elements match by comparing their signature text, parameter
 * lists or element types, using an ISourceTreeResolver and TypeComparer for the type checks. Each
 * public comparison first rejects a null resolver or null elements. Parameter comparisons treat
 * two empty lists as a match and otherwise require equal counts before walking the lists position
 * by position. Exact matching needs equal const flags and equal types. Delegate matching needs
 * equal directions, lets In parameters accept an implicit reference conversion, and can retry
 * through types inferred for generic type parameters. All members are static and share no state.
 */
using System;
using System.Collections.Generic;

using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
using DevExpress.SolriNex.Text;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
    public sealed class SignatureHelper
    {
        /// <summary>
        /// True when both are null, or one is a void type reference and the other is null; two
        /// non-null void references return false here and are left to the conversion check in
        /// TypesMatch.
        /// </summary>
        static bool CheckVoidTypes(ITypeReferenceExpression first, ITypeReferenceExpression second)
        {
            if(first == null && second == null)
                return true;
            return ElementFilters.IsVoidTypeRef(first) && second == null || first == null && ElementFilters.IsVoidTypeRef(second);
        }
        /// <summary>
        /// Returns false when either parameter or either type is missing, so a parameter without a
        /// type never passes ParameterTypesMatch.
        /// </summary>
        static bool CheckTypeModifiers(IParameterElement first, IParameterElement second)
        {
            if(first == null || second == null )
                return false;
            ITypeReferenceExpression firstTypeRef = first.Type;
            ITypeReferenceExpression secondTypeRef = second.Type;
            if(firstTypeRef == null || secondTypeRef == null )
                return false;
            return firstTypeRef.IsConst == secondTypeRef.IsConst;
        }
        /// <summary>
        /// Keeps only the text after the last dot, so "IFoo.Bar" becomes "Bar" while "Bar" is
        /// returned unchanged; null or empty input gives an empty string.
        /// </summary>
        static string IgnoreInterfaceName(string name)
        {
            if(StringUtils.IsNullOrEmpty(name))
                return string.Empty;
            int lastDot = name.LastIndexOf(".");
            if(lastDot < 0)
                return name;
            return name.Substring(lastDot + 1);
        }
        /// <summary>
        /// Counts a parameter as empty when it is null, or has no name and either no type or a type
        /// named "void".
        /// </summary>
        static bool IsParameterEmpty(IParameterElement parameter)
        {
            if(parameter == null)
                return true;
            return (parameter.Name == null || parameter.Name.Length == 0) && (parameter.Type == null || parameter.Type.Name == "void");
        }
        /// <summary>
        /// A null collection counts as zero parameters.
        /// </summary>
        static int ParameterCount(IParameterElementCollection parameters)
        {
            return parameters != null ? parameters.Count : 0;
        }

        #region Implicit Conversions

        /// <summary>
        /// The conversion is checked from the second type to the first, the reverse of TypesMatch.
        /// When the flag is false, only type equality is accepted.
        /// </summary>
        public static bool IsDelegateConversion(ISourceTreeResolver resolver, ITypeReferenceExpression firstTypeRef, ITypeReferenceExpression secondTypeRef, bool hasImplicitRefConversion)
        {
            if(resolver == null || firstTypeRef == null || secondTypeRef == null)
                return false;
            if(hasImplicitRefConversion)
                return TypeComparer.HasImplicitReferenceConversion(resolver, secondTypeRef, firstTypeRef);
            return TypeComparer.TypesAreEqual(resolver, secondTypeRef, firstTypeRef);
        }
        /// <summary>
        /// Builds a map from each type parameter name to a type inferred from the second list.
        /// Entries start as null and are filled wherever a first parameter's element type is named
        /// after a type parameter. For (T a, T b) against (string a, object b), T maps to string,
        /// then to object if the comparer reports a top-level implicit conversion from string to
        /// object.
        /// </summary>
        static Dictionary<string, ITypeReferenceExpression> GetMapTypesForMatching(ISourceTreeResolver resolver, IParameterElementCollection firstParams, IParameterElementCollection secondParams, ITypeParameterCollection typeParams)
        {
            Dictionary<string, ITypeReferenceExpression> map = new Dictionary<string, ITypeReferenceExpression>();
            // Without type parameters or lists, the empty map makes the caller's fallback fail.
            if(typeParams == null || typeParams.Count == 0 )
                return map;
            if(firstParams == null || secondParams == null)
                return map;
            foreach(ITypeParameter tp in typeParams)
            {
                if( tp != null && !string.IsNullOrEmpty(tp.Name) )
                    map.Add(tp.Name, null);
            }
            // Indexes the second list by the first list's count, so it needs the second list to be
            // at least as long; DelegateParametersMatch checks for equal counts first.
            int count = firstParams.Count;
            for(int i = 0; i < count; i++)
            {
                IParameterElement first = firstParams[i];
                IParameterElement second = secondParams[i];
                if(first == null || second == null)
                    continue;
                ITypeReferenceExpression firstType = LiteModelUtils.GetElementType(first);
                ITypeReferenceExpression secondType = LiteModelUtils.GetElementType(second);
                if( firstType == null || secondType == null )
                    continue;
                string typeName = firstType.Name;
                if( !string.IsNullOrEmpty(typeName) && map.ContainsKey(typeName))
                {
                    ITypeReferenceExpression mapped = map[typeName];
                    // The first occurrence fills the entry; a later one replaces it only when the
                    // recorded type converts to the new one.
                    if(mapped == null)
                    {
                        map[typeName] = secondType;
                    }
                    else if( TypeComparer.HasTopLevelImplicitConvertion(resolver, mapped, secondType))
                    {
                        map[typeName] = secondType;
                    }
                }
            }
            return map;
        }
        static bool DelegateParameterTypesMatch(ISourceTreeResolver resolver, IParameterElementCollection firstParams, IParameterElementCollection secondParams)
        {
            return DelegateParameterTypesMatch(resolver, firstParams, secondParams, null);
        }
        static bool DelegateParameterTypesMatch(ISourceTreeResolver resolver, IParameterElementCollection firstParams, IParameterElementCollection secondParams, ITypeParameterCollection typeParams)
        {
            if(firstParams == null || secondParams == null)
                return false;
            int count = firstParams.Count;
            // The map is built once before the loop so that every position can use types inferred
            // from the whole list.
            Dictionary<string, ITypeReferenceExpression> map = GetMapTypesForMatching(resolver, firstParams, secondParams, typeParams);
            for(int i = 0; i < count; i++)
            {
                IParameterElement first = firstParams[i];
                IParameterElement second = secondParams[i];
                if(first == null || second == null)
                    return false;
                if(first.Direction != second.Direction)
                    return false;
                // Only In parameters accept an implicit reference conversion; any other direction
                // needs equal types.
                bool hasImplicitRef = first.Direction == ArgumentDirection.In;
                ITypeReferenceExpression firstTypeRef = LiteModelUtils.GetElementType(first);
                ITypeReferenceExpression secondTypeRef = LiteModelUtils.GetElementType(second);
                if( firstTypeRef == null || secondTypeRef == null)
                    return false;

                // When the direct check fails and the parameter type is a type parameter, the
                // inferred type is tried instead. An entry left null fails, because
                // IsDelegateConversion rejects null types.
                if(!IsDelegateConversion(resolver, firstTypeRef, secondTypeRef, hasImplicitRef))
                {
                    string typeName = firstTypeRef.Name;
                    if(map != null && !string.IsNullOrEmpty(typeName) && map.ContainsKey(typeName))
                    {
                        firstTypeRef = map[firstTypeRef.Name];
                        if(!IsDelegateConversion(resolver, firstTypeRef, secondTypeRef, hasImplicitRef))
                            return false;
                    }
                    else
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Exact comparison: each position must match in constness and in type, and a null entry
        /// fails the match.
        /// </summary>
        static bool ParameterTypesMatch(ISourceTreeResolver resolver, IParameterElementCollection firstParams, IParameterElementCollection secondParams)
        {
            if(firstParams == null || secondParams == null)
                return false;
            int count = firstParams.Count;
            for(int i = 0; i < count; i++)
            {
                IParameterElement first = firstParams[i];
                IParameterElement second = secondParams[i];
                if(first == null || second == null)
                    return false;
                if( !CheckTypeModifiers(first, second))
                    return false;
                if( !TypeComparer.TypesAreEqual(resolver, first, second) )
                    return false;
            }
            return true;
        }
        #endregion
        /// <summary>
        /// Null, zero-length, or a single empty parameter all count as an empty list, so "()" and a
        /// lone unnamed void parameter compare as equal.
        /// </summary>
        public static bool IsParameterListEmpty(IParameterElementCollection parameters)
        {
            if (parameters == null || parameters.Count == 0)
                return true;
            return parameters.Count == 1 && IsParameterEmpty(parameters[0]);
        }
        /// <summary>
        /// A null resolver gives false even when both lists are empty. The empty check runs before
        /// the count check, so a zero-length list matches a single empty parameter even though
        /// their counts differ.
        /// </summary>
        public static bool DelegateParametersMatch(ISourceTreeResolver resolver, IParameterElementCollection firstParameters, IParameterElementCollection secondParameters, ITypeParameterCollection typeParameters)
        {
            if(resolver == null)
                return false;
            bool firstIsEmpty = IsParameterListEmpty(firstParameters);
            bool secondIsEmpty = IsParameterListEmpty(secondParameters);
            if(firstIsEmpty && secondIsEmpty)
                return true;
            int firstCount = ParameterCount(firstParameters);
            int secondCount = ParameterCount(secondParameters);
            if(firstCount != secondCount)
                return false;
            return DelegateParameterTypesMatch(resolver, firstParameters, secondParameters, typeParameters);
        }
        public static bool DelegateParametersMatch(ISourceTreeResolver resolver, IParameterElementCollection firstParameters, IParameterElementCollection secondParameters)
        {
            return DelegateParametersMatch(resolver, firstParameters, secondParameters, null);
        }
        /// <summary>
        /// Same flow as DelegateParametersMatch, but it finishes with the exact per-parameter
        /// comparison.
        /// </summary>
        public static bool ParametersMatch(ISourceTreeResolver resolver, IParameterElementCollection firstParameters, IParameterElementCollection secondParameters)
        {
            if(resolver == null)
                return false;
            bool firstIsEmpty = IsParameterListEmpty(firstParameters);
            bool secondIsEmpty = IsParameterListEmpty(secondParameters);
            if(firstIsEmpty && secondIsEmpty)
                return true;
            int firstCount = ParameterCount(firstParameters);
            int secondCount = ParameterCount(secondParameters);
            if(firstCount != secondCount)
                return false;
            return ParameterTypesMatch(resolver, firstParameters, secondParameters);
        }
        public static bool SignaturesMatch(ISourceTreeResolver resolver, IWithParameters first, IWithParameters second)
        {
            return SignaturesMatch(resolver, first, second, false);
        }
        /// <summary>
        /// The signature text is compared first, and the parameters are checked only when it is
        /// equal.
        /// </summary>
        public static bool SignaturesMatch(ISourceTreeResolver resolver, IWithParameters first, IWithParameters second, bool ignoreInterfaceName)
		{
			if(first == null || second == null)
				return false;

			// Both sides must also be IElement, because the signature text is read from the
			// element.
			IElement firstElement = first as IElement;
			IElement secondElement = second as IElement;

			if(firstElement == null || secondElement == null)
				return false;

			string firstSig = LiteModelUtils.GetSignaturePart(firstElement, true, false);
			string secondSig = LiteModelUtils.GetSignaturePart(secondElement, true, false);

			// With the flag set, a name carrying a dotted qualifier compares equal to the same
			// bare name.
			if(ignoreInterfaceName)
			{
				firstSig = IgnoreInterfaceName(firstSig);
				secondSig = IgnoreInterfaceName(secondSig);
			}
			if(firstSig != secondSig)
				return false;

			return ParametersMatch(resolver, first.Parameters, second.Parameters);
		}

        /// <summary>
        /// Missing or void results are accepted as described in CheckVoidTypes; otherwise an
        /// implicit reference conversion from the first type to the second is needed.
        /// </summary>
        public static bool TypesMatch(ISourceTreeResolver resolver, IElement first, IElement second)
        {
            if(first == null || second == null)
                return false;
            ITypeReferenceExpression firstTypeRef = LiteModelUtils.GetElementType(first);
            ITypeReferenceExpression secondTypeRef = LiteModelUtils.GetElementType(second);
            if(CheckVoidTypes(firstTypeRef, secondTypeRef))
                return true;
            return TypeComparer.HasImplicitReferenceConversion(resolver, firstTypeRef, secondTypeRef);
        }
        /// <summary>
        /// Kept as a hidden, obsolete alias that only forwards to IsParameterListEmpty.
        /// </summary>
        [Obsolete("Use IsParameterListEmpty instead."), EditorBrowsable(EditorBrowsableState.Never)]
        public static bool IsEmptyParameterList(IParameterElementCollection firstParameters)
        {
            return IsParameterListEmpty(firstParameters);
        }
    }
}
