namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// This class represents an using statement.
	/// </summary>
	public interface IUsingStatement : IStatement, IElement
	{
		/// <summary>
		/// This is collection of initializer expressions.
		/// </summary>
		IElementCollection Initializers { get; }
	}
}
