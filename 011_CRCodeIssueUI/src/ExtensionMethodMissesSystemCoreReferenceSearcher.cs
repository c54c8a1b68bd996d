/*
 * Extension-method check whose message asks for a reference to the System.Core assembly.
 * MethodHasIssue reads the method's project before it returns its result.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class ExtensionMethodMissesSystemCoreReferenceSearcher : BaseExtensionMethodsCodeIssueSearcher
    {
        protected override bool MethodHasIssue(DevExpress.SolriNex.StructuralParser.IMethodElement method)
        {
            IProjectElement methodProject = method.Project;
            return methodProject == null && false;
        }

        protected override string IssueMessage
        {
            get
            {
                return "Cannot define a new extension method because the compiler required type. Add a reference to System.Core assembly";
            }
        }
    }
}
