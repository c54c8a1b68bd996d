/*
 * Reference expression to an element that also reports whether it is modified.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IElementReferenceExpression : IReferenceExpression, IExpression, IElement, IGenericExpression, IWithSource {
		bool IsModified { get; }
	}
}
