/*
 * Flags a finally block that contains a break or return. FinallyHasIssue scans the block's
 * Children and CodeChildren for those element types and stores the first match's name range in a
 * field. GetIssueRange returns that field, so it reflects the block checked last, and CleanUp
 * resets it.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    [CodeIssueProvider]
    public class ControlCannotLeaveTheBodyOfAFinallyClauseSearcher : BaseFinallyStatementCodeIssueSearcher
    {
        /// <summary>
        /// Set only when a match is found, and returned as is by GetIssueRange.
        /// </summary>
        TextRange _IssueRange;

        /// <summary>
        /// Checks the types in the order given and, for each type, Children before CodeChildren.
        /// The first hit ends the search, so when a block holds both, the break is reported rather
        /// than the return.
        /// </summary>
        bool ContainsElementOfType(IElement element, params LanguageElementType[] types)
        {
            IElementCollection children = element.Children, codeChildren = element.CodeChildren;
            foreach (LanguageElementType type in types)
            {
                if (ContainsElementOfType(children, type) || ContainsElementOfType(codeChildren, type))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only the collection's own items are examined; nested statements are not searched.
        /// </summary>
        bool ContainsElementOfType(IElementCollection coll, LanguageElementType type)
        {
            foreach (IElement element in (NodeList)coll)
            {
                if (element.ElementType == type)
                {
                    // Records the match so GetIssueRange can return it.
                    _IssueRange = element.FirstNameRange;
                    return true;
                }
            }
            return false;
        }

        protected override bool FinallyHasIssue(IFinallyStatement finallySt)
        {
            return ContainsElementOfType(finallySt, LanguageElementType.Break, LanguageElementType.Return);
        }

        protected override TextRange GetIssueRange(IElement element)
        {
            return _IssueRange;
        }

        protected override string IssueMessage { get { return "Control cannot leave the body of a finally clause"; } }

        /// <summary>
        /// Resets to TextRange.Empty rather than null, since TextRange is used as a value here.
        /// </summary>
        protected override void CleanUp()
        {
            _IssueRange = TextRange.Empty;
        }
    }
}
