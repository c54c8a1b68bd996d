/*
 * Adds a hint on each anonymous method expression under the scope that the content service says
 * could become a lambda. GetIssueElements collects the matching expressions, and CheckCodeIssues
 * marks each one at its FirstNameRange.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using System;
using System.Collections;
using System.Collections.Generic;

namespace CR_CodeIssueUI {
	public class DelegateCanBeReplacedWithLambdaSearcher : BaseCodeIssueSearcher {

		IElementCollection GetIssueElements(IElement scope) {
			IElementCollection result = new IElementCollection();
			// A null scope yields an empty collection and no hints.
			if (scope == null) return result;

			IEnumerable<IElement> elements = SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(LanguageElementType.AnonymousMethodExpression));
			foreach (IElement element in elements) {
				IAnonymousMethodExpression expression = element as IAnonymousMethodExpression;
				// Elements that fail the cast are skipped; the content service, keyed by the issue
				// text, decides for the rest.
				if (expression != null && ParserServices.ContentService.IsAvailable("Delegate can be replaced with lambda expression", expression))
					result.Add(expression);
			}

			return result;
		}

		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			IElementCollection elements = GetIssueElements(ea.Scope);
			foreach (IElement element in elements) {
				ea.AddHint(element.FirstNameRange, "Delegate can be replaced with lambda expression");
			}
		}

	}
}
