/*
 * Adds a "Nested code can be flattened" hint for if statements with at least two code children
 * where ParserServices.ContentService reports that content available. GetIssueElements first
 * collects these candidates from the scope. CheckCodeIssues then computes two ranges per
 * statement: a short hint range at its start and a highlight range reaching past the end of its
 * condition. If statements without a condition get no hint.
 */
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class NestedCodeCanBeFlattenedSearcher : BaseCodeIssueSearcher
    {
        private IElementCollection GetIssueElements(IElement scope)
        {
            IElementCollection issueList = new IElementCollection();
            if (scope == null)
                return issueList;
            IEnumerable<IElement> elementEnum = SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(typeof(IIfStatement)));
            foreach (IElement element in elementEnum)
            {
                IIfStatement ifStmt = element as IIfStatement;
                if ((ifStmt != null) && 
                    (ifStmt.CodeChildren.Count >= 2) && 
                    ParserServices.ContentService.IsAvailable("Nested code can be flattened", ifStmt, false))
                    issueList.Add(ifStmt);
            }
            return issueList;
        }

        public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea)
        {
            IElementCollection issueList = GetIssueElements(ea.Scope);
            foreach (IIfStatement ifStmt in issueList)
            {
                IExpression condition = ifStmt.Condition;
                if (condition != null)
                {
                    SourceRange issueRange;
                    SourceRange hintRange = GetIssueRange(ifStmt, condition, out issueRange);
                    ea.AddHint(hintRange, issueRange, "Nested code can be flattened", null);
                }
            }
        }

        private SourceRange GetIssueRange(IIfStatement element, IExpression condition, out SourceRange highlightRange)
        {
            SourcePoint startPt = element.FirstNameRange.Start;
            SourcePoint endPt = new SourcePoint(startPt.Line, startPt.Offset + 2);
            SourceRange issueRange = new SourceRange(startPt, endPt);
            SourcePoint hlightEndPt = new SourcePoint(condition.FirstNameRange.End.Line, condition.FirstNameRange.End.Offset + 1);
            highlightRange = new SourceRange(startPt, hlightEndPt);            
            return issueRange;
        }
    }
}
