/*
 * Adds a hint on each property under the scope that the content service says could be
 * auto-implemented. GetIssueElements filters on Property elements, and CheckCodeIssues marks each
 * accepted property at its name range.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using System.Collections;
using System.Collections.Generic;

namespace CR_CodeIssueUI {
	public class PropertyCanBeAutoImplementedSearcher : BaseCodeIssueSearcher {

		IElementCollection GetIssueElements(IElement scope) {
			IElementCollection result = new IElementCollection();
			// A null scope gives an empty result, so no hints are added.
			if (scope == null) return result;
			
			IEnumerable<IElement> elements = SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(LanguageElementType.Property));
			foreach (IElement element in elements) {
				IPropertyElement property = element as IPropertyElement;
				// Failed casts are skipped; the service, keyed by the issue text, makes the actual
				// decision.
				if (property != null && ParserServices.ContentService.IsAvailable("Property can be auto-implemented", property))
					result.Add(property);
			}

			return result;
		}

		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			IElementCollection elements = GetIssueElements(ea.Scope);
			foreach (IElement element in elements) {
				ea.AddHint(element.FirstNameRange, "Property can be auto-implemented");
			}
		}

	}
}
