/*
 * Element exposing its parameters as a LanguageElementCollection, plus their count.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IHasParameters {
        LanguageElementCollection Parameters {
            get;
        }
        int ParameterCount {
            get;
        }
    }
}
