namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A page of markup with server code in it (ASP.NET): Code is the tree of that code, where the
	/// code's elements are found; null when the page holds none.
	/// </summary>
	public interface IAspSourceFile
	{
		LanguageElement Code { get; }
	}
}
