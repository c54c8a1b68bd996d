namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A builder of elements and their code in the active language (ElementBuilder).
	/// </summary>
	public interface IElementBuilder
	{
	}
}
