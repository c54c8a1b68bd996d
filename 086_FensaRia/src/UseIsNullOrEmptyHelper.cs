/*
 * Declares a content availability check whose IsAvailable answers false for every element and
 * resolve result.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;

namespace FensaRia
{
    //------------------------------
    public class UseIsNullOrEmptyHelper : ContentAvailabilityHelperBase
    {
        //------------------------------
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            return false;
        }
    }
}
