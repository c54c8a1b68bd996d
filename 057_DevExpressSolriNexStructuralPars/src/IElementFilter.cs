/*
 * Per-element filter: Apply decides whether an element matches, and SkipChildren decides whether
 * that element's children are skipped.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IElementFilter {
		bool Apply(IElement element);
		bool SkipChildren(IElement element);
	}
}
