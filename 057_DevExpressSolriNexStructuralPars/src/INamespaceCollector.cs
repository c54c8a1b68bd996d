/*
 * Namespace collector with add and remove calls and a step that resolves the added namespaces.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface INamespaceCollector {
        void AddNamespace(Namespace aNamespace);
        void RemoveNamespace(Namespace aNamespace);
        void ResolveAddedNamespaces();
    }
}
