/*
 * Event member exposing its add, remove and raise accessors as method elements, together with an
 * initializer expression.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IEventElement : IMemberElement, IElement, IHasAttributes, IHasType, IWithParameters {
        IMethodElement AddMethod {
            get;
        }
        IMethodElement RemoveMethod {
            get;
        }
        IMethodElement RaiseMethod {
            get;
        }
        IExpression Initializer {
            get;
        }

    }
}
