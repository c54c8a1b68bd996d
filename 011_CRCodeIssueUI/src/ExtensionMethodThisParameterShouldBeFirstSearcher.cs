/*
 * Reports a method in which a parameter after the first is an extension-method ('this') parameter.
 * MemberIsAppropriate admits only methods, and MemberHasIssue scans their parameter lists.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class ExtensionMethodThisParameterShouldBeFirstSearcher : BaseMembersCodeIssueSearcher
    {
        protected override bool MemberIsAppropriate(DevExpress.SolriNex.StructuralParser.IMemberElement member)
        {
            return member is IMethodElement;
        }

        protected override bool MemberHasIssue(DevExpress.SolriNex.StructuralParser.IMemberElement member)
        {
            // This cast matches the filter in MemberIsAppropriate, which accepts only
            // IMethodElement members. A non-method here would throw InvalidCastException.
            IMethodElement method = (IMethodElement)member;
            IParameterElementCollection parameters = method.Parameters;
            if (parameters == null || parameters.Count == 0)
                return false;
            // Index 0 is skipped because 'this' belongs there. For M(int a, this string s), index
            // 1 is the extension parameter, so the method is reported.
            for (int index = 1; index < parameters.Count; ++index)
            {
                if (parameters[index] is IExtensionMethodParam)
                    return true;
            }
            return false;
        }

        protected override string IssueMessage
        {
            get
            {
                return "Parameter modifier 'this' should be the first parameter of extension method";
            }
        }
    }
}
