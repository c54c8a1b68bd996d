/*
 * Element that exposes the source range of its parentheses.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IHasParens {
        SourceRange ParensRange {
            get;
        }
    }
}
