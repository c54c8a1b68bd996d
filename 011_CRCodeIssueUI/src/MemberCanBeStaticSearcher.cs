/*
 * Adds a "Member can be static" hint on methods and properties under the scope. Unlike the
 * scope-only searchers, this check hands the content service the result of ea.ResolveScope()
 * together with each member.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using System.Collections;
using System.Collections.Generic;

namespace CR_CodeIssueUI {
	public class MemberCanBeStaticSearcher : BaseCodeIssueSearcher {

		IElementCollection GetIssueElements(ScopeResolveResult resolveResult, IElement scope) {
			IElementCollection result = new IElementCollection();
			if (scope == null) return result;
			
			IEnumerable<IElement> elements = SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(LanguageElementType.Method, LanguageElementType.Property));
			foreach (IElement element in elements) {
				IMemberElement member = element as IMemberElement;
				// The resolve result is passed through unchanged, so the service can use resolved
				// symbol data when it judges the member.
				if (member != null && ParserServices.ContentService.IsAvailable("Member can be static", resolveResult, member))
					result.Add(member);
			}

			return result;
		}

		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			// ResolveScope is called before the collection starts, and its result is used for
			// every member in this pass.
			IElementCollection elements = GetIssueElements(ea.ResolveScope(), ea.Scope);
			foreach (IElement element in elements)
				ea.AddHint(element.FirstNameRange, "Member can be static");
		}

	}
}
