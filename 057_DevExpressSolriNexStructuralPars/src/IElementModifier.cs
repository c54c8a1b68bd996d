/*
 * Mutation hooks for an element: set its parent, swap one child for another, or mark it as a fake
 * node.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IElementModifier {
		void SetParent(IElement parent);
		void ReplaceChild(IElement oldNode, IElement newNode);
		void SetFakeNode(bool isFakeNode);
	}
}
