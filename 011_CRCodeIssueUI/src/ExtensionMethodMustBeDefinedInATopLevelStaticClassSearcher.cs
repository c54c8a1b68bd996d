/*
 * Reports an extension method whose declaring type is nested inside another type. A null parent
 * type gives no issue.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class ExtensionMethodMustBeDefinedInATopLevelStaticClassSearcher : BaseExtensionMethodsCodeIssueSearcher
    {
        protected override bool MethodHasIssue(DevExpress.SolriNex.StructuralParser.IMethodElement method)
        {
            // For class Outer { static class Ext { ... } }, Ext is nested, so its extension
            // methods are reported.
            ITypeElement parentType = method.ParentType;
            return parentType != null && parentType.IsNestedType;
        }

        protected override string IssueMessage
        {
            get
            {
                return "Extension method must be defined in a top level static class";
            }
        }
    }
}
