/*
 * Models a pointer type in a signature. TypeWithMods does the parsing, naming and display, and
 * this class adds only the '*' suffix and an IsPointer of true.
 */
namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures
{
    class PtrTypeElement : TypeWithMods
    {
        public PtrTypeElement(IMetaDataScopeItem owner, SignatureParser parser)
            : base(owner, parser)
        {
        }
        protected override char TypeChar
        {
            get { return '*'; }
        }
        public override bool IsPointer
        {
            get
            {
                return true;
            }
        }
    }
}
