/*
 * Marks a lambda as having removable parameter types when it has parameters, none of them is ref
 * or out, and at least one is not an ILambdaImplicitlyTypedParam.
 */
using DevExpress.SolriNex.StructuralParser;

namespace FensaRia
{
    public class RemoveRedundantTypeSpecificationHelper : ContentAvailabilityHelperBase
    {
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            ILambdaExpression lambda = element as ILambdaExpression;
            if (lambda == null)
                return false;

            if (lambda.Parameters.Count == 0)
                return false;

            // For example, (int x) => x sets the flag and returns true, x => x never sets it, and
            // (ref int x) => x returns false at the first ref parameter.
            bool foundExplicitParam = false;
            foreach (IParameterElement param in lambda.Parameters)
            {
                ArgumentDirection paramDirection = param.Direction;
                if (paramDirection == ArgumentDirection.Out || paramDirection == ArgumentDirection.Ref)//ref out params can't be implicitly typed...
                    return false;

                if (!(param is ILambdaImplicitlyTypedParam))
                    foundExplicitParam = true;
            }

            return foundExplicitParam;
        }
    }
}
