namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// An element that holds a block of code between delimiters: a type, a member, a namespace or
	/// a statement with a body.
	/// </summary>
	public interface IHasBlock : IElement
	{
		SourceRange BlockStart { get; }
		SourceRange BlockEnd { get; }
	}
}
