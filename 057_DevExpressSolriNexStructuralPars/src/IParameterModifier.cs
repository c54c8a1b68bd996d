/*
 * Element modifier that can also replace a parameter's type reference.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IParameterModifier : IElementModifier {
        void SetType(ITypeReferenceExpression type);
    }
}
