/*
 * Generic element contract: its type parameters, generic and activated-generic flags, and a
 * GenericTemplate element.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IGenericElement : IElement {
        ITypeParameterCollection TypeParameters { get; }
        bool IsGeneric { get; }
        bool IsActivatedGeneric { get; }
        IGenericElement GenericTemplate { get; }
    }
}
