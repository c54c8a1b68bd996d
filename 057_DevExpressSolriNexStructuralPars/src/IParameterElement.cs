/*
 * Parameter element exposing its ArgumentDirection and its optional and param-array flags. Through
 * IParameterModifier it can also have its type set.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IParameterElement : IHasType, ILocalDeclaration, IElement, IParameterModifier, IElementModifier {
        ArgumentDirection Direction {
            get;
        }
        bool IsOptional {
            get;
        }
        bool IsParamArray {
            get;
        }

    }
}
