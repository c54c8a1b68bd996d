/*
 * Holds a function-pointer type from a signature: after skipping the element marker, the parser
 * reads a full method signature owned by this element, exposed as MethodSig.
 */
namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures
{
    class FunctionPtrTypeElement : TypeElement
    {
        SignatureElement m_MethodSig;

        public FunctionPtrTypeElement(IMetaDataScopeItem owner, SignatureParser parser)
            : base(owner, parser)
        {
        }
        protected override void Parse(SignatureParser parser)
        {
            parser.ReadValue();
            m_MethodSig = parser.ReadMethodSig(this);
        }
        public SignatureElement MethodSig
        {
            get { return m_MethodSig; }
        }
    }
}
