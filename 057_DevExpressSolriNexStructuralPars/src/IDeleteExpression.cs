/*
 * Delete expression node that exposes one inner expression.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IDeleteExpression : IExpression, IElement {
        IExpression Expression {
            get;
        }

    }
}
