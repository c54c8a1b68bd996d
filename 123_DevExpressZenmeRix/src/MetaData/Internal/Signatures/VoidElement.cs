/*
 * Stands for System.Void in a signature. The type is looked up in mscorlib and kept in a static
 * field shared by all instances, so later lookups are skipped until Clear resets it.
 */
using System;

using DevExpress.ZenmeRix.MetaData.Internal.Info;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures
{
    class VoidElement : TypeInfoProxyElement
    {
        static ITypeInfo _Info;

        public VoidElement(IMetaDataScopeItem owner, SignatureParser parser)
            : base(owner, parser)
        {
        }
        protected override ITypeInfo GetRealType()
        {
            if (_Info == null)
                _Info = Scope.SearchForType("System.Void", "mscorlib");
            return _Info;
        }
        protected override void Parse(SignatureParser parser)
        {
            // Only the element marker is consumed; nothing else follows it.
            parser.ReadValue();
        }
        public static void Clear()
        {
            _Info = null;
        }
    }
}
