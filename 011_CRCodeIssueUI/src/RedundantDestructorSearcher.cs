/*
 * Marks destructors that the content service reports as redundant, showing them as dead code
 * rather than as hints.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using System.Collections;
using System.Collections.Generic;

namespace CR_CodeIssueUI {
	public class RedundantDestructorSearcher : BaseCodeIssueSearcher {

		IElementCollection GetIssueElements(IElement scope) {
			IElementCollection result = new IElementCollection();
			if (scope == null) return result;

			// All methods are enumerated, and the service call below picks out the redundant
			// destructors.
			IEnumerable<IElement> elements = SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(LanguageElementType.Method));
			foreach (IElement element in elements) {
				IMethodElement method = element as IMethodElement;
				if (method != null && ParserServices.ContentService.IsAvailable("Redundant destructor", method))
					result.Add(method);
			}

			return result;
		}

		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			IElementCollection elements = GetIssueElements(ea.Scope);
			foreach (IElement element in elements) {
				// AddDeadCode is used for these, where most searchers here use AddHint.
				ea.AddDeadCode(element.FirstNameRange, "Redundant destructor");
			}
		}

	}
}
