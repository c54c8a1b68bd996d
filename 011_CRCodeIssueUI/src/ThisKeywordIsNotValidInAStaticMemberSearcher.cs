using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    /// <summary>
    /// Reports a this or Me reference inside a static member. Candidates come from a
    /// ThisReferenceExpression filter, are confirmed as IThisReferenceExpression, and are then
    /// checked against their enclosing member.
    /// </summary>
    public class ThisKeywordIsNotValidInAStaticMemberSearcher : BaseEnumerableCodeIssueSearcher
    {
        protected override ElementTypeFilter GetElementTypeFilter()
        {
            return new ElementTypeFilter(LanguageElementType.ThisReferenceExpression);
        }

        protected override bool ElementIsAppropriate(IElement element)
        {
            return element is IThisReferenceExpression;
        }

        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            IMemberElement parentMember = element.ParentMember;
            // An accessor inside a property defers to the property. In static int P { get { return
            // this.x; } }, the getter's parent P is static, so the reference is reported.
            if (parentMember != null && parentMember.ParentMember is IPropertyElement)
                parentMember = parentMember.ParentMember;
            return parentMember != null && parentMember.IsStatic;
        }
        protected override string IssueMessage
        {
            get
            {
                return "Keyword this/Me is not valid in a static member";
            }
        }
    }
}
