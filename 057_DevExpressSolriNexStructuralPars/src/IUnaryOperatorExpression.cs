/*
 * Unary operator expression giving its operand, operator kind and a post-operator flag.
 * UnaryExpression is obsolete and hidden in favor of Expression.
 */
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	public interface IUnaryOperatorExpression : IOperatorExpression
	{
		[EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use Expression instead.")]
		IExpression UnaryExpression { get; }
		IExpression Expression { get; }
		bool IsPostOperator { get; }
		UnaryOperatorType UnaryOperator { get; }
	}
}
