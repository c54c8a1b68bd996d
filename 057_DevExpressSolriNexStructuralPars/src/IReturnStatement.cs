namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// This class represents a return statement ("return").
	/// </summary>
	public interface IReturnStatement : IFlowBreakStatement, IStatement, IElement
	{
		/// <summary>
		/// Return expression.
		/// </summary>
		IExpression Expression { get; }
	}
}
