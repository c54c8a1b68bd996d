using System.Text;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info
{
    /// <summary>
    /// A placeholder for a type reference whose assembly could not be loaded. It keeps the
    /// reference's names and answers every structural question empty, false or null.
    /// </summary>
    class UnresolvedTypeInfo : ITypeInfo
    {
        UnresolvedAssemblyInfo _UnresolvedAssembly;
        string _Name;
        string _FullName;
        string _Namespace;
        bool _IsNested;
        ITypeInfo _ParentType;
        string _NestedName;

        public UnresolvedTypeInfo(AssemblyReferenceInfo assemblyRef, TypeRefInfo typeRef)
        {
            _UnresolvedAssembly = new UnresolvedAssemblyInfo(assemblyRef);
            _Name = typeRef.Name;
            _FullName = typeRef.FullName;
            _Namespace = typeRef.Namespace;
            _IsNested = typeRef.IsNested;
            _ParentType = typeRef.ParentType;
            _NestedName = typeRef.NestedName;
        }

        #region ITypeInfo Members

        /// <summary>
        /// Gets the Assembly in which the type is defined.
        /// </summary>
        public IAssemblyInfo Assembly
        {
            get
            {
                return GetAssembly();
            }
        }

        /// <summary>
        /// Gets the Module in which the type is defined.
        /// </summary>
        public IModuleInfo Module
        {
            get
            {
                // There is no module, because the defining assembly was never loaded.
                return null;
            }
        }

        public void BuildDisplayText(StringBuilder builder, DisplayTextOptions options)
        {
            // Options are ignored; the text is always the plain full name.
            builder.Append(_FullName);
        }
        public string GetDisplayText()
        {
            return GetDisplayText(DisplayTextOptions.None);
        }
        public string GetDisplayText(DisplayTextOptions options)
        {
            StringBuilder builder = new StringBuilder();
            BuildDisplayText(builder, options);
            return builder.ToString();
        }
        IAssemblyInfo GetAssembly()
        {
            return _UnresolvedAssembly;
        }
        /// <summary>
        /// Returns a list of interfaces implemented by this type.
        /// </summary>
        /// <returns>An array of ITypeInfo instances. Empty if there are no implememented interfaces.</returns>
        public ITypeInfo[] GetInterfaces()
        {
            return MemoryHelper.EmptyTypeArray;
        }

        #region Generic Members
        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope is a generic parameter.
        /// </summary>
        public bool IsGenericParameter
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating the zero-based index of this type if it is a generic parameter.
        /// </summary>
        public int GenericParameterIndex
        {
            get { return 0; }
        }
        public ITypeInfo GenericDefinition
        {
            get { return null; }
        }
        public bool IsGeneric
        {
            get { return false; }
        }
        public bool IsGenericDefinition
        {
            get { return false; }
        }

        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope has any generic arguments defined.
        /// </summary>
        public bool HasGenericParameters
        {
            get { return false; }
        }

        /// <summary>
        /// Returns a list of generic arguments defined for this type, or an empty array if none are defined. A generic may produced by resolving a generic parameter (e.g., the type of a method's parameter) or when this type conforms to the definition of a generic type.
        /// </summary>
        public ITypeInfo[] GenericArguments
        {
            get { return MemoryHelper.EmptyTypeArray; }
        }

        public ITypeInfo GetGenericArgument(int index)
        {
            return null;
        }
        #endregion
        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope is defined as a subclass of a given type.
        /// </summary>
        /// <param name="typeName">The name of the type to compare against.</param>
        /// <returns>True if the supplied type is a subclass of the type represented by this ITypeInfo scope, otherwise false.</returns>
        public bool IsSubclassOf(string typeName)
        {
            return false;
        }

        /// <summary>
        /// Gets the name of the type represented by this ITypeInfo scope.
        /// </summary>
        public string Name
        {
            get { return _Name; }
        }

        /// <summary>
        /// Gets the name of the namespace in which the type represented by this ITypeInfo scope is defined.
        /// </summary>
        public string Namespace
        {
            get { return _Namespace; }
        }

        /// <summary>
        /// Gets the fully-qualified name of the type represented by this ITypeInfo scope. Equivalent to the concatenation of the Namespace and Name properties.
        /// </summary>
        public string FullName
        {
            get { return _FullName; }
        }

        public string FullyQualifiedName
        {
            // The assembly name cannot be added because the assembly is unresolved, so this
            // repeats FullName.
            get { return _FullName; }
        }

        /// <summary>
        /// Gets an IClassInfo scope representing the base type of the type represented by this ITypeInfo scope.
        /// </summary>
        /// <returns>An IClassInfo scope representing the base type of the type represented by this ITypeInfo scope. Equal to null if this scope has no defined base type.</returns>
        public ITypeInfo BaseType
        {
            get { return null; }
        }

        /// <summary>
        /// Gets an array of IClassInfo scopes representing the interfaces implemented by the type represented by this ITypeInfo scope.
        /// </summary>
        public ITypeInfo[] Interfaces
        {
            get { return MemoryHelper.EmptyTypeArray; }
        }

        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope is nested in another type.
        /// </summary>
        public bool IsNested
        {
            get { return _IsNested; }
        }

        /// <summary>
        /// Gets the scope which represents the type in which this ITypeInfo scope is nested, or null if this type is not nested.
        /// </summary>
        public ITypeInfo ParentType
        {
            get { return _ParentType; }
        }

        /// <summary>
        /// Gets a string containing only the name of this type without any parent types, namespaces, or other qualifiers.
        /// </summary>
        public string NestedName
        {
            get { return _NestedName; }
        }

        /// <summary>
        /// Gets a value representing the visibility of this type scope.
        /// </summary>
        public Visibility Visibility
        {
            // Reported as Private for any unresolved type.
            get { return Visibility.Private; }
        }

        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope is an array type.
        /// </summary>
        public bool IsArray
        {
            get { return false; }
        }

        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope is a reference type.
        /// </summary>
        public bool IsByRef
        {
            get { return false; }
        }

        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope is a pointer type.
        /// </summary>
        public bool IsPointer
        {
            get { return false; }
        }

        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope has an element type (e.g., the type of the objects stored in an array).
        /// </summary>
        public bool HasElementType
        {
            get { return false; }
        }

        /// <summary>
        /// Gets an ITypeInfo scope representing the type of the objects stored in an array.
        /// </summary>
        public ITypeInfo ElementType
        {
            get { return null; }
        }

        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope is a class.
        /// </summary>
        public bool IsClass
        {
            get { return false; }
        }

        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope is a delegate declaration.
        /// </summary>
        public bool IsDelegate
        {
            get { return false; }
        }

        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope is an enumeration.
        /// </summary>
        public bool IsEnum
        {
            get { return false; }
        }

        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope is an interface.
        /// </summary>
        public bool IsInterface
        {
            get { return false; }
        }

        /// <summary>
        /// Returns true if the type represented by this scope is a value type.
        /// </summary>
        public bool IsValueType
        {
            get { return false; }
        }

        public bool IsVBModule
        {
            get { return false; }
        }

        /// <summary>
        /// Returns true if the type represented by this scope is abstract.
        /// </summary>
        public bool IsAbstract
        {
            get { return false; }
        }

        /// <summary>
        /// Returns true if the type represented by this scope is sealed.
        /// </summary>
        public bool IsSealed
        {
            get { return false; }
        }

        /// <summary>
        /// Gets an array of IFieldInfo scopes, one for each field declared in the type represented by this ITypeInfo scope.
        /// </summary>
        public IFieldInfo[] Fields
        {
            get { return MemoryHelper.EmptyFieldArray; }
        }

        /// <summary>
        /// Gets an array of IMethodInfo scopes, one for each method declared in the type represented by this ITypeInfo scope.
        /// </summary>
        public IMethodInfo[] Methods
        {
            get { return MemoryHelper.EmptyMethodArray; }
        }

        /// <summary>
        /// Gets an array of IPropertyInfo scopes, one for each property declared in the type represented by this ITypeInfo scope.
        /// </summary>
        public IPropertyInfo[] Properties
        {
            get { return MemoryHelper.EmptyPropertyArray; }
        }

        /// <summary>
        /// Gets an array of IEventInfo scopes, one for each event declared in the type represented by this ITypeInfo scope.
        /// </summary>
        public IEventInfo[] Events
        {
            get { return MemoryHelper.EmptyEventArray; }
        }
        #endregion
        #region IMetaDataInfo Members

        public ICustomAttributeInfo[] GetCustomAttributes(bool inherited)
        {
            return MemoryHelper.EmptyCustomAttributeArray;
        }

        public bool IsDefined(string attribute, bool inherited)
        {
            return false;
        }

        #endregion
        #region IAttributeSupporter Members
        public IEventInfo FindEvent(EventPredicate predicate)
        {
            return null;
        }
        public IEventInfo[] FindAllEvents(EventPredicate predicate)
        {
            return MemoryHelper.EmptyEventArray;
        }
        public IEventInfo FindLastEvent(EventPredicate predicate)
        {
            return null;
        }
        public IFieldInfo FindField(FieldPredicate predicate)
        {
            return null;
        }
        public IFieldInfo[] FindAllFields(FieldPredicate predicate)
        {
            return MemoryHelper.EmptyFieldArray;
        }
        public IFieldInfo FindLastField(FieldPredicate predicate)
        {
            return null;
        }
        public IMethodInfo FindMethod(MethodPredicate predicate)
        {
            return null;
        }
        public IMethodInfo[] FindAllMethods(MethodPredicate predicate)
        {
            return MemoryHelper.EmptyMethodArray;
        }
        public IMethodInfo FindLastMethod(MethodPredicate predicate)
        {
            return null;
        }
        public IPropertyInfo FindProperty(PropertyPredicate predicate)
        {
            return null;
        }
        public IPropertyInfo[] FindAllProperties(PropertyPredicate predicate)
        {
            return MemoryHelper.EmptyPropertyArray;
        }
        public IPropertyInfo FindLastProperty(PropertyPredicate predicate)
        {
            return null;
        }

        #endregion
        #region New Members
        public bool DeclaresExtensionMethods
        {
            get { return false; }
        }

        #endregion
    }
}
