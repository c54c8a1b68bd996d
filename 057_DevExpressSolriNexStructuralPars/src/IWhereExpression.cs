namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// This class represents Linq where expression.
	/// </summary>
	public interface IWhereExpression : IQueryExpressionBase, IExpression, IElement
	{
		/// <summary>
		/// "Where" clause condition.
		/// </summary>
		IExpression WhereClause { get; }
	}
}
