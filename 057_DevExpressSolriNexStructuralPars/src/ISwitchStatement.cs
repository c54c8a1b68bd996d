namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// This class represents a switch-statement.
	/// </summary>
	public interface ISwitchStatement : IStatement, IElement
	{
		/// <summary>
		/// Statement value.
		/// </summary>
		IExpression Expression { get; }
		/// <summary>
		/// Switch case statemets.
		/// </summary>
		ICaseStatementCollection CaseStatements { get; }
	}
}
