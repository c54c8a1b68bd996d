/*
 * Marks an instance creation as invalid when the created type is declared static. A null type is
 * never reported.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    [CodeIssueProvider]
    public class CannotCreateInstanceOfStaticClassSearcher : BaseInstanceCreationCodeIssueSearcher
    {
        protected override bool IsInvalidInstance(ITypeElement type)
        {
            return type != null && type.IsStatic;
        }

        protected override string IssueMessage
        {
            get { return "Cannot create an instance of static class"; }
        }
    }
}
