/*
 * Enumeration of the ways a method call can be passed as a parameter.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Parallel
{
    public enum MethodAsParameterType
    {
        UseDelegateAlways,
        UseDelegateWhenNeeded,
        UseMethodReference,
    }
}
