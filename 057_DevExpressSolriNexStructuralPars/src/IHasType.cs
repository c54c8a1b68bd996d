/*
 * Typed element contract with the same four Is overloads as expressions, plus its type reference.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IHasType {
        bool Is(string fullTypeName);
        bool Is(ITypeElement type);
        bool Is(System.Type type);
        bool Is(ISourceTreeResolver resolver, string fullTypeName);
        ITypeReferenceExpression Type {
            get;
        }

    }
}
