using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.Refactor.MethodCallReplacement.QualifiedExpressions {
	/// <summary>
	/// The parts of a qualified expression such as a.b.Foo(...).
	/// </summary>
	public class QualifiedExpressionHelper {
		private QualifiedExpressionHelper() {
		}

		private static Expression GetQualifier(LanguageElement element) {
			if (element is MethodCall)
				return ((MethodCall)element).Qualifier;
			if (element is MethodCallExpression)
				return ((MethodCallExpression)element).Qualifier;
			if (element is ReferenceExpressionBase)
				return ((ReferenceExpressionBase)element).Qualifier;
			return null;
		}
		/// <summary>
		/// The leftmost element of the chain that element is reached through: a for a.b.Foo(),
		/// the reference to Foo for Foo(). Null when element has no qualifier.
		/// </summary>
		public static LanguageElement GetStartElement(LanguageElement element) {
			Expression start = GetQualifier(element);
			if (start == null)
				return null;
			Expression qualifier = GetQualifier(start);
			while (qualifier != null) {
				start = qualifier;
				qualifier = GetQualifier(start);
			}
			return start;
		}
	}
}
