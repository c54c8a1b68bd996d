/*
 * Builds source-code expressions that initialize a value of a given type, and expressions that
 * test a value for null or emptiness, then renders them to text through the active language
 * service. The public entry points take a type name, a type reference or a resolved type element.
 * After handling the built-in, array and unresolved cases, they pass the type to rules that pick
 * one of these: a primitive default, an enum member, a static default-named member, a constructor
 * call or the null expression. A type is looked up either through the source tree resolver,
 * starting from a given element, or in the referenced assemblies. The only shared state is the two
 * static name tables, which the static constructor fills once.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.Diagnostics.General;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
namespace DevExpress.SolriNex.StructuralParser.CodeAnalysis {
	public class DefaultValueGenerator {

        private const string STR_SystemIntPtr = "System.IntPtr";
		private const string STR_IntPtrZero = "System.IntPtr.Zero";
		private const string STR_System = "System";
		private const string STR_Dot = ".";

		/// <summary>
		/// Lower-cased names that mark a static member or an enum member as a type's default value.
		/// The table is used as a set, with key and value the same string. Candidates are
		/// lower-cased before lookup, so 'Empty' and 'EMPTY' both match 'empty'.
		/// </summary>
		private static Hashtable					_DefaultNames;
		/// <summary>
		/// Lower-cased names of instance members that hold an element count, used to build the '==
		/// 0' half of an emptiness check.
		/// </summary>
		private static Hashtable					_EmptyNames;

		static DefaultValueGenerator() {
			_DefaultNames = new Hashtable();
			_DefaultNames.Add("default", "default");
			_DefaultNames.Add("empty", "empty");
			_DefaultNames.Add("zero", "zero");
			_DefaultNames.Add("none", "none");
			_DefaultNames.Add("undefined", "undefined");
			_DefaultNames.Add("minvalue", "minvalue");
			_EmptyNames = new Hashtable();
			_EmptyNames.Add("count", "count");
			_EmptyNames.Add("length", "length");
		}

		/// <summary>
		/// Every member is static, so the private constructor keeps the class from being
		/// instantiated.
		/// </summary>
		private DefaultValueGenerator() {
		}

		/// <summary>
		/// Follows BaseType while HasElementType holds, so a nested array or pointer reference
		/// yields its innermost element type; null stays null.
		/// </summary>
		private static TypeReferenceExpression GetBaseType(TypeReferenceExpression expression) {
			TypeReferenceExpression result = expression;
			while (result != null && result.HasElementType)
				result = result.BaseType;			
			return result;
		}

		/// <summary>
		/// Searches the referenced assemblies in collection order for the full name produced by
		/// GetFullTypeName, using the language's case sensitivity, and returns the first type
		/// element found. Returns null when there are no references or none of them matches.
		/// </summary>
		private static ITypeElement FindTypeInAssemblies(string typeName) {
			AssemblyReferenceCollection collection = AssemblyReferenceManager.Instance.Assemblies;
			if (collection == null || collection.Count == 0)
				return null;
			ILanguageService service = ParserServices.LanguageService;
			bool caseSensitive = service.IsCaseSensitive;
			string fullName = GetFullTypeName(typeName);
			int count = collection.Count;
			for (int i = 0; i < count; i++) {
				ITypeElement result = collection[i].FindElementByFullName(fullName, true, caseSensitive, true) as ITypeElement;
				if (result != null)
					return result;
			}
			return null;
		}

		private static IElement ResolveType(string typeName) {
			return ResolveType(null, typeName);
		}

		/// <summary>
		/// With no starting element the name is looked up only in the referenced assemblies. With
		/// one, it is resolved in that element's scope through the source tree resolver; the result
		/// is null when no resolver is registered or the match is not a type element.
		/// </summary>
		private static ITypeElement ResolveType(IElement start, string typeName) {
			if (start == null)
				return FindTypeInAssemblies(typeName);
			if (!ParserServices.HasSourceTreeResolver)
				return null;
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			return resolver.ResolveType(start, typeName) as ITypeElement;
		}

		private static bool HasInEmptyNames(string name) {
			if (_EmptyNames == null || name == null)
				return false;
			return _EmptyNames.ContainsKey(name.ToLower());
		}

		/// <summary>
		/// True only for the eight signed and unsigned integer types from Byte to UInt64, matched
		/// by exact full name; Char, the floating-point types and Decimal do not count.
		/// </summary>
		private static bool TypeIsNumbered(string typeName) {
			if (typeName == null || typeName.Length == 0)
				return false;
			return typeName == "System.Byte"
				|| typeName == "System.SByte"
				|| typeName == "System.Int16"
				|| typeName == "System.UInt16"
				|| typeName == "System.Int32"
				|| typeName == "System.UInt32"
				|| typeName == "System.Int64"
				|| typeName == "System.UInt64";
		}

		/// <summary>
		/// A member counts as an emptiness counter only if it is an instance member, is public or
		/// published, is named count or length in any letter case, and has a resolved type that is
		/// an integer type, e.g. String.Length of type System.Int32.
		/// </summary>
		private static bool MemberCanBeEmpty(IMemberElement member) {
			if (member == null || member.IsStatic)
				return false;
			if (member.Visibility != MemberVisibility.Public && member.Visibility != MemberVisibility.Published)
				return false;
			if (!HasInEmptyNames(member.Name))
				return false;
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			IElement memType = resolver.ResolveElementType(member);
			if (memType == null)
				return false;
			return TypeIsNumbered(memType.FullName);
		}

		private delegate bool MemberCheckProc(IMemberElement member);

		/// <summary>
		/// Returns the first property or field, in the order of Members, that passes the predicate.
		/// Methods and other kinds of member are skipped, and a null type or a null member
		/// collection gives null.
		/// </summary>
		private static IMemberElement GetPropertyOrField(ITypeElement type, MemberCheckProc proc) {
			if (type == null)
				return null;
			IMemberElementCollection collection = type.Members;
			if (collection == null)
				return null;
			int count = collection.Count;
			for (int i = 0; i < count; i++) {
				IMemberElement elem = collection[i];
				if ((elem is IPropertyElement) || (elem is IFieldElement)) {
					if (proc(elem))
						return elem;
				}
			}
			return null;
		}

		private static IMemberElement GetDefaultPropertyOrField(ITypeElement type) {
			return GetPropertyOrField(type, new MemberCheckProc(MemberCanBeDefault));
		}

		private static IMemberElement GetEmptyPropertyOrField(ITypeElement type) {
			return GetPropertyOrField(type, new MemberCheckProc(MemberCanBeEmpty));
		}

		/// <summary>
		/// An enum member is a default candidate when its lower-cased name is in _DefaultNames,
		/// e.g. None or Undefined.
		/// </summary>
		private static bool EnumElementCanBeDefault(IEnumElement element) {
			if (element == null)
				return false;
			string name = element.Name;
			return name != null && name != string.Empty && _DefaultNames != null && _DefaultNames.ContainsKey(name.ToLower());
		}

		/// <summary>
		/// Keeps the qualifying member whose primitive value, cast to int, is the smallest. Ties
		/// keep the earlier member because the comparison is strict; when nothing qualifies,
		/// minElement stays null and the result is false.
		/// </summary>
		private static bool EnumsHaveValue(IElementCollection enums, out IEnumElement minElement) {
			minElement = null;
			int minValue = 0;
			int count = enums.Count;
			for (int i = 0; i < count; i++) {
				IEnumElement element = enums[i] as IEnumElement;
				if (element != null && element.ValueExpression != null && element.ValueExpression is PrimitiveExpression) {
					PrimitiveExpression primitiveExp = (PrimitiveExpression)element.ValueExpression;
					if (primitiveExp.PrimitiveValue != null && primitiveExp.IsNullLiteral) {
						if (minElement == null || minValue > (int)primitiveExp.PrimitiveValue) {
							minValue = (int)primitiveExp.PrimitiveValue;
							minElement = element;
						}
					}
				}
			}
			return minElement != null;
		}

		/// <summary>
		/// Chooses in this order: the first member with a default name, then the member found by
		/// EnumsHaveValue, then the first member. A type with no enum members gives null. For enum
		/// { Red, None, Blue } the result is None.
		/// </summary>
		private static IEnumElement GetDefaultEnumElement(IEnumerationElement type) {
			if (type == null)
				return null;
			IElementCollection enums = type.Children;
			if (enums == null)
				return null;
			IEnumElement firstEnum = null;
			int count = enums.Count;
			for (int i = 0; i < count; i++) {
				IEnumElement enumElement = enums[i] as IEnumElement;
				if (enumElement == null)
					continue;
				if (firstEnum == null)
					firstEnum = enumElement;
				if (EnumElementCanBeDefault(enumElement))
					return enumElement;
			}
			IEnumElement minEnum;
			if (EnumsHaveValue(enums, out minEnum))
				return minEnum;
			return firstEnum;
		}

		/// <summary>
		/// Wraps a value in a literal expression; a null value gives null, not a null literal.
		/// </summary>
		private static PrimitiveExpression GetPrimitiveExpression(object obj) {
			if (obj == null)
				return null;
			PrimitiveExpression result = new PrimitiveExpression(null);
			result.PrimitiveValue = obj;
			return result;
		}

		/// <summary>
		/// Builds a parameterless 'new TypeName()' expression. It goes through the active element
		/// builder when a language service exists, and otherwise is a bare object creation over a
		/// type reference.
		/// </summary>
		private static ObjectCreationExpression GetObjectCreationExpression(string typeName) {
			if (typeName == null || typeName.Length == 0)
				return null;
			if (ParserServices.HasLanguageService) {
				ElementBuilder elementBuilder = ParserServices.LanguageService.GetActiveElementBuilder();
				return elementBuilder.BuildManagedObjectCreationExpression(typeName, new string[0]);
			} else {
				TypeReferenceExpression reference = new TypeReferenceExpression(typeName);
				return new ObjectCreationExpression(reference);
			}
		}

		/// <summary>
		/// True only when every bit of flag is also set in options.
		/// </summary>
		private static bool OntionsContain(InitialzeOptions options, InitialzeOptions flag) {
			return (options & flag) == flag;
		}

		/// <summary>
		/// Takes the default value that PrimitiveTypeUtils gives for the full type name; a null
		/// default becomes the language's null expression. With UseLiteralInitializer the raw
		/// literal is returned; otherwise the language service turns the literal into its own
		/// default-value form.
		/// </summary>
		private static Expression GetInitializerForPrimitiveType(string fullName, InitialzeOptions options) {
			if (fullName == null || fullName.Length == 0)
				return null;
			object defaultValue = PrimitiveTypeUtils.GetDefaultValue(fullName);
			if (defaultValue == null)
				return GetNullExpression();
			PrimitiveExpression primExp = GetPrimitiveExpression(defaultValue);
			if (OntionsContain(options, InitialzeOptions.UseLiteralInitializer))
				return primExp;
			return ParserServices.LanguageService.GetDefaultValueExpression(primExp);
		}

		/// <summary>
		/// Produces 'EnumName.Member' for the member chosen by GetDefaultEnumElement; a type that
		/// is not an enum, or has no members, gets the null expression.
		/// </summary>
		private static Expression GetInitializerForEnumType(ITypeElement type, string sourceName) {
			Expression nullExp = GetNullExpression();
			IEnumerationElement enumType = type as IEnumerationElement;
			if (enumType == null)
				return nullExp;
			IEnumElement defEnum = GetDefaultEnumElement(enumType);
			if (defEnum == null)
				return nullExp;
			return GetDefaultMemberReference(sourceName, defEnum.Name);
		}

		private static Expression GetInitializerForValueType(string sourceName) {
			return GetObjectCreationExpression(sourceName);
		}

		/// <summary>
		/// Fallback for types that have no better default. It first fills a missing sourceName from
		/// the type element. It then returns the null expression when no name is available or
		/// UseNullInitializer is set, and 'new Name()' otherwise.
		/// </summary>
		private static Expression GetEmptyInitializerForReferenceType(ITypeElement type, string sourceName, InitialzeOptions options) {
			if (type != null && (sourceName == null || sourceName.Length == 0))
				sourceName = GetSourceNameFromType(type);
			Expression nullExp = GetNullExpression();
			if (sourceName == null || sourceName.Length == 0 || OntionsContain(options, InitialzeOptions.UseNullInitializer))
				return nullExp;
			return GetObjectCreationExpression(sourceName);
		}

		/// <summary>
		/// Prefers the element builder's nested member access; without a language service or
		/// builder it builds a qualified reference with an empty source range.
		/// </summary>
		private static Expression GetDefaultMemberReference(string qualifierName, string memberName) {
			if (ParserServices.HasLanguageService) {
				ElementBuilder elementBuilder = ParserServices.LanguageService.GetActiveElementBuilder();
				if (elementBuilder != null)
					return elementBuilder.BuildMemberAccessReference(qualifierName, memberName, MemberAccesOperatorType.Nested);
			}
			Expression typeRef = new TypeReferenceExpression(qualifierName);
			return new QualifiedElementReference(typeRef, memberName, SourceRange.Empty);
		}

		/// <summary>
		/// Decides in a fixed order: built-in types get the primitive default, and enums get a
		/// default member. A type with a static default-named member of its own type (e.g. a public
		/// static Empty) gets 'Type.Empty', and remaining structs get 'new Type()'. Everything else
		/// gets the fallback from GetEmptyInitializerForReferenceType, which is computed first so
		/// that a null type still returns it.
		/// </summary>
		private static Expression GetInitializerForTypeDeclaration(ITypeElement type, string sourceName, InitialzeOptions options) {
			Expression initExp = GetEmptyInitializerForReferenceType(type, sourceName, options);
			if (type == null)
				return initExp;
            // The fallback call fills only its own copy of the name, so sourceName is filled again
            // here for the enum, member and struct branches.
            if (sourceName == null || sourceName.Length == 0)
                sourceName = GetSourceNameFromType(type);
			if (IsBuiltInType(type.FullName))
				return GetInitializerForPrimitiveType(type.FullName, options);
			if (IsEnum(type))
				return GetInitializerForEnumType(type, sourceName);
			IMemberElement defMember = GetDefaultPropertyOrField(type);
			if (defMember != null)
				return GetDefaultMemberReference(sourceName, defMember.Name);
			if (IsValueType(type))
				return GetInitializerForValueType(sourceName);
			return initExp;
		}

		/// <summary>
		/// The language service may supply its own type-parameter initializer. If it returns
		/// nothing, the parameter name goes through the reference-type fallback, which gives null
		/// or 'new T()' depending on options.
		/// </summary>
		private static Expression GetInitializerForTypeParameter(ITypeParameter param, InitialzeOptions options) {
			Expression initExp = null;
			if (ParserServices.HasLanguageService)
				initExp = ParserServices.LanguageService.GetTypeParameterInitializer(param.Name);
			if (initExp == null)
				initExp = GetEmptyInitializerForReferenceType(null, param.Name, options);
			return initExp;
		}

		/// <summary>
		/// Returns the null expression when there is an active project without native compile
		/// options. Otherwise builds an initializer list with one element: the default of the
		/// innermost element type, always computed with UseNullInitializer.
		/// </summary>
		private static Expression GetInitializerForArtrayType(TypeReferenceExpression type) {
			Expression nullExp = GetNullExpression();
			ProjectElement proj = ParserServices.SourceModelService.ActiveProject;
			if (proj != null && !proj.HasNativeCompileOptions)
				return nullExp;
			TypeReferenceExpression baseType = GetBaseType(type);
			Expression initExp = GetDefaultInitializerForType(baseType, InitialzeOptions.UseNullInitializer);
            ExpressionCollection elements = new ExpressionCollection();
            elements.Add(initExp);
			return new ArrayInitializerExpression(elements);
		}

		/// <summary>
		/// Type elements go through the declaration rules and type parameters through the
		/// type-parameter rules. A null element or any other kind of element keeps the
		/// reference-type fallback.
		/// </summary>
		private static Expression GetInitializerForType(IElement type, string sourceName, InitialzeOptions options) {
			Expression initExp = GetEmptyInitializerForReferenceType(type as ITypeElement, sourceName, options);
			if (type == null)
				return initExp;
			if (type is ITypeElement)
				initExp = GetInitializerForTypeDeclaration(type as ITypeElement, sourceName, options);
			else if (type is ITypeParameter)
				initExp = GetInitializerForTypeParameter(type as ITypeParameter, options);
			return initExp;
		}

		/// <summary>
		/// Uses the language's own null check when it supplies one, and otherwise builds
		/// '(valueName == null)'. Both results are parenthesized, so they can be joined with ||
		/// without changing precedence.
		/// </summary>
		private static Expression GetNullCheck(string valueName) {
			Expression innerExp = null;
			if (ParserServices.HasLanguageService) {
				innerExp = ParserServices.LanguageService.GetNullCheck(valueName);
				if (innerExp != null)
					return new ParenthesizedExpression(innerExp);
			}	
			ElementReferenceExpression left = new ElementReferenceExpression(valueName);
			Expression right = GetNullExpression();
			innerExp = new RelationalOperation(left, RelationalOperator.Equality, right);
			return new ParenthesizedExpression(innerExp);
		}

		/// <summary>
		/// Removes a single pointer or reference layer so the underlying type can be resolved; any
		/// deeper layers remain.
		/// </summary>
		private static TypeReferenceExpression StripFromFirstModifier(TypeReferenceExpression type) {
			if (type == null)
				return null;
			if (type.IsPointerType || type.IsReferenceType)
				return type.BaseType;
			return type;
		}

		/// <summary>
		/// Arrays need a check on Length, except C++ arrays whose GCType is None, which get no
		/// emptiness check. For other types one modifier layer is stripped and the type is
		/// resolved; only System.String or System.Array types are searched for a counter member,
		/// whose name is returned. Any other type, including one that does not resolve, needs only
		/// the null check.
		/// </summary>
		private static bool NeedCheckForEmptyValue(TypeReferenceExpression type, out string emptyMemberName) {
			emptyMemberName = null;
			if (type == null)
				return false;
			if (type.IsArrayType) {
				if (ParserServices.HasLanguageService && ParserServices.LanguageService.IsCPlusPlus && type.GCType == GCReferenceType.None)
					return false;
				emptyMemberName = "Length";
				return true;
			}
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			type = StripFromFirstModifier(type);
			ITypeElement typeElement = resolver.ResolveType(type) as ITypeElement;
			if (typeElement != null)
				if (typeElement.Is("System.String") || typeElement.Is("System.Array")) {
					IMemberElement member = GetEmptyPropertyOrField(typeElement);
					if (member == null)
						return false;
					emptyMemberName = member.Name;
					return emptyMemberName != null && emptyMemberName.Length > 0;
				}
			return false;
		}

		/// <summary>
		/// Pointer is chosen when the type has an element type or resolves to a reference type.
		/// Default is chosen otherwise, including when no resolver exists.
		/// </summary>
		private static MemberAccesOperatorType GetMemberAccesOperatorType(TypeReferenceExpression type) {
			MemberAccesOperatorType result = MemberAccesOperatorType.Default;
			if (type == null)
				return result;
			if (type.HasElementType)
				result = MemberAccesOperatorType.Pointer;
			else {
				ISourceTreeResolver resolver= ParserServices.SourceTreeResolver;
				if (resolver == null)
					return result;
				ITypeElement element = resolver.ResolveType(type) as ITypeElement;
				if (IsReferenceType(element))
					result = MemberAccesOperatorType.Pointer;
			}
			return result;
		}

		/// <summary>
		/// Builds '(valueName.Member == 0)' with an Int32 zero literal. A null valueName or an
		/// empty member name gives null, so the caller keeps just the null check.
		/// </summary>
		private static Expression GetCheckForEmptyValue(string valueName, TypeReferenceExpression valueType, string emptyMemberName) {
			if (valueName == null || emptyMemberName == null || emptyMemberName.Length == 0)
				return null;
			MemberAccesOperatorType accesOperatorType = GetMemberAccesOperatorType(valueType);
			ElementBuilder elementBuilder = ParserServices.LanguageService.GetActiveElementBuilder();
			Expression qualifier = elementBuilder.BuildMemberAccessReference(valueName, emptyMemberName, accesOperatorType);
			PrimitiveExpression right = new PrimitiveExpression(null);
			right.PrimitiveValue = 0;
			right.PrimitiveType = PrimitiveType.Int32;
			Expression innerExp = new RelationalOperation(qualifier, RelationalOperator.Equality, right);
			return new ParenthesizedExpression(innerExp);
		}

		/// <summary>
		/// Renders a type reference created for the type through the language service; if no
		/// reference can be created, the bare type name is used.
		/// </summary>
		private static string GetSourceNameFromType(ITypeElement type) {
			TypeReferenceExpression typeRef = SourceModelUtils.CreateTypeReference(type);
			if (typeRef == null)
				return type.Name;
			return GenerateSignature(typeRef);
		}

		private static string GenerateSignature(TypeReferenceExpression type) {
			if (type == null)
				return string.Empty;
			return GenerateElement(type);
		}

		/// <summary>
		/// Null gives an empty string; without a language service only the element's Name is
		/// returned, not full source text.
		/// </summary>
		private static string GenerateElement(LanguageElement element) {
			if (element == null)
				return string.Empty;
			if (!ParserServices.HasLanguageService)
				return element.Name;
			ILanguageService service = ParserServices.LanguageService;
			return service.GenerateElement(element);
		}

		/// <summary>
		/// Both name conversions return an empty string when the input is empty or no language
		/// service is registered, so a failed mapping looks the same as an empty name.
		/// </summary>
		public static string GetFullTypeName(string simpleName) {
			if (simpleName == null || simpleName.Length == 0)
				return string.Empty;
			if (!ParserServices.HasLanguageService)
				return string.Empty;
			ILanguageService service = ParserServices.LanguageService;
			return service.GetFullTypeName(simpleName);
		}

		public static string GetSimpleTypeName(string fullName) {
			if (fullName == null || fullName.Length == 0)
				return string.Empty;
			if (!ParserServices.HasLanguageService)
				return string.Empty;
			ILanguageService service = ParserServices.LanguageService;
			return service.GetSimpleTypeName(fullName);
		}

		/// <summary>
		/// The language service decides which types are built in; without one nothing is built in,
		/// which sends callers down the resolution path.
		/// </summary>
		public static bool IsBuiltInType(string typeName) {
			if (typeName == null || typeName.Length == 0)
				return false;
			if (!ParserServices.HasLanguageService)
				return false;
			ILanguageService service = ParserServices.LanguageService;
			return service.IsBuiltInType(typeName);
		}

        public static bool IsReferenceType(string fullName) {
            return IsReferenceType(null, fullName);
        }

        public static bool IsReferenceType(LanguageElement start, string typeName) {
            bool dummy;
            return IsReferenceType(start, typeName, out dummy);
        }

        /// <summary>
        /// couldMakeResolving reports whether the name resolved at all. Callers can then tell a
        /// type that is not a reference type from an unknown type, since both return false.
        /// </summary>
        public static bool IsReferenceType(LanguageElement start, string typeName, out bool couldMakeResolving) {
            couldMakeResolving = false;
			if (typeName == null || typeName.Length == 0)
				return false;
			ITypeElement type = ResolveType(start, typeName);
            couldMakeResolving = (type != null);
			return IsReferenceType(type);
		}

		public static bool IsValueType(string fullName) {
			return IsValueType(null, fullName);
		}

		public static bool IsValueType(LanguageElement start, string typeName) {
			if (typeName == null || typeName.Length == 0)
				return false;
			ITypeElement type = ResolveType(start, typeName);
			return IsValueType(type);
		}

		public static bool IsSealedType(string fullName) {
			return IsSealedType(null, fullName);
		}

		public static bool IsSealedType(LanguageElement start, string typeName) {
			if (typeName == null || typeName.Length == 0)
				return false;
			ITypeElement type = ResolveType(start, typeName);
			return IsSealedType(type);
		}

		public static bool IsEnum(ITypeElement type) {
			return type != null && type is IEnumerationElement;
		}

		public static bool IsStructure(ITypeElement type) {
			return type != null && type is IStructElement;
		}

		/// <summary>
		/// Value types here are exactly enums and structs. IsReferenceType is the complement for
		/// any non-null type, so classes, interfaces and all other kinds count as reference types.
		/// </summary>
		public static bool IsValueType(ITypeElement type) {
			return IsEnum(type) || IsStructure(type);
		}

		public static bool IsSealedType(ITypeElement type) {
			return type != null && type.IsSealed;
		}

		public static bool IsReferenceType(ITypeElement type) {
			return type != null && !IsValueType(type);
		}

		/// <summary>
		/// A default member must be static and public or published, have the same type as its
		/// declaring type, and have a name from _DefaultNames in any letter case, such as a static
		/// Empty field of a struct.
		/// </summary>
		public static bool MemberCanBeDefault(IMemberElement member) {
			if (member == null || !member.IsStatic)
				return false;
			if (member.Visibility != MemberVisibility.Public && member.Visibility != MemberVisibility.Published)
				return false;
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			if (!TypeComparer.TypesAreEqual(resolver, member, member.ParentType))
				return false;
			string name = member.Name;
			return name != null && name != string.Empty && _DefaultNames != null && _DefaultNames.ContainsKey(name.ToLower());
		}

		/// <summary>
		/// Asks the language service for its null literal; without one, the null form returned is a
		/// PrimitiveExpression with no value and type Void.
		/// </summary>
		public static Expression GetNullExpression() {
			if (ParserServices.HasLanguageService)
				return ParserServices.LanguageService.GetNullReferenceExpression();
			Expression result = new PrimitiveExpression(null);
			((PrimitiveExpression)result).PrimitiveType = PrimitiveType.Void;
			return result;
		}

		/// <summary>
		/// The name-based overloads default to UseNullInitializer, so a reference type becomes null
		/// rather than 'new T()'.
		/// </summary>
		public static Expression GetDefaultInitializerForType(string fullName) {
			return GetDefaultInitializerForType(fullName, InitialzeOptions.UseNullInitializer);
		}
		public static Expression GetDefaultInitializerForType(string fullName, InitialzeOptions options) {
			return GetDefaultInitializerForType(null, fullName, options);
		}

		public static Expression GetDefaultInitializerForType(LanguageElement start, string typeName) {
			return GetDefaultInitializerForType(start, typeName, InitialzeOptions.UseNullInitializer);
		}

		/// <summary>
		/// The fallback is the reference-type initializer for the raw name. With no starting
		/// element, a built-in name is expanded to its full name and given its primitive default
		/// without resolution. Otherwise the name is resolved and passed to the type rules, or the
		/// fallback is returned if it does not resolve. For 'int' with no start and default
		/// options, this gives the language's form of 0.
		/// </summary>
		public static Expression GetDefaultInitializerForType(LanguageElement start, string typeName, InitialzeOptions options) {
			Expression nullExp = GetNullExpression();
			if (typeName == null || typeName == string.Empty)
				return nullExp;
            nullExp = GetEmptyInitializerForReferenceType(null, typeName, options);
            if (start == null && IsBuiltInType(typeName)) {
                return GetInitializerForPrimitiveType(GetFullTypeName(typeName), options);
            }
			ITypeElement type = ResolveType(start, typeName);
			if (type == null)
				return nullExp;
			return GetInitializerForType(type, typeName, options);
		}

		public static Expression GetDefaultInitializerForType(TypeReferenceExpression type) {
			return GetDefaultInitializerForType(type, InitialzeOptions.UseNullInitializer);
		}

		/// <summary>
		/// Works from the rendered signature text of the reference. Arrays go straight to the array
		/// initializer, and without a resolver the fallback is returned. Otherwise the first
		/// declaration found is used, and a built-in name takes its primitive default when no
		/// declaration exists.
		/// </summary>
		public static Expression GetDefaultInitializerForType(TypeReferenceExpression type, InitialzeOptions options) {
			Expression nullExp = GetNullExpression();
			if (type == null)
				return nullExp;
			string typeName = GenerateSignature(type);
			nullExp = GetEmptyInitializerForReferenceType(null, typeName, options);
            if (type.IsArrayType)
                return GetInitializerForArtrayType(type);
            if (!ParserServices.HasSourceTreeResolver)
				return nullExp;
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			IElement result = resolver.FindFirstElementDeclaration(type);
			if (result == null && IsBuiltInType(typeName))
				return GetInitializerForPrimitiveType(GetFullTypeName(typeName), options);
			return GetInitializerForType(result, typeName, options);
		}

		public static Expression GetDefaultInitializerForType(ITypeElement type) {
			return GetDefaultInitializerForType(type, InitialzeOptions.UseNullInitializer);
		}

		/// <summary>
		/// Starts with an empty source name, so the type's own rendered name is used in member
		/// references and constructor calls.
		/// </summary>
		public static Expression GetDefaultInitializerForType(ITypeElement type, InitialzeOptions options) {
			return GetInitializerForTypeDeclaration(type, string.Empty, options);
		}

		public static string GenerateDefaultValueForType(string fullName) {
			return GenerateDefaultValueForType(fullName, InitialzeOptions.UseNullInitializer);
		}

		public static string GenerateDefaultValueForType(string fullName, InitialzeOptions options) {
			return GenerateDefaultValueForType(null, fullName, options);
		}

		public static string GenerateDefaultValueForType(LanguageElement start, string typeName) {
			return GenerateDefaultValueForType(start, typeName, InitialzeOptions.UseNullInitializer);
		}

		/// <summary>
		/// Each GenerateDefaultValueForType overload builds the matching initializer expression and
		/// renders it to source text through GenerateElement.
		/// </summary>
		public static string GenerateDefaultValueForType(LanguageElement start, string typeName, InitialzeOptions options) {
			Expression initExp = GetDefaultInitializerForType(start, typeName, options);
			return GenerateElement(initExp);
		}

		public static string GenerateDefaultValueForType(TypeReferenceExpression type) {
			return GenerateDefaultValueForType(type, InitialzeOptions.UseNullInitializer);
		}

		public static string GenerateDefaultValueForType(TypeReferenceExpression type, InitialzeOptions options) {
			Expression initExp = GetDefaultInitializerForType(type, options);
			return GenerateElement(initExp);
		}

		public static string GenerateDefaultValueForType(ITypeElement type) {
			return GenerateDefaultValueForType(type, InitialzeOptions.UseNullInitializer);
		}

		public static string GenerateDefaultValueForType(ITypeElement type, InitialzeOptions options) {
			Expression initExp = GetDefaultInitializerForType(type, options);
			return GenerateElement(initExp);
		}

		public static Expression GetEmptyExpressionCheck(string valueName, TypeReferenceExpression type) {
             bool hasEmptyCheck;
             return GetEmptyExpressionCheck(valueName, type, out hasEmptyCheck);
        }
		/// <summary>
		/// Produces '(x == null)', or '(x == null) || (x.Length == 0)' when the type has a counter
		/// member, and lets the expression simplify itself. hasEmptyCheck is true only when the
		/// second part was added. Any exception while detecting or building the emptiness check is
		/// logged, and the result is the null check alone.
		/// </summary>
		public static Expression GetEmptyExpressionCheck(string valueName, TypeReferenceExpression type, out bool hasEmptyCheck) {
            hasEmptyCheck = false;
			Expression nullCheck = GetNullCheck(valueName);
			Expression emptyCheck = null;
			string emptyMemberName;
            try {
                if (NeedCheckForEmptyValue(type, out emptyMemberName))
                    emptyCheck = GetCheckForEmptyValue(valueName, type, emptyMemberName);
            } catch (Exception e) {
                Log.SendException("Exception is thrown in DefaultValueGenerator", e);
                emptyCheck = null;
            }
			Expression result = nullCheck;
			if (emptyCheck != null) {
                hasEmptyCheck = true;
                result = new LogicalOperation(result, LogicalOperator.ShortCircuitOr, emptyCheck);
            }
			return result.Simplify();
		}
	}
}
