namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// This class represents relational while statement.
	/// </summary>
	public interface IWhileStatement : IStatement, IElement
	{
		/// <summary>
		/// Loop condition.
		/// </summary>
		IExpression Condition { get; }
	}
}
