/*
 * Common contract for expression nodes that offers type tests by full name, type element, runtime
 * Type, or resolver plus name. It also has a statement flag and resolves the expression to an
 * element.
 */
using DevExpress.SolriNex.Common;
namespace DevExpress.SolriNex.StructuralParser {
    public interface IExpression : IElement {
        bool Is(string fullTypeName);
        bool Is(ITypeElement type);
        bool Is(System.Type type);
        bool Is(ISourceTreeResolver resolver, string fullTypeName);
        bool IsStatement {
            get;
        }
        IElement Resolve(ISourceTreeResolver resolver);
    }
}
