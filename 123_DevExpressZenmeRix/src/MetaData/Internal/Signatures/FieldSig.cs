/*
 * Holds a parsed field signature. Parse checks the leading FIELD value, reads any custom
 * modifiers, then exactly one type, and these back the IFieldSignature members and the display
 * text.
 */
using System.Text;
using DevExpress.ZenmeRix.MetaData.Signatures;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
	/// <summary>
	/// A field signature: FIELD, custom modifiers, the field's type.
	/// </summary>
	internal class FieldSig : SignatureElement, IFieldSignature {
		CustomModifierInfo[] m_Modifiers;
		TypeElement m_Type;

		public FieldSig(IMetaDataScopeItem owner, SignatureParser parser)
			: base(owner, parser) {
		}
		protected override void Parse(SignatureParser parser) {
			// Any other first value means the blob is not a field signature, so parsing stops with
			// a MetaDataException before anything else is read.
			if(parser.ReadValue() != SignatureParser.FIELD)
				throw new MetaDataException("Not a field signature.");
			m_Modifiers = parser.ReadCustomMods(Owner);
			m_Type = parser.ReadType(Owner);
		}
		protected override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			// Modifiers are shown only with IncludeCustomModifiers, and each is followed by one
			// space that keeps it apart from the type's text.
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
