using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    [CodeIssueProvider]
    public class CannotInheritFromSpecialValueTypeClassSearcher : BaseTypeInheritorCodeIssueSearcher
    {
        string _SpecialClass;

        /// <summary>
        /// Flags any type whose resolved base class is System.ValueType or derives from it
        /// (System.Enum), and keeps its name for the message; unlike the sealed check, no
        /// class-only filter is applied.
        /// </summary>
        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            ITypeElement classElement = element as ITypeElement;
            ITypeElement primaryAncestor = ResolvePrimaryAncestor(classElement);
            // Null means the ancestor could not be resolved or is absent, so nothing is reported.
            if (primaryAncestor == null)
                return false;
            _SpecialClass = primaryAncestor.FullName;
            return primaryAncestor.Is("System.ValueType");
        }

        protected override TextRange GetIssueRange(IElement element)
        {
            return (element as ITypeElement).PrimaryAncestor.FirstNameRange;
        }

        protected override string IssueMessage { get { return "Cannot inherit from special class '" + _SpecialClass + "'"; } }
    }
}
