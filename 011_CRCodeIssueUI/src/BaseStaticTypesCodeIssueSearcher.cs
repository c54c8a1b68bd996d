/*
 * Restricts the type searcher to static types; subclasses override TypeHasIssue to decide which
 * are flagged.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BaseStaticTypesCodeIssueSearcher : BaseTypesCodeIssueSearcher
    {
        protected override bool TypeIsAppropriate(ITypeElement type)
        {
            return type.IsStatic;
        }
    }
}
