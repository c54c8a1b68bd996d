/*
 * Internal contract for adding a CommonParameter to whatever implements it.
 */
namespace DevExpress.SolriNex.StructuralParser {
    internal interface IParameterSetter {
        void AddParameter(CommonParameter parameter);
    }
}
