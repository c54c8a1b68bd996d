/*
 * Element that exposes its attribute element collection.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IHasAttributes {
		IAttributeElementCollection Attributes { get; }
	}
}
