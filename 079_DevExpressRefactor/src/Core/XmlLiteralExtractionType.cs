/*
 * Kinds of XML literal piece: node, attribute or text.
 */
namespace DevExpress.Refactor.Core {
	public enum XmlLiteralExtractionType {
		XmlNode,
		XmlAttribute,
		XmlText
	}
}
