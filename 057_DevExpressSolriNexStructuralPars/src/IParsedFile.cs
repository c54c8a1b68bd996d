namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A file's parse result kept in a language's parsed-file cache: the file as an element whose
	/// children are its root elements.
	/// </summary>
	public interface IParsedFile : IElement
	{
	}
}
