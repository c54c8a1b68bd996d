namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// This class represents Linq query expression
	/// </summary>
	public interface IQueryExpression : IQueryExpressionBase, IExpression, IElement
	{
		/// <summary>
		/// Query translation.
		/// </summary>
		IExpression Translation { get; }
	}
}
