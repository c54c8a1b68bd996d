/*
 * Answers whether two source-model types are equal, or whether one converts to the other, for code
 * analysis. HasConversion picks by mode between the implicit path and the explicit path. The
 * implicit path, HasWideningConversion, peels arrays, pointers and references before
 * HasTopLevelImplicitConvertion; the explicit path is HasNarrowingConversion. Both rely on
 * TypesAreEqual, on inheritance tests and on the built-in conversion tables of the language
 * service. TypesAreEqual passes a Hashtable of visited type-parameter names through its recursion,
 * created fresh by each public call. Shared state is a static table of numeric type names, built
 * once, and a per-thread flag that stops searches for user-defined operators from nesting.
 */
using System.Collections;
using System;

namespace DevExpress.SolriNex.StructuralParser.CodeAnalysis
{
    #region Help classes
    /// <summary>
    /// Helper with only static members; the private constructor below blocks instances, so every
    /// entry point is a static method that takes the resolver used for all lookups.
    /// </summary>
    public class TypeComparer
    {
        #region Static members

        /// <summary>
        /// Full names of the generic collection interfaces that a rank-1 array converts to.
        /// IsArrayInterface compares against them ignoring case, so the lower-case prefix still
        /// matches System.Collections.Generic names.
        /// </summary>
        const string STR_ListPath = "system.collections.generic.IList`1";
        const string STR_CollectionPath = "system.collections.generic.ICollection`1";
        const string STR_EnumerablePath = "system.collections.generic.IEnumerable`1";

        /// <summary>
        /// Set of numeric full names whose keys alone matter. The static constructor fills it once
        /// and TypeIsNumeric reads it, so lookups are exact, case-sensitive matches on full names.
        /// </summary>
        static System.Collections.Hashtable _NumericTypesTable;

        /// <summary>
        /// Set while the parameter of an implicit operator is being checked; while it is true,
        /// HasImplicitOperatorConvertion answers false. ThreadStatic gives each thread its own
        /// copy, so analyses running on different threads do not see each other's flag.
        /// </summary>
        [ThreadStatic]
        static bool _CheckingOperatorParameter;

        /// <summary>
        /// Runs before the class is first used, so the numeric table is filled before TypeIsNumeric
        /// can read it.
        /// </summary>
        static TypeComparer()
        {
            DefineNumericTypesTable();
        }

        #endregion

        private TypeComparer()
        {
        }
        /// <summary>
        /// Holds the eleven CLR numeric primitives; System.Char and System.Boolean are not among
        /// them, so TypeIsNumeric is false for both. The values are empty strings because only
        /// ContainsKey is consulted.
        /// </summary>
        private static void DefineNumericTypesTable()
        {

            _NumericTypesTable = new System.Collections.Hashtable();
            _NumericTypesTable.Add("System.Byte", string.Empty);
            _NumericTypesTable.Add("System.SByte", string.Empty);
            _NumericTypesTable.Add("System.Int16", string.Empty);
            _NumericTypesTable.Add("System.UInt16", string.Empty);
            _NumericTypesTable.Add("System.Int32", string.Empty);
            _NumericTypesTable.Add("System.UInt32", string.Empty);
            _NumericTypesTable.Add("System.Int64", string.Empty);
            _NumericTypesTable.Add("System.UInt64", string.Empty);
            _NumericTypesTable.Add("System.Single", string.Empty);
            _NumericTypesTable.Add("System.Double", string.Empty);
            _NumericTypesTable.Add("System.Decimal", string.Empty);

        }

        /// <summary>
        /// A null element is not built in; otherwise the element's full name goes to the name-based
        /// overload.
        /// </summary>
        private static bool TypeIsBuiltIn(IElement aType)
        {
            if (aType == null)
                return false;
            return TypeIsBuiltIn(aType.FullName);
        }
        /// <summary>
        /// Null or empty names are not built in; other names are first reduced by GetSimpleTypeName
        /// and then checked with DefaultValueGenerator.IsBuiltInType.
        /// </summary>
        private static bool TypeIsBuiltIn(string aType)
        {
            if (aType == null || aType == string.Empty)
                return false;

            string simpleTypeName = DefaultValueGenerator.GetSimpleTypeName(aType);
            return DefaultValueGenerator.IsBuiltInType(simpleTypeName);
        }
        /// <summary>
        /// Only a type reference can carry the reference modifier, so any other element, and null,
        /// gives false.
        /// </summary>
        private static bool IsReference(IElement first)
        {
            if (first == null)
                return false;
            return first is ITypeReferenceExpression && ((ITypeReferenceExpression)first).IsReferenceType;
        }

        /// <summary>
        /// Same shape as IsReference, but for the pointer modifier of a type reference.
        /// </summary>
        private static bool IsPointer(IElement first)
        {
            if (first == null)
                return false;
            return first is ITypeReferenceExpression && ((ITypeReferenceExpression)first).IsPointerType;
        }
        /// <summary>
        /// Unlike IsPointer and IsReference, an array type definition also counts here, not only an
        /// array type reference.
        /// </summary>
        private static bool IsArray(IElement first)
        {
            if (first == null)
                return false;
            if (first is ITypeReferenceExpression)
                return ((ITypeReferenceExpression)first).IsArrayType;
            return first is IArrayTypeElement;
        }

        /// <summary>
        /// Resolves the enum's underlying primitive at the position of start, so the caller gets a
        /// type element it can use in conversion checks. Any null input, or an empty underlying
        /// name, yields null.
        /// </summary>
        private static IElement GetUnderlyingType(ISourceTreeResolver resolver, IElement start, IEnumerationElement enumElement)
        {
            if (resolver == null || start == null || enumElement == null)
                return null;
            string enumBasicType = GetUnderlyingTypeName(enumElement);
            if (string.IsNullOrEmpty(enumBasicType))
                return null;
            PrimitiveType primitiveType = PrimitiveTypeUtils.ToPrimitiveType(enumBasicType);
            return resolver.Resolve(start, primitiveType);
        }

        /// <summary>
        /// Gives the full name of the enum's declared underlying type, or System.Int32 when none is
        /// declared. A null enum yields the empty string, which the built-in checks treat as not
        /// built in.
        /// </summary>
        private static string GetUnderlyingTypeName(IEnumerationElement type)
        {
            if (type == null)
                return string.Empty;
            
            // Default for enums with no declared base; for example an enum declared without a base
            // type yields System.Int32.
            string enumBasicType = "System.Int32";
            if (type.UnderlyingType != null && type.UnderlyingType != string.Empty)
                enumBasicType = DefaultValueGenerator.GetFullTypeName(type.UnderlyingType);
            return enumBasicType;
        }

        /// <summary>
        /// True when first equals the enum's underlying type, resolved relative to the enum.
        /// HasNarrowingConversion uses it to let an array of the underlying type convert to an
        /// array of the enum.
        /// </summary>
        private static bool IsUnderlyingType(ISourceTreeResolver resolver, IElement first, IEnumerationElement second)
        {
            if (first == null || second == null)
                return false;
            string enumBasicType = GetUnderlyingTypeName(second);
            IElement basicType = resolver.ResolveType(second, enumBasicType);
            if (basicType == null)
                return false;
            return TypesAreEqual(resolver, first, basicType);
        }

        /// <summary>
        /// Both names must be built in; a null or empty name on either side fails.
        /// </summary>
        private static bool TypesAreBuiltIn(string first, string second)
        {
            return TypeIsBuiltIn(first) && TypeIsBuiltIn(second);
        }

        private static bool TypesAreBuiltIn(IElement srcType, IElement destType)
        {
            if (srcType == null || destType == null)
                return false;
            return TypesAreBuiltIn(srcType.FullName, destType.FullName);
        }

        /// <summary>
        /// Only an IEnumerationElement counts as an enum, so a type reference that names an enum
        /// gives false until it is resolved.
        /// </summary>
        private static bool TypeIsEnum(IElement aType)
        {
            return aType != null && aType is IEnumerationElement;
        }

        /// <summary>
        /// Exact, case-sensitive lookup of the full name, so an element whose FullName is a keyword
        /// alias rather than the System name is not numeric.
        /// </summary>
        private static bool TypeIsNumeric(IElement aType)
        {
            if (aType == null || aType.FullName == null || aType.FullName == string.Empty)
                return false;
            string name = aType.FullName;
            return _NumericTypesTable.ContainsKey(name);
        }

        /// <summary>
        /// Used by the IntPtr rules in HasNarrowingConversion.
        /// </summary>
        private static bool TypeIsIntPtr(IElement type)
        {
            if (type == null || type.FullName == null || type.FullName == string.Empty)
                return false;
            return type.FullName == "System.IntPtr";
        }

        private static bool TypeIsInt32OrInt64(IElement type)
        {
            if (type == null || type.FullName == null || type.FullName == string.Empty)
                return false;
            string typeName = type.FullName;
            return typeName == "System.Int32" || typeName == "System.Int64";
        }
        
        /// <summary>
        /// Recognises System.Array either as the base type of an array type definition or as a type
        /// definition itself; a type reference or null gives false.
        /// </summary>
        private static bool IsSystemArrayType(IElement element)
        {
            
            if (element is IArrayTypeElement)
            {
                IArrayTypeElement arrayType = (IArrayTypeElement)element;
                return arrayType.BaseType != null && arrayType.BaseType.FullName == "System.Array"; 
            }
            else if (element is ITypeElement)             
                return element.FullName == "System.Array";
            return false;
        }

        /// <summary>
        /// Wider than IsArrayTypeReference: array definitions, array type references and
        /// System.Array itself all count, so System.Array is treated as an array by the conversion
        /// checks.
        /// </summary>
        private static bool IsArrayType(IElement element)
        {
            if (element == null)
                return false;
            if (element is IArrayTypeElement)
                return true;
            if (element is ITypeReferenceExpression)
                return ((ITypeReferenceExpression)element).IsArrayType;
            else if (IsSystemArrayType(element))            
                return true;
            return false;
        }

        private static bool IsArrayTypeReference(IElement element)
        {
            return element is ITypeReferenceExpression && ((ITypeReferenceExpression)element).IsArrayType;
        }

        /// <summary>
        /// Only a resolved type definition named System.Object counts; a type reference to object
        /// gives false, so callers pass resolved types.
        /// </summary>
        private static bool IsObjectType(IElement element)
        {
            if (element == null)
                return false;

            if (element is ITypeElement && element.FullName == "System.Object")
                return true;
            return false;
        }

        /// <summary>
        /// An element whose full name is System.Void is treated as the type of the null literal;
        /// the null and nullable rules rely on this.
        /// </summary>
        private static bool IsNullType(IElement element)
        {
            return element != null && element.FullName == "System.Void";
        }

        /// <summary>
        /// Array type references count as reference types without being resolved. Any other element
        /// must be a type definition, because the as cast hands null to DefaultValueGenerator
        /// otherwise.
        /// </summary>
        private static bool IsReferenceType(IElement element)
        {
            if (IsArrayTypeReference(element))
                return true;
            return DefaultValueGenerator.IsReferenceType(element as ITypeElement);
        }
        private static bool IsValueType(IElement element)
        {
            return DefaultValueGenerator.IsValueType(element as ITypeElement);
        }

        /// <summary>
        /// True for everything that is not a struct or interface definition, including enums,
        /// delegates and null, so callers always pair it with another test.
        /// </summary>
        private static bool IsClassType(IElement element)
        {
            return !(element is IStructElement || element is IInterfaceElement);

        }

        private static IElement ResolveBaseType(ISourceTreeResolver resolver, ITypeReferenceExpression type)
        {
            while (type != null && type.IsArrayType)
                type = type.BaseType;
            if (type == null)
                return null;
            return resolver.ResolveType(type);
        }

        private static bool HasEqualRanks(ITypeReferenceExpression first, ITypeReferenceExpression second)
        {
            while (first != null && first.IsArrayType && second != null && second.IsArrayType)
            {
                if (first.Rank != second.Rank)
                    return false;
                first = first.BaseType;
                second = second.BaseType;
            }
            return first.IsArrayType == second.IsArrayType;
        }

        /// <summary>
        /// True for array definitions and for type references whose HasElementType is set, meaning
        /// arrays, pointers and references. These are the layers that the equality and widening
        /// checks peel off before recursing.
        /// </summary>
        private static bool HasElementType(IElement element)
        {
            if (element == null)
                return false;
            if (element is IArrayTypeElement)
                return true;

            if (!(element is ITypeReferenceExpression))
                return false;
            ITypeReferenceExpression typeRef = (ITypeReferenceExpression)element;
            return typeRef.HasElementType;
        }
        /// <summary>
        /// Goes one modifier level down: the referenced type of a pointer, reference or array type
        /// reference, or the element type of an array definition. Other elements give null.
        /// </summary>
        private static IElement GetElementBaseType(IElement element)
        {
            ITypeReferenceExpression typeRef = element as ITypeReferenceExpression;
            if (typeRef != null)
                return typeRef.BaseType;
            IArrayTypeElement typeDef = element as IArrayTypeElement;
            if (typeDef != null)
                return typeDef.BaseType;
            return null;
        }

        /// <summary>
        /// Gives the rank of an array, for example 2 for a two-dimensional array. Anything that is
        /// not an array gives -1, including type references that are pointers.
        /// </summary>
        private static int GetArrayTypeElementRank(IElement element)
        {
            ITypeReferenceExpression typeRef = element as ITypeReferenceExpression;
            if (typeRef != null && typeRef.IsArrayType)
                return typeRef.Rank;
            IArrayTypeElement typeDef = element as IArrayTypeElement;
            if (typeDef != null)
                return typeDef.Rank;
            return -1;
        }

        /// <summary>
        /// Widening rule for the outer modifiers when both sides have element types. The caller
        /// compares the element types afterwards.
        /// </summary>
        private static bool HasImplicitModifiersConversion(IElement first, IElement second)
        {
            bool isSourcePointer = IsPointer(first);
            bool isSourceReference = IsReference(first);
            bool isSourceArray = IsArray(first);

            bool isDestPointer = IsPointer(second);
            bool isDestReference = IsReference(second);
            bool isDestArray = IsArray(second);

            // A reference on either side always passes, and so do pointer-to-array and
            // array-to-pointer; every other pairing must match exactly through CompareModifiers.
            if (isSourceReference || isDestReference)
                return true;
            if (isSourcePointer)
            {
                if (isDestArray)
                    return true;
                
            }
            if (isSourceArray)
            {
                if (isDestPointer)
                    return true;
            }
            return CompareModifiers(first, second);
        }

        /// <summary>
        /// Matches the outermost modifier of two types. Both null match and one null does not.
        /// Presence of an element type must agree, and two plain types match trivially. Arrays must
        /// share their rank. Other type references must agree on reference kind, volatility and
        /// managed-ness.
        /// </summary>
        private static bool CompareModifiers(IElement first, IElement second)
        {
            if (first == null && second == null)
                return true;
            if (first == null || second == null)
                return false;

            bool firstElementType = HasElementType(first);
            bool secondElementType = HasElementType(second);
            if (firstElementType != secondElementType)
                return false;

			if (!firstElementType)
				return true;

            // Once either side is an array definition, ranks alone decide. Past this point both
            // sides have element types but neither is an array definition, so both are type
            // references and the casts below are non-null.
            if (first is IArrayTypeElement || second is IArrayTypeElement)
                return CompareArrayTypeElementRanks(first, second);

            ITypeReferenceExpression firstTypeRef = first as ITypeReferenceExpression;
            ITypeReferenceExpression secondTypeRef = second as ITypeReferenceExpression;

            // Example: int[] against int[,] compares ranks 1 and 2 and fails; int[] against a
            // pointer fails on IsArrayType.
            if (firstTypeRef.IsArrayType)
            {
                if (!secondTypeRef.IsArrayType)
                    return false;
                return firstTypeRef.Rank == secondTypeRef.Rank;
            }

            // For non-array modifiers, a pointer and a reference differ in TypeReferenceType and
            // fail even when their element types agree.
            return firstTypeRef.TypeReferenceType == secondTypeRef.TypeReferenceType
                && firstTypeRef.IsVolatile == secondTypeRef.IsVolatile
                && firstTypeRef.IsManaged == secondTypeRef.IsManaged;

        }
        /// <summary>
        /// Both sides go through GetArrayTypeElementRank, so an array against a non-array compares
        /// a real rank with -1 and fails.
        /// </summary>
        private static bool CompareArrayTypeElementRanks(IElement first, IElement second)
        {
            if (first == null || second == null)
                return false;
            int firstRank = GetArrayTypeElementRank(first);
            int secondRank = GetArrayTypeElementRank(second);

            return firstRank == secondRank;
        }

        /// <summary>
        /// Type references and type definitions are returned unchanged; for any other element the
        /// resolver is asked for its type, so later checks see a type-like element or null.
        /// </summary>
        private static IElement ReduceType(ISourceTreeResolver resolver, IElement type)
        {
            if (type == null || type is ITypeReferenceExpression || type is ITypeElement)
                return type;
            return resolver.ResolveElementType(type);
        }
        /// <summary>
        /// Replaces both operands in place; callers run this before they peel modifiers or resolve.
        /// </summary>
        private static void ReduceTypes(ISourceTreeResolver resolver, ref IElement first, ref IElement second)
        {
            first = ReduceType(resolver, first);
            second = ReduceType(resolver, second);
        }

        /// <summary>
        /// A type reference becomes its resolved definition and a type definition is kept as it is.
        /// Any other element, or a reference that does not resolve, yields null, which callers must
        /// check.
        /// </summary>
        private static void ResolveTypes(ISourceTreeResolver resolver, IElement element, out IElement type)
        {
            type = null;
            if (element is ITypeReferenceExpression)
            {
                type = resolver.ResolveType((ITypeReferenceExpression)element);
                return;
            }
            type = element as ITypeElement;
        }
        /// <summary>
        /// Each operand is resolved on its own, so callers must handle one side resolving to null
        /// while the other does not.
        /// </summary>
        public static void ResolveTypes(ISourceTreeResolver resolver, IElement first, IElement second, out IElement firstType, out IElement secondType)
        {
            ResolveTypes(resolver, first, out firstType);
            ResolveTypes(resolver, second, out secondType);
        }


        /// <summary>
        /// Peels every leading reference modifier, so ref int is compared as int. Elements that are
        /// not type references come back unchanged; if the chain runs out, null is returned.
        /// </summary>
        private static IElement StripFromReferenceModifiers(IElement type)
        {
            if (!(type is ITypeReferenceExpression))
                return type;
            ITypeReferenceExpression typeRef = (ITypeReferenceExpression)type;
            while (typeRef != null)
            {
                if (!IsReference(typeRef))
                    break;
                typeRef = typeRef.BaseType;
            }
            return typeRef;
        }
        /// <summary>
        /// Lets a rank-1 array convert to IList, ICollection or IEnumerable of T; a null type is
        /// none of them.
        /// </summary>
        private static bool IsArrayInterface(ITypeElement type)
        {
            if (type == null)
                return false;
            string typeName = type.FullName;

            return string.Compare(typeName, STR_ListPath, true) == 0 ||
                    string.Compare(typeName, STR_CollectionPath, true) == 0 ||
                    string.Compare(typeName, STR_EnumerablePath, true) == 0;
        }

        /// <summary>
        /// Recognises a resolved System.Nullable`1 definition by both its simple name and its full
        /// name. It returns the activated type of the single type parameter, for example the int of
        /// Nullable&lt;int&gt;. A definition without type parameters, or with a null first
        /// parameter, yields null.
        /// </summary>
        private static IElement GetNullableElementTypeDef(ISourceTreeResolver resolver, IElement element)
        {
            if (element == null)
                return null;
            ITypeElement typeElement = element as ITypeElement;
            if (typeElement == null)
                return null;
            if (typeElement.Name != "Nullable")
                return null;
            if (typeElement.FullName != "System.Nullable`1")
                return null;
            ITypeParameterCollection typeParameters = typeElement.TypeParameters;
            if (typeParameters == null || typeParameters.Count == 0)
                return null;
            ITypeParameter typeParameter = typeParameters[0];
            if (typeParameter == null)
                return null;
            return typeParameter.ActivatedType;
        }
        /// <summary>
        /// Handles the type-reference form, such as int?, by asking SourceModelUtils for the
        /// underlying type; a reference that is not nullable gives null.
        /// </summary>
        private static IElement GetNullableElementTypeRef(IElement element)
        {
            if (element == null)
                return null;
            ITypeReferenceExpression typeReference = element as ITypeReferenceExpression;
            if (typeReference == null || !typeReference.IsNullable)
                return null;
            return SourceModelUtils.GetNullableUnderlyingType(typeReference);
        }

        /// <summary>
        /// Tries the reference form first and the definition form second; null means the element is
        /// not nullable in either form.
        /// </summary>
        private static IElement GetNullableElementType(ISourceTreeResolver resolver, IElement element)
        {
            IElement result = GetNullableElementTypeRef(element);
            if (result != null)
                return result;
            return GetNullableElementTypeDef(resolver, element);
        }

        /// <summary>
        /// Implicit conversions that involve nullable value types. A side that is not nullable
        /// stands in as its own base. For a nullable target, null converts, and otherwise the
        /// underlying types must convert implicitly. For example, int to int? becomes int to int.
        /// When only the source is nullable, the underlying type must derive from or implement the
        /// target.
        /// </summary>
        private static bool HasImplicitNullableConvertion(ISourceTreeResolver resolver, IElement srcTypeDec, IElement srcExpr, IElement dstTypeDec)
        {
            if (resolver == null || srcTypeDec == null || dstTypeDec == null)
                return false;
            IElement srcBase = GetNullableElementType(resolver, srcTypeDec);
            IElement dstBase = GetNullableElementType(resolver, dstTypeDec);
            
            bool hasSrcBase = (srcBase != null);
            bool hasDstBase = (dstBase != null);
            // Neither side is nullable, so this rule does not apply and the caller goes on to its
            // other rules.
            if (!hasSrcBase && !hasDstBase)
                return false;            
            if (srcBase == null)
                srcBase = srcTypeDec;
            if (dstBase == null)
                dstBase = dstTypeDec;
            if (hasDstBase)
            {
                if (!hasSrcBase && IsNullType(srcTypeDec))
                    return true;
                return HasImplicitConversion(resolver, srcBase, srcExpr, dstBase);
            }
            else if (hasSrcBase)
            {
                // The underlying type may be a type reference, so it is resolved before the
                // inheritance test.
                IElement basicTypeDec;
                ResolveTypes(resolver, srcBase, out basicTypeDec);

                if (TypeHasInterface(resolver, basicTypeDec, dstTypeDec))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Explicit counterpart of the nullable rule. It unwraps the same way and then applies the
        /// narrowing checks to the underlying types, whichever side is nullable. For example, int?
        /// to int becomes int to int. Null still converts to a nullable target.
        /// </summary>
        private static bool HasExplicitNullableConvertion(ISourceTreeResolver resolver, IElement srcTypeDec, IElement dstTypeDec)
        {
            if (resolver == null || srcTypeDec == null || dstTypeDec == null)
                return false;
            IElement srcBase = GetNullableElementType(resolver, srcTypeDec);
            IElement dstBase = GetNullableElementType(resolver, dstTypeDec);
            bool hasSrcBase = (srcBase != null);
            bool hasDstBase = (dstBase != null);
            if (!hasSrcBase && !hasDstBase)
                return false;            
            if (srcBase == null)
                srcBase = srcTypeDec;
            if (dstBase == null)
                dstBase = dstTypeDec;
            if (hasDstBase)
            {
                if (!hasSrcBase && IsNullType(srcTypeDec))
                    return true;
                return HasExplicitConversion(resolver, srcBase, dstBase);
            }
            else if (hasSrcBase)
            {
                return HasExplicitConversion(resolver, srcBase, dstBase);                
            }
            return false;
        }
        /// <summary>
        /// Case-sensitive match on the simple names of the string types recognised for C++,
        /// including the three-parameter generic form of basic_string.
        /// </summary>
        private static bool IsStringType(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
                return false;
            return string.Compare(typeName, "String", false) == 0 
                || string.Compare(typeName, "wstring", false) == 0 
                || string.Compare(typeName, "basic_string", false) == 0 
                || string.Compare(typeName, "basic_string`3", false) == 0;
        }
        /// <summary>
        /// C++ only. A string type reference converts to a string type definition, and the source
        /// may sit behind one pointer level. Under any other language service this is false.
        /// </summary>
        private static bool HasCppStringsConvertion(IElement srcType, IElement destType)
        {
            if (srcType == null || destType == null)
                return false;
            if (!ParserServices.HasLanguageService || !ParserServices.LanguageService.IsCPlusPlus)
                return false;
            ITypeReferenceExpression srcTypeRef = srcType as ITypeReferenceExpression;
            if (srcTypeRef != null && srcTypeRef.IsPointerType)
                srcTypeRef = srcTypeRef.BaseType;
            if (srcTypeRef == null || !IsStringType(srcTypeRef.Name))
                return false;
            ITypeElement destTypeDef = destType as ITypeElement;
            if (destTypeDef == null || !IsStringType(destTypeDef.Name))
                return false;
            return true;
        }

        /// <summary>
        /// Top-level check without a source expression, so the zero-literal rule for enums cannot
        /// pass.
        /// </summary>
        public static bool HasTopLevelImplicitConvertion(ISourceTreeResolver resolver, IElement srcType, IElement destType)
        {
            return HasTopLevelImplicitConvertion(resolver, srcType, null, destType);
        }

        /// <summary>
        /// Core implicit check once the outer modifiers are gone. Rules are tried in this order:
        /// C++ strings, identity, array rules, built-in to enum for a zero literal only, built-in
        /// widening tables, enum rules, inheritance and interfaces, anything to object, null to a
        /// reference or pointer, nullable wrapping, and last user-defined implicit operators. The
        /// first rule that decides returns; if none does, the result is false.
        /// </summary>
        private static bool HasTopLevelImplicitConvertion(ISourceTreeResolver resolver, IElement srcType, IElement srcExpr, IElement destType)
        {
            if (resolver == null || srcType == null || destType == null)
                return false;
            IElement firstType = null;
            IElement secondType = null;
            ResolveTypes(resolver, srcType, destType, out firstType, out secondType);
            // Neither side resolves to a type, so there is nothing to compare and the conversion
            // is accepted; if only one side resolves, it is refused.
            if (firstType == null && secondType == null)
                return true;
            if (firstType == null || secondType == null)
                return false;
            if (HasCppStringsConvertion(firstType, secondType))
                return true;
            if (TypesAreEqual(resolver, firstType, secondType))
                return true;

            // The array rules read srcType and destType as they were passed, rather than the
            // resolved firstType.
            if (IsArrayType(srcType))
            {
                // Any array converts to object and to System.Array.
                if (IsObjectType(secondType) || IsSystemArrayType(secondType))
                    return true;
                if (!IsSystemArrayType(srcType))
                {
                    // An array also converts to whatever System.Array converts to, such as its
                    // interfaces, so the System.Array found by the resolver is tested in place of
                    // the array.
                    ITypeElement systemArray = resolver.ResolveSystemArray(srcType);
                    if (systemArray != null && HasImplicitConversion(resolver, systemArray, srcExpr, secondType))
                        return true;
                }
                //We have one problem it is several languages (C# and VB.Net)
                ILanguageService languageService = ParserServices.LanguageService;
                // Under Basic, a System.Array value is accepted where an array type is expected.
                if (languageService.IsBasic)
                {
                    if (IsSystemArrayType(srcType) && IsArrayType(destType))
                        return true;                   
                }

                int rank = GetArrayTypeElementRank(srcType);
                ITypeElement secondTypeDef = secondType as ITypeElement;


                // A rank-1 array converts to IList, ICollection or IEnumerable of T when its
                // element type converts to T. For example, string[] to IEnumerable<object> becomes
                // string to object. A rank-2 array does not qualify.
                if (rank == 1 && IsArrayInterface(secondTypeDef))
                {

                    IElement srcBaseType = GetElementBaseType(srcType);
                    if (destType != null && secondTypeDef.TypeParameters != null && secondTypeDef.TypeParameters.Count == 1)
                        return HasImplicitConversion(resolver, srcBaseType, srcExpr, secondTypeDef.TypeParameters[0].ActivatedType);
                }
        }

            // A built-in type converts implicitly to an enum only from a zero literal. The literal
            // 0 passes, 1 fails, and without a source expression this always fails.
            if (TypeIsBuiltIn(firstType) && TypeIsEnum(secondType))
                return srcExpr != null && IsZeroExpression(srcExpr);
            
            // Built-in sources consult the widening table of the source element's language.
            if (TypeIsBuiltIn(firstType) && BuildInTypeHasWideningConversion(firstType, secondType))
                return true;
            // For an enum source these four alternatives decide the answer, and the later rules
            // are never consulted.
            if (TypeIsEnum(firstType))
                return EnumTypeHasWideningConversion(firstType as IEnumerationElement, secondType)
                    || TypeHasInterface(resolver, firstType, secondType)
                    || HasImplicitNullableConvertion(resolver, firstType, srcExpr, secondType)
                    || HasImplicitOperatorConvertion(resolver, firstType, secondType);
            if (TypeIsDerivedFrom(resolver, firstType, secondType))
                return true;
            if (TypeHasInterface(resolver, firstType, secondType))
                return true;

            // Every type converts to object once the more specific rules above have failed.
            if (IsObjectType(secondType))
                return true;
            // The null type converts to any reference type or pointer. destType is tested as
            // passed, so array type references count as reference types.
            if (IsNullType(firstType))
            {
                if (IsReferenceType(destType) || IsPointer(destType))
                    return true;
            }
            if (HasImplicitNullableConvertion(resolver, firstType, srcExpr, secondType))
                return true;
            if (HasImplicitOperatorConvertion(resolver, firstType, secondType))
                return true;
            return false;
        }

        /// <summary>
        /// Looks for a user-defined implicit operator declared on the target type first, then on
        /// the source type. While the parameter of an operator is being checked, no further
        /// operator is sought, so at most one user-defined conversion takes part.
        /// </summary>
        private static bool HasImplicitOperatorConvertion(ISourceTreeResolver resolver, IElement srcType, IElement destType)
        {
            if (resolver == null || srcType == null || destType == null)
                return false;

            // Set by IsImplicitConversionOperator while it checks a parameter; answering false
            // here keeps operators from chaining.
            if (_CheckingOperatorParameter)
                return false;

            if (HasImplicitConversionOperator(resolver, destType, destType, srcType))
                return true;
            if (HasImplicitConversionOperator(resolver, srcType, destType, srcType))
                return true;
            
            return false;
        }

        /// <summary>
        /// Scans the members of type, which must be a type definition, for a qualifying operator.
        /// paramType is the type that must convert into that operator's parameter.
        /// </summary>
        private static bool HasImplicitConversionOperator(ISourceTreeResolver resolver, IElement type, IElement destType, IElement paramType)
        {
            ITypeElement typeDef = type as ITypeElement;
            if (typeDef == null)
                return false;
            foreach (IMemberElement member in typeDef.Members)
            {
                if (IsImplicitConversionOperator(resolver, member, destType, paramType))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only class operators marked implicit qualify. Their return type must equal or derive
        /// from destType, and they must take exactly one parameter that paramType converts to
        /// implicitly.
        /// </summary>
        private static bool IsImplicitConversionOperator(ISourceTreeResolver resolver, IMemberElement member, IElement destType, IElement paramType)
        {
            IMethodElement method = member as IMethodElement;
            if (method == null)
                return false;
            if (!method.IsClassOperator)
                return false;
            if (!method.IsImplicitCast)
                return false;
            
            if (!TypesAreEqual(resolver, method.Type, destType) && !TypeIsDerivedFrom(resolver, method.Type, destType))
                return false;

            if (method.Parameters == null || method.Parameters.Count != 1)
                return false;
            IParameterElement param = method.Parameters[0];
            // The parameter check reuses the widening rules without user-defined operators, which
            // do not chain. A chain of one standard conversion followed by the operator is
            // accepted, for example byte passed to an operator taking int.
            bool wasChecking = _CheckingOperatorParameter;
            _CheckingOperatorParameter = true;
            bool converts;
            try
            {
                converts = HasImplicitConversion(resolver, paramType, param.Type);
            }
            finally
            {
                // The saved value is restored rather than false, so an outer check that already
                // had the flag set keeps it; the finally block restores it even when the check
                // throws.
                _CheckingOperatorParameter = wasChecking;
            }
            if (!converts)
                return false;

            return true;
        }

        /// <summary>
        /// True only for a pointer type reference whose element reference is named void, that is
        /// void*.
        /// </summary>
        private static bool IsVoidPointerTypeReference(IElement element)
        {
            ITypeReferenceExpression typeRef = element as ITypeReferenceExpression;
            if (typeRef == null)
                return false;
            if (!IsPointer(typeRef))
                return false;
            return IsVoidTypeReference(typeRef.BaseType);
        }

        private static bool IsVoidTypeReference(ITypeReferenceExpression typeRef)
        {
            if (typeRef == null)
                return false;
            return string.Compare(typeRef.Name, "void", false) == 0;
        }

        /// <summary>
        /// Decides whether a literal is numerically zero. Void and boolean literals are excluded.
        /// The value is converted to decimal, and if that throws, a direct unboxing to int is
        /// tried; any other failure means not zero. For example 0, 0L and 0.0 all give true, and 1
        /// gives false.
        /// </summary>
        private static bool IsZeroPrimitiveExpression(IExpression expr)
        {
            IPrimitiveExpression primitive = expr as IPrimitiveExpression;
            if (primitive == null)
                return false;
            if (primitive.PrimitiveType == PrimitiveType.Void || primitive.PrimitiveType == PrimitiveType.Boolean)
                return false;
            bool res = false;
            try {
                decimal num = System.Convert.ToDecimal(primitive.Value);
                res = num == 0;
            }
            catch {
                try
                {
                    int num = (int)primitive.Value;
                    res = num == 0;
                }
                catch { 
                    res = false; 
                }
            }
            return res;
        }

        /// <summary>
        /// Only primitive literal expressions can be zero; any other element, and null, gives
        /// false.
        /// </summary>
        private static bool IsZeroExpression(IElement element)
        {
            return IsZeroPrimitiveExpression(element as IExpression);
        }
        /// <summary>
        /// The widening and narrowing tables come from the language service by language ID; each
        /// entry maps a source full name to a string that lists the allowed targets.
        /// </summary>
        private static System.Collections.Hashtable GetBuidInTypeImplicitConversionTable(string languageID)
        {
            return ParserServices.LanguageService.GetBuiltInTypeWideningConversionTable(languageID);
        }
        private static System.Collections.Hashtable GetBuidInTypeExplicitConversionTable(string languageID)
        {
            return ParserServices.LanguageService.GetBuiltInTypeNarrowingConversionTable(languageID);
        }

        #endregion
        /// <summary>
        /// Compares types.
        /// </summary>
        /// <param name="first">First type.</param>
        /// <param name="second">Second type.</param>
        public static bool TypesHaveDifferentKinds(IElement first, IElement second)
        {
            // Sorts types into two kinds, built-in or enum versus everything else, and reports
            // whether the two operands fall into different kinds; a null operand always counts as
            // different.
            if (first == null || second == null)
                return true;
            bool firstIsBuiltInOrEnum = TypeIsBuiltIn(first) || TypeIsEnum(first);
            bool secondIsBuiltInOrEnum = TypeIsBuiltIn(second) || TypeIsEnum(second);
            return firstIsBuiltInOrEnum != secondIsBuiltInOrEnum;
        }

        /// <summary>
        /// Two type definitions are compared directly through DescendsFrom. Otherwise both operands
        /// are resolved first and must both yield type definitions. What counts as descending is
        /// decided by DescendsFrom.
        /// </summary>
        public static bool TypeIsDerivedFrom(ISourceTreeResolver resolver, IElement first, IElement second)
        {
            if (resolver == null || first == null || second == null)
                return false;
            if (first is ITypeElement && second is ITypeElement)
            {

                ITypeElement firstTypeDef = (ITypeElement)first;
                ITypeElement seconTypeDef = (ITypeElement)second;

                return firstTypeDef.DescendsFrom(resolver, seconTypeDef);
            }
            IElement firstElement;
            IElement secondElement;
            ResolveTypes(resolver, first, second, out firstElement, out secondElement);
            ITypeElement firstElementTypeDef = firstElement as ITypeElement;
            ITypeElement secondElementTypeDef = secondElement as ITypeElement;
            if (firstElementTypeDef == null || secondElementTypeDef == null)
                return false;
            return firstElementTypeDef.DescendsFrom(resolver, secondElementTypeDef);
        }

        /// <summary>
        /// Forwards to TypeIsDerivedFrom, so implementing an interface and inheriting from a class
        /// are answered by the same DescendsFrom test.
        /// </summary>
        public static bool TypeHasInterface(ISourceTreeResolver resolver, IElement first, IElement second)
        {
            return TypeIsDerivedFrom(resolver, first, second);
        }

        /// <summary>
        /// This member and the obsolete ones after it are hidden aliases that forward unchanged to
        /// their widening or narrowing counterparts.
        /// </summary>
        [Obsolete("Use EnumTypeHasWideningConversion instead.")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public static bool EnumTypeHasImplicitConversion(IEnumerationElement enumType, IElement destType)
        {
            return EnumTypeHasWideningConversion(enumType, destType);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Obsolete("Use BuildInTypeHasWideningConversion instead.")]
        public static bool BuildInTypeHasImplicitConversion(IElement srcType, IElement destType)
        {
            return BuildInTypeHasWideningConversion(srcType, destType);
        }

        [Obsolete("Use BuildInTypeHasWideningConversion instead.")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public static bool BuildInTypeHasImplicitConversion(string srcType, string destType)
        {
            return BuildInTypeHasWideningConversion(srcType, destType);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Obsolete("Use BuildInTypesHasNarrowingConversion instead.")]
        public static bool BuildInTypesHasExplicitConversion(IElement srcType, IElement destType)
        {
            return BuildInTypesHasNarrowingConversion(srcType, destType);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Obsolete("Use BuildInTypesHasNarrowingConversion instead.")]
        public static bool BuildInTypesHasExplicitConversion(string srcType, string destType)
        {
            return BuildInTypesHasNarrowingConversion(srcType, destType);
        }

        [Obsolete("Use BuildInTypeHasNarrowingConversion instead.")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public static bool BuildInTypeHasExplicitConversion(IElement srcType, IElement destType)
        {
            return BuildInTypeHasNarrowingConversion(srcType, destType);
        }

        /// <summary>
        /// An enum widens to a built-in type only under a Basic language service, through the VB
        /// table with the enum's underlying type name as the source. For example, an enum with the
        /// default Int32 base widens to a built-in target exactly when the VB table lists that
        /// target for System.Int32. Under any other language this is false.
        /// </summary>
        public static bool EnumTypeHasWideningConversion(IEnumerationElement enumType, IElement destType)
        {
            if (enumType == null)
                return false;
            string enumBasicType = GetUnderlyingTypeName(enumType);
            string destTypeName = destType.FullName;
            if (!TypesAreBuiltIn(enumBasicType, destTypeName))
                return false;

            if (!ParserServices.LanguageService.IsBasic)
                return false;

            if (!BuildInTypeHasWideningConversion(enumBasicType, destTypeName, ParserServices.LanguageService.GetLanguageID(DotNetLanguageType.VB)))
                return false;
            return true;
        }

        public static bool BuildInTypeHasWideningConversion(IElement srcType, IElement destType)
        {
            if (srcType == null || destType == null)
                return false;
            // The language is taken from the source element, so each element is checked against
            // its own language's table.
            string languageID = ParserServices.LanguageService.GetLanguageID(srcType);
            return BuildInTypeHasWideningConversion(srcType.FullName, destType.FullName, languageID);
        }

        /// <summary>
        /// Uses the active language when only names are available.
        /// </summary>
        public static bool BuildInTypeHasWideningConversion(string srcType, string destType)
        {
            return BuildInTypeHasWideningConversion(
                srcType,
                destType,
                ParserServices.LanguageService.Active);
        }

        /// <summary>
        /// A name always widens to itself. Otherwise the answer is a substring search for destType
        /// within the target string stored for srcType. A missing table, an unknown source or an
        /// empty entry gives false.
        /// </summary>
        public static bool BuildInTypeHasWideningConversion(string srcType, string destType, string languageID)
        {
            if (string.IsNullOrEmpty(srcType) || string.IsNullOrEmpty(destType))
                return false;
            if (srcType == destType)
                return true;
            Hashtable table = GetBuidInTypeImplicitConversionTable(languageID);
            if (table == null || !table.ContainsKey(srcType))
                return false;
            string destTypes = (string)table[srcType];
            if (destTypes == null || destTypes.Length == 0)
                return false;

            return destTypes.IndexOf(destType) >= 0;
        }

        /// <summary>
        /// Narrowing lookup for elements, using the language of the source element.
        /// </summary>
        public static bool BuildInTypesHasNarrowingConversion(IElement srcType, IElement destType)
        {
            if (srcType == null || destType == null)
                return false;
            string languageID = ParserServices.LanguageService.GetLanguageID(srcType);
            return BuildInTypesHasNarrowingConversion(
                srcType.FullName,
                destType.FullName,
                languageID);
        }

        public static bool BuildInTypesHasNarrowingConversion(string srcType, string destType)
        {
            return BuildInTypesHasNarrowingConversion(
                srcType,
                destType,
                ParserServices.LanguageService.Active);
        }

        /// <summary>
        /// Mirrors the widening lookup against the narrowing table, including accepting identical
        /// names.
        /// </summary>
        public static bool BuildInTypesHasNarrowingConversion(string srcType, string destType, string languageID)
        {
            if (string.IsNullOrEmpty(srcType) || string.IsNullOrEmpty(destType))
                return false;
            if (srcType == destType)
                return true;
            Hashtable table = GetBuidInTypeExplicitConversionTable(languageID);
            if (table == null || !table.ContainsKey(srcType))
                return false;
            string destTypes = (string)table[srcType];
            if (destTypes == null || destTypes.Length == 0)
                return false;

            return destTypes.IndexOf(destType) >= 0;
        }


        /// <summary>
        /// Only built-in sources pass. A built-in target must appear in the narrowing table. An
        /// enum target needs a numeric source, so System.Int32 to an enum passes. Any other target
        /// is accepted at this level.
        /// </summary>
        public static bool BuildInTypeHasNarrowingConversion(IElement srcType, IElement destType)
        {
            if (srcType == null || destType == null || !TypeIsBuiltIn(srcType))
                return false;
            if (TypeIsBuiltIn(destType) && !BuildInTypesHasNarrowingConversion(srcType, destType))
                return false;
            if (!TypeIsNumeric(srcType) && TypeIsEnum(destType))
                return false;
            return true;
        }

        /// <summary>
        /// Returns the first member whose parameters match the delegate's and whose type matches
        /// the delegate's type; null when none does.
        /// </summary>
        private static IElement FindMatchingMember(ISourceTreeResolver resolver, IMemberElementCollection members, IDelegateElement delegateType)
        {
            if (resolver == null)
                return null;
            if (members == null || delegateType == null)
                return null;
            foreach (IMemberElement member in members)
            {
                IWithParameters withParameters = member as IWithParameters;
                if (withParameters != null)
                {
                    ITypeParameterCollection memberTypeParameters = null;
                    // For a generic method, its own type parameters are passed so they can take
                    // part in matching the delegate's parameters.
                    if (withParameters is IGenericElement)
                    {
                        IGenericElement memberGeneric = (IGenericElement)withParameters;
                        memberTypeParameters = memberGeneric.TypeParameters;
                    }
                    if (SignatureHelper.DelegateParametersMatch(resolver, withParameters.Parameters,
                        delegateType.Parameters, memberTypeParameters)
                        && SignatureHelper.TypesMatch(resolver, member, delegateType))
                        return member;
                }
            }
            return null;
        }

        /// <summary>
        /// A method group converts only to a delegate type that one of its members fits.
        /// </summary>
        private static bool HasMethodGroupConversion(ISourceTreeResolver resolver, IMethodGroupElement methodGroup, IElement dest)
        {
            if (resolver == null)
                return false;
            if (methodGroup == null || dest == null)
                return false;
            IDelegateElement delegateType = dest as IDelegateElement;
            if (delegateType == null)
                return false;
            return FindMatchingMember(resolver, methodGroup.Elements, delegateType) != null;
        }

        public static bool HasWideningConversion(ISourceTreeResolver resolver, IElement srcType, IElement destType)
        {
            return HasWideningConversion(resolver, srcType, null, destType);
        }
        /// <summary>
        /// Entry point for implicit conversion. Method groups go to the delegate rule. Other
        /// operands are reduced to types and stripped of ref modifiers. When both still have
        /// element types, such as arrays or pointers, the outer modifiers are checked and the check
        /// recurses on the element types. For example, string[] to object[] becomes string to
        /// object once rank 1 matches. Everything else goes to the top-level rules.
        /// </summary>
        public static bool HasWideningConversion(ISourceTreeResolver resolver, IElement srcType, IElement srcExpr, IElement destType)
        {
            if (resolver == null)
                return false;
            // Two null types count as convertible; a single null does not.
            if (srcType == null && destType == null)
                return true;
            if (srcType == null || destType == null)
                return false;

            IMethodGroupElement methodGroup = srcType as IMethodGroupElement;
            if (methodGroup != null)
                return HasMethodGroupConversion(resolver, methodGroup, destType);

            ReduceTypes(resolver, ref srcType, ref destType);

            srcType = StripFromReferenceModifiers(srcType);
            destType = StripFromReferenceModifiers(destType);

            bool firstElementType = HasElementType(srcType);
            bool secondElementType = HasElementType(destType);

            // Only when both sides have element types is the check done layer by layer; an array
            // against a plain type falls through to the top-level array rules.
            if (firstElementType && secondElementType)
            {
                if (!HasImplicitModifiersConversion(srcType, destType))
                    return false;
                IElement srcBase = GetElementBaseType(srcType);
                IElement destBase = GetElementBaseType(destType);
                return HasImplicitConversion(resolver, srcBase, srcExpr, destBase);
            }
            return HasTopLevelImplicitConvertion(resolver, srcType, srcExpr, destType);
        }

        /// <summary>
        /// Explicit conversion check over resolved types. Rules are tried in this order: same name,
        /// base type to derived type, built-in narrowing tables, numeric to enum, enum through its
        /// underlying type, IntPtr pairings, enum to enum, interface rules, array element rules,
        /// and last nullable unwrapping. Each rule returns true on a match, and none matching gives
        /// false.
        /// </summary>
        public static bool HasNarrowingConversion(ISourceTreeResolver resolver, IElement srcType, IElement destType)
        {
            if (resolver == null || srcType == null || destType == null)
                return false;
            IElement firstType = null;
            IElement secondType = null;
            ResolveTypes(resolver, srcType, destType, out firstType, out secondType);
            if (firstType == null && secondType == null)
                return true;
            if (firstType == null || secondType == null)
                return false;

            IGenericElement srcGenericElement = srcType as IGenericElement;
            IGenericElement destGenericeElement = destType as IGenericElement;
            bool bothAreNotGeneric = 
                (srcGenericElement == null || !srcGenericElement.IsGeneric) 
                && (destGenericeElement == null || !destGenericeElement.IsGeneric);
            
            string srcFullName = srcType.FullName;
            string destFullName = destType.FullName;
            // Equal full names decide at once when neither operand is generic; generic operands
            // also need TypesAreEqual to agree on their type arguments.
            if (srcFullName == destFullName && (bothAreNotGeneric || TypesAreEqual(resolver, firstType, secondType)))
                return true;
            // The arguments are swapped on purpose: a target that derives from the source is the
            // base-to-derived cast.
            if (TypeIsDerivedFrom(resolver, secondType, firstType))
                return true;
            if (TypeIsBuiltIn(firstType) && BuildInTypesHasNarrowingConversion(firstType, secondType))
                return true;
            if (TypeIsNumeric(firstType) && TypeIsEnum(secondType))
                return true;

            if (TypeIsEnum(firstType))
            {
                IEnumerationElement enumType = (IEnumerationElement)firstType;
                string enumBasicType = GetUnderlyingTypeName(enumType);
                string languageID = ParserServices.LanguageService.GetLanguageID(enumType);
                // For example, an enum with the default Int32 base narrows to any target that the
                // narrowing table lists for System.Int32.
                if (BuildInTypesHasNarrowingConversion(enumBasicType, secondType.FullName, languageID))
                    return true;
            }
            // IntPtr converts explicitly to and from Int32, Int64, the null type and void*.
            if (TypeIsIntPtr(firstType) || TypeIsIntPtr(secondType))
            {
                if (TypeIsInt32OrInt64(firstType) || TypeIsInt32OrInt64(secondType))
                    return true;
                if (IsNullType(firstType) || IsNullType(secondType))
                    return true;
                if (IsVoidPointerTypeReference(firstType) || IsVoidPointerTypeReference(secondType))
                    return true;
            }
            // Any enum converts explicitly to any other enum.
            if (TypeIsEnum(firstType) && TypeIsEnum(secondType))
                return true;            
            // A type that is neither a struct nor an interface may convert explicitly to an
            // interface it does not implement; IsClassType also lets enums and delegates in here.
            if (IsClassType(firstType) && secondType is IInterfaceElement && !TypeHasInterface(resolver, firstType, secondType))
                return true;
            // An interface converts to any class type, to a value type that implements it, or to
            // another interface that is unrelated in both directions.
            if (firstType is IInterfaceElement)
            {
                if (IsClassType(secondType))
                    return true;
                if (IsValueType(secondType) && TypeHasInterface(resolver, secondType, firstType))
                    return true;
                if (secondType is IInterfaceElement)
                {
                    if (!TypeHasInterface(resolver, firstType, secondType) && !TypeHasInterface(resolver, secondType, firstType))
                        return true;    
                }
            }
            // Arrays of equal rank narrow when their reference-type element types narrow, for
            // example object[] to string[]. An array of an enum's underlying type also converts to
            // an array of that enum.
            if (IsArrayType(firstType) && IsArrayType(secondType))
            {
                IElement firstBaseType = GetElementBaseType(firstType);
                IElement secondBaseType = GetElementBaseType(secondType);
                IElement firstBase;
                IElement secondBase;
                ResolveTypes(resolver, firstBaseType, secondBaseType, out firstBase, out secondBase);
                if (GetArrayTypeElementRank(firstType) == GetArrayTypeElementRank(secondType)
                    && IsReferenceType(firstBase) && IsReferenceType(secondBase) && HasNarrowingConversion(resolver, firstBase, secondBase))
                        return true;
                if (GetArrayTypeElementRank(firstType) == GetArrayTypeElementRank(secondType)
                    && TypeIsEnum(secondBase) && IsUnderlyingType(resolver, firstBase, secondBase as IEnumerationElement))
                    return true;
            }
            // Last resort: nullable unwrapping on either side.
            if (HasExplicitNullableConvertion(resolver, firstType, secondType))
                return true;
            return false;
        }

        /// <summary>
        /// Implicit means widening here; the source expression is passed along for the zero-literal
        /// rule.
        /// </summary>
        private static bool HasImplicitConversion(ISourceTreeResolver resolver, IElement srcType, IElement srcExpr, IElement destType)
        {
            return HasWideningConversion(resolver, srcType, srcExpr, destType);
        }
        public static bool HasImplicitConversion(ISourceTreeResolver resolver, IElement srcType, IElement destType)
        {
            return HasImplicitConversion(resolver, srcType, null, destType);
        }

        /// <summary>
        /// Hidden alias for HasNarrowingConversion.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public static bool HasExplicitConversion(ISourceTreeResolver resolver, IElement srcType, IElement destType)
        {
            return HasNarrowingConversion(resolver, srcType, destType);
        }

        /// <summary>
        /// Combines the implicit and explicit checks according to mode. When an argument is given
        /// and the target is void*, only a zero literal or a pointer source passes.
        /// </summary>
        public static bool HasConversion(ISourceTreeResolver resolver, IElement first,
            IElement second, IElement argument, TypeConversionMode mode)
        {
            if (resolver == null || first == null || second == null)
                return false;
            if (argument != null && IsVoidPointerTypeReference(second))
                return IsZeroExpression(argument) || IsPointer(first);

            bool result = true;
            // Each check is skipped when the mode cannot use it, which saves a resolution pass.
            bool implicitConversion = mode == TypeConversionMode.NoConversion ? false : HasImplicitConversion(resolver, first, argument, second);
            bool explicitConversion = mode == TypeConversionMode.ImplicitConversion ? false : HasExplicitConversion(resolver, first, second);
            // NoConversion matches no case, so result stays true. For a pair that only narrows,
            // ImplicitAndExplicitConversion gives false and ImplicitOrExplicitConversion gives
            // true.
            switch (mode)
            {
                case TypeConversionMode.ExplicitConversion:
                    result = explicitConversion;
                    break;
                case TypeConversionMode.ImplicitConversion:
                    result = implicitConversion;
                    break;
                case TypeConversionMode.ImplicitAndExplicitConversion:
                    result = explicitConversion && implicitConversion;
                    break;
                case TypeConversionMode.ImplicitOrExplicitConversion:
                    result = explicitConversion || implicitConversion;
                    break;
            }
            return result;

        }

        public static bool HasConversion(ISourceTreeResolver resolver, IElement first,
                                                IElement second, TypeConversionMode mode)
        {
            return HasConversion(resolver, first, second, null, mode);

        }

        /// <summary>
        /// Each public equality call starts a fresh visited set, so no state carries over between
        /// calls.
        /// </summary>
        public static bool TypesAreEqual(ISourceTreeResolver resolver, ITypeReferenceExpressionCollection firstTypeRefs, ITypeReferenceExpressionCollection secondTypeRefs)
        {
            System.Collections.Hashtable typesChecked = new System.Collections.Hashtable();
            return TypesAreEqual(resolver, firstTypeRefs, secondTypeRefs, typesChecked);
        }

        public static bool TypesAreEqual(ISourceTreeResolver resolver, IElement first, IElement second)
        {
            System.Collections.Hashtable typesChecked = new System.Collections.Hashtable();
            return TypesAreEqual(resolver, first, second, typesChecked);
        }

        /// <summary>
        /// Positional comparison: the counts must match and every pair must be equal. Two empty
        /// lists are equal, and a null list is never equal.
        /// </summary>
        private static bool TypesAreEqual(ISourceTreeResolver resolver, ITypeReferenceExpressionCollection firstTypeRefs, ITypeReferenceExpressionCollection secondTypeRefs, System.Collections.Hashtable typesChecked)
        {
            if (resolver == null)
                return false;
            if (firstTypeRefs == null || secondTypeRefs == null)
                return false;
            if (firstTypeRefs.Count != secondTypeRefs.Count)
                return false;
            int count = firstTypeRefs.Count;
            for (int i = 0; i < count; i++)
            {
                ITypeReferenceExpression first = firstTypeRefs[i];
                ITypeReferenceExpression second = secondTypeRefs[i];
                if (!TypesAreEqual(resolver, first, second, typesChecked))
                    return false;
            }
            return true;

        }
        private static bool HasNoBaseTypes(ITypeElement type)
        {
            if (type == null)
                return true;
            if (type.PrimaryAncestor != null)
                return false;
            ITypeReferenceExpressionCollection typeRefs = type.SecondaryAncestors;
            return typeRefs == null || typeRefs.Count == 0;
        }
        /// <summary>
        /// Core equality. It first tries matching type parameters of abstract, virtual or override
        /// methods. Then it reduces the operands, requires element-type layers to match modifier by
        /// modifier with recursion on their element types, and compares the resolved definitions.
        /// Type parameters are compared by their constraints, anonymous types by their members,
        /// generics by name and arguments, and nullables by their underlying type.
        /// </summary>
        private static bool TypesAreEqual(ISourceTreeResolver resolver, IElement first, IElement second, System.Collections.Hashtable typesChecked)
        {
            if (resolver == null)
                return false;
            if (first == null || second == null)
                return false;
            if (IsGenericAreEqual(resolver, first, second))
                return true;
            ReduceTypes(resolver, ref first, ref second);

            bool firstElementType = HasElementType(first);
            bool secondElementType = HasElementType(second);
            // An array, pointer or reference never equals a plain type.
            if (firstElementType != secondElementType)
                return false;

            if (firstElementType && secondElementType)
            {
                if (!CompareModifiers(first, second))
                    return false;

                IElement firstBase = GetElementBaseType(first);
                IElement secondBase = GetElementBaseType(second);
                return TypesAreEqual(resolver, firstBase, secondBase, typesChecked);
            }
            IElement firstType;
            IElement secondType;
            ResolveTypes(resolver, first, second, out firstType, out secondType);
            ITypeElement firstTypeDef = firstType as ITypeElement;
            ITypeElement secondTypeDef = secondType as ITypeElement;

            if (firstTypeDef != null && secondTypeDef != null)
            {
                bool areGeneric = firstTypeDef.IsTypeParameter;
                bool otherAreGeneric = secondTypeDef.IsTypeParameter;
                if (areGeneric != otherAreGeneric)
                    return false;
                // Type parameters are equal when their constraints are. A name already in
                // typesChecked is taken as equal, which ends the recursion through constraints
                // that mention the parameters themselves, for example T : IComparable<T>.
                if (areGeneric && otherAreGeneric)
                {
                    if (typesChecked.ContainsKey(firstTypeDef.Name))
                        return true;
                    if (typesChecked.ContainsKey(secondTypeDef.Name))
                        return true;
                    // Hashtable.Add throws on a duplicate key, so the second name is added only
                    // when it differs from the first.
                    typesChecked.Add(firstTypeDef.Name, firstTypeDef);
                    if (secondTypeDef.Name != firstTypeDef.Name)
                        typesChecked.Add(secondTypeDef.Name, otherAreGeneric);
                    return TypesHasEqualTypeContraints(resolver, firstTypeDef, secondTypeDef, typesChecked);
                }
            }

            // Past the type-parameter branch, an operand that did not resolve is never equal.
            if (firstType == null || secondType == null)
                return false;

            if (AnonymousTypesAreEqual(resolver, firstType, secondType, typesChecked))
                return true;

            if (GenericTypesAreEqual(resolver, typesChecked, firstType, secondType))
                return true;

            return NullableTypesAreEqual(resolver, typesChecked, firstType, secondType);
        }

        /// <summary>
        /// Collects the primary ancestor followed by the non-null secondary ancestors. For a type
        /// parameter this list serves as its constraints and is compared position by position.
        /// </summary>
        private static IElementCollection GetAncestors(ITypeElement typeElement)
        {
            IElementCollection result = new IElementCollection();
            if (typeElement == null)
                return result;
            if (typeElement.PrimaryAncestor != null)
                result.Add(typeElement.PrimaryAncestor);
            
            ITypeReferenceExpressionCollection typeRefs = typeElement.SecondaryAncestors;
            if (typeRefs == null || typeRefs.Count == 0)
                return result;
            foreach (IElement ancestor in typeRefs)
            {
                if (ancestor != null)
                    result.Add(ancestor);
            }
            return result;
        }
        /// <summary>
        /// Compares the lower-cased name with contraintName, so the expected name must be lower
        /// case; a constraint named New matches new.
        /// </summary>
        private static bool IsContraint(IElement contraint, string contraintName)
        {
            return (contraint != null 
                && contraint.Name != null 
                && contraint.Name.ToLower() == contraintName);
        }
        private static bool IsNewContraint(IElement contraint)
        {
            return IsContraint(contraint, "new");
        }
        private static bool IsClassContraint(IElement contraint)
        {
            return IsContraint(contraint, "class");
        }
        private static bool IsStructureContraint(IElement contraint)
        {
            return IsContraint(contraint, "structure");
        }
        /// <summary>
        /// The kind of the first constraint picks the test: a special constraint matches only its
        /// own kind, and any other constraint is compared as a type.
        /// </summary>
        private static bool IsEqualTypeContraints(ISourceTreeResolver resolver, IElement firstContraint, IElement secondContraint, System.Collections.Hashtable typesChecked)
        {
            if (firstContraint == null || secondContraint == null)
                return false;
            if (IsNewContraint(firstContraint))
                return IsNewContraint(secondContraint);

            if (IsClassContraint(firstContraint))
                return IsClassContraint(secondContraint);

            if (IsStructureContraint(firstContraint))
                return IsStructureContraint(secondContraint);

            return TypesAreEqual(resolver, firstContraint, secondContraint, typesChecked);
        }
        /// <summary>
        /// The constraint lists must have the same length and match in order, so the same
        /// constraints listed in a different order are unequal.
        /// </summary>
        private static bool IsEqualTypeContraints(ISourceTreeResolver resolver, IElementCollection firstContraints, IElementCollection secondContraints, System.Collections.Hashtable typesChecked)
        {
            if (resolver == null || firstContraints == null || secondContraints == null)
                return false;
            int count = firstContraints.Count;
            if (secondContraints.Count != count)
                return false;
            for (int i = 0; i < count; i++)
            {
                if (!IsEqualTypeContraints(resolver, firstContraints[i], secondContraints[i], typesChecked))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Compares the ancestor lists of the two type parameters as their constraints.
        /// </summary>
        private static bool TypesHasEqualTypeContraints(ISourceTreeResolver resolver, ITypeElement firstType, ITypeElement secondType, System.Collections.Hashtable typesChecked)
        {
            if (resolver == null || firstType == null || secondType == null)
                return false;
            IElementCollection firstcontraints = GetAncestors(firstType);
            IElementCollection secondContraints = GetAncestors(secondType);
            if (firstcontraints == null || secondContraints == null)
                return true;

            return IsEqualTypeContraints(resolver, firstcontraints, secondContraints, typesChecked);
            
        }

        /// <summary>
        /// Members match when their names match and both have types that are equal; a member
        /// without a type never matches.
        /// </summary>
        private static bool AreSameMembers(ISourceTreeResolver resolver, IMemberElement firstMember, IMemberElement secondMember, System.Collections.Hashtable typesChecked)
        {
            if (resolver == null || typesChecked == null || firstMember == null || secondMember == null)
                return false;
            if (!LiteModelUtils.NamesMatch(firstMember, secondMember))
                return false;
            
            IHasType firstTypeRef = firstMember as IHasType;
            IHasType secondTypeRef = secondMember as IHasType;
            if (firstTypeRef == null || secondTypeRef == null)
                return false;
            return TypesAreEqual(resolver, firstTypeRef.Type, secondTypeRef.Type, typesChecked);
        }

        /// <summary>
        /// Members are compared in declaration order. Two null lists match; otherwise the counts
        /// must be equal and every pair must match.
        /// </summary>
        private static bool AreSameMembers(ISourceTreeResolver resolver, IMemberElementCollection firstMembers, IMemberElementCollection secondMembers, System.Collections.Hashtable typesChecked)
        {
            if (firstMembers == null && secondMembers == null)
                return true;
            if (firstMembers.Count != secondMembers.Count)
                return false;
            int count = firstMembers.Count;
            if (count == 0)
                return true;
            for (int i = 0; i < count; i ++)
            {
                if (!AreSameMembers(resolver, firstMembers[i], secondMembers[i], typesChecked))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Anonymous types are equal by structure: the same members, by name and type, in the same
        /// order.
        /// </summary>
        private static bool AnonymousTypesAreEqual(ISourceTreeResolver resolver, IElement firstType, IElement secondType, System.Collections.Hashtable typesChecked)
        {
            if (resolver == null || typesChecked == null || firstType == null || secondType == null)
                return false;
            IAnonymousTypeElement firstAnonym = firstType as IAnonymousTypeElement;
            IAnonymousTypeElement secondAnonym = secondType as IAnonymousTypeElement;
            if (firstAnonym == null || secondAnonym == null)
                return false;
            return AreSameMembers(resolver, firstAnonym.Members, secondAnonym.Members, typesChecked);
        }
        /// <summary>
        /// Compares the activated type arguments pair by pair. If either side has no generic
        /// template, the arguments are not compared and the result is true. A difference in
        /// argument count fails.
        /// </summary>
        internal static bool GenericTypeParametersAreValid(ISourceTreeResolver resolver, IGenericElement firstGenericElement, IGenericElement secondGenericElement, System.Collections.Hashtable checkedTypes)
        {
            if (firstGenericElement == null || secondGenericElement == null)
                return false;
            if (firstGenericElement.GenericTemplate == null ||
                secondGenericElement.GenericTemplate == null)
                return true;
            ITypeParameterCollection firstParams = firstGenericElement.TypeParameters;
            ITypeParameterCollection secondParams = secondGenericElement.TypeParameters;
            if (firstParams == null || secondParams == null || firstParams.Count != secondParams.Count)
                return false;
            int count = firstParams.Count;
            for (int i = 0; i < count; i++)
            {
                ITypeParameter firstParam = firstParams[i];
                ITypeParameter secondParam = secondParams[i];
                if (firstParam == null || secondParam == null)
                    return false;
                ITypeReferenceExpression firstExpression = firstParam.ActivatedType;
                ITypeReferenceExpression secondExpression = secondParam.ActivatedType;
                if (!TypesAreEqual(resolver, firstExpression, secondExpression, checkedTypes))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Both sides must agree on being generic. Generic types need equal full names and equal
        /// arguments; other types only need equal full names.
        /// </summary>
        private static bool GenericTypesAreEqual(ISourceTreeResolver resolver, System.Collections.Hashtable typesChecked, IElement firstType, IElement secondType)
        {
            IGenericElement firstGenericElement = firstType as IGenericElement;
            IGenericElement secondGenericElement = secondType as IGenericElement;
            bool firstIsGeneric = firstGenericElement != null && firstGenericElement.IsGeneric;
            bool secondIsGeneric = secondGenericElement != null && secondGenericElement.IsGeneric;

            if (firstIsGeneric != secondIsGeneric)
                return false;
            if (firstIsGeneric && secondIsGeneric)
            {
                if (firstType.FullName != secondType.FullName)
                    return false;
                return GenericTypeParametersAreValid(resolver, firstGenericElement, secondGenericElement, typesChecked);
            }
            return firstType.FullName == secondType.FullName;

        }

        /// <summary>
        /// Two nullable type references are equal when their underlying types are; if either side
        /// is not a nullable reference, the result is false.
        /// </summary>
        private static bool NullableTypesAreEqual(ISourceTreeResolver resolver, System.Collections.Hashtable typesChecked, IElement firstType, IElement secondType)
        {
            IElement firstBase = GetNullableElementTypeRef(firstType);
            IElement secondBase = GetNullableElementTypeRef(secondType);
            if (firstBase != null && secondBase != null)
                return TypesAreEqual(resolver, firstBase, secondBase, typesChecked);
            if (firstBase == null || secondBase == null)
                return false;
            return firstType.FullName == secondType.FullName;
        }

        /// <summary>
        /// Resolves both elements and requires each resolved type to sit in an abstract, virtual or
        /// override method. That method must match, through LiteModelUtils.DeclarationsMatch, the
        /// method found the same way from the original element. Any failure to resolve or to find
        /// such a method gives false.
        /// </summary>
        private static bool IsGenericAreEqual(ISourceTreeResolver resolver, IElement first, IElement second)
        {
            if (resolver == null || first == null || second == null)
                return false;
            IElement firstType = resolver.ResolveElementType(first);
            IElement secondType = resolver.ResolveElementType(second);
            if (firstType == null && first is ITypeReferenceExpression)
                firstType = resolver.ResolveType((ITypeReferenceExpression)first);
            if (secondType == null && second is ITypeReferenceExpression)
                secondType = resolver.ResolveType((ITypeReferenceExpression)second);

            if (firstType == null || secondType == null)
                return false;

            IMethodElement firstMethod = GetParentGenericMethod(firstType);
            if (firstMethod == null)
                return false;
            IMethodElement secondMethod = GetParentGenericMethod(secondType);
            if (secondMethod == null)
                return false;

            return LiteModelUtils.DeclarationsMatch(resolver, firstMethod, GetParentGenericMethod(first)) && LiteModelUtils.DeclarationsMatch(resolver, secondMethod, GetParentGenericMethod(second));
        }
        /// <summary>
        /// Finds the method that owns element: the element itself, its parent method, or the parent
        /// method of its resolve point. Only abstract, override or virtual methods are returned;
        /// any other owner yields null.
        /// </summary>
        private static IMethodElement GetParentGenericMethod(IElement element)
        {
            if (element == null)
                return null;
            IMethodElement result = element as IMethodElement;
            if (result == null)
                result = element.ParentMethod;
            IHasResolvePoint hasResolvePoint = element as IHasResolvePoint;
            if (result == null && hasResolvePoint != null && hasResolvePoint.ResolvePoint != null)
                result = hasResolvePoint.ResolvePoint.ParentMethod;
            if (result == null)
                return null;
            if (!result.IsAbstract && !result.IsOverride && !result.IsVirtual)
                return null;
            return result;
        }

        /// <summary>
        /// Implicit reference conversion only. To object or the null type it needs a reference-type
        /// source. It also accepts identity, inheritance, and array conversions to System.Array, to
        /// the generic collection interfaces for rank 1, and to other arrays. The last two recurse
        /// on the element types. For example, string[] to IList&lt;object&gt; becomes string to
        /// object.
        /// </summary>
        public static bool HasImplicitReferenceConversion(ISourceTreeResolver resolver, IElement srcType, IElement destType)
        {
            if (resolver == null || srcType == null || destType == null)
                return false;
            ReduceTypes(resolver, ref srcType, ref destType);
            ResolveTypes(resolver, srcType, destType, out srcType, out destType);

            if (IsObjectType(destType) || IsNullType(destType))
                return IsReferenceType(srcType);

            if (TypesAreEqual(resolver, srcType, destType))
                return true;

            if (TypeIsDerivedFrom(resolver, srcType, destType))
                return true;

            if (IsArrayType(srcType))
            {
                if (IsSystemArrayType(destType))
                    return true;

                ITypeElement destTypeDef = destType as ITypeElement;
                if (destTypeDef != null && IsArrayInterface(destTypeDef))
                {
                    // Only one-dimensional arrays convert to the generic collection interfaces, so
                    // any other rank fails here.
                    int srcRank = GetArrayTypeElementRank(srcType);
                    if (srcRank != 1)
                        return false;
                    IElement srcBaseType = GetElementBaseType(srcType);
                    IElement destBaseType = null;
                    if (destTypeDef.TypeParameters != null && destTypeDef.TypeParameters.Count == 1)
                        destBaseType = destTypeDef.TypeParameters[0].ActivatedType;
                    if (srcBaseType == null || destBaseType == null)
                        return false;
                    return HasImplicitReferenceConversion(resolver, srcBaseType, destBaseType);
                }
                else if (IsArrayType(destType))
                {
                    IElement srcBaseType = GetElementBaseType(srcType);
                    IElement destBaseType = GetElementBaseType(destType);
                    if (srcBaseType == null || destBaseType == null)
                        return false;
                    return HasImplicitReferenceConversion(resolver, srcBaseType, destBaseType);
                }
            }
            return false;
        }

        /// <summary>
        /// Result type of enum arithmetic with + and -. Subtracting two values of the same enum
        /// gives the underlying type. Subtracting a zero literal from an enum whose underlying type
        /// is not Int32 also gives the underlying type. Otherwise the enum is the result when the
        /// other operand converts implicitly to the underlying type. Other operators, two enums in
        /// any remaining case, or a failure to resolve give null.
        /// </summary>
        internal static IElement ResolveBinaryOperatorWithEnumsType(ISourceTreeResolver resolver, BinaryOperatorType binaryOperator, IExpression leftSide, IExpression rightSide)
        {
            if (resolver == null || leftSide == null || rightSide == null)
                return null;
            switch (binaryOperator)
            {
                case BinaryOperatorType.Add:
                case BinaryOperatorType.Subtract:                    
                    IElement firstType = leftSide.Resolve(resolver);
                    IElement secondType = rightSide.Resolve(resolver);
                    if (firstType == null || secondType == null)
                        return null;
                    bool firstIsEnum = firstType is IEnumerationElement;
                    bool secondIsEnum = secondType is IEnumerationElement;
                    if (!firstIsEnum && !secondIsEnum)
                        return null;
                    // Only one side needs to be an enum; its underlying type is resolved at that
                    // operand's position.
                    IEnumerationElement enumType = firstIsEnum ? (IEnumerationElement)firstType : (IEnumerationElement)secondType;
                    IElement enumBasicType = GetUnderlyingType(resolver, firstIsEnum ? leftSide : rightSide, enumType);
                    if (enumBasicType == null)
                        return null;

                    IElement second = firstIsEnum ? rightSide : leftSide;
                    if (firstIsEnum && binaryOperator == BinaryOperatorType.Subtract)
                    {
                        if (secondIsEnum && firstType.FullName == secondType.FullName)
                            return enumBasicType;
                        // For example, with an enum whose base is System.Int64, E - 0 gives the
                        // underlying type; with the default Int32 base the zero falls through to
                        // the literal test below.
                        if (IsZeroPrimitiveExpression(rightSide) && enumBasicType.FullName != "System.Int32")
                            return enumBasicType;
                    }
                    if (secondIsEnum && firstIsEnum)
                        return null;
                    if (second is IPrimitiveExpression)
                    {
                        // A literal may fit several candidate types; the enum is returned as soon
                        // as any candidate converts implicitly to the underlying type.
                        IElementCollection types = ArgumentsHelper.GetMinimumArgumentTypesForPrimitive(resolver, (IPrimitiveExpression)second);
                        if (types == null || types.Count == 0)
                            return null;
                        foreach (IElement primitiveType in types)
                        {
                            if (HasImplicitConversion(resolver, primitiveType, enumBasicType))
                                return enumType;
                        }

                    }
                    else
                    {
                        // For an operand that is not a literal, its resolved type must convert
                        // implicitly to the underlying type.
                        IElement anotherType = firstIsEnum ? secondType : firstType;
                        if (HasImplicitConversion(resolver, anotherType, enumBasicType))
                            return enumType;
                    }
                    break;
            }
            return null;
            

        }
    }

}
