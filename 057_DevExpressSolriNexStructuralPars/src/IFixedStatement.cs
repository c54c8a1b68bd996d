/*
 * Fixed statement node exposing its variable declaration initializers.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IFixedStatement : IStatement, IElement {
        IVariableDeclarationStatementCollection Initializers {
            get;
        }

    }
}
