/*
 * Adds hints on if statements that the content service says could become a ternary expression.
 * GetIssueElements collects the accepted statements. CheckCodeIssues then takes both a hint range
 * and a highlight range from GetIssueRange for each statement whose condition is not null.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using System.Collections;
using System.Collections.Generic;

namespace CR_CodeIssueUI {
	public class TernaryExpressionCanBeUsedSearcher : BaseCodeIssueSearcher {

		IElementCollection GetIssueElements(IElement scope) {
			IElementCollection result = new IElementCollection();
			// A null scope yields an empty collection and no hints.
			if (scope == null) return result;

			// Candidates are selected by the IIfStatement interface type; the service call decides
			// which ones qualify.
			IEnumerable<IElement> elements = SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(typeof(IIfStatement)));
			foreach (IElement element in elements) {
				IIfStatement statement = element as IIfStatement;
				if (statement != null && ParserServices.ContentService.IsAvailable("Ternary expression can be used", statement))
					result.Add(statement);
			}

			return result;
		}

		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			IElementCollection elements = GetIssueElements(ea.Scope);
			foreach (IIfStatement element in elements) {
				IExpression condition = element.Condition;
				// Statements with a null condition are skipped, since GetIssueRange reads the
				// condition's name range.
				if (condition != null) {
					SourceRange highlightRange;
					SourceRange range = GetIssueRange(element, condition, out highlightRange);
					// Both ranges are used here: the hint sits on the keyword and the highlight
					// reaches past the condition.
					ea.AddHint(range, highlightRange, "Ternary expression can be used", null);
				}
			}
		}

		/// <summary>
		/// Returns the keyword range, two characters long, so a start at offset 4 gives 4 to 6. The
		/// out highlight ends one column past the end of the condition's name range, on the line
		/// where the condition ends.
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
