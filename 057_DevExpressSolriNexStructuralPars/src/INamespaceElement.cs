/*
 * Namespace element exposing its nested namespaces and the types it contains.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface INamespaceElement : IElement {
        INamespaceElementCollection Namespaces {
            get;
        }
        ITypeElementCollection Types {
            get;
        }

    }
}
