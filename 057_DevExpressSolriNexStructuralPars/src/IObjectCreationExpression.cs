/*
 * Object creation expression exposing the created type reference, an object initializer and the
 * argument expressions.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IObjectCreationExpression : IExpression, IElement {
        ITypeReferenceExpression ObjectType {
            get;
        }
        IObjectInitializerExpression ObjectInitializer {
            get;
        }
        IExpressionCollection Arguments {
            get;
        }

    }
}
