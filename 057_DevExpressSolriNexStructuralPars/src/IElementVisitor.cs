/*
 * Visitor contract with a single Visit callback that takes an element.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IElementVisitor {
		void Visit(IElement element);
	}
}
