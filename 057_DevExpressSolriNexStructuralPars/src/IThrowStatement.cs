namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// This class represents a throw statement ("throw").
	/// </summary>
	public interface IThrowStatement : IAbortStatement, IFlowBreakStatement, IStatement, IElement
	{
		/// <summary>
		/// Thrown expression.
		/// </summary>
		IExpression Expression { get; }
	}
}
