/*
 * Converts metadata descriptions of types and members into source-model language elements. Public
 * callers enter through BuildNamespace, BuildNamespaceChildren, BuildTypeChildren, BuildType and
 * BuildTypes with a collector. BuildType dispatches on the type's kind to a New* builder. Each
 * builder applies whichever of the generic modifier, base types, access modifiers and attributes
 * suit that kind. Members go through BuildMember to field, enum-element, method, property or event
 * builders, and type references are built recursively by NewTypeReference. A nested type is hung
 * under element objects for its parent types, reused from the collector by full name or else built
 * fresh, and the outermost one is placed into its namespace.
 */
using System;
using System.Collections;
using DevExpress.ZenmeRix.MetaData;
using IMemberInfo = DevExpress.ZenmeRix.MetaData.IMemberInfo;

namespace DevExpress.SolriNex.StructuralParser
{
    #region class MetaDataConverter
    public class MetaDataConverter
    {
        // ** Helpers **
        private const string STR_Void = "Void";
        /// <summary>
        /// Name of the accessor parameter that ExcludeValueParameter drops when a property's
        /// parameter list is taken from its setter.
        /// </summary>
        private const string STR_Value = "value";

        /// <summary>
        /// Returns an empty string for null; otherwise the name after
        /// SourceModelUtils.RemoveSignaturePart has processed it.
        /// </summary>
        private static string GetName(ITypeInfo typeInfo)
        {
            if (typeInfo == null)
                return string.Empty;

            return SourceModelUtils.RemoveSignaturePart(typeInfo.Name);
        }

        private static string GetName(IMemberInfo memberInfo)
        {
            if (memberInfo == null)
                return string.Empty;

            return SourceModelUtils.RemoveSignaturePart(memberInfo.Name);
        }

        /// <summary>
        /// Appends the type and then, recursively, each element type, so the list runs from
        /// outermost to innermost. For a jagged array such as int[][] it becomes [int[][], int[],
        /// int]. Recursion stops at the first type without an element type or with a null one.
        /// </summary>
        private static void GetTypeInfoList(ArrayList types, ITypeInfo typeInfo)
        {
            types.Add(typeInfo);

            if (typeInfo.HasElementType)
            {
                if (typeInfo.ElementType != null)
                    GetTypeInfoList(types, typeInfo.ElementType);
            }
        }

        /// <summary>
        /// Builds the reference from the innermost (last) entry outward. The loop wraps it once for
        /// every other entry. For [int[][], int[], int] the int reference is wrapped twice, and
        /// each wrapper also gets the reference it wraps as a detail node. Null or empty input
        /// gives null.
        /// </summary>
        private static TypeReferenceExpression NewTypeReference(ArrayList types)
        {
            if (types == null || types.Count == 0)
                return null;

            if (types.Count == 1)
            {
                ITypeInfo oneTypeInfo = (ITypeInfo)types[0];
                // Generic parameters keep their bare Name, for example T. Other types use
                // FullName, which GetSimpleTypeName may turn into the language's built-in
                // spelling.
                if (oneTypeInfo.IsGenericParameter)
                    return new TypeReferenceExpression(oneTypeInfo.Name);

                return new TypeReferenceExpression(GetSimpleTypeName(oneTypeInfo.FullName));
            }

            TypeReferenceExpression nestedTypeRef = null;

            ITypeInfo lastInfo = (ITypeInfo)types[types.Count - 1];
            if (lastInfo.IsGenericParameter)
                nestedTypeRef = new TypeReferenceExpression(lastInfo.Name);
            else
                nestedTypeRef = new TypeReferenceExpression(GetSimpleTypeName(lastInfo.FullName));

            // Runs Count - 1 times: one wrapper for each entry except the innermost.
            for (int i = 0; i < types.Count - 1; i++)
            {
                TypeReferenceExpression newRef = new TypeReferenceExpression(nestedTypeRef, 1);
                newRef.AddDetailNode(nestedTypeRef);
                nestedTypeRef = newRef;
            }

            return nestedTypeRef;
        }

        /// <summary>
        /// Null input gives null rather than an empty collection. Entries whose reference comes
        /// back null are skipped, so the result can be shorter than the input.
        /// </summary>
        private static TypeReferenceExpressionCollection NewTypeReferences(ITypeInfo[] types)
        {

            if (types == null)
                return null;

            TypeReferenceExpressionCollection typeReferencesCollection = new TypeReferenceExpressionCollection();
            for (int i = 0, endIndex = types.Length; i < endIndex; i++)
            {
                TypeReferenceExpression refExpress = NewTypeReference(types[i]);
                if (refExpress != null)
                    typeReferencesCollection.Add(refExpress);
            }
            return typeReferencesCollection;
        }

        /// <summary>
        /// Chooses one of four paths. Arrays with an element type go through the flattened element
        /// list. Arrays without one give null. Types that are neither generic nor nested become a
        /// single reference. Generic or nested types are qualified by their parent type's reference
        /// and get their generic arguments attached.
        /// </summary>
        private static TypeReferenceExpression NewTypeReference(ITypeInfo typeInfo)
        {
            if (typeInfo == null)
                return null;

            if (typeInfo.IsArray && typeInfo.HasElementType)
            {
                ArrayList types = new ArrayList();
                GetTypeInfoList(types, typeInfo);

                return NewTypeReference(types);
            }

            // An array type with no element type yields null, which NewTypeReferences and the
            // other callers that check for null simply skip.
            if (typeInfo.IsArray)
                return null;
            
            if (!typeInfo.IsGeneric && !typeInfo.IsNested)
            {
                if (typeInfo.IsGenericParameter)
                    return new TypeReferenceExpression(typeInfo.Name);
                else
                    return new TypeReferenceExpression(GetSimpleTypeName(typeInfo.FullName));
            }

            // Recursion builds the qualifying reference. When ParentType is null, typeRef is null
            // and the name is left unqualified.
            TypeReferenceExpression typeRef = NewTypeReference(typeInfo.ParentType);

            TypeReferenceExpression expression = null;
            if (typeRef != null)
                expression = new TypeReferenceExpression(GetName(typeInfo), SourceRange.Empty, typeRef);
            else
                expression = new TypeReferenceExpression(GetName(typeInfo));

            if (typeInfo.IsGeneric)
            {
                TypeReferenceExpressionCollection types = NewTypeReferences(typeInfo.GenericArguments);
                // Type arguments are attached only when the collection is non-null and its Count
                // is greater than 0.
                if (types != null && types.Count > 0)
                    expression.TypeArguments = types;
            }

            return expression;
        }

        /// <summary>
        /// Null or empty gives an empty string. Without a language service the name comes back
        /// unchanged. Otherwise only names the service reports as built-in are replaced by its
        /// simple name.
        /// </summary>
        private static string GetSimpleTypeName(string typeName)
        {
            if (typeName == null || typeName == string.Empty)
                return string.Empty;

            if (!ParserServices.HasLanguageService)
                return typeName;

            ILanguageService languageService = ParserServices.LanguageService;

            if (languageService.IsBuiltInType(typeName))
                return languageService.GetSimpleTypeName(typeName);
            else
                return typeName;
        }

        /// <summary>
        /// The same reference object is stored as the member's type and also added as a detail
        /// node. A null typeInfo passes a null reference to both.
        /// </summary>
        private static void SetTypeReference(Member member, ITypeInfo typeInfo)
        {
            TypeReferenceExpression typeRef = NewTypeReference(typeInfo);
            member.MemberTypeReference = typeRef;
            member.AddDetailNode(typeRef);
        }

        /// <summary>
        /// Does nothing for a null member or list. Otherwise the parameters are both set on the
        /// member and added as its detail nodes.
        /// </summary>
        private static void SetParameters(MemberWithParameters member, LanguageElementCollection parameters)
        {
            if (member == null || parameters == null)
                return;

            member.SetParameters(parameters);
            
            member.AddDetailNodes(parameters);
        }

        /// <summary>
        /// The array is read directly, so it must not be null. Parameters for which NewParameter
        /// returns null are left out of the result.
        /// </summary>
        private static LanguageElementCollection GetParameters(IParameterInfo[] parameters)
        {
            LanguageElementCollection elementsCollection = new LanguageElementCollection();

            for (int i = 0; i < parameters.Length; i++)
            {
                LanguageElement param = NewParameter(parameters[i]);

                if (param != null)
                    elementsCollection.Add(param);
            }

            return elementsCollection;
        }

        /// <summary>
        /// The order of checks decides the outcome. IsIn wins over everything, and IsOut is tested
        /// before the by-ref type, so a by-ref out parameter reports Out rather than Ref. Anything
        /// matching nothing defaults to In.
        /// </summary>
        private static ArgumentDirection GetParamDirection(IParameterInfo param)
        {
            if (param.IsIn)
                return ArgumentDirection.In;

            if (param.IsOut)
                return ArgumentDirection.Out;

            if ( MetaDataUtils.IsByRefType(param.Type) )
                return ArgumentDirection.Ref;

            if (param.IsParamArray)
                return ArgumentDirection.ParamArray;

            return ArgumentDirection.In;
        }

        /// <summary>
        /// Return type name defaults to "Void" when ReturnType is null. MethodType becomes
        /// Constructor for constructors, Function whenever ReturnType is non-null, and Void
        /// otherwise.
        /// </summary>
        private static LanguageElement NewMethod(IMethodInfo method)
        {
            string methodType = STR_Void;
            if (method.ReturnType != null)
                methodType = MetaDataUtils.GetUnderlyingTypeName(method.ReturnType);

            string methodName = GetName(method);

            // A constructor takes its declaring type's name, so a constructor of class Foo becomes
            // a method named Foo.
            if (method.IsConstructor && (method).ParentType != null)
                methodName = GetName((method).ParentType);

            Method methodElement = new Method(methodType, methodName);

            methodElement.MethodType = MethodTypeEnum.Void;

            if (method.IsConstructor)
                methodElement.MethodType = MethodTypeEnum.Constructor;
            else if (method.ReturnType != null)
                methodElement.MethodType = MethodTypeEnum.Function;

            // Passing the declaring type makes that type's generic arguments drop out of the
            // method's own type parameter list.
            SetGenericModifier(methodElement, method, (method).ParentType);
            SetTypeReference(methodElement, method.ReturnType);
            SetAccessModifiers(methodElement, method);
            SetAttributes(methodElement, method);
            SetParameters(methodElement, GetParameters(method.Parameters));

            return methodElement;
        }

        /// <summary>
        /// Copies only Param elements whose name is not "value"; any non-Param element is dropped
        /// too. A setter with parameters (int index, string value) becomes (index).
        /// </summary>
        private static LanguageElementCollection ExcludeValueParameter(LanguageElementCollection parameters)
        {
            LanguageElementCollection params2 = new LanguageElementCollection();

            for (int i = 0; i < parameters.Count; i++)
            {
                Param param = parameters[i] as Param;
                if (param == null)
                    continue;

                if (param.Name == STR_Value)
                    continue;

                params2.Add(param);
            }

            return params2;
        }

        /// <summary>
        /// The property's type name defaults to "Void" when its type is null. Access modifiers and
        /// attributes are copied only from the getter, so a write-only property gets none from
        /// here. Each accessor becomes a Get or Set node holding its converted method.
        /// </summary>
        private static LanguageElement NewProperty(IPropertyInfo property)
        {
            string parentType = STR_Void;

            if (property.Type != null)
                parentType = MetaDataUtils.GetUnderlyingTypeName(property.Type);

            Property propertyElement = new Property(parentType, property.Name);

            SetTypeReference(propertyElement, property.Type);

            // Set to an accessor with parameters, which marks an indexed property. Because the
            // setter is checked after the getter, the setter's list is used when both have
            // parameters.
            Method propertyMethod = null;
            if (property.CanRead && property.GetMethod != null)
            {
                SetAccessModifiers(propertyElement, property.GetMethod);
                SetAttributes(propertyElement, property.GetMethod);

                Method getMethodElement = (Method)NewMethod(property.GetMethod);
                Get get = new Get();
                get.AddNode(getMethodElement);
                propertyElement.AddNode(get);
                if (getMethodElement.ParameterCount > 0)
                    propertyMethod = getMethodElement;
            }

            if (property.CanWrite && property.SetMethod != null)
            {
                Method setMethodElement = (Method)NewMethod(property.SetMethod);
                Set set = new Set();
                set.AddNode(setMethodElement);
                propertyElement.AddNode(set);
                if (setMethodElement.ParameterCount > 0)
                    propertyMethod = setMethodElement;
            }

            // The setter's extra "value" parameter is removed so that only the indexer parameters
            // are set on the property.
            if (propertyMethod != null)
            {
                LanguageElementCollection parameters = ExcludeValueParameter(propertyMethod.Parameters);
                SetParameters(propertyElement, parameters);
            }

            return propertyElement;
        }

        /// <summary>
        /// Type name defaults to "Void" when the field type is null. Only visibility and static are
        /// copied.
        /// </summary>
        private static BaseVariable NewField(IFieldInfo field)
        {
            string fieldType = STR_Void;

            if (field.Type != null)
                fieldType = MetaDataUtils.GetUnderlyingTypeName(field.Type);

            Variable varElement = new Variable(fieldType, field.Name);

            SetTypeReference(varElement, field.Type);
            SetAccessModifiers(varElement, field);

            return varElement;
        }

        /// <summary>
        /// Private fields and the runtime's "value__" field of an enum return null, and
        /// BuildMembers skips that null. Every other field becomes an element carrying only its
        /// name.
        /// </summary>
        private static EnumElement NewEnumElement(IFieldInfo field)
        {
            if (field.Visibility == Visibility.Private)
                return null;

            if (field.Name == "value__")
                return null;

            if (field.Type != null)
                MetaDataUtils.GetUnderlyingTypeName(field.Type);

            EnumElement enumElement = new EnumElement(field.Name);

            return enumElement;
        }

        /// <summary>
        /// Any exception while building the parameter returns null, which GetParameters leaves out
        /// of the list. Parameters are always given public visibility.
        /// </summary>
        private static Param NewParameter(IParameterInfo param)
        {
            string paramType = STR_Void;
            try
            {
                if (param.Type != null)
                    paramType = MetaDataUtils.GetUnderlyingTypeName(param.Type);

                Param paramElement = new Param(paramType, param.Name);

                SetTypeReference(paramElement, param.Type);
                paramElement.Direction = GetParamDirection(param);
                paramElement.IsOptional = param.IsOptional;
                paramElement.SetVisibility(MemberVisibility.Public);
                SetAttributes(paramElement, param);

                return paramElement;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Visibility is first set to Public by the event overload. When an add method exists, its
        /// modifiers and attributes then replace these values. The add and remove methods become
        /// EventAdd and EventRemove child nodes.
        /// </summary>
        private static Event NewEvent(IEventInfo aEvent)
        {
            Event evt = new Event(aEvent.Name);

            evt.MemberType = MetaDataUtils.GetUnderlyingTypeName(aEvent.Type);

            SetTypeReference(evt, aEvent.Type);
            SetAccessModifiers(evt, aEvent);

            if (aEvent.AddMethod != null)
            {
                SetAccessModifiers(evt, aEvent.AddMethod);
                SetAttributes(evt, aEvent.AddMethod);

                Method addEventMethod = (Method)NewMethod(aEvent.AddMethod);
                EventAdd add = new EventAdd();
                add.AddNode(addEventMethod);
                evt.AddNode(add);
            }

            if (aEvent.RemoveMethod != null)
            {
                Method removeEventMethod = (Method)NewMethod(aEvent.RemoveMethod);
                EventRemove remove = new EventRemove();
                remove.AddNode(removeEventMethod);
                evt.AddNode(remove);
            }
            return evt;
        }

        /// <summary>
        /// Maps each known metadata visibility to the source-model value. Any other value yields
        /// MemberVisibility.Illegal.
        /// </summary>
        private static MemberVisibility GetMemberVisibility(Visibility visibility)
        {
            MemberVisibility result = MemberVisibility.Illegal;
            if (visibility == Visibility.Private)
                result = MemberVisibility.Private;
            else if (visibility == Visibility.Public)
                result = MemberVisibility.Public;
            else if (visibility == Visibility.Family)
                result = MemberVisibility.Protected;
            else if (visibility == Visibility.FamilyOrAssembly)
                result = MemberVisibility.ProtectedInternal;
            else if (visibility == Visibility.Assembly)
                result = MemberVisibility.Internal;

            return result;
        }

        /// <summary>
        /// Each overload starts from a new AccessSpecifiers, so flags from an earlier call on the
        /// same element are not kept.
        /// </summary>
        private static void SetAccessModifiers(AccessSpecifiedElement element, ITypeInfo type)
        {
            element.SetAccessSpecifiers(new AccessSpecifiers());
            element.SetVisibility(GetMemberVisibility(type.Visibility));

            element.IsAbstract = type.IsAbstract;
            element.IsSealed = type.IsSealed;
        }

        private static void SetAccessModifiers(AccessSpecifiedElement element, IMethodInfo method)
        {
            element.SetAccessSpecifiers(new AccessSpecifiers());
            element.SetVisibility(GetMemberVisibility(method.Visibility));

            element.IsAbstract = method.IsAbstract;
            element.IsVirtual = method.IsVirtual;
            element.IsStatic = method.IsStatic;
            // Metadata hide-by-signature is shown as the new modifier, and final as sealed.
            element.IsNew = method.IsHideBySig;
            element.IsSealed = method.IsFinal;
        }

        private static void SetAccessModifiers(AccessSpecifiedElement element, IFieldInfo field)
        {
            element.SetAccessSpecifiers(new AccessSpecifiers());
            element.SetVisibility(GetMemberVisibility(field.Visibility));

            element.IsStatic = field.IsStatic;
        }

        private static void SetAccessModifiers(AccessSpecifiedElement element, IEventInfo aEvent)
        {
            element.SetAccessSpecifiers(new AccessSpecifiers());
            // Event visibility is always Public, whatever the metadata says.
            element.SetVisibility(GetMemberVisibility(Visibility.Public));

            element.IsStatic = aEvent.IsStatic;
        }

        /// <summary>
        /// Only attribute names are copied; arguments are not. Null entries are skipped, and
        /// SetAttributes is not called when nothing remains.
        /// </summary>
        private static void SetAttributes(CodeElement element, IAttributeSupporter meta)
        {
            ICustomAttributeInfo[] attributes = meta.GetCustomAttributes(false);

            if (attributes == null || attributes.Length == 0)
                return;

            LanguageElementCollection elements = new LanguageElementCollection();

            for (int n = attributes.Length, i = 0; i < n; i++)
            {
                ICustomAttributeInfo attribute = attributes[i];
                if (attribute == null)
                    continue;

                Attribute attributeElement = new Attribute();
                attributeElement.Name = attribute.Name;

                elements.Add(attributeElement);
            }

            if (elements != null && elements.Count > 0)
                element.SetAttributes(elements);
        }

        /// <summary>
        /// Linear search by Name. A match is removed from the list, so each excluded entry can
        /// exclude just one parameter. For example, with parent arguments [T] and method arguments
        /// [T, U], T is removed and U is kept.
        /// </summary>
        private static bool HasInExcludedParams(ArrayList excludedParams, string paramName)
        {
            if (excludedParams == null || paramName == null || paramName.Length == 0)
                return false;

            for (int i = 0; i < excludedParams.Count; i++)
            {
                ITypeInfo info = excludedParams[i] as ITypeInfo;
                if (info != null && info.Name == paramName)
                {
                    excludedParams.RemoveAt(i);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null for null input or an excluded name. A real generic parameter becomes a bare
        /// TypeParameter. A concrete type argument also gets its type reference as a detail node.
        /// </summary>
        private static TypeParameter GetTypeParameterFromTypeInfo(ITypeInfo info, ArrayList excludedParams)
        {
            if (info == null || HasInExcludedParams(excludedParams, info.Name))
                return null;

            TypeParameter parameter = new TypeParameter(GetName(info));

            if (info.IsGenericParameter)
                return parameter;

            parameter.AddDetailNode(NewTypeReference(info));

            return parameter;
        }

        /// <summary>
        /// Returns a new list rather than the parent's array, because HasInExcludedParams removes
        /// entries from it as it matches them. A null or non-generic parent gives an empty list.
        /// </summary>
        private static ArrayList GetParamsToExclude(ITypeInfo info)
        {
            ArrayList arrayList = new ArrayList();

            if (info == null || info.GenericArguments == null || info.GenericArguments.Length == 0)
                return arrayList;

            for (int n = info.GenericArguments.Length, i = 0; i < n; i++)
                arrayList.Add(info.GenericArguments[i]);

            return arrayList;
        }

        /// <summary>
        /// Returns null for non-generic input. Otherwise it returns the generic arguments with the
        /// parent's ones excluded, and the result may be empty.
        /// </summary>
        private static TypeParameterCollection GetTypeParameters(IGenericsSupporter generic, ITypeInfo parent)
        {
            if (generic == null || !generic.IsGeneric)
                return null;

            ArrayList excludedParams = GetParamsToExclude(parent);

            ITypeInfo[] genericArgs = generic.GenericArguments;

            TypeParameterCollection genTypeParameterCollection = new TypeParameterCollection();

            for (int i = 0; i < genericArgs.Length; i++)
            {
                TypeParameter param = GetTypeParameterFromTypeInfo(genericArgs[i], excludedParams);
                if (param != null)
                    genTypeParameterCollection.Add(param);
            }

            return genTypeParameterCollection;
        }

        /// <summary>
        /// No modifier is set when every type parameter was excluded, so an inner type or method
        /// that only repeats its parent's arguments does not appear generic.
        /// </summary>
        private static void SetGenericModifier(AccessSpecifiedElement element, IGenericsSupporter generic, ITypeInfo parent)
        {
            if (element == null || !generic.IsGeneric)
                return;

            TypeParameterCollection types = GetTypeParameters(generic, parent);
            if (types == null || types.Count == 0)
                return;

            GenericModifier genModifier = new GenericModifier(types);

            element.SetGenericModifier(genModifier);
        }

        /// <summary>
        /// The base type and interfaces are added as references on every type declaration. For
        /// Class elements only, their full names are also recorded as strings in AncestorName and
        /// Implements.
        /// </summary>
        private static void SetBaseTypes(TypeDeclaration element, ITypeInfo type)
        {
            if (element == null || type == null)
                return;

            Class elementClass = element as Class;
            if (type.BaseType != null)
            {
                if (elementClass != null)
                    elementClass.AncestorName = type.BaseType.FullName;

                element.PrimaryAncestorType = NewTypeReference(type.BaseType);
            }

            ITypeInfo[] interfaces = type.Interfaces;
            if (interfaces == null || interfaces.Length == 0)
                return;

            for (int n = interfaces.Length, i = 0; i < n; i++)
            {
                ITypeInfo interfaceTypeInfo = interfaces[i];

                if (elementClass != null)
                    elementClass.Implements.Add(interfaceTypeInfo.FullName);

                element.AddSecondaryAncestorType(NewTypeReference(interfaceTypeInfo));
            }
        }

        /// <summary>
        /// Class, struct and interface builders share one sequence: generic modifier, base types,
        /// access modifiers, attributes. Modules and enumerations skip the generic and base-type
        /// steps, and delegates skip base types.
        /// </summary>
        private static LanguageElement NewClass(ITypeInfo type)
        {
            Class classElement = new Class(GetName(type));

            SetGenericModifier(classElement, type, type.ParentType);
            SetBaseTypes(classElement, type);

            SetAccessModifiers(classElement, type);
            SetAttributes(classElement, type);

            return classElement;
        }

        private static LanguageElement NewModule(ITypeInfo type)
        {
            Module moduleElement = new Module(GetName(type));

            SetAccessModifiers(moduleElement, type);
            SetAttributes(moduleElement, type);

            return moduleElement;
        }

        private static LanguageElement NewStruct(ITypeInfo type)
        {
            Struct structElement = new Struct(GetName(type));

            SetGenericModifier(structElement, type, type.ParentType);
            SetBaseTypes(structElement, type);

            SetAccessModifiers(structElement, type);
            SetAttributes(structElement, type);

            return structElement;
        }

        private static LanguageElement NewInterface(ITypeInfo type)
        {
            Interface interfaceElement = new Interface(GetName(type));

            SetGenericModifier(interfaceElement, type, type.ParentType);
            SetBaseTypes(interfaceElement, type);

            SetAccessModifiers(interfaceElement, type);
            SetAttributes(interfaceElement, type);

            return interfaceElement;
        }

        private static LanguageElement NewEnumeration(ITypeInfo type)
        {
            Enumeration enumElement = new Enumeration(GetName(type));

            SetAccessModifiers(enumElement, type);
            SetAttributes(enumElement, type);

            return enumElement;
        }

        private static LanguageElement NewDelegate(ITypeInfo type)
        {
            DelegateDefinition delegateElement = new DelegateDefinition(GetName(type));

            SetGenericModifier(delegateElement, type, type.ParentType);
            SetAccessModifiers(delegateElement, type);
            SetAttributes(delegateElement, type);

            return delegateElement;
        }

        /// <summary>
        /// The order matters. Delegates are tested before classes, enums before value types so that
        /// they do not become structs, and interfaces before classes. Anything matching no test
        /// becomes a class.
        /// </summary>
        private static LanguageElement BuildType(ITypeInfo type)
        {
            if (type.IsDelegate)
                return NewDelegate(type);

            if (type.IsEnum)
                return NewEnumeration(type);

            if (type.IsInterface)
                return NewInterface(type);

            if (type.IsVBModule)
                return NewModule(type);

            if (type.IsValueType)
                return NewStruct(type);

            if (type.IsClass)
                return NewClass(type);

            return NewClass(type);
        }

        /// <summary>
        /// Fields of an enum type become enum elements, which may be null; other fields become
        /// variables. Member kinds other than field, method, property and event give null.
        /// </summary>
        private static LanguageElement BuildMember(IMemberInfo member)
        {
            if (member == null)
                return null;

            if (member is IFieldInfo)
            {
                IFieldInfo fieldInfo = (IFieldInfo)member;
                ITypeInfo parentType = fieldInfo.ParentType;
                if (parentType.IsEnum)
                    return NewEnumElement(fieldInfo);
                else
                    return NewField(fieldInfo);
            }

            if (member is IMethodInfo)
                return NewMethod((IMethodInfo)member);

            if (member is IPropertyInfo)
                return NewProperty((IPropertyInfo)member);

            if (member is IEventInfo)
                return NewEvent((IEventInfo)member);

            return null;
        }

        /// <summary>
        /// Returns the part after the last dot, for example "A.B.C" gives "C"; a name without dots
        /// is returned whole.
        /// </summary>
        private static string GetSimpleName(string name)
        {
            if (name == null || name.Length == 0)
                return string.Empty;

            int i = name.LastIndexOf('.');
            if (i < 0)
                return name;
            else
                return name.Substring(i + 1);
        }

        /// <summary>
        /// Each child namespace becomes a Namespace named by its last segment, and names that
        /// reduce to empty are skipped.
        /// </summary>
        private static LanguageElementCollection BuildNameSpaces(string[] namespaces)
        {
            LanguageElementCollection elements = new LanguageElementCollection();

            if (namespaces == null || namespaces.Length == 0)
                return elements;

            for (int n = namespaces.Length, i = 0; i < n; i++)
            {
                string ns = GetSimpleName(namespaces[i]);
                if (ns == null || ns.Length == 0)
                    continue;

                elements.Add(new Namespace(ns));
            }

            return elements;
        }

        /// <summary>
        /// Builds detached elements with no collector lookup, so nested types here are not linked
        /// to parent types.
        /// </summary>
        private static LanguageElementCollection BuildTypes(ITypeInfo[] types)
        {
            LanguageElementCollection elements = new LanguageElementCollection();
            if (types == null || types.Length == 0)
                return elements;

            for (int i = 0, n = types.Length; i < n; i++)
            {
                LanguageElement element = BuildType(types[i]);
                if (element != null)
                    elements.Add(element);
            }

            return elements;
        }

        private static LanguageElementCollection BuildMembers(IMemberInfo[] members)
        {
            LanguageElementCollection elements = new LanguageElementCollection();

            if (members == null || members.Length == 0)
                return elements;

            for (int n = members.Length, i = 0; i < n; i++)
            {
                LanguageElement element = BuildMember(members[i]);
                if (element != null)
                    elements.Add(element);
            }

            return elements;
        }

        /// <summary>
        /// Reuses an element already in the collector with the same full type name. Otherwise it
        /// builds a new, detached one.
        /// </summary>
        private static LanguageElement RequestType(LanguageElementCollection collector, ITypeInfo type)
        {
            string typeName = MetaDataUtils.GetFullTypeName(type);

            LanguageElement element = SourceModelUtils.FindElementByFullName(collector, typeName);
            if (element != null)
                return element;

            return BuildType(type);
        }

        /// <summary>
        /// Walks ParentType outward and adds each element as a child of its parent's element. It
        /// returns the outermost element, with nameSpace set to the namespace of the last parent
        /// visited. For C nested in B nested in A, C goes under B, B under A, and A is returned. An
        /// element that already has a parent is returned at once with nameSpace null.
        /// </summary>
        private static LanguageElement BuildParentTypesChain(LanguageElementCollection collector, ITypeInfo element, LanguageElement languageElement, out string nameSpace)
        {
            nameSpace = null;

            if (languageElement == null || collector == null)
                return null;

            //
            // if parent node assigned to our element return element
            //
            if (languageElement.Parent != null)
                return languageElement;

            ITypeInfo parentType = element.ParentType;

            //
            // In languageElement point outer most element type
            //
            LanguageElement currentElement = languageElement;

            LanguageElement parserElement = default(LanguageElement);

            for (; parentType != null; parentType = parentType.ParentType)
            {
                nameSpace = parentType.Namespace;

                parserElement = RequestType(collector, parentType);
                if (parserElement == null)
                    break;

                parserElement.AddNode(currentElement);

                currentElement = parserElement;
            }

            return currentElement;
        }

        /// <summary>
        /// Adds each node through SourceModelUtils.AddNodeIfNeeded rather than unconditionally.
        /// </summary>
        private static void AddNodesIfNeeded(LanguageElement parent, LanguageElementCollection nodes)
        {
            if (parent == null || nodes == null)
                return;

            for (int i = 0, endIndex = nodes.Count; i < endIndex; i++)
                SourceModelUtils.AddNodeIfNeeded(parent, nodes[i]);
        }

        #region Exposed Methods

        /// <summary>
        /// Requests the namespace by full name and requests each child namespace in the same
        /// collector. It then places every type there through the collector-aware BuildTypes. It
        /// returns the namespace for fullName.
        /// </summary>
        public static Namespace BuildNamespace(LanguageElementCollection collector, string fullName, ITypeInfo[] types, string[] childNamespaces)
        {
            if (collector == null || fullName == null)
                return null;

            Namespace namespaceElement = SourceModelUtils.RequestNamespace(collector, fullName);

            if (childNamespaces != null)
                for (int i = 0; i < childNamespaces.Length; i++)
                    SourceModelUtils.RequestNamespace(collector, childNamespaces[i]);

            if (types != null)
                BuildTypes(collector, types);

            return namespaceElement;
        }

        /// <summary>
        /// Child namespaces are added with AddNodes, while types go through AddNodesIfNeeded.
        /// Nothing happens when both arrays are null.
        /// </summary>
        public static void BuildNamespaceChildren(LanguageElement element, ITypeInfo[] types, string[] childNamespaces)
        {
            if (element == null || (types == null && childNamespaces == null))
                return;

            LanguageElementCollection namespaceChildren = BuildNameSpaces(childNamespaces);
            if (namespaceChildren != null)
                element.AddNodes(namespaceChildren);

            LanguageElementCollection namespaceTypes = BuildTypes(types);
            if (namespaceTypes != null)
                AddNodesIfNeeded(element, namespaceTypes);
        }

        /// <summary>
        /// When members is null or empty, the method returns before nested types are processed, so
        /// they are not added either.
        /// </summary>
        public static void BuildTypeChildren(LanguageElement element, IMemberInfo[] members, ITypeInfo[] nestedTypes)
        {
            if (element == null || members == null || members.Length == 0)
                return;

            LanguageElementCollection typeMembers = BuildMembers(members);
            if (typeMembers != null)
                AddNodesIfNeeded(element, typeMembers);

            LanguageElementCollection typeNestedTypes = BuildTypes(nestedTypes);
            if (typeNestedTypes != null)
                AddNodesIfNeeded(element, typeNestedTypes);
        }

        /// <summary>
        /// The type's namespace is used when it is non-empty, otherwise the one found while walking
        /// the parent chain. The outermost element is placed into the collector only when it has no
        /// parent yet. The returned element is the type's own, not the outermost.
        /// </summary>
        public static LanguageElement BuildType(LanguageElementCollection collector, ITypeInfo type)
        {
            if (collector == null || type == null)
                return null;

            LanguageElement tipeLanguageElement = BuildType(type);

            string nameSpace;
            //
            // In nestedElement point outer most element type if type is nested
            // otherwise languageElement (no chain)
            //
            LanguageElement nestedElement = tipeLanguageElement;

            if (type.IsNested)
            {
                nestedElement = BuildParentTypesChain(collector, type, tipeLanguageElement, out nameSpace);

                if (type.Namespace != null && type.Namespace.Length > 0)
                    nameSpace = type.Namespace;
            }
            else
            {
                nameSpace = type.Namespace;
            }

            // * Put in namespace if we know namespace *
            if (nameSpace != null && nestedElement.Parent == null)
                SourceModelUtils.PlaceElementToCollector(collector, nameSpace, nestedElement);

            return tipeLanguageElement;
        }


        /// <summary>
        /// Null inputs give an empty array. Types whose build returns null are left out, so the
        /// result may be shorter than types.
        /// </summary>
        public static LanguageElement[] BuildTypes(LanguageElementCollection collector, ITypeInfo[] types)
        {
            if (collector == null || types == null)
                return new LanguageElement[0];

            ArrayList elements = new ArrayList();

            for (int i = 0, endIndex = types.Length; i < endIndex; i++)
            {
                LanguageElement typeElement = BuildType(collector, types[i]);

                if (typeElement != null)
                    elements.Add(typeElement);
            }

            return (LanguageElement[])elements.ToArray(typeof(LanguageElement));
        }
        #endregion
    }
    #endregion
}
