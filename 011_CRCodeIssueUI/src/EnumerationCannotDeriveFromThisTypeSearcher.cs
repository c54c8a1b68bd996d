/*
 * Reports an enumeration whose declared base type resolves to a type outside the eight integral
 * types from System.Byte to System.UInt64. Only enumeration elements are checked.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class EnumerationCannotDeriveFromThisTypeSearcher : BaseTypesCodeIssueSearcher
    {
        protected override bool TypeIsAppropriate(DevExpress.SolriNex.StructuralParser.ITypeElement type)
        {
            return type is IEnumerationElement;
        }

        protected override bool TypeHasIssue(DevExpress.SolriNex.StructuralParser.ITypeElement type)
        {
            ITypeReferenceExpression primaryAncestor = type.PrimaryAncestor;
            // No base type, or one the source tree resolver cannot resolve to a type element,
            // yields no issue, so unresolved names are never flagged.
            if (primaryAncestor == null)
                return false;
            ITypeElement primaryAncestorType = primaryAncestor.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            if (primaryAncestorType == null)
                return false;
            string primaryAncestorTypeName = primaryAncestorType.FullName;
            // Compares full names, so an ancestor resolving to System.String fails every
            // comparison and is reported, while one resolving to System.Int32 passes.
            return primaryAncestorTypeName != "System.Byte" && 
                   primaryAncestorTypeName != "System.SByte" && 
                   primaryAncestorTypeName != "System.Int16" && 
                   primaryAncestorTypeName != "System.UInt16" && 
                   primaryAncestorTypeName != "System.Int32" && 
                   primaryAncestorTypeName != "System.UInt32" && 
                   primaryAncestorTypeName != "System.Int64" && 
                   primaryAncestorTypeName != "System.UInt64";
        }

        protected override string IssueMessage
        {
            get
            {
                return "Enumeration cannot derive from this type";
            }
        }
    }
}
