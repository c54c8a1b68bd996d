/*
 * Draws code issues with a painter in fixed passes, so that issues of one kind are drawn after
 * those of another. IssuePaintProcessor walks the issue sequence four times and draws only the
 * issues matching one predicate on each walk. Non-errors come before errors, and within each group
 * single-line issues come before multi-line ones. IssueBackgroundPaintProcessor uses two passes:
 * non-errors, then errors.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI {
    public class IssuePaintProcessor {
        /// <summary>
        /// The sequence is enumerated once per call, so DrawIssues needs a sequence that can be
        /// iterated several times.
        /// </summary>
        protected void DrawIssuesWithCondition(IssuePainterBase painter, IEnumerable<CodeIssue> issues, IssuePaintCheck condition) {
            foreach(CodeIssue issue in issues) {
                if (condition(issue))
                    painter.DrawIssue(issue);
            }
        }


        /// <summary>
        /// Every predicate returns false for a null issue, so null entries are never drawn.
        /// </summary>
        protected bool IsError(CodeIssue issue) {
            return issue != null && issue.Type == CodeIssueType.Error;
        }

        protected bool IsNotError(CodeIssue issue) {
            return issue != null && issue.Type != CodeIssueType.Error;
        }

        /// <summary>
        /// A range whose LineCount is 0 or 1 counts as single-line.
        /// </summary>
        protected bool IsSingleLine(CodeIssue issue) {
            return issue != null && issue.Range.LineCount <= 1;
        }

        protected bool IsNotSingleLine(CodeIssue issue) {
            return issue != null && issue.Range.LineCount > 1;
        }

        protected bool IsNotErrorAndIsSingleLine(CodeIssue issue) {
            return IsNotError(issue) && IsSingleLine(issue);
        }
        protected bool IsNotErrorAndIsNotSingleLine(CodeIssue issue) {
            return IsNotError(issue) && IsNotSingleLine(issue);
        }

        protected bool IsErrorIsSingleLine(CodeIssue issue) {
            return IsError(issue) && IsSingleLine(issue);
        }
        protected bool IsErrorIsNotSingleLine(CodeIssue issue) {
            return IsError(issue) && IsNotSingleLine(issue);
        }

        public virtual void DrawIssues(IssuePainterBase painter, IEnumerable<CodeIssue> issues) {
            if(issues == null)
                return;

            DrawIssuesWithCondition(painter, issues, new IssuePaintCheck(IsNotErrorAndIsSingleLine));
            DrawIssuesWithCondition(painter, issues, new IssuePaintCheck(IsNotErrorAndIsNotSingleLine));
            DrawIssuesWithCondition(painter, issues, new IssuePaintCheck(IsErrorIsSingleLine));
            DrawIssuesWithCondition(painter, issues, new IssuePaintCheck(IsErrorIsNotSingleLine));
        }
    }

    public class IssueBackgroundPaintProcessor : IssuePaintProcessor {
        /// <summary>
        /// Ignores line count, so errors are drawn after every non-error regardless of how many
        /// lines they span.
        /// </summary>
        public override void DrawIssues(IssuePainterBase painter, IEnumerable<CodeIssue> issues) {
            if (issues == null)
                return;

            DrawIssuesWithCondition(painter, issues, new IssuePaintCheck(IsNotError));
            DrawIssuesWithCondition(painter, issues, new IssuePaintCheck(IsError));
        }
    }
}
