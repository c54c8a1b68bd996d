/*
 * Parses one local-variable entry of a signature: custom modifiers first, then any pinned markers,
 * then the type, which goes through the by-ref reader when the next value is the by-ref marker.
 * BuildDisplayText writes the modifiers, the pinned keyword and the type in that same order.
 */
using System.Text;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures
{
    class LocalVarElement : SignatureElement
    {
        CustomModifierInfo[] m_Modifiers;
        bool m_Pinned = false;
        TypeElement m_Type;

        public LocalVarElement(IMetaDataScopeItem owner, SignatureParser parser)
            : base(owner, parser)
        {
        }
        protected override void Parse(SignatureParser parser)
        {
            m_Modifiers = parser.ReadCustomMods(Owner);
            // PeekValue looks ahead without consuming, so the loop can test for the pinned marker
            // before reading it.
            uint nextElement = parser.PeekValue();
            // Several pinned markers in a row are all consumed; the flag simply stays true.
            while (nextElement == SignatureParser.ELEMENT_TYPE_PINNED)
            {
                parser.ReadValue();
                m_Pinned = true;
                nextElement = parser.PeekValue();
            }
            // After the pinned markers comes the type, by-ref or any other.
            if (nextElement != SignatureParser.ELEMENT_TYPE_BYREF)
                m_Type = parser.ReadType(Owner);
            else
                m_Type = parser.ReadByRefType(Owner);
        }
        protected override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options)
        {
            // Modifiers are written only when the options ask for them, each followed by a space.
            if ((options & DisplayTextOptions.IncludeCustomModifiers) == DisplayTextOptions.IncludeCustomModifiers)
            {
                foreach (CustomModifierInfo modifier in m_Modifiers)
                {
                    ((IDisplayableItem)modifier).BuildDisplayText(builder, options);
                    builder.Append(' ');
                }
            }
            if (m_Pinned)
                builder.Append("pinned ");
            ((IDisplayableItem)m_Type).BuildDisplayText(builder, options);
        }
        public CustomModifierInfo[] Modifiers
        {
            get { return m_Modifiers; }
        }
        public bool Pinned
        {
            get { return m_Pinned; }
        }
        public TypeElement Type
        {
            get { return m_Type; }
        }
    }
}
