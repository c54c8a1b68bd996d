/*
 * Represents a built-in primitive type in a signature. Parse keeps the element-type value itself,
 * and GetRealType maps it to a System type name, looks that name up in mscorlib and caches the
 * result in a static Hashtable shared by all instances until Clear empties it.
 */
using System;
using System.Collections;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures
{
    class PrimitiveTypeElement : TypeInfoProxyElement
    {
        static Hashtable _Infos = new Hashtable();

        uint m_ElementType;

        public PrimitiveTypeElement(IMetaDataScopeItem owner, SignatureParser parser)
            : base(owner, parser)
        {
        }
        string GetTypeFullName()
        {
            switch (m_ElementType)
            {
                case SignatureParser.ELEMENT_TYPE_BOOLEAN:
                    return "System.Boolean";
                case SignatureParser.ELEMENT_TYPE_CHAR:
                    return "System.Char";
                case SignatureParser.ELEMENT_TYPE_I1:
                    return "System.SByte";
                case SignatureParser.ELEMENT_TYPE_U1:
                    return "System.Byte";
                case SignatureParser.ELEMENT_TYPE_I2:
                    return "System.Int16";
                case SignatureParser.ELEMENT_TYPE_U2:
                    return "System.UInt16";
                case SignatureParser.ELEMENT_TYPE_I4:
                    return "System.Int32";
                case SignatureParser.ELEMENT_TYPE_U4:
                    return "System.UInt32";
                case SignatureParser.ELEMENT_TYPE_I8:
                    return "System.Int64";
                case SignatureParser.ELEMENT_TYPE_U8:
                    return "System.UInt64";
                case SignatureParser.ELEMENT_TYPE_R4:
                    return "System.Single";
                case SignatureParser.ELEMENT_TYPE_R8:
                    return "System.Double";
                case SignatureParser.ELEMENT_TYPE_I:
                    return "System.IntPtr";
                case SignatureParser.ELEMENT_TYPE_U:
                    return "System.UIntPtr";
                // Any other value gives null, which GetRealType turns into an
                // InvalidOperationException.
                default:
                    return null;
            }
        }
        protected override ITypeInfo GetRealType()
        {
            string typeName = GetTypeFullName();
            if (typeName == null)
                throw new InvalidOperationException("Invalid primitive element type");

            object info = _Infos[typeName];
            // A null result from the search is stored too, but reads back as null, so a failed
            // lookup is retried on the next call.
            if (info == null)
            {
                info = Scope.SearchForType(typeName, "mscorlib");
                _Infos[typeName] = info;
            }
            // The as-cast yields null if the stored object is not an ITypeInfo.
            return info as ITypeInfo;
        }
        protected override void Parse(SignatureParser parser)
        {
            // Unlike the other elements, the marker is not skipped: it is the data, read and kept
            // as the element type.
            m_ElementType = parser.ReadValue();
        }
        public static void Clear()
        {
            _Infos.Clear();
        }
    }
}
