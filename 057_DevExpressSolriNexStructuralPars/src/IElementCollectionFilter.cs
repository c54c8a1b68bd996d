/*
 * Filter whose Apply maps one element collection to another.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IElementCollectionFilter {
		IElementCollection Apply(IElementCollection elements);
	}
}
