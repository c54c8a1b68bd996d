/*
 * Offers conversion of an anonymous method to a lambda only when the element is an anonymous
 * method that is not already a lambda and the version is VS2008 or later; the resolve result is
 * ignored.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Common;
namespace FensaRia {
    public class ConvertToLambdaExpressionHelper : ContentAvailabilityHelperBase {
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element) {
            IAnonymousMethodExpression am = element as IAnonymousMethodExpression;
            if (am == null)
                return false;
            if (am is ILambdaExpression)
                return false;
            if (ParserServices.VSSettingsService.VersionLessThan(DevExpress.SolriNex.Core.VisualStudioVersion.VS2008))
                return false;
            return true;
        }
    }
}
