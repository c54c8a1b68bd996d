/*
 * Flags a base reference expression whose enclosing member is static. When the enclosing member
 * belongs to a property, the property's own static flag decides instead.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    [CodeIssueProvider]
    public class BaseKeywordIsNotValidInAStaticMemberSearcher : BaseEnumerableCodeIssueSearcher
    {
        protected override ElementTypeFilter GetElementTypeFilter()
        {
            return new ElementTypeFilter(LanguageElementType.BaseReferenceExpression);
        }

        protected override bool ElementIsAppropriate(IElement element)
        {
            return element is IBaseReferenceExpression;
        }

        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            IMemberElement parentMember = element.ParentMember;
            // If the enclosing member's own parent member is a property, as with an accessor, the
            // property replaces it for the static test.
            if (parentMember != null && parentMember.ParentMember is IPropertyElement)
                parentMember = parentMember.ParentMember;
            // A base reference with no enclosing member is never reported.
            return parentMember != null && parentMember.IsStatic;
        }

        protected override string IssueMessage
        {
            get { return "Keyword \"base\" is not valid in a static member"; }
        }
    }
}
