/*
 * Represents a reference to a generic parameter of a type, stored as an index and resolved lazily
 * by asking the parent type for its argument at that index.
 */
using System;

using DevExpress.ZenmeRix.MetaData.Internal.Info;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures
{
    class GenericVarTypeElement : TypeInfoProxyElement
    {
        uint m_Index;

        public GenericVarTypeElement(IMetaDataScopeItem owner, SignatureParser parser)
            : base(owner, parser)
        {
        }
        protected override ITypeInfo GetRealType()
        {
            // A parent that is not an IGenericResolver makes this cast throw, and the index is not
            // range-checked here.
            return ((IGenericResolver)GetParentType()).GetGenericArgument(Index);
        }
        protected override void Parse(SignatureParser parser)
        {
            parser.ReadValue();
            m_Index = parser.ReadValue();
        }
        public int Index
        {
            get { return (int)m_Index; }
        }
        #region Generic Members

        public override int GenericParameterIndex
        {
            get
            {
                return this.Index;
            }
        }

        #endregion
    }
}
