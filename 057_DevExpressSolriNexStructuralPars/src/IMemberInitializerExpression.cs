/*
 * Member initializer expression exposing its value expression.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IMemberInitializerExpression : IExpression, IElement {
        IExpression Value {
            get;
        }

    }
}
