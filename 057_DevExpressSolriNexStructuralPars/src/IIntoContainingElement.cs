/*
 * Container with a call to add an into-element and the IntoElements collection.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IIntoContainingElement {
		void AddIntoElement(LanguageElement element);
		LanguageElementCollection IntoElements { get; }
	}
}
