/*
 * Accepts method elements whose signature matches a fixed delegate declaration. The checks run in
 * order: parameter lists present, parameter counts equal, SignatureHelper.TypesMatch on the method
 * and the delegate, then SignatureHelper.DelegateParametersMatch on the two parameter lists. The
 * first failure rejects the element. Anything that is not an IMethodElement, including null, is
 * rejected.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
    public class MatchDelegateFilter : ElementFilterBase
    {
        private ISourceTreeResolver _Resolver;
        private IDelegateElement _Delegate;

        public MatchDelegateFilter(ISourceTreeResolver resolver, IDelegateElement delegateDecl)
        {
            if (resolver == null)
                throw new ArgumentNullException("resolver");
            if (delegateDecl == null)
                throw new ArgumentNullException("delegateDecl");

            _Resolver = resolver;
            _Delegate = delegateDecl;
        }

        public override bool Apply(IElement element)
        {
            IMethodElement method = element as IMethodElement;
            if (method == null)
                return false;

            IParameterElementCollection delegateArgs = _Delegate.Parameters;
            IParameterElementCollection methodArgs = method.Parameters;

            if (delegateArgs == null && methodArgs == null)
                return true;

            if (delegateArgs == null || methodArgs == null)
                return false;

            // The counts are compared first, so the helper calls run only for lists of equal
            // length.
            if (delegateArgs.Count != methodArgs.Count)
                return false;
            
            if (!SignatureHelper.TypesMatch(_Resolver, method, _Delegate))
                return false;

            if (!SignatureHelper.DelegateParametersMatch(_Resolver, 
                                                            methodArgs, delegateArgs))
                return false;

            return true;
        }
    }
}
