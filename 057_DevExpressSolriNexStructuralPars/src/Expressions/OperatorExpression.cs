using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// An expression made by an operator: the binary and the unary operator expressions.
	/// </summary>
	[Serializable]
	public abstract class OperatorExpression : Expression
	{
	}
}
