/*
 * Checks object creation expressions by resolving the created type to its declaration and asking
 * IsInvalidInstance about it. When a resolve result is given, the scope's reference-to-declaration
 * mapping is used; otherwise the global source tree resolver is used. A missing type reference or
 * an unresolved type never counts as an issue.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BaseInstanceCreationCodeIssueSearcher : BaseEnumerableCodeIssueSearcher
    {
        protected override ElementTypeFilter GetElementTypeFilter()
        {
            return new ElementTypeFilter(LanguageElementType.ObjectCreationExpression);
        }

        protected override bool ElementIsAppropriate(IElement element)
        {
            return element is IObjectCreationExpression;
        }

        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            // The direct cast throws for anything other than an IObjectCreationExpression, the
            // only kind ElementIsAppropriate accepts.
            IObjectCreationExpression expression = (IObjectCreationExpression)element;
            ITypeReferenceExpression type = expression.ObjectType;
            if (type == null)
                return false;
            ITypeElement decl = null;
            // When a resolve result exists, only the mapping is consulted. A null mapping or a
            // missing entry leaves decl null and yields no issue, without falling back to the
            // resolver.
            if (resolveResult != null)
            {
                ReferenceDeclarationMapping referenceDeclarationMapping = resolveResult.GetReferenceDeclarationMapping();
                if (referenceDeclarationMapping != null)
                    decl = referenceDeclarationMapping[type] as ITypeElement;
            }
            else
            {
                ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
                decl = type.Resolve(resolver) as ITypeElement;
            }
            if (decl == null)
                return false;
            return IsInvalidInstance(decl);
        }

        protected virtual bool IsInvalidInstance(ITypeElement type)
        {
            return false;
        }
    }
}
