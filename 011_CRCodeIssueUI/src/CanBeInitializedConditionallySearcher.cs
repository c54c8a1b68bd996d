/*
 * Reports a Refactoring issue, "Can initialize conditionally", for local declarations and
 * assignment statements. The decision goes to ParserServices.ContentService.IsAvailable under that
 * same name, together with the scope resolve result. ElementIsAppropriate accepts every element
 * the type filter admits, so only the availability check filters.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class CanBeInitializedConditionallySearcher : BaseEnumerableCodeIssueSearcher
    {
        protected override ElementTypeFilter GetElementTypeFilter()
        {
            Type[] elementTypes = new Type[] { typeof(ILocalDeclaration), typeof(IAssignmentStatement) };
            return new ElementTypeFilter(elementTypes);
        }

        protected override bool ElementIsAppropriate(IElement element)
        {
            return true;
        }

        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            return ParserServices.ContentService.IsAvailable("Can initialize conditionally", resolveResult, element, false);
        }

        protected override CodeIssueType IssueType
        {
            get
            {
                return CodeIssueType.Refactoring;
            }
        }

        protected override string IssueMessage
        {
            get
            {
                return "Can initialize conditionally";
            }
        }
    }
}
