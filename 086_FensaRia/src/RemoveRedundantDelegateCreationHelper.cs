using DevExpress.SolriNex.StructuralParser;

namespace FensaRia
{
    /// <summary>
    /// A delegate creation is redundant when its one argument names a method and nothing else is
    /// initialized: the method group converts to the delegate by itself.
    /// </summary>
    public class RemoveRedundantDelegateCreationHelper : ContentAvailabilityHelperBase
    {
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            IObjectCreationExpression creation = element as IObjectCreationExpression;
            if (creation == null || creation.ObjectInitializer != null)
                return false;
            if (creation.Arguments == null || creation.Arguments.Count != 1)
                return false;
            IExpression argument = creation.Arguments[0];
            if (argument is IMethodReferenceExpression)
                return true;
            return argument is IElementReferenceExpression && argument.GetDeclaration() is IMethodElement;
        }
    }
}
