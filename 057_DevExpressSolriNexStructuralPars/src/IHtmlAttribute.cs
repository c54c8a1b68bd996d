/*
 * HTML attribute node that adds an inline expression to XML attribute behavior.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IHtmlAttribute : IXmlAttribute, IXmlNode, IElement {
        IExpression InlineExpression {
            get;
        }

    }
}
