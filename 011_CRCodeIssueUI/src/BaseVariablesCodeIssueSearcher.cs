/*
 * Base for searchers that inspect variable declaration statements. It filters elements by the
 * IVariableDeclarationStatement interface, casts each one, and calls the virtual hooks. Unlike the
 * other typed bases, it also passes the scope resolve result to VariableHasIssue so derived
 * classes can resolve type references.
 */
using System.ComponentModel;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BaseVariablesCodeIssueSearcher : BaseEnumerableCodeIssueSearcher
    {
        protected override ElementTypeFilter GetElementTypeFilter()
        {
            // Filters by interface type rather than by one LanguageElementType value.
            return new ElementTypeFilter(typeof(IVariableDeclarationStatement));
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override bool ElementIsAppropriate(IElement element)
        {
            IVariableDeclarationStatement varDecl = element as IVariableDeclarationStatement;
            if (varDecl == null)
                return false;

            return VariableIsAppropriate(varDecl);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            // The resolve result is forwarded unchanged, and the safe cast yields null for other
            // element kinds.
            return VariableHasIssue(resolveResult, element as IVariableDeclarationStatement);
        }

        /// <summary>
        /// The defaults accept every declaration and report no issue.
        /// </summary>
        protected virtual bool VariableIsAppropriate(IVariableDeclarationStatement variable)
        {
            return true;
        }

        protected virtual bool VariableHasIssue(ScopeResolveResult resolveResult, IVariableDeclarationStatement variable)
        {
            return false;
        }
    }
}
