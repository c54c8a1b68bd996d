/*
 * Visitor that gathers every non-null element it is handed into one collection, which is created
 * on first read of Collection and then kept.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public class ElementCollectorVisitor : IElementVisitor {
		IElementCollection _Collection;
		public ElementCollectorVisitor() {
		}
		public void Visit(IElement element) {
			if (element != null)
				Collection.Add(element);
		}
		public IElementCollection Collection {
			get {
				if(_Collection == null)
					_Collection = new IElementCollection();
				return _Collection;
			}
		}
	}
}
