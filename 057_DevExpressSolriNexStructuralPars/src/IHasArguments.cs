/*
 * Argument holder with a call to add an argument, the argument collection and its count.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IHasArguments {
        void AddArgument(Expression arg);
        ExpressionCollection Arguments {
            get;
        }
        int ArgumentsCount {
            get;
        }

    }
}
