/*
 * Delegate declaration, typed and parameterized like a member, exposing its delegate methods as an
 * element collection.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IDelegateElement : ITypeElement, IMemberElement, IHasAttributes, IGenericElement, IElement, IHasType, IWithParameters {
        IElementCollection DelegateMethods {
            get;
        }

    }
}
