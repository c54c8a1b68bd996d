/*
 * Settable qualifier expression; this interface extends IHasSource.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IHasQualifier : IHasSource {
        Expression Qualifier { get; set; }
	}
}
