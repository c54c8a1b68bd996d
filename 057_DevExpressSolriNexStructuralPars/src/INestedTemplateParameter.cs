/*
 * Template parameter that carries its own collection of parameter elements.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface INestedTemplateParameter : ITemplateParameter, ITypeParameter, IElement {
        IElementCollection Parameters {
            get;
        }
    }
}
