using DevExpress.ZenmeRix.MetaData.Internal.Rows;
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	/// <summary>
	/// A TypeSpec row: the type its signature describes, such as a generic instance or an array.
	/// Owner is the type that uses it; the signature's !0, !1 are that type's generic parameters.
	/// </summary>
	internal class TypeSpecInfo : TypeProxyInfo {
		MetaDataTypeSpecRow m_Row;
		TypeElement m_Type;
		ITypeInfo m_Owner;

		public TypeSpecInfo(MetaDataScope scope, uint token, ModuleInfo module)
			: base(scope, token, module) {
			m_Row = (MetaDataTypeSpecRow)Scope.FindRowByToken(token);
		}

		internal ITypeInfo Owner {
			get { return m_Owner; }
			set { m_Owner = value; }
		}
		internal TypeElement Type {
			get {
				if(m_Type == null) {
					SignatureParser parser = SignatureParser.New(m_Row.Blob);
					m_Type = parser.ReadType(this);
					SignatureParser.Release(parser);
				}
				return m_Type;
			}
		}
		protected override ITypeInfo Target {
			get { return Type; }
		}
		public override ITypeInfo GetGenericArgument(int index) {
			IGenericResolver resolver = m_Owner as IGenericResolver;
			return resolver == null ? null : resolver.GetGenericArgument(index);
		}
	}
}
