namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// This class represents relational operation expression (for example "a &lt; b").
	/// </summary>
	public interface IRelationalOperationExpression : IBinaryOperatorExpression, IOperatorExpression, IExpression, IElement
	{
		/// <summary>
		/// Type of this relational operator.
		/// </summary>
		RelationalOperator RelationalOperator { get; }
	}
}
