/*
 * Reports a constructor initializer as removable only when it targets the base class and passes no
 * arguments, such as ': base()', while ': this()' or ': base(x)' are rejected.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using FensaRia;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.Core;

namespace FensaRia
{
    public class RemoveRedundantBaseConstructorCallHelper : ContentAvailabilityHelperBase
    {
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            IConstructorInitializerElement initializer = element as IConstructorInitializerElement;
            if (initializer == null)
                return false;

            if (initializer.Target != InitializerTarget.Base)
                return false;

            return initializer.Arguments.Count == 0;
        }
    }
}
