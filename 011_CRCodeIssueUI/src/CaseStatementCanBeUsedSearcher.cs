/*
 * Reports if statements that the content service says could be rewritten as a case statement, as
 * editor hints. GetIssueElements walks every If element under the scope and keeps those the
 * service accepts. CheckCodeIssues then adds one hint for each kept statement whose condition is
 * not null, taking the highlight span from GetIssueRange.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using System.Collections;
using System.Collections.Generic;

namespace CR_CodeIssueUI {
	public class CaseStatementCanBeUsedSearcher : BaseCodeIssueSearcher {

		IElementCollection GetIssueElements(IElement scope) {
			IElementCollection result = new IElementCollection();
			// A null scope gives an empty collection, so CheckCodeIssues adds no hints.
			if (scope == null) return result;

			IEnumerable<IElement> elements = SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(LanguageElementType.If));
			foreach (IElement element in elements) {
				IIfStatement statement = element as IIfStatement;
				// The decision itself is made by ParserServices.ContentService.IsAvailable, keyed
				// by the issue text; this loop only narrows the candidates to if statements.
				if (statement != null && ParserServices.ContentService.IsAvailable("Case statement can be used", statement))
					result.Add(statement);
			}

			return result;
		}

		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			IElementCollection elements = GetIssueElements(ea.Scope);
			foreach (IIfStatement element in elements) {
				IExpression condition = element.Condition;
				if (condition != null) {
					SourceRange highlightRange;
					// Only the out value is used here; the hint is anchored on the statement's own
					// FirstNameRange.
					GetIssueRange(element, condition, out highlightRange);
					ea.AddHint(element.FirstNameRange, highlightRange, "Case statement can be used", null);
				}
			}
		}

		/// <summary>
		/// Returns a two-character range over the keyword, so a keyword starting at offset 8 gives
		/// 8 to 10. The out highlight runs from that same start to one column past the end of the
		/// condition's name range.
		/// </summary>
		SourceRange GetIssueRange(IIfStatement element, IExpression condition, out SourceRange highlightRange) {
			SourcePoint start = element.FirstNameRange.Start;
			SourcePoint end = new SourcePoint(start.Line, start.Offset + 2);  // "if".Length
			SourceRange result = new SourceRange(start, end);

			SourcePoint expressionEnd = new SourcePoint(condition.FirstNameRange.End.Line, condition.FirstNameRange.End.Offset + 1);
			highlightRange = new SourceRange(start, expressionEnd);
			return result;
		}

	}
}
