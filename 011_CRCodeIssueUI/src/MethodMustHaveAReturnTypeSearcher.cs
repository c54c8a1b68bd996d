/*
 * Reports a method marked as a constructor whose name does not match its declaring type's name. A
 * null parent type gives no issue.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class MethodMustHaveAReturnTypeSearcher : BaseMethodsCodeIssueSearcher
    {
        protected override bool MethodIsAppropriate(DevExpress.SolriNex.StructuralParser.IMethodElement method)
        {
            return method.IsConstructor;
        }

        protected override bool MethodHasIssue(DevExpress.SolriNex.StructuralParser.IMethodElement method)
        {
            ITypeElement parentType = method.ParentType;
            if (parentType == null)
                return false;
            // In Basic, constructors are named New, so that name is exempt. Otherwise class Foo
            // with a constructor-flagged Bar() is reported, and the name comparison uses
            // IsCaseSensitive(method).
            if (ParserServices.LanguageService.IsBasic && method.Name == "New")
                return false;
            return !SourceModelUtils.NamesMatch(parentType.Name, method.Name, IsCaseSensitive(method));
        }

        protected override string IssueMessage
        {
            get
            {
                return "Method must have a return type";
            }
        }
    }
}
