/*
 * Flags variable declarations whose declared type reduces to an element type that resolves to a
 * static type. GetElementType takes that element type from the declaration, and GetVariableType
 * resolves it through the scope's reference-to-declaration mapping or by direct lookup.
 * GetIssueRange points at the element type's name, so the marker sits on the type rather than on
 * the variable.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    [CodeIssueProvider]
    public class CannotDeclareVariableOfStaticTypeSearcher : BaseVariablesCodeIssueSearcher
    {
        /// <summary>
        /// Declarations without a type are skipped before any resolution is attempted.
        /// </summary>
        protected override bool VariableIsAppropriate(IVariableDeclarationStatement variable)
        {
            return variable.Type != null;
        }

        protected override bool VariableHasIssue(ScopeResolveResult resolveResult, IVariableDeclarationStatement variable)
        {
            // A null result, whether the type is unresolved or not a type declaration, means no
            // issue.
            ITypeElement elementType = GetVariableType(resolveResult, variable);

            if (elementType == null)
                return false;
            return elementType != null && elementType.IsStatic;
        }

        /// <summary>
        /// Returns null for a null variable or a missing element type.
        /// </summary>
        ITypeElement GetVariableType(ScopeResolveResult resolveResult, IVariableDeclarationStatement variable)
        {
            if (variable == null)
                return null;
            ITypeReferenceExpression elementType = GetElementType(variable);
            if (elementType == null)
                return null;
            ITypeElement declaration = null;
            // The mapping from resolveResult is used whenever one is passed; only a null
            // resolveResult falls back to GetDeclaration(false). A mapping that is absent or holds
            // no type entry yields null.
            if (resolveResult != null)
            {
                ReferenceDeclarationMapping refDeclMapping = resolveResult.GetReferenceDeclarationMapping();
                if (refDeclMapping != null)
                    declaration = refDeclMapping[elementType] as ITypeElement;
            }
            else
                declaration = elementType.GetDeclaration(false) as ITypeElement;
            return declaration;
        }

        /// <summary>
        /// The reference returned by GetElementType, not the declared type itself, is what gets
        /// resolved and highlighted.
        /// </summary>
        ITypeReferenceExpression GetElementType(IVariableDeclarationStatement variable)
        {
            if (variable == null)
                return null;
            ITypeReferenceExpression type = variable.Type;
            if (type == null)
                return null;
            return type.GetElementType();
        }

        /// <summary>
        /// Recomputes the element type from the element, so it does not depend on state from
        /// VariableHasIssue.
        /// </summary>
        protected override TextRange GetIssueRange(IElement element)
        {
            IVariableDeclarationStatement variable = element as IVariableDeclarationStatement;
            // Elements that are not variable declarations, or that lack a type, get
            // TextRange.Empty.
            if (variable == null)
                return TextRange.Empty;
            ITypeReferenceExpression elementType = GetElementType(variable);
            if (elementType == null)
                return TextRange.Empty;
            return elementType.FirstNameRange;
        }

        protected override string IssueMessage { get { return "Cannot declare variable of static type"; } }
    }
}
