/*
 * Elaborated type declaration exposing its ElaboratedKind and an associated expression, alongside
 * the usual type and member contracts.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IElaboratedTypeElement : ITypeElement, IMemberElement, IHasAttributes, IGenericElement, IElement {
        ElaboratedKind ElaboratedKind {
            get;
        }
        IExpression Expression {
            get;
        }

    }
}
