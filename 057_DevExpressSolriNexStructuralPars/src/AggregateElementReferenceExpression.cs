/*
 * Marks an element reference as the aggregate kind through ElementType. The copy constructor takes
 * another reference's data with default clone options, and a null argument leaves a blank
 * instance. Clone creates a new instance of this class, so every copy keeps the aggregate type.
 */
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser {
	public class AggregateElementReferenceExpression : ElementReferenceExpression {
		public AggregateElementReferenceExpression() {
		}
		public AggregateElementReferenceExpression(ElementReferenceExpression elmentReferenceExpression) {
			if(elmentReferenceExpression == null)
				return;
			this.CloneDataFrom(elmentReferenceExpression, ElementCloneOptions.Default);
		}
		public override BaseElement Clone(ElementCloneOptions options) {
			AggregateElementReferenceExpression elementRef = new AggregateElementReferenceExpression();
			elementRef.CloneDataFrom(this, options);
			return elementRef;
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.AggregateElementReferenceExpression; }
		}
	}
}
