/*
 * Flags a call named format, compared case-insensitively, on a source named string, but only when
 * the call has exactly one argument. For example, string.Format("abc") qualifies, while
 * string.Format("{0}", x) has two arguments and does not.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace FensaRia
{
    public class RemoveRedundantStringFormatHelper : ContentAvailabilityHelperBase
    {
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            IMethodCallExpression methodCallExp = element as IMethodCallExpression;
            if (methodCallExp == null)
                return false;

            if (methodCallExp.Name.ToLower() != "format")
                return false;

            IExpression source = methodCallExp.Source;
            // When the call's source is a method reference, that reference's own Source holds the
            // qualifier whose name is tested.
            if (source is IMethodReferenceExpression)
                source = ((IMethodReferenceExpression)source).Source;
            if (source == null)
                return false;

            if (source.Name.ToLower() != "string")
                return false;

            return methodCallExp.Arguments.Count == 1;
        }
    }
}
