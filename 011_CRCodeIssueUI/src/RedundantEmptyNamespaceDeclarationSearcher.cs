/*
 * Offers a hint-level issue for a namespace declaration that has no child elements, marking the
 * declaration's first range.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    [CodeIssueProvider]
    public class RedundantEmptyNamespaceDeclarationSearcher : BaseNamespaceCodeIssueSearcher
    {
        protected override bool NamespaceHasIssue(INamespaceElement nsp)
        {
            // Any child element at all clears the issue.
            return nsp.Children.Count == 0;
        }

        protected override TextRange GetIssueRange(IElement element)
        {
            return element.FirstRange;
        }

        /// <summary>
        /// Hint is the severity reported instead of the base default.
        /// </summary>
        protected override CodeIssueType IssueType
        {
            get
            {
                return CodeIssueType.Hint;
            }
        }

        protected override string IssueMessage { get { return "Empty namespace declaration"; } }
    }
}
