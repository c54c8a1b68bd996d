/*
 * Reads a class type from a signature as a metadata token and resolves it lazily through the
 * scope's module, so the inherited proxy members forward to the type found there.
 */
namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures
{
    class ClassTypeElement : TypeInfoProxyElement
    {
        uint m_Token;

        public ClassTypeElement(IMetaDataScopeItem owner, SignatureParser parser)
            : base(owner, parser)
        {
        }
        protected override ITypeInfo GetRealType()
        {
            return Scope.Module.GetType(m_Token);
        }
        protected override void Parse(SignatureParser parser)
        {
            // Skips the element-type marker so the token that follows it can be read.
            parser.ReadValue();
            m_Token = parser.ReadToken();
        }
        public uint Token
        {
            get { return m_Token; }
        }
    }
}
