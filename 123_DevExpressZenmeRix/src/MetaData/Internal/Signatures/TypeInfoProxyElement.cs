using System.Text;

using DevExpress.ZenmeRix.MetaData.Internal.Info;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures
{
    /// <summary>
    /// Base for signature type entries that stand in for a real ITypeInfo. Subclasses only say how
    /// to find that type in GetRealType, and every member below forwards to it.
    /// </summary>
    abstract class TypeInfoProxyElement : TypeElement
    {
        ITypeInfo m_RealType;

        protected abstract ITypeInfo GetRealType();

        public TypeInfoProxyElement(IMetaDataScopeItem owner, SignatureParser parser)
            : base(owner, parser)
        {
        }
        /// <summary>
        /// The display text is the resolved type's own, so this throws if RealType is null.
        /// </summary>
        protected override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options)
        {
            ((IDisplayableItem)RealType).BuildDisplayText(builder, options);
        }
        #region Proxy Members
        /// <summary>
        /// Resolved on first read and cached. A null result is not cached, so GetRealType runs
        /// again on every access until it returns a type.
        /// </summary>
        internal ITypeInfo RealType
        {
            get
            {
                if (m_RealType == null)
                    m_RealType = GetRealType();
                return m_RealType;
            }
        }

        /// <summary>
        /// Gets the Assembly in which the type is defined.
        /// </summary>
        public override IAssemblyInfo Assembly
        {
            // Members guarded this way give an empty answer when the type cannot be resolved:
            // null, an empty string, false, or the base class value.
            get
            {
                if (RealType == null)
                    return null;
                return RealType.Assembly;
            }
        }

        /// <summary>
        /// Gets the Module in which the type is defined.
        /// </summary>
        public override IModuleInfo Module
        {
            get
            {
                if (RealType == null)
                    return null;
                return RealType.Module;
            }
        }

        /// <summary>
        /// Returns a list of interfaces implemented by this type.
        /// </summary>
        /// <returns>An array of ITypeInfo instances. Empty if there are no implememented interfaces.</returns>
        public override ITypeInfo[] GetInterfaces()
        {
            // Unlike most members here, this has no null guard, so it throws when the type cannot
            // be resolved.
            return RealType.GetInterfaces();
        }

        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope is defined as a subclass of a given type.
        /// </summary>
        /// <param name="typeName">The name of the type to compare against.</param>
        /// <returns>True if the supplied type is a subclass of the type represented by this ITypeInfo scope, otherwise false.</returns>
        public override bool IsSubclassOf(string typeName)
        {
            // Also unguarded, so it throws when RealType is null.
            return RealType.IsSubclassOf(typeName);
        }

        /// <summary>
        /// Gets the name of the type represented by this ITypeInfo scope.
        /// </summary>
        public override string Name
        {
            get
            {
                if (RealType == null)
                    return string.Empty;
                return RealType.Name;
            }
        }

        /// <summary>
        /// Gets the name of the namespace in which the type represented by this ITypeInfo scope is defined.
        /// </summary>
        public override string Namespace
        {
            get
            {
                if (RealType == null)
                    return string.Empty;
                return RealType.Namespace;
            }
        }

        /// <summary>
        /// Gets the fully-qualified name of the type represented by this ITypeInfo scope. Equivalent to the concatenation of the Namespace and Name properties.
        /// </summary>
        public override string FullName
        {
            get
            {
                if (RealType == null)
                    return string.Empty;
                return RealType.FullName;
            }
        }

        public override string FullyQualifiedName
        {
            get
            {
                if (RealType == null)
                    return string.Empty;
                return RealType.FullyQualifiedName;
            }
        }

        /// <summary>
        /// Gets an IClassInfo scope representing the base type of the type represented by this ITypeInfo scope.
        /// </summary>
        /// <returns>An IClassInfo scope representing the base type of the type represented by this ITypeInfo scope. Equal to null if this scope has no defined base type.</returns>
        public override ITypeInfo BaseType
        {
            get
            {
                if (RealType == null)
                    return null;
                return RealType.BaseType;
            }
        }

        /// <summary>
        /// Gets an array of IClassInfo scopes representing the interfaces implemented by the type represented by this ITypeInfo scope.
        /// </summary>
        public override ITypeInfo[] Interfaces
        {
            get
            {
                // When unresolved, this falls back to the base element's answer instead of null,
                // so callers still get whatever TypeElement returns by default.
                if (RealType == null)
                    return base.Interfaces;
                return RealType.Interfaces;
            }
        }

        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope is nested in another type.
        /// </summary>
        public override bool IsNested
        {
            get
            {
                if (RealType == null)
                    return false;
                return RealType.IsNested;
            }
        }

        /// <summary>
        /// Gets the scope which represents the type in which this ITypeInfo scope is nested, or null if this type is not nested.
        /// </summary>
        public override ITypeInfo ParentType
        {
            get
            {
                if (RealType == null)
                    return null;
                return RealType.ParentType;
            }
        }

        /// <summary>
        /// Gets a string containing only the name of this type without any parent types, namespaces, or other qualifiers.
        /// </summary>
        public override string NestedName
        {
            get
            {
                if (RealType == null)
                    return string.Empty;
                return RealType.NestedName;
            }
        }

        /// <summary>
        /// Gets a value representing the visibility of this type scope.
        /// </summary>
        public override Visibility Visibility
        {
            get
            {
                // An unresolved type reports NotReferenceable rather than any real visibility.
                if (RealType == null)
                    return Visibility.NotReferenceable;
                return RealType.Visibility;
            }
        }

        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope has an element type (e.g., the type of the objects stored in an array).
        /// </summary>
        public override bool HasElementType
        {
            get
            {
                if (RealType == null)
                    return false;
                return RealType.HasElementType;
            }
        }

        /// <summary>
        /// Gets an ITypeInfo scope representing the type of the objects stored in an array.
        /// </summary>
        public override ITypeInfo ElementType
        {
            get
            {
                if (RealType == null)
                    return null;
                return RealType.ElementType;
            }
        }

        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope is an array type.
        /// </summary>
        public override bool IsArray
        {
            get
            {
                if (RealType == null)
                    return false;
                return RealType.IsArray;
            }
        }

        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope is a reference type.
        /// </summary>
        public override bool IsByRef
        {
            get
            {
                if (RealType == null)
                    return false;
                return RealType.IsByRef;
            }
        }

        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope is a pointer type.
        /// </summary>
        public override bool IsPointer
        {
            get
            {
                if (RealType == null)
                    return false;
                return RealType.IsPointer;
            }
        }

        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope is a class.
        /// </summary>
        public override bool IsClass
        {
            get
            {
                if (RealType == null)
                    return false;
                return RealType.IsClass;
            }
        }

        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope is a delegate declaration.
        /// </summary>
        public override bool IsDelegate
        {
            get
            {
                if (RealType == null)
                    return false;
                return RealType.IsDelegate;
            }
        }

        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope is an enumeration.
        /// </summary>
        public override bool IsEnum
        {
            get
            {
                if (RealType == null)
                    return false;
                return RealType.IsEnum;
            }
        }

        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope is an interface.
        /// </summary>
        public override bool IsInterface
        {
            get
            {
                if (RealType == null)
                    return false;
                return RealType.IsInterface;
            }
        }

        /// <summary>
        /// Returns true if the type represented by this scope is a value type.
        /// </summary>
        public override bool IsValueType
        {
            get
            {
                if (RealType == null)
                    return false;
                return RealType.IsValueType;
            }
        }
        /// <summary>
        /// Returns true if the type represented by this scope is abstract.
        /// </summary>
        public override bool IsAbstract
        {
            get
            {
                if (RealType == null)
                    return false;
                return RealType.IsAbstract;
            }
        }

        /// <summary>
        /// Returns true if the type represented by this scope is sealed.
        /// </summary>
        public override bool IsSealed
        {
            get
            {
                if (RealType == null)
                    return false;
                return RealType.IsSealed;
            }
        }
        /// <summary>
        /// Gets an array of IFieldInfo scopes, one for each field declared in the type represented by this ITypeInfo scope.
        /// </summary>
        public override IFieldInfo[] Fields
        {
            get
            {
                if (RealType == null)
                    return base.Fields;
                return RealType.Fields;
            }
        }

        /// <summary>
        /// Gets an array of IMethodInfo scopes, one for each method declared in the type represented by this ITypeInfo scope.
        /// </summary>
        public override IMethodInfo[] Methods
        {
            get
            {
                if (RealType == null)
                    return base.Methods;
                return RealType.Methods;
            }
        }

        /// <summary>
        /// Gets an array of IPropertyInfo scopes, one for each property declared in the type represented by this ITypeInfo scope.
        /// </summary>
        public override IPropertyInfo[] Properties
        {
            get
            {
                if (RealType == null)
                    return base.Properties;
                return RealType.Properties;
            }
        }

        /// <summary>
        /// Gets an array of IEventInfo scopes, one for each event declared in the type represented by this ITypeInfo scope.
        /// </summary>
        public override IEventInfo[] Events
        {
            get
            {
                if (RealType == null)
                    return base.Events;
                return RealType.Events;
            }
        }
        #endregion
        #region Generic Members
/// <summary>
		/// Gets a value indicating the zero-based index of this type if it is a generic parameter.
		/// </summary>
        public override int GenericParameterIndex
        {
            get
            {
                if (RealType == null)
                    return base.GenericParameterIndex;
                return RealType.GenericParameterIndex;
            }
        }

        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope is a generic type or definition.
        /// </summary>
        public override bool IsGeneric
        {
            get
            {
                if (RealType == null)
                    return base.IsGeneric;
                return RealType.IsGeneric;
            }
        }
        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope is a generic parameter.
        /// </summary>
        public override bool IsGenericParameter
        {
            get
            {
                if (RealType == null)
                    return base.IsGenericParameter;
                return RealType.IsGenericParameter;
            }
        }
        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope has any generic arguments defined.
        /// </summary>
        public override bool HasGenericParameters
        {
            get
            {
                if (RealType == null)
                    return base.HasGenericParameters;
                return RealType.HasGenericParameters;
            }
        }

        /// <summary>
        /// Returns a list of generic arguments defined for this type, or an empty array if none are defined. A generic may produced by resolving a generic parameter (e.g., the type of a method's parameter) or when this type conforms to the definition of a generic type.
        /// </summary>
        public override ITypeInfo[] GenericArguments
        {
            get
            {
                if (RealType == null)
                    return base.GenericArguments;
                return RealType.GenericArguments;
            }
        }
        #endregion
    }
}
