using System.Text;
using DevExpress.ZenmeRix.MetaData.Signatures;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
	/// <summary>
	/// A parameter or return type of a method or property signature: custom modifiers, then the
	/// type (by-ref, TYPEDBYREF or VOID included).
	/// </summary>
	internal class ParamSig : SignatureElement, IParameterSignature, IReturnTypeSignature {
		CustomModifierInfo[] m_Modifiers;
		TypeElement m_Type;

		public ParamSig(IMetaDataScopeItem owner, SignatureParser parser)
			: base(owner, parser) {
		}
		protected override void Parse(SignatureParser parser) {
			m_Modifiers = parser.ReadCustomMods(Owner);
			m_Type = parser.ReadType(Owner);
		}
		protected override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			if((options & DisplayTextOptions.IncludeCustomModifiers) == DisplayTextOptions.IncludeCustomModifiers) {
				foreach(CustomModifierInfo modifier in m_Modifiers) {
					((IDisplayableItem)modifier).BuildDisplayText(builder, options);
					builder.Append(' ');
				}
			}
			((IDisplayableItem)m_Type).BuildDisplayText(builder, options);
		}
		public ICustomModifier[] Modifiers {
			get { return m_Modifiers; }
		}
		public ITypeInfo Type {
			get { return m_Type; }
		}
	}
}
