/*
 * Reports an instance constructor without parameters declared in a struct.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class StructCannotContainParameterlessConstructor : BaseMembersCodeIssueSearcher
    {
        protected override bool MemberIsAppropriate(DevExpress.SolriNex.StructuralParser.IMemberElement member)
        {
            // Only constructors whose parent type is a struct pass this filter.
            if (!ElementFilters.IsConstructor(member))
                return false;
            if (!(member.ParentType is IStructElement))
                return false;
            return true;
        }

        protected override bool MemberHasIssue(DevExpress.SolriNex.StructuralParser.IMemberElement member)
        {
            // A member that is not an IMethodElement gives no issue. Static constructors are
            // excluded because C# requires them to be parameterless. struct S { S() { } } is
            // reported, but S(int x) is not.
            IMethodElement method = member as IMethodElement;
            if (method == null)
                return false;
            return method.Parameters.Count == 0 && !method.IsStatic;
        }

        protected override string IssueMessage
        {
            get
            {
                return "Struct cannot contain parameterless constructor";
            }
        }
    }
}
