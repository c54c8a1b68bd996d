/*
 * Byte-backed comparison operators with None at 0 for no operator; Like and the strict equality
 * pair sit after the six usual comparisons.
 */
#region Usings

using DevExpress.SolriNex.Common;

#endregion

#region #NameSpace
namespace DevExpress.SolriNex.StructuralParser
{
#region #RelationalOperator
    public enum RelationalOperator : byte
    {
        None,
        Equality,
        Inequality,
        LessThan,
        GreaterThan,
        LessOrEqual,
        GreaterOrEqual,
        Like,
        StrictEquality,
        StrictInequality
    }
#endregion
}
#endregion
