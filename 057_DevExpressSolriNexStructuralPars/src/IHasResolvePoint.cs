/*
 * Element that carries a settable element used as its resolve point.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IHasResolvePoint {
        IElement ResolvePoint { get; set; }
    }
}
