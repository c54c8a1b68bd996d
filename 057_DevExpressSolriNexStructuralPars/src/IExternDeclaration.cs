/*
 * Extern declaration element that reports whether it has brackets.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IExternDeclaration : IElement {
        bool HasBrackets {
            get;
        }

    }
}
