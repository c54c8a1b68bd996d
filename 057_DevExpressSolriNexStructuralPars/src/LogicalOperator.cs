/*
 * Byte-backed logical operators with None at 0; the short-circuit forms are members apart from And
 * and Or.
 */
#region Usings

using DevExpress.SolriNex.Common;

#endregion

#region #NameSpace
namespace DevExpress.SolriNex.StructuralParser
{
#region #LogicalOperator
    public enum LogicalOperator : byte
    {
        None,
        And,
        Or,
        ShortCircuitAnd,
        ShortCircuitOr,
        ExclusiveOr
    }
#endregion
}
#endregion
