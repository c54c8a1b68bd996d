/*
 * Stands for System.Object in a signature. The type is looked up in mscorlib and kept in a static
 * field shared by all instances, so later lookups are skipped until Clear resets it.
 */
using System;

using DevExpress.ZenmeRix.MetaData.Internal.Info;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures
{
    class ObjectTypeElement : TypeInfoProxyElement
    {
        static TypeInfo _RealType;

        public ObjectTypeElement(IMetaDataScopeItem owner, SignatureParser parser)
            : base(owner, parser)
        {
        }
        protected override ITypeInfo GetRealType()
        {
            if (_RealType == null)
                _RealType = Scope.SearchForType("System.Object", "mscorlib");
            return _RealType;
        }
        protected override void Parse(SignatureParser parser)
        {
            // Only the element marker is consumed; nothing else follows it.
            parser.ReadValue();
        }
        public static void Clear()
        {
            _RealType = null;
        }
    }
}
