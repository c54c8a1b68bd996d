namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// This class represent binary expression with operator "is".
	/// </summary>
	public interface ITypeOfIsExpression : ITypeCheckExpression, IBinaryOperatorExpression, IOperatorExpression, IExpression, IElement
	{
		/// <summary>
		/// Left expression.
		/// </summary>
		IExpression Expression { get; }
		/// <summary>
		/// Right expression.
		/// </summary>
		ITypeReferenceExpression TypeReference { get; }
	}
}
