using System.Text;
using DevExpress.ZenmeRix.MetaData.Signatures;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
	/// <summary>
	/// A property signature: PROPERTY (0x08, with HASTHIS 0x20 for an instance property), the
	/// index parameter count, custom modifiers, the property type, then the index parameters.
	/// </summary>
	internal class PropertySig : SignatureElement, IPropertySignature {
		const uint HASTHIS = 0x20;
		uint m_Flags;
		CustomModifierInfo[] m_Modifiers;
		TypeElement m_Type;
		ParamSig[] m_Parameters;

		public PropertySig(IMetaDataScopeItem owner, SignatureParser parser)
			: base(owner, parser) {
		}
		protected override void Parse(SignatureParser parser) {
			m_Flags = parser.ReadValue();
			uint count = parser.ReadValue();
			m_Modifiers = parser.ReadCustomMods(Owner);
			m_Type = parser.ReadType(Owner);
			m_Parameters = new ParamSig[count];
			for(int i = 0; i < count; i++)
				m_Parameters[i] = new ParamSig(Owner, parser);
		}
		/// <summary>
		/// The type, then the index parameters in brackets: "String[Int32]".
		/// </summary>
		protected override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			((IDisplayableItem)m_Type).BuildDisplayText(builder, options);
			if(m_Parameters.Length == 0)
				return;
			builder.Append('[');
			for(int i = 0; i < m_Parameters.Length; i++) {
				if(i > 0)
					builder.Append(", ");
				((IDisplayableItem)m_Parameters[i]).BuildDisplayText(builder, options);
			}
			builder.Append(']');
		}
		public bool HasThis {
			get { return (m_Flags & HASTHIS) != 0; }
		}
		public ICustomModifier[] Modifiers {
			get { return m_Modifiers; }
		}
		public ITypeInfo Type {
			get { return m_Type; }
		}
		public IParameterSignature[] Parameters {
			get { return m_Parameters; }
		}
	}
}
