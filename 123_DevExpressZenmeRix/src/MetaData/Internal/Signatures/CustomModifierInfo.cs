using System.Text;
using DevExpress.ZenmeRix.MetaData.Signatures;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
	/// <summary>
	/// A custom modifier of a signature: CMOD_REQD or CMOD_OPT and the modifier type's token.
	/// </summary>
	internal class CustomModifierInfo : SignatureElement, ICustomModifier {
		CustomModifierKind m_Kind;
		uint m_Token;

		public CustomModifierInfo(IMetaDataScopeItem owner, SignatureParser parser)
			: base(owner, parser) {
		}
		protected override void Parse(SignatureParser parser) {
			m_Kind = parser.ReadValue() == SignatureParser.ELEMENT_TYPE_CMOD_REQD ? CustomModifierKind.Required : CustomModifierKind.Optional;
			m_Token = parser.ReadToken();
		}
		/// <summary>
		/// "modreq(IsVolatile)", or with FullNames
		/// "modreq(System.Runtime.CompilerServices.IsVolatile)".
		/// </summary>
		protected override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			builder.Append(m_Kind == CustomModifierKind.Required ? "modreq(" : "modopt(");
			builder.Append(Type.GetDisplayText(options));
			builder.Append(')');
		}
		public CustomModifierKind Kind {
			get { return m_Kind; }
		}
		public ITypeInfo Type {
			get { return Scope.Module.GetType(m_Token); }
		}
	}
}
