/*
 * Byte-backed unary operators with None at 0; Decrement and Increment are members here, while
 * LiteElementType also has separate decrement and increment expression kinds.
 */
#region Usings

using DevExpress.SolriNex.Common;

#endregion

#region #NameSpace
namespace DevExpress.SolriNex.StructuralParser
{
#region #UnaryOperatorType
	public enum UnaryOperatorType : byte
    {
        None,
        Decrement,
        Increment,
        UnaryNegation,
        UnaryPlus,
        LogicalNot,
        AddressOf,
        OnesComplement,
        PointerDereference,
        TrackingReference
    }
#endregion
}
#endregion
