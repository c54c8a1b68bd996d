/*
 * Base for XML parsers of embedded code, with the Language name set to "Xml".
 */
using DevExpress.SolriNex.StructuralParser;

namespace DX_XmlLanguage {
	public abstract class XmlLanguageParserBase : EmbeddedCodeParserBase {
		public XmlLanguageParserBase() {}

		public override string Language {
			get { return "Xml"; }
		}
	}
}
