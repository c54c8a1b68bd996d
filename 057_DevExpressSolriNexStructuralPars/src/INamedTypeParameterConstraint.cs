/*
 * Named type parameter constraint exposing its type reference.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface INamedTypeParameterConstraint {
        ITypeReferenceExpression TypeReference {
            get;
        }
    }
}
