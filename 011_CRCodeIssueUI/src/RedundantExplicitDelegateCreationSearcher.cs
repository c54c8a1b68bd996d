/*
 * Adds a "Redundant delegate creation" hint on object creation expressions under the scope. The
 * scope is resolved once in CheckCodeIssues, and that result is passed to the content service with
 * each expression.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using System.Collections;
using System.Collections.Generic;

namespace CR_CodeIssueUI {
	public class RedundantExplicitDelegateCreationSearcher : BaseCodeIssueSearcher {

		IElementCollection GetIssueElements(ScopeResolveResult resolveResult, IElement scope) {
			IElementCollection result = new IElementCollection();
			// A null scope returns an empty collection even though the scope was already resolved.
			if (scope == null) return result;

			IEnumerable<IElement> elements = SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(LanguageElementType.ObjectCreationExpression));
			foreach (IElement element in elements) {
				IObjectCreationExpression expression = element as IObjectCreationExpression;
				// The service receives the resolve result, so it can judge the created type using
				// resolved symbol data.
				if (expression != null && ParserServices.ContentService.IsAvailable("Redundant delegate creation", resolveResult, expression))
					result.Add(expression);
			}

			return result;
		}

		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			ScopeResolveResult resolveResult = ea.ResolveScope();
			IElementCollection elements = GetIssueElements(resolveResult, ea.Scope);
			foreach (IElement element in elements)
				ea.AddHint(element.FirstNameRange, "Redundant delegate creation");
		}

	}
}
