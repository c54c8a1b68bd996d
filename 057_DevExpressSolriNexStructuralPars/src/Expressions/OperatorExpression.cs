using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// An expression made by an operator: the binary and the unary operator expressions.
	/// </summary>
	[Serializable]
	public abstract class OperatorExpression : Expression
	{
		/// <summary>
		/// Each operator is a step the reader works out: it adds 1 to the maintenance complexity.
		/// </summary>
		protected override int ThisMaintenanceComplexity
		{
			get { return 1; }
		}
	}
}
