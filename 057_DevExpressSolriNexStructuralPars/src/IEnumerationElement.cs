/*
 * Enumeration type element that exposes its underlying type as a string name.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IEnumerationElement : ITypeElement, IMemberElement, IHasAttributes, IGenericElement, IElement {
        string UnderlyingType {
            get;
        }

    }
}
