/*
 * Non-generic collection of namespace elements with position lookup and an indexer.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface INamespaceElementCollection : System.Collections.ICollection {
        int IndexOf(INamespaceElement e);
        INamespaceElement this[int index] { get; }
    }
}
