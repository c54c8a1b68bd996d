/*
 * Binary operator expression node with a settable flag marking it as an if operator.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IConditionalTypeCast : IBinaryOperatorExpression, IOperatorExpression, IExpression, IElement {
        bool IsIfOperator {
            get;
            set;
        }

    }
}
