namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// This class represents Linq select expression
	/// </summary>
	public interface ISelectExpression : IQueryExpressionBase, IExpression, IElement
	{
		/// <summary>
		/// Returns the elements specified in the expression.
		/// </summary>
		IElementCollection ReturnedElements { get; }
	}
}
