/*
 * Generic usage in an expression: a generic flag, the type argument references and the type arity.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IGenericExpression {
        bool IsGeneric {
            get;
        }
        ITypeReferenceExpressionCollection TypeArguments {
            get;
        }
        int TypeArity {
            get;
        }

    }
}
