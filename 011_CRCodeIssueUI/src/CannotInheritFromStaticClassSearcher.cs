/*
 * Flags a class whose resolved primary ancestor is a static class. Non-class types are skipped, as
 * are classes without a resolvable ancestor.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    [CodeIssueProvider]
    public class CannotInheritFromStaticClassSearcher : BaseTypeInheritorCodeIssueSearcher
    {
        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            ITypeElement classElement = element as ITypeElement;
            // The check is limited to class elements; other type declarations return false.
            if (!(classElement is IClassElement))
                return false;
            ITypeElement primaryAncestor = ResolvePrimaryAncestor(classElement);
            if (primaryAncestor == null)
                return false;
            return primaryAncestor.IsStatic;
        }

        protected override TextRange GetIssueRange(IElement element)
        {
            // Places the marker on the base type name in the declaration header.
            return (element as ITypeElement).PrimaryAncestor.FirstNameRange;
        }

        protected override string IssueMessage { get { return "Cannot inherit from static class"; } }
    }
}
