namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The bounds written after a variable's name.
	/// </summary>
	public interface IArrayNameModifier : IElement
	{
		IExpressionCollection SizeInitializers { get; }
	}
}
