/*
 * Models a by-reference type in a signature. TypeWithMods does the parsing, naming and display,
 * and this class adds only the '&' suffix and an IsByRef of true.
 */
namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures
{
    class ByRefType : TypeWithMods
    {
        public ByRefType(IMetaDataScopeItem owner, SignatureParser parser)
            : base(owner, parser)
        {
        }
        protected override char TypeChar
        {
            get { return '&'; }
        }
        public override bool IsByRef
        {
            get
            {
                return true;
            }
        }
    }
}
