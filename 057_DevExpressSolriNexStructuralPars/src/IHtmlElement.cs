/*
 * HTML element node exposing its attributes as an HTML attribute collection.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IHtmlElement : IXmlElement, IXmlNode, IElement {
        IHtmlAttributeCollection Attributes {
            get;
        }

    }
}
