/*
 * Marks a method call as the aggregate kind through ElementType. The copy constructor copies a
 * given call's data with default options, and a null argument leaves a blank instance. Clone
 * builds a new instance of this class, so copies stay aggregate calls.
 */
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser {
	public class AggregateMethodCallExpression : MethodCallExpression {
		public AggregateMethodCallExpression() {
		}
		public AggregateMethodCallExpression(MethodCallExpression methodCallExpression) {
			if(methodCallExpression == null)
				return;
			this.CloneDataFrom(methodCallExpression, ElementCloneOptions.Default);
		}
		public override BaseElement Clone(ElementCloneOptions options) {
			AggregateMethodCallExpression callExpr = new AggregateMethodCallExpression();
			callExpr.CloneDataFrom(this, options);
			return callExpr;
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.AggregateMethodCallExpression; }
		}
	}
}
