using System;
using System.Text;

using DevExpress.ZenmeRix.MetaData.Internal.Info;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures
{
    /// <summary>
    /// A single-dimension, zero-based array. Its members come from System.Array, and its names come
    /// from the element type.
    /// </summary>
    class SZArrayTypeElement : TypeElement
    {
        CustomModifierInfo[] m_Modifiers;
        TypeElement m_Type;

        public SZArrayTypeElement(IMetaDataScopeItem owner, SignatureParser parser)
            : base(owner, parser)
        {
        }
        /// <summary>
        /// Order: array tag, custom modifiers, then the element type.
        /// </summary>
        protected override void Parse(SignatureParser parser)
        {
            parser.ReadValue();
            m_Modifiers = parser.ReadCustomMods(Owner);
            m_Type = parser.ReadType(Owner);
        }
        protected override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options)
        {
            if ((options & DisplayTextOptions.IncludeCustomModifiers) == DisplayTextOptions.IncludeCustomModifiers)
            {
                foreach (CustomModifierInfo modifier in m_Modifiers)
                {
                    ((IDisplayableItem)modifier).BuildDisplayText(builder, options);
                    builder.Append(' ');
                }
            }
            base.BuildDisplayText(builder, options);
        }
        public CustomModifierInfo[] CustomModifiers
        {
            get { return m_Modifiers; }
        }
        public TypeElement Type
        {
            get { return m_Type; }
        }
        #region Proxy Members
        /// <summary>
        /// Static and shared by every array element; reset it with Clear.
        /// </summary>
        static TypeInfo m_BaseType;

        /// <summary>
        /// Returns a list of interfaces implemented by this type.
        /// </summary>
        /// <returns>An array of ITypeInfo instances. Empty if there are no implememented interfaces.</returns>
        public override ITypeInfo[] GetInterfaces()
        {
            // Reading BaseType first fills m_BaseType, which is why the field is used directly
            // afterwards.
            if (BaseType == null)
                return MemoryHelper.EmptyTypeArray;
            return m_BaseType.GetInterfaces();
        }

        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope is defined as a subclass of a given type.
        /// </summary>
        /// <param name="typeName">The name of the type to compare against.</param>
        /// <returns>True if the supplied type is a subclass of the type represented by this ITypeInfo scope, otherwise false.</returns>
        public override bool IsSubclassOf(string typeName)
        {
            if (BaseType == null)
                return false;
            return m_BaseType.IsSubclassOf(typeName);
        }

        public static void Clear()
        {
            m_BaseType = null;
        }

        /// <summary>
        /// Gets the name of the type represented by this ITypeInfo scope.
        /// </summary>
        public override string Name
        {
            get
            {
                return m_Type.Name + "[]";
            }
        }

        /// <summary>
        /// Gets the name of the namespace in which the type represented by this ITypeInfo scope is defined.
        /// </summary>
        public override string Namespace
        {
            get
            {
                return m_Type.Namespace;
            }
        }

        /// <summary>
        /// Gets the fully-qualified name of the type represented by this ITypeInfo scope. Equivalent to the concatenation of the Namespace and Name properties.
        /// </summary>
        public override string FullName
        {
            get
            {
                // A closed array of an open generic type has no reflection full name, so this
                // returns null.
                if (!IsGenericDefinition && HasGenericParameters)
                    return null;
                return m_Type.FullName + "[]";
            }
        }

        public override string FullyQualifiedName
        {
            get
            {
                if (!IsGenericDefinition && HasGenericParameters)
                    return null;
                // Uses the array element's own Assembly, which this class does not override.
                return FullName + ", " + Assembly.FullName;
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
                if (m_BaseType == null)
                    m_BaseType = Scope.SearchForType("System.Array", "mscorlib");
                return m_BaseType;
            }
        }

        /// <summary>
        /// Gets an array of IClassInfo scopes representing the interfaces implemented by the type represented by this ITypeInfo scope.
        /// </summary>
        public override ITypeInfo[] Interfaces
        {
            get
            {
                if (BaseType == null)
                    return base.Interfaces;
                return m_BaseType.Interfaces;
            }
        }

        /// <summary>
        /// Gets a value representing the visibility of this type scope.
        /// </summary>
        public override Visibility Visibility
        {
            get
            {
                return Visibility.Public;
            }
        }

        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope has an element type (e.g., the type of the objects stored in an array).
        /// </summary>
        public override bool HasElementType
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets an ITypeInfo scope representing the type of the objects stored in an array.
        /// </summary>
        public override ITypeInfo ElementType
        {
            get
            {
                return m_Type;
            }
        }

        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope is an array type.
        /// </summary>
        public override bool IsArray
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope is a class.
        /// </summary>
        public override bool IsClass
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets an array of IFieldInfo scopes, one for each field declared in the type represented by this ITypeInfo scope.
        /// </summary>
        public override IFieldInfo[] Fields
        {
            get
            {
                if (BaseType == null)
                    return base.Fields;
                return m_BaseType.Fields;
            }
        }

        /// <summary>
        /// Gets an array of IMethodInfo scopes, one for each method declared in the type represented by this ITypeInfo scope.
        /// </summary>
        public override IMethodInfo[] Methods
        {
            get
            {
                if (BaseType == null)
                    return base.Methods;
                return m_BaseType.Methods;
            }
        }

        /// <summary>
        /// Gets an array of IPropertyInfo scopes, one for each property declared in the type represented by this ITypeInfo scope.
        /// </summary>
        public override IPropertyInfo[] Properties
        {
            get
            {
                if (BaseType == null)
                    return base.Properties;
                return m_BaseType.Properties;
            }
        }

        /// <summary>
        /// Gets an array of IEventInfo scopes, one for each event declared in the type represented by this ITypeInfo scope.
        /// </summary>
        public override IEventInfo[] Events
        {
            get
            {
                if (BaseType == null)
                    return base.Events;
                return m_BaseType.Events;
            }
        }
        #endregion
        #region Generic Members

        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope has any generic arguments defined.
        /// </summary>
        public override bool HasGenericParameters
        {
            get
            {
                return m_Type.HasGenericParameters;
            }
        }
        #endregion
    }
}
