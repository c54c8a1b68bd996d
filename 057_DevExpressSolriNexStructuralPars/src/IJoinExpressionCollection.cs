/*
 * Non-generic collection of join expressions with position lookup and an indexer.
 */
using System.Collections;
namespace DevExpress.SolriNex.StructuralParser {
    public interface IJoinExpressionCollection : System.Collections.ICollection {
        int IndexOf(IJoinExpression e);
        IJoinExpression this[int index] { get; }
    }
}
