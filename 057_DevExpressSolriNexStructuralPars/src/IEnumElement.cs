/*
 * Member element with attributes that exposes a value expression.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IEnumElement : IMemberElement, IElement, IHasAttributes {
        IExpression ValueExpression {
            get;
        }

    }
}
