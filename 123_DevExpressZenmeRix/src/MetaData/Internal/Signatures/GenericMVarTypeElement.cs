/*
 * Represents a reference to a generic parameter of a method, stored as an index and resolved
 * lazily against the owning method's generic arguments. Parse reads only the marker and the index,
 * and GetRealType checks that the owner is a generic method with enough arguments before indexing
 * into them.
 */
using System;

using DevExpress.ZenmeRix.MetaData.Internal.Info;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures
{
    class GenericMVarTypeElement : TypeInfoProxyElement
    {
        uint m_Index;

        public GenericMVarTypeElement(IMetaDataScopeItem owner, SignatureParser parser)
            : base(owner, parser)
        {
        }
        protected override ITypeInfo GetRealType()
        {
            // The owner itself must be the method; any other owner throws instead of giving null.
            IMethodInfo methodInfo = Owner as IMethodInfo;
            if (methodInfo == null)
                throw new InvalidOperationException("Could not locate parent method of this generic parameter reference");
            if (!methodInfo.IsGeneric)
                throw new InvalidOperationException("Signature contains generic parameter reference(s) but the parent method is not generic.");
            if (!methodInfo.HasGenericParameters)
                throw new InvalidOperationException("Signature contains generic parameter reference(s) but the parent method does not define any.");
            // Example: index 2 against two arguments throws, since only indexes 0 and 1 exist.
            if (m_Index >= methodInfo.GenericArguments.Length)
                throw new IndexOutOfRangeException("Signature contains a generic parameter reference whose index is not defined by its parent method.");
            return methodInfo.GenericArguments[m_Index];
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
