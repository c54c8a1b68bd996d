/*
 * Reports a generic type whose base type resolves to a type matching Is("System.Attribute"), with
 * the message "Generic class cannot derive from Attribute".
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;


namespace CR_CodeIssueUI
{
    public class GenericTypeCannotDeriveFromAttributeSearcher : BaseTypesCodeIssueSearcher
    {
        protected override bool TypeIsAppropriate(DevExpress.SolriNex.StructuralParser.ITypeElement type)
        {
            return type.IsGeneric;
        }

        protected override bool TypeHasIssue(DevExpress.SolriNex.StructuralParser.ITypeElement type)
        {
            ITypeReferenceExpression primaryAncestor = type.PrimaryAncestor;
            // A missing or unresolvable base type gives no issue. Only the primary ancestor is
            // examined, and secondary ancestors are ignored.
            if (primaryAncestor == null)
                return false;
            
            ITypeElement primaryAncestorType = primaryAncestor.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            if (primaryAncestorType == null)
                return false;
            return primaryAncestorType.Is("System.Attribute");
        }

        protected override string IssueMessage
        {
            get
            {
                return "Generic class cannot derive from Attribute";
            }
        }
    }
}
