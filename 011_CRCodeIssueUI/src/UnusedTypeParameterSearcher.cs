/*
 * Configures the unused-element search for type parameters: ITypeParameter is the only declaration
 * kind, only type parameters are checked, and the scope searched for uses is chosen per parameter.
 */
using System;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace CR_CodeIssueUI
{
    public class UnusedTypeParameterSearcher : UnusedElementIssueSearcher
    {
        /// <summary>
        /// A method's type parameter is searched within that method, otherwise within its declaring
        /// type; any other declaration keeps the given scope.
        /// </summary>
        protected override IElement GetSearchScope(IElement scope, IElement declaration)
        {
            ITypeParameter parameter = declaration as ITypeParameter;
            if (parameter == null)
            {
                return scope;
            }
            IMethodElement method = parameter.ParentMethod;
            if (method != null)
            {
                return method;
            }
            return parameter.ParentType;
        }

        protected override Type[] GetDeclarationTypes()
        {
            return new Type[] { typeof(ITypeParameter) };
        }

        protected override bool CanCheckUnusedDeclaration(IElement declaration)
        {
            if (declaration == null)
            {
                return false;
            }
            return declaration is ITypeParameter;
        }

        protected override string IssueName
        {
            get
            {
                return "Unused type parameter";
            }
        }
    }
}
