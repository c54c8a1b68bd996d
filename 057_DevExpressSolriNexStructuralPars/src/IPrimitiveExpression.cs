/*
 * Primitive expression exposing its raw value, its PrimitiveType and flags for boolean, string,
 * char and null literals.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IPrimitiveExpression : IExpression, IElement {
		bool IsBooleanLiteral { get; }
		bool IsStringLiteral { get; }
		bool IsCharLiteral { get; }
		bool IsNullLiteral { get; }
		object Value { get; }
		PrimitiveType PrimitiveType { get; }
	}
}
