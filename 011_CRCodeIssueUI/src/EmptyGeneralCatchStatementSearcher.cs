/*
 * Flags a catch clause that stands alone after its try and contains no code, and reports it at
 * Info severity with the message "Catch block is empty". The overrides give the base searcher a
 * filter, a check and the issue details.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class EmptyGeneralCatchStatementSearcher : BaseCatchStatementCodeIssueSearcher
    {
        /// <summary>
        /// A catch counts only when neither sibling is another catch. So try { } catch { }
        /// qualifies, but each clause of try { } catch (IOException) { } catch { } is skipped.
        /// </summary>
        protected override bool CatchIsAppropriate(ICatchStatement catchStatement)
        {
            IElement previousSibling = catchStatement.PreviousSibling;
            if (previousSibling != null && previousSibling is ICatchStatement)
                return false;
            IElement nextSibling = catchStatement.NextSibling;
            return nextSibling == null || !(nextSibling is ICatchStatement);
        }

        protected override bool CatchHasIssue(ICatchStatement catchStatement)
        {
            return !HasCode(catchStatement, false);
        }

        protected override CodeIssueType IssueType
        {
            get
            {
                return CodeIssueType.Info;
            }
        }

        protected override string IssueMessage
        {
            get
            {
                return "Catch block is empty";
            }
        }
    }
}
