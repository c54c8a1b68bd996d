/*
 * Method group member exposing the member elements it groups.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IMethodGroupElement : IMemberElement, IElement, IHasAttributes {
        IMemberElementCollection Elements {
            get;
        }
    }
}
