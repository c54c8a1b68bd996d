/*
 * Enumeration of when the target picker is shown, including skipping it for a single location.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using Refactor_Parallel;

namespace Refactor_Parallel
{
    public enum ShowWaitTargetPicker
    {
        AlwaysShow,
        NeverShow,
        NotShowWhenOneLocation
    }
}
