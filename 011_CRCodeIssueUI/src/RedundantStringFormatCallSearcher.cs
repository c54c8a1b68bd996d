/*
 * Adds a hint on method calls that the content service reports as redundant String.Format calls.
 * The span starts at the call's receiver and ends at the end of the call's name range.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using System;
using System.Collections;
using System.Collections.Generic;

namespace CR_CodeIssueUI {
	public class RedundantStringFormatCallSearcher : BaseCodeIssueSearcher {

		IElementCollection GetIssueElements(IElement scope) {
			IElementCollection result = new IElementCollection();
			if (scope == null) return result;
			
			// All method call expressions are enumerated, selected by interface type; the service
			// picks out the matching calls.
			IEnumerable<IElement> elements = SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(typeof(IMethodCallExpression)));
			foreach (IElement element in elements) {
				IMethodCallExpression method = element as IMethodCallExpression;
				if (method != null && ParserServices.ContentService.IsAvailable("Redundant String.Format call", method))
					result.Add(method);
			}

			return result;
		}

		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			IElementCollection elements = GetIssueElements(ea.Scope);
			foreach (IMethodCallExpression methodCall in elements) {
				IExpression source = methodCall.Source;
				// When the source is a method reference, its own source is used instead, so the
				// range begins at the receiver. For String.Format(...), the range starts at
				// "String" rather than at "Format".
				if (source is IMethodReferenceExpression) source = ((IMethodReferenceExpression)source).Source;
				SourceRange range = new SourceRange(source.FirstNameRange.Start, methodCall.FirstNameRange.End);
				ea.AddHint(range, "Redundant String.Format call");
			}
		}

	}
}
