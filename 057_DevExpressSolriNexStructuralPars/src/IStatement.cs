namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// This interface represent a part of code declaration that contains code that can be executed.
	/// </summary>
	public interface IStatement : IElement
	{
		/// <summary>
		/// Statement that contains block of statements delimited with '{' and '}' is true, otherwise false.
		/// </summary>
		bool HasDelimitedBlock { get; }
	}
}
