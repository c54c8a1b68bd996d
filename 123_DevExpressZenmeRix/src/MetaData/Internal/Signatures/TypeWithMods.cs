/*
 * Serves as the base for signature types that wrap another type and mark it with a one-character
 * suffix supplied by the subclass. Parse skips the marker, reads the custom modifiers, then reads
 * the wrapped type, allowing void there. Names append TypeChar to the wrapped type's name, and the
 * element-type and generic queries forward to the wrapped type.
 */
using System;
using System.Text;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures
{
    abstract class TypeWithMods : TypeElement
    {
        CustomModifierInfo[] m_Modifiers;
        TypeElement m_Type;

        protected abstract char TypeChar { get; }

        public TypeWithMods(IMetaDataScopeItem owner, SignatureParser parser)
            : base(owner, parser)
        {
        }
        protected override void Parse(SignatureParser parser)
        {
            parser.ReadValue();
            m_Modifiers = parser.ReadCustomMods(Owner);
            // Peeking first routes void to ReadVoid and anything else to ReadType.
            uint value = parser.PeekValue();
            if (value == SignatureParser.ELEMENT_TYPE_VOID)
                m_Type = parser.ReadVoid(Owner);
            else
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
        public override string Name
        {
            get
            {
                // Example: a wrapped type named Int32 with TypeChar '&' gives Int32&.
                return Type.Name + TypeChar;
            }
        }
        public override bool IsArray
        {
            get
            {
                // IsArray and BaseType fall back to the base only when no wrapped type was read,
                // while Name and Namespace assume that one exists.
                if (Type != null)
                    return Type.IsArray;
                return base.IsArray;
            }
        }
        public override ITypeInfo BaseType
        {
            get
            {
                if (Type != null)
                    return Type.BaseType;
                return base.BaseType;
            }
        }
        public override string Namespace
        {
            get
            {
                return m_Type.Namespace;
            }
        }

        public override string FullName
        {
            get
            {
                // A wrapped type that still has open generic parameters, outside a generic
                // definition, has no full name, so null is returned.
                if (!IsGenericDefinition && HasGenericParameters)
                    return null;

                return m_Type.FullName + TypeChar;
            }
        }
        public override string FullyQualifiedName
        {
            get
            {
                if (!IsGenericDefinition && HasGenericParameters)
                    return null;
                // Example: System.Int32* followed by a comma, a space and the assembly's full
                // name.
                return FullName + ", " + Assembly.FullName;
            }
        }
        public override bool HasElementType
        {
            get { return true; }
        }
        /// <summary>
        /// The wrapped type is the element type, so a pointer to Int32 reports Int32.
        /// </summary>
        public override ITypeInfo ElementType
        {
            get { return m_Type; }
        }
        public override bool IsGenericParameter
        {
            get { return m_Type.IsGenericParameter; }
        }
        public override bool HasGenericParameters
        {
            get { return m_Type.HasGenericParameters; }
        }
    }
}
