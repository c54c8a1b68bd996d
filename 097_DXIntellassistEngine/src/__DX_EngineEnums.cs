/*
 * Defines two enums, one with two cycling directions and one with four activation contexts.
 */
using DevExpress.SolriNex.Core;

namespace DX_IntellassistEngine
{
    public enum CycleDirection
    {
        Forward,
        Back
    }

    public enum ActivationType
    {
        InString,
        InComment,
        InCode,
        InWhiteSpace
    }
}
