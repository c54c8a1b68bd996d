using System;
using System.Text;

using DevExpress.ZenmeRix.MetaData.Internal.Info;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures
{
    /// <summary>
    /// A generic instantiation: the open generic type followed by its argument types, as read from
    /// the signature.
    /// </summary>
    class GenericInstanceTypeElement : TypeInfoProxyElement
    {
        TypeElement m_GenericType;
        TypeElement[] m_GenericArguments;

        public GenericInstanceTypeElement(IMetaDataScopeItem owner, SignatureParser parser)
            : base(owner, parser)
        {
        }
        /// <summary>
        /// Builds C#-style text such as "List&lt;Int32&gt;" instead of the metadata name "List`1".
        /// </summary>
        protected override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options)
        {
            if (IsGeneric)
            {
                // With QualifyNames, the assembly goes in brackets before the name.
                if ((options & DisplayTextOptions.QualifyNames) == DisplayTextOptions.QualifyNames)
                {
                    builder.Append('[');
                    ((IDisplayableItem)Assembly).BuildDisplayText(builder, options);
                    builder.Append(']');
                }
                string sName;
                if ((options & DisplayTextOptions.FullNames) == DisplayTextOptions.FullNames)
                    sName = RealType.FullName;
                else
                    sName = Name;
                // This strips the arity suffix. For example, "Dictionary`2" becomes "Dictionary".
                // The check index > 0 leaves a name that starts with the backtick unchanged.
                int index = sName.LastIndexOf('`');
                if (index > 0)
                    sName = sName.Substring(0, index);
                builder.Append(sName);
                builder.Append('<');
                if (m_GenericArguments.Length > 0)
                    ((IDisplayableItem)m_GenericArguments[0]).BuildDisplayText(builder, options);
                if (m_GenericArguments.Length > 1)
                {
                    for (int i = 1; i < m_GenericArguments.Length; i++)
                    {
                        builder.Append(',');
                        ((IDisplayableItem)m_GenericArguments[i]).BuildDisplayText(builder, options);
                    }
                }
                builder.Append('>');
            }
            else
                base.BuildDisplayText(builder, options);
        }
        /// <summary>
        /// The generic definition itself acts as the real type, so the proxied members describe the
        /// open type, not this instance.
        /// </summary>
        protected override ITypeInfo GetRealType()
        {
            return m_GenericType;
        }
        /// <summary>
        /// Order follows the signature layout: element tag, then the generic type, then the
        /// argument count, then that many argument types.
        /// </summary>
        protected override void Parse(SignatureParser parser)
        {
            parser.ReadValue();
            m_GenericType = parser.ReadType(Owner);
            uint arguments = parser.ReadValue();
            m_GenericArguments = new TypeElement[arguments];
            for (int i = 0; i < arguments; i++)
                m_GenericArguments[i] = parser.ReadType(Owner);
        }
        internal TypeElement GenericType
        {
            get { return m_GenericType; }
        }
        /// <summary>
        /// Produces a reflection-style name. For example,
        /// "NS.Pair`2[[System.Int32],[System.String]]", with ", " plus the assembly name added when
        /// fullyQualified. A generic parameter argument is written by its bare name without
        /// brackets.
        /// </summary>
        string GetName(bool fullyQualified)
        {
            StringBuilder builder = MemoryHelper.RequestStringBuilder();
            try
            {
                builder.Append(RealType.FullName);
                // A definition prints just the open type's full name, with no argument list.
                if (!IsGenericDefinition)
                {
                    builder.Append('[');
                    for (int i = 0; i < m_GenericArguments.Length; i++)
                    {
                        if (i > 0)
                            builder.Append(',');
                        TypeElement genericArgument = m_GenericArguments[i];
                        if (genericArgument.IsGenericParameter)
                            builder.Append(genericArgument.Name);
                        else
                            builder.AppendFormat("[{0}]", fullyQualified ? genericArgument.FullyQualifiedName : genericArgument.FullName);
                    }
                    builder.Append(']');
                }
                if (fullyQualified)
                {
                    builder.Append(", ");
                    builder.Append(RealType.Assembly.FullName);
                }
                return builder.ToString();
            }
            finally
            {
                MemoryHelper.ReleaseStringBuilder(builder);
            }
        }
        #region Generic Members

        public override string FullName
        {
            get
            {
                return GetName(false);
            }
        }
        public override string FullyQualifiedName
        {
            get
            {
                return GetName(true);
            }
        }

        /// <summary>
        /// Gets a scope representing the definition of this generic type or method, or null if this scope does not represent an instance of a generic type or method.
        /// </summary>
        public override ITypeInfo GenericDefinition
        {
            get
            {
                return m_GenericType;
            }
        }

        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope is a generic type or definition.
        /// </summary>
        public override bool IsGeneric
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns true if this generic type is a definition. A generic definition does not specify specific types for generic parameters.
        /// </summary>
        public override bool IsGenericDefinition
        {
            get
            {
                // This counts as a definition only when every argument is the parent's own type
                // parameter in order. For example, an owner with two parameters and arguments !0,
                // !1 gives true, while !1, !0 gives false.
                ITypeInfo parent = this.GetParentType();
                // TypeSpecInfo wrappers are unwrapped until the owning type is reached.
                while (parent is TypeSpecInfo)
                {
                    parent = ((TypeSpecInfo)parent).Owner;
                }
                if (parent == null)
                    return false;
                if (parent.GenericArguments.Length != m_GenericArguments.Length)
                    return false;
                for (int i = 0; i < m_GenericArguments.Length; i++)
                {
                    if (!(m_GenericArguments[i] is GenericVarTypeElement) ||
                         ((GenericVarTypeElement)m_GenericArguments[i]).Index != i)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Returns true if the type represented by this ITypeInfo scope has any generic arguments defined.
        /// </summary>
        public override bool HasGenericParameters
        {
            get
            {
                // This is true if any argument still contains an open generic parameter, at any
                // depth.
                foreach (ITypeInfo info in m_GenericArguments)
                {
                    if (info.HasGenericParameters)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns a list of generic arguments defined for this type, or an empty array if none are defined. A generic may produced by resolving a generic parameter (e.g., the type of a method's parameter) or when this type conforms to the definition of a generic type.
        /// </summary>
        public override ITypeInfo[] GenericArguments
        {
            get
            {
                return m_GenericArguments;
            }
        }
        #endregion
    }
}
