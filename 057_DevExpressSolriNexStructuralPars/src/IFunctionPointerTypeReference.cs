/*
 * Function pointer type reference exposing its parameter elements, the parameter count and the
 * return type reference, on top of general type-reference behavior.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IFunctionPointerTypeReference : ITypeReferenceExpression, IReferenceExpression, IExpression, IElement, IGenericExpression, IWithSource {
        IElementCollection Parameters {
            get;
        }
        int ParametersCount {
            get;
        }
        ITypeReferenceExpression ReturnType {
            get;
        }

    }
}
