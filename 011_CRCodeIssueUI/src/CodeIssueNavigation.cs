/*
 * Finds the next or previous code issue relative to the caret, optionally filtered by a predicate,
 * and moves the caret to an issue. The overloads chain down: the parameterless forms use
 * CodeIssuePredicates.AllIssues, and the predicate-only forms pass a null start, which the full
 * forms then resolve from the caret position.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI {
	public class CodeIssueNavigation {

		#region GetNextIssue
		public CodeIssue GetNextIssue() {
			return GetNextIssue(CodeIssuePredicates.AllIssues);
		}
		/// <summary>
		/// Returns the next CodeIssue.
		/// </summary>
		public CodeIssue GetNextIssue(Predicate<CodeIssue> predicate) {
			return GetNextIssue(null, predicate);
		}
		/// <summary>
		/// Returns the next CodeIssue.
		/// </summary>
		public CodeIssue GetNextIssue(CodeIssue start, Predicate<CodeIssue> predicate) {
			// With no start, the search begins at the last matching issue at the caret; failing
			// that, the first issue after the caret is returned directly when it matches, and
			// otherwise the search continues from it.
			if (start == null) {
				start = SolriNex.Issues.GetLastIssueAtCaret(predicate);
				if (start == null) {
					start = SolriNex.Issues.GetIssueAfter(SolriNex.Caret.SourcePoint);
					if (predicate != null && start != null && predicate(start)) return start;
				}
			}
			return SolriNex.Issues.GetNextIssue(start, predicate);
		}
		#endregion

		#region GetPreviousIssue
		public CodeIssue GetPreviousIssue() {
			return GetPreviousIssue(CodeIssuePredicates.AllIssues);
		}
		/// <summary>
		/// Returns the previous CodeIssue.
		/// </summary>
		public CodeIssue GetPreviousIssue(Predicate<CodeIssue> predicate) {
			return GetPreviousIssue(null, predicate);
		}
		/// <summary>
		/// Returns the previous CodeIssue.
		/// </summary>
		public CodeIssue GetPreviousIssue(CodeIssue start, Predicate<CodeIssue> predicate) {
			// Mirrors GetNextIssue: first matching issue at the caret, else the issue before the
			// caret, returned directly if it matches.
			if (start == null) {
				start = SolriNex.Issues.GetFirstIssueAtCaret(predicate);
				if (start == null) {
					start = SolriNex.Issues.GetIssueBefore(SolriNex.Caret.SourcePoint);
					if (predicate != null && start != null && predicate(start)) return start;
				}
			}
			return SolriNex.Issues.GetPreviousIssue(start, predicate);
		}
		#endregion

		/// <summary>
		/// A null issue or no active view does nothing; the caret is moved before the hint is shown
		/// because the hint is placed at the caret.
		/// </summary>
		public static void NavigateToIssue(CodeIssue issue) {
			if (issue == null) return;
			TextView textView = SolriNex.TextViews.Active;
			if (textView == null) return;
			SourcePoint issuePoint = issue.Range.Start;
			textView.Caret.MoveTo(issuePoint);
			textView.MakeVisible(issuePoint);
			CodeFixShowPlugin.ShowCodeFixHintAtCaret();
		}
	}
}
