/*
 * Foreach loop node exposing its loop variable declaration, the iterated expression and a next
 * expression.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IForEachStatement : IConditionalStatement, IStatement, IElement {
        IVariableDeclarationStatement LoopVariable {
            get;
        }
        IExpression Expression {
            get;
        }
        IExpression NextExpression {
            get;
        }

    }
}
