/*
 * Decides whether a base qualifier can be dropped from a member access. It resolves the accessed
 * member and reports true only when the enclosing type declares no member with the same signature,
 * so the unqualified name would still reach the inherited member. Members declared in referenced
 * assemblies are never offered.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;

namespace FensaRia
{
    // ------------------------------
    public class RemoveRedundantBaseQualifierHelper : ContentAvailabilityHelperBase
    {
        // ------------------------------
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            IBaseReferenceExpression theThis = element as IBaseReferenceExpression;
            if (theThis == null)
                return false;
            ITypeElement parentType = theThis.ParentType;
            if (parentType == null)
                return false;
            IElement theExpression = theThis.Parent;
            if (theExpression == null)
                return false;
            // The parent expression, such as base.Save(), is resolved to its declaration; an
            // unresolved name fails.
            IElement declaration = theExpression.GetDeclaration(false);
            if (declaration == null)
                return false;
            if (declaration.InReferencedAssembly)
                return false;
            // ------------------------------
            string memberName;
            // Reference expressions use FullSignature so that overloads are told apart; any other
            // expression falls back to its bare Name.
            if (theExpression is IReferenceExpression)
                memberName = (theExpression as IReferenceExpression).FullSignature;
            else
                memberName = theExpression.Name;
            // A match in the enclosing type, such as an override of Save, means that dropping the
            // qualifier would rebind the call to that member, so a match rejects.
            IMemberElement baseType = parentType.FindMember(memberName, false);
            return baseType == null;
        }
    }
}
