namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// This class represents short initialize expression.
	/// </summary>
	public interface IShortInitializeExpression : IExpression, IElement
	{
		/// <summary>
		/// Constructor initializers.
		/// </summary>
		IExpressionCollection Arguments { get; }
	}
}
